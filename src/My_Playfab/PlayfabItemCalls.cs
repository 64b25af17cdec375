/*
 * Turns a generic MessageValues bag into PlayFab inventory, catalog and currency requests and
 * sends them. Each method reads its arguments by position from the Strings, Integers and Booleans
 * lists and builds one request. It then passes the matching PlayfabSuccessHandler.Instance
 * callback and PlayfabErrorHandler.Instance.OnFailure, so both singletons must already be set.
 * Server API requests act on the player in PlayfabCalls.PlayfabId. Each method returns at once,
 * and results arrive only through those callbacks.
 */
using PlayFab;
using PlayFab.CloudScriptModels;
using PlayFab.ClientModels;
using UnityEngine;

using My_General;
using My_Playfab;
using System.Collections.Generic;
using PlayFab.GroupsModels;
using PlayFab.ServerModels;

namespace My_Playfab
{
    public class PlayfabItemCalls : MonoBehaviour
    {

        #region Item_Calls

        /// <summary>
        /// Strings[0], if present, selects the catalog version; with no strings the request leaves
        /// the version unset.
        /// </summary>
        public void GetCatalogItems(MessageValues values)
        {
            PlayFab.ClientModels.GetCatalogItemsRequest getCatalogItemsRequest = new PlayFab.ClientModels.GetCatalogItemsRequest();
            if (values.Strings.Count > 0)
                getCatalogItemsRequest = new PlayFab.ClientModels.GetCatalogItemsRequest { CatalogVersion = values.Strings[0]};

            PlayFabClientAPI.GetCatalogItems(getCatalogItemsRequest,
                PlayfabSuccessHandler.Instance.GetCatalogItemsSuccess,
                PlayfabErrorHandler.Instance.OnFailure);
        }

