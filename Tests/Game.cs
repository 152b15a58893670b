using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GalnoDor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started through the Player in this process, on a fresh data folder (or a given one, for a
/// second start), with the log that the game writes. Online games reach the stand-in for the web hosts
/// through http_proxy.
/// </summary>
public sealed class Game : IDisposable
{
	static readonly Lazy<Web.Responder> web = new Lazy<Web.Responder>(() => Web.Responder.Start(0));
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = System.Console.Out;
	public readonly string Data;
	bool quit;

	public Game(bool online = false, string data = null, bool toGameplay = true)
	{
		Data = data ?? Directory.CreateTempSubdirectory("galnodor").FullName;
		Environment.SetEnvironmentVariable("http_proxy", online ? Proxy : null);
		// The database is prepared, and the backend's client session and the game service's sign-in
		// kept, once per process run; each test game is a new run.
		typeof(DbManagerBase).GetField("databasePrepared", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		EndBackendSession();
		typeof(SA.Common.Pattern.Singleton<UM_GameServiceManager>).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		System.Console.SetOut(log);
		Host.Start(Data, 1);
		if (toGameplay) Run("wait 1.1");
	}

	static string Proxy => "http://127.0.0.1:" + web.Value.Port;

	/// <summary>The backend's client session ends, as when it expires.</summary>
	public static void EndBackendSession() => typeof(PlayFab.PlayFabClientAPI).GetField("session", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);

	/// <summary>The device's network comes back, with the stand-in for the web hosts behind it.</summary>
	public void GoOnline()
	{
		Environment.SetEnvironmentVariable("http_proxy", Proxy);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public string Log => log.ToString();
	public string Screen => Host.ScreenText();

	public void Run(params string[] commands)
	{
		foreach (var line in commands) Host.Run(line);
	}

	public void Wait(float seconds) => Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>The live active component of that type on the object of that name.</summary>
	public static T Named<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);

	/// <summary>The stored amount of a currency.</summary>
	public static int Stored(string code) => DbManager.get.GetTable<Currency>().First(c => c.code == code).amount;

	/// <summary>Taps when the pulsing section is at the given share of its current limit.</summary>
	public void TapAt(float share)
	{
		var building = Find<BuildingManager>();
		int frames = 0;
		while (building.currentPreSection.transform.localScale.x < building.currentMaxScale * share && frames++ < 600) Engine.Step();
		Run("tap");
	}

	/// <summary>Stacks sections until the run ends, each tapped near the full width.</summary>
	public void StackRun(float share = .97f)
	{
		var building = Find<BuildingManager>();
		while (!building.endGame) TapAt(share);
	}

	public void Quit()
	{
		if (!quit) Run("quit");
		quit = true;
	}

	public void Dispose()
	{
		Quit();
		System.Console.SetOut(console);
	}
}
