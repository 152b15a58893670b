// Stand-in for the PlayFab SDK's error (PlayFab.PlayFabError) and the error codes the backend stand-in answers with.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        ConnectionError,
        NotAuthenticated,
        InvalidParams,
        AccountNotFound,
        AccountAlreadyLinked,
        LinkedAccountAlreadyClaimed,
        DataLengthExceeded
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        /// <summary>The customData given with the failed request.</summary>
        public object CustomData;

        public override string ToString()
        {
            return "PlayFabError " + Error + ": " + ErrorMessage;
        }
    }
}
