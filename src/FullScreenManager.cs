using UnityEngine;

/// <summary>
/// Owns the full screen button and whether the screen may change its aspect ratio; the startup
/// menu hides the button at sign-in and allows aspect changes only where a menu fits any ratio.
/// </summary>
public class FullScreenManager : MonoBehaviour
{
	[SerializeField]
	private GameObject fullScreenButton;

	public bool AllowAspectRatioChange { get; set; }

	public void HideButton()
	{
		if (fullScreenButton != null)
		{
			fullScreenButton.SetActive(false);
		}
	}
}
