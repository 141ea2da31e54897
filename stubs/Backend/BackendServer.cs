// Backend stand-in: the REST backend the app's DataClient talks to, as an ASP.NET Core minimal API
// bound to 127.0.0.1 only. It signs users in from the users file, checks HTTP Basic userId:token
// on every other call, stores each user's pools and logs (id, _ts, userId set on write), computes
// each pool's Overview from its logs, records deletions, pages the sync lists by updatedSince and
// continuationToken, and never grants a subscription: only a test's call to SetSubscriptionExpiry
// changes subscriptionExpiryDate. A store receipt verifies only as a test's call to AddReceipt set it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PoolMath.Data;

namespace Backend
{
    public sealed class BackendServer : IAsyncDisposable
    {
        /// <summary>
        /// Save/delete route of each log kind, with the "type" its documents carry.
        /// </summary>
        static readonly (string Route, string Type)[] logRoutes =
        {
            (TestLog.API_ROUTE, TestLog.TYPE_NAME),
            (ChemicalLog.API_ROUTE, ChemicalLog.TYPE_NAME),
            (MaintenanceLog.API_ROUTE, MaintenanceLog.TYPE_NAME),
            (NoteLog.API_ROUTE, NoteLog.TYPE_NAME),
            (CostLog.API_ROUTE, CostLog.TYPE_NAME),
            (PumpScheduleChangeLog.API_ROUTE, PumpScheduleChangeLog.TYPE_NAME),
        };

        /// <summary>
        /// The only routes answered without HTTP Basic auth.
        /// </summary>
        static readonly HashSet<string> signInPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "/auth", "/auth/token", "/mobileauth" };

        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        readonly UserStore store;
        readonly int pageSize;
        readonly List<WeatherLocation> locations;
        readonly List<SwgModel> swgTypes;
        readonly List<CostType> costTypes;
        readonly WebApplication app;
        readonly Dictionary<string, DateTime> receipts = new Dictionary<string, DateTime>();

        /// <summary>
        /// Base address, e.g. http://127.0.0.1:5080 (no trailing slash).
        /// </summary>
        public string Url { get; private set; }

