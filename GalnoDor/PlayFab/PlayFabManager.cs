/*
 * Signs the player in to PlayFab, links other sign-in identities to that account, settles clashes
 * between two accounts and uploads the player's key-value data. Start calls Init, which runs two
 * endless coroutines: one retries a device-bound login every 5 seconds until a session exists, and
 * the other keeps the platform game service connected and reports each new connection as a strong
 * login. Every login and link request carries a CallbackHolder as PlayFab custom data, so the
 * shared response handlers can call back whoever asked. A successful login is followed by a
 * combined account-info fetch before its holder hears of success. The flags isLoggingIn and
 * resolvingConflicts are shared by all these paths: they pause the retry loop, delay strong-login
 * handling and block saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using SA.Common.Pattern;
using CodeStage.AntiCheat.ObscuredTypes;

namespace GalnoDor.PlayFab
{
	public class PlayFabManager : MonoBehaviour
	{
        /// <summary>
        /// Flag values are powers of two so they combine: DeviceId is 2 | 4 = 6 and GameService is
        /// 8 | 16 = 24. Login and Link test a method against these composites with bitwise AND. For
        /// example, GameCenter gives 8 &amp; 24 = 8, which equals itself and selects the
        /// game-service branch, while DeviceId gives 6 &amp; 24 = 0 and falls through to the device
        /// branch.
        /// </summary>
        [Flags]
        public enum LoginMethod
        {
            None = 0,
            CustomId = 1, //Mock login
            AndroidDevice = 2,
            IosDevice = 4,
            GameCenter = 8,
            GooglePlay = 16,
            Facebook = 32,

            DeviceId = AndroidDevice | IosDevice,
            GameService = GameCenter | GooglePlay
        }

        /// <summary>
        /// While true, SaveData returns without uploading anything.
        /// </summary>
        public bool isRecovering { get; set; }

        /// <summary>
        /// Key under which the generated installation id is kept in ObscuredPrefs, so the same id
        /// is reused in later sessions on this install.
        /// </summary>
        const string UNIQUE_INSTALLATION_ID_KEY = "uniqueInstallationIdentifier";
        public const string LAST_LOGIN_DATE_KEY = "lastLoginDate";
        public const string LAST_LOGIN_DEVICE_KEY = "lastLoginDevice";
        /// <summary>
        /// Largest number of characters stored under one user-data key; SplitData cuts longer
        /// values into chunks of this length.
        /// </summary>
        public const int MAX_USER_DATA_SIZE = 10000;


        /// <summary>
        /// Method of the most recent successful login, and None until one succeeds.
        /// TryLoginWithDeviceId reads None as meaning that no login has worked yet this session.
        /// </summary>
        public LoginMethod loginMethod { get; private set; }

        /// <summary>
        /// Null until the first combined-info fetch succeeds. titleData reads it without a check,
        /// so it fails before then; hasRetrievedData and playerHasName test for null first.
        /// </summary>
        public GetPlayerCombinedInfoResultPayload accountInfo { get; private set; }
        /// <summary>
        /// Cleared when a save is sent and set again when account info is refetched after that
        /// save, or when the save fails. It is therefore false only while a save or its refetch is
        /// pending.
        /// </summary>
        public bool isAccountInfoUpdated { get; private set; }

        /// <summary>
        /// Rebuilt by JoinData on every account-info update. Since uploadDataOnly is true, it stays
        /// an empty dictionary.
        /// </summary>
        public Dictionary<string, UserDataRecord> userData { get; private set; }
        public bool isInitialized { get; private set; }
        /// <summary>
        /// Reads the PlayFab client's own session state, so it can already be true while
        /// isLoggingIn still is, between the login response and the end of the account-info fetch
        /// that follows it.
        /// </summary>
        public bool isLoggedIn => PlayFabClientAPI.IsClientLoggedIn();

        public event Action onInitialized;
        public event Action<LoginResult> onNewUserCreated;
        public event Action onLogin;


        public Dictionary<string, string> titleData => accountInfo.TitleData;

        public bool hasRetrievedData => accountInfo != null;
        public bool playerHasName => hasRetrievedData && !string.IsNullOrEmpty(accountInfo.PlayerProfile.DisplayName);


        /// <summary>
        /// While set, FallbackLoginWithDeviceID keeps waiting and creates no account.
        /// </summary>
        [SerializeField] bool blockFallback;
        /// <summary>
        /// Makes editor logins and links send customId instead of the OS and device-name string.
        /// </summary>
        [SerializeField] bool overrideCustomId;
        [SerializeField] string customId;
        
        /// <summary>
        /// These three are fixed to true, so the checks on them in SaveData, GetAccountInfo,
        /// ResolveConflicts and JoinData always take the same path.
        /// </summary>
        public bool syncData => true;
        public bool autoResolveAllConflicts => true;
        public bool uploadDataOnly => true;

        /// <summary>
        /// Minimum number of seconds FallbackLoginWithDeviceID waits before creating a new device
        /// account.
        /// </summary>
        [SerializeField] private float fallbackTimeout = 10;

        /// <summary>
        /// Built once per install from the device model plus 16 random characters, then read back
        /// from ObscuredPrefs afterwards. The device id sent to PlayFab therefore stays the same
        /// across sessions until that pref is removed.
        /// </summary>
        string uniqueInstallationIdentifier { get {
                // check if the unique identifier already exists
                if (!ObscuredPrefs.HasKey(UNIQUE_INSTALLATION_ID_KEY))
                {
                    // if it doesn't, we generate a new one and define it
                    ObscuredPrefs.SetString(UNIQUE_INSTALLATION_ID_KEY, SystemInfo.deviceModel + " - " + GetUniqueIdentifier());
                }

                // return the value
                return ObscuredPrefs.GetString(UNIQUE_INSTALLATION_ID_KEY);
            } }

        /// <summary>
        /// True from the moment a login attempt starts until its account-info fetch succeeds or an
        /// error handler runs. The retry loop, FallbackLoginWithDeviceID and OnStrongLoginDetected
        /// all wait on it.
        /// </summary>
        bool isLoggingIn;

        /// <summary>
        /// True while a conflict is being resolved, and cleared only by FinishConflicts. It blocks
        /// SaveData and defers strong-login handling.
        /// </summary>
        bool resolvingConflicts;

        /// <summary>
        /// Token from GooglePlayManager, sent as ServerAuthCode by both the Google login and the
        /// Google link requests. It stays null until the first token load on Android.
        /// </summary>
        string googlePlayOAuthToken;

        /// <summary>
        /// The accountInfo that was in place just before the latest GetAccountInfo call. After a
        /// login to another account, this lets the conflict code compare both accounts.
        /// </summary>
        GetPlayerCombinedInfoResultPayload lastAccountInfo;

        /// <summary>
        /// Strong-login methods already handled this session; OnStrongLoginDetected uses it to act
        /// on each method once.
        /// </summary>
        List<LoginMethod> strongLoginsDetected = new List<LoginMethod>();

        public delegate void OnYesOrNoQuestion(string account, Action onYes, Action onNo);

        /// <summary>
        /// The listener gets the current account's payload and the other account's payload. It must
        /// call onUserChosen with one of those same two objects, because OnConflictAccountChosen
        /// tells them apart by reference.
        /// </summary>
        public delegate void OnNewUserDetected(GetPlayerCombinedInfoResultPayload previousUser, GetPlayerCombinedInfoResultPayload newUser, Action<GetPlayerCombinedInfoResultPayload> onUserChosen);
        public event OnNewUserDetected onDifferentUserDetected;

        /// <summary>
        /// Receives the name of the other login method and two actions. Calling onYes links that
        /// method to the current account; calling onNo leaves it unlinked. Both actions end
        /// conflict resolution.
        /// </summary>
        public event OnYesOrNoQuestion onAskUserToLinkAccount;

        public delegate void OnDataSaved(uint dataVersion);
        public event OnDataSaved onDataSaved;

        public delegate void OnRestoreData(bool forceRestore);
        public event OnRestoreData onRestoreData;

        public delegate void OnStrongLoginDetectedDelegate(LoginMethod loginMethod);
        public event OnStrongLoginDetectedDelegate onStrongLoginDetected;

        void Start()
		{
            Init();
		}

		/// <summary>
		/// Keeps the manager alive across scene loads, because both coroutines run on this object
		/// for the whole session and would stop if it were destroyed.
		/// </summary>
		void Init()
		{
            DontDestroyOnLoad(gameObject);

            StartCoroutine(TryLoginWithDeviceId());
            StartCoroutine(ConnectToGameServiceLoop());
        }

        /// <summary>
        /// Runs for the life of the object. When a session exists or an attempt is under way, a
        /// pass just waits 5 seconds. Otherwise it makes one attempt: check connectivity, then log
        /// in with the device id without creating an account. If that fails, it retries with
        /// account creation, at once when an earlier login this session worked, or else after
        /// FallbackLoginWithDeviceID's delay.
        /// </summary>
        IEnumerator TryLoginWithDeviceId()
        {
            float retryTime = 5;

            bool isFallbackLoginProcessing = false;
            while (true)
            {
                if(isLoggedIn || isLoggingIn || isFallbackLoginProcessing)
                {
                    yield return new WaitForSeconds(retryTime);
                    continue;
                }

                // Set before the asynchronous check so the next pass cannot start a second
                // attempt. It is cleared by the login handlers or, when offline, by the delayed
                // reset below.
                isLoggingIn = true;
                //Needed to check the connection status as the PlayFab API stucks on a permanent request for connection when the
                //device has no connection to the internet and won't respond with an error callback.

                bool isCheckingConnection = true;
                Log("Checking connection status", LogType.Log);
                InternetUtils.CheckConnectionStatus((available) =>
                {
                    isCheckingConnection = false;
                    // With no connection, initialization is still signalled so the game can start
                    // offline. The loop tries again retryTime later.
                    if (!available)
                    {
                        OnInitialized();
                        Log("No Connection, calling OnInitialized()", LogType.Log);
                        GameFramework.coroutineManager.WaitForSecondsThenCall(retryTime, () => isLoggingIn = false);
                        return;
                    }

                    // createAccount is false, so an unknown device does not make a fresh account
                    // at once. Errors arrive through OnLoginError, which has already cleared
                    // isLoggingIn before this callback runs.
                    Login(LoginMethod.DeviceId, false, true, null, (error) =>
                    {
                        //Fallback to login with device ID if Device ID login detects a different account (with restore prompt)
                        if (loginMethod == LoginMethod.None)
                        {
                            // Set synchronously inside the error callback, so the loop's next pass
                            // sees it and starts no attempt while the fallback is waiting.
                            isFallbackLoginProcessing = true;
                            GameFramework.coroutineManager.WaitThenCall(FallbackLoginWithDeviceID(), () =>
                            {
                                isFallbackLoginProcessing = false;
                            });
                            return;
                        }

                        // An earlier login in this session worked, so an account is created right
                        // away without the fallback delay.
                        Login(LoginMethod.DeviceId, true, callOnLogin: true);
                    });
                }, true);

                // Holds the loop until the connectivity callback has fired, so only one check is
                // outstanding at a time. The login itself may still be in flight afterwards, and
                // isLoggingIn guards it.
                yield return new WaitWhile(() => isCheckingConnection);
            }
        }

        IEnumerator FallbackLoginWithDeviceID()
        {
            float time = 0;

            // Waits at least fallbackTimeout seconds, and longer while a login runs or
            // blockFallback is set. With the default of 10, a game-service login started by
            // OnStrongLoginDetected has time to finish; if it succeeds, isLoggedIn is true and no
            // new device account is created.
            while(time < fallbackTimeout || isLoggingIn || blockFallback)
            {
                time += Time.deltaTime;
                yield return null;
            }

            if (!isLoggedIn)
            {
                Log("Fallback to LoginWithDeviceId (CreateAccount = true)", LogType.Log);
                Login(LoginMethod.DeviceId, true, callOnLogin: true);
            }
        }

        void Log(string message, LogType logType = LogType.Log) { }

        #region Link
        /// <summary>
        /// Uses the same dispatch as Login, but with a plain CallbackHolder. CustomId and DeviceId
        /// both go to LinkDeviceId, which itself picks the custom-id request when running in the
        /// editor.
        /// </summary>
        void Link(LoginMethod method, bool forceLink, Action onSuccess = null, Action<PlayFabError> onError = null)
        {
            var callbackHolder = new CallbackHolder(onSuccess, onError);
            if((method & LoginMethod.GameService) == method)
            {
                LinkGameService(callbackHolder, forceLink);
            }
            else if(method == LoginMethod.Facebook)
            {
                LinkFacebook(callbackHolder, forceLink);
            }
            else if ((method & LoginMethod.DeviceId) == LoginMethod.DeviceId)
            {
                LinkDeviceId(callbackHolder, forceLink);
            }
            else if (method == LoginMethod.CustomId)
            {
                LinkDeviceId(callbackHolder, forceLink);
            }
        }

        void OnLinkSuccessful(LoginMethod method, object customData)
        {
            Log("Linked " + method.ToString() + " successfully");

            // customData is the holder that was passed with the link request and is handed back in
            // the result. Its actions may be null, in which case it skips them.
            var holder = customData as CallbackHolder;
            if(holder != null)
            {
                holder.OnSuccess();
            }
        }

        void OnLinkError(LoginMethod method, PlayFabError error)
        {
            // Logs first, then passes the error to the requester's holder, taken from the error's
            // custom data.
            OnError(error);

            var holder = error.CustomData as CallbackHolder;
            if (holder != null)
            {
                holder.OnError(error);
            }
        }
        #endregion

        #region Login

        void Login(LoginMethod method, bool createAccount, bool callOnLogin, Action onSuccess = null, Action<PlayFabError> onError = null)
        {
            // The holder travels with the request as custom data and is answered only after the
            // follow-up account-info fetch. createAccount decides whether PlayFab may make a new
            // account for an unknown identity.
            var callbackHolder = new LoginCallbackHolder(onSuccess, onError, callOnLogin) ;
            if ((method & LoginMethod.GameService) == method)
            {
                LoginWithGameService(callbackHolder, createAccount);
            }
            else if (method == LoginMethod.Facebook)
            {
                LoginWithFacebook(callbackHolder, createAccount);
            }
            else if((method & LoginMethod.DeviceId) == LoginMethod.DeviceId)
            {
                LoginWithDeviceId(callbackHolder, createAccount);
            }
            else if (method == LoginMethod.CustomId)
            {
                LoginWithDeviceId(callbackHolder, createAccount);
            }
        }

        void OnLoginSuccessful(LoginMethod method, LoginResult result)
        {
            Log("Logged in to PlayFab successfully using " + method);
            // Set before the fetch, so that OnGetAccountInfoError, which reads loginMethod,
            // reports this method if the fetch fails.
            loginMethod = method;
            // The LoginResult is passed as custom data so OnGetAccountInfoSuccess can reach the
            // login's callback holder and its NewlyCreated flag, also when the login is to the
            // same account again.
            GetAccountInfo(OnGetAccountInfoSuccess, result);
        }
        #endregion

        /// <summary>
        /// Refreshes accountInfo outside any login. onComplete runs only on success; a failed fetch
        /// goes to OnGetAccountInfoError and through the login error path with the current
        /// loginMethod.
        /// </summary>
        public void ForceUpdateAccountInfo(Action onComplete)
        {
            GetAccountInfo(result =>
            {
                UpdateAccountInfo(result);
                onComplete?.Invoke();
            }, null);
        }

        void GetAccountInfo(Action<GetPlayerCombinedInfoResult> onSuccess, object customData)
        {
            Log("Retrieving PlayFab account info");

            // Saved before the request, so once this fetch succeeds it holds the previous
            // account's info. ResolveConflicts relies on this after logging in to the other
            // account.
            lastAccountInfo = accountInfo;

            var request = new GetPlayerCombinedInfoRequest()
            {
                InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
                {
                    GetPlayerProfile = true,
                    GetUserAccountInfo = true,
                    GetUserData = syncData,
                    GetPlayerStatistics = true,
                    ProfileConstraints = new PlayerProfileViewConstraints()
                    {
                        ShowLinkedAccounts = true,
                        ShowDisplayName = true,
                    },
                    GetTitleData = true
                }
            };


            // A failure of any fetch, whether it follows a login or not, ends in
            // OnGetAccountInfoError.
            PlayFabClientAPI.GetPlayerCombinedInfo(request, onSuccess, OnGetAccountInfoError, customData);
        }
        /// <summary>
        /// Reached only from OnLoginSuccessful, which passes the LoginResult as custom data, so the
        /// cast below finds it. Account info is stored and isLoggingIn cleared before the holder's
        /// success callback runs. That callback may then start another login or link and see fresh
        /// info. onNewUserCreated and OnInitialized come after it.
        /// </summary>
        void OnGetAccountInfoSuccess(GetPlayerCombinedInfoResult result)
        {
            UpdateAccountInfo(result);
            isLoggingIn = false;

            var loginResult = result.CustomData as LoginResult;
            var holder = loginResult.CustomData as LoginCallbackHolder;

            if (holder != null)
            {
                holder.OnSuccess();
            }

            // PlayFab sets NewlyCreated when this login made the account, as happens with
            // createAccount true for an unknown identity.
            if (loginResult.NewlyCreated)
            {
                Log("Detected a newly created PlayFab account");

                onNewUserCreated?.Invoke(loginResult);
            }

            OnInitialized();
        }

        /// <summary>
        /// Fires onInitialized at most once per instance, on whichever comes first: a successful
        /// login, a failed one, or an offline check.
        /// </summary>
        void OnInitialized()
        {
            if (!isInitialized)
            {
                isInitialized = true;
                onInitialized?.Invoke();
            }
            
        }

        void UpdateAccountInfo(GetPlayerCombinedInfoResult result)
        {
            // accountInfo is replaced whole; userData is then rebuilt from it and
            // isAccountInfoUpdated is set.
            accountInfo = result.InfoResultPayload;

            JoinData();
            isAccountInfoUpdated = true;
            Log("PlayFab Account info retrieved successfully. Id: " + accountInfo.AccountInfo.PlayFabId + " (DataVersion: " + accountInfo.UserDataVersion + ")");
        }
        
        void OnGetAccountInfoError(PlayFabError error)
        {
            // After a login the custom data is the LoginResult, which carries the callback holder.
            var loginResult = error.CustomData as LoginResult;
            if (loginResult != null)
            {
                // Swaps in the holder so OnLoginError can find it. For fetches without a
                // LoginResult, the custom data is left as it was.
                error.CustomData = loginResult.CustomData;
            }
            OnLoginError(error, loginMethod);
        }

        void OnLoginError(PlayFabError error, LoginMethod method)
        {
            // Cleared first so the holder's error callback, which runs last, can start a new
            // login. Initialization is also signalled, so a failed login does not hold the game
            // back.
            isLoggingIn = false;

            OnError(error);

            OnInitialized();

            var holder = error.CustomData as CallbackHolder;
            if (holder != null)
            {
                holder.OnError(error);
            }
        }

        void OnError(PlayFabError error)
        {
            Log(error.ToString(), LogType.Error);
        }

        #region Game Service
        /// <summary>
        /// Polls every 5 seconds and asks for a connection whenever the service is neither
        /// connected nor connecting. lastConnected makes OnGameServiceConnected fire only on a
        /// change from not connected to connected. For example, polls reading connected, connected,
        /// disconnected, connected fire on the first and fourth polls.
        /// </summary>
        IEnumerator ConnectToGameServiceLoop()
        {
            Log("Connecting to GameService...");

            bool lastConnected = false;

            while (true)
            {
                if(Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTED && Singleton<UM_GameServiceManager>.Instance.ConnectionSate != UM_ConnectionState.CONNECTING)
                {
                    Singleton<UM_GameServiceManager>.Instance.Connect();
                }

                if(!lastConnected && Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
                {
                    OnGameServiceConnected();
                }

                lastConnected = Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED;

                yield return new WaitForSeconds(5);
            }
        }

        /// <summary>
        /// Game Center can be reported straight away with the player id. Google Play needs a token
        /// first, so on Android the strong login is reported only after the token arrives. Other
        /// platforms report nothing.
        /// </summary>
        void OnGameServiceConnected()
        {
            Log("Successfully connected to GameService with player id: " + Singleton<UM_GameServiceManager>.Instance.Player.PlayerId);

            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                OnGameServiceLoggedIn(LoginMethod.GameCenter);
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                LoadGooglePlayOAuthToken();
            }
        }

        void LoadGooglePlayOAuthToken()
        {
            Log("Loading GooglePlay OAuth token");

            // Subscribes to the static token event before requesting the token, so the answer is
            // not missed.
            GooglePlayManager.ActionOAuthTokenLoaded += OnGooglePlayOAuthTokenLoaded;
            Singleton<GooglePlayManager>.Instance.LoadToken();
        }
        void OnGooglePlayOAuthTokenLoaded(string token)
        {
            Log("GooglePlay OAuth token loaded");

            // Unsubscribes at once, so each later connection adds a single handler and this runs
            // once per load.
            GooglePlayManager.ActionOAuthTokenLoaded -= OnGooglePlayOAuthTokenLoaded;
            googlePlayOAuthToken = token;

            OnGameServiceLoggedIn(LoginMethod.GooglePlay);
        }
        void OnGameServiceLoggedIn(LoginMethod method)
        {
            OnStrongLoginDetected(method);
        }

        void InitializeFacebookConnection()
        {
        }

        void WaitForFacebookLogin()
        {
        }

        void OnFacebookConnected()
        {
            WaitForFacebookLogout();
            // Reports Facebook as a strong login, handled like Game Center or Google Play.
            OnStrongLoginDetected(LoginMethod.Facebook);
        }

        void WaitForFacebookLogout()
        {
        }
        #endregion

        #region GameService Login

        /// <summary>
        /// Sets isLoggingIn and sends the request for the current platform with the holder as
        /// custom data. Game Center uses the connected player's id and Google uses the stored
        /// token.
        /// </summary>
        void LoginWithGameService(CallbackHolder holder, bool createAccount)
        {
            Log("Loging in to PlayFab with GameService");

            isLoggingIn = true;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PlayFabClientAPI.LoginWithGameCenter(new LoginWithGameCenterRequest()
                {
                    CreateAccount = createAccount,
                    TitleId = PlayFabSettings.TitleId,
                    PlayerId = Singleton<UM_GameServiceManager>.Instance.Player.PlayerId
                }, OnLoginWithGameCenterSuccess, OnLoginWithGameCenterError, holder);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                PlayFabClientAPI.LoginWithGoogleAccount(new LoginWithGoogleAccountRequest()
                {
                    CreateAccount = createAccount,
                    TitleId = PlayFabSettings.TitleId,
                    ServerAuthCode = googlePlayOAuthToken
                }, OnLoginWithGooglePlaySuccess, OnLoginWithGooglePlayError, holder);
            }
        }
        void OnLoginWithGameCenterSuccess(LoginResult result)
        {
            OnLoginSuccessful(LoginMethod.GameCenter, result);
        }
        void OnLoginWithGameCenterError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.GameCenter);
        }
        
        void OnLoginWithGooglePlaySuccess(LoginResult result)
        {
            OnLoginSuccessful(LoginMethod.GooglePlay, result);
        }
        void OnLoginWithGooglePlayError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.GooglePlay);
        }
        #endregion

        #region Facebook Login
        void LoginWithFacebook(CallbackHolder holder, bool createAccount)
        {
        }
        void OnLoginWithFacebookSuccess(LoginResult result)
        {
            OnLoginSuccessful(LoginMethod.Facebook, result);
        }
        void OnLoginWithFacebookError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.Facebook);
        }
        #endregion

        #region Device Id Login
        /// <summary>
        /// In the editor, a custom-id login is sent with the serialized customId when
        /// overrideCustomId is set, or else the OS name and device name, so editor runs on one
        /// machine reach the same account. On devices, the generated installation id is sent with
        /// the model and OS.
        /// </summary>
        void LoginWithDeviceId(CallbackHolder holder, bool createAccount)
        {
            Log("Loging in to PlayFab with Device Id");

            isLoggingIn = true;

            if (Application.isEditor)
            {
                PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest()
                {
                    CustomId = overrideCustomId ? customId : SystemInfo.operatingSystem + " " + SystemInfo.deviceName,
                    CreateAccount = createAccount,
                    TitleId = PlayFabSettings.TitleId
                }, OnCustomIdLoginSuccessful, OnCustomIdLoginError, holder);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PlayFabClientAPI.LoginWithIOSDeviceID(new LoginWithIOSDeviceIDRequest()
                {
                    DeviceId = uniqueInstallationIdentifier,
                    DeviceModel = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    CreateAccount = createAccount,
                    TitleId = PlayFabSettings.TitleId
                }, OnIosDeviceIdLoginSuccessful, OnIosDeviceIdLoginError, holder);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest()
                {
                    AndroidDeviceId = uniqueInstallationIdentifier,
                    AndroidDevice = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    CreateAccount = createAccount,
                    TitleId = PlayFabSettings.TitleId
                }, OnAndroidIdDeviceLoginSuccessful, OnAndroidDeviceIdLoginError, holder);
            }
        }
        /// <summary>
        /// Every device-style success goes through OnDeviceIdLoginSuccessful with the method
        /// actually used, so loginMethod records CustomId, IosDevice or AndroidDevice rather than
        /// DeviceId.
        /// </summary>
        void OnCustomIdLoginSuccessful(LoginResult result)
        {
            OnDeviceIdLoginSuccessful(result, LoginMethod.CustomId);
        }
        void OnIosDeviceIdLoginSuccessful(LoginResult result)
        {
            OnDeviceIdLoginSuccessful(result, LoginMethod.IosDevice);
        }

        void OnAndroidIdDeviceLoginSuccessful(LoginResult result)
        {
            OnDeviceIdLoginSuccessful(result, LoginMethod.AndroidDevice);
        }

        void OnDeviceIdLoginSuccessful(LoginResult result, LoginMethod method)
        {
            OnLoginSuccessful(method, result);
        }

        void OnCustomIdLoginError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.CustomId);
        }
        void OnIosDeviceIdLoginError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.IosDevice);
        }
        void OnAndroidDeviceIdLoginError(PlayFabError error)
        {
            OnLoginError(error, LoginMethod.AndroidDevice);
        }

        #endregion

        #region GameService Link

        /// <summary>
        /// Sends the same identity as LoginWithGameService, so an account linked here can later be
        /// logged into through that service. forceLink lets PlayFab move the id away from another
        /// account that holds it.
        /// </summary>
        void LinkGameService(CallbackHolder holder, bool forceLink)
        {
            Log("Linking GameService to PlayFab");

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PlayFabClientAPI.LinkGameCenterAccount(new LinkGameCenterAccountRequest()
                {
                    GameCenterId = Singleton<UM_GameServiceManager>.Instance.Player.PlayerId,
                    ForceLink = forceLink
                }, OnLinkGameCenterSuccessful, OnLinkGameCenterError, holder);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                PlayFabClientAPI.LinkGoogleAccount(new LinkGoogleAccountRequest()
                {
                    ServerAuthCode = googlePlayOAuthToken,
                    ForceLink = forceLink
                }, OnLinkGooglePlaySuccessful, OnLinkGooglePlayError, holder);
            }
        }
        void OnLinkGameCenterSuccessful(LinkGameCenterAccountResult result)
        {
            OnLinkSuccessful(LoginMethod.GameCenter, result.CustomData);
        }
        void OnLinkGooglePlaySuccessful(LinkGoogleAccountResult result)
        {
            OnLinkSuccessful(LoginMethod.GooglePlay, result.CustomData);
        }

        void OnLinkGameCenterError(PlayFabError error)
        {
            OnLinkError(LoginMethod.GameCenter, error);
        }
        void OnLinkGooglePlayError(PlayFabError error)
        {
            OnLinkError(LoginMethod.GooglePlay, error);
        }
        #endregion

        #region Facebook Link
        void LinkFacebook(CallbackHolder holder, bool forceLink)
        {
        }

        void OnLinkFacebookSuccess(LinkFacebookAccountResult result)
        {
            OnLinkSuccessful(LoginMethod.Facebook, result.CustomData);
        }
        void OnLinkFacebookError(PlayFabError error)
        {
            OnLinkError(LoginMethod.Facebook, error);
        }
        #endregion

        #region Device Id link
        /// <summary>
        /// Uses the same ids as LoginWithDeviceId, so once the link is made, this device's login
        /// lands on the linked account.
        /// </summary>
        void LinkDeviceId(CallbackHolder holder, bool forceLink)
        {
            Log("Linking Device Id to PlayFab");
            
            if (Application.isEditor)
            {
                PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest()
                {
                    CustomId = overrideCustomId ? customId : SystemInfo.operatingSystem + " " + SystemInfo.deviceName,
                    ForceLink = forceLink
                }, OnLinkCustomIdSuccessful, OnLinkCustomIdError, holder);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PlayFabClientAPI.LinkIOSDeviceID(new LinkIOSDeviceIDRequest()
                {
                    DeviceId = uniqueInstallationIdentifier,
                    DeviceModel = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    ForceLink = forceLink
                }, OnLinkIosDeviceIdSuccessful, OnLinkIosDeviceIdError, holder);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                PlayFabClientAPI.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest()
                {
                    AndroidDeviceId = uniqueInstallationIdentifier,
                    AndroidDevice = SystemInfo.deviceModel,
                    OS = SystemInfo.operatingSystem,
                    ForceLink = forceLink
                }, OnLinkAndroidDeviceIdSuccessful, OnLinkAndroidDeviceIdError, holder);
            }
        }

        void OnLinkCustomIdSuccessful(LinkCustomIDResult result)
        {
            OnLinkSuccessful(LoginMethod.CustomId, result.CustomData);
        }
        void OnLinkIosDeviceIdSuccessful(LinkIOSDeviceIDResult result)
        {
            OnLinkSuccessful(LoginMethod.IosDevice, result.CustomData);
        }

        void OnLinkAndroidDeviceIdSuccessful(LinkAndroidDeviceIDResult result)
        {
            OnLinkSuccessful(LoginMethod.AndroidDevice, result.CustomData);
        }

        void OnLinkCustomIdError(PlayFabError error)
        {
            OnLinkError(LoginMethod.CustomId, error);
        }
        void OnLinkIosDeviceIdError(PlayFabError error)
        {
            OnLinkError(LoginMethod.IosDevice, error);
        }
        void OnLinkAndroidDeviceIdError(PlayFabError error)
        {
            OnLinkError(LoginMethod.AndroidDevice, error);
        }

        #endregion

        #region On Login and Link detection

        /// <summary>
        /// Decides what a newly connected game service or Facebook login means for the session. It
        /// waits for a running login or conflict resolution, logs in with that method if no session
        /// exists, or otherwise tries to attach it to the current account.
        /// </summary>
        void OnStrongLoginDetected(LoginMethod method)
        {
            Log("Detected " + method.ToString() + " login");

            // Raised before the once-only check, so listeners hear every detection, including
            // repeats and delayed retries.
            onStrongLoginDetected?.Invoke(method);

            // Each method is handled only once per session, and later reconnects are skipped. A
            // delayed retry takes the method off the list first, so it acts then.
            if (strongLoginsDetected.Contains(method))
            {
                return;
            }
            strongLoginsDetected.Add(method);

            if (isLoggingIn)
            {
                StartCoroutine(DelayStrongLoginDetection(method, () => !isLoggingIn));
            }
            else if (resolvingConflicts)
            {
                StartCoroutine(DelayStrongLoginDetection(method, () => !resolvingConflicts));
            }
            else if (!isLoggedIn)
            {
                // With no session yet, logs in with the strong method, creating an account if none
                // exists. It then force-links this device's id, so later device logins reach the
                // same account.
                Login(method, true, true, () => Link(LoginMethod.DeviceId, true));
            }
            else
            {
                Log("Trying to link " + method.ToString() + " to this account");

                // forceLink is false, so an id already owned by another PlayFab account produces
                // an error instead of being moved.
                Link(method, false, () =>
                {
                    Log("This PlayFab account still didn't have a " + method.ToString() + " account linked, so the link was successful");
                },
                (error) =>
                {
                    // The detection is ignored, and the current account kept, in two cases: the
                    // error is AccountAlreadyLinked, or the profile already lists a linked account
                    // of this platform. Any other error is taken to mean the id belongs to another
                    // account, and ResolveConflicts runs.
                    if(error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                    {
                        Log("Logged to a different " + method.ToString() + " account. Ignoring loggin");
                    }
                    else if (HasAccountLinked(method))
                    {
                        Log("Logged to a different " + method.ToString() + " account. Ignoring loggin");
                    }
                    else
                    {
                        Log("Can't link " + method.ToString() + " to this account because another PlayFab account already has this " + method.ToString() + " id linked");

                        ResolveConflicts(method);
                    }
                });
            }
        }

        IEnumerator DelayStrongLoginDetection(LoginMethod method, Func<bool> waitUntil)
        {
            Log("Delaying...");

            yield return new WaitUntil(() => waitUntil());

            // Removed before calling back in; otherwise the once-only check would return at once
            // and the detection would be lost.
            strongLoginsDetected.Remove(method);
            OnStrongLoginDetected(method);
        }

        bool HasAccountLinked(LoginMethod account)
        {
            // Compares enum names as strings, so a platform counts only when its provider name is
            // spelled exactly like the LoginMethod name, for example GameCenter with GameCenter.
            return accountInfo.PlayerProfile.LinkedAccounts.Any(x => x.Platform != null && x.Platform.ToString() == account.ToString());
        }
        #endregion

        #region Resolve Conflicts

        void ResolveConflicts(LoginMethod otherAccountLoginMethod)
        {
            // Blocks saves and strong-login handling until FinishConflicts. Because
            // autoResolveAllConflicts is true, the method goes straight to OnConflictAccountChosen
            // with the current accountInfo, and the code after the return does not run.
            resolvingConflicts = true;

            if (autoResolveAllConflicts)
            {
                OnConflictAccountChosen(accountInfo);
                return;
            }

            Log("Logging in to the other account in order to retrieve its info...");

            // Logs in to the other account without creating one and without callOnLogin.
            // Afterwards accountInfo is the other account and lastAccountInfo the current one. A
            // UserDataVersion of 0 is read as no saved data. For example, current 0 and other 3
            // switches, current 5 and other 0 stays, both 0 stays, and both above 0 asks the
            // player.
            Login(otherAccountLoginMethod, false, false, () =>
            {
                Log("Resolving Conflicts: Other account info retrieved (DataVersion: " + accountInfo.UserDataVersion + ")");

                if (lastAccountInfo.UserDataVersion == 0 && accountInfo.UserDataVersion == 0)
                {
                    Log("Resolving Conflicts: Both accounts are rubbish. Stay in the current one");
                    OnConflictAccountChosen(lastAccountInfo);
                }
                else if (lastAccountInfo.UserDataVersion == 0)
                {
                    Log("Resolving Conflicts: Current account is rubbish. Switch to the other account");
                    OnConflictAccountChosen(accountInfo);
                }
                else if (accountInfo.UserDataVersion == 0)
                {
                    Log("Resolving Conflicts: The other account is rubbish. Stay in the current account");
                    OnConflictAccountChosen(lastAccountInfo);
                }
                else
                {
                    Log("Asking user what to do next");

                    // Raised without a null check, so a listener must be attached whenever both
                    // accounts hold data.
                    onDifferentUserDetected(lastAccountInfo, accountInfo, OnConflictAccountChosen);
                }
            }, 
            (error) =>
            {
                Log("Resolving Conflicts: Could not login to the other account. ");

                FinishConflicts();
            });
        }

        void OnConflictAccountChosen(GetPlayerCombinedInfoResultPayload accountChosen)
        {
            // Holds the method of the latest successful login. It is captured now because the
            // device login below overwrites loginMethod.
            LoginMethod otherAccountLoginMethod = loginMethod;

            // Chooses the branch by reference, so only the exact lastAccountInfo object counts as
            // staying.
            if (accountChosen == lastAccountInfo)
            {
                Log("Resolving Conflicts: User chose to stay with the current account...");

                // Staying means logging back in to the current account by device id without
                // creating one, then force-linking the other method so its id moves to this
                // account. If the current account has no saved data (version 0), the link happens
                // without asking. Otherwise onAskUserToLinkAccount, raised without a null check,
                // lets the player decline.
                Login(LoginMethod.DeviceId, false, false, () =>
                {
                    Action act = () =>
                    {
                        Log("Resolving Conflicts: ...And link " + otherAccountLoginMethod.ToString() + " to this account");
                        Link(otherAccountLoginMethod, true, FinishConflicts, (error) =>
                        {
                            FinishConflicts();
                        });
                    };

                    if (lastAccountInfo.UserDataVersion == 0)
                    {
                        act();
                    }
                    else
                    {
                        onAskUserToLinkAccount(otherAccountLoginMethod.ToString(), act, () =>
                        {
                            Log("Resolving Conflicts: ...But stay only as a local game");
                            FinishConflicts();
                        });
                    }
                },
                (error) =>
                {
                    Log("Resolving Conflicts: Could not login back to the current account. ");

                    FinishConflicts();
                });
            }
            else
            {
                Log("Resolving Conflicts: User chose to switch to the other account");

                // Switching means force-linking this device's id to the account now in session, so
                // later device logins reach it. onRestoreData(true) is raised at once, without
                // waiting for the link result.
                Link(LoginMethod.DeviceId, true, FinishConflicts, (error) =>
                {
                    FinishConflicts();
                });

                onRestoreData?.Invoke(true);
            }
        }

        void FinishConflicts()
        {
            // Every path through OnConflictAccountChosen ends here, as does a failed login to the
            // other account.
            resolvingConflicts = false;
            Log("Resolving conflicts: Finished!");
        }
        #endregion

        #region Save
        /// <summary>
        /// Convenience overload for a single key; it goes through the same guards, splitting and
        /// extra keys.
        /// </summary>
        public void SaveData(string key, string value)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(key, value);

            SaveData(dict);
        }
        /// <summary>
        /// Returns without sending while isRecovering or resolvingConflicts is set. Nothing is
        /// queued, so such a save is dropped. The caller's dictionary is rewritten in place: long
        /// values become chunk keys and the two last-login keys are added. It must therefore not
        /// already hold those keys, or Dictionary.Add throws.
        /// </summary>
        public void SaveData(Dictionary<string, string> data)
        {
            if (!syncData)
            {
                return;
            }

            if (isRecovering)
            {
                Log("Cannot save data because we are recovering data");
                return;
            }

            if (resolvingConflicts)
            {
                Log("Cannot save data because we are resolving conflicts");
                return;
            }

            Log("Saving data...");

            SplitData(data);
            AddLastLoginInfoToSaveData(data);

            // Cleared before sending; the refetch in OnSaveDataSuccess, or OnSaveDataError, sets
            // it again.
            isAccountInfoUpdated = false;
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
            {
                Data = data
            }, OnSaveDataSuccess, OnSaveDataError);
        }

        //PlayFab limits the data posted to "UpdateUserData" to 10,000 characters.
        //With this we can store bigger pieces of data, allowing us, for example, to store extensive ingame content, whose
        //size is bigger than the limitation imposed by PlayFab
        void SplitData(Dictionary<string, string> data)
        {
            Dictionary<string, string> dataSplitted = new Dictionary<string, string>();

            #region Split
            // Example: a 25,000-character value under key k gives chunkCount = ceil(2.5) = 3 and
            // keys k (10,000), k_1 (10,000) and k_2 (5,000). A value of exactly 10,000 keeps its
            // key unchanged. An empty value gives chunkCount 0, so its key is left out.
            foreach (var curKeyVal in data)
            {
                int strLength = curKeyVal.Value.Length;
                int chunkCount = Mathf.CeilToInt(strLength / (float)MAX_USER_DATA_SIZE);

                string remainingStr = curKeyVal.Value;
                for (int i = 0; i < chunkCount; i++)
                {
                    int dataSizeToSplit = Mathf.Min(remainingStr.Length, MAX_USER_DATA_SIZE);

                    string splittedStr = remainingStr.Substring(0, dataSizeToSplit);
                    remainingStr = remainingStr.Substring(dataSizeToSplit, remainingStr.Length - dataSizeToSplit);

                    // The first chunk keeps the plain key, so short values are stored unchanged.
                    // If the input holds a key such as k_1 alongside a long k, this Add throws on
                    // the clash.
                    dataSplitted.Add(curKeyVal.Key + (i == 0 ? string.Empty : "_" + i), splittedStr);
                }
            }
            #endregion

            // Writes back into the same dictionary instead of returning a new one, so the caller's
            // object is what SaveData sends.
            data.Clear();

            //Copy the split data back to the original
            foreach (var curDataSplitted in dataSplitted)
            {
                data.Add(curDataSplitted.Key, curDataSplitted.Value);
            }
        }

        void AddLastLoginInfoToSaveData(Dictionary<string, string> data)
        {
            // Both keys go into every save. DateTime.Now with format G gives local time as the
            // current culture's short date and long time.
            data.Add(LAST_LOGIN_DATE_KEY, DateTime.Now.ToString("G"));
            data.Add(LAST_LOGIN_DEVICE_KEY, SystemInfo.deviceModel);
        }

        /// <summary>
        /// Passes the new DataVersion to listeners, then refetches account info with no custom data
        /// so accountInfo and isAccountInfoUpdated catch up. A failure of that fetch runs the login
        /// error path.
        /// </summary>
        void OnSaveDataSuccess(UpdateUserDataResult result)
        {
            Log("Data saved successfully. Version: " + result.DataVersion);

            onDataSaved?.Invoke(result.DataVersion);
            GetAccountInfo(UpdateAccountInfo, null);
        }
        void OnSaveDataError(PlayFabError error)
        {
            OnError(error);

            // No refetch follows a failed save, so the flag is set here; accountInfo keeps its old
            // contents.
            isAccountInfoUpdated = true;
        }
        #endregion

        void JoinData()
        {
            // With uploadDataOnly true, the method stops here and leaves this empty dictionary.
            userData = new Dictionary<string, UserDataRecord>();
            if (!syncData || uploadDataOnly)
            {
                return; 
            }

            #region Join
            try
            {
                Dictionary<string, UserDataRecord> data = accountInfo.UserData;

                var enumerator = data.GetEnumerator();

                userData = new Dictionary<string, UserDataRecord>();

                string curKeyNotSplitted = string.Empty;
                int splittedIndex = 1;
                // Walks entries in enumeration order. A key equal to the last base key plus an
                // underscore and the expected index is appended to that base's value; any other
                // key starts a new record. For example, k, k_1, k_2 join into one k, while k, k_2
                // stay two records because k_1 was expected.
                while (enumerator.MoveNext())
                {
                    string key = enumerator.Current.Key;

                    UserDataRecord curData = enumerator.Current.Value;

                    if (key != curKeyNotSplitted + "_" + splittedIndex)
                    {
                        // A copy is made so that appending chunks changes only this record, not
                        // the one inside accountInfo.UserData.
                        UserDataRecord newUserData = new UserDataRecord();
                        newUserData.LastUpdated = curData.LastUpdated;
                        newUserData.Permission = curData.Permission;
                        newUserData.Value = curData.Value;

                        userData.Add(key, newUserData);

                        curKeyNotSplitted = key;
                        splittedIndex = 1;
                    }
                    else
                    {
                        userData[curKeyNotSplitted].Value += curData.Value;
                        splittedIndex++;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a null UserData, ends the join here and leaves userData
                // with whatever was added before it.
                Log("There's no data to join", LogType.Warning);
            }

            #endregion
        }

        /// <summary>
        /// Builds a 16-character string from the 62 letters and digits in src using a cryptographic
        /// generator. It is called only from uniqueInstallationIdentifier, when no id is stored
        /// yet.
        /// </summary>
        private string GetUniqueIdentifier()
        {
            // the characters sequence 
            string src = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";

            // we'll store the generated result in here
            string result = string.Empty;

            // the amount of characters
            int charAmount = 16;

            // The using block disposes of the generator once all characters are drawn.
            using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];

                // run a loop for charAmount
                for (int i = 0; i < charAmount; i++)
                {
                    // get the length of the character source
                    int srcRange = src.Length;

                    // generate a random index 
                    rng.GetBytes(buffer);
                    // Four random bytes are read as an unsigned int and reduced modulo 62. For
                    // example, 100 % 62 = 38, which picks 'm'.
                    int randIndex = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)srcRange);

                    // get the character at that index
                    char nextChar = src[randIndex];

                    // add the new character to the string
                    result += nextChar;
                }
            }

            // return the result
            return result;
        }

        /// <summary>
        /// Carries a requester's success and error actions through PlayFab's custom data, so the
        /// shared response handlers can answer the right caller. Either action may be null, and a
        /// null action is skipped.
        /// </summary>
        class CallbackHolder
        {
            Action onSuccess;
            Action<PlayFabError> onError;

            public CallbackHolder(Action onSuccess, Action<PlayFabError> onError)
            {
                this.onSuccess = onSuccess;
                this.onError = onError;
            }

            public void OnSuccess()
            {
                onSuccess?.Invoke();
            }
            public void OnError(PlayFabError error)
            {
                onError?.Invoke(error);
            }
        }

        /// <summary>
        /// Adds callOnLogin, copied from Login's parameter, to the holder used for logins.
        /// </summary>
        class LoginCallbackHolder : CallbackHolder
        {
            public bool callOnLogin { get; private set; }

            public LoginCallbackHolder(Action onSuccess, Action<PlayFabError> onError, bool callOnLogin) : base(onSuccess, onError)
            {
                this.callOnLogin = callOnLogin;
            }
        }
    }
}
