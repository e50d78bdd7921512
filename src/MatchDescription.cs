using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

/// <summary>
/// MatchDescription describes an hypertron Match as networkable data.
/// </summary>
public class MatchDescription : IFormattable
{
	/// <summary>
	/// Initializes a new instance of the <see id="T:MatchDescription"/> class. The default location from which
	/// matches are described are the current date. Empty <see id="T:MatchDescription"/> instances are intended
	/// for inexact matching purposes.
	/// </summary>
	public MatchDescription()
	{
		// Date is set only here and when parsing. Redescribe leaves it alone, and Precision never
		// compares it.
		Date = DateTime.Now;
	}

	/// <summary>
	/// Initializes a new instance of the <see id="T:MatchDescription"/> class from state.
	/// </summary>
	public MatchDescription(MatchState state)
	{
		Date = DateTime.Now;
		Redescribe(state);
	}

	/// <summary>
	/// Gets or sets the match identifier.
	/// </summary>
	/// <value>The match identifier.</value>
	public int? MatchId { get; set; }

	/// <summary>
	/// Gets or sets the match's station.
	/// </summary>
	/// <value>The station.</value>
	public Mission? Mission { get; set; }

	/// <summary>
	/// Gets or sets the date from which the match is enabled.
	/// </summary>
	/// <value>The date at which the match may be activated.</value>
	public DateTime? Date { get; set; }

	/// <summary>
	/// Gets or sets the location of the match.
	/// </summary>
	/// <value>The location.</value>
	public IPEndPoint Location { get; set; }

	/// <summary>
	/// Gets or sets the origin identifier.
	/// </summary>
	/// <value>The origin identifier.</value>
	public int? OriginId { get; set; }

	/// <summary>
	/// Gets or sets the rematch identifier.
	/// </summary>
	/// <value>The rematch identifier.</value>
	public int? RematchId { get; set; }

	/// <summary>
	/// Gets or sets the rematch location.
	/// </summary>
	/// <value>The rematch location.</value>
	public IPEndPoint RematchLocation { get; set; }

	/// <summary>
	/// Gets or sets the name of the room.
	/// </summary>
	/// <value>The name of the room.</value>
	public string RoomName { get; set; }


	/// <summary>
	/// Gets a <see cref="T:System.Int32"/> that indicates how closely this describes
	/// <paramref name="state"/>.
	/// Greater or equal to 0 indicates that this is an exact description of the state.
	/// Lesser than 0 indicates that this is not.
	/// </summary>
	/// <param name="state">The state to test.</param>
	public int Precision(MatchState state)
	{
		// Each entry is 1 for a field that matches the state, -1 for one that differs, and 0 for a
		// field this description leaves unset. An unset field never constrains the match, and an
		// empty RoomName counts as unset.
		var hits = new List<int> {
			MatchId.HasValue ? ( MatchId.Value == state.MatchId ? 1 : -1 ) : 0,
			Mission.HasValue ? ( Mission.Value == state.Mission ? 1 : -1 ) : 0,
			Location != null ? ((object) Location).Equals( state.Location ) ? 1 : -1 : 0,
			OriginId.HasValue ? ( state.OriginId.HasValue && ( OriginId.Value == state.OriginId.Value ) ? 1 : - 1 ) : 0,
			RematchId.HasValue ? ( state.RematchId.HasValue && ( RematchId.Value == state.RematchId.Value ) ? 1 : - 1 ) : 0,
			RematchLocation != null ? ((object) RematchLocation).Equals( state.RematchLocation ) ? 1 : -1 : 0,
			!string.IsNullOrEmpty( RoomName ) ? RoomName == state.RoomName ? 1 : -1 : 0
		};
		// Aggregate has no seed, so the first entry starts the fold. The list always has seven
		// entries, so it is never empty. Once the running value goes negative it stays negative.
		// For example, {1, 1, -1, 0, 0, 0, 0} gives 2 and then -1, so a single mismatch outweighs
		// any number of hits.
		return hits.Aggregate( ( exactness, hit ) =>
		{
			// exaggerate false affirms and fold positive hits into exactness
			if (exactness == 0 || hit == 0 || Math.Sign( exactness ) == Math.Sign( hit )) 
			{
				return exactness + hit;
			}

			// return the "most negative": presence ineffiability over match description
			return hit < 0 ? hit : exactness;
		});
	}

	/// <summary>
	/// Determines if this <see cref="T:MatchDescription"/> describes an match state.
	/// </summary>
	/// <returns><c>true</c>, if this <see cref="T:MatchDescription"/> describes the state, <c>false</c> otherwise.</returns>
	/// <param name="state">The state to test.</param>
	public bool Describes( MatchState state )
	{
		// A description with every field unset scores 0, so it does not describe any state.
		return Precision(state) > 0;
	}

