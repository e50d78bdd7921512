/*
 * Joins the ToString text of a sequence's elements with a separator, rejecting a null sequence or
 * separator.
 */
using System;
using System.Collections;

public static class IEnumerableExtensions
{
	#region Extension Methods

	public static string JoinWith(this IEnumerable joinable, string separator = "")
	{
		if (joinable == null)
		{
			throw new ArgumentNullException("joinable");
		}
		if (separator == null)
		{
			throw new ArgumentNullException("separator");
		}
		string joinedString = string.Empty;
		foreach (object element in joinable)
		{
			joinedString += element.ToString().Append(separator);
		}
		// Cuts the trailing separator, e.g. 1, 2 with ", " gives "1, 2"; an empty sequence gives
		// an empty string.
		return (joinedString == string.Empty) ? joinedString : joinedString.Substring(0, joinedString.Length - separator.Length);
	}

	#endregion
}
