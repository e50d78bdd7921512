using System.Collections;

public static class CollectionExtensions
{
	#region Extension Methods

	/// <summary>
	/// Describes a collection for a log, for example "label: [a, b, c]"; a null collection reads as
	/// "label: null".
	/// </summary>
	public static string ToEnumeratedString(this IEnumerable collection, string label)
	{
		return label + ": " + (collection == null ? "null" : "[" + collection.JoinWith(", ") + "]");
	}

	#endregion
}
