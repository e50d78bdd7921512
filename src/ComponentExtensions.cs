/*
 * Helpers that test a component's place in the hierarchy and search its descendants by name.
 */
using UnityEngine;

public static class ComponentExtensions
{
	#region Extension Methods
	public static bool IsComponentOf(this Component component, GameObject gameObject)
	{
		return component.gameObject == gameObject;
	}

	public static bool IsComponentOfDescendentOf(this Component component, GameObject gameObject)
	{
		return component.transform.IsDescendentOf(gameObject.transform);
	}

	/// <summary>
	/// Tries Transform.Find on the component's own transform first, then recurses depth-first into
	/// each child in order. It returns the first match, or null if there is none.
	/// </summary>
	public static Transform FindDescendent(this Component component, string name)
	{
		Transform transform = component.transform.Find(name);
		if (transform == null)
		{
			foreach (Transform childTransform in component.transform)
			{
				transform = childTransform.FindDescendent(name);
				if (transform != null)
				{
					break;
				}
			}
		}
		return transform;
	}

	#endregion
}
