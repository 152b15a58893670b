/*
 * Component that subscribes its handlers to the PlayFab manager's events in Awake; reading
 * GameFramework.playFabManager creates that manager first if none exists. Most handlers have empty
 * bodies, and StopRecoveringData clears the manager's isRecovering flag.
 */
using System;
using PlayFab;
using UnityEngine;

namespace GalnoDor.PlayFab
{
	using PlayFabModel = global::PlayFab.ClientModels;

	public class PlayFabBridge : MonoBehaviour
	{
		private void Awake()
		{
			GameFramework.playFabManager.onDifferentUserDetected += OnDifferentUserDetected;
			GameFramework.playFabManager.onAskUserToLinkAccount += OnAskUserToLinkAccount;
			GameFramework.playFabManager.onRestoreData += OnRestoreData;
			GameFramework.playFabManager.onDataSaved += OnDataSaved;
			GameFramework.playFabManager.onLogin += OnLogin;
		}

		private void OnDifferentUserDetected(PlayFabModel.GetPlayerCombinedInfoResultPayload previousUser,
			PlayFabModel.GetPlayerCombinedInfoResultPayload newUser, Action<PlayFabModel.GetPlayerCombinedInfoResultPayload> onUserChosen)
		{
		}

		private void OnAskUserToLinkAccount(string account, Action onYes, Action onNo)
		{
			string message = GameFramework.dbManager.Localize("PLAYFAB_ASK_FOR_LINK");
			// The localized template gets the account as its {0} argument; braces in it that are
			// not valid format items make string.Format throw.
			message = string.Format (message, account);
		}

		private void OnRestoreData(bool forceRestore)
		{
		}

		private void RestoreData()
		{
			StopRecoveringData ();
		}

		private void StopRecoveringData()
		{
			GameFramework.playFabManager.isRecovering = false;
		}

		private void OnDataSaved(uint dataVersion)
		{
		}

		private void OnLogin()
		{
		}
	}
}
