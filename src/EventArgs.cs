/*
 * Event data for browser authentication and cursor-lock changes; the authentication data is built
 * by parsing a pipe-delimited string.
 */
using System;

public class BrowserAuthenticatedEventArgs : EventArgs
{
	#region Constructors and Destructors

	public BrowserAuthenticatedEventArgs()
	{
		GameName = string.Empty;
		ProfileTypeId = 0;
	}

	public BrowserAuthenticatedEventArgs(string userCredentials)
	{
		// "Name|3" gives GameName "Name" and ProfileTypeId 3. Fields after the second are ignored,
		// and fewer than two fields or a non-numeric second field throws.
		string[] parameters = userCredentials.Split('|');
		GameName = parameters[0];
		ProfileTypeId = int.Parse(parameters[1]);
	}

	#endregion

	#region Public Properties

	public string GameName { get; protected set; }

	public int ProfileTypeId { get; protected set; }

	#endregion
}

public class ExternalCursorLockChangedEventArgs : EventArgs
{
	#region Constructors and Destructors

	public ExternalCursorLockChangedEventArgs()
	{
	}

	public ExternalCursorLockChangedEventArgs(bool cursorLockState)
	{
		CursorLockState = cursorLockState;
	}

	#endregion

	#region Public Properties

	public bool CursorLockState { get; set; }

	#endregion
}
