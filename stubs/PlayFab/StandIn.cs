// Stand-in for the PlayFab service itself: one title (accounts, data, catalogs, drop tables) loaded from title.json,
// its accounts kept in a file between starts when host/ names one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using PlayFab.SharedModels;
using S = PlayFab.ServerModels;

namespace PlayFab
{
    public static class StandIn
    {
        public class Player
        {
            public string PlayFabId, CustomId, AndroidDeviceId, IosDeviceId, Username, Password, Email, ContactEmail, DisplayName;
            public DateTime Created;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
        }

        class Fail : Exception
        {
            public readonly PlayFabErrorCode Code; public readonly string Field;
            public Fail(PlayFabErrorCode code, string message, string field = null) : base(message) { Code = code; Field = field; }
        }

        public static bool Reachable = true;
        public static string LastPlayFabId;
        public static TimeSpan ClockOffset;
        public static DateTime Now => DateTime.UtcNow + ClockOffset;
        public static string PrimaryCatalog { get; private set; }
        public static Dictionary<string, string> TitleData { get; private set; }
        public static IEnumerable<Player> Accounts => players;
        internal static Player Session;

        static List<Player> players;
        static Dictionary<string, List<CatalogItem>> catalogs;
        static Dictionary<string, List<ResultTableNode>> tables;
        static Dictionary<string, int> startingCurrency;
        static Random rng;
        static int nextPlayer, nextItem;

        static StandIn() { Reset(); }

        // What the service keeps between two starts: its accounts and id counters, in the file that Keep names
        // (read at once when it exists, written by Save); without it the title's seeded players stand.
        class Kept { public List<Player> Players; public int NextPlayer, NextItem; }
        static string keptFile;
        static readonly JsonSerializerOptions KeptOpt = new JsonSerializerOptions { IncludeFields = true };

        public static void Keep(string path)
        {
            keptFile = path;
            if (!File.Exists(path)) return;
            var k = JsonSerializer.Deserialize<Kept>(File.ReadAllText(path), KeptOpt);
            players = k.Players; nextPlayer = k.NextPlayer; nextItem = k.NextItem;
        }

        public static void Save()
        {
            if (keptFile != null) File.WriteAllText(keptFile, JsonSerializer.Serialize(new Kept { Players = players, NextPlayer = nextPlayer, NextItem = nextItem }, KeptOpt));
        }

        public static void Reset()
        {
            Reachable = true; LastPlayFabId = null; Session = null; ClockOffset = TimeSpan.Zero; keptFile = null;
            // The drop-table random source is seeded with a fixed value. Every Reset therefore
            // replays the same sequence of Roll results, whereas the real service's rolls cannot
            // be predicted or repeated.
            rng = new Random(1); nextPlayer = 0; nextItem = 0;
            players = new List<Player>();
            var opt = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
            string path = Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json");
            if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, "title.json");
            var root = JsonNode.Parse(File.ReadAllText(path));
            PrimaryCatalog = (string)root["PrimaryCatalog"];
            TitleData = root["TitleData"].Deserialize<Dictionary<string, string>>(opt);
            startingCurrency = root["Currencies"].Deserialize<Dictionary<string, int>>(opt);
            tables = root["DropTables"].Deserialize<Dictionary<string, List<ResultTableNode>>>(opt);
            catalogs = new Dictionary<string, List<CatalogItem>>();
            foreach (var c in root["Catalogs"].AsObject())
            {
                var list = new List<CatalogItem>();
                foreach (var n in c.Value.AsArray())
                {
                    var cd = n["CustomData"];
                    if (cd is JsonObject) n["CustomData"] = cd.ToJsonString();
                    var item = n.Deserialize<CatalogItem>(opt);
                    item.CatalogVersion = c.Key;
                    list.Add(item);
                }
                catalogs[c.Key] = list;
            }
            foreach (var p in root["Players"].AsArray())
            {
                var pl = NewPlayer();
                pl.DisplayName = (string)p["DisplayName"];
                pl.Statistics = p["Statistics"].Deserialize<Dictionary<string, int>>(opt);
            }
        }

        public static Player Account(string playFabId) => players.Find(p => p.PlayFabId == playFabId);
        public static List<CatalogItem> Catalog(string version) =>
            catalogs.TryGetValue(version ?? PrimaryCatalog, out var l) ? l.Select(Copy).ToList() : new List<CatalogItem>();

