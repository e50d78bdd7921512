/*
 * Generic array helpers for copying, filling, appending and slicing; the appending methods return
 * a new array rather than growing the caller's.
 */
using System;
using System.Collections.Generic;

public static class ArrayExtensions
{
	#region Extension Methods

	public static List<T> ToList<T>(this T[] array)
	{
		return new List<T>(array);
	}

	public static void SetAll<T>(this T[] array, T value)
	{
		for (int index = 0; index < array.Length; index++)
		{
			array[index] = value;
		}
	}

	/// <summary>
	/// Array.Resize rebinds only this parameter, so callers must use the return value. For example,
	/// [1,2] plus [3] resizes to length 3 and copies at index 3-1=2.
	/// </summary>
	public static T[] WithAppended<T>(this T[] array, T[] other)
	{
		Array.Resize(ref array, array.Length + other.Length);
		other.CopyTo(array, array.Length - other.Length);
		return array;
	}

	public static T[] WithAppended<T>(this T[] array, T value)
	{
		Array.Resize(ref array, array.Length + 1);
		array[array.Length - 1] = value;
		return array;
	}

	public static int IndexOf<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value);
	}

	public static T[] Subarray<T>(this T[] array, int startingIndex, int length)
	{
		T[] result = new T[length];
		// Throws if startingIndex plus length runs past the source.
		Array.Copy(array, startingIndex, result, 0, length);
		return result;
	}

	#endregion
}
