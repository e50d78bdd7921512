/*
 * Counts elapsed time from a TimeProvider, with or without a duration. While running, Tick is
 * subscribed to the provider's Elapsed event; it adds each delta to ElapsedTime and raises Ticked.
 * When a set duration is reached, it unsubscribes, marks itself stopped and raises Stopped. New
 * timers start paused, so Start, StartOver or StartNew is needed first. IsTicking decides whether
 * each call adds or removes the handler.
 */
using UnityEngine;
using System;

public class Timer
{
	private TimeProvider time;

	public Timer(TimeProvider provider, float? duration = null, float elapsedTime = 0)
	{
		// A null duration means no limit; otherwise a starting elapsed time beyond the duration is
		// rejected, for example 2 against a duration of 1.5.
		if (duration != null && elapsedTime > duration) {
			throw new ArgumentOutOfRangeException("elapsedTime", "A timer may not be started with more elapsed time than the duration allows.");
		}

		ElapsedTime = elapsedTime;
		Duration = duration;
		IsPaused = true;
		time = provider;
	}
	
	public event EventHandler Started;
	public event EventHandler<AmountEventArgs> Ticked;
	public event EventHandler Stopped;
	public bool IsStopped { get; protected set; }
	public bool IsPaused { get; protected set; }
	public bool IsTicking {
		get { return !IsPaused && !IsStopped; }
	}
	public float? Progress {
		// Elapsed time over duration passed through Clamp with bounds 0 and 1, e.g. 0.75 of 1.5
		// gives 0.5; null when there is no duration.
		get { return Duration == null ? (float?)null : (ElapsedTime / Duration.Value).Clamp(0, 1f); }
	}
	public float ElapsedTime { get; protected set; }
	public float? Duration { get; protected set; }

	public static Timer StartNew(TimeProvider provider, float? duration = null, float elapsedTime = 0)
	{
		var timer = new Timer(provider, duration, elapsedTime);
		timer.Start();
		return timer;
	}

	public void Start()
	{
		if (!IsTicking) {
			time.Elapsed += Tick;
		}
		IsPaused = false;
		OnStarted(EventArgs.Empty);
	}
	
	public void Pause()
	{
		if (IsTicking) {
			time.Elapsed -= Tick;
		}
		IsPaused = true;
	}
	
	public void Reset()
	{
		if (IsTicking) {
			time.Elapsed -= Tick;
		}
		ElapsedTime = 0f;
		IsStopped = false;
		IsPaused = true;
	}

	public void Reset(float? duration)
	{
		if (IsTicking) {
			time.Elapsed -= Tick;
		}
		Duration = duration;
		ElapsedTime = 0f;
		IsStopped = false;
		IsPaused = true;
	}
	
	/// <summary>
	/// Restarts from the given elapsed time and clears the stopped state, so a finished timer runs
	/// again; the sign-in reconnection polling relies on this.
	/// </summary>
	public void StartOver(float elapsedTime = 0)
	{
		if (!IsTicking) {
			time.Elapsed += Tick;
		}
		ElapsedTime = elapsedTime;
		IsStopped = false;
		IsPaused = false;
		OnStarted(EventArgs.Empty);
	}

	/// <summary>
	/// Detaches the handler and drops every subscriber of the three events; IsStopped makes
	/// IsTicking false afterwards.
	/// </summary>
	public void Clear()
	{
		if (IsTicking) {
			time.Elapsed -= Tick;
		}
		IsStopped = true;
		IsPaused = false;
		Started = null;
		Ticked = null;
		Stopped = null;
	}
	
	void Tick(object sender, AmountEventArgs e)
	{
		// Ticked is raised before the stop check, so the final frame still reports a tick.
		ElapsedTime += e.Amount;
		
		OnTicked(e);
		
		// With a null duration Progress is null, which never equals 1, so the timer runs until
		// paused, reset or cleared.
		if (Progress == 1f) {
			time.Elapsed -= Tick;
			IsStopped = true;
			OnStopped(EventArgs.Empty);
		}
	}
	
	void OnStarted(EventArgs e)
	{
		if (Started != null) {
			Started(this, e);
		}
	}
	
	void OnTicked(AmountEventArgs e)
	{
		if (Ticked != null) {
			Ticked(this, e);
		}
	}
	
	void OnStopped(EventArgs e)
	{
		if (Stopped != null) {
			Stopped(this, e);
		}
	}
}
