using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using GalnoDor;
using GalnoDor.PlayFab;
using SA.Common.Pattern;
using UnityEngine;
using Xunit;

public class AccountTests
{
	/// <summary>
	/// An online game on a new install, logged in. The game service's player is the device's, and
	/// the backend keeps its accounts for the whole test run, so each test names a device of its own.
	/// </summary>
	static Game LoggedIn(string device, string data = null)
	{
		var game = new Game(online: true, data: data, toGameplay: false);
		SystemInfo.deviceName = device;
		game.Wait(1.5f);
		Assert.True(GameFramework.playFabManager.isLoggedIn);
		return game;
	}

	static string Google => "4/" + Singleton<UM_GameServiceManager>.Instance.Player.PlayerId;
	static string Device => ObscuredPrefs.GetString("uniqueInstallationIdentifier");

	[Fact]
	public void DeviceLoginGivesWayToTheGameServiceAccountAndARunSavesStatistics()
	{
		using (var offline = new Game())
		{
			offline.Wait(6);
			Assert.True(GameFramework.playFabManager.isInitialized);
			Assert.False(GameFramework.playFabManager.isLoggedIn);
			Assert.DoesNotContain(": logged in", offline.Log);

			// The connection comes back: the next try logs the device in, on the fallback account.
			offline.GoOnline();
			offline.Wait(20);
			Assert.True(GameFramework.playFabManager.isLoggedIn);
		}

		using var game = LoggedIn("first");
		var playFab = GameFramework.playFabManager;
		string account = playFab.accountInfo.AccountInfo.PlayFabId;
		Assert.True(playFab.isInitialized);
		Assert.Contains("LoginWithAndroidDeviceID " + Device + ": AccountNotFound", game.Log);
		Assert.Contains("LoginWithGoogleAccount " + Google + ": created account " + account, game.Log);
		Assert.Contains("LinkAndroidDeviceID " + Device + ": linked to account " + account, game.Log);

		game.StackRun(.8f);
		game.Wait(10);
		// Past the fallback's timeout, which finds the device logged in and creates nothing.
		Assert.Single(game.Log.Split('\n'), l => l.Contains(": created account"));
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
		using var game = LoggedIn("saver");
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

	/// <summary>
	/// The game service signs in at every start, so every account here has its game-service link and
	/// no play reaches ResolveConflicts: it is called as the detection of another account's link would.
	/// </summary>
	[Fact]
	public void ANextStartLogsInWithTheDeviceAndLinksTheGameServiceAndAConflictIsAutoResolved()
	{
		string data, account;
		using (var game = LoggedIn("second"))
		{
			data = game.Data;
			account = GameFramework.playFabManager.accountInfo.AccountInfo.PlayFabId;
		}

		using (var game = LoggedIn("second", data))
		{
			var playFab = GameFramework.playFabManager;
			Assert.Contains("LoginWithAndroidDeviceID " + Device + ": logged in to account " + account, game.Log);
			Assert.Contains("LinkGoogleAccount " + Google + ": already linked to account " + account, game.Log);
			Assert.DoesNotContain(": created account", game.Log);

			// Auto-resolution keeps the logged-in account and force-links this device to it.
			bool? restore = null;
			playFab.onRestoreData += force => restore = force;
			typeof(PlayFabManager).GetMethod("ResolveConflicts", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(playFab, new object[] { PlayFabManager.LoginMethod.GooglePlay });
			Assert.True(restore);
			Assert.Contains("LinkAndroidDeviceID " + Device + ": already linked to account " + account, game.Log);
			playFab.SaveData("k", "v");
			Assert.Contains("UpdateUserData k (1)", game.Log);

			// Each time the session expires, the device logs in to the same account again.
			for (int i = 0; i < 2; i++)
			{
				Game.EndBackendSession();
				game.Wait(6);
				Assert.True(playFab.isLoggedIn);
			}
			Assert.DoesNotContain("Exception:", game.Log);
		}
	}
}
