// Stand-in for the PlayFab SDK's client models (PlayFab.ClientModels): the requests, results and payloads the game uses.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Every result carries back the customData given with its request.
    /// </summary>
    public class PlayFabResultCommon
    {
        /// <summary>
        /// The SDK's result also carries a Request field; here only CustomData comes back.
        /// </summary>
        public object CustomData;
    }

    #region Login
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool CreateAccount;
        public string TitleId;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool CreateAccount;
        public string TitleId;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public string DeviceId;
        public string DeviceModel;
        public string OS;
        public bool CreateAccount;
        public string TitleId;
    }

    public class LoginWithGameCenterRequest
    {
        public string PlayerId;
        public bool CreateAccount;
        public string TitleId;
    }

    public class LoginWithGoogleAccountRequest
    {
        public string ServerAuthCode;
        public bool CreateAccount;
        public string TitleId;
    }

    public class LoginResult : PlayFabResultCommon
    {
        /// <summary>
        /// The SDK's LoginResult also carries PlayFabId, SessionTicket, an entity token and more;
        /// this one only says whether the account was created.
        /// </summary>
        public bool NewlyCreated;
    }
    #endregion

    #region Link
    public class LinkCustomIDRequest
    {
        public string CustomId;
        public bool ForceLink;
    }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string AndroidDevice;
        public string OS;
        public bool ForceLink;
    }

    public class LinkIOSDeviceIDRequest
    {
        public string DeviceId;
        public string DeviceModel;
        public string OS;
        public bool ForceLink;
    }

    public class LinkGameCenterAccountRequest
    {
        public string GameCenterId;
        public bool ForceLink;
    }

    public class LinkGoogleAccountRequest
    {
        public string ServerAuthCode;
        public bool ForceLink;
    }

    public class LinkCustomIDResult : PlayFabResultCommon { }
    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }
    public class LinkIOSDeviceIDResult : PlayFabResultCommon { }
    public class LinkGameCenterAccountResult : PlayFabResultCommon { }
    public class LinkGoogleAccountResult : PlayFabResultCommon { }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    #endregion

    #region Player combined info
    public class GetPlayerCombinedInfoRequest
    {
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetPlayerProfile;
        public PlayerProfileViewConstraints ProfileConstraints;
        public bool GetUserData;
        public bool GetPlayerStatistics;
        public bool GetTitleData;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLinkedAccounts;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public Dictionary<string, string> TitleData;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
        public List<LinkedPlatformAccountModel> LinkedAccounts;
    }

    public class LinkedPlatformAccountModel
    {
        public LoginIdentityProvider? Platform;
    }

    /// <summary>
    /// Named as the game's PlayFabManager.LoginMethod values, which it compares by name.
    /// </summary>
    public enum LoginIdentityProvider
    {
        /// <summary>
        /// The SDK names these members Custom and IOSDevice and lists many more providers.
        /// </summary>
        CustomId,
        AndroidDevice,
        IosDevice,
        GameCenter,
        GooglePlay
    }
    #endregion

    #region User data
    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
        public UserDataPermission? Permission;
    }

    public enum UserDataPermission
    {
        /// <summary>
        /// The SDK's UserDataPermission also has Public.
        /// </summary>
        Private
    }
    #endregion
}