        internal static void Run<TQ, TR>(string endpoint, TQ q, Action<TR> ok, Action<PlayFabError> err, object customData, Func<TQ, TR> work, bool isLogin)
            where TQ : PlayFabRequestCommon where TR : PlayFabResultCommon
        {
            // While Reachable is false the request is dropped and neither callback ever runs. The
            // real SDK reports an unreachable service through the error callback, so code waiting
            // on either callback here waits forever.
            if (!Reachable) return;
            UnityEngine.Engine.Later(() =>
            {
                // Turning Reachable off after a call is queued also drops that call silently, with
                // no error callback, unlike the real SDK.
                if (!Reachable) return;
                TR res;
                try
                {
                    if (q == null) throw new Fail(PlayFabErrorCode.InvalidParams, "Request is null");
                    if (!isLogin && Session == null) throw new Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    res = work(q);
                }
                catch (Fail f)
                {
                    var e = new PlayFabError
                    {
                        ApiEndpoint = endpoint, Error = f.Code, ErrorMessage = f.Message, CustomData = customData,
                        HttpCode = f.Code == PlayFabErrorCode.NotAuthenticated ? 401 : 400,
                        HttpStatus = f.Code == PlayFabErrorCode.NotAuthenticated ? "Unauthorized" : "BadRequest",
                    };
                    if (f.Field != null) e.ErrorDetails = new Dictionary<string, List<string>> { { f.Field, new List<string> { f.Message } } };
                    err?.Invoke(e);
                    return;
                }
                res.Request = q; res.CustomData = customData;
                if (isLogin) UnityEngine.Debug.Log($"PlayFab {endpoint}: {Session.PlayFabId}" + (Session.Username != null ? " (" + Session.Username + ")" : ""));
                ok?.Invoke(res);
            });
        }

        // ---- accounts ----
        static Player NewPlayer()
        {
            var p = new Player { PlayFabId = (0xA0000000 + ++nextPlayer).ToString("X8") + "5F1D0E42", Created = Now };
            foreach (var c in startingCurrency) p.Currency[c.Key] = c.Value;
            players.Add(p);
            return p;
        }

        static Player Find(string id) => Account(id) ?? throw new Fail(PlayFabErrorCode.AccountNotFound, "User not found", "PlayFabId");
        static Player Me(string id) => string.IsNullOrEmpty(id) ? Session : Find(id);
        static void Need(string v, string field) { if (string.IsNullOrEmpty(v)) throw new Fail(PlayFabErrorCode.InvalidParams, field + " is required", field); }

        static LoginResult Login(string key, Func<Player, string> get, Action<Player> set, bool? create, GetPlayerCombinedInfoRequestParams info)
        {
            Need(key, "Id");
            var p = players.Find(x => get(x) == key);
            bool created = false;
            if (p == null)
            {
                if (create != true) throw new Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                p = NewPlayer(); set(p); created = true;
            }
            return LoggedIn(p, created, info);
        }

        static LoginResult LoggedIn(Player p, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            Session = p; LastPlayFabId = p.PlayFabId;
            return new LoginResult { PlayFabId = p.PlayFabId, SessionTicket = p.PlayFabId + "-" + Guid.NewGuid().ToString("N"), NewlyCreated = created, LastLoginTime = Now, InfoResultPayload = Payload(p, info) };
        }

        static GetPlayerCombinedInfoResultPayload Payload(Player p, GetPlayerCombinedInfoRequestParams f)
        {
            if (f == null) return null;
            return new GetPlayerCombinedInfoResultPayload
            {
                AccountInfo = f.GetUserAccountInfo ? Info(p) : null,
                PlayerProfile = f.GetPlayerProfile ? Profile(p) : null,
                PlayerStatistics = f.GetPlayerStatistics ? Stats(p, null) : null,
                TitleData = f.GetTitleData ? TitleDataFor(null) : null,
                UserData = f.GetUserData ? Records(p, null) : null,
                UserReadOnlyData = f.GetUserReadOnlyData ? new Dictionary<string, UserDataRecord>() : null,
                UserInventory = f.GetUserInventory ? p.Inventory.Select(Copy).ToList() : null,
                UserVirtualCurrency = f.GetUserVirtualCurrency ? new Dictionary<string, int>(p.Currency) : null,
            };
        }

