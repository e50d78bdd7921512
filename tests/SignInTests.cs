/*
 * Covers start-up and sign-in: the version check against the service content, waiting for a
 * missing connection, credentials, forgotten passwords and remember me. The SignIn helper sends
 * commands through Player.Execute without checking the answers, so it also works for inputs such
 * as an empty password. WithoutServices stops the server in its constructor, so the app starts
 * with nothing to reach.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start-up and sign-in screens, driven through the console as a teacher would.
public class SignInTests : AppTest
{
	static void SignIn(string userName, string password)
	{
		UntilShown("<Sign In>");
		Player.Execute("type UserName " + userName);
		Player.Execute("type Password " + password);
		Player.Execute("click SignIn");
	}

	[Fact]
	public void VersionAtOrBelowTheMinimumShowsTheForm()
	{
		StartApp();
		Player.RunFor(2f);
		// "[4] <Sign In>" without "(disabled)" means the form can be used.
		Assert.Contains("[4] <Sign In>", Player.Look());
		Assert.DoesNotContain("Time to update!", Player.Look());
	}

	[Fact]
	public void VersionBelowTheMinimumAsksForAnUpdateAndLeavesTheFormDisabled()
	{
		// Copies the content folder to a temporary one with MinimumVersion raised from 1.0.0 to
		// 1.1.0.
		string content = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content"), "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(content, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "content"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.WriteAllText(copy, File.ReadAllText(file).Replace("<MinimumVersion>1.0.0<", "<MinimumVersion>1.1.0<"));
		}
		Services.Stop();
		// The server restarts on the same port because WWW_ORIGIN already names it.
		Services.Start(Services.Port, content);
		StartApp();
		UntilShown("Time to update!");
		Player.Execute("click DialogOK");
		// Dismissing the dialog leaves the form disabled.
		Assert.DoesNotContain("Time to update!", Player.Look());
		Assert.Contains("<Sign In> (disabled)", Player.Look());
		Directory.Delete(content, true);
	}

	public class WithoutServices : AppTest
	{
		public WithoutServices() : base(withServices: false) { }

		[Fact]
		public void NoConnectionWaitsForTheServiceThenOffersTheForm()
		{
			StartApp();
			UntilShown("Internet connection required!");
			Assert.Contains("No internet connection", Player.Look());
			// Starting the server on the port WWW_ORIGIN names lets the waiting app find the
			// service.
			Services.Start(Services.Port);
			Until(() => !Player.Look().Contains("Internet connection required!"));
			Assert.DoesNotContain("No internet connection", Player.Look());
			SignIn("teacher", "apple");
			UntilShown("<Create new game room>");
		}
	}

	[Fact]
	public void TeacherReachesTheMainMenu()
	{
		StartApp();
		SignIn("teacher", "apple");
		UntilShown("<Create new game room>");
		Assert.Contains("none", Player.Look());
	}

	[Fact]
	public void StudentIsTurnedBackToTheForm()
	{
		StartApp();
		SignIn("student", "pear");
		// Valid student credentials are turned back with a dialog.
		UntilShown("Only for teachers and admins!");
		Player.Execute("click DialogOK");
		Assert.Contains("<Sign In>", Player.Look());
		Assert.DoesNotContain("<Create new game room>", Player.Look());
	}

	[Fact]
	public void WrongPasswordIsRefused()
	{
		StartApp();
		SignIn("teacher", "pear");
		UntilShown("Invalid username or password!");
	}

	[Fact]
	public void EmptyPasswordSendsNothing()
	{
		StartApp();
		SignIn("teacher", "");
		// After a second, the button is still enabled and "Signing in" never appears.
		Player.RunFor(1f);
		Assert.Contains("[4] <Sign In>\n", Player.Look().Replace("\r", ""));
		Assert.DoesNotContain("Signing in", Player.Look());
	}

	[Fact]
	public void ReturnInThePasswordFieldSignsIn()
	{
		StartApp();
		UntilShown("<Sign In>");
		Player.Execute("type UserName teacher");
		Player.Execute("type Password apple");
		// Return in the password field acts as the Sign In button.
		Player.Execute("key Return");
		UntilShown("<Create new game room>");
	}

	[Theory]
	[InlineData("teacher", "Password reminder sent.  Please check your email.")]
	[InlineData("nobody", "Invalid username.")]
	[InlineData("noemail", "No email address for this account.")]
	public void ForgotPasswordSendsAReminder(string userName, string answer)
	{
		StartApp();
		UntilShown("<Forgot password>");
		// Each user name below gets its own answer from the service.
		Player.Execute("click ForgotPassword");
		Assert.Contains("Forgot password?", Player.Look());
		Player.Execute("type DialogInput " + userName);
		Player.Execute("click DialogOK");
		UntilShown(answer);
	}

	[Fact]
	public void ForgotPasswordCancelClosesTheDialog()
	{
		StartApp();
		UntilShown("<Forgot password>");
		Player.Execute("click ForgotPassword");
		// Cancel only closes the dialog.
		Player.Execute("click DialogCancel");
		Assert.DoesNotContain("Forgot password?", Player.Look());
		Assert.Contains("[4] <Sign In>", Player.Look());
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RememberMeFillsTheFormAfterARestart(bool rememberMe)
	{
		StartApp();
		UntilShown("<Sign In>");
		if (rememberMe)
		{
			Player.Execute("click RememberMe");
		}
		SignIn("teacher", "apple");
		UntilShown("<Create new game room>");
		Player.Quit();
		string prefs = File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
		// Only a remembered sign-in leaves the profile's first name in the prefs file.
		Assert.Equal(rememberMe, prefs.Contains("TF_FirstName 1001"));

		Player.Reset();
		StartApp();
		UntilShown("<Sign In>");
		Assert.Contains(rememberMe ? "UserName: \"teacher\"" : "UserName: \"\"", Player.Look());
		// A remembered password is shown masked as five asterisks.
		Assert.Contains(rememberMe ? "Password: \"*****\"" : "Password: \"\"", Player.Look());
	}
}
