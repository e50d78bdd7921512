using UnityEngine;

public static class TransformExtensions
{
	#region Extension Methods

	/// <summary>
	/// True when the ancestor stands somewhere above the transform in its hierarchy; a transform is
	/// not its own descendent.
	/// </summary>
	public static bool IsDescendentOf(this Transform transform, Transform ancestor)
	{
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			if (parent == ancestor)
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}
