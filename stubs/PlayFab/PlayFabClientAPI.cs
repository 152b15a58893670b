// Stand-in for the PlayFab client API (PlayFab.PlayFabClientAPI): a plain in-memory game backend.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// The backend's accounts live in this process's memory, and the session is the account of the
    /// last successful login. Every call is answered before it returns: the result or the error
    /// carries the request's customData back. With no network every request fails with
    /// ConnectionError and changes nothing. Each request and its outcome is written with Debug.Log,
    /// one line per request: "PlayFab &lt;request&gt;: &lt;outcome&gt;".
    /// </summary>
    public static class PlayFabClientAPI
    {
        const int MaxValueLength = 10000;

        class Account
        {
            public string playFabId;
            public Dictionary<LoginIdentityProvider, string> linked = new Dictionary<LoginIdentityProvider, string>();
            public Dictionary<string, UserDataRecord> userData = new Dictionary<string, UserDataRecord>();
            public uint userDataVersion;
        }

        static int accountCount;
        static Dictionary<(LoginIdentityProvider, string), Account> owners = new Dictionary<(LoginIdentityProvider, string), Account>();
        static Dictionary<string, string> titleData = new Dictionary<string, string>();
        static Account session;

        public static bool IsClientLoggedIn()
        {
            return session != null;
        }

        #region Login
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("LoginWithCustomID", LoginIdentityProvider.CustomId, request.CustomId, request.CreateAccount, resultCallback, errorCallback, customData);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("LoginWithAndroidDeviceID", LoginIdentityProvider.AndroidDevice, request.AndroidDeviceId, request.CreateAccount, resultCallback, errorCallback, customData);
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("LoginWithIOSDeviceID", LoginIdentityProvider.IosDevice, request.DeviceId, request.CreateAccount, resultCallback, errorCallback, customData);
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("LoginWithGameCenter", LoginIdentityProvider.GameCenter, request.PlayerId, request.CreateAccount, resultCallback, errorCallback, customData);
        }

        /// <summary>
        /// The ServerAuthCode itself identifies the Google player.
        /// </summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Login("LoginWithGoogleAccount", LoginIdentityProvider.GooglePlay, request.ServerAuthCode, request.CreateAccount, resultCallback, errorCallback, customData);
        }

        /// <summary>
        /// An unknown identity is refused with AccountNotFound unless createAccount, which makes a
        /// new account owning it. A failed login leaves the session as it was.
        /// </summary>
        static void Login(string api, LoginIdentityProvider provider, string id, bool createAccount, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            // No title id is read. The PlayFab SDK sends PlayFabSettings.TitleId with a login and
            // throws when none is set, but here every login, whatever the title, shares the one
            // set of accounts.
            string request = api + " " + id;
            if (!CheckRequest(request, false, true, id, errorCallback, customData))
                return;

            Account account;
            bool created = !owners.TryGetValue((provider, id), out account);
            if (created)
            {
                if (!createAccount)
                {
                    Fail(request, PlayFabErrorCode.AccountNotFound, "no account has this identity", errorCallback, customData);
                    return;
                }
                accountCount++;
                account = new Account() { playFabId = ((ulong)accountCount * 0x9E3779B97F4A7C15UL).ToString("X16") };
                account.linked[provider] = id;
                owners[(provider, id)] = account;
            }
            session = account;

            Debug.Log("PlayFab " + request + ": " + (created ? "created account " : "logged in to account ") + account.playFabId);
            // The result carries only NewlyCreated and the customData. The PlayFab SDK's
            // LoginResult also gives the player's PlayFabId and a session ticket, which are not
            // filled in here.
            resultCallback?.Invoke(new LoginResult() { NewlyCreated = created, CustomData = customData });
        }
        #endregion

        #region Link
        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Link("LinkCustomID", LoginIdentityProvider.CustomId, request.CustomId, request.ForceLink, resultCallback, errorCallback, customData);
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Link("LinkAndroidDeviceID", LoginIdentityProvider.AndroidDevice, request.AndroidDeviceId, request.ForceLink, resultCallback, errorCallback, customData);
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Link("LinkIOSDeviceID", LoginIdentityProvider.IosDevice, request.DeviceId, request.ForceLink, resultCallback, errorCallback, customData);
        }

        public static void LinkGameCenterAccount(LinkGameCenterAccountRequest request, Action<LinkGameCenterAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Link("LinkGameCenterAccount", LoginIdentityProvider.GameCenter, request.GameCenterId, request.ForceLink, resultCallback, errorCallback, customData);
        }

        public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Link("LinkGoogleAccount", LoginIdentityProvider.GooglePlay, request.ServerAuthCode, request.ForceLink, resultCallback, errorCallback, customData);
        }

        /// <summary>
        /// Links the identity to the session's account. An account holds one identity of each kind
        /// (AccountAlreadyLinked for a second one); an identity owned by another account is refused
        /// with LinkedAccountAlreadyClaimed unless forceLink, which moves it off that account.
        /// </summary>
        static void Link<TResult>(string api, LoginIdentityProvider provider, string id, bool forceLink, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData) where TResult : PlayFabResultCommon, new()
        {
            string request = api + " " + id;
            if (!CheckRequest(request, true, true, id, errorCallback, customData))
                return;

            Account owner;
            owners.TryGetValue((provider, id), out owner);
            string outcome;
            string linkedId;
            if (owner == session)
            {
                outcome = "already linked to account " + session.playFabId;
            }
            else if (session.linked.TryGetValue(provider, out linkedId))
            {
                Fail(request, PlayFabErrorCode.AccountAlreadyLinked, "account " + session.playFabId + " already has " + provider + " " + linkedId, errorCallback, customData);
                return;
            }
            else if (owner != null && !forceLink)
            {
                Fail(request, PlayFabErrorCode.LinkedAccountAlreadyClaimed, "account " + owner.playFabId + " owns it", errorCallback, customData);
                return;
            }
            else
            {
                outcome = "linked to account " + session.playFabId;
                if (owner != null)
                {
                    owner.linked.Remove(provider);
                    outcome = "moved from account " + owner.playFabId + " to account " + session.playFabId;
                }
                session.linked[provider] = id;
                owners[(provider, id)] = session;
            }

            Debug.Log("PlayFab " + request + ": " + outcome);
            resultCallback?.Invoke(new TResult() { CustomData = customData });
        }
        #endregion

        #region Player data
        /// <summary>
        /// Answers with the session's account: what the request parameters ask for among the
        /// account id, the profile (its linked accounts), the user data with its version and the
        /// title data. The payload is a copy; changing it changes nothing on the backend.
        /// </summary>
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            string requestName = "GetPlayerCombinedInfo";
            if (!CheckRequest(requestName, true, false, null, errorCallback, customData))
                return;

            var parameters = request.InfoRequestParameters;
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (parameters.GetUserAccountInfo)
            {
                payload.AccountInfo = new UserAccountInfo() { PlayFabId = session.playFabId };
            }
            if (parameters.GetPlayerProfile)
            {
                payload.PlayerProfile = new PlayerProfileModel();
                if (parameters.ProfileConstraints != null && parameters.ProfileConstraints.ShowLinkedAccounts)
                {
                    payload.PlayerProfile.LinkedAccounts = session.linked.Keys.Select(x => new LinkedPlatformAccountModel() { Platform = x }).ToList();
                }
            }
            if (parameters.GetUserData)
            {
                payload.UserData = session.userData.ToDictionary(x => x.Key, x => new UserDataRecord() { Value = x.Value.Value, LastUpdated = x.Value.LastUpdated, Permission = x.Value.Permission });
                payload.UserDataVersion = session.userDataVersion;
            }
            if (parameters.GetTitleData)
            {
                payload.TitleData = new Dictionary<string, string>(titleData);
            }

            Debug.Log("PlayFab " + requestName + ": account " + session.playFabId + ", data version " + session.userDataVersion);
            resultCallback?.Invoke(new GetPlayerCombinedInfoResult() { InfoResultPayload = payload, CustomData = customData });
        }

        /// <summary>
        /// Refuses the whole request with DataLengthExceeded when a value is over 10,000 characters;
        /// else stores every value and raises the account's data version by one.
        /// </summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            string requestName = "UpdateUserData " + string.Join(", ", request.Data.Select(x => x.Key + " (" + (x.Value == null ? 0 : x.Value.Length) + ")"));
            if (!CheckRequest(requestName, true, false, null, errorCallback, customData))
                return;

            foreach (var entry in request.Data)
            {
                if (entry.Value != null && entry.Value.Length > MaxValueLength)
                {
                    Fail(requestName, PlayFabErrorCode.DataLengthExceeded, entry.Key + " has " + entry.Value.Length + " characters, over " + MaxValueLength, errorCallback, customData);
                    return;
                }
            }

            foreach (var entry in request.Data)
            {
                session.userData[entry.Key] = new UserDataRecord() { Value = entry.Value, LastUpdated = DateTime.UtcNow, Permission = UserDataPermission.Private };
            }
            session.userDataVersion++;

            Debug.Log("PlayFab " + requestName + ": account " + session.playFabId + ", data version " + session.userDataVersion);
            resultCallback?.Invoke(new UpdateUserDataResult() { DataVersion = session.userDataVersion, CustomData = customData });
        }
        #endregion

        /// <summary>
        /// Fails the request when there is no network, when it needs a session and none is logged
        /// in, or when it is a login or link and names no identity.
        /// </summary>
        static bool CheckRequest(string request, bool needsSession, bool isIdentityRequest, string id, Action<PlayFabError> errorCallback, object customData)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Fail(request, PlayFabErrorCode.ConnectionError, "no network", errorCallback, customData);
                return false;
            }
            // Without a session this reports NotAuthenticated through errorCallback. The PlayFab
            // SDK instead throws a PlayFabException (NotLoggedIn) from the call itself, before any
            // request is sent and without calling errorCallback.
            if (needsSession && session == null)
            {
                Fail(request, PlayFabErrorCode.NotAuthenticated, "not logged in", errorCallback, customData);
                return false;
            }
            if (isIdentityRequest && string.IsNullOrEmpty(id))
            {
                Fail(request, PlayFabErrorCode.InvalidParams, "no identity given", errorCallback, customData);
                return false;
            }
            return true;
        }

        static void Fail(string request, PlayFabErrorCode code, string message, Action<PlayFabError> errorCallback, object customData)
        {
            Debug.Log("PlayFab " + request + ": " + code + " (" + message + ")");
            errorCallback?.Invoke(new PlayFabError() { Error = code, ErrorMessage = message, CustomData = customData });
        }
    }
}
