using System;

public static class StringExtensions
{
	#region Extension Methods

	public static string Append(this string text, string suffix)
	{
		return text + suffix;
	}

	/// <summary>
	/// Splits at spaces into at most count parts, the last part keeping its spaces. For example
	/// "1234 Awesome Music Room" split in 2 gives "1234" and "Awesome Music Room".
	/// </summary>
	public static string[] Split(this string text, int count, StringSplitOptions options = StringSplitOptions.None)
	{
		return text.Split(new[] { ' ' }, count, options);
	}

	public static string[] Split(this string text, string[] separators)
	{
		return text.Split(separators, StringSplitOptions.None);
	}

	public static string[] Split(this string text, StringSplitOptions options, params string[] separators)
	{
		return text.Split(separators, options);
	}

	#endregion
}
