/*
 * Stand-in for the DAY_LUNCH servers: the central site list (api/Links) and, for each site under
 * sites/{siteId}/, the endpoints that src/HTTP/*DayLunch* and src/HTTP/DayLunch/* call (config,
 * month bookings, supply points with shifts and news, menus, booking, cancelling, news read,
 * passwords). The user key is Utils.GetKeyFromUserPassword: base64 of the bytes + 1 of
 * "user;password"; it is decoded and the password checked on every call.
 */
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static StubServer.ServerHost;

namespace StubServer
{
    static class DayLunchApi
    {
        public static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/Links", (HttpRequest req) => Json(new
            {
                Links = state.Sites.Select(s => new { Descrizione = s.Descrizione, Url = Base(req) + "sites/" + s.Id + "/", ResetPsw = s.ResetPsw })
            }));

            // Attachments of the news
            app.MapGet("/files/{name}", (string name) => Results.Text("Allegato " + name, "application/octet-stream"));

            var g = app.MapGroup("/sites/{siteId}/api/DayLunch");

            g.MapGet("/Config", (string siteId, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = UserOfKey(site, req.Query["key"]);
                if (user == null)
                    return Json(new { result = 1, resultDescription = "Credenziali non valide" });
                var mine = site.Bookings.Where(b => b.User == user.Username).ToList();
                return Json(new
                {
                    name = user.Name,
                    surname = user.Surname,
                    codice = user.Codice,
                    codicescuola = user.CodiceScuola,
                    descrizionescuola = user.DescrizioneScuola,
                    codiceclasse = user.CodiceClasse,
                    descrizioneclasse = user.DescrizioneClasse,
                    services = site.Services.Select(s => new { serviceid = s.Id, servicedescription = s.Description, hour = s.Hour }),
                    dayHoliday = new object[0],
                    giorniPrenotati = mine.Select(b => new { Day = b.Day, Consumato = b.Consumato }),
                    dayRefezione = site.DayRefezione,
                    virtualBadge = user.BadgeCode == null ? null : new { isActive = user.BadgeActive, badgeCode = user.BadgeCode },
                    balance = user.Balance == null ? null : new { isActive = true, balance = user.Balance.Value },
                    isActiveNote = site.IsActiveNote,
                    detailedMenuPage = site.DetailedMenuPage,
                    newsOnApp = site.NewsOnApp,
                    prenotaSabato = site.PrenotaSabato,
                    prenotaDomenica = site.PrenotaDomenica,
                    disableBookingQRCode = site.DisableBookingQRCode,
                    passwordRecovery = site.PasswordRecovery,
                    isFirstPassword = user.IsFirstPassword,
                    news = site.News.Select(n => NewsJson(n, user, req)),
                    NewsToRead = site.News.Where(n => !IsRead(n, user)).Select(n => n.Id)
                });
            });

            g.MapGet("/Month/{date}", (string siteId, string date, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = UserOfKey(site, req.Query["key"]);
                if (user == null) return Error(401, "Utente non riconosciuto");
                var month = date.Length >= 6 ? date.Substring(0, 6) : date;
                return Json(new
                {
                    GiorniPrenotati = site.Bookings.Where(b => b.User == user.Username && b.Day.StartsWith(month)).Select(b => new
                    {
                        serviceid = b.ServiceId,
                        guid = b.Guid,
                        day = b.Day,
                        idmenu = b.MenuId.ToString(),
                        idsupplypoint = b.SupplyPointId.ToString(),
                        supplypointdescription = site.SupplyPoints.FirstOrDefault(p => p.Id == b.SupplyPointId)?.Description,
                        note = b.Note,
                        Consumato = b.Consumato,
                        ConsumoDiretto = b.ConsumoDiretto
                    })
                });
            });

            // {id} is the service
            g.MapGet("/SupplyPoints/{id}/{date}", (string siteId, int id, string date, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = UserOfKey(site, req.Query["key"]);
                if (user == null) return Error(401, "Utente non riconosciuto");
                var points = site.SupplyPoints.Where(p => p.Services.Count == 0 || p.Services.Contains(id)).ToList();
                return Json(new
                {
                    Success = "OK",
                    Turni = site.Shifts.Where(t => t.ServiceId == id).Select(t => new
                    {
                        Id = t.Id,
                        Descrizione = t.Descrizione,
                        ServiceId = t.ServiceId,
                        SupplyPoints = t.SupplyPoints.Where(sp => points.Any(p => p.Id == sp.SupplyPointId)).Select(sp =>
                        {
                            int booked = site.Bookings.Count(b => b.Day == date && b.TurnoId == t.Id && b.SupplyPointId == sp.SupplyPointId);
                            return new { SupplyPointId = sp.SupplyPointId, Capacita = sp.Capacita, PostiPrenotati = booked, PostiDisponibili = Math.Max(0, sp.Capacita - booked) };
                        })
                    }),
                    ListPoint = points.SelectMany(p => p.Menus.Select(m => new
                    {
                        idSupplyPoint = p.Id,
                        idmenu = m.Id,
                        description = p.Description,
                        menuDescription = m.Description,
                        news = p.News.Select(n => NewsJson(n, user, req)),
                        newsToRead = p.News.Where(n => !IsRead(n, user)).Select(n => n.Id)
                    }))
                });
            });

            g.MapGet("/Menu/{id}/{date}", (string siteId, int id, string date, HttpRequest req) => MenuReply(state, siteId, id, date, req, false));
            g.MapGet("/MenuFull/{id}/{date}", (string siteId, int id, string date, HttpRequest req) => MenuReply(state, siteId, id, date, req, true));

            g.MapPost("/Booking", async (string siteId, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var body = await Body(req);
                var user = UserOfKey(site, Str(body, "CodeUser"));
                if (user == null) return Error(401, "Utente non riconosciuto");
                string day = Str(body, "CurrentDate"), service = Str(body, "ServiceId");
                int.TryParse(Str(body, "SupplyPointId"), out int spId);
                int.TryParse(Str(body, "IdMenu"), out int menuId);
                int? turno = int.TryParse(Str(body, "turnoId"), out int t) ? t : null;
                var dishes = body.TryGetProperty("Piatti", out var p) && p.ValueKind == JsonValueKind.Array
                    ? p.EnumerateArray().Select(d => d.ToString()).ToList() : new List<string>();

                var point = site.SupplyPoints.FirstOrDefault(x => x.Id == spId);
                var menu = point?.Menus.FirstOrDefault(m => m.Id == menuId)
                           ?? point?.Menus.FirstOrDefault(m => dishes.Count > 0 && m.Dishes.Any(d => d.Id == dishes[0]));
                if (dishes.Count == 0 || menu == null || dishes.Any(d => !menu.Dishes.Any(x => x.Id == d)))
                {
                    return Json(new
                    {
                        Code = false,
                        Guid = (string)null,
                        Message = "Nessun piatto valido",
                        MessageToShow = "Prenotazione non effettuata",
                        MessageToShowError = new
                        {
                            Titolo = "Prenotazione non effettuata",
                            Sottotitolo = dishes.Count == 0 ? "Nessun piatto selezionato" : "Piatto non disponibile",
                            Descrizione = "Seleziona almeno un piatto del menu del punto di ristoro per prenotare il pasto."
                        }
                    });
                }

                var previous = site.Bookings.FirstOrDefault(b => b.User == user.Username && b.Day == day && b.ServiceId == service);
                if (turno != null)
                {
                    var place = site.Shifts.FirstOrDefault(s => s.Id == turno)?.SupplyPoints.FirstOrDefault(s => s.SupplyPointId == spId);
                    int booked = site.Bookings.Count(b => b != previous && b.Day == day && b.TurnoId == turno && b.SupplyPointId == spId);
                    if (place == null || booked >= place.Capacita)
                        return Json(new { Code = false, Guid = (string)null, Message = "Posti esauriti", MessageToShow = "Non ci sono più posti disponibili per il turno selezionato", SeatsNotAvailable = true });
                }

                if (previous != null) site.Bookings.Remove(previous);
                var booking = new Booking
                {
                    Guid = System.Guid.NewGuid().ToString(), User = user.Username, Day = day, ServiceId = service,
                    SupplyPointId = spId, MenuId = menu.Id, TurnoId = turno, Dishes = dishes, Note = Str(body, "Note") ?? ""
                };
                site.Bookings.Add(booking);
                return Json(new { Code = true, Guid = booking.Guid, Message = "OK", MessageToShow = "Pasto prenotato", SeatsNotAvailable = false });
            });

            g.MapGet("/Booking/Cancel/{guid}", (string siteId, string guid, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = UserOfKey(site, req.Query["key"]);
                if (user == null) return Error(401, "Utente non riconosciuto");
                var booking = site.Bookings.FirstOrDefault(b => b.Guid == guid && b.User == user.Username);
                if (booking == null)
                    return Json(new { Code = "0", Message = "KO", MessageToShow = "Prenotazione non trovata" });
                if (booking.Consumato)
                    return Json(new { Code = "0", Message = "KO", MessageToShow = "Il pasto è già stato consumato" });
                site.Bookings.Remove(booking);
                return Json(new { Code = "1", Message = "OK", MessageToShow = "Prenotazione disdetta" });
            });

            g.MapGet("/News/Read", (string siteId, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = UserOfKey(site, req.Query["codeuser"]);
                int.TryParse(req.Query["newsid"], out int newsId);
                var news = site.News.Concat(site.SupplyPoints.SelectMany(p => p.News)).Where(n => n.Id == newsId).ToList();
                if (user == null || news.Count == 0) return Json(new { Success = false });
                foreach (var n in news)
                    if (!IsRead(n, user)) n.ReadBy.Add(user.Username.ToLowerInvariant());
                return Json(new { Success = true });
            });

            g.MapGet("/Password/Change", (string siteId, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                var user = site.Users.FirstOrDefault(u => u.IsNamed(req.Query["email"]));
                string code = req.Query["resetCode"], old = req.Query["oldPassword"];
                string pwd = req.Query["newPassword"], confirm = req.Query["confirmNewPassword"];
                string error =
                    user == null ? "Utente non trovato" :
                    !string.IsNullOrEmpty(code) ? (code != user.ResetCode ? "Il codice inserito non è valido" : null) :
                    old != user.Password ? "La password attuale non è corretta" : null;
                error ??= string.IsNullOrEmpty(pwd) ? "Inserisci la nuova password" :
                          pwd != confirm ? "Le password inserite non coincidono" : null;
                if (error != null) return Json(new { Code = "0", MessageToShow = error });
                user.Password = pwd;
                user.ResetCode = null;
                user.IsFirstPassword = false;
                return Json(new { Code = "1", MessageToShow = "Password modificata correttamente" });
            });

            g.MapGet("/Password/Forgot", (string siteId, HttpRequest req) =>
            {
                var site = SiteOf(state, siteId);
                if (!site.ResetPsw) return Json(new { Code = "0", MessageToShow = "Il recupero della password non è attivo" });
                var user = site.Users.FirstOrDefault(u => u.IsNamed(req.Query["email"]));
                if (user == null) return Json(new { Code = "0", MessageToShow = "Nessun utente con questo indirizzo" });
                user.ResetCode = Random.Shared.Next(100000, 1000000).ToString();
                state.SendMail(user.Email, "Recupero password " + site.Descrizione,
                    "Il codice per reimpostare la password è " + user.ResetCode, user.ResetCode);
                return Json(new { Code = "1", MessageToShow = "Ti abbiamo inviato una mail con il codice per reimpostare la password" });
            });
        }

        static IResult MenuReply(ServerState state, string siteId, int menuId, string date, HttpRequest req, bool full)
        {
            var site = SiteOf(state, siteId);
            var user = UserOfKey(site, req.Query["key"]);
            if (user == null) return Error(401, "Utente non riconosciuto");
            var point = site.SupplyPoints.FirstOrDefault(p => p.Menus.Any(m => m.Id == menuId));
            if (point == null) return Json(new object[0]);
            var menu = point.Menus.First(m => m.Id == menuId);
            var services = site.Services.Where(s => point.Services.Count == 0 || point.Services.Contains(s.Id));
            return Json(services.Select(s =>
            {
                var booking = site.Bookings.FirstOrDefault(b => b.User == user.Username && b.Day == date && b.ServiceId == s.Id.ToString() && b.MenuId == menuId);
                return new
                {
                    serviceid = s.Id.ToString(),
                    servicedescription = s.Description,
                    servicesdetails = menu.Dishes.OrderBy(d => d.CourseId).ThenBy(d => d.Order).Select(d =>
                    {
                        int pos = booking?.Dishes.IndexOf(d.Id) ?? -1;
                        return new
                        {
                            portataid = d.CourseId,
                            portatadescrizione = d.Course,
                            portataicon = d.CourseIcon,
                            piattoid = d.Id,
                            piattodescrizione = d.Description,
                            piattoimmagine = d.Image,
                            ordinamentoPiatto = d.Order.ToString(),
                            prenotato = pos >= 0,
                            consumato = pos >= 0 && booking.Consumato,
                            positionSelected = pos + 1,
                            ContainsAllergens = d.Allergens != null && d.Allergens.Count > 0,
                            Allergens = d.Allergens,
                            Recipe = full ? d.Recipe : null,
                            Ingredients = full ? d.Ingredients : null,
                            CompositionPerPortion = full ? d.CompositionPerPortion : null,
                            CompositionPer100Grams = full ? d.CompositionPer100Grams : null
                        };
                    })
                };
            }));
        }

        static Site SiteOf(ServerState state, string id) =>
            state.Sites.FirstOrDefault(s => string.Equals(s.Id, id, StringComparison.OrdinalIgnoreCase))
            ?? throw new BadHttpRequestException("Sito sconosciuto", 404);

        /// <summary>The user of a key, when its password is right; null otherwise.</summary>
        internal static DlUser UserOfKey(Site site, string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            byte[] raw;
            try { raw = Convert.FromBase64String(key.Replace(' ', '+')); }
            catch (FormatException) { return null; }
            var text = Encoding.UTF8.GetString(raw.Select(b => (byte)(b - 1)).ToArray());
            int i = text.IndexOf(';');
            if (i < 0) return null;
            var user = site.Users.FirstOrDefault(u => u.IsNamed(text.Substring(0, i)));
            return user != null && user.Password == text.Substring(i + 1) ? user : null;
        }

        static bool IsRead(News n, DlUser user) => n.ReadBy.Any(r => string.Equals(r, user.Username, StringComparison.OrdinalIgnoreCase));

        static object NewsJson(News n, DlUser user, HttpRequest req) => new
        {
            ID = n.Id,
            Title = n.Title,
            HtmlText = n.HtmlText,
            PublishingDate = n.PublishingDate,
            ValidFrom = n.ValidFrom,
            ValidTo = n.ValidTo,
            ContentURL = n.ContentURL == null ? null : Absolute(n.ContentURL, req),
            Attachments = n.Attachments.Select(a => new { Key = a.Key, Url = Absolute(a.Url, req) }),
            IsReaded = IsRead(n, user)
        };

        static string Absolute(string url, HttpRequest req) => url.Contains("://") ? url : Base(req) + url.TrimStart('/');
    }
}
