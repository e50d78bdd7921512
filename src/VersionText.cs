/*
 * Writes the application version into the sibling Text component once, at Awake, through a
 * serialized format string whose {0} receives Application.version.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{
	[SerializeField]
	private string versionFormat;

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor, which seeds the
	/// default format.
	/// </summary>
	void Reset()
	{
		versionFormat = "Version {0}";
	}

	void Awake()
	{
		GetComponent<Text>().text = string.Format(versionFormat, Application.version);
	}
}
