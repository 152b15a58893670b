/*
 * Exercises the game's utility classes on the simulated engine. Each test sets its own inputs,
 * such as the network state, an OS string or a clipping plane, and then checks the callbacks or
 * values that come back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalnoDor;
using UnityEngine;
using Xunit;

public class UtilityTests
{
	[Fact]
	public void ConnectionChecksAndIpFollowTheNetwork()
	{
		foreach (bool online in new[] { true, false })
		{
			// Each pass builds its own game so the online flag starts fresh, and the using
			// disposes it before the next pass.
			using var game = new Game(online, toGameplay: false);
			bool? internet = null, bliss = null;
			string ip = "none yet";
			InternetUtils.CheckConnectionStatus(available => internet = available);
			BlissUtils.CheckConnectionStatus(available => bliss = available);
			InternetUtils.GetIp(address => ip = address);
			// The callbacks only arrive after engine frames run, so the asserts hold only after
			// this wait. Offline, GetIp hands back null.
			game.Wait(.1f);
			Assert.Equal(online, internet);
			Assert.Equal(online, bliss);
			Assert.Equal(online ? "127.0.0.1" : null, ip);
		}
	}

	[Fact]
	public void BuildDateCountsDaysAndTwoSecondStepsFrom2000()
	{
		var version = typeof(BlissUtils).Assembly.GetName().Version;
		// Build counts whole days from 2000-01-01 and Revision counts two-second steps, so a
		// Revision of 100 adds 200 seconds.
		var date = new DateTime(2000, 1, 1).AddDays(version.Build).AddSeconds(version.Revision * 2);
		Assert.Equal(date, BlissUtils.GetBuildDate());
		Assert.Equal(date.ToString("yyyy-MM-dd HH:mm"), BlissUtils.GetBuildDate("yyyy-MM-dd HH:mm"));
	}

	[Fact]
	public void ClipPolygonKeepsTheBackSideOfThePlane()
	{
		var normal = new Vector3(1, 0, 0);
		var square = new DecalPolygon(new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 2, 0));

		// The normal points along +x. With the plane at x=-1 the whole square lies in front and
		// null comes back. With the plane at x=5 it all lies behind, and the same instance is
		// returned.
		Assert.Null(DecalPolygon.ClipPolygon(square, new Plane(normal, new Vector3(-1, 0, 0))));
		Assert.Same(square, DecalPolygon.ClipPolygon(square, new Plane(normal, new Vector3(5, 0, 0))));

		// A plane at x=1 cuts the bottom and top edges at (1,0,0) and (1,2,0). These take the
		// place of the corners at x=2, in the original order.
		var half = DecalPolygon.ClipPolygon(square, new Plane(normal, new Vector3(1, 0, 0)));
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 2, 0), new Vector3(0, 2, 0) }, half.vertices);
	}

	[Theory]
	[InlineData("Android OS 9 / API-28", true)]
	[InlineData("Android OS 7.0 / API-24", true)]
	[InlineData("Android OS 6.0.1 / API-23", false)]
	[InlineData("iOS 12.1", true)]
	public void CheckDeviceAcceptsAndroidFromApiLevel24AndEveryIos(string os, bool accepted)
	{
		// From the cases, Android is accepted from API 24 upward (28 and 24 pass, 23 fails), and
		// an iOS string is accepted whatever its version.
		SystemInfo.operatingSystem = os;
		Assert.Equal(accepted, new CheckDevice().isNewDevice());
	}

	/// <summary>
	/// Yields one frame, then the coroutine of a second .75 s wait, so whatever waits on this one
	/// finishes only after "inner" is added.
	/// </summary>
	static IEnumerator Nested(CoroutineManager manager, List<string> calls)
	{
		yield return 0;
		yield return manager.WaitForSecondsThenCall(.75f, () => calls.Add("inner"));
	}

	[Fact]
	public void CoroutineManagerWaitsForEachYieldAndStopsWithItsObject()
	{
		using var game = new Game();
		var manager = GameFramework.coroutineManager;
		var calls = new List<string>();
		bool ready = false;
		manager.WaitOneFrameThenCall(() => calls.Add("frame"));
		manager.WaitUntilThenCall(() => ready, () => calls.Add("until"));
		manager.WaitWhileThenCall(() => !ready, () => calls.Add("while"));
		manager.WaitForSecondsThenCall(.5f, () => calls.Add("seconds"));
		manager.WaitForSecondsRealtimeThenCall(.5f, () => calls.Add("realtime"));
		manager.WaitThenCall(Nested(manager, calls), () => calls.Add("nested"));
		Assert.Empty(calls);
		Engine.Step();
		Assert.Equal(new[] { "frame" }, calls);
		ready = true;
		Engine.Step();
		game.Wait(.45f); // 29 frames
		// The two half-second waits have not yet elapsed, so only the frame, until and while
		// callbacks have run.
		Assert.Equal(new[] { "frame", "until", "while" }, calls);
		Engine.Step(); // the 30th frame: .5 s
		game.Wait(.3f);
		// "nested" lands after "inner" because WaitThenCall calls back only once the nested
		// coroutine, including its inner wait, has finished.
		Assert.Equal(new[] { "frame", "until", "while", "seconds", "realtime", "inner", "nested" }, calls);

		manager.WaitForSecondsThenCall(.1f, () => calls.Add("late"));
		// Destroying the manager's object stops its pending coroutine, so "late" never runs and
		// nothing throws.
		UnityEngine.Object.Destroy(manager.gameObject);
		game.Wait(.3f);
		Assert.DoesNotContain("late", calls);
		Assert.DoesNotContain("Exception:", game.Log);
	}
}