        internal static LoginResult LoginCustom(LoginWithCustomIDRequest q) => Login(q.CustomId, p => p.CustomId, p => p.CustomId = q.CustomId, q.CreateAccount, q.InfoRequestParameters);
        internal static LoginResult LoginAndroid(LoginWithAndroidDeviceIDRequest q) => Login(q.AndroidDeviceId, p => p.AndroidDeviceId, p => p.AndroidDeviceId = q.AndroidDeviceId, q.CreateAccount, q.InfoRequestParameters);
        internal static LoginResult LoginIos(LoginWithIOSDeviceIDRequest q) => Login(q.DeviceId, p => p.IosDeviceId, p => p.IosDeviceId = q.DeviceId, q.CreateAccount, q.InfoRequestParameters);
        internal static LoginResult LoginPlayFab(LoginWithPlayFabRequest q)
        {
            var p = players.Find(x => x.Username != null && string.Equals(x.Username, q.Username, StringComparison.OrdinalIgnoreCase) && x.Password == q.Password);
            return p == null ? throw new Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password") : LoggedIn(p, false, q.InfoRequestParameters);
        }
        internal static LoginResult LoginEmail(LoginWithEmailAddressRequest q)
        {
            var p = players.Find(x => x.Email != null && string.Equals(x.Email, q.Email, StringComparison.OrdinalIgnoreCase) && x.Password == q.Password);
            return p == null ? throw new Fail(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password") : LoggedIn(p, false, q.InfoRequestParameters);
        }

        static void Link(string id, Func<Player, string> get, Action<Player, string> set, bool? force)
        {
            Need(id, "Id");
            var me = Session;
            if (get(me) == id) return;
            if (get(me) != null) throw new Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another id");
            var other = players.Find(x => get(x) == id);
            if (other != null)
            {
                if (force != true) throw new Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "That id is already linked to another account");
                set(other, null);
            }
            set(me, id);
        }
        internal static LinkCustomIDResult LinkCustom(LinkCustomIDRequest q) { Link(q.CustomId, p => p.CustomId, (p, v) => p.CustomId = v, q.ForceLink); return new LinkCustomIDResult(); }
        internal static LinkAndroidDeviceIDResult LinkAndroid(LinkAndroidDeviceIDRequest q) { Link(q.AndroidDeviceId, p => p.AndroidDeviceId, (p, v) => p.AndroidDeviceId = v, q.ForceLink); return new LinkAndroidDeviceIDResult(); }
        internal static LinkIOSDeviceIDResult LinkIos(LinkIOSDeviceIDRequest q) { Link(q.DeviceId, p => p.IosDeviceId, (p, v) => p.IosDeviceId = v, q.ForceLink); return new LinkIOSDeviceIDResult(); }

        static bool IsEmail(string e) => !string.IsNullOrEmpty(e) && e.IndexOf('@') > 0 && e.LastIndexOf('.') > e.IndexOf('@') + 1 && !e.EndsWith(".");

