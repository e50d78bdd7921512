using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// This version of GameService interacts with the mp1 game server.
/// </summary>
public class GameService : MonoBehaviour
{
    private bool environmentLogged;

    /// <summary>
    /// Keyed by mission; RequestGameServers throws KeyNotFoundException for a mission that has no
    /// entry here.
    /// </summary>
    public readonly static Dictionary<Mission, GameDescription> GameDetails = new Dictionary<Mission, GameDescription>
    {
        // Doing it this way means we don't have to keep switching out the constants.
        // We literally just change which game we're targeting here.
        { Mission.TowerStorm, new GameDescription(1114, "GAME_KEY_PLACEHOLDER_TOWERSTORM", new System.Version(1, 2, 0), "Desert Dunes") },
        { Mission.Meltdown, new GameDescription(1115, "GAME_KEY_PLACEHOLDER_MELTDOWN", new System.Version(1, 2, 1), "Arctic Excavation") },
        { Mission.Velocity, new GameDescription(1117, "GAME_KEY_PLACEHOLDER_VELOCITY", new System.Version(1, 1, 0), "Space Arena") }
    };

    // Prefix used when pulling preferences of an unknown type from PlayerPrefs.
    public const string PrefsPrefix = "TF_";

    public string TargetEnvironment
    {
        // Defaults to "dev" when no environment has been stored.
        get { return PlayerPrefs.GetString(PrefsPrefix + "SpecifyWebService", "dev"); }
        set { PlayerPrefs.SetString(PrefsPrefix + "SpecifyWebService", value); }
    }

    public string CustomEnvironmentUrl
    {
        get { return PlayerPrefs.GetString(PrefsPrefix + "CustomServiceUrl", "https://mp1.gameservice.example/pdata.aspx"); }
        set { PlayerPrefs.SetString(PrefsPrefix + "CustomServiceUrl", value); }
    }

    // Urls for game content/requirements files.
    public const string RequirementsUrlFormat = "https://dev.gamecontent.example/requirements/{0}.xml";

    // Url for test connection
    private const string TestConnectionUrl = "https://cache.gamecontent.example/crossdomain.xml";

    public void TestConnection(Action<bool> callback)
    {
        this.Request(
            new WWW(TestConnectionUrl),
            success => callback(true),
            failure => callback(false));
    }

    public void RequestUserAuthentication(string gameID, string username, string password, bool includeProfileData,
        Action<string> callback, Action<string> errback)
    {
        // Fields are joined with "|", for example "alice|secret|1" when profile data is requested.
        string content = new string[] { username, password, includeProfileData ? "1" : "0" }.JoinWith("|");

        SendCommand(gameID, GameServiceCommand.ValidatePlayer, content, callback, errback);
    }

    public void RequestGameServers(Mission game, Action<string> callback, Action<string> errback)
    {
        // Builds content as "|product|-99|version|" with leading and trailing separators.
        SendCommand(GameDetails[game].GameId, GameServiceCommand.SelectSomeGameServers,
            string.Format("|{0}|-99|{1}|", GameDetails[game].ProductId, GameDetails[game].Version), callback, errback);
    }

    /// <summary>
    /// Requests the latest description of the content services that are affiliated with a game, and the latest versions
    /// of those services themselves. It's actually slightly more complicated than that, because the exact content of
    /// the version check depends on the player's rights with respect to each service (their rights are obvious from the
    /// return value). The upshot is that the player's unique profile ID is absolutely paramount to ensuring that we do
    /// this in a secure way.
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="content"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void RequestVersionCheck(string gameID, string content, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.VersionCheck, content, callback, errback);
    }

    /// <summary>
    /// Requests that the service allow a game room to be created.
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="content"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void RequestNewGameRoom(string gameID, string content, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.CreateGameRoom, content, callback, errback);
    }

    /// <summary>
    /// Requests that the service destroy an active game room.
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="content"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void RequestEndGameRoom(string gameID, string content, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.EndGameRoom, content, callback, errback);
    }

    /// <summary>
    /// Requests that the service get in touch with the relevant player to remind them of their password.
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="content"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void RequestPasswordReminderEmail(string gameID, string content, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.SendPassword, content, callback, errback);
    }

    /// <summary>
    /// Asks the service to let us know about a change in runtime status (such as when a player has logged in, logged
    /// out, or forcibly ended a match).
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="content"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void SendGameStatus(string gameID, string content, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.UpdateGameServer, content, callback, errback);
    }

    /// <summary>
    /// Asks the service to record a report about what happened in the last game. For example, which player scored how
    /// many tokens, and how long ago the game completed.
    /// </summary>
    /// <param name="gameID"></param>
    /// <param name="reportData"></param>
    /// <param name="callback"></param>
    /// <param name="errback"></param>
    public void SendGameReport(string gameID, string reportData, Action<string> callback, Action<string> errback)
    {
        SendCommand(gameID, GameServiceCommand.SendGameReport, reportData, callback, errback);
    }

    protected void SendCommand(string gameID, GameServiceCommand command, string content, Action<string> callback, Action<string> errback)
    {
        string environment = string.Empty;

        // For now, we default to the dev server.
        if (TargetEnvironment == "prod")
        {
            // Each branch logs only once per component instance, because the flag is shared by all
            // branches.
            if (!environmentLogged)
            {
                Debug.Log("We're using the production mp1 service.");
                environmentLogged = true;
            }

            environment = "https://mp1.gameservice.example/pdata.aspx";
        }
        else if (TargetEnvironment == "custom")
        {
            if (!environmentLogged)
            {
                Debug.Log("We're using a custom mp1 service.");
                environmentLogged = true;
            }

            environment = CustomEnvironmentUrl;
        }
        else if (TargetEnvironment == "dev")
        {
            if (!environmentLogged)
            {
                Debug.Log("We're using the dev mp1 service.");
                environmentLogged = true;
            }

            environment = "https://devmp1.gameservice.example/pdata.aspx";
        }
        else
        {
            if (!environmentLogged)
            {
                Debug.Log("We're using the production mp1 service.");
                environmentLogged = true;
            }

            environment = "https://mp1.gameservice.example/pdata.aspx";
        }

        // The field order is game id, then the command code as a three-digit number, then the
        // content, for example "o=1114|007|..." for a command value of 7, URL-encoded as form data.
        string payload = "o=" + Uri.EscapeDataString(new[] // Orders the presentation of the payload.
        {
            gameID,
            ((int) command).ToString("D3"),
            content
        }.JoinWith("|"));

        // You HAVE to convert it into a byte array.
        byte[] payloadBytes = Encoding.UTF8.GetBytes(payload);

        WWW request = new WWW(environment, payloadBytes);
        this.RequestText(request, callback, errback);
    }
}
