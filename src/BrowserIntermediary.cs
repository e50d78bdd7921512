/*
 * Component that keeps a static reference to the first instance to wake. It re-raises cursor-lock
 * and authentication notifications as events to any subscribers.
 */
using UnityEngine;
using System;

public class BrowserIntermediary : MonoBehaviour
{
	#region Static Fields

	public static BrowserIntermediary browserIntermediary;

	#endregion

	#region Events

	public event EventHandler<ExternalCursorLockChangedEventArgs> ExternalCursorLockChanged;

	public event EventHandler<BrowserAuthenticatedEventArgs> BrowserAuthenticated;

	#endregion

	#region Public Properties

	public static bool BrowserAllowsFullScreen { get; protected set; }

	#endregion

	#region Function Messages

	void Awake()
	{
		// Later instances leave the static reference pointing at the first one.
		if(browserIntermediary == null)
		{
			browserIntermediary = this;
		}
	}

	#endregion

	#region External Function Wrappers

	/// <summary>
	/// Raises the event with this component as sender; with no subscribers, nothing happens.
	/// </summary>
	void OnBrowserAuthenticated(BrowserAuthenticatedEventArgs e)
	{
		if (BrowserAuthenticated != null)
		{
			BrowserAuthenticated(this, e);
		}
	}

	void OnExternalCursorLockChanged(ExternalCursorLockChangedEventArgs e)
	{
		if (ExternalCursorLockChanged != null)
		{
			ExternalCursorLockChanged(this, e);
		}
	}

	#endregion
}