        internal static AddUsernamePasswordResult AddUsernamePassword(AddUsernamePasswordRequest q)
        {
            var me = Session;
            if (me.Username != null) throw new Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account already has a username");
            if (q.Username == null || q.Username.Length < 3 || q.Username.Length > 20) throw new Fail(PlayFabErrorCode.InvalidUsername, "Username must be between 3 and 20 characters", "Username");
            if (q.Password == null || q.Password.Length < 6 || q.Password.Length > 100) throw new Fail(PlayFabErrorCode.InvalidPassword, "Password must be between 6 and 100 characters", "Password");
            if (!IsEmail(q.Email)) throw new Fail(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid", "Email");
            if (players.Exists(x => string.Equals(x.Username, q.Username, StringComparison.OrdinalIgnoreCase))) throw new Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available", "Username");
            if (players.Exists(x => string.Equals(x.Email, q.Email, StringComparison.OrdinalIgnoreCase))) throw new Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available", "Email");
            me.Username = q.Username; me.Password = q.Password; me.Email = q.Email;
            return new AddUsernamePasswordResult { Username = q.Username };
        }

        internal static AddOrUpdateContactEmailResult AddContactEmail(AddOrUpdateContactEmailRequest q)
        {
            if (!IsEmail(q.EmailAddress)) throw new Fail(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid", "EmailAddress");
            Session.ContactEmail = q.EmailAddress;
            return new AddOrUpdateContactEmailResult();
        }

        static UserAccountInfo Info(Player p) => new UserAccountInfo
        {
            PlayFabId = p.PlayFabId, Username = p.Username, Created = p.Created,
            TitleInfo = new UserTitleInfo { DisplayName = p.DisplayName, Created = p.Created },
            PrivateInfo = new UserPrivateAccountInfo { Email = p.Email },
        };

        static PlayerProfileModel Profile(Player p)
        {
            var links = new List<LinkedPlatformAccountModel>();
            void Add(LoginIdentityProvider k, string id) { if (id != null) links.Add(new LinkedPlatformAccountModel { Platform = k, PlatformUserId = id }); }
            Add(LoginIdentityProvider.Custom, p.CustomId);
            Add(LoginIdentityProvider.AndroidDevice, p.AndroidDeviceId);
            Add(LoginIdentityProvider.IOSDevice, p.IosDeviceId);
            if (p.Username != null) links.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.PlayFab, PlatformUserId = p.PlayFabId, Username = p.Username, Email = p.Email });
            var mails = new List<ContactEmailInfoModel>();
            if (p.ContactEmail != null) mails.Add(new ContactEmailInfoModel { EmailAddress = p.ContactEmail });
            return new PlayerProfileModel { PlayerId = p.PlayFabId, DisplayName = p.DisplayName, ContactEmailAddresses = mails, LinkedAccounts = links };
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest q) => new GetAccountInfoResult { AccountInfo = Info(Me(q.PlayFabId)) };
        internal static GetPlayerProfileResult GetProfile(GetPlayerProfileRequest q) => new GetPlayerProfileResult { PlayerProfile = Profile(Me(q.PlayFabId)) };
        internal static GetPlayerCombinedInfoResult GetCombinedInfo(GetPlayerCombinedInfoRequest q)
        {
            var p = Me(q.PlayFabId);
            return new GetPlayerCombinedInfoResult { PlayFabId = p.PlayFabId, InfoResultPayload = Payload(p, q.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams()) };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateDisplayName(UpdateUserTitleDisplayNameRequest q)
        {
            var n = q.DisplayName;
            if (n == null || n.Trim().Length < 3 || n.Length > 25) throw new Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be between 3 and 25 characters", "DisplayName");
            if (players.Exists(x => x != Session && string.Equals(x.DisplayName, n, StringComparison.OrdinalIgnoreCase))) throw new Fail(PlayFabErrorCode.NameNotAvailable, "Name not available", "DisplayName");
            Session.DisplayName = n;
            return new UpdateUserTitleDisplayNameResult { DisplayName = n };
        }

        // ---- data and statistics ----
        static Dictionary<string, UserDataRecord> Records(Player p, List<string> keys) =>
            p.Data.Where(d => keys == null || keys.Count == 0 || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value, LastUpdated = Now });

        internal static Dictionary<string, string> TitleDataFor(List<string> keys) =>
            TitleData.Where(d => keys == null || keys.Count == 0 || keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value);

