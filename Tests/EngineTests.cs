using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using DG.Tweening;
using GalnoDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The engine stand-in's and DOTween's rules, through the game where it rests on them, and the scene pieces.</summary>
public class EngineTests
{

	static void StepUntil(System.Func<bool> done)
	{
		for (int i = 0; !done(); i++) { Assert.True(i < 1200, "timed out"); Engine.Step(); }
	}

	[Fact]
	public void ScenesWakeWholeAndLoadsKeepDontDestroyOnLoadObjects()
	{
		using var game = new Game(toGameplay: false);
		// The boot's services find themselves while their Awake runs: one of each, no second copy.
		Assert.Single(Object.FindObjectsOfType<DbManagerBase>());
		Assert.Single(Object.FindObjectsOfType<GameFramework>());
		Assert.Single(Object.FindObjectsOfType<GalnoDor.PlayFab.PlayFabManager>());
		var db = DbManager.get;
		game.Wait(1.5f);
		// The copies woke, so they start: DbManager's Start as well as LoadingManager's.
		Assert.Equal(2, game.Log.Split('\n').Count(l => l.StartsWith("GameAnalytics Initialize")));
		Assert.Null(Game.Find<GameplayManager>()); // LoadSceneAsync held by allowSceneActivation
		game.Wait(.6f);
		var building = Game.Find<BuildingManager>();
		Assert.Same(db, Game.Find<DbManager>());
		// Its Awake reads the cakes set after AddComponent: the scene was whole before any Awake.
		Assert.Equal("cake_vanilla(Clone)", building.currentCakeView.gameObject.name);
		Assert.Same(building.currentCakeView, GameplayManager.get.currentCakeView);
		Assert.Single(building.currentCakeView.GetComponentsInChildren<RocketSection>()); // Start ran once
		// Inactive objects neither wake nor start: no time bar, no results.
		Assert.DoesNotContain("TimeBar", game.Screen);
		Assert.Null(Game.Find<ResultsPanel>());
		var box = Game.Find<PrefabBox>();
		game.Run("key R"); // LoadScene(1)
		Assert.True(building == null);
		Assert.NotNull(Game.Find<BuildingManager>());
		Assert.Same(db, Game.Find<DbManager>());
		Assert.True(box);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void InstantiateRepointsInsideTheCopyAndDestroyWaitsForTheFrameEnd()
	{
		using var game = new Game();
		var building = Game.Find<BuildingManager>();
		var prefab = building.cakePrefabs[0];
		var cake = building.currentCakeView;
		Assert.NotSame(prefab.melt, cake.melt);
		Assert.Same(cake.transform, cake.melt.parent);
		Assert.Equal("Melt", cake.melt.gameObject.name);
		Assert.Same(cake.transform, cake.rocketCap.transform.parent);
		Assert.Same(prefab.preSectionPrefab, cake.preSectionPrefab); // outside the hierarchy: kept
		Assert.Equal(prefab.zones.Select(z => z.maxPieces), cake.zones.Select(z => z.maxPieces));
		Assert.Equal(2, building.currentPreSection.GetComponent<Renderer>().materials.Length);
		Assert.NotNull(building.currentPreSection.GetComponent<BoxCollider>());

		game.Run("call BuildingManager.MakeOrReplaceCake cake_chocolate");
		Assert.True(cake);
		Engine.Step();
		Assert.True(cake == null);
		Assert.Equal("cake_chocolate(Clone)", GameplayManager.get.currentCakeView.gameObject.name);
		Assert.DoesNotContain("Exception:", game.Log);
	}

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
		Assert.Equal(new[] { "frame", "until", "while" }, calls);
		Engine.Step(); // the 30th frame: .5 s
		game.Wait(.3f);
		Assert.Equal(new[] { "frame", "until", "while", "seconds", "realtime", "inner", "nested" }, calls);

		manager.WaitForSecondsThenCall(.1f, () => calls.Add("late"));
		Object.Destroy(manager.gameObject);
		game.Wait(.3f);
		Assert.DoesNotContain("late", calls);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void WebRequestsGoThroughTheProxyAndFailWithoutAnAnswer()
	{
		using var game = new Game(online: true);
		string ip = "";
		InternetUtils.GetIp(a => ip = a);
		game.Wait(.1f);
		Assert.Equal("127.0.0.1", ip);

		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		var dead = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		InternetUtils.GetIp(a => ip = a); // its check is already on its way through the live proxy
		System.Environment.SetEnvironmentVariable("http_proxy", dead);
		bool? up = null;
		InternetUtils.CheckConnectionStatus(a => up = a);
		game.Wait(.1f);
		Assert.False(up);   // error
		Assert.Null(ip);    // the address request got no answer: isNetworkError
	}

	[Fact]
	public void CounterCountsUpAndASecondStartReadsWhatTheFirstStored()
	{
		string data;
		using (var game = new Game())
		{
			data = game.Data;
			game.Run("call CurrencyManager.AddCurrency SC 100");
			game.Wait(.25f);
			Assert.InRange(int.Parse(Game.Named<Text>("SC").text), 201, 299);
			game.Wait(.3f);
			Assert.Contains("text SC: 300", game.Screen);
		}
		// The stored database version (PlayerPrefs) keeps the database from being copied afresh.
		using var again = new Game(data: data);
		Assert.Contains("text SC: 300", again.Screen);
	}

	[Fact]
	public void RankBarFillsAtItsSpeedFromOneKeyPress()
	{
		using var game = new Game();
		var bar = Game.Named<Image>("RankBar").rectTransform;
		game.Run("key T");
		game.Wait(.2f);
		Assert.InRange(bar.sizeDelta.x, 50, 65); // 120 units at 300 a second
		game.Wait(.3f);
		Assert.Equal(120, bar.sizeDelta.x, 2);
		Assert.Equal(40, DbManager.get.currentState.currentRankExp); // the key counted once
	}

	[Fact]
	public void TapPlacesOneSectionThatBouncesBackWhileTheCakeTurnsOn()
	{
		using var game = new Game();
		var building = Game.Find<BuildingManager>();
		var cake = building.currentCakeView;
		float angle = cake.transform.eulerAngles.y;
		game.Wait(1);
		Assert.InRange((cake.transform.eulerAngles.y - angle + 360) % 360, 44.5f, 45.5f); // Incremental
		game.TapAt(.9f);
		var placed = cake.GetComponentsInChildren<RocketSection>()[0].transform;
		float width = placed.localScale.x;
		game.Wait(.2f);
		Assert.Equal(.42f, placed.localScale.y, 2); // relative dip of .08
		Assert.Equal(-.025f, placed.localPosition.y, 2);
		game.Wait(.3f);
		Assert.Equal(.5f, placed.localScale.y, 3);  // yoyo back
		Assert.Equal(0, placed.localPosition.y, 3);
		Assert.Equal(width, placed.localScale.x);
		Assert.Equal(2, cake.GetComponentsInChildren<RocketSection>().Length); // the touch lasted one frame
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void ToppingGameAndResultsStartOnlyWhenTheRunEnds()
	{
		using var game = new Game();
		game.StackRun(.92f);
		Assert.DoesNotContain("TimeBar", game.Screen);
		StepUntil(() => Game.Find<GameTopping>() != null);
		game.Wait(1.25f);
		Assert.Contains("image TimeBarFilling: time_bar_filling fill 0.75", game.Screen); // 75 frames of 5 s
		Assert.Null(Game.Find<ResultsPanel>());
		StepUntil(() => Game.Find<ResultsPanel>() != null);
		var results = Game.Find<ResultsPanel>().transform;
		Assert.InRange(results.localScale.x, 0, .1f); // From zero
		game.Wait(1);
		Assert.Equal(1, results.localScale.x, 3);
		Assert.Contains("image Star3: star", game.Screen);
		Assert.Equal(30, DbManager.get.currentState.currentRankExp); // OnComplete ran once: 3 stars × 10
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void ScenePiecesDoTheirPart()
	{
		using var game = new Game(toGameplay: false);
		StepUntil(() => Game.Find<GameplayManager>() != null);
		Assert.Null(Game.Find<DevPanel>()); // removed on wake, with its button
		Assert.DoesNotContain("ShowHiddenButton", game.Screen);

		Assert.Contains("text Message: Tap to stack!", game.Screen);
		var pop = Game.Find<FeedbackMessage>();
		var bubble = pop.container.transform;
		Assert.Equal(0, bubble.localScale.x, 3);
		game.Wait(.4f);
		Assert.InRange(bubble.localScale.x, .4f, .6f);
		game.Wait(.4f);
		Assert.True(pop == null);
		Assert.DoesNotContain("Tap to stack!", game.Screen);

		var animator = Game.Find<animatePeople>().GetComponent<Animator>();
		var parameters = (Dictionary<string, object>)typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(animator);
		Assert.Equal(1, parameters["anim"]);

		// A tap on the TextureQuad (centre at -2,-2, 1.5 wide) at uv (.75, .25).
		game.Run("tap 228 120");
		var quad = Game.Find<PaintMesh>().transform.GetChild(0);
		var mark = quad.GetChild(0);
		Assert.Equal(.25f, mark.localPosition.x, 3);
		Assert.Equal(-.1875f, mark.localPosition.y, 3); // y scaled by half the quad's width
		Assert.Equal(.02f, mark.localScale.x, 3);

		var hand = Game.Named<Image>("Hand");
		Assert.Equal(1, hand.color.a);
		game.Wait(1);
		Assert.InRange(hand.color.a, .01f, .99f);

		var record = Game.Find<RecordLine>();
		for (int i = 0; i < 8; i++) game.TapAt(.97f); // with the tap above, nine placed
		Engine.Step();
		Assert.False(record.explosionParticles.isPlaying);
		game.TapAt(.97f); // the 11th section, at 5, reaches the line
		Engine.Step();
		Assert.True(record.explosionParticles.isPlaying);
		game.Wait(.6f);
		Assert.Equal(0, record.lines.color.a);
		Assert.Equal(0, record.recordText.color.a);
		Assert.Equal(0, hand.color.a);
		Assert.Equal(0, Game.Named<Image>("Line").color.a);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void TweensRestartTheirLoopsAndEndQuietlyWithTheirTarget()
	{
		using var game = new Game();
		var probe = new GameObject("Probe").transform;
		int completed = 0;
		probe.DOScale(2, .5f).SetLoops(2, LoopType.Restart).SetEase(Ease.Linear).OnComplete(() => completed++);
		game.Wait(.6f);
		Assert.Equal(1.2f, probe.localScale.x, 2);
		game.Wait(.6f);
		Assert.Equal(2, probe.localScale.x);
		Assert.Equal(1, completed);

		var doomed = new GameObject("Doomed");
		doomed.transform.DOScale(2, .5f).OnComplete(() => completed++);
		Object.Destroy(doomed);
		game.Wait(1);
		Assert.Equal(1, completed);
		Assert.DoesNotContain("Exception:", game.Log);
	}
}
