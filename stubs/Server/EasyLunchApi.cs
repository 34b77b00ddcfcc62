/*
 * Stand-in for the EASY_LUNCH servers and the usage-log server: the central login, nodes and
 * password request (api/EndPoints/...), each node's endpoints under nodes/{nodeId}/ (login giving
 * a bearer token that the other node calls must carry, config by role, supply points, orders,
 * merchant profile, virtual badge scan), and honestlytics/File/HonestlyticsAdd.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static StubServer.ServerHost;

namespace StubServer
{
    static class EasyLunchApi
    {
        // The values of ServiceURL.ClientID / ClientSecret
        const string ClientId = "fendaria-app", ClientSecret = "fendaria-secret";

        public static void Map(WebApplication app, ServerState state)
        {
            app.MapPost("/honestlytics/File/HonestlyticsAdd", async (HttpRequest req) =>
            {
                if (!req.HasFormContentType) return Error(400, "file mancante");
                var file = (await req.ReadFormAsync()).Files["file"];
                if (file == null) return Error(400, "file mancante");
                using var reader = new StreamReader(file.OpenReadStream());
                state.UsageLogs.Add(new UsageLog { FileName = file.FileName, Content = await reader.ReadToEndAsync(), Received = DateTime.Now });
                return Json(new { result = 0, resultDescription = "OK" });
            });

            // ---- central ----
            app.MapPost("/api/EndPoints/Login", async (HttpRequest req) =>
            {
                var body = await Body(req);
                if (!ClientOk(body)) return Error(401, "Client non autorizzato");
                var user = CentralUser(state, Str(body, "username"));
                if (user == null || user.Password != Str(body, "password"))
                    return Json(new { result = 1, resultDescription = "Utente o password errati" });
                return Json(new { result = 0, resultDescription = "OK", access_token = NewToken(state, null, user.Username) });
            });

            app.MapGet("/api/EndPoints/Nodes", (HttpRequest req) =>
            {
                var user = TokenUser(state, req, null);
                if (user == null) return Error(401, "Non autorizzato");
                return Json(new
                {
                    result = 0,
                    accessibleEndPoints = state.Nodes
                        .Where(n => n.Accounts.Any(a => Same(a.Username, user)))
                        .Select(n => new { ID = n.Id, Description = n.Description, BaseURL = Base(req) + "nodes/" + n.Id + "/" })
                });
            });

            app.MapPost("/api/EndPoints/RequestForgotPasswordApp", async (HttpRequest req) =>
            {
                var body = await Body(req);
                if (!ClientOk(body)) return Error(401, "Client non autorizzato");
                var user = CentralUser(state, Str(body, "username"));
                if (user == null) return Json(new { result = 1, resultDescription = "Utente non trovato" });
                var code = Random.Shared.Next(100000, 1000000).ToString();
                state.SendMail(user.Email, "Recupero password", "Per reimpostare la password usa il codice " + code, code);
                return Json(new { result = 0, resultDescription = "OK" });
            });

            // ---- node ----
            var g = app.MapGroup("/nodes/{nodeId}/api");

            g.MapPost("/Account/Login", async (string nodeId, HttpRequest req) =>
            {
                var node = NodeOf(state, nodeId);
                var body = await Body(req);
                if (!ClientOk(body)) return Error(401, "Client non autorizzato");
                var user = CentralUser(state, Str(body, "username"));
                var account = node.Accounts.FirstOrDefault(a => Same(a.Username, user?.Username));
                if (account == null || user.Password != Str(body, "password"))
                    return Json(new { result = 1, resultDescription = "Utente o password errati" });
                return Json(new { result = 0, resultDescription = "OK", access_token = NewToken(state, node.Id, account.Username) });
            });

            g.MapGet("/Config", (string nodeId, HttpRequest req) => WithAccount(state, nodeId, req, (node, acc) => Json(new
            {
                result = 0,
                role = acc.Role,
                ticketId = acc.Tickets.FirstOrDefault()?.Id.ToString(),
                supplyPointId = acc.SupplyPointIds.Count > 0 ? acc.SupplyPointIds[0].ToString() : null,
                virtualBadge = new { isActive = acc.BadgeActive, badgeCode = acc.BadgeCode },
                profile = Profile(acc),
                tickets = acc.Tickets.Select(TicketJson)
            })));

            g.MapGet("/Config/SupplyPoints", (string nodeId, HttpRequest req) => WithAccount(state, nodeId, req, (node, acc) => Json(new
            {
                result = 0,
                stores = acc.SupplyPointIds.Select(id => node.SupplyPoints.FirstOrDefault(s => s.Id == id)).Where(s => s != null).Select(StoreJson)
            })));

            g.MapPost("/SupplyPoints", async (string nodeId, HttpRequest req) =>
            {
                var body = await Body(req);
                return WithAccount(state, nodeId, req, (node, acc) =>
                {
                    string text = Str(body, "searchText");
                    bool onlyLatLng = Str(body, "onlyLatLng") == "true";
                    var stores = node.SupplyPoints.Where(s =>
                        (!onlyLatLng || (s.Latitude != null && s.Longitude != null)) &&
                        (string.IsNullOrWhiteSpace(text) ||
                         new[] { s.Title, s.Description, s.Address, s.City }.Any(f => f != null && f.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase))));
                    return Json(new { result = 0, stores = stores.Select(StoreJson) });
                });
            });

            g.MapPost("/Orders", (string nodeId, HttpRequest req) => WithAccount(state, nodeId, req, (node, acc) => Json(new
            {
                result = 0,
                orders = node.Orders.Where(o => Same(o.Username, acc.Username)).OrderByDescending(o => o.Date).Select(o => OrderJson(node, o))
            })));

            g.MapPost("/SupplyPoints/Orders", async (string nodeId, HttpRequest req) =>
            {
                var body = await Body(req);
                return WithAccount(state, nodeId, req, (node, acc) =>
                {
                    DateTime? from = DateTime.TryParse(Str(body, "from"), out var f) ? f.Date : null;
                    DateTime? to = DateTime.TryParse(Str(body, "to"), out var t) ? t.Date : null;
                    int? sp = int.TryParse(Str(body, "supplyPointId"), out var s) ? s : null;
                    var orders = node.Orders.Where(o =>
                        acc.SupplyPointIds.Contains(o.SupplyPointId) && (sp == null || o.SupplyPointId == sp) &&
                        (from == null || o.Date.Value.Date >= from) && (to == null || o.Date.Value.Date <= to));
                    return Json(new { result = 0, orders = orders.OrderByDescending(o => o.Date).Select(o => OrderJson(node, o)) });
                });
            });

            g.MapPost("/Merchant/Profile", (string nodeId, HttpRequest req) => WithAccount(state, nodeId, req, (node, acc) =>
            {
                if (acc.Merchant == null) return Json(new { result = 1, resultDescription = "Profilo non disponibile" });
                var json = JsonSerializer.SerializeToNode(acc.Merchant, new JsonSerializerOptions { PropertyNamingPolicy = JsonNamingPolicy.CamelCase }).AsObject();
                json["result"] = 0;
                return Json(json);
            }));

            g.MapPost("/Merchant/Profile/Save", async (string nodeId, HttpRequest req) =>
            {
                var body = await Body(req);
                return WithAccount(state, nodeId, req, (node, acc) =>
                {
                    if (acc.Merchant == null || body.ValueKind != JsonValueKind.Object)
                        return Json(new { result = 1, resultDescription = "Profilo non disponibile" });
                    var saved = body.Deserialize<MerchantProfile>(new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    saved.Id = acc.Merchant.Id;
                    acc.Merchant = saved;
                    return Json(new { result = 0, resultDescription = "Dati salvati" });
                });
            });

            g.MapPost("/VirtualBadge/Scan", async (string nodeId, HttpRequest req) =>
            {
                var body = await Body(req);
                return WithAccount(state, nodeId, req, (node, acc) =>
                {
                    int.TryParse(Str(body, "supplyPointId"), out int spId);
                    string badge = Str(body, "badge");
                    var owner = node.Accounts.FirstOrDefault(a => a.BadgeActive && !string.IsNullOrEmpty(a.BadgeCode) && a.BadgeCode == badge);
                    string error = !acc.SupplyPointIds.Contains(spId) ? "Punto di ristoro non abilitato"
                                 : owner == null ? "Badge non riconosciuto o non attivo" : null;
                    if (error != null)
                        return Json(new { result = 1, resultDescription = error, profile = Profile(new Account()), tickets = new object[0] });
                    string description = "Badge valido";
                    if (Str(body, "dontApply") == "false")
                    {
                        var ticket = owner.Tickets.FirstOrDefault(t => t.Id.ToString() == Str(body, "ticketId") && t.Qty > 0);
                        if (ticket == null)
                            return Json(new { result = 2, resultDescription = "Buono non disponibile", profile = Profile(owner), tickets = owner.Tickets.Where(t => t.Qty > 0).Select(TicketJson) });
                        ticket.Qty--;
                        node.Orders.Add(new Order
                        {
                            Id = node.Orders.Count == 0 ? 1 : node.Orders.Max(o => o.Id) + 1, Username = owner.Username,
                            SupplyPointId = spId, Date = DateTime.Now, Value = ticket.Value, Qty = 1, State = "Consumato"
                        });
                        description = "Buono applicato: " + ticket.Description;
                    }
                    return Json(new { result = 0, resultDescription = description, profile = Profile(owner), tickets = owner.Tickets.Where(t => t.Qty > 0).Select(TicketJson) });
                });
            });
        }

        static bool ClientOk(JsonElement body) => Str(body, "client_id") == ClientId && Str(body, "client_secret") == ClientSecret;

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        static CentralUser CentralUser(ServerState state, string name) => state.CentralUsers.FirstOrDefault(u => Same(u.Username, name));

        static Node NodeOf(ServerState state, string id) =>
            state.Nodes.FirstOrDefault(n => Same(n.Id, id)) ?? throw new BadHttpRequestException("Nodo sconosciuto", 404);

        static string NewToken(ServerState state, string node, string user)
        {
            var token = Guid.NewGuid().ToString("N");
            state.Tokens[token] = (node, user);
            return token;
        }

        /// <summary>The user name of the request's bearer token when it was given by that node (null: central).</summary>
        static string TokenUser(ServerState state, HttpRequest req, string node)
        {
            string auth = req.Headers.Authorization;
            if (auth == null || !auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            return state.Tokens.TryGetValue(auth.Substring(7).Trim(), out var t) && Same(t.Node, node) ? t.User : null;
        }

        static IResult WithAccount(ServerState state, string nodeId, HttpRequest req, Func<Node, Account, IResult> handler)
        {
            var node = NodeOf(state, nodeId);
            var user = TokenUser(state, req, node.Id);
            var account = node.Accounts.FirstOrDefault(a => user != null && Same(a.Username, user));
            return account == null ? Error(401, "Non autorizzato") : handler(node, account);
        }

        static object Profile(Account a) => new
        {
            name = a.Name ?? "", surname = a.Surname ?? "", numeroMatricola = a.NumeroMatricola, division = a.Division,
            department = a.Department, balance = a.Balance
        };

        static object TicketJson(Ticket t) => new { id = t.Id, description = t.Description, value = t.Value, qty = t.Qty };

        static object StoreJson(Store s) => new
        {
            id = s.Id, title = s.Title, description = s.Description, address = s.Address, city = s.City, offert = s.Offert,
            latitude = s.Latitude, longitude = s.Longitude
        };

        static object OrderJson(Node node, Order o)
        {
            var owner = node.Accounts.FirstOrDefault(a => Same(a.Username, o.Username)) ?? new Account();
            return new
            {
                id = o.Id, date = o.Date, value = o.Value, qty = o.Qty, state = o.State, supplyPointId = o.SupplyPointId,
                location = node.SupplyPoints.FirstOrDefault(s => s.Id == o.SupplyPointId)?.Title,
                profile = new { name = owner.Name, surname = owner.Surname, numeroMatricola = owner.NumeroMatricola }
            };
        }
    }
}
