using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GalnoDor;
using GalnoDor.PlayFab;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine host's part: the device's and the build's settings, the imported assets, the scenes and
/// the player's input, given as commands.
/// </summary>
public static class Host
{
	public const string Version = "5";

	/// <summary>Starts the game as a device would: BeforeSceneLoad methods, then scene 0.</summary>
	public static void Start(string dataDir, int? seed = null)
	{
		Engine.Quit();
		Application.version = Version;
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		Application.dataPath = AppContext.BaseDirectory;
		Application.platform = RuntimePlatform.Android;
		Application.internetReachability = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("http_proxy"))
			? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		SystemInfo.deviceModel = "Pixel 3";
		SystemInfo.deviceName = "pixel";
		SystemInfo.operatingSystem = "Android OS 9 / API-28";
		Screen.width = 1080;
		Screen.height = 1920;
		Directory.CreateDirectory(Application.persistentDataPath);
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);

		Engine.buildingPrefabs = true;
		var sql = Path.Combine(AppContext.BaseDirectory, "GalnoDor.sql");
		var framework = Scenes.Object<GameFramework>("GameFramework", null);
		var db = Scenes.Object<CustomSQLManager>("DbManager", null);
		db.databaseFile = DatabaseAsset.Import(sql, Application.dataPath);
		db.workingName = "GalnoDor.db";
		Scenes.Set(db.gameObject.AddComponent<DbManager>(), "version", "1");
		var playFab = Scenes.Object<PlayFabManager>("PlayFabManager", null);
		playFab.gameObject.AddComponent<PlayFabBridge>();
		Scenes.Set(framework, "dbManagerPrefab", db.GetComponent<DbManager>());
		Scenes.Set(framework, "playFabManagerPrefab", playFab);
		Scenes.BuildPrefabs();
		Engine.buildingPrefabs = false;
		Resources.Add(nameof(GameFramework), framework.gameObject);

		Engine.sceneBuilder = Scenes.Build;
		foreach (var method in typeof(GameFramework).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
			if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
				method.Invoke(null, null);
		Engine.LoadScene(0);
	}

	/// <summary>Runs one command; returns false on quit.</summary>
	public static bool Run(string line)
	{
		var words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "wait":
				for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * 60); i > 0; i--) Engine.Step();
				break;
			case "tap":
				Input.BeginTouch(words.Length > 2 ? new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture))
					: new Vector2(Screen.width / 2f, Screen.height / 2f));
				Engine.Step();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				Engine.Step();
				break;
			case "call":
				Call(words[1], words.Skip(2).ToArray());
				break;
			case "screen":
				System.Console.Write(ScreenText());
				break;
			case "quit":
				Engine.Quit();
				return false;
			default:
				throw new ArgumentException("unknown command: " + words[0]);
		}
		return true;
	}

	/// <summary>Calls a public method on the live component of a type, as its button would.</summary>
	static void Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		var type = typeof(GameFramework).Assembly.GetTypes().First(t => t.Name == target.Substring(0, dot));
		var component = typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
		if (component == null)
		{
			Debug.LogError("call " + target + ": no live " + type.Name);
			return;
		}
		var method = type.GetMethods().First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length >= args.Length);
		var values = method.GetParameters().Select((p, i) => i < args.Length
			? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
		try { method.Invoke(component, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
	}

	/// <summary>The active Texts (object name: text) and what each active Image shows.</summary>
	public static string ScreenText()
	{
		var lines = UnityEngine.Object.FindObjectsOfType<Graphic>()
			.Select(c => c is Text t && t.enabled ? "text " + t.name + ": " + t.text
				: c is Image i && i.enabled ? "image " + i.name + ": " + (i.sprite ? i.sprite.name : "none") + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "")
				: null)
			.Where(l => l != null);
		return string.Join("", lines.Select(l => l + "\n"));
	}
}
