// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels), only the
// ones that the game's PlayFabServer uses. Not the maker's code.
using System;
using System.Collections.Generic;

namespace PlayFab
{
    public class PlayFabError
    {
        public int HttpCode;
        /// <summary>
        /// This is a string code here; in the PlayFab SDK this field is the PlayFabErrorCode enum.
        /// </summary>
        public string Error;
        public string ErrorMessage;
        public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string TitleId; public string CustomId; public bool? CreateAccount; }
    public class LoginWithFacebookRequest { public string TitleId; public string AccessToken; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; public DateTime? LastLoginTime; }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public class GetTimeRequest { }
    public class GetTimeResult { public DateTime Time; }

    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }

    public class GetTitleNewsRequest { public int? Count; }
    public class TitleNewsItem { public string NewsId; public string Title; public string Body; public DateTime Timestamp; }
    public class GetTitleNewsResult { public List<TitleNewsItem> News; }

    public class CatalogItemBundleInfo { public List<string> BundledItems; public Dictionary<string, uint> BundledVirtualCurrencies; }
    public class CatalogItemContainerInfo { public List<string> ItemContents; public List<string> ResultTableContents; public Dictionary<string, uint> VirtualCurrencyContents; }
    public class CatalogItemConsumableInfo { public uint? UsageCount; }
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public string CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public Dictionary<string, uint> RealCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemContainerInfo Container;
        public CatalogItemConsumableInfo Consumable;
    }
    public class GetCatalogItemsRequest { }
    public class GetCatalogItemsResult { public List<CatalogItem> Catalog; }

    public class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; public Dictionary<string, uint> RealCurrencyPrices; }
    public class GetStoreItemsRequest { public string StoreId; }
    public class GetStoreItemsResult { public string StoreId; public List<StoreItem> Store; }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string DisplayName;
        public int? RemainingUses;
        public int? UsesIncrementedBy;
        public DateTime? PurchaseDate;
    }
    public class VirtualCurrencyRechargeTime { public int SecondsToRecharge; public int RechargeMax; public DateTime RechargeTime; }
    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }

    public class PurchaseItemRequest { public string StoreId; public string ItemId; public string VirtualCurrency; public int Price; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }

    public class UnlockContainerInstanceRequest { public string ContainerItemInstanceId; public string KeyItemInstanceId; }
    public class UnlockContainerItemResult { public string UnlockedItemInstanceId; public List<ItemInstance> GrantedItems; public Dictionary<string, uint> VirtualCurrency; }

    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { public string VirtualCurrency; public int Balance; public int BalanceChange; }

    public class UserDataRecord { public string Value; public DateTime LastUpdated; }
    public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }

    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }

    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public string PlayFabId; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }

    public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public List<string> Tags; }
    public class GetFriendsListRequest { }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class AddFriendRequest { public string FriendPlayFabId; public string FriendTitleDisplayName; }
    public class AddFriendResult { public bool Created; }
    public class RemoveFriendRequest { public string FriendPlayFabId; }
    public class RemoveFriendResult { }

    public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
    public class ExecuteCloudScriptResult { public string FunctionName; public object FunctionResult; }
}
