/*
 * Event data carrying one float amount, which can also be set after construction.
 */
using System;

public class AmountEventArgs : EventArgs
{
	#region Constructors and Destructors

	public AmountEventArgs()
	{
	}

	public AmountEventArgs(float amount)
	{
		Amount = amount;
	}

	#endregion

	#region Public Properties

	public float Amount { get; set; }

	#endregion
}