        internal static GetUserDataResult GetUserData(GetUserDataRequest q) => new GetUserDataResult { Data = Records(Me(q.PlayFabId), q.Keys) };

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest q)
        {
            int n = (q.Data?.Count ?? 0) + (q.KeysToRemove?.Count ?? 0);
            if (n > 10) throw new Fail(PlayFabErrorCode.InvalidParams, "At most 10 keys may be updated in one request", "Data");
            if (q.Data != null) foreach (var d in q.Data) { if (d.Value == null) Session.Data.Remove(d.Key); else Session.Data[d.Key] = d.Value; }
            if (q.KeysToRemove != null) foreach (var k in q.KeysToRemove) Session.Data.Remove(k);
            return new UpdateUserDataResult();
        }

        static List<StatisticValue> Stats(Player p, List<string> names) =>
            p.Statistics.Where(s => names == null || names.Count == 0 || names.Contains(s.Key)).Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList();
        internal static GetPlayerStatisticsResult GetStatistics(GetPlayerStatisticsRequest q) => new GetPlayerStatisticsResult { Statistics = Stats(Session, q.StatisticNames) };

        internal static S.UpdatePlayerStatisticsResult UpdateStatistics(S.UpdatePlayerStatisticsRequest q)
        {
            var p = Find(q.PlayFabId);
            if (q.Statistics == null || q.Statistics.Exists(s => string.IsNullOrEmpty(s.StatisticName))) throw new Fail(PlayFabErrorCode.InvalidParams, "Statistics need names", "Statistics");
            foreach (var s in q.Statistics) p.Statistics[s.StatisticName] = s.Value;
            return new S.UpdatePlayerStatisticsResult();
        }

        static List<PlayerLeaderboardEntry> Ranking(string stat)
        {
            Need(stat, "StatisticName");
            int i = 0;
            return players.Where(p => p.Statistics.ContainsKey(stat)).OrderByDescending(p => p.Statistics[stat])
                .Select(p => new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, StatValue = p.Statistics[stat], Position = i++ }).ToList();
        }
        internal static GetLeaderboardResult Leaderboard(GetLeaderboardRequest q) =>
            new GetLeaderboardResult { Leaderboard = Ranking(q.StatisticName).Skip(Math.Max(0, q.StartPosition)).Take(Math.Clamp(q.MaxResultsCount ?? 10, 1, 100)).ToList() };
        internal static GetLeaderboardAroundUserResult LeaderboardAround(GetLeaderboardAroundUserRequest q)
        {
            var p = Me(q.PlayFabId);
            var all = Ranking(q.StatisticName);
            int at = all.FindIndex(e => e.PlayFabId == p.PlayFabId);
            if (at < 0) { at = all.Count; all.Add(new PlayerLeaderboardEntry { PlayFabId = p.PlayFabId, DisplayName = p.DisplayName, Position = at }); }
            int max = Math.Clamp(q.MaxResultsCount ?? 10, 1, 100), start = Math.Max(0, Math.Min(at - max / 2, all.Count - max));
            return new GetLeaderboardAroundUserResult { Leaderboard = all.Skip(start).Take(max).ToList() };
        }

        // ---- currency ----
        internal static ModifyUserVirtualCurrencyResult ModifyCurrency(string id, string vc, int amount, bool subtract)
        {
            var p = Find(id);
            if (vc == null || !startingCurrency.ContainsKey(vc)) throw new Fail(PlayFabErrorCode.UnknownVirtualCurrency, "Unknown virtual currency " + vc, "VirtualCurrency");
            if (amount < 0) throw new Fail(PlayFabErrorCode.InvalidParams, "Amount must not be negative", "Amount");
            int change = subtract ? -amount : amount;
            if (p.Currency[vc] + change < 0) throw new Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            p.Currency[vc] += change;
            return new ModifyUserVirtualCurrencyResult { PlayFabId = p.PlayFabId, VirtualCurrency = vc, BalanceChange = change, Balance = p.Currency[vc] };
        }

        // ---- catalog, inventory, tables ----
        static CatalogItem Copy(CatalogItem c) => JsonSerializer.Deserialize<CatalogItem>(JsonSerializer.Serialize(c, new JsonSerializerOptions { IncludeFields = true }), new JsonSerializerOptions { IncludeFields = true });
        static ItemInstance Copy(ItemInstance i)
        {
            var c = (ItemInstance)typeof(ItemInstance).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(i, null);
            if (i.CustomData != null) c.CustomData = new Dictionary<string, string>(i.CustomData);
            return c;
        }

        static CatalogItem Item(string version, string id)
        {
            var cat = catalogs.TryGetValue(version ?? PrimaryCatalog, out var l) ? l : new List<CatalogItem>();
            return cat.Find(c => c.ItemId == id) ?? throw new Fail(PlayFabErrorCode.ItemNotFound, "Item " + id + " not found in catalog " + (version ?? PrimaryCatalog), "ItemId");
        }

        internal static string Roll(string table)
        {
            if (table == null || !tables.TryGetValue(table, out var nodes) || nodes.Count == 0) throw new Fail(PlayFabErrorCode.InvalidDropTable, "Unknown drop table " + table, "TableId");
            int r = rng.Next(nodes.Sum(n => Math.Max(0, n.Weight)));
            foreach (var n in nodes)
            {
                if ((r -= Math.Max(0, n.Weight)) >= 0) continue;
                return n.ResultItemType == ResultTableNodeType.TableId ? Roll(n.ResultItem) : n.ResultItem;
            }
            return nodes[nodes.Count - 1].ResultItem;
        }

        static void AddCurrency(Player p, Dictionary<string, uint> vcs, Dictionary<string, uint> total)
        {
            if (vcs == null) return;
            foreach (var v in vcs)
            {
                p.Currency[v.Key] = (p.Currency.TryGetValue(v.Key, out var b) ? b : 0) + (int)v.Value;
                total[v.Key] = (total.TryGetValue(v.Key, out var t) ? t : 0) + v.Value;
            }
        }

        // Grants one catalog item: bundles unpack at once, consumables stack their uses on an existing instance.
        static void Grant(Player p, string version, string id, string parent, string annotation, List<ItemInstance> granted, Dictionary<string, uint> vc)
        {
            var c = Item(version, id);
            if (c.Bundle != null)
            {
                string bundleId = (++nextItem).ToString("X16");
                foreach (var b in c.Bundle.BundledItems ?? new List<string>()) Grant(p, version, b, bundleId, annotation, granted, vc);
                foreach (var t in c.Bundle.BundledResultTables ?? new List<string>()) Grant(p, version, Roll(t), bundleId, annotation, granted, vc);
                AddCurrency(p, c.Bundle.BundledVirtualCurrencies, vc);
                return;
            }
            int uses = (int)(c.Consumable?.UsageCount ?? 0);
            var inst = uses > 0 || c.IsStackable ? p.Inventory.Find(x => x.ItemId == id && x.CatalogVersion == c.CatalogVersion) : null;
            if (inst == null)
            {
                inst = new ItemInstance
                {
                    ItemId = id, ItemInstanceId = (++nextItem).ToString("X16"), ItemClass = c.ItemClass, CatalogVersion = c.CatalogVersion,
                    DisplayName = c.DisplayName, Annotation = annotation, BundleParent = parent, PurchaseDate = Now,
                    RemainingUses = uses > 0 ? uses : (int?)null, UsesIncrementedBy = uses > 0 ? uses : (int?)null,
                };
                p.Inventory.Add(inst);
            }
            else if (uses > 0) { inst.RemainingUses += uses; inst.UsesIncrementedBy = uses; }
            granted.Add(Copy(inst));
        }

        internal static GetUserInventoryResult GetInventory(GetUserInventoryRequest q) =>
            new GetUserInventoryResult { Inventory = Session.Inventory.Select(Copy).ToList(), VirtualCurrency = new Dictionary<string, int>(Session.Currency) };

        internal static GrantItemsToUserResult GrantItems(GrantItemsToUserRequest q)
        {
            var p = Find(q.PlayFabId);
            if (q.ItemIds == null || q.ItemIds.Count == 0) throw new Fail(PlayFabErrorCode.InvalidParams, "ItemIds is required", "ItemIds");
            foreach (var id in q.ItemIds) Item(q.CatalogVersion, id);
            var granted = new List<ItemInstance>();
            foreach (var id in q.ItemIds) Grant(p, q.CatalogVersion, id, null, q.Annotation, granted, new Dictionary<string, uint>());
            return new GrantItemsToUserResult
            {
                ItemGrantResults = granted.Select(i => new GrantedItemInstance
                {
                    PlayFabId = p.PlayFabId, Result = true, ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, ItemClass = i.ItemClass, CatalogVersion = i.CatalogVersion,
                    DisplayName = i.DisplayName, Annotation = i.Annotation, BundleParent = i.BundleParent, RemainingUses = i.RemainingUses,
                    UsesIncrementedBy = i.UsesIncrementedBy, CustomData = i.CustomData, PurchaseDate = i.PurchaseDate, Expiration = i.Expiration,
                }).ToList()
            };
        }

        static ItemInstance Owned(Player p, string instanceId) =>
            p.Inventory.Find(i => i.ItemInstanceId == instanceId && instanceId != null) ?? throw new Fail(PlayFabErrorCode.ItemNotFound, "Item instance " + instanceId + " not found", "ItemInstanceId");

        internal static EmptyResponse UpdateItemData(UpdateUserInventoryItemDataRequest q)
        {
            var inst = Owned(Find(q.PlayFabId), q.ItemInstanceId);
            inst.CustomData ??= new Dictionary<string, string>();
            if (q.Data != null) foreach (var d in q.Data) { if (d.Value == null) inst.CustomData.Remove(d.Key); else inst.CustomData[d.Key] = d.Value; }
            if (q.KeysToRemove != null) foreach (var k in q.KeysToRemove) inst.CustomData.Remove(k);
            return new EmptyResponse();
        }

        internal static RevokeInventoryResult Revoke(RevokeInventoryItemRequest q)
        {
            var p = Find(q.PlayFabId);
            p.Inventory.Remove(Owned(p, q.ItemInstanceId));
            return new RevokeInventoryResult();
        }

        internal static ConsumeItemResult Consume(ConsumeItemRequest q)
        {
            var inst = Owned(Session, q.ItemInstanceId);
            if (q.ConsumeCount < 1) throw new Fail(PlayFabErrorCode.InvalidParams, "ConsumeCount must be at least 1", "ConsumeCount");
            if (inst.RemainingUses == null || inst.RemainingUses < q.ConsumeCount) throw new Fail(PlayFabErrorCode.NoRemainingUses, "Not enough uses left on " + inst.ItemId);
            inst.RemainingUses -= q.ConsumeCount;
            if (inst.RemainingUses == 0) Session.Inventory.Remove(inst);
            return new ConsumeItemResult { ItemInstanceId = inst.ItemInstanceId, RemainingUses = inst.RemainingUses.Value };
        }

        internal static PurchaseItemResult Purchase(PurchaseItemRequest q)
        {
            // Prices come only from the catalog item. StoreId in the request is never read, while
            // the real service uses a store's own price when one is named.
            var c = Item(q.CatalogVersion, q.ItemId);
            if (q.VirtualCurrency == null || c.VirtualCurrencyPrices == null || !c.VirtualCurrencyPrices.TryGetValue(q.VirtualCurrency, out uint price))
                throw new Fail(PlayFabErrorCode.WrongVirtualCurrency, "Item " + q.ItemId + " is not sold for " + q.VirtualCurrency, "VirtualCurrency");
            if (price != q.Price) throw new Fail(PlayFabErrorCode.WrongPrice, "Price of " + q.ItemId + " is " + price, "Price");
            if (!Session.Currency.TryGetValue(q.VirtualCurrency, out int bal) || bal < price) throw new Fail(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            Session.Currency[q.VirtualCurrency] = bal - (int)price;
            var granted = new List<ItemInstance>();
            Grant(Session, q.CatalogVersion, q.ItemId, null, "Purchased", granted, new Dictionary<string, uint>());
            return new PurchaseItemResult { Items = granted };
        }

        internal static UnlockContainerItemResult UnlockContainer(UnlockContainerInstanceRequest q)
        {
            // KeyItemInstanceId is never read and no key item is checked or consumed. The real
            // service refuses to open a container that needs a key unless the player holds that
            // key, and uses it up.
            var inst = Owned(Session, q.ContainerItemInstanceId);
            var c = Item(inst.CatalogVersion, inst.ItemId);
            if (c.Container == null) throw new Fail(PlayFabErrorCode.ItemIsNotContainer, inst.ItemId + " is not a container");
            if (inst.RemainingUses > 1) inst.RemainingUses--; else Session.Inventory.Remove(inst);
            var granted = new List<ItemInstance>();
            var vc = new Dictionary<string, uint>();
            foreach (var id in c.Container.ItemContents ?? new List<string>()) Grant(Session, c.CatalogVersion, id, null, null, granted, vc);
            foreach (var t in c.Container.ResultTableContents ?? new List<string>()) Grant(Session, c.CatalogVersion, Roll(t), null, null, granted, vc);
            AddCurrency(Session, c.Container.VirtualCurrencyContents, vc);
            return new UnlockContainerItemResult { GrantedItems = granted, UnlockedItemInstanceId = inst.ItemInstanceId, VirtualCurrency = vc };
        }

        internal static GetRandomResultTablesResult GetTables(GetRandomResultTablesRequest q)
        {
            if (q.TableIDs == null || q.TableIDs.Count == 0) throw new Fail(PlayFabErrorCode.InvalidParams, "TableIDs is required", "TableIDs");
            var res = new Dictionary<string, RandomResultTableListing>();
            foreach (var id in q.TableIDs)
            {
                if (!tables.TryGetValue(id, out var nodes)) throw new Fail(PlayFabErrorCode.InvalidDropTable, "Unknown drop table " + id, "TableIDs");
                res[id] = new RandomResultTableListing
                {
                    TableId = id, CatalogVersion = q.CatalogVersion ?? PrimaryCatalog,
                    Nodes = nodes.Select(n => new ResultTableNode { ResultItemType = n.ResultItemType, ResultItem = n.ResultItem, Weight = n.Weight }).ToList(),
                };
            }
            return new GetRandomResultTablesResult { Tables = res };
        }
    }
}
