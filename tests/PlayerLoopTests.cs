/*
 * Runs single components on the Player loop without the app's scene. Each test points
 * PLAYERPREFS_FILE at its own temporary file before Player.Reset, and deletes the file afterwards.
 * Load builds a scene holding one GameController object with the component, then finds that
 * component.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The app's components on the stand-in player loop: timers, the profile kept in the prefs file,
// screen-dependent layout and projection.
public class PlayerLoopTests : IDisposable
{
	readonly string prefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

	public PlayerLoopTests()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		Player.Reset();
	}

	public void Dispose()
	{
		Player.Reset();
		File.Delete(prefsFile);
	}

	static T Load<T>() where T : Component
	{
		Player.LoadScene(() => new GameObject("GameController").AddComponent<T>());
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	[Fact]
	public void TimerTicksThroughATimeProviderOnThePlayerLoop()
	{
		var timer = Timer.StartNew(Load<TimeProvider>(), 0.2f);
		int stops = 0;
		timer.Stopped += (sender, e) => stops++;
		// A 0.2-second timer stops with Progress at 1.
		Assert.True(Player.RunUntil(() => timer.IsStopped, 5f));
		Assert.Equal(1f, timer.Progress);
		Player.RunFor(0.1f);
		// Extra frames after the stop do not raise Stopped a second time.
		Assert.Equal(1, stops);

		timer.StartOver();
		Assert.True(Player.RunUntil(() => timer.ElapsedTime > 0f, 5f));
		timer.Pause();
		float elapsed = timer.ElapsedTime;
		Player.RunFor(0.1f);
		// Pause freezes ElapsedTime without stopping the timer.
		Assert.Equal(elapsed, timer.ElapsedTime);
		Assert.False(timer.IsStopped);
	}

	static void QuitSignedIn(bool rememberMe)
	{
		var profile = Load<PlayerProfile>();
		profile.AuthenticatedProfileId = 42;
		profile.FirstName = "Ada";
		profile.LastAuthenticatedUserName = "teacher";
		profile.LastAuthenticatedPassword = "apple";
		profile.RememberMeOnThisDevice = rememberMe;
		// Quit writes the profile to the prefs file.
		Player.Quit();
	}

	[Fact]
	public void ProfileWithoutRememberMeIsRemovedAtQuit()
	{
		QuitSignedIn(false);

		string prefs = File.ReadAllText(prefsFile);
		// Without remember me, the name and credentials are absent from the file after quit.
		Assert.DoesNotContain("TF_FirstName 42", prefs);
		Assert.DoesNotContain("TF_LastAuthenticatedUserName", prefs);
		Assert.DoesNotContain("TF_LastAuthenticatedPassword", prefs);
	}

	[Fact]
	public void ProfileWithRememberMeIsKeptAndReadBackUnreadableInTheFile()
	{
		QuitSignedIn(true);
		// The password is not in the file as plain text, yet it reads back after Reset.
		Assert.DoesNotContain("apple", File.ReadAllText(prefsFile));

		Player.Reset();
		var profile = Load<PlayerProfile>();
		Assert.Equal(42, profile.AuthenticatedProfileId);
		Assert.Equal("Ada", profile.FirstName);
		Assert.Equal("teacher", profile.LastAuthenticatedUserName);
		Assert.Equal("apple", profile.LastAuthenticatedPassword);
	}

	[Fact]
	public void QuestionLayoutFollowsTheScreen()
	{
		var provider = Load<CurriculumProvider>();
		Screen.SetResolution(1920, 1080, false);
		// At 1920 by 1080 the heights are 405 and 135, or 465 and 155 when true is passed.
		Assert.Equal(405, provider.GetQuestionHeight(false));
		Assert.Equal(135, provider.GetAnswerHeight(false));
		Assert.Equal(465, provider.GetQuestionHeight(true));
		Assert.Equal(155, provider.GetAnswerHeight(true));
		Assert.Equal("Side by Side", provider.DetermineResolutionProfile());
		Screen.SetResolution(1024, 768, false);
		// The 1920 by 1080 screen gives "Side by Side", and 1024 by 768 gives "Stacked".
		Assert.Equal("Stacked", provider.DetermineResolutionProfile());
	}

	[Fact]
	public void BoundsProjectToAScreenRectFromTheTop()
	{
		Screen.SetResolution(1920, 1080, false);
		var camera = Load<Camera>();
		Rect ahead = new Bounds(new Vector3(0, 0, 10), new Vector3(2, 2, 2)).ToScreenRect(camera);
		// A box straight ahead at z 10 lands square on the centre of the 1920 by 1080 screen.
		Assert.Equal(960f, ahead.center.x, 2);
		Assert.Equal(540f, ahead.center.y, 2);
		Assert.Equal(ahead.width, ahead.height, 2);
		Rect above = new Bounds(new Vector3(0, 3, 10), new Vector3(2, 2, 2)).ToScreenRect(camera);
		// Screen y is measured from the top, so a box placed higher gets a smaller y.
		Assert.True(above.center.y < ahead.center.y);
		// A box behind the camera projects to an empty Rect.
		Assert.Equal(new Rect(), new Bounds(new Vector3(0, 0, -10), Vector3.one).ToScreenRect(camera));
	}
}