        BackendServer(string usersFile, string dataFolder, int port, int pageSize, string locationsFile)
        {
            if (pageSize < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            store = new UserStore(usersFile, dataFolder);
            this.pageSize = pageSize;

            locationsFile ??= Path.Combine(AppContext.BaseDirectory, "locations.json");
            locations = File.Exists(locationsFile)
                ? JsonConvert.DeserializeObject<List<WeatherLocation>>(File.ReadAllText(locationsFile)) ?? new List<WeatherLocation>()
                : new List<WeatherLocation>();

            // Copies of 002's defaults (never the shared lists themselves), dated at the epoch.
            swgTypes = SwgModel.Types.Select(t => t.DeepCopy()).ToList();
            swgTypes.ForEach(t => t.Timestamp = epoch);
            costTypes = Costs.Types.Select(t => t.DeepCopy()).ToList();
            costTypes.ForEach(t => t.Timestamp = epoch);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            MapRoutes();
        }

        /// <summary>
        /// Starts the stand-in on 127.0.0.1:port (0: a free port, see Url). Users come from
        /// usersFile, documents live in dataFolder (one JSON file per user); the sync lists answer
        /// at most pageSize documents a page; weather/locations answers from locationsFile
        /// (default: the locations.json shipped beside the assembly).
        /// </summary>
        public static BackendServer Start(string usersFile, string dataFolder, int port = 0, int pageSize = 100, string locationsFile = null)
        {
            var server = new BackendServer(usersFile, dataFolder, port, pageSize, locationsFile);
            server.app.StartAsync().GetAwaiter().GetResult();
            server.Url = server.app.Urls.First().TrimEnd('/');
            return server;
        }

        public Task StopAsync() => app.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        /// <summary>
        /// The only way subscriptionExpiryDate changes: a test's own call (null: no subscription).
        /// </summary>
        public void SetSubscriptionExpiry(string userId, DateTime? expiryUtc)
        {
            lock (store)
            {
                if (store.FindById(userId) == null)
                {
                    throw new ArgumentException("No such user: " + userId, nameof(userId));
                }

                DateTime? expiry = null;
                if (expiryUtc.HasValue)
                {
                    expiry = expiryUtc.Value.Kind == DateTimeKind.Local
                        ? expiryUtc.Value.ToUniversalTime()
                        : DateTime.SpecifyKind(expiryUtc.Value, DateTimeKind.Utc);
                }

                store.Get(userId).SubscriptionExpiryDate = expiry;
                store.Save(userId);
            }
        }

        /// <summary>
        /// For tests only: subscription/verify/google answers this expiry for the purchase token
        /// (of a purchase the test added to the store stand-in). subscriptionExpiryDate stays.
        /// </summary>
        public void AddReceipt(string purchaseToken, DateTime expiryUtc)
        {
            lock (receipts)
            {
                receipts[purchaseToken] = expiryUtc;
            }
        }

        /// <summary>
        /// What subscription, subscription/log and subscription/verify/google received from the user, oldest first.
        /// </summary>
        public List<JObject> SubscriptionCalls(string userId)
        {
            lock (store)
            {
                return store.Get(userId).SubscriptionCalls.Select(c => (JObject)c.DeepClone()).ToList();
            }
        }

        void MapRoutes()
        {
            // Every call but the sign-in ones needs HTTP Basic userId:token of a token issued here.
            app.Use(async (ctx, next) =>
            {
                if (!signInPaths.Contains(ctx.Request.Path.Value?.TrimEnd('/') ?? ""))
                {
                    var userId = CheckBasicAuth(ctx.Request.Headers.Authorization.ToString());
                    if (userId == null)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"backend\"";
                        return;
                    }

                    ctx.Items["userId"] = userId;
                }

                await next();
            });

            app.MapPost("/auth", async (HttpContext ctx) =>
            {
                var body = Parse<AuthRequestBody>(await ReadBody(ctx));
                var account = store.FindByUserName(body?.User);
                if (body?.Provider != "tfp" || account == null || string.IsNullOrEmpty(body.Pwd) || account.Password != body.Pwd)
                {
                    return Results.Unauthorized();
                }

                lock (store)
                {
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
                    store.Get(account.UserId).Tokens.Add(token);
                    store.Save(account.UserId);
                    return Json(MakeUser(account, token));
                }
            });

            app.MapPost("/auth/token", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx);
                var account = store.FindById(form["userId"].ToString());
                var token = form["authToken"].ToString();
                lock (store)
                {
                    if (account == null || string.IsNullOrEmpty(token) || !store.Get(account.UserId).Tokens.Contains(token))
                    {
                        return Results.Unauthorized();
                    }

                    return Json(MakeUser(account, token));
                }
            });

            // Tokens of an outside sign-in service: it knows of none, so it refuses them all.
            app.MapPost("/mobileauth", () => Results.Unauthorized());

            app.MapGet("/userprefs/refresh", (HttpContext ctx) =>
            {
                lock (store)
                {
                    return Json(MakeUser(store.FindById(UserId(ctx)), null));
                }
            });

            app.MapPost("/userprefs/defaultpool", async (HttpContext ctx) =>
            {
                var poolId = (await ReadForm(ctx))["poolId"].ToString();
                lock (store)
                {
                    var data = store.Get(UserId(ctx));
                    if (!string.IsNullOrEmpty(poolId) && !data.Pools.Any(p => p.Id == poolId))
                    {
                        return Results.NotFound();
                    }

                    data.DefaultPoolId = string.IsNullOrEmpty(poolId) ? null : poolId;
                    store.Save(UserId(ctx));
                    return Results.Ok();
                }
            });

            app.MapPost("/pools", async (HttpContext ctx) =>
            {
                var pool = Parse<Pool>(await ReadBody(ctx));
                if (pool == null)
                {
                    return Results.BadRequest();
                }

                lock (store)
                {
                    var userId = UserId(ctx);
                    var data = store.Get(userId);
                    Stamp(pool, userId);
                    Replace(data.Pools, pool);
                    RefreshOverview(data, pool);
                    store.Save(userId);
                    return Json(pool);
                }
            });

            app.MapDelete("/pools/{id}", (HttpContext ctx, string id) =>
            {
                lock (store)
                {
                    var userId = UserId(ctx);
                    var data = store.Get(userId);
                    var pool = data.Pools.FirstOrDefault(p => p.Id == id);
                    if (pool == null)
                    {
                        return Results.NotFound();
                    }

                    // The pool goes with its logs; each removal is recorded for deletes/list.
                    foreach (var log in data.Logs.Where(l => l.PoolId == id).ToList())
                    {
                        data.Logs.Remove(log);
                        data.Deletes.Add(DeletionOf(log, userId));
                    }

                    data.Pools.Remove(pool);
                    data.Deletes.Add(DeletionOf(pool, userId));
                    if (data.DefaultPoolId == id)
                    {
                        data.DefaultPoolId = null;
                    }

                    store.Save(userId);
                    return Json(pool);
                }
            });

            app.MapPost("/pools/overview", async (HttpContext ctx) =>
            {
                var poolId = (await ReadForm(ctx))["poolId"].ToString();
                lock (store)
                {
                    var pool = store.Get(UserId(ctx)).Pools.FirstOrDefault(p => p.Id == poolId);
                    return pool == null ? Results.NotFound() : Json(pool);
                }
            });

            MapList("/pools/list", d => d.Pools);
            MapList("/timeline/list", d => d.Logs);
            MapList("/deletes/list", d => d.Deletes);
            MapList("/datatypes/swgtypes", d => swgTypes);
            MapList("/datatypes/costtypes", d => costTypes);

            foreach (var (route, type) in logRoutes)
            {
                app.MapPost("/" + route, async (HttpContext ctx) =>
                {
                    var log = Parse<Log>(await ReadBody(ctx));
                    if (log == null || log.Type != type)
                    {
                        return Results.BadRequest();
                    }

                    lock (store)
                    {
                        var userId = UserId(ctx);
                        var data = store.Get(userId);
                        var pool = data.Pools.FirstOrDefault(p => p.Id == log.PoolId);
                        if (pool == null)
                        {
                            return Results.BadRequest();
                        }

                        var before = data.Logs.FirstOrDefault(l => l.Id == log.Id);
                        Stamp(log, userId);
                        Replace(data.Logs, log);
                        RefreshOverview(data, pool);
                        var oldPool = data.Pools.FirstOrDefault(p => p.Id == before?.PoolId && p != pool);
                        if (oldPool != null)
                        {
                            RefreshOverview(data, oldPool);
                        }

                        store.Save(userId);
                        return Json(new LogResponse<Log> { Pool = pool, Log = log });
                    }
                });

                app.MapDelete("/" + route + "/{id}", (HttpContext ctx, string id) =>
                {
                    lock (store)
                    {
                        var userId = UserId(ctx);
                        var data = store.Get(userId);
                        var log = data.Logs.FirstOrDefault(l => l.Id == id && l.Type == type);
                        if (log == null)
                        {
                            return Results.NotFound();
                        }

                        data.Logs.Remove(log);
                        data.Deletes.Add(DeletionOf(log, userId));
                        var pool = data.Pools.FirstOrDefault(p => p.Id == log.PoolId);
                        if (pool != null)
                        {
                            RefreshOverview(data, pool);
                        }

                        store.Save(userId);
                        return Json(new DeleteLogResponse { Pool = pool });
                    }
                });
            }

            app.MapPost("/backup/import", async (HttpContext ctx) =>
            {
                var json = await ReadBody(ctx);
                (List<Pool> Pools, List<Log> Logs, bool IsV1) backup;
                try
                {
                    backup = Documents.ReadBackup(json);
                }
                catch (Exception)
                {
                    return Results.BadRequest();
                }

                lock (store)
                {
                    var userId = UserId(ctx);
                    var data = store.Get(userId);
                    foreach (var pool in backup.Pools)
                    {
                        if (!(backup.IsV1 && data.Pools.Any(p => p.Id == pool.Id)))
                        {
                            Stamp(pool, userId);
                            Replace(data.Pools, pool);
                        }
                    }

                    SaveImportedLogs(userId, data, backup.Logs);
                    return Results.Ok();
                }
            });

            app.MapPost("/backup/import/logs", async (HttpContext ctx) =>
            {
                var logs = Parse<List<Log>>(await ReadBody(ctx));
                if (logs == null)
                {
                    return Results.BadRequest();
                }

                lock (store)
                {
                    var userId = UserId(ctx);
                    SaveImportedLogs(userId, store.Get(userId), logs.Where(l => l != null).ToList());
                    return Results.Ok();
                }
            });

            app.MapGet("/weather/locations", (HttpContext ctx) =>
            {
                var zip = ctx.Request.Query["zip"].ToString().Replace(" ", "").Replace("-", "");
                var found = string.IsNullOrEmpty(zip)
                    ? new List<WeatherLocation>()
                    : locations.Where(l => string.Equals(l.Zip, zip, StringComparison.OrdinalIgnoreCase)).ToList();
                return Json(found);
            });

            // Subscriptions: what arrives is recorded, nothing is granted.
            app.MapPost("/subscription", async (HttpContext ctx) =>
            {
                return Record(ctx, "subscription", Parse<JToken>(await ReadBody(ctx)));
            });
            app.MapPost("/subscription/log", async (HttpContext ctx) =>
            {
                return Record(ctx, "subscription/log", Parse<JToken>(await ReadBody(ctx)));
            });
            app.MapPost("/subscription/verify/google", async (HttpContext ctx) =>
            {
                var form = await ReadForm(ctx);
                var received = new JObject { ["subscriptionId"] = form["subscriptionId"].ToString(), ["token"] = form["token"].ToString() };
                Record(ctx, "subscription/verify/google", received);
                lock (receipts)
                {
                    return Json(new ReceiptVerification { Expiration = receipts.TryGetValue(form["token"].ToString(), out var expiry) ? expiry : (DateTime?)null });
                }
            });
        }

        /// <summary>
        /// The user id of a valid "Basic base64(userId:token)" header, else null.
        /// </summary>
        string CheckBasicAuth(string header)
        {
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }

            var colon = pair.LastIndexOf(':');
            if (colon <= 0)
            {
                return null;
            }

            var userId = pair.Substring(0, colon);
            var token = pair.Substring(colon + 1);
            lock (store)
            {
                return store.FindById(userId) != null && token.Length > 0 && store.Get(userId).Tokens.Contains(token) ? userId : null;
            }
        }

        /// <summary>
        /// The User answered by auth, auth/token and userprefs/refresh (token: the one to hand out).
        /// </summary>
        User MakeUser(UserAccount account, string token)
        {
            var data = store.Get(account.UserId);
            return new User
            {
                Id = account.UserId,
                UserId = account.UserId,
                Timestamp = Now(),
                Name = account.Name,
                Email = account.Email,
                AuthProvider = "tfp",
                AuthProviderId = account.UserName,
                SubscriptionExpiryDate = data.SubscriptionExpiryDate,
                DefaultPoolId = data.DefaultPoolId,
                HasAutomation = account.HasAutomation,
                Authorizations = token == null ? new List<UserAuth>() : new List<UserAuth> { new UserAuth { Token = token } },
            };
        }

        /// <summary>
        /// A sync list route (typed as a Delegate, so the IResult is written, not discarded).
        /// </summary>
        void MapList<T>(string path, Func<UserData, IEnumerable<T>> select)
            where T : BaseModel
        {
            app.MapPost(path, (Func<HttpContext, Task<IResult>>)(ctx => List(ctx, select)));
        }

        /// <summary>
        /// One page of a sync list. The form may carry updatedSince (a date; documents with _ts at
        /// or after it) and continuationToken (from the previous page); the answer is a
        /// QueryResponse ordered by _ts then id, whose ContinuationToken is null on the last page.
        /// </summary>
        async Task<IResult> List<T>(HttpContext ctx, Func<UserData, IEnumerable<T>> select)
            where T : BaseModel
        {
            var form = await ReadForm(ctx);
            DateTime? since = null;
            var sinceText = form["updatedSince"].ToString();
            if (!string.IsNullOrEmpty(sinceText))
            {
                if (!DateTimeOffset.TryParse(sinceText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed))
                {
                    return Results.BadRequest();
                }

                since = parsed.UtcDateTime;
            }

            long afterTs = long.MinValue;
            string afterId = null;
            var tokenText = form["continuationToken"].ToString();
            if (!string.IsNullOrEmpty(tokenText))
            {
                var colon = tokenText.IndexOf(':');
                if (colon <= 0 || !long.TryParse(tokenText.Substring(0, colon), out afterTs))
                {
                    return Results.BadRequest();
                }

                afterId = tokenText.Substring(colon + 1);
            }

            lock (store)
            {
                var rest = select(store.Get(UserId(ctx)))
                    .Where(d => since == null || d.Timestamp >= since.Value)
                    .OrderBy(d => Seconds(d.Timestamp))
                    .ThenBy(d => d.Id, StringComparer.Ordinal)
                    .Where(d => Seconds(d.Timestamp) > afterTs || (Seconds(d.Timestamp) == afterTs && string.CompareOrdinal(d.Id, afterId) > 0))
                    .Take(pageSize + 1)
                    .ToList();
                var page = rest.Take(pageSize).ToList();
                var last = page.LastOrDefault();
                return Json(new QueryResponse<T>
                {
                    Results = page,
                    ContinuationToken = rest.Count > pageSize ? Seconds(last.Timestamp) + ":" + last.Id : null,
                });
            }
        }

        /// <summary>
        /// Stores imported logs (ids kept, or given) and recomputes the Overview of their pools.
        /// </summary>
        void SaveImportedLogs(string userId, UserData data, List<Log> logs)
        {
            foreach (var log in logs)
            {
                Stamp(log, userId);
                Replace(data.Logs, log);
            }

            foreach (var pool in data.Pools.Where(p => logs.Any(l => l.PoolId == p.Id)))
            {
                RefreshOverview(data, pool);
            }

            store.Save(userId);
        }

        IResult Record(HttpContext ctx, string route, JToken received)
        {
            if (received == null)
            {
                return Results.BadRequest();
            }

            lock (store)
            {
                var userId = UserId(ctx);
                store.Get(userId).SubscriptionCalls.Add(new JObject { ["route"] = route, ["received"] = Now(), ["body"] = received });
                store.Save(userId);
                return Results.Ok();
            }
        }

        void RefreshOverview(UserData data, Pool pool)
        {
            pool.Overview = Documents.ComputeOverview(data.Logs.Where(l => l.PoolId == pool.Id));
            pool.Timestamp = Now();
        }

        /// <summary>
        /// What the server sets on every write: id (when missing), _ts and userId. A log's
        /// LogTimestamp is kept in UTC.
        /// </summary>
        static void Stamp(BaseDocument doc, string userId)
        {
            if (string.IsNullOrEmpty(doc.Id))
            {
                doc.Id = Guid.NewGuid().ToString();
            }

            doc.Timestamp = Now();
            doc.UserId = userId;
            if (doc is Log log && log.LogTimestamp.Kind == DateTimeKind.Local)
            {
                log.LogTimestamp = log.LogTimestamp.ToUniversalTime();
            }
        }

        static DeletedDocument DeletionOf(BaseDocument doc, string userId) => new DeletedDocument
        {
            Id = Guid.NewGuid().ToString(),
            Timestamp = Now(),
            UserId = userId,
            DeletedId = doc.Id,
            DeletedType = doc.Type,
        };

        static void Replace<T>(List<T> list, T doc)
            where T : BaseModel
        {
            var i = list.FindIndex(d => d.Id == doc.Id);
            if (i >= 0)
            {
                list[i] = doc;
            }
            else
            {
                list.Add(doc);
            }
        }

        /// <summary>
        /// Now, in whole seconds (what _ts can hold).
        /// </summary>
        static DateTime Now() => epoch.AddSeconds(Seconds(DateTime.UtcNow));

        static long Seconds(DateTime date) => (long)Math.Floor((date - epoch).TotalSeconds);

        static string UserId(HttpContext ctx) => (string)ctx.Items["userId"];

        static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

        static T Parse<T>(string json)
            where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static async Task<string> ReadBody(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        static async Task<IFormCollection> ReadForm(HttpContext ctx) =>
            ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
    }
}
