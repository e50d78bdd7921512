using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test starts the app's scene as example/ builds it, with its own prefs file and, where it
// asks for them, the services stand-in on a free port that every WWW request is sent to.
public abstract class AppTest : IDisposable
{
	protected readonly GameServices.Server Services = new GameServices.Server(TextWriter.Null);
	readonly string prefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

	protected AppTest(bool withServices = true)
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		Player.Reset();
		Services.Start(0);
		Environment.SetEnvironmentVariable("WWW_ORIGIN", "http://127.0.0.1:" + Services.Port);
		if (!withServices)
		{
			Services.Stop();
		}
	}

	public void Dispose()
	{
		Player.Reset();
		Services.Stop();
		File.Delete(prefsFile);
	}

	protected static void StartApp() => Player.LoadScene(Scene.Build);

	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	protected static void Until(Func<bool> condition, float seconds = 20f) =>
		Assert.True(Player.RunUntil(condition, seconds), "Timed out; the screen:\n" + Player.Look());

	protected static void UntilShown(string text, float seconds = 20f) => Until(() => Player.Look().Contains(text), seconds);

	// The settings CreateGameroomPanel sends, in its order: name, map, minutes, password, admin start
	// override, version, max players, web service, start threshold, team mode, world, pack, topic, skills.
	protected static string RoomRequest(string name, string threshold = "-1", string teamMode = "free") =>
		$"{name}|Arctic Excavation|5|secret|2|1.2.1|8|dev|{threshold}|{teamMode}|1|7|30|301,302";
}
