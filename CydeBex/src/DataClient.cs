/*
 * Talks to the app's web API over one shared HttpClient and mirrors pools, logs, deletions and
 * lookup types into a local database and into observable collections that the UI binds to. Init
 * creates the single Instance and fills the SWG and cost type lists from built-in defaults. The
 * login calls store the returned user id and token in AppSettings. AddAuthHeader reads them back
 * and attaches them to every later request when both are set. Most work that touches pools, logs
 * or the local database runs inside LockSafe, which serializes it on one static semaphore. Sync
 * pages through list endpoints, saves each page locally, then reloads the in-memory collections on
 * the main thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PoolMath;
using PoolMath.Data;
using CydeBex.Services;
using Xamarin.Essentials;

namespace CydeBex
{
    /// <summary>
    /// PropertyChanged is raised only for CurrentPool. The four collections are plain public
    /// fields, so assigning a new collection to one would not notify bindings.
    /// </summary>
    public class DataClient : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaces any previous Instance and must run before Instance is used. Passing false loads
        /// the built-in SWG and cost type lists without a network call, so both methods finish
        /// synchronously and their tasks can go unawaited.
        /// </summary>
        public static void Init(string urlBase)
        {
            Instance = new DataClient(urlBase);

            Instance.UpdateSwgTypes(false);
            Instance.UpdateCostTypes(false);
        }

        public static DataClient Instance { get; private set; }

        /// <summary>
        /// Filled from defaults by Init, or from the API cache by UpdateCostTypes(true).
        /// </summary>
        public ObservableRangeCollection<CostType> CostTypes = new ObservableRangeCollection<CostType>();
        public ObservableRangeCollection<SwgModel> SwgTypes = new ObservableRangeCollection<SwgModel>();
        /// <summary>
        /// Pools and Logs hold the in-memory view of the local database. Logs holds one pool's
        /// logs: SwitchPool clears it and SyncTimeline refills it for the chosen pool.
        /// </summary>
        public ObservableRangeCollection<Pool> Pools = new ObservableRangeCollection<Pool>();
        public ObservableRangeCollection<Log> Logs = new ObservableRangeCollection<Log>();

        /// <summary>
        /// Trailing slashes are stripped so BuildUrl can always join with a single '/', e.g. a base
        /// ending in "/api/" becomes ".../api".
        /// </summary>
        public DataClient(string urlBase)
        {
            UrlBase = urlBase.TrimEnd('/');
        }

        /// <summary>
        /// Shared by every instance and created on first use through the db property, so no
        /// database is opened until something needs it.
        /// </summary>
        private static LocalDb _db;
        private static LocalDb db => _db ??= new LocalDb();

        /// <summary>
        /// Single-slot semaphore behind LockSafe, shared by all instances. It is not re-entrant: an
        /// action already inside LockSafe that calls another LockSafe method would wait five
        /// seconds and then have that inner work skipped.
        /// </summary>
        private static readonly SemaphoreSlim poolLock = new SemaphoreSlim(1, 1);

        private Pool currentPool;
        public Pool CurrentPool
        {
            get => currentPool;
            // Raises PropertyChanged even when the same pool is assigned again, so reassigning a
            // refreshed pool always updates bound views.
            private set
            {
                currentPool = value;
                NotifyPropertyChanged(nameof(CurrentPool));
            }
        }

        /// <summary>
        /// A null id clears the current pool without taking the lock. Otherwise the logs are
        /// cleared under the lock before the new pool loads, so the old pool's logs never appear
        /// beside it. If the lock is not acquired within five seconds, nothing changes.
        /// </summary>
        public async Task SwitchPool(string poolId)
        {
            if (poolId == null)
            {
                CurrentPool = null;
                return;
            }

            await LockSafe(() =>
            {
                // clear out logs from memory
                Logs.Clear();

                CurrentPool = db.LoadPool(poolId);
                CurrentPool.UpdateSuggestedTargets(true);

                return Task.CompletedTask;
            });
        }

        public string UrlBase { get; private set; }

        /// <summary>
        /// One static client serves all requests. Headers are set on each request message rather
        /// than on the client, so concurrent calls don't share them.
        /// </summary>
        private static HttpClient http = new HttpClient();

        #region Authentication
        /// <summary>
        /// Posts the provider credentials to "auth" and persists the result through SaveUserAuth.
        /// An error status throws before anything is saved.
        /// </summary>
        public async Task<User> AuthenticateAsync(string provider, string user, string pwd, string token)
        {
            // Stays the text used if reading DeviceInfo throws. A null name, manufacturer or model
            // becomes "?" on its own.
            var deviceDescription = "Mobile App: Unknown Device";

            try
            {
                deviceDescription = $"Mobile App ({DeviceInfo.Name ?? "?"}, {DeviceInfo.Manufacturer ?? "?"}, {DeviceInfo.Model ?? "?"})";
            }
            catch
            {
                // ignore
            }

            var authReq = new AuthRequestBody { Provider = provider, User = user, Pwd = pwd, Token = token, DeviceDescription = deviceDescription };
            var u = await Post<User, AuthRequestBody>("auth", authReq);
            await SaveUserAuth(u);
            return u;
        }

        /// <summary>
        /// For Apple native sign-in, the email, name and user id come from the result's properties,
        /// each defaulting to empty. AppleValidation is Util.Hash over them joined by ';' in the
        /// order user id, name, email. Other providers send only the access token. An HTTP error
        /// throws before SaveUserAuth runs.
        /// </summary>
        public async Task<User> AuthenticateAsync(WebAuthenticatorResult webAuthResult, bool isAppleNative = false)
        {
            var deviceDescription = "Mobile App: Unknown Device";

            try
            {
                // Here a null device name falls back to the whole default text rather than "?".
                deviceDescription = $"Mobile App ({DeviceInfo.Name ?? deviceDescription}, {DeviceInfo.Manufacturer ?? "?"}, {DeviceInfo.Model ?? "?"})";
            }
            catch
            {
                // ignore
            }

            var exchange = new UserTokenExchange();
            if (isAppleNative)
            {
                exchange.AppleEmail = webAuthResult.Get("email") ?? string.Empty;
                exchange.AppleName = webAuthResult.Get("name") ?? string.Empty;
                exchange.AppleUserId = webAuthResult.Get("user_id") ?? string.Empty;
                exchange.AppleValidation = Util.Hash(exchange.AppleUserId + ";" + exchange.AppleName + ";" + exchange.AppleEmail);
            }
            else
            {
                exchange.Token = webAuthResult.AccessToken;
            }

            var u = await Post<User, UserTokenExchange>("mobileauth", exchange);
            await SaveUserAuth(u);
            return u;
        }

        /// <summary>
        /// A user counts as logged in only with at least one authorization. The first
        /// authorization's token becomes the stored token that AddAuthHeader sends. A missing
        /// expiry date leaves the stored expiry untouched, and the display name falls back to the
        /// email when the name is null. A null user or an empty authorization list only tracks a
        /// failed login and changes no settings.
        /// </summary>
        internal async Task SaveUserAuth(User u)
        {
            if (u != null && (u.Authorizations?.Any() ?? false))
            {
                if (u.SubscriptionExpiryDate != null)
                    AppSettings.Instance.SubscriptionExpires = u.SubscriptionExpiryDate.Value;

                AppSettings.Instance.AuthToken = u.Authorizations.First().Token;
                AppSettings.Instance.AuthProvider = u.AuthProvider;
                AppSettings.Instance.AuthUserId = u.UserId;
                AppSettings.Instance.AuthDisplayName = u.Name ?? u.Email;
                AppSettings.Instance.UserHasAutomation = u.HasAutomation ?? false;

                EventService.Track(EventService.EventType.LoggedIn);

                await AppSettings.Save(AppSettings.Instance);
            }
            else
            {
                EventService.Track(EventService.EventType.LoginFailed);
            }
        }

        /// <summary>
        /// Re-validates a stored user id and token against "auth/token" using form fields. Unlike
        /// SaveUserAuth, it keeps the token passed in rather than one from the response, and it
        /// accepts any non-null user.
        /// </summary>
        public async Task<User> AuthenticateAsync(string userId, string authToken)
        {
            var u = await Post<User>("auth/token", new Dictionary<string, string> { { "userId", userId }, { "authToken", authToken } });

            if (u != null)
            {
                if (u.SubscriptionExpiryDate is DateTime date)
                    AppSettings.Instance.SubscriptionExpires = date;
                AppSettings.Instance.AuthToken = authToken;
                AppSettings.Instance.AuthProvider = u.AuthProvider;
                AppSettings.Instance.AuthUserId = u.UserId;
                AppSettings.Instance.AuthDisplayName = u.Name ?? u.Email;
                AppSettings.Instance.UserHasAutomation = u.HasAutomation ?? false;

                EventService.Track(EventService.EventType.LoggedIn);

                await AppSettings.Save(AppSettings.Instance);
            }
            else
            {
                EventService.Track(EventService.EventType.LoginFailed);
            }

            return u;
        }

        /// <summary>
        /// Clears the current pool first, outside the lock, then empties both collections and calls
        /// db.Logout under the lock. If the lock isn't acquired in five seconds, the collections
        /// and database are left as they are.
        /// </summary>
        public async Task Logout()
        {
            await SwitchPool(null);

            await LockSafe(async () =>
            {
                Pools?.Clear();
                Logs?.Clear();
                db?.Logout();
            });
        }

        /// <summary>
        /// Reads only the local database; run a sync first for data fresh from the server.
        /// </summary>
        public IEnumerable<Log> GetLogs(string poolId, DateTime? from = null, DateTime? to = null) => db.FindLogs(poolId, from, to);

        /// <summary>
        /// Any days below -1, including the default -2, becomes the length of the coming year in
        /// days, 365 or 366. A value of -1 is sent as-is and clears the stored expiry. The token is
        /// Util.Hash of the text of 12 + days + nonce, where 12 is also sent as Type. A failed post
        /// throws before any setting changes; on success the expiry is set locally from now plus
        /// days.
        /// </summary>
        public async Task UpdateSubscription(int days = -2)
        {
            if (days < -1)
                days = (int)(DateTime.UtcNow.AddYears(1) - DateTime.UtcNow).TotalDays;

            var nonce = DateTime.UtcNow.EpochFromDateTime();

            var code = 12 + days + nonce;
            var hash = Util.Hash(code.ToString());

            var body = new SubscriptionRequestBody { Days = days, Type = 12, Nonce = nonce, Token = hash };

            await Post("subscription", body);

            if (days == -1)
                AppSettings.Instance.SubscriptionExpires = null;
            else
                AppSettings.Instance.SubscriptionExpires = DateTime.UtcNow.AddDays(days);

            EventService.Track(EventService.EventType.Subscribe, new Dictionary<string, string> { { "Days", days.ToString() } });

            await AppSettings.Save(AppSettings.Instance);
        }

        /// <summary>
        /// Posts the purchase records and ignores the response body; an error status throws.
        /// </summary>
        public Task LogPurchase(PurchaseInfo[] purchaseInfo) => Post("subscription/log", purchaseInfo);

        #endregion Authentication

        #region Database Sync

        /// <summary>
        /// Waits at most five seconds for poolLock. On timeout the action is skipped and the
        /// returned task still completes normally, so callers see no difference. The release in
        /// finally lets an exception from the action reach the caller without leaving the lock
        /// held.
        /// </summary>
        private async Task LockSafe(Func<Task> action)
        {
            // try to acquire a lock on the database
            if (!await poolLock.WaitAsync(TimeSpan.FromSeconds(5)))
                return; // skip this round

            try
            {
                await action();
            }
            finally
            {
                poolLock.Release();
            }
        }

        /// <summary>
        /// Runs without the lock. The subscription expiry only moves later: a server date is
        /// applied only when it is after the stored one, and a null stored value counts as
        /// DateTime.MinValue. The default pool id is copied whenever it differs, including to null.
        /// Settings are saved once, and only if something changed.
        /// </summary>
        public async Task SyncUser()
        {
            var urlPart = "userprefs/refresh";
            var url = BuildUrl(urlPart);

            var httpReq = new HttpRequestMessage(HttpMethod.Get, url);

            AddAuthHeader(httpReq);

            var httpRes = await http.SendAsync(httpReq);
            httpRes.EnsureSuccessStatusCode();

            var user = JsonConvert.DeserializeObject<User>(await httpRes.Content.ReadAsStringAsync());

            bool needToSave = false;

            if (user.SubscriptionExpiryDate != null && user.SubscriptionExpiryDate.Value > (AppSettings.Instance.SubscriptionExpires ?? DateTime.MinValue))
            {
                AppSettings.Instance.SubscriptionExpires = user.SubscriptionExpiryDate.Value;

                needToSave = true;

                MessagingService.Send(MessageType.SubscriptionChanged, this);
            }

            if (user.DefaultPoolId != AppSettings.Instance.LastPoolConfigId)
            {
                AppSettings.Instance.LastPoolConfigId = user.DefaultPoolId;
                needToSave = true;
            }

            if (needToSave)
                await AppSettings.Save(AppSettings.Instance);
        }

        /// <summary>
        /// Falls back to the current pool's id and does nothing when there is no id either way. The
        /// newest-log timestamp takes no pool id, and it is read inside the lock when the lambda
        /// runs.
        /// </summary>
        public Task SyncTimeline(bool populateFromCacheFirst = false, string poolId = null, Action<int> pageCallback = null)
        {
            if (poolId == null)
                poolId = CurrentPool?.Id;

            if (string.IsNullOrEmpty(poolId))
                return Task.CompletedTask;

            return LockSafe(() =>
            {
                return Sync(populateFromCacheFirst, "timeline/list",
                    loadFromDb: () => db.LoadLogs(poolId),
                    newestTimestamp: db.GetNewestLogTimestamp(),
                    saveToDb: (logs) => db.SaveLogs(logs),
                    updateUI: (logs) => Logs.ReplaceRange(logs),
                    pageCallback: pageCallback);
            });
        }

        /// <summary>
        /// Reloads Pools from the local database only, with no lock and no network call. An empty
        /// result leaves Pools unchanged.
        /// </summary>
        public Task QuickLoadPools() => ReloadCollection(() => db.LoadPools(), (p) => Pools.ReplaceRange(p));

        /// <summary>
        /// The pool id is read inside the lock, so it reflects any SwitchPool that finished first.
        /// A failed request is logged and swallowed: nothing is cached, CurrentPool stays as it
        /// was, and no message is sent.
        /// </summary>
        public Task SyncOverview()
        {
            return LockSafe(async () =>
            {
                var poolId = CurrentPool?.Id;

                if (string.IsNullOrEmpty(poolId))
                    return;

                try
                {
                    var updatedPool = await Post<Pool>("pools/overview", new Dictionary<string, string> { { "poolId", poolId } });

                    db.SavePool(updatedPool);

                    updatedPool.UpdateSuggestedTargets(true);

                    // UI stuff must be on main thread
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        CurrentPool = updatedPool;
                    });

                    MessagingService.Send(MessageType.PoolOverviewChanged, this);
                }
                catch (Exception ex)
                {
                    EventService.Log(ex, true);
                }
            });
        }

        /// <summary>
        /// Pages through "pools/list" from the newest cached pool timestamp, then refreshes Pools
        /// from the cache.
        /// </summary>
        public Task SyncPools(bool populateFromCacheFirst = false, Action<int> pageCallback = null)
        {
            return LockSafe(() =>
            {
                return Sync(populateFromCacheFirst, "pools/list",
                    loadFromDb: () => db.LoadPools(),
                    newestTimestamp: db.GetNewestPoolTimestamp(),
                    saveToDb: (pools) => db.SavePools(pools),
                    updateUI: (pools) => Pools.ReplaceRange(pools),
                    pageCallback: pageCallback);
            });
        }

        /// <summary>
        /// Deleted documents go straight to db.HandleDeletes and are never kept, so the reload step
        /// gets an empty list and no in-memory collection is touched here.
        /// </summary>
        public Task SyncDeletes(Action<int> pageCallback = null)
        {
            return LockSafe(() =>
            {
                return Sync<DeletedDocument>(false, "deletes/list",
                    loadFromDb: () => new List<DeletedDocument>(), // there are never deletes cached locally
                    newestTimestamp: db.GetNewestDeletesTimestamp(),
                    saveToDb: (del) => db.HandleDeletes(del), // this method handles the deleted entities accordingly
                    updateUI: (del) => {/* no-op, nothing to do - no deleted entities are saved in-mem */},
                    pageCallback: pageCallback);
            });
        }

        /// <summary>
        /// Shorthand for the full Sync with no extra request parameters.
        /// </summary>
        private Task Sync<T>(bool populateFromCacheFirst, string urlPart, Func<IEnumerable<T>> loadFromDb, DateTime? newestTimestamp, Action<IEnumerable<T>> saveToDb, Action<IEnumerable<T>> updateUI, Action<int> pageCallback)
            where T : BaseDocument
        {
            return Sync(populateFromCacheFirst, true, urlPart, null, newestTimestamp, loadFromDb, saveToDb, updateUI, pageCallback);
        }

        /// <summary>
        /// With populateFromCacheFirst, the UI gets the cached data before any network call, so
        /// lists show something while paging runs. The reload in finally runs even when SyncData
        /// throws, so pages saved before a failure still reach the UI. The exception still
        /// propagates to the caller.
        /// </summary>
        private async Task Sync<T>(bool populateFromCacheFirst, bool updateFromWeb, string urlPart, Dictionary<string, string> parameters, DateTime? newestTimestamp, Func<IEnumerable<T>> loadFromDb, Action<IEnumerable<T>> saveToDb, Action<IEnumerable<T>> updateUI, Action<int> pageCallback)
            where T : BaseDocument
        {
            if (populateFromCacheFirst)
            {
                // load our local copy of the dataset (if any)
                await ReloadCollection(loadFromDb, updateUI);
            }

            try
            {
                await SyncData(urlPart, parameters, newestTimestamp, saveToDb, pageCallback);
            }
            finally
            {
                // load any local updates (of any) from our sync
                await ReloadCollection(loadFromDb, updateUI);
            }
        }

        /// <summary>
        /// A null or empty cache result leaves the collection as it was instead of clearing it. Any
        /// exception from loading or from the UI update is logged and swallowed, so a reload never
        /// fails its caller.
        /// </summary>
        private async Task ReloadCollection<T>(Func<IEnumerable<T>> loadFromDb, Action<IEnumerable<T>> updateUI)
            where T : BaseDocument
        {
            try
            {
                // load our local copy of the dataset (if any)
                var cached = loadFromDb?.Invoke();

                if (cached != null && cached.Any())
                {
                    // update the collection for our UI bindings (on the main thread)
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        updateUI?.Invoke(cached);
                    });
                }
            }
            catch (Exception ex)
            {
                EventService.Log(ex, true);
            }
        }

        /// <summary>
        /// POSTs form fields page by page until a response has no continuation token, which is
        /// marked with the "EOF" sentinel. Each page's results go to resultsHandler as they arrive,
        /// so an error on a later page leaves earlier pages saved. The If-None-Match tag comes from
        /// the same timestamp as updatedSince.
        /// </summary>
        private async Task SyncData<T>(string urlPart, Dictionary<string, string> parameters, DateTime? newestTimestamp, Action<IEnumerable<T>> resultsHandler, Action<int> pageCallback)
            where T : BaseDocument
        {
            string continuationToken = null;
            // The round-trip "O" format keeps full sub-second precision and the kind of the
            // timestamp.
            var since = newestTimestamp?.ToString("O");

            // Counts pages for pageCallback. The first request is page 1 and fires no callback;
            // before each following request the callback gets 2, 3 and so on.
            int pageOn = 1;

            while (continuationToken != "EOF")
            {
                // Rebuilt for each page; reusing one dictionary would make the second
                // continuationToken Add throw on a duplicate key.
                var actualParams = new Dictionary<string, string>();

                if (!string.IsNullOrEmpty(since))
                    actualParams.Add("updatedSince", since);

                if (parameters != null)
                    foreach (var p in parameters)
                        actualParams.Add(p.Key, p.Value);

                var url = BuildUrl(urlPart);

                // A new message is built per page because a request message can't be sent twice.
                var httpReq = new HttpRequestMessage(HttpMethod.Post, url);

                AddAuthHeader(httpReq);
                AddETagHeader(httpReq, newestTimestamp);

                if (!string.IsNullOrEmpty(continuationToken))
                {
                    actualParams.Add("continuationToken", continuationToken);

                    pageOn++;

                    pageCallback?.Invoke(pageOn);
                }

                // With nothing to send, e.g. a first sync with an empty cache and no parameters,
                // the POST goes without a body.
                if (actualParams.Any())
                    httpReq.Content = new FormUrlEncodedContent(actualParams);

                var httpRes = await http.SendAsync(httpReq);

                // Checked before EnsureSuccessStatusCode, since 304 is not a success code and
                // would otherwise throw. It ends the whole sync, even on a later page.
                if (httpRes.StatusCode == HttpStatusCode.NotModified)
                {
                    // we have everything, nothing to pull
                    return;
                }

                httpRes.EnsureSuccessStatusCode();

                // Json.NET returns null for an empty body. The checks below then treat that as a
                // last page with no results.
                var res = JsonConvert.DeserializeObject<QueryResponse<T>>(await httpRes.Content.ReadAsStringAsync());

                if (res != null && res.Results != null && res.Results.Any())
                {
                    resultsHandler?.Invoke(res.Results);
                }

                if (string.IsNullOrEmpty(res?.ContinuationToken))
                {
                    continuationToken = "EOF";
                }
                else
                {
                    continuationToken = res.ContinuationToken;
                }
            }
        }
        #endregion Database Sync

        #region Data Import & Export
        /// <summary>
        /// Uploads the whole list in one JSON request. The event is tracked before sending, and
        /// local data is not refreshed here.
        /// </summary>
        internal async Task ImportLogs(List<Log> logs)
        {
            var url = BuildUrl("backup/import/logs");

            var json = JsonConvert.SerializeObject(logs);

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.Default, "application/json") };

            AddAuthHeader(httpReq);

            EventService.Track(EventService.EventType.ImportLogs, new Dictionary<string, string> { { "Count", logs.Count.ToString() } });

            var bulkImportRes = await http.SendAsync(httpReq);
            bulkImportRes.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Runs the three syncs in order so the cache is current, then reads the pool's logs from
        /// it. Each sync takes the lock on its own, so they don't nest. A sync that can't get the
        /// lock is skipped, and the export uses whatever is cached.
        /// </summary>
        public async Task<IEnumerable<Log>> ExportLogs(string poolId)
        {
            await SyncPools(false);
            await SyncTimeline(false, null, null);
            await SyncDeletes();

            return db.FindLogs(poolId);
        }
        #endregion Data Import & Export

        /// <summary>
        /// Computed from the local database only.
        /// </summary>
        public IEnumerable<ScheduleDayCalculation> CalculateSchedules(DateTime start, DateTime end, Pool pool) => db.CalculateSchedules(start, end, pool);

        /// <summary>
        /// Returns null when the lock isn't acquired within five seconds, or when the request
        /// fails, since errors are logged and swallowed. A pool without an id is appended to Pools;
        /// for an existing pool only CurrentPool is replaced. PoolOverviewChanged is sent even
        /// after a failure.
        /// </summary>
        public async Task<Pool> SavePool(Pool pool)
        {
            Pool savedPool = null;

            await LockSafe(async () =>
            {
                try
                {
                    // Checked on the pool as passed in, before the server's copy replaces it.
                    var isNew = string.IsNullOrEmpty(pool.Id);

                    EventService.Track(EventService.EventType.SavePool);

                    savedPool = await Post<Pool, Pool>("pools", pool);

                    savedPool.UpdateSuggestedTargets(true);

                    db.SavePool(savedPool);

                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        CurrentPool = savedPool;

                        if (isNew)
                        {
                            Pools.Add(savedPool);
                        }
                    });
                }
                catch (Exception ex)
                {
                    EventService.Log(ex, true);
                }

                MessagingService.Send(MessageType.PoolOverviewChanged, this);
            });

            return savedPool;
        }

        /// <summary>
        /// Deletes on the server, then locally, then removes the passed object from Pools. A failed
        /// request throws before any local change and is not caught here. Pools.Remove matches by
        /// Pool's equality, which is by reference unless Pool overrides Equals.
        /// </summary>
        public Task DeletePool(Pool pool) => LockSafe(async () =>
        {
            EventService.Track(EventService.EventType.DeletedPoolConfig);

            await Delete<Pool>("pools/" + pool.Id);

            db.DeletePool(pool.Id);

            await MainThread.InvokeOnMainThreadAsync(() => Pools.Remove(pool));
        });

        /// <summary>
        /// Sends the id as a form field; AppSettings is not changed here.
        /// </summary>
        internal async Task UpdateUserDefaultPool(string poolId)
        {
            var url = BuildUrl("userprefs/defaultpool");

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url);

            AddAuthHeader(httpReq);

            httpReq.Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "poolId", poolId } });

            var httpRes = await http.SendAsync(httpReq);
            httpRes.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Runs without LockSafe. The endpoint comes from the runtime type of log, checked in the
        /// order listed, so a subclass matches the first type it derives from. The response carries
        /// both the saved log and the updated pool. Both are cached, and the pool replaces its
        /// entry in Pools.
        /// </summary>
        public async Task<TLog> SaveLog<TLog>(Pool pool, TLog log)
            where TLog : Log
        {
            var poolId = pool.Id;
            // Compared before the request; this decides afterwards whether CurrentPool is
            // replaced.
            var wasCurrentPool = poolId == CurrentPool?.Id;

            string urlPart = null;

            if (log is TestLog)
                urlPart = "testlogs";
            else if (log is MaintenanceLog)
                urlPart = "maintenancelogs";
            else if (log is ChemicalLog)
                urlPart = "chemlogs";
            else if (log is NoteLog)
                urlPart = "notelogs";
            else if (log is CostLog)
                urlPart = "costlogs";
            else if (log is PumpScheduleChangeLog)
                urlPart = "pumpschedules";

            EventService.Track(EventService.EventType.SaveLog, new Dictionary<string, string> { { "LogType", typeof(TLog).Name } });

            var response = await Post<LogResponse<TLog>, TLog>(urlPart, log);

            // update pool and log with on our DB
            response.Pool.UpdateSuggestedTargets(true);
            // Cached before the UI update so that a later reload from the database agrees with the
            // in-memory lists.
            db.SavePool(response.Pool);
            db.SaveLog(response.Log);

            // update the in-memory lists on the main thread
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // update our in-memory collection of pools
                Pools.ReplaceItem(response.Pool);

                // update our CurrentPool to trigger any UI-bound components
                if (wasCurrentPool)
                    CurrentPool = response.Pool;

                // update our in-memory collection of logs
                Logs.ReplaceItemSorted(response.Log, l => l.LogTimestamp, false);
            });

            pool = response.Pool;

            MessagingService.Send(MessageType.PoolOverviewChanged, this);
            MessagingService.Send(MessageType.LogUpdated, this);

            return response.Log;
        }

        /// <summary>
        /// Deletes through the log's own ApiRoute and id, and the response carries that log's pool.
        /// Unlike SaveLog, CurrentPool is set to the returned pool every time. Logs.Remove matches
        /// the passed log object.
        /// </summary>
        public async Task DeleteLog<TLog>(TLog log)
            where TLog : Log
        {
            EventService.Track(EventService.EventType.DeletedTestLog, new Dictionary<string, string> { { "LogType", typeof(TLog).Name } });

            var response = await Delete<DeleteLogResponse>(log.ApiRoute + "/" + log.Id);

            response.Pool.UpdateSuggestedTargets(true);
            db.SavePool(response.Pool);
            db.DeleteLog(log.Id);

            // update the in-memory lists on the main thread
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Pools.ReplaceItem(response.Pool);

                CurrentPool = response.Pool;

                Logs.Remove(log);
            });

            MessagingService.Send(MessageType.PoolOverviewChanged, this);
            MessagingService.Send(MessageType.LogDeleted, this);
        }

        /// <summary>
        /// Syncs pools, timeline and deletes first, then reads logs and pools from the local
        /// database into lists stamped with a UTC backup date.
        /// </summary>
        public async Task<BackupV2> BackupAsync()
        {
            await SyncPools(false);
            await SyncTimeline(false);
            await SyncDeletes();

            return new BackupV2
            {
                BackupDate = DateTime.UtcNow,
                Logs = db.LoadLogs().ToList(),
                Pools = db.LoadPools().ToList(),
            };
        }

        /// <summary>
        /// Drops a leading '?', splits pairs on '&amp;', and splits each pair on its first '='
        /// only, so values may contain '='. Pairs without '=' are skipped, and keys and values are
        /// URL-decoded. A repeated key throws from Dictionary.Add. Example:
        /// "?a=1&amp;b=x%3Dy&amp;c" gives a → "1" and b → "x=y".
        /// </summary>
        public Dictionary<string, string> ParseQueryString(string query)
        {
            var dict = new Dictionary<string, string>();

            var parts = query.TrimStart('?').Split('&');

            if (parts != null)
            {
                foreach (var p in parts)
                {
                    var keyValue = p.Split(new[] { '=' }, 2);

                    if (keyValue != null && keyValue.Length == 2)
                    {
                        dict.Add(WebUtility.UrlDecode(keyValue[0]), WebUtility.UrlDecode(keyValue[1]));
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Sends the backup JSON unchanged, then runs the three syncs so the imported data reaches
        /// the cache and the UI collections. An error status throws before any sync runs.
        /// </summary>
        internal async Task ImportBackupAsync(string json)
        {
            var url = BuildUrl("backup/import");

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(json, Encoding.Default, "application/json") };

            AddAuthHeader(httpReq);

            EventService.Track(EventService.EventType.ImportBackup);

            var bulkImportRes = await http.SendAsync(httpReq);
            bulkImportRes.EnsureSuccessStatusCode();

            await SyncPools(false);
            await SyncTimeline(false);
            await SyncDeletes();
        }
        #region Google Play

        /// <summary>
        /// Validates a Google Play subscription receipt
        /// </summary>
        internal Task<ReceiptVerification> VerifyGoogleReceipt(string subscriptionId, string token)
        {
            // Form-posts the subscription id and purchase token and returns the deserialized
            // verification result; an error status throws.
            return Post<ReceiptVerification>("subscription/verify/google", new Dictionary<string, string>
            {
                { "subscriptionId", subscriptionId },
                { "token", token },
            });
        }
        #endregion Google Play

        /// <summary>
        /// Spaces and hyphens are removed from the zip, e.g. "12 345-6" becomes "123456".
        /// Coordinates are added only when both are present, formatted with the current culture.
        /// With no zip and no coordinates, the URL has no query string.
        /// </summary>
        internal async Task<IEnumerable<WeatherLocation>> GetWeatherLocations(string zip, double? lat, double? lon)
        {
            var urlPart = "weather/locations";

            var queryParams = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(zip))
                queryParams.Add("zip", zip.Replace(" ", "").Replace("-", ""));

            if (lat.HasValue && lon.HasValue)
            {
                queryParams.Add("lat", lat.Value.ToString());
                queryParams.Add("lon", lon.Value.ToString());
            }

            var url = BuildUrl(urlPart, queryParams);

            var httpReq = new HttpRequestMessage(HttpMethod.Get, url);

            AddAuthHeader(httpReq);

            EventService.Track(EventService.EventType.WeatherLocation);

            var httpRes = await http.SendAsync(httpReq);
            httpRes.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<IEnumerable<WeatherLocation>>(await httpRes.Content.ReadAsStringAsync());
        }

        internal async Task UpdateSwgTypes(bool updateFromWeb)
        {
            // early implementation of SWG_Model only had the non-descript option
            // build out with a local, default list of options and only update from 
            // the API if we specifically ask for it.
            if (updateFromWeb)
            {
                // Outside the lock, this shows cached types first, pages from the newest cached
                // timestamp, then reloads, replacing SwgTypes on the main thread.
                await Sync(true, updateFromWeb, "datatypes/swgtypes",
                    new Dictionary<string, string>(),
                    db.GetNewestSwgModelTimestamp(),
                    loadFromDb: () => db.LoadSwgModels(),
                    saveToDb: (s) => db.SaveSwgModels(s),
                    updateUI: (s) => SwgTypes.ReplaceRange(s),
                    pageCallback: null);
            }
            else
            {
                // Replaces the list with the built-in SwgModel.Types without touching the
                // database.
                SwgTypes.ReplaceRange(SwgModel.Types);
            }
        }

        internal async Task UpdateCostTypes(bool updateFromWeb)
        {
            // use a local, default list of options and only update from 
            // the API if we specifically ask for it.
            if (updateFromWeb)
            {
                // Same flow as the SWG types, against the cost type cache and endpoint.
                await Sync(true, updateFromWeb, "datatypes/costtypes",
                    new Dictionary<string, string>(),
                    db.GetNewestCostTypeTimestamp(),
                    loadFromDb: () => db.LoadCostTypes(),
                    saveToDb: (s) => db.SaveCostTypes(s),
                    updateUI: (s) => CostTypes.ReplaceRange(s),
                    pageCallback: null);
            }
            else
            {
                // Replaces the list with the built-in Costs.Types without touching the database.
                CostTypes.ReplaceRange(Costs.Types);
            }
        }

        #region API Helpers

        public event PropertyChangedEventHandler PropertyChanged;

        private Task<TResult> Post<TResult, TRequest>(string path, TRequest request)
        {
            return Post<TResult, TRequest>(http, path, request);
        }

        /// <summary>
        /// Serializes request to JSON, posts it with auth, and deserializes the body into TResult.
        /// A non-success status throws HttpRequestException before the body is read.
        /// </summary>
        private async Task<TResult> Post<TResult, TRequest>(HttpClient http, string path, TRequest request)
        {
            var url = BuildUrl(path);

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url);

            AddAuthHeader(httpReq);

            var data = JsonConvert.SerializeObject(request);

            httpReq.Content = new StringContent(data, Encoding.Default, "application/json");

            var httpRes = await http.SendAsync(httpReq);

            httpRes.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<TResult>(await httpRes.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Same as the JSON post above, but the response body is not read.
        /// </summary>
        private async Task Post<TRequest>(string path, TRequest request)
        {
            var url = BuildUrl(path);

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url);

            AddAuthHeader(httpReq);

            var data = JsonConvert.SerializeObject(request);

            httpReq.Content = new StringContent(data, Encoding.Default, "application/json");

            var httpRes = await http.SendAsync(httpReq);

            httpRes.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Sends form-encoded fields instead of JSON.
        /// </summary>
        private async Task<TResult> Post<TResult>(string path, Dictionary<string, string> form)
        {
            var url = BuildUrl(path);

            var httpReq = new HttpRequestMessage(HttpMethod.Post, url);

            AddAuthHeader(httpReq);

            httpReq.Content = new FormUrlEncodedContent(form);

            var httpRes = await http.SendAsync(httpReq);
            httpRes.EnsureSuccessStatusCode();

            return JsonConvert.DeserializeObject<TResult>(await httpRes.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A non-success status throws, but a body that fails to deserialize yields
        /// default(TResult), e.g. null for a reference type.
        /// </summary>
        private async Task<TResult> Delete<TResult>(string path)
        {
            var url = BuildUrl(path);

            var httpReq = new HttpRequestMessage(HttpMethod.Delete, url);

            AddAuthHeader(httpReq);

            var httpRes = await http.SendAsync(httpReq);

            httpRes.EnsureSuccessStatusCode();

            try
            {
                return JsonConvert.DeserializeObject<TResult>(await httpRes.Content.ReadAsStringAsync());
            }
            catch
            {
                return default(TResult);
            }
        }

        /// <summary>
        /// Returns an empty list when the body can't be read as a QueryResponse.
        /// </summary>
        private async Task<IEnumerable<TResult>> GetList<TResult>(string path)
        {
            var url = BuildUrl(path);

            var httpReq = new HttpRequestMessage(HttpMethod.Get, url);

            AddAuthHeader(httpReq);

            var httpRes = await http.SendAsync(httpReq);

            httpRes.EnsureSuccessStatusCode();

            try
            {
                var results = JsonConvert.DeserializeObject<QueryResponse<TResult>>(await httpRes.Content.ReadAsStringAsync());
                return results.Results;
            }
            catch
            {
                return new List<TResult>();
            }
        }

        /// <summary>
        /// URL-encodes keys and values and joins them with '&amp;', with no leading '?', e.g. {zip:
        /// "a b"} gives "zip=a+b".
        /// </summary>
        private static string BuildQuery(Dictionary<string, string> queryParams)
        {
            if (queryParams == null)
                return string.Empty;

            return string.Join("&", queryParams.Select(kvp => WebUtility.UrlEncode(kvp.Key) + "=" + WebUtility.UrlEncode(kvp.Value)));
        }

        /// <summary>
        /// Leading slashes are trimmed from path so exactly one '/' joins it to UrlBase: "/pools"
        /// and "pools" both give UrlBase + "/pools". A query is appended only for a non-empty
        /// dictionary.
        /// </summary>
        private string BuildUrl(string path, Dictionary<string, string> queryParams = null)
        {
            if (queryParams != null && queryParams.Any())
            {
                return UrlBase + "/" + path.TrimStart('/') + "?" + BuildQuery(queryParams);
            }

            return UrlBase + "/" + path.TrimStart('/');
        }

        /// <summary>
        /// Basic auth, with the stored user id as username and the token as password, base64 of
        /// "id:token". If either is missing, e.g. before login, the request goes out with no
        /// Authorization header.
        /// </summary>
        private static void AddAuthHeader(HttpRequestMessage httpReq)
        {
            var username = AppSettings.Instance.AuthUserId;
            var password = AppSettings.Instance.AuthToken;

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return;

            var auth = Convert.ToBase64String(Encoding.Default.GetBytes(username + ":" + password));

            httpReq.Headers.Authorization = new AuthenticationHeaderValue("Basic", auth);
        }

        /// <summary>
        /// When ToEtag yields nothing, no conditional header is sent. The tag is wrapped in quotes
        /// because EntityTagHeaderValue rejects an unquoted tag.
        /// </summary>
        private static void AddETagHeader(HttpRequestMessage httpReq, DateTime? date)
        {
            var etag = date.ToEtag();
            if (!string.IsNullOrEmpty(etag))
            {
                httpReq.Headers.IfNoneMatch.Clear();
                httpReq.Headers.IfNoneMatch.Add(new EntityTagHeaderValue($"\"{etag}\""));
            }
        }

        /// <summary>
        /// CallerMemberName supplies the caller's name when none is passed; the CurrentPool setter
        /// passes its own name explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion API Helpers
    }
}
