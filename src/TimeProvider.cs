/*
 * Passes each frame's nonzero Time.deltaTime to Elapsed subscribers so Timer instances advance
 * from one clock; frames with a zero delta, such as when timeScale is 0, raise nothing.
 */
using UnityEngine;
using System;

public class TimeProvider : MonoBehaviour
{
	public event EventHandler<AmountEventArgs> Elapsed;
	
	void Update()
	{
		if (Time.deltaTime != 0) {
			OnElapsed(new AmountEventArgs(Time.deltaTime));
		}
	}
	
	void OnElapsed(AmountEventArgs e)
	{
		if (Elapsed != null) {
			Elapsed(this, e);
		}
	}
}
