using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The game's own behaviours driven frame by frame on the Unity stand-in.</summary>
public class FramePumpTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts from a reset Engine.
	/// </summary>
	public FramePumpTests() { Engine.Reset(); }

	/// <summary>
	/// Two keys with slope 1 run from value 1 at time 0 to value 2 at time 1, giving a straight
	/// ramp.
	/// </summary>
	static AnimationCurve Ramp() { return new AnimationCurve(new Keyframe(0f, 1f, 1f, 1f), new Keyframe(1f, 2f, 1f, 1f)); }

	[Fact]
	public void ScaleTweenFollowsItsCurvesInScaledOrUnscaledTime()
	{
		var scaled = new GameObject("scaled").AddComponent<ScaleTween>();
		var unscaled = new GameObject("unscaled").AddComponent<ScaleTween>();
		foreach (var tween in new[] { scaled, unscaled })
		{
			tween.onceLoopSec = 4f;
			tween.m_curveX = tween.m_curveY = tween.m_curveZ = Ramp();
		}
		unscaled.updateMode = ScaleTween.eUpdateMode.UnScaledTime;
		// With a time scale of 0 the scaled tween stays at its start value of 1, while the
		// unscaled one moves on to 1.5, the ramp's midpoint.
		Time.timeScale = 0f;
		for (int i = 0; i < 60; i++) Engine.Frame();

		Assert.Equal(1f, scaled.transform.localScale.x, 3);
		Assert.Equal(1.5f, unscaled.transform.localScale.x, 2);
	}

	[Fact]
	public void BackButtonRunsTheNewestEnabledEntryOnEscape()
	{
		new GameObject("dispatcher").AddComponent<BackButtonDispatcher>();
		BackButtonDispatcher.Clear();
		var calls = new List<string>();
		BackButtonDispatcher.Add(() => { calls.Add("first"); return true; });
		uint second = BackButtonDispatcher.Add(() => { calls.Add("second"); return true; });
		Engine.Frame();
		BackButtonDispatcher.Remove(second);

		Input.SetKeyDown(KeyCode.Escape);
		Engine.Frame();
		Input.SetKeyDown(KeyCode.Escape);
		Engine.Frame();

		Assert.Equal(new[] { "first" }, calls);
	}
}
