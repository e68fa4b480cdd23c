// Stand-in for the PlayFab title server (a game's server): an in-process server that keeps
// accounts, user data, virtual currencies (with recharge), inventory, containers and what they grant,
// statistics and leaderboards, friends and title news. Its state is kept in a file in the game's data
// folder, so a second start finds the same accounts; the title's catalog, store, title data and news
// are the plain data file Title.json beside it. The title's cloud script functions are plain C#
// here. Not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    /// <summary>
    /// Account state is read from a JSON file in Application.persistentDataPath the first time
    /// Accounts is used, and read again if that folder changes. Most calls that change an account
    /// end with Save, which writes the whole dictionary back to that file; Save depends on Accounts
    /// having been read first, since that read sets the file path. Title.json is read once on first
    /// use of TitleInfo and then kept. Currency calls run Recharge before and after the change so
    /// balances and recharge clocks stay in step. Grant, used by Login, Purchase and Unlock, stacks
    /// consumables and recurses into bundles, and errors come as PlayFabException with a code
    /// string.
    /// </summary>
    public class PlayFabException : Exception
    {
        public string Code;
        public PlayFabException(string code, string message) : base(message) { Code = code; }
    }

    public static class TitleServer
    {
        public class Account
        {
            public string PlayFabId { get; set; }
            public List<string> Logins { get; set; } = new List<string>();
            public string DisplayName { get; set; }
            public DateTime Created { get; set; }
            public DateTime? LastLogin { get; set; }
            public Dictionary<string, UserDataRecord> Data { get; set; } = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, int> Currencies { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, DateTime> RechargeStart { get; set; } = new Dictionary<string, DateTime>();
            public List<ItemInstance> Inventory { get; set; } = new List<ItemInstance>();
            public Dictionary<string, int> Statistics { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Friends { get; set; } = new Dictionary<string, string>();
        }

        public class CurrencyInfo { public string Code { get; set; } public int Initial { get; set; } public int RechargeSeconds { get; set; } public int RechargeMax { get; set; } }
        public class DropTable { public string TableId { get; set; } public List<string> Items { get; set; } }
        public class Title
        {
            public string TitleId { get; set; }
            public List<CurrencyInfo> Currencies { get; set; }
            public List<CatalogItem> Catalog { get; set; }
            public List<DropTable> DropTables { get; set; }
            public Dictionary<string, List<StoreItem>> Stores { get; set; }
            public Dictionary<string, string> TitleData { get; set; }
            public List<TitleNewsItem> News { get; set; }
            public List<string> StarterItems { get; set; } = new List<string>();
        }

        static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static Title sTitle;
        static Dictionary<string, Account> sAccounts;
        static string sStateFile;

        /// <summary>The title's catalog, store, title data and news, from Title.json.</summary>
        public static Title TitleInfo
        {
            get
            {
                if (sTitle == null)
                    sTitle = JsonSerializer.Deserialize<Title>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "Title.json")), sJson);
                return sTitle;
            }
        }

        static Dictionary<string, Account> Accounts
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playfab-title-server.json");
                if (sAccounts == null || sStateFile != file)
                {
                    sStateFile = file;
                    sAccounts = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, Account>>(File.ReadAllText(file), sJson)
                        : new Dictionary<string, Account>();
                }
                return sAccounts;
            }
        }

        internal static void Save() { File.WriteAllText(sStateFile, JsonSerializer.Serialize(sAccounts, sJson)); }

        public static Account Find(string playFabId)
        {
            if (playFabId == null || !Accounts.TryGetValue(playFabId, out Account a)) throw new PlayFabException("AccountNotFound", "User not found");
            return a;
        }

        // ------------------------------------------------------------ accounts

        public static LoginResult Login(string login, bool create)
        {
            if (string.IsNullOrEmpty(login)) throw new PlayFabException("InvalidParams", "No login given");
            Account a = Accounts.Values.FirstOrDefault(x => x.Logins.Contains(login));
            bool created = false;
            if (a == null)
            {
                if (!create) throw new PlayFabException("AccountNotFound", "User not found");
                a = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), Created = DateTime.UtcNow };
                a.Logins.Add(login);
                foreach (CurrencyInfo c in TitleInfo.Currencies) a.Currencies[c.Code] = c.Initial;
                foreach (string item in TitleInfo.StarterItems) Grant(a, item);
                Accounts[a.PlayFabId] = a;
                created = true;
            }
            var result = new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = created, LastLoginTime = a.LastLogin, SessionTicket = a.PlayFabId + "-" + Guid.NewGuid().ToString("N") };
            a.LastLogin = DateTime.UtcNow;
            Save();
            return result;
        }

        public static string SetDisplayName(string id, string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length < 3 || name.Length > 25) throw new PlayFabException("InvalidParams", "The display name must be 3 to 25 characters");
            if (Accounts.Values.Any(x => x.DisplayName == name && x.PlayFabId != id)) throw new PlayFabException("NameNotAvailable", "Name not available");
            Find(id).DisplayName = name;
            Save();
            return name;
        }

        // ------------------------------------------------------------ data

        public static Dictionary<string, UserDataRecord> GetUserData(string id, List<string> keys)
        {
            return Find(id).Data.Where(p => keys == null || keys.Count == 0 || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        public static void UpdateUserData(string id, Dictionary<string, string> data)
        {
            Account a = Find(id);
            foreach (var p in data)
            {
                if (p.Value == null) a.Data.Remove(p.Key);
                else a.Data[p.Key] = new UserDataRecord { Value = p.Value, LastUpdated = DateTime.UtcNow };
            }
            Save();
        }

        // ------------------------------------------------------------ currencies and inventory

        static CurrencyInfo Currency(string code)
        {
            return TitleInfo.Currencies.FirstOrDefault(c => c.Code == code) ?? throw new PlayFabException("InvalidVirtualCurrency", "Unknown currency " + code);
        }

        /// <summary>A recharging currency gains one unit each RechargeSeconds while under its maximum.</summary>
        static void Recharge(Account a)
        {
            foreach (CurrencyInfo c in TitleInfo.Currencies.Where(c => c.RechargeSeconds > 0))
            {
                int balance = a.Currencies.TryGetValue(c.Code, out int b) ? b : 0;
                if (balance >= c.RechargeMax) { a.RechargeStart.Remove(c.Code); continue; }
                if (!a.RechargeStart.TryGetValue(c.Code, out DateTime start)) { a.RechargeStart[c.Code] = DateTime.UtcNow; continue; }
                int gained = (int)((DateTime.UtcNow - start).TotalSeconds / c.RechargeSeconds);
                if (gained <= 0) continue;
                a.Currencies[c.Code] = Math.Min(c.RechargeMax, balance + gained);
                a.RechargeStart[c.Code] = start.AddSeconds(gained * (double)c.RechargeSeconds);
            }
        }

        public static int AddCurrency(string id, string code, int amount)
        {
            Account a = Find(id);
            Currency(code);
            Recharge(a);
            int balance = a.Currencies.TryGetValue(code, out int b) ? b : 0;
            if (balance + amount < 0) throw new PlayFabException("InsufficientFunds", "Insufficient funds");
            a.Currencies[code] = balance + amount;
            Recharge(a);
            Save();
            return a.Currencies[code];
        }

        public static GetUserInventoryResult GetInventory(string id)
        {
            Account a = Find(id);
            Recharge(a);
            Save();
            var times = new Dictionary<string, VirtualCurrencyRechargeTime>();
            foreach (CurrencyInfo c in TitleInfo.Currencies.Where(c => c.RechargeSeconds > 0))
            {
                int left = a.RechargeStart.TryGetValue(c.Code, out DateTime start) ? Math.Max(0, c.RechargeSeconds - (int)(DateTime.UtcNow - start).TotalSeconds) : 0;
                times[c.Code] = new VirtualCurrencyRechargeTime { SecondsToRecharge = left, RechargeMax = c.RechargeMax, RechargeTime = DateTime.UtcNow.AddSeconds(left) };
            }
            return new GetUserInventoryResult
            {
                Inventory = a.Inventory.Select(Copy).ToList(),
                VirtualCurrency = new Dictionary<string, int>(a.Currencies),
                VirtualCurrencyRechargeTimes = times,
            };
        }

        static ItemInstance Copy(ItemInstance i)
        {
            return new ItemInstance { ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, ItemClass = i.ItemClass, DisplayName = i.DisplayName, RemainingUses = i.RemainingUses, UsesIncrementedBy = i.UsesIncrementedBy, PurchaseDate = i.PurchaseDate };
        }

        public static CatalogItem Item(string itemId)
        {
            return TitleInfo.Catalog.FirstOrDefault(c => c.ItemId == itemId) ?? throw new PlayFabException("ItemNotFound", "Unknown item " + itemId);
        }

        /// <summary>Grants an item: a consumable stacks onto the instance the player has, a bundle
        /// grants its contents too. Gives what was granted.</summary>
        public static List<ItemInstance> Grant(Account a, string itemId, int uses = 0, Dictionary<string, uint> currencies = null)
        {
            CatalogItem c = Item(itemId);
            var granted = new List<ItemInstance>();
            int count = uses > 0 ? uses : (int)(c.Consumable?.UsageCount ?? 0);
            ItemInstance inst = c.Consumable != null ? a.Inventory.FirstOrDefault(i => i.ItemId == itemId) : null;
            if (inst == null)
            {
                inst = new ItemInstance { ItemId = itemId, ItemInstanceId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), ItemClass = c.ItemClass, DisplayName = c.DisplayName, PurchaseDate = DateTime.UtcNow };
                if (c.Consumable != null) inst.RemainingUses = 0;
                if (c.Bundle == null || c.Consumable != null) a.Inventory.Add(inst);
            }
            if (c.Consumable != null) { inst.RemainingUses += count; inst.UsesIncrementedBy = count; }
            granted.Add(Copy(inst));
            if (c.Bundle != null)
            {
                foreach (string b in c.Bundle.BundledItems ?? new List<string>()) granted.AddRange(Grant(a, b));
                foreach (var v in c.Bundle.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                {
                    a.Currencies[v.Key] = (a.Currencies.TryGetValue(v.Key, out int b) ? b : 0) + (int)v.Value;
                    if (currencies != null) currencies[v.Key] = (currencies.TryGetValue(v.Key, out uint had) ? had : 0) + v.Value;
                }
            }
            return granted;
        }

        public static List<ItemInstance> Purchase(string id, string storeId, string itemId, string code, int price)
        {
            Account a = Find(id);
            StoreItem s = Store(storeId).FirstOrDefault(x => x.ItemId == itemId) ?? throw new PlayFabException("StoreNotFound", "The item is not in the store");
            if (s.VirtualCurrencyPrices == null || !s.VirtualCurrencyPrices.TryGetValue(code, out uint cost) || cost != price)
                throw new PlayFabException("WrongPrice", "The price does not match the store");
            Recharge(a);
            int balance = a.Currencies.TryGetValue(code, out int b) ? b : 0;
            if (balance < price) throw new PlayFabException("InsufficientFunds", "Insufficient funds");
            a.Currencies[code] = balance - price;
            List<ItemInstance> items = Grant(a, itemId);
            Recharge(a);
            Save();
            return items;
        }

        public static List<StoreItem> Store(string storeId)
        {
            if (storeId == null || !TitleInfo.Stores.TryGetValue(storeId, out List<StoreItem> store)) throw new PlayFabException("StoreNotFound", "Unknown store " + storeId);
            return store;
        }

        /// <summary>Opens one use of a container: its items, one draw from each of its drop tables
        /// and its currencies. A container with no uses left is gone.</summary>
        public static UnlockContainerItemResult Unlock(string id, string instanceId)
        {
            Account a = Find(id);
            ItemInstance box = a.Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId) ?? throw new PlayFabException("ItemNotFound", "No such container");
            CatalogItem c = Item(box.ItemId);
            // Any key item set on the container is not checked, so opening it needs and uses up no
            // key instance; in PlayFab a container with a key item only opens when a key is given.
            if (c.Container == null) throw new PlayFabException("ItemIsNotContainer", "The item is not a container");
            var result = new UnlockContainerItemResult { UnlockedItemInstanceId = instanceId, GrantedItems = new List<ItemInstance>(), VirtualCurrency = new Dictionary<string, uint>() };
            foreach (string item in c.Container.ItemContents ?? new List<string>()) result.GrantedItems.AddRange(Grant(a, item, 0, result.VirtualCurrency));
            foreach (string table in c.Container.ResultTableContents ?? new List<string>())
            {
                DropTable t = TitleInfo.DropTables.First(d => d.TableId == table);
                // Each table gives one entry picked uniformly from its Items list, with no
                // weights. PlayFab draws from a drop table by the weight of each entry.
                result.GrantedItems.AddRange(Grant(a, t.Items[UnityEngine.Random.Range(0, t.Items.Count)], 0, result.VirtualCurrency));
            }
            foreach (var v in c.Container.VirtualCurrencyContents ?? new Dictionary<string, uint>())
            {
                a.Currencies[v.Key] = (a.Currencies.TryGetValue(v.Key, out int b) ? b : 0) + (int)v.Value;
                result.VirtualCurrency[v.Key] = v.Value;
            }
            if (box.RemainingUses.HasValue && box.RemainingUses > 1) box.RemainingUses--;
            else a.Inventory.Remove(box);
            Save();
            return result;
        }

        /// <summary>Adds uses to an item instance, or takes them away.</summary>
        public static int ModifyUses(string id, string instanceId, int count)
        {
            ItemInstance item = Find(id).Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId) ?? throw new PlayFabException("ItemNotFound", "No such item");
            item.RemainingUses = Math.Max(0, (item.RemainingUses ?? 0) + count);
            Save();
            return item.RemainingUses.Value;
        }

        // ------------------------------------------------------------ statistics

        public static void UpdateStatistics(string id, List<StatisticUpdate> stats)
        {
            Account a = Find(id);
            // The title's statistics keep the best value sent.
            foreach (StatisticUpdate s in stats)
                a.Statistics[s.StatisticName] = a.Statistics.TryGetValue(s.StatisticName, out int best) ? Math.Max(best, s.Value) : s.Value;
            Save();
        }

        public static List<PlayerLeaderboardEntry> Leaderboard(string statistic, IEnumerable<Account> among)
        {
            return among.Where(a => a.Statistics.ContainsKey(statistic))
                .OrderByDescending(a => a.Statistics[statistic]).ThenBy(a => a.Created)
                .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = a.Statistics[statistic], Position = i })
                .ToList();
        }

        public static IEnumerable<Account> All { get { return Accounts.Values; } }

        // ------------------------------------------------------------ friends

        /// <summary>The title's friend rules: asking adds a "requested" friend to the asker and a
        /// "pending" one to the other; asking back confirms both.</summary>
        public static bool AddFriend(string id, string friendId, string friendName)
        {
            Account a = Find(id);
            Account f = friendId != null ? Find(friendId) : Accounts.Values.FirstOrDefault(x => x.DisplayName == friendName) ?? throw new PlayFabException("AccountNotFound", "User not found");
            if (f == a) throw new PlayFabException("InvalidParams", "You cannot add yourself");
            if (a.Friends.TryGetValue(f.PlayFabId, out string tag) && tag != "pending") throw new PlayFabException("UsersAlreadyFriends", "Already friends");
            bool confirm = tag == "pending";
            a.Friends[f.PlayFabId] = confirm ? "confirmed" : "requested";
            f.Friends[a.PlayFabId] = confirm ? "confirmed" : "pending";
            Save();
            return true;
        }

        public static void RemoveFriend(string id, string friendId)
        {
            Account a = Find(id);
            a.Friends.Remove(friendId);
            if (Accounts.TryGetValue(friendId, out Account f)) f.Friends.Remove(id);
            Save();
        }

        public static List<FriendInfo> Friends(string id)
        {
            return Find(id).Friends.Select(p => new FriendInfo { FriendPlayFabId = p.Key, TitleDisplayName = Accounts.TryGetValue(p.Key, out Account f) ? f.DisplayName : null, Tags = new List<string> { p.Value } }).ToList();
        }
    }
}
