/*
 * Makes its object its parent's last child whenever it is enabled.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour
{
	#region Function Messages

	private void OnEnable()
	{
		transform.SetAsLastSibling();
	}

	#endregion
}
