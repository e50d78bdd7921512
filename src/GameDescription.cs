using System;

/// <summary>
/// Describes one game on the game service: its product, its key, the client version the service
/// expects and the map its rooms are played on.
/// </summary>
public class GameDescription
{
	public GameDescription(int productId, string gameId, Version version, string mapName)
	{
		ProductId = productId;
		GameId = gameId;
		Version = version;
		MapName = mapName;
	}

	public int ProductId { get; protected set; }

	public string GameId { get; protected set; }

	public Version Version { get; protected set; }

	public string MapName { get; protected set; }
}
