using System;
using System.Collections.Generic;

/// <summary>
/// A source of matches that refreshes its list and describes the matches on it.
/// </summary>
public interface IMatchSource
{
	event MatchesChanged MatchesChanged;

	IEnumerable<int> MatchIds { get; }

	float SecondsBetweenRefresh { get; set; }

	DateTime LastRefreshTime { get; }

	void Refresh();

	MatchState DescribeMatch(int matchId);
}
