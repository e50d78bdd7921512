/*
 * Holds one team's name, score and player names, set through the constructor; only this class and
 * its subclasses can change them.
 */
using System.Collections.Generic;

public class TeamState
{
	public TeamState(string name, int score, IEnumerable<string> playerNames)
	{
		Name = name;
		Score = score;
		PlayerNames = playerNames;
	}

	public string Name { get; protected set; }
	public int Score { get; protected set; }
	public IEnumerable<string> PlayerNames { get; protected set; }
}
