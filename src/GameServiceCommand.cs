/// <summary>
/// The commands of the game service; GameService.SendCommand writes the value as a three-digit
/// number.
/// </summary>
public enum GameServiceCommand
{
    ValidatePlayer = 1,
    SelectSomeGameServers = 2,
    VersionCheck = 3,
    CreateGameRoom = 4,
    EndGameRoom = 5,
    SendPassword = 6,
    UpdateGameServer = 7,
    SendGameReport = 8
}
