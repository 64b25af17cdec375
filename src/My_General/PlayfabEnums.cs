/*
 * Enumerations for PlayFab application platforms and PlayFab call types, with explicit values for
 * the platforms and the six call types.
 */
namespace My_General
{
    public class PlayfabEnums
    {
        public enum PlayfabAppliccationPlatform
        {
            Android = 0,
            Ios = 1,
            PC = 2,
        }

        public enum PlayfabCallTypes
        {
            PlayfabCalls = 0,
            LoadScene = 1,
            LoadingMessage = 2,
            ActivateSecLoading = 3,
            DeactivateSecLoading = 4,
            ConnectNet = 5,
        }
    }
}
