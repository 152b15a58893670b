using System;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using GalnoDor;
using GalnoDor.PlayFab;
using PlayFab;
using PlayFab.ClientModels;
using SA.Common.Pattern;
using Xunit;

public class AccountTests
{
	/// <summary>An online game on a new install, past its fallback account (created 10 s after the start).</summary>
	static Game LoggedIn()
	{
		var game = new Game(online: true);
		game.Wait(9);
		Assert.True(GameFramework.playFabManager.isLoggedIn);
		return game;
	}

	/// <summary>
	/// Calls a private method of the manager. The game-service sign-in comes while the device login
	/// runs, so its detection is delayed and then dropped as already seen: no public path reaches Link
	/// or ResolveConflicts.
	/// </summary>
	static void Call(string method, params object[] args) =>
		typeof(PlayFabManager).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameFramework.playFabManager, args);

	static void LinkGoogle(bool force, Action<PlayFabError> onError = null) =>
		Call("Link", PlayFabManager.LoginMethod.GooglePlay, force, null, onError);

	[Fact]
	public void DeviceLoginFallsBackToANewAccountAndARunSavesStatistics()
	{
		using (var offline = new Game())
		{
			offline.Wait(6);
			Assert.True(GameFramework.playFabManager.isInitialized);
			Assert.False(GameFramework.playFabManager.isLoggedIn);
			Assert.DoesNotContain("PlayFab", offline.Log);
		}

		using var game = new Game(online: true);
		var playFab = GameFramework.playFabManager;
		string device = "LoginWithAndroidDeviceID " + ObscuredPrefs.GetString("uniqueInstallationIdentifier");
		game.Wait(7.5f);
		Assert.Contains(device + ": AccountNotFound", game.Log);
		Assert.True(playFab.isInitialized);
		Assert.False(playFab.isLoggedIn);
		game.Wait(1);
		Assert.Contains(device + ": created account " + playFab.accountInfo.AccountInfo.PlayFabId, game.Log);

		game.StackRun(.8f);
		game.Wait(10);
		var data = playFab.accountInfo.UserData;
		Assert.Equal(1u, playFab.accountInfo.UserDataVersion);
		Assert.Contains("> Rank: 1", data["Progresion Info"].Value);
		Assert.Equal("Pixel 3", data[PlayFabManager.LAST_LOGIN_DEVICE_KEY].Value);
		Assert.NotEmpty(data[PlayFabManager.LAST_LOGIN_DATE_KEY].Value);
		Assert.DoesNotContain("Exception:", game.Log);
	}

	[Fact]
	public void SaveDataSplitsLongValuesAndIsDroppedWhileRecovering()
	{
		using var game = LoggedIn();
		var playFab = GameFramework.playFabManager;
		string value = new string('a', 10000) + new string('b', 10000) + new string('c', 5000);

		playFab.isRecovering = true;
		playFab.SaveData("x", value);
		Assert.DoesNotContain("UpdateUserData", game.Log);

		playFab.isRecovering = false;
		playFab.SaveData("x", value);
		bool updated = false;
		playFab.ForceUpdateAccountInfo(() => updated = true);
		Assert.True(updated);
		Assert.Contains("UpdateUserData x (10000), x_1 (10000), x_2 (5000), lastLoginDate", game.Log);
		var data = playFab.accountInfo.UserData;
		Assert.Equal(value, data["x"].Value + data["x_1"].Value + data["x_2"].Value);
		Assert.Equal(1u, playFab.accountInfo.UserDataVersion);
	}

	[Fact]
	public void GameServiceLinkIsRefusedThenForcedAndAConflictIsAutoResolved()
	{
		string first, google;
		using (var game = LoggedIn())
		{
			first = GameFramework.playFabManager.accountInfo.AccountInfo.PlayFabId;
			LinkGoogle(true);
			google = "LinkGoogleAccount 4/" + Singleton<UM_GameServiceManager>.Instance.Player.PlayerId;
			Assert.Matches(google + ": (linked to|moved from .* to) account " + first, game.Log);
		}

		using (var game = LoggedIn())
		{
			var playFab = GameFramework.playFabManager;
			string second = playFab.accountInfo.AccountInfo.PlayFabId;
			PlayFabError refused = null;
			LinkGoogle(false, e => refused = e);
			Assert.Equal(PlayFabErrorCode.LinkedAccountAlreadyClaimed, refused?.Error);

			// Auto-resolution keeps the logged-in account and force-links this device to it.
			bool? restore = null;
			playFab.onRestoreData += force => restore = force;
			Call("ResolveConflicts", PlayFabManager.LoginMethod.GooglePlay);
			Assert.True(restore);
			Assert.Contains("LinkAndroidDeviceID " + ObscuredPrefs.GetString("uniqueInstallationIdentifier") + ": already linked to account " + second, game.Log);
			playFab.SaveData("k", "v");
			Assert.Contains("UpdateUserData k (1)", game.Log);

			LinkGoogle(true);
			Assert.Contains(google + ": moved from account " + first + " to account " + second, game.Log);
			playFab.ForceUpdateAccountInfo(null);
			Assert.Contains(LoginIdentityProvider.GooglePlay, playFab.accountInfo.PlayerProfile.LinkedAccounts.Select(a => a.Platform));
			Assert.DoesNotContain("Exception:", game.Log);
		}
	}
}