	/// <summary>
	/// Assign properties to this <see cref="MatchDescription" />.
	/// </summary>
	/// <param name="state">The <see cref="MatchState" /> that will be used as reference.</param>
	public void Redescribe(MatchState state)
	{
		MatchId = state.MatchId;
		Mission = state.Mission;
		Location = state.Location;
		OriginId = state.OriginId;
		RematchId = state.RematchId;
		RematchLocation = state.RematchLocation;
		RoomName = state.RoomName;
	}

	/// <summary>
	/// Try to format the object as an instance of <see cref="MatchDescription" /> from a PlayerPrefs formatted string.
	/// </summary>
	/// <param name="playerPrefsFormattedString">Player preferences formatted string.</param>
	/// <param name="matchDescription">If the creation was successful, contains an instance of
	/// <see cref="MatchDescription" />.</param>
	public static bool TryParse(string playerPrefsFormattedString, out MatchDescription matchDescription)
	{
		// 0 MatchId<int>
		// 1 Mission<Mission>
		// 2 Date<DateTime, Sortable>
		// 3 Location<IPEndPoint, Full>
		// 4 OriginId
		// 5 RematchId
		// 6 RematchLocation<IPEndPoint, Full>
		// 7 RoomName<string>
		try
		{
			// The count of 8 keeps any spaces after the seventh separator inside RoomName. Fewer
			// than eight fields fails the parse.
			var values = playerPrefsFormattedString.Split( new char[] { ' ' }, 8 );
			if (values.Length != 8) 
			{
				// This is caught below, so TryParse returns false instead of throwing.
				throw new ArgumentException(
					string.Format( "TryParse expects 8 space-separated values; input string has {0}", values.Length),
					"playerPrefsFormattedString");
			}
			// Each field parses on its own, and a field that cannot be read becomes null instead
			// of failing the whole line. This matters because the "PP" format writes unset values
			// as empty tokens.
			matchDescription = new MatchDescription
			{
				MatchId = ParseValue( values[0], int.Parse ),
				Mission = ParseValue( values[1], delegate( string missionName ) { 
						return (Mission) Enum.Parse( typeof(Mission), missionName ); } ),
				Date = ParseValue( values[2], DateTime.Parse ),
				Location = ParseObject( values[3], delegate( string location ) {
						// This expects the "address:port" text that IPEndPoint writes in the "PP"
						// format.
						var split = location.Split( ':' );
						return new IPEndPoint( IPAddress.Parse( split[ 0 ] ), int.Parse( split[ 1 ] ) ); } ),
				OriginId = ParseValue( values[4], int.Parse ),
				RematchId = ParseValue( values[5], int.Parse ),
				RematchLocation = ParseObject( values[6], delegate( string location ) {
						var split = location.Split( ':' );
						return new IPEndPoint( IPAddress.Parse( split[ 0 ] ), int.Parse( split[ 1 ] ) ); } ),
				RoomName = values[7],
			};
		}
		catch (Exception)
		{
			// Any failure, including a null input string, leaves the out value null.
			matchDescription = null;
		}
		return matchDescription != null;
	}

	static T ParseObject<T>( string representation, Func<string, T> parser ) where T : class
	{
		try 
		{
			return parser( representation );
		}
		catch 
		{
			return null;
		}
	}

	static T? ParseValue<T>( string representation, Func<string, T> parser) where T : struct
	{
		try 
		{
			return parser( representation );
		}
		catch
		{
			return null;
		}
	}

	#region IFormattable implementation

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="MatchDescription"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the match description.</returns>
	public override string ToString ()
	{
		return ToString("G", CultureInfo.CurrentCulture);
	}

	public string ToString(string format)
	{
		return ToString(format, CultureInfo.CurrentCulture);
	}

	public string ToString(string format, IFormatProvider provider )
	{
		if (string.IsNullOrEmpty( format )) format = "G";
		if (provider == null) provider = CultureInfo.CurrentCulture;
		// Format codes are case-insensitive. A null or empty format falls back to "G".
		switch (format.ToUpperInvariant())
		{
		case "G": // General
			return string.Format("[MatchDescription: MatchId={0}, Mission={1}, Date={2}, Location={3}, OriginId={4}, RematchId={5}, RematchLocation={6}, RoomName={7}]", 
				MatchId, Mission, Date, Location, OriginId, RematchId, RematchLocation, RoomName);
		// This is the single-line form that TryParse reads back. The "s" specifier writes Date as
		// a sortable, culture-independent string.
		case "PP": // Player preferences
			return string.Format("{0} {1} {2:s} {3} {4} {5} {6} {7}", 
				MatchId, Mission, Date, Location, OriginId, RematchId, RematchLocation, RoomName);
		default:
			throw new FormatException( string.Format( "The {0} format string is not supported.", format ) );
		}
	}
	#endregion IFormattable implementation


}
