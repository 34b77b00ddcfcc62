/*
 * Drives the DayLunch app on a Phone host against StubServer.ServerHost through text commands such
 * as "type", "pick", "tap" and "ok", then checks the screen text, alerts and the server's recorded
 * bookings. Each test starts its own server and edits its state directly (bookings, dishes,
 * capacities, services) to set up a case. It then logs in through LogIn and walks the calendar,
 * service buttons, supply points, shifts, menus and dishes. Server edits made after login show
 * only once the app fetches again, for example after btnRefresh or a month change.
 */
using com.albedex.fendaria;
using com.albedex.fendaria.Calendar;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Pages;
using com.albedex.fendaria.ViewCells;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>D3 calendar, D4 plain booking, D5 detailed booking, D6 supply point news: App on the phone host against the server stand-in.</summary>
    public class DayLunchBookingTests
    {
        /// <summary>
        /// Each call gets a new data directory under the temp folder, named by a fresh GUID, so
        /// nothing stored by another test carries over. After typing the town it picks the first
        /// suggestion in lstCities. It returns right after tapping btnLogin, so callers wait for
        /// the page they need.
        /// </summary>
        internal static Phone LogIn(StubServer.ServerHost server, string town, string user, string password)
        {
            var phone = Phone.Start(App.DayLunch, server.BaseAddress, Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N")));
            phone.Do("type eCity " + town);
            phone.Do("pick lstCities 0");
            phone.Do("type eUsername " + user);
            phone.Do("type ePassword " + password);
            phone.Do("tap btnLogin");
            return phone;
        }

        /// <summary>
        /// Reads the calendar cells from the current page's visual tree on the UI thread. TapDay
        /// relies on this order matching the indexes of lstCalendarCells.
        /// </summary>
        static List<cellCalendar> Cells(Phone phone) => phone.OnUi(() => phone.CurrentPage.GetVisualTreeDescendants().OfType<cellCalendar>().ToList());

        /// <summary>
        /// Gives null when no cell in the grid is bound to that date, so a WaitUntil comparison
        /// keeps failing until the cell appears. The match is on the exact DateTime, so the day
        /// must be a midnight value such as one built from DateTime.Today.
        /// </summary>
        static Color CellColor(Phone phone, DateTime day) => phone.OnUi(() => Cells(phone).FirstOrDefault(c => ((CalendarDayItem)c.BindingContext).Date == day)?.Content.BackgroundColor);

        /// <summary>
        /// Turns a date into its position in Cells and taps that item. The day must be in the grid
        /// currently shown.
        /// </summary>
        static void TapDay(Phone phone, DateTime day) =>
            phone.Do($"tap lstCalendarCells[{Cells(phone).FindIndex(c => ((CalendarDayItem)c.BindingContext).Date == day)}]");

        /// <summary>
        /// Matches the exact text and only visible buttons, returning null otherwise; the tests use
        /// a non-null result as the sign that the dashboard has loaded.
        /// </summary>
        internal static Button ServiceButton(Phone phone, string text) =>
            phone.OnUi(() => phone.CurrentPage.GetVisualTreeDescendants().OfType<Button>().FirstOrDefault(b => b.Text == text && b.IsVisible));

        /// <summary>
        /// Raises Clicked directly on the UI thread, then Settle lets the work it starts finish
        /// before the test reads alerts or pages.
        /// </summary>
        static void Click(Phone phone, Button button)
        {
            phone.OnUi(() => button.SendClicked());
            phone.Settle();
        }

        /// <summary>
        /// Starts from tomorrow and skips weekends. On a Friday, Saturday and Sunday are skipped
        /// and Monday is returned.
        /// </summary>
        static DateTime NextWeekday()
        {
            var day = DateTime.Today.AddDays(1);
            while (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) day = day.AddDays(1);
            return day;
        }

        [Fact]
        public async Task CalendarColoursMonthsAndServiceButtons()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var alfa = server.State.Sites.First(s => s.Id == "alfa");
            var today = DateTime.Today;
            // Days 3 to 14 exist in every month. Twelve consecutive days hold at most four weekend
            // days, and two more dates are excluded, so at least six remain and free[0] to free[2]
            // always exist.
            var free = Enumerable.Range(3, 12).Select(d => new DateTime(today.Year, today.Month, d))
                .Where(d => d != today && d != today.AddDays(-2) && d.DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday)).ToList();
            // Drops mario's other consumed bookings, so g-cons is the only consumed one.
            alfa.Bookings.RemoveAll(b => b.User == "mario" && b.Consumato);
            // The test expects a Consumato booking to colour its day Blue and a ConsumoDiretto
            // booking to colour it FF9800.
            alfa.Bookings.Add(new StubServer.Booking { Guid = "g-cons", User = "mario", Day = free[0].ToString("yyyyMMdd"), ServiceId = "1", SupplyPointId = 1, MenuId = 11, Consumato = true });
            alfa.Bookings.Add(new StubServer.Booking { Guid = "g-dir", User = "mario", Day = free[1].ToString("yyyyMMdd"), ServiceId = "2", SupplyPointId = 1, MenuId = 11, ConsumoDiretto = true });
            using var phone = LogIn(server, "Alfa", "mario", "mario123");

            // Today's cell turning LightGreen marks the end of the first calendar load; the other
            // colours are read only after that.
            phone.WaitUntil(() => CellColor(phone, today) == Colors.LightGreen);
            Assert.Equal(Colors.Blue, CellColor(phone, free[0]));
            Assert.Equal(Color.FromArgb("FF9800"), CellColor(phone, free[1]));
            // The grid starts on a Monday, and its first cell is flagged OutOfMonthView exactly
            // when it belongs to another month.
            var first = (CalendarDayItem)Cells(phone)[0].BindingContext;
            Assert.Equal(DayOfWeek.Monday, first.Date.DayOfWeek);
            Assert.Equal(first.Date.Month != today.Month, first.OutOfMonthView);
            var page = (pageDashboardDayLunch)phone.CurrentPage;
            Assert.Contains($"lblCurrentMonth: \"{page.MonthSTR(today.Month)} {today.Year}\"", phone.Screen());

            var next = today.AddMonths(1);
            // Do returns the screen text after the command, so the new month label can be checked
            // straight on it.
            Assert.Contains($"lblCurrentMonth: \"{page.MonthSTR(next.Month)} {next.Year}\"", phone.Do("tap btnNextMonth"));
            // The test expects no reserved cell in the next month, which shows that month's data
            // has replaced the current one.
            phone.WaitUntil(() => Cells(phone).All(c => !((CalendarDayItem)c.BindingContext).Reserved));
            phone.Do("tap btnPrevMonth");
            phone.WaitUntil(() => CellColor(phone, free[0]) == Colors.Blue);

            // This booking is added after login, so it appears only once btnRefresh fetches again.
            alfa.Bookings.Add(new StubServer.Booking { Guid = "g-new", User = "mario", Day = free[2].ToString("yyyyMMdd"), ServiceId = "2", SupplyPointId = 1, MenuId = 11 });
            phone.Do("tap btnRefresh");
            phone.WaitUntil(() => CellColor(phone, free[2]) == Colors.LightGreen);

            // free[1] holds g-dir on service 2, which the Cena button books, so Cena shows
            // LightGreen and Pranzo shows CadetBlue.
            TapDay(phone, free[1]);
            Assert.Equal(Colors.CadetBlue, ServiceButton(phone, "Pranzo").BackgroundColor);
            Assert.Equal(Colors.LightGreen, ServiceButton(phone, "Cena").BackgroundColor);

            var saturday = Cells(phone).Select(c => (CalendarDayItem)c.BindingContext).First(d => d.Date.DayOfWeek == DayOfWeek.Saturday && !d.OutOfMonthView).Date;
            TapDay(phone, saturday);
            Assert.Equal(Colors.LightGreen, ServiceButton(phone, "Cena").BackgroundColor);

            // a grey day of the next month brings that month with its bookings
            var nextFirst = new DateTime(next.Year, next.Month, 1);
            // Added before the tap, so the fetch that the tap on a grey next-month cell triggers
            // already includes it.
            alfa.Bookings.Add(new StubServer.Booking { Guid = "g-next", User = "mario", Day = nextFirst.ToString("yyyyMMdd"), ServiceId = "1", SupplyPointId = 1, MenuId = 11 });
            TapDay(phone, nextFirst);
            phone.WaitUntil(() => CellColor(phone, nextFirst) == Colors.LightGreen);
            phone.Do("tap btnPrevMonth");

            // Two taps back from the next month reach the previous month, whose days lie in the
            // past.
            phone.Do("tap btnPrevMonth");
            var previous = today.AddMonths(-1);
            // A Monday of the previous month is in the past, so booking Pranzo there must raise
            // the refusal alert and leave the dashboard open.
            TapDay(phone, Cells(phone).Select(c => ((CalendarDayItem)c.BindingContext).Date).First(d => d.Month == previous.Month && d.DayOfWeek == DayOfWeek.Monday));
            Click(phone, ServiceButton(phone, "Pranzo"));
            Assert.Equal("Impossibile prenotare fuori dai tempi predisposti", phone.LastAlert?.Message);
            Assert.IsType<pageDashboardDayLunch>(phone.CurrentPage);
        }

        [Fact]
        public async Task PlainMenuBookingNeedsADishShowsRefusalAndBooks()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var alfa = server.State.Sites.First(s => s.Id == "alfa");
            var day = NextWeekday();
            using var phone = LogIn(server, "Alfa", "mario", "mario123");
            // Waiting for the Cena button makes sure the dashboard has loaded before a day is
            // tapped.
            phone.WaitUntil(() => ServiceButton(phone, "Cena") != null);

            TapDay(phone, day);
            Click(phone, ServiceButton(phone, "Cena"));
            phone.WaitFor("points 0:");
            // The first supply point shows a seat count against a capacity of 30.
            Assert.Contains("0 / | 30 posti", phone.Do("pick points 0"));
            Assert.Contains("Menu vegetariano", phone.Do("pick turni 0"));
            phone.Do("pick lstMenus 0");
            phone.WaitUntil(() => phone.CurrentPage is PageDishesDayLunch);
            phone.WaitFor("Contorni");

            // Booking with no dish picked is refused by an alert before anything is sent.
            phone.Do("tap btnBook");
            Assert.Equal("Per prenotare devi selezionare almeno un piatto.", phone.LastAlert.Message);
            phone.Do("ok");

            // Index 1 of the first group and index 0 of the second group are dishes 102 and 201,
            // as the saved booking confirms below.
            phone.Do("pick primi[0].dishes 1");
            phone.Do("pick primi[1].dishes 0");
            phone.Do("type Note Senza glutine");
            // Dish 201 is removed on the server after it was picked, so the booking fails and the
            // error dialog opens.
            var menu = alfa.SupplyPoints[0].Menus[0];
            var cotoletta = menu.Dishes.First(d => d.Id == "201");
            menu.Dishes.Remove(cotoletta);
            phone.Do("tap btnBook");
            phone.WaitUntil(() => phone.CurrentPage is dialogShowErrorSetBooking);
            // The description stays hidden until btnDownUp expands it.
            Assert.DoesNotContain("lblDesc", phone.Screen());
            Assert.Contains("Seleziona almeno un piatto", phone.Do("tap btnDownUp"));
            // The dish goes back before btnOk, so the reloaded dish list offers it again and the
            // same picks succeed.
            menu.Dishes.Add(cotoletta);
            phone.Do("tap btnOk");

            phone.WaitFor("Secondi");
            phone.Do("pick primi[0].dishes 1");
            phone.Do("pick primi[1].dishes 0");
            phone.Do("tap btnBook");
            Assert.Equal("Pasto prenotato", phone.LastAlert.Message);
            phone.Do("ok");
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch && CellColor(phone, day) == Colors.LightGreen);
            var booking = alfa.Bookings.Single(b => b.Day == day.ToString("yyyyMMdd") && b.ServiceId == "2");
            Assert.Equal(new[] { "102", "201" }, booking.Dishes);
            // Picking shift index 0 stores TurnoId 1.
            Assert.Equal(1, booking.TurnoId);
            Assert.Equal("Senza glutine", booking.Note);
        }

        [Fact]
        public async Task PlainMenuFullShiftShowsMessageAndGoesBackToSupplyPoints()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var alfa = server.State.Sites.First(s => s.Id == "alfa");
            // Adds service 2 to the second supply point, so it is offered for Cena too.
            alfa.SupplyPoints[1].Services.Add(2);
            using var phone = LogIn(server, "Alfa", "mario", "mario123");
            phone.WaitUntil(() => ServiceButton(phone, "Cena") != null);
            var day = NextWeekday();
            TapDay(phone, day);
            Click(phone, ServiceButton(phone, "Cena"));
            phone.WaitFor("points 0:");
            phone.Do("pick points 0");
            phone.Do("pick turni 0");
            phone.Do("pick lstMenus 0");
            phone.WaitFor("Contorni");
            phone.Do("pick primi[0].dishes 0");

            // Capacity drops to zero only after the dishes are picked, so the refusal comes at
            // submit time.
            alfa.Shifts[0].SupplyPoints[0].Capacita = 0;
            phone.Do("tap btnBook");
            Assert.Equal("Non ci sono più posti disponibili per il turno selezionato", phone.LastAlert.Message);
            phone.Do("ok");
            // After the full-shift alert the app goes back to the supply point list without
            // recording errors.
            phone.WaitUntil(() => phone.CurrentPage is PageSupplyPointsDayLunch);
            Assert.Empty(phone.Errors);

            // a point with no shifts: the booking carries no shift of the point picked before
            phone.WaitFor("points 1:");
            phone.Do("pick points 1");
            phone.WaitFor("Secondi");
            phone.Do("pick primi[0].dishes 0");
            phone.Do("tap btnBook");
            Assert.Equal("Pasto prenotato", phone.LastAlert.Message);
            // The second point has no shifts, so the booking must carry no TurnoId, even though a
            // shift of the first point was picked earlier.
            Assert.Null(alfa.Bookings.Single(b => b.Day == day.ToString("yyyyMMdd") && b.ServiceId == "2").TurnoId);
        }

        /// <summary>Beta (detailed menu, shifts, news): calendar, next weekday, Pranzo, the supply point, the first shift.</summary>
        static Phone OpenDetailedMenu(StubServer.ServerHost server, DateTime day)
        {
            // Beta opens on PageHomeDayLunch, so the calendar is reached through btnCalendar.
            var phone = LogIn(server, "Beta", "luca", "luca123");
            phone.WaitUntil(() => phone.CurrentPage is PageHomeDayLunch);
            phone.Do("tap btnCalendar");
            phone.WaitUntil(() => ServiceButton(phone, "Pranzo") != null);
            TapDay(phone, day);
            Click(phone, ServiceButton(phone, "Pranzo"));
            phone.WaitFor("points 0:");
            Assert.Contains("0 /", phone.Do("pick points 0"));
            phone.Do("pick turni 0");
            // Picking a shift at Beta opens the supply point news dialog before the dishes page.
            phone.WaitUntil(() => phone.CurrentPage is dialogSupplyPointNews);
            return phone;
        }

        [Fact]
        public async Task DetailedMenuFiltersDetailsBasketAndBooks()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var day = NextWeekday();
            using var phone = OpenDetailedMenu(server, day);
            // Closing the news dialog leads to the detailed dishes page.
            phone.Do("tap BtnClose");
            var page = Assert.IsType<PageDishesDayLunchNew>(phone.CurrentPage);
            phone.WaitFor("Frutta");

            phone.Do("type tbSearch lasagne");
            // Searching "lasagne" leaves a single dish group.
            Assert.Single(phone.OnUi(() => (List<DishGroup>)page.FindByName<ListView>("primi").ItemsSource));
            phone.Do("type tbSearch ");
            var courses = phone.OnUi(() => page.FindByName<HorizontalStackLayout>("hsFilter").Children.OfType<Button>().ToList());
            Assert.Equal(new[] { "Primi", "Secondi", "Frutta" }, courses.Select(b => b.Text));
            phone.Do("tap Secondi");
            // The chosen course button turns #262626.
            Assert.Equal(Color.FromArgb("#262626"), courses[1].BackgroundColor);

            // Toggling the glutine.png allergen filter leaves only dishes 402 and 601; the second
            // tap below turns it off.
            phone.Do("tap glutine.png");
            List<string> Shown() => phone.OnUi(() => ((List<DishGroup>)page.FindByName<ListView>("primi").ItemsSource).SelectMany(g => g.Dishes).Select(d => d.piattoID).ToList());
            Assert.Equal(new[] { "402", "601" }, Shown());
            // a search, and clearing it, keep the dishes with the chosen allergen out
            phone.Do("type tbSearch a");
            Assert.Equal(new[] { "402", "601" }, Shown());
            phone.Do("type tbSearch ");
            Assert.Equal(new[] { "402", "601" }, Shown());
            phone.Do("tap glutine.png");

            // These taps add a dish from the first and from the third group to the basket.
            phone.Do("tap primi[0].dishes 0 0");
            phone.Do("tap primi[2].dishes 0 0");
            // Picking a dish instead of tapping its button opens DishDetailsPage.
            phone.Do("pick primi[0].dishes 0");
            phone.WaitUntil(() => phone.CurrentPage is DishDetailsPage);
            var details = phone.Screen();
            Assert.Contains("Sfoglia, ragù e besciamella", details);
            Assert.Contains("Ragù (60 g)", details);
            Assert.Contains("Latte", details);
            Assert.Contains("Energia: 420 kcal", details);
            phone.Do("back");

            phone.Do("tap btnBook");
            Assert.IsType<PageDishesDayLunchNewBasket>(phone.CurrentPage);
            // Removing the second basket group leaves one group, so only dish 401, from the first
            // group, is booked.
            phone.Do("tap primi[1].dishes 0 0");
            Assert.Single(phone.OnUi(() => (List<DishGroup>)phone.CurrentPage.FindByName<ListView>("primi").ItemsSource));
            phone.Do("type Note Al tavolo");
            phone.Do("tap btnBook");
            Assert.Equal("Pasto prenotato", phone.LastAlert.Message);
            phone.Do("ok");
            var booking = server.State.Sites.First(s => s.Id == "beta").Bookings.Single(b => b.User == "luca" && b.Day == day.ToString("yyyyMMdd"));
            Assert.Equal(new[] { "401" }, booking.Dishes);
            Assert.Equal(1, booking.TurnoId);
            Assert.Equal("Al tavolo", booking.Note);
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch && CellColor(phone, day) == Colors.LightGreen);
        }

        [Fact]
        public async Task SupplyPointNewsOpensAndMarksRead()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            // The news item is kept so that its ReadBy list can be checked after the tap.
            var news = server.State.Sites.First(s => s.Id == "beta").SupplyPoints[0].News.First(n => n.Id == 5);
            using var phone = OpenDetailedMenu(server, NextWeekday());
            // At first the dialog shows "Variazione menu" but not "Orari del refettorio".
            var screen = phone.Screen();
            Assert.Contains("Variazione menu", screen);
            Assert.DoesNotContain("Orari del refettorio", screen);

            // The screen text holds a "{n:LETTA}" marker; its number is the element tapped inside
            // the first news entry, which marks the entry read and closes the dialog.
            phone.Do("tap NewsCollection 0 " + System.Text.RegularExpressions.Regex.Match(screen, @"\{(\d+):LETTA\}").Groups[1].Value);
            phone.WaitUntil(() => phone.CurrentPage is PageDishesDayLunchNew);
            Assert.Contains("luca", news.ReadBy);

            // Reopened through btnSupplyNews, the dialog now also lists "Orari del refettorio".
            phone.Do("tap btnSupplyNews");
            phone.WaitUntil(() => phone.CurrentPage is dialogSupplyPointNews);
            Assert.Contains("Orari del refettorio", phone.Screen());
        }
    }
}
