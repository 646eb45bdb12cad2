// Stand-in for the coupon and receipt platform and its token service, which can't be had here: a small HTTP
// server on 127.0.0.1 (port from the first argument, default 8090). Clients and coupons are read from
// platform.json beside it; issued tokens, used coupons, sales and refunds are kept in memory.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Platform;

public static class PlatformServer
{
    private static readonly JsonSerializerOptions Output = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        Create(port, Path.Combine(AppContext.BaseDirectory, "platform.json")).Run();
    }

    /// <summary>The server on 127.0.0.1:port with a state of its own, not yet started.</summary>
    public static WebApplication Create(int port, string dataFile)
    {
        var state = new PlatformState(JsonNode.Parse(File.ReadAllText(dataFile)).AsObject());
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();

        // The open_api calls that name MAGIC-* need a token that the token service issued.
        app.Use(async (ctx, next) =>
        {
            if (ctx.Request.Path.Value.StartsWith("/MAGIC-") && !state.IsIssued(ctx.Request.Headers.Authorization))
            {
                await Reply(ctx, (401, new JsonObject { ["code"] = "401", ["message"] = "invalid or expired access token" }));
                return;
            }
            await next();
        });

        app.MapPost("/oauth/token", async ctx =>
        {
            var form = await ctx.Request.ReadFormAsync();
            await Reply(ctx, state.IssueToken(form["client_id"], form["client_secret"], form["grant_type"]));
        });
        app.MapPost("/open_api/coupons", async ctx =>
        {
            var form = await ctx.Request.ReadFormAsync();
            await Reply(ctx, state.ListCoupons(form["client_id"], form["client_secret"]));
        });
        app.MapPost("/MAGIC-COUPON/open_api/coupons/selected", ctx => WithBody(ctx, state.Select));
        app.MapPost("/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions", ctx => WithBody(ctx, state.Consume));
        app.MapPost("/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions/refund", ctx => WithBody(ctx, state.Refund));
        app.MapGet("/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions", ctx =>
            Reply(ctx, state.QuerySales(ctx.Request.Query["transaction_id"], ctx.Request.Query["mobile"])));
        app.MapGet("/MAGIC-POS-RECEIPT/open_api/pos_receipt_transactions/refund", ctx =>
            Reply(ctx, state.QueryRefunds(ctx.Request.Query["transaction_id"], ctx.Request.Query["refund_id"])));
        return app;
    }

    private static async Task WithBody(HttpContext ctx, Func<JsonObject, (int, JsonNode)> handle)
    {
        JsonObject body;
        try
        {
            body = (await JsonNode.ParseAsync(ctx.Request.Body)) as JsonObject;
        }
        catch (JsonException)
        {
            body = null;
        }
        await Reply(ctx, body == null ? PlatformState.Error("INVALID_REQUEST", "the body is not a JSON object") : handle(body));
    }

    private static Task Reply(HttpContext ctx, (int Status, JsonNode Body) answer)
    {
        ctx.Response.StatusCode = answer.Status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(answer.Body.ToJsonString(Output));
    }
}

public sealed class PlatformState
{
    private const int TokenSeconds = 7200;
    private readonly Dictionary<string, string> clients = new();
    private readonly Dictionary<string, JsonObject> coupons = new();
    private readonly HashSet<string> used = new();
    private readonly Dictionary<string, DateTime> tokens = new();
    private readonly List<JsonObject> sales = new();
    private readonly List<JsonObject> refunds = new();

    public PlatformState(JsonObject data)
    {
        foreach (var client in data["clients"].AsArray())
            clients[(string)client["client_id"]] = (string)client["client_secret"];
        foreach (var coupon in data["coupons"].AsArray())
            coupons[(string)coupon["coupon_no"]] = coupon.AsObject();
    }

    public static (int, JsonNode) Error(string code, string message) =>
        (400, new JsonObject { ["err_code"] = code, ["err_msg"] = message });

