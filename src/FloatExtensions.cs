/*
 * Wraps Mathf.Clamp as an extension, so value.Clamp(min, max) reads inline.
 */
using UnityEngine;

public static class FloatExtensions
{
	#region Extension Methods

	public static float Clamp(this float value, float min, float max)
	{
		return Mathf.Clamp(value, min, max);
	}

	#endregion
}
