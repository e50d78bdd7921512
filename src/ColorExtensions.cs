/*
 * Color is a struct, so ReplaceAlpha edits and returns a copy.
 */
using UnityEngine;

public static class ColorExtensions
{
	#region Extension Methods

	public static Color ReplaceAlpha(this Color color, float alpha)
	{
		color.a = alpha;
		return color;
	}

	#endregion
}