        public void GetItem(MessageValues values)
        {
            // Every string is copied as an item ID to grant; for example, ["sword","shield"]
            // grants both items.
            List<string> TempStrings = new List<string>();
            for (int i=0;i<values.Strings.Count;i++)
            {
                TempStrings.Add(values.Strings[i]);
            }
            var request = new PlayFab.ServerModels.GrantItemsToUserRequest
            {
                ItemIds = TempStrings,
                PlayFabId = PlayfabCalls.PlayfabId
            };
            PlayFabServerAPI.GrantItemsToUser(request,
                PlayfabSuccessHandler.Instance.OnGetItemSuccess,
                PlayfabErrorHandler.Instance.OnFailure);
        }
        public void PurchaseItem(MessageValues values)
        {


            // Strings[0] is the item ID, Strings[1] the currency code and Integers[0] the price; a
            // missing entry throws ArgumentOutOfRangeException before anything is sent.
            var request = new PlayFab.ClientModels.PurchaseItemRequest
            {
                ItemId = values.Strings[0],
                Price = values.Integers[0],
                VirtualCurrency = values.Strings[1]
            };
            PlayFabClientAPI.PurchaseItem(request,
            PlayfabSuccessHandler.Instance.OnPurchaseItemSuccess,
            PlayfabErrorHandler.Instance.OnFailure);
        }
        public void UpdateUserInventoryItem(MessageValues values)
        {
            Dictionary<string, string> TempData = new Dictionary<string, string>();
            // Strings[0] is the item instance ID, and the rest are key/value pairs. For example,
            // ["inst","color","red","lvl","3"] gives {color: red, lvl: 3}. The Count-1 bound drops
            // an unpaired trailing string, and a repeated key makes Dictionary.Add throw.
            for (int i = 1;i<values.Strings.Count-1;i+=2)
            {
                TempData.Add(values.Strings[i], values.Strings[i+1]);
            }
            var request = new PlayFab.ServerModels.UpdateUserInventoryItemDataRequest
            {
                CharacterId= string.Empty,
                PlayFabId = PlayfabCalls.PlayfabId,
                Data = TempData,
                ItemInstanceId = values.Strings[0]
            };
            PlayFabServerAPI.UpdateUserInventoryItemCustomData(request,
                PlayfabSuccessHandler.Instance.OnUpdateUserInventoryItemSuccess,
                PlayfabErrorHandler.Instance.OnFailure);

        }
        public void EvaluateRandomResultTable(MessageValues values)
        {
            // Strings[0] names the random result table to evaluate.
            var request = new PlayFab.ServerModels.EvaluateRandomResultTableRequest
            {
                TableId = values.Strings[0]
            };
            PlayFabServerAPI.EvaluateRandomResultTable(request,
            PlayfabSuccessHandler.Instance.OnEvaluateRandomResultTableSuccess,
            PlayfabErrorHandler.Instance.OnFailure);
        }
        public void UnlockContainerInstance(MessageValues values)
        {
        // Strings[0] is the instance ID of the container to unlock.
        var request = new PlayFab.ClientModels.UnlockContainerInstanceRequest{ ContainerItemInstanceId= values.Strings[0]};
            PlayFabClientAPI.UnlockContainerInstance(request,
            PlayfabSuccessHandler.Instance.OnUnlockContainerInstanceSuccess, 
            PlayfabErrorHandler.Instance.OnFailure);
        }
        public void AddUserVirtualCurrency(MessageValues values)
        {
        // Integers[0] is the amount and Strings[0] the currency code; adding and subtracting share
        // one success callback.
        var request = new PlayFab.ServerModels.AddUserVirtualCurrencyRequest {Amount = values.Integers[0], VirtualCurrency= values.Strings[0],PlayFabId = PlayfabCalls.PlayfabId };
            PlayFabServerAPI.AddUserVirtualCurrency(request,
            PlayfabSuccessHandler.Instance.OnModifyUserVirtualCurrencySuccess, 
            PlayfabErrorHandler.Instance.OnFailure);
        }
        public void SubtractUserVirtualCurrency(MessageValues values)
        {
        // Same argument layout as AddUserVirtualCurrency, with the amount taken away instead.
        var request = new PlayFab.ServerModels.SubtractUserVirtualCurrencyRequest { Amount = values.Integers[0], VirtualCurrency = values.Strings[0] ,PlayFabId = PlayfabCalls.PlayfabId};
            PlayFabServerAPI.SubtractUserVirtualCurrency(request,
            PlayfabSuccessHandler.Instance.OnModifyUserVirtualCurrencySuccess, 
            PlayfabErrorHandler.Instance.OnFailure);
        }
        public void GetRandomResultTables(MessageValues values)
        {
            PlayFab.ServerModels.GetRandomResultTablesRequest request = new PlayFab.ServerModels.GetRandomResultTablesRequest { TableIDs = values.Strings};
            // By default every string is a table ID. When Booleans[0] is true, Strings[0] becomes
            // the catalog version and the rest are table IDs; for example, ["v2","t1","t2"] gives
            // version v2 and tables t1 and t2.
            if(values.Booleans.Count>0)
                if(values.Booleans[0])
                {
                    List<string> TempStrings = new List<string>();
                    for(int i=1;i<values.Strings.Count;i++)
                    {
                        TempStrings.Add(values.Strings[i]);
                    }
                    request = new PlayFab.ServerModels.GetRandomResultTablesRequest { CatalogVersion = values.Strings[0],TableIDs = TempStrings};
                }
            PlayFabServerAPI.GetRandomResultTables(request,
                PlayfabSuccessHandler.Instance.OnGetRandomResultTablesSuccess, 
                PlayfabErrorHandler.Instance.OnFailure);
        }
        public void ConsumeItem(MessageValues values)
        {
            // Strings[0] is the item instance, and Integers[0] is how many uses to consume.
            var request = new PlayFab.ClientModels.ConsumeItemRequest {ItemInstanceId = values.Strings[0], ConsumeCount = values.Integers[0]};
            PlayFabClientAPI.ConsumeItem(request,
                PlayfabSuccessHandler.Instance.OnConsumeItemSuccess,
                PlayfabErrorHandler.Instance.OnFailure);
        }
        public void RevokeItem(MessageValues values)
        {
            // Strings[0] is the item instance revoked from the player in PlayfabCalls.PlayfabId.
            var request = new PlayFab.ServerModels.RevokeInventoryItemRequest { ItemInstanceId = values.Strings[0],PlayFabId = PlayfabCalls.PlayfabId };
            PlayFabServerAPI.RevokeInventoryItem(request,PlayfabSuccessHandler.Instance.OnRevokeInventoryItemSuccess,PlayfabErrorHandler.Instance.OnFailure);
        }
        
        #endregion
    }
}
