// Stand-in for the PlayFab client SDK's API (PlayFab.PlayFabClientAPI), only the calls that the
// game's PlayFabServer makes, served by the in-process TitleServer for the logged-in player; each
// answer comes a frame later, as a network answer would. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = TitleServer.TitleInfo.TitleId;
    }

    public static class PlayFabClientAPI
    {
        static string sPlayFabId;

        public static bool IsClientLoggedIn() { return sPlayFabId != null; }
        public static void ForgetAllCredentials() { sPlayFabId = null; }

        static void Answer<T>(Func<T> call, Action<T> result, Action<PlayFabError> error, bool needsLogin = true)
        {
            T value = default(T);
            PlayFabError failure = null;
            try
            {
                if (needsLogin && sPlayFabId == null) throw new PlayFabException("NotAuthenticated", "Must be logged in to call this method");
                value = call();
            }
            catch (PlayFabException e) { failure = new PlayFabError { HttpCode = 400, Error = e.Code, ErrorMessage = e.Message }; }
            Engine.NextFrame(() =>
            {
                if (failure == null) result?.Invoke(value);
                else if (error != null) error(failure);
                else Debug.LogError("PlayFab: " + failure.GenerateErrorReport());
            });
        }

        static LoginResult Login(string login, bool? create)
        {
            LoginResult r = TitleServer.Login(login, create ?? false);
            sPlayFabId = r.PlayFabId;
            return r;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> result, Action<PlayFabError> error)
        {
            Answer(() => Login("custom:" + request.CustomId, request.CreateAccount), result, error, false);
        }

        /// <summary>Facebook's token stands for the Facebook account here.</summary>
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> result, Action<PlayFabError> error)
        {
            Answer(() => Login("facebook:" + request.AccessToken, request.CreateAccount), result, error, false);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> result, Action<PlayFabError> error)
        {
            Answer(() => new UpdateUserTitleDisplayNameResult { DisplayName = TitleServer.SetDisplayName(sPlayFabId, request.DisplayName) }, result, error);
        }

        public static void GetTime(GetTimeRequest request, Action<GetTimeResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetTimeResult { Time = DateTime.UtcNow }, result, error, false);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetTitleDataResult
            {
                Data = TitleServer.TitleInfo.TitleData.Where(p => request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value),
            }, result, error);
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetTitleNewsResult
            {
                News = TitleServer.TitleInfo.News.OrderByDescending(n => n.Timestamp).Take(request.Count ?? 10).ToList(),
            }, result, error);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetCatalogItemsResult { Catalog = TitleServer.TitleInfo.Catalog.ToList() }, result, error);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetStoreItemsResult { StoreId = request.StoreId, Store = TitleServer.Store(request.StoreId).ToList() }, result, error);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> result, Action<PlayFabError> error)
        {
            Answer(() => TitleServer.GetInventory(sPlayFabId), result, error);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> result, Action<PlayFabError> error)
        {
            Answer(() => new PurchaseItemResult { Items = TitleServer.Purchase(sPlayFabId, request.StoreId, request.ItemId, request.VirtualCurrency, request.Price) }, result, error);
        }

        public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> result, Action<PlayFabError> error)
        {
            Answer(() =>
            {
                if (request.KeyItemInstanceId != null) TitleServer.ModifyUses(sPlayFabId, request.KeyItemInstanceId, -1);
                return TitleServer.Unlock(sPlayFabId, request.ContainerItemInstanceId);
            }, result, error);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> result, Action<PlayFabError> error)
        {
            Answer(() => new ModifyUserVirtualCurrencyResult
            {
                VirtualCurrency = request.VirtualCurrency, BalanceChange = request.Amount,
                Balance = TitleServer.AddCurrency(sPlayFabId, request.VirtualCurrency, Math.Max(0, request.Amount)),
            }, result, error);
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> result, Action<PlayFabError> error)
        {
            Answer(() => new ModifyUserVirtualCurrencyResult
            {
                VirtualCurrency = request.VirtualCurrency, BalanceChange = -request.Amount,
                Balance = TitleServer.AddCurrency(sPlayFabId, request.VirtualCurrency, -Math.Max(0, request.Amount)),
            }, result, error);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetUserDataResult { Data = TitleServer.GetUserData(request.PlayFabId ?? sPlayFabId, request.Keys) }, result, error);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> result, Action<PlayFabError> error)
        {
            Answer(() => { TitleServer.UpdateUserData(sPlayFabId, request.Data); return new UpdateUserDataResult(); }, result, error);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> result, Action<PlayFabError> error)
        {
            Answer(() => { TitleServer.UpdateStatistics(sPlayFabId, request.Statistics); return new UpdatePlayerStatisticsResult(); }, result, error);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetLeaderboardResult
            {
                Leaderboard = TitleServer.Leaderboard(request.StatisticName, TitleServer.All).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList(),
            }, result, error);
        }

        /// <summary>The player and its confirmed friends.</summary>
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> result, Action<PlayFabError> error)
        {
            Answer(() =>
            {
                // Only friends tagged confirmed are counted here; PlayFab ranks every friend on
                // the player's list, whatever its tags.
                var ids = TitleServer.Friends(sPlayFabId).Where(f => f.Tags.Contains("confirmed")).Select(f => f.FriendPlayFabId).ToList();
                ids.Add(sPlayFabId);
                return new GetLeaderboardResult
                {
                    Leaderboard = TitleServer.Leaderboard(request.StatisticName, TitleServer.All.Where(a => ids.Contains(a.PlayFabId))).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList(),
                };
            }, result, error);
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> result, Action<PlayFabError> error)
        {
            Answer(() =>
            {
                string id = request.PlayFabId ?? sPlayFabId;
                var board = TitleServer.Leaderboard(request.StatisticName, TitleServer.All);
                int at = Math.Max(0, board.FindIndex(e => e.PlayFabId == id));
                int count = request.MaxResultsCount ?? 10;
                return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(Math.Max(0, at - count / 2)).Take(count).ToList() };
            }, result, error);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> result, Action<PlayFabError> error)
        {
            Answer(() => new GetFriendsListResult { Friends = TitleServer.Friends(sPlayFabId) }, result, error);
        }

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> result, Action<PlayFabError> error)
        {
            Answer(() => new AddFriendResult { Created = TitleServer.AddFriend(sPlayFabId, request.FriendPlayFabId, request.FriendTitleDisplayName) }, result, error);
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> result, Action<PlayFabError> error)
        {
            Answer(() => { TitleServer.RemoveFriend(sPlayFabId, request.FriendPlayFabId); return new RemoveFriendResult(); }, result, error);
        }

        /// <summary>The title's cloud script: its functions are TitleServer's.</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> result, Action<PlayFabError> error)
        {
            Answer(() => new ExecuteCloudScriptResult
            {
                FunctionName = request.FunctionName,
                FunctionResult = CloudScript.Run(sPlayFabId, request.FunctionName, request.FunctionParameter as IDictionary<string, object> ?? new Dictionary<string, object>()),
            }, result, error);
        }
    }
}
