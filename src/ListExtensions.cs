/*
 * Index-based first and last element of a List; both throw on an empty list.
 */
using System.Collections.Generic;

public static class ListExtensions
{
	#region Extension Methods

	public static T First<T>(this List<T> list)
	{
		return list[0];
	}

	public static T Last<T>(this List<T> list)
	{
		return list[list.Count - 1];
	}

	#endregion
}