    public (int, JsonNode) IssueToken(string clientId, string secret, string grantType)
    {
        lock (this)
        {
            if (grantType != "client_credentials")
                return (200, new JsonObject { ["error"] = "unsupported_grant_type", ["error_description"] = "grant_type must be client_credentials" });
            if (!KnownClient(clientId, secret))
                return (200, new JsonObject { ["error"] = "invalid_client", ["error_description"] = "unknown client or wrong secret" });
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
            return (200, new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = TokenSeconds });
        }
    }

    public bool IsIssued(string authorization)
    {
        lock (this)
        {
            const string scheme = "Bearer ";
            return authorization != null && authorization.StartsWith(scheme, StringComparison.OrdinalIgnoreCase)
                && tokens.TryGetValue(authorization.Substring(scheme.Length), out var expires) && expires > DateTime.UtcNow;
        }
    }

    /// <summary>The coupons not used yet.</summary>
    public (int, JsonNode) ListCoupons(string clientId, string secret)
    {
        lock (this)
        {
            if (!KnownClient(clientId, secret))
                return (200, new JsonObject { ["return_code"] = "40001", ["return_msg"] = "unknown client or wrong secret" });
            var list = new JsonArray(coupons.Values.Where(c => !used.Contains((string)c["coupon_no"])).Select(c => c.DeepClone()).ToArray());
            return (200, new JsonObject
            {
                ["return_code"] = "0",
                ["return_msg"] = "ok",
                ["data"] = new JsonObject { ["ret_flag"] = "0", ["ret_msg"] = "ok", ["coupons"] = list }
            });
        }
    }

    /// <summary>What the order's coupons take off each product; changes nothing.</summary>
    public (int, JsonNode) Select(JsonObject body)
    {
        lock (this)
        {
            string error = Spread(body, out var merchants);
            if (error != null) return Error("COUPON_UNAVAILABLE", error);
            return (200, new JsonObject { ["transaction_id"] = (string)body["transaction_id"], ["merchants"] = merchants });
        }
    }

    /// <summary>Records the sale and marks its coupons used.</summary>
    public (int, JsonNode) Consume(JsonObject body)
    {
        lock (this)
        {
            string id = (string)body["transaction_id"];
            if (string.IsNullOrEmpty(id)) return Error("INVALID_REQUEST", "transaction_id is required");
            if (sales.Any(s => (string)s["transaction_id"] == id)) return Error("DUPLICATE_TRANSACTION", "transaction " + id + " is already recorded");
            string error = Spread(body, out var merchants);
            if (error != null) return Error("COUPON_UNAVAILABLE", error);
            var sale = new JsonObject
            {
                ["transaction_id"] = id,
                ["mobile"] = (string)body["mobile"],
                ["coupons"] = body["coupons"]?.DeepClone() ?? new JsonArray(),
                ["merchants"] = merchants,
                ["created_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            sales.Add(sale);
            foreach (var no in sale["coupons"].AsArray()) used.Add((string)no);
            return (201, sale.DeepClone());
        }
    }

    /// <summary>Records the refund of a whole sale and frees its coupons; answers the sale's rewards.</summary>
    public (int, JsonNode) Refund(JsonObject body)
    {
        lock (this)
        {
            string id = (string)body["transaction_id"];
            var sale = sales.FirstOrDefault(s => (string)s["transaction_id"] == id);
            if (sale == null) return Error("UNKNOWN_TRANSACTION", "transaction " + id + " is not recorded");
            if (refunds.Any(r => (string)r["transaction_id"] == id)) return Error("ALREADY_REFUNDED", "transaction " + id + " is already refunded");
            var refund = new JsonObject
            {
                ["refund_id"] = (string)body["refund_id"],
                ["transaction_id"] = id,
                ["merchants"] = sale["merchants"].DeepClone(),
                ["created_at"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            refunds.Add(refund);
            foreach (var no in sale["coupons"].AsArray()) used.Remove((string)no);
            return (201, refund.DeepClone());
        }
    }

    /// <summary>Sales by transaction_id when given, else by mobile when given, else all.</summary>
    public (int, JsonNode) QuerySales(string transactionId, string mobile)
    {
        lock (this)
        {
            return Found(sales.Where(s => !string.IsNullOrEmpty(transactionId)
                ? (string)s["transaction_id"] == transactionId
                : string.IsNullOrEmpty(mobile) || (string)s["mobile"] == mobile));
        }
    }

    /// <summary>Refunds by transaction_id and refund_id, each when given.</summary>
    public (int, JsonNode) QueryRefunds(string transactionId, string refundId)
    {
        lock (this)
        {
            return Found(refunds.Where(r => (string.IsNullOrEmpty(transactionId) || (string)r["transaction_id"] == transactionId)
                && (string.IsNullOrEmpty(refundId) || (string)r["refund_id"] == refundId)));
        }
    }

    private static (int, JsonNode) Found(IEnumerable<JsonObject> rows) =>
        (200, new JsonObject { ["data"] = new JsonArray(rows.Select(r => r.DeepClone()).ToArray()) });

    private bool KnownClient(string clientId, string secret) =>
        clientId != null && clients.TryGetValue(clientId, out var known) && known == secret;

    /// <summary>
    /// Copies the request's merchants and gives each product a reward per coupon: the coupon's value, at most what
    /// is left of the order's total, spread in cents in proportion to total_price, the last product taking the rest.
    /// Returns the reason when a coupon is unknown, used or named twice.
    /// </summary>
    private string Spread(JsonObject body, out JsonArray merchants)
    {
        merchants = body["merchants"]?.DeepClone() as JsonArray ?? new JsonArray();
        var products = merchants.SelectMany(m => m["products"]?.AsArray() ?? new JsonArray()).Select(p => p.AsObject()).ToList();
        long total = products.Sum(p => Cents(p["total_price"]));
        long left = total;
        var seen = new HashSet<string>();
        foreach (var node in body["coupons"]?.AsArray() ?? new JsonArray())
        {
            string no = (string)node;
            if (!coupons.TryGetValue(no, out var coupon) || used.Contains(no) || !seen.Add(no))
                return "coupon " + no + " is unknown or already used";
            long amount = Math.Min(Cents(coupon["value"]), left);
            left -= amount;
            long given = 0;
            for (int i = 0; i < products.Count && amount > 0; i++)
            {
                long share = i == products.Count - 1 ? amount - given : amount * Cents(products[i]["total_price"]) / total;
                given += share;
                if (share == 0) continue;
                var rewards = products[i]["rewards"] as JsonArray ?? (JsonArray)(products[i]["rewards"] = new JsonArray());
                rewards.Add(new JsonObject { ["coupon_no"] = no, ["value"] = share / 100m });
            }
        }
        foreach (var p in products)
            p["discount"] = (p["rewards"] as JsonArray)?.Sum(r => (decimal)r["value"]) ?? 0m;
        return null;
    }

    private static long Cents(JsonNode amount) => amount == null ? 0 : (long)Math.Round((decimal)amount * 100);
}
