// Stand-in for the land office server: every path that DalsaVo's Helper names, answered from
// seed.json and from state kept in memory (accounts, saved quit-rent accounts, orders). Replies
// take the shapes the app's callers read: {status, message, body}, news unwrapped.
// Settings: --urls (default http://127.0.0.1:5080) and DALSAVO_CLOCK, a local time such as
// 2026-12-14T10:00 that fixes the server's clock for the office-hour check.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server
{
    public class LandOffice
    {
        readonly JsonObject seed;
        readonly JsonArray accounts;
        readonly JsonArray saved;
        readonly JsonArray orders;
        readonly Func<DateTime> clock;

        public LandOffice(Func<DateTime> clock)
        {
            seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json"))).AsObject();
            accounts = seed["accounts"].AsArray();
            saved = seed["saved"].AsArray();
            orders = seed["orders"].AsArray();
            this.clock = clock;
        }

        /// <summary>
        /// Builds the server on the given address; clock null takes DALSAVO_CLOCK, else the
        /// machine's clock.
        /// </summary>
        public static WebApplication Create(string url, Func<DateTime> clock = null)
        {
            var setting = Environment.GetEnvironmentVariable("DALSAVO_CLOCK");
            clock = clock ?? (setting == null ? () => DateTime.Now : () => DateTime.Parse(setting, CultureInfo.InvariantCulture));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            new LandOffice(clock).Map(app);
            return app;
        }

        public static void Main(string[] args)
        {
            var url = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
            Create(url).Run();
        }

        static IResult Ok(JsonObject body) => Results.Json(new JsonObject { ["status"] = "OK", ["message"] = "SUCCESS", ["body"] = body });

        static IResult Fail(string status, string message) => Results.Json(new JsonObject { ["status"] = status, ["message"] = message });

        static string Text(JsonNode node, string key) => node?[key]?.GetValue<string>();

        static async Task<JsonObject> Read(HttpRequest request) => (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();

        JsonArray Seed(string name) => seed[name].AsArray();

        static JsonArray Copy(System.Collections.Generic.IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n.DeepClone()).ToArray());

        JsonNode Account(string email) => accounts.FirstOrDefault(a => string.Equals(Text(a, "emel"), email, StringComparison.OrdinalIgnoreCase));

        JsonNode Cukai(string noAkaunOrPgnhm) => Seed("cukai").FirstOrDefault(c => Text(c, "ca_NOAKAUN") == noAkaunOrPgnhm || Text(c, "ca_PGNHM") == noAkaunOrPgnhm);

        static JsonObject Profile(JsonNode account)
        {
            var akaun = account.DeepClone().AsObject();
            akaun.Remove("password");
            return akaun;
        }

        /// <summary>
        /// A list of one category ("submission", "private-search", "official-search"): the items
        /// that name no category, or name this one; a rep code must be a representative's.
        /// </summary>
        IResult List(string name, string category, string repCode)
        {
            if (!new[] { "submission", "private-search", "official-search" }.Contains(category))
                return Fail("NOT_FOUND", "Unknown category: " + category);
            if (repCode != null && !Seed("representatives").Any(r => Text(r, "py_KOD") == repCode))
                return Fail("NOT_FOUND", "Unknown rep code: " + repCode);
            var items = Seed(name).Where(i => i["kategori"] == null || i["kategori"].AsArray().Any(k => k.GetValue<string>() == category));
            if (repCode != null && name == "peguams") items = items.Where(i => Text(i, "repCode") == repCode);
            var body = new JsonObject { [name] = Copy(items) };
            if (name == "daerahs") body["jenisHakmiliks"] = Copy(Seed("jenisHakmiliks"));
            return Ok(body);
        }

        /// <summary>
        /// Open when the clock's weekday has a period holding its time and the date is no holiday.
        /// </summary>
        JsonObject OperationHour()
        {
            var now = clock();
            var holiday = Seed("holidays").Any(h => h.GetValue<string>() == now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            var periods = seed["operationHours"][now.DayOfWeek.ToString()]?.AsArray() ?? new JsonArray();
            var time = now.ToString("HH:mm", CultureInfo.InvariantCulture);
            var open = !holiday && periods.Any(p => string.CompareOrdinal(p[0].GetValue<string>(), time) <= 0 && string.CompareOrdinal(time, p[1].GetValue<string>()) < 0);
            return new JsonObject { ["operation"] = open ? "Y" : "N", ["holiday"] = holiday ? "Y" : "N" };
        }

        /// <summary>
        /// A saved account joined with its quit-rent record, in the list's field names. An unpaid
        /// record has no CA_FLAG_BAYAR.
        /// </summary>
        JsonObject SavedAccount(JsonNode entry)
        {
            var cukai = Cukai(Text(entry, "noAkaun"));
            var account = new JsonObject
            {
                ["AC_NOAKAUN"] = Text(cukai, "ca_NOAKAUN"),
                ["AC_NICKNAME"] = Text(entry, "nickname"),
                ["STATUSAKAUN"] = Text(cukai, "ca_STATUS"),
                ["AC_HAKMILIK"] = Text(cukai, "ca_PGNHM"),
                ["CA_NAMA"] = Text(cukai, "ca_NAMA"),
                ["CA_NOKP"] = Text(cukai, "ca_NOKP"),
                ["AC_EMAIL"] = Text(cukai, "ca_EMAIL"),
                ["JUMCUKAI"] = Text(cukai, "ca_JUMCUKAI"),
                ["CA_TAHUN_SEMASA"] = Text(cukai, "ca_TAHUN_SEMASA"),
                ["JUMBAYAR"] = Text(cukai, "ca_JBAYAR") ?? "0.00",
            };
            if (Text(cukai, "ca_FLAG_BAYAR") != null)
            {
                account["CA_FLAG_BAYAR"] = Text(cukai, "ca_FLAG_BAYAR");
                account["CA_TKH_BAYAR"] = Text(cukai, "ca_TKH_BAYAR");
                account["CA_NORESIT"] = Text(cukai, "ca_NORESIT");
                account["TRANSID"] = Text(cukai, "transId");
            }
            return account;
        }

        void Map(WebApplication app)
        {
            var node = app.MapGroup("/node/mobile");

            node.MapGet("/version/{platform}", (string platform) =>
            {
                var version = seed["versions"][platform == "ios" ? "ios" : platform == "android" ? "android" : "-"];
                return version == null ? Fail("NOT_FOUND", "Unknown platform: " + platform) : Ok(version.DeepClone().AsObject());
            });

            node.MapGet("/news", () => Results.Json(Copy(Seed("news"))));
            node.MapGet("/news/{id}", (string id) =>
            {
                var news = Seed("news").FirstOrDefault(n => Text(n, "BR_ID") == id);
                if (news == null) return Results.Json(new JsonObject { ["message"] = "News not found" }, statusCode: 404);
                return Results.Json(new JsonObject { ["br_ID"] = Text(news, "BR_ID"), ["br_TITLE"] = Text(news, "BR_TITLE"), ["br_CONTENT"] = Text(news, "BR_CONTENT") });
            });

            node.MapPost("/account/login", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var account = Account(Text(input, "email"));
                    if (account == null) return Fail("NOT_FOUND", "No account with this email");
                    if (Text(account, "password") != Text(input, "password")) return Fail("UNAUTHORIZED", "Wrong password");
                    return Ok(new JsonObject { ["akaun"] = Profile(account) });
                }
            });

            node.MapPost("/account/register", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    if (string.IsNullOrWhiteSpace(Text(input, "email")) || string.IsNullOrWhiteSpace(Text(input, "password")))
                        return Fail("BAD_REQUEST", "Email and password are required");
                    if (Account(Text(input, "email")) != null) return Fail("CONFLICT", "Email already registered");
                    if (Text(input, "type") == "08" && !Seed("representatives").Any(r => Text(r, "py_KOD") == Text(input, "repCode")))
                        return Fail("BAD_REQUEST", "A representative needs a registered rep code");
                    var account = new JsonObject
                    {
                        ["id"] = (accounts.Select(a => int.Parse(Text(a, "id"))).DefaultIfEmpty(0).Max() + 1).ToString(),
                        ["nama"] = Text(input, "name"),
                        ["no_KP"] = Text(input, "ic"),
                        ["no_TEL"] = Text(input, "phone"),
                        ["emel"] = Text(input, "email"),
                        ["password"] = Text(input, "password"),
                        ["kod_PERANAN"] = Text(input, "type"),
                        ["kodpy"] = Text(input, "repCode") ?? "",
                        ["kod_STATUS"] = "A",
                    };
                    accounts.Add(account);
                    return Ok(new JsonObject { ["akaun"] = Profile(account) });
                }
            });

            node.MapPost("/account/password", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var account = Account(Text(input, "email"));
                    if (account == null) return Fail("NOT_FOUND", "No account with this email");
                    if (Text(account, "password") != Text(input, "old_password")) return Fail("UNAUTHORIZED", "Wrong current password");
                    if (Text(input, "new_password") != Text(input, "confirm_new_password")) return Fail("BAD_REQUEST", "New password confirmation did not match");
                    account.AsObject()["password"] = Text(input, "new_password");
                    return Ok(new JsonObject());
                }
            });

            node.MapPost("/account/delete", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var account = Account(Text(input, "email"));
                    if (account == null) return Fail("NOT_FOUND", "No account with this email");
                    if (Text(account, "password") != Text(input, "password") || Text(input, "password") != Text(input, "confirm_password"))
                        return Fail("UNAUTHORIZED", "Wrong password");
                    foreach (var entry in saved.Where(s => Text(s, "userId") == Text(account, "id")).ToList()) saved.Remove(entry);
                    accounts.Remove(account);
                    return Ok(new JsonObject());
                }
            });

            node.MapGet("/util/operation", () => Ok(OperationHour()));
            node.MapGet("/util/account-type", () => Ok(new JsonObject { ["akaunPeranans"] = Copy(Seed("accountTypes")) }));
            node.MapGet("/util/rep/{nric}", (string nric) =>
            {
                var rep = Seed("representatives").FirstOrDefault(r => Text(r, "py_NOKP") == nric);
                if (rep == null) return Fail("NOT_FOUND", "NRIC is not a registered representative");
                return Results.Json(new JsonObject { ["status"] = "OK", ["message"] = "VERIFIED", ["body"] = new JsonObject { ["penyampai"] = rep.DeepClone() } });
            });

            foreach (var (path, name) in new[] { ("daerah", "daerahs"), ("pejabat", "pejabats"), ("urusan", "urusans"), ("peguam", "peguams") })
            {
                node.MapGet("/util/" + path + "/{category}", (string category) => List(name, category, null));
                node.MapGet("/util/" + path + "/{category}/rep/{repCode}", (string category, string repCode) => List(name, category, repCode));
            }
            node.MapGet("/util/mukim/{daerah}", (string daerah) =>
            {
                if (!Seed("daerahs").Any(d => Text(d, "kod") == daerah)) return Fail("NOT_FOUND", "Unknown daerah: " + daerah);
                return Ok(new JsonObject { ["mukims"] = Copy(Seed("mukims").Where(m => Text(m, "daerah") == daerah)) });
            });

            node.MapGet("/cukai/list/{userId}", (string userId) =>
            {
                lock (accounts)
                {
                    return Ok(new JsonObject { ["penggunaAkauns"] = new JsonArray(saved.Where(s => Text(s, "userId") == userId).Select(s => (JsonNode)SavedAccount(s)).ToArray()) });
                }
            });
            node.MapGet("/cukai/detail/{no}", (string no) =>
            {
                var cukai = Cukai(no);
                return cukai == null ? Fail("NOT_FOUND", "Akaun tidak dijumpai") : Ok(new JsonObject { ["cukai"] = cukai.DeepClone() });
            });
            node.MapPost("/cukai/add", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var cukai = Cukai(Text(input, "searchHmAkaun"));
                    var userId = Text(input, "userId");
                    if (!accounts.Any(a => Text(a, "id") == userId)) return Fail("UNAUTHORIZED", "Unknown user");
                    if (cukai == null) return Fail("NOT_FOUND", "Akaun tidak dijumpai");
                    if (saved.Any(s => Text(s, "userId") == userId && Text(s, "noAkaun") == Text(cukai, "ca_NOAKAUN"))) return Fail("CONFLICT", "Akaun telah disimpan");
                    saved.Add(new JsonObject { ["userId"] = userId, ["noAkaun"] = Text(cukai, "ca_NOAKAUN"), ["nickname"] = Text(input, "searchNickName") });
                    return Ok(new JsonObject());
                }
            });
            node.MapPost("/cukai/remove", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var cukai = Cukai(Text(input, "searchHmAkaun"));
                    var entry = saved.FirstOrDefault(s => Text(s, "userId") == Text(input, "userId") && Text(s, "noAkaun") == Text(cukai, "ca_NOAKAUN"));
                    if (entry == null) return Fail("NOT_FOUND", "Akaun tidak disimpan");
                    saved.Remove(entry);
                    return Ok(new JsonObject());
                }
            });

            // The title's status; a title not on record at that office is "T" (tidak wujud).
            node.MapGet("/search/check/{pejabat}/{pgnhm}", (string pejabat, string pgnhm) =>
            {
                if (!Seed("pejabats").Any(p => Text(p, "kod") == pejabat)) return Fail("NOT_FOUND", "Unknown pejabat: " + pejabat);
                var title = Seed("titles").FirstOrDefault(t => Text(t, "pgnhm") == pgnhm && Text(t, "pejabat") == pejabat);
                return Ok(new JsonObject { ["status"] = Text(title, "status") ?? "T" });
            });
            node.MapGet("/search/charge/{kodPejabat}/{urusan}/{count}/{copies}", (string kodPejabat, string urusan, int count, int copies) =>
            {
                if (!Seed("pejabats").Any(p => Text(p, "kodPejabat") == kodPejabat)) return Fail("NOT_FOUND", "Unknown pejabat: " + kodPejabat);
                var fee = Text(Seed("urusans").FirstOrDefault(u => Text(u, "kod") == urusan), "fee");
                if (fee == null) return Fail("NOT_FOUND", "No search fee for urusan: " + urusan);
                return Ok(new JsonObject { ["charge"] = (decimal.Parse(fee, CultureInfo.InvariantCulture) * count * copies).ToString("0.00", CultureInfo.InvariantCulture) });
            });
            node.MapGet("/search/{type}/record/{userId}", (string type, string userId) =>
            {
                lock (accounts)
                {
                    if (!accounts.Any(a => Text(a, "id") == userId)) return Fail("NOT_FOUND", "Unknown user");
                    return Ok(new JsonObject { ["permohonanCarians"] = Copy(orders.Where(o => Text(o, "userId") == userId && Text(o, "PC_JENIS") == type)) });
                }
            });

            // The payment server's draft: one order of the buyer's titles, whose charge is the sum
            // of the matter's fee for each.
            app.MapPost("/mobile/search/draft", async (HttpRequest request) =>
            {
                var input = await Read(request);
                lock (accounts)
                {
                    var buyer = Account(Text(input, "skht_buyer_email"));
                    if (buyer == null) return Fail("UNAUTHORIZED", "Unknown buyer");
                    var type = Text(input, "skht_order_type");
                    if (type != "CS" && type != "CR") return Fail("BAD_REQUEST", "Unknown order type: " + type);
                    var fee = Text(Seed("urusans").FirstOrDefault(u => Text(u, "kod") == Text(input, "skht_urusan")), "fee");
                    var titles = input["skht_orders"]?.AsArray();
                    if (fee == null || titles == null || titles.Count == 0) return Fail("BAD_REQUEST", "Nothing to order");
                    var id = "ORD" + (orders.Count + 1).ToString("0000");
                    orders.Add(new JsonObject
                    {
                        ["userId"] = Text(buyer, "id"),
                        ["PC_ID_PESANAN"] = id,
                        ["PC_NO_PERMOHONAN"] = string.Join(",", titles.Select(t => Text(t, "pgnhm"))),
                        ["PC_JENIS"] = type,
                        ["PC_STATUS_MOHON"] = "01",
                        ["PC_JUMLAH_CAJ"] = (decimal.Parse(fee, CultureInfo.InvariantCulture) * titles.Count).ToString("0.00", CultureInfo.InvariantCulture),
                        ["PC_TARIKH_MOHON"] = clock().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ["PC_CAWANGAN"] = Text(input, "skht_pejabat"),
                        ["PC_PENYAMPAI"] = Text(input, "skht_buyer_rep_code"),
                        ["PC_NAMA"] = Text(input, "skht_buyer_name"),
                    });
                    return Ok(new JsonObject { ["skht_order_id"] = id });
                }
            });

            node.MapPost("/perserahan", async (HttpRequest request) =>
            {
                var input = await Read(request);
                var found = Seed("perserahans").FirstOrDefault(p => Text(p, "pejabat") == Text(input, "pejabat") && Text(p, "urusan") == Text(input, "urusan") && Text(p, "no") == Text(input, "noPerserahan"));
                return found == null ? Fail("NOT_FOUND", "Perserahan tidak dijumpai") : Ok(new JsonObject { ["result"] = Text(found, "result") });
            });
        }
    }
}
