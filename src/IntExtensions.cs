/*
 * Integer helpers for clamped stepping toward a target and for subscript formatting, plus parsing
 * a string array into ints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IntExtensions
{
	#region Extension Methods

	public static int MoveTowards(this int value, int target, int maxDisplacement)
	{
		int displacement = target - value;
		// Steps by at most |maxDisplacement| without overshooting, e.g. 3 toward 10 by 4 gives 7,
		// and 9 toward 10 by 4 gives 10.
		return value + Math.Sign(displacement) * Mathf.Min(Mathf.Abs(maxDisplacement), Mathf.Abs(displacement));
	}

	public static string ToSubscriptString(this int value)
	{
		Dictionary<string, string> subscripts = new Dictionary<string, string> { { "0", "₀" }, { "1", "₁" }, { "2", "₂" }, { "3", "₃" }, { "4", "₄" }, { "5", "₅" }, { "6", "₆" }, { "7", "₇" }, { "8", "₈" }, { "9", "₉" } };
		string result = string.Empty;
		foreach (char digit in value.ToString())
		{
			string digitString = digit.ToString();
			if (subscripts.ContainsKey(digitString))
			{
				result += subscripts[digitString];
			}
			else
			{
				// Non-digits such as the minus sign pass through, so -12 becomes "-₁₂".
				result += digitString;
			}
		}
		return result;
	}

	public static int[] ParseToInts(this string[] unparsedStrings)
	{
		if (unparsedStrings == null)
		{
			throw new ArgumentNullException("unparsedStrings");
		}
		int[] parsedInts = new int[unparsedStrings.Length];
		for (int index = 0; index < parsedInts.Length; index++)
		{
			// Throws on the first entry that is not a valid integer.
			parsedInts[index] = int.Parse(unparsedStrings[index]);
		}
		return parsedInts;
	}

	#endregion
}
