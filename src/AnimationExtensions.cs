/*
 * Lazy extension enumerators over an Animation that yield each state, its clip or its name in the
 * Animation's own order. Nothing is read until the result is iterated.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnimationExtensions
{
	#region Extension Methods

	public static IEnumerable<AnimationState> GetStates(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			yield return state;
		}
	}

	public static IEnumerable<AnimationClip> GetClips(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			yield return state.clip;
		}
	}

	public static IEnumerable<string> GetNames(this Animation animation)
	{
		foreach (AnimationState state in animation)
		{
			yield return state.name;
		}
	}

	#endregion
}
