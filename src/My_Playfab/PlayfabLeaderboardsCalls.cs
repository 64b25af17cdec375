/*
 * Builds PlayFab server leaderboard requests from a MessageValues bundle and sends them through
 * PlayFabServerAPI. The shared success and error handler singletons are passed as callbacks, so
 * results arrive there asynchronously rather than being returned.
 */
using PlayFab;
using PlayFab.ServerModels;
using UnityEngine;

namespace My_Playfab
{
    public class PlayfabLeaderboardsCalls : MonoBehaviour
    {
        public void GetLeaderboardAroundUser(My_General.MessageValues values)
        {
            // Integers[0] caps the rows and Strings[0] names the statistic; rows are taken around
            // the player whose id PlayfabCalls holds, so that id must already be set.
            GetLeaderboardAroundUserRequest request = new GetLeaderboardAroundUserRequest
            {
                MaxResultsCount = values.Integers[0],
                PlayFabId = PlayfabCalls.PlayfabId,
                StatisticName = values.Strings[0]
            };
            PlayFabServerAPI.GetLeaderboardAroundUser(request, PlayfabSuccessHandler.Instance.GetLeaderboardAroundUserSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }

        public void GetLeaderboard(My_General.MessageValues values)
        {
            // Integers[1] is the zero-based starting rank, so Integers {10, 0} ask for the top
            // ten.
            GetLeaderboardRequest request = new GetLeaderboardRequest
            {
                MaxResultsCount = values.Integers[0],
                StartPosition = values.Integers[1],
                StatisticName = values.Strings[0]
            };
            PlayFabServerAPI.GetLeaderboard(request, PlayfabSuccessHandler.Instance.GetLeaderboardSuccess, PlayfabErrorHandler.Instance.OnFailure);
        }
    }
}
