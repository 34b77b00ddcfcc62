/*
 * Drives the app's DayLunch pages on a PhoneHost Phone against a StubServer.ServerHost, whose
 * State each test reads or edits directly to set up data and check what the app sent back. Each
 * test starts its own server and logs in through DayLunchBookingTests.LogIn. It then sends text
 * commands with Do, waits on the UI with WaitUntil or WaitFor, and inspects pages on the UI thread
 * through OnUi. The booking tests go from the dashboard's Pranzo button into the detail, QR and
 * cancel steps, and the news tests go from the home page into news, attachments and the calendar.
 */
using com.albedex.fendaria;
using com.albedex.fendaria.Entities;
using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>D7 booking detail (QR, cancelling) and D12 news home, App on the phone host against the server stand-in.</summary>
    public class DayLunchDetailTests
    {
        /// <summary>
        /// Follows an existing booking from the detail page through the QR page to cancelling. At
        /// the end, the server no longer holds the booking and the brightness has changed back.
        /// </summary>
        [Fact]
        public async Task BookingDetailShowsQrAndCancels()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = DayLunchBookingTests.LogIn(server, "Alfa", "mario", "mario123");
            var alfa = server.State.Sites.First(s => s.Id == "alfa");
            // The booking is captured from server State before any tap, so later asserts compare
            // against the same object: mario's first booking not marked Consumato.
            var booking = alfa.Bookings.First(b => b.User == "mario" && !b.Consumato);

            // ServiceButton may return null until the dashboard is built, hence the ?. access.
            // Tapping only after the button turns LightGreen means the booking has loaded.
            phone.WaitUntil(() => DayLunchBookingTests.ServiceButton(phone, "Pranzo")?.BackgroundColor == Colors.LightGreen);
            phone.Do("tap 1");
            phone.WaitUntil(() => phone.CurrentPage is PageBookingDetailDayLunch);
            // The note text appearing marks the detail as loaded, and Settle runs before the
            // snapshot so the asserts read the finished page.
            phone.WaitFor("Senza sale");
            phone.Settle();
            var screen = phone.Screen();
            Assert.Contains("Pasto: PRANZO - Punto d'erogazione:", screen);
            Assert.Contains(booking.Guid, screen);
            // The page must hold exactly one ListView, since Single throws otherwise. Each
            // DishesGroup becomes description, colon, then comma-joined dishes, for example
            // Primi:Pasta al pomodoro.
            var dishes = phone.OnUi(() => phone.CurrentPage.GetVisualTreeDescendants().OfType<ListView>().Single().ItemsSource
                .Cast<DishesGroup>().Select(g => g.DescriptionGroup + ":" + string.Join(",", g.Select(d => d.piattoDesc))).ToList());
            Assert.Equal(new[] { "Primi:Pasta al pomodoro", "Secondi:Cotoletta di pollo" }, dishes);

            phone.Do("tap qrCode");
            Assert.IsType<PageBookingDetailDayLunchQrCode>(phone.CurrentPage);
            // The QR page is expected at brightness 0.9, compared to three decimal places; after
            // cancelling it is expected at 0.5.
            Assert.Equal(0.9f, phone.Brightness, 3);
            phone.Do("tap gridQrCode");
            Assert.IsType<PageBookingDetailDayLunch>(phone.CurrentPage);

            // Do returns the resulting screen text, which holds the confirmation question. The
            // first ok confirms, and the second dismisses the result alert.
            Assert.Contains("Vuoi davvero disdire", phone.Do("tap btnCancel"));
            phone.Do("ok");
            Assert.Equal("Prenotazione disdetta", phone.LastAlert.Message);
            phone.Do("ok");
            // A CadetBlue Pranzo button on the dashboard marks the service as no longer booked.
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch && DayLunchBookingTests.ServiceButton(phone, "Pranzo")?.BackgroundColor == Colors.CadetBlue);
            Assert.DoesNotContain(booking, alfa.Bookings);
            Assert.Equal(0.5f, phone.Brightness, 3);
        }

        /// <summary>
        /// With QR disabled on the site and every note blanked, the detail shows the no-note text
        /// and no qrCode element.
        /// </summary>
        [Fact]
        public async Task BookingDetailWithoutNoteOnSiteWithoutQr()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var alfa = server.State.Sites.First(s => s.Id == "alfa");
            // Both changes are made before LogIn, so the app's first load already sees them.
            alfa.DisableBookingQRCode = true;
            alfa.Bookings.ForEach(b => b.Note = "");
            using var phone = DayLunchBookingTests.LogIn(server, "Alfa", "mario", "mario123");

            phone.WaitUntil(() => DayLunchBookingTests.ServiceButton(phone, "Pranzo")?.BackgroundColor == Colors.LightGreen);
            phone.Do("tap 1");
            var screen = phone.WaitFor("Nessuna nota segnalata");
            Assert.DoesNotContain("qrCode", screen);
        }

        [Fact]
        public async Task AttachmentThatCannotBeDownloadedGoesToTheBrowser()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            // Points the first attachment of news 3 of site beta at an address the download cannot
            // reach. Tapping it must leave that same address in LastOpened rather than a local
            // file path.
            var news = server.State.Sites.First(s => s.Id == "beta").News.First(n => n.Id == 3);
            news.Attachments[0].Url = "http://127.0.0.1:1/menu.pdf";
            using var phone = DayLunchBookingTests.LogIn(server, "Beta", "luca", "luca123");
            phone.WaitUntil(() => phone.CurrentPage is PageHomeDayLunch);

            phone.Do("tap btnNews");
            phone.Do("tap lstNews 0");
            phone.Do("tap AttachmentsPanel 0");
            Assert.Equal("http://127.0.0.1:1/menu.pdf", phone.LastOpened);
        }

        /// <summary>
        /// Reading the first news marks luca in ReadBy on the server. The attachment downloads to a
        /// local file, and the calendar button opens the dashboard, whose btnBack returns to home.
        /// </summary>
        [Fact]
        public async Task NewsHomeReadsNewsDownloadsAttachmentAndOpensCalendar()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = DayLunchBookingTests.LogIn(server, "Beta", "luca", "luca123");
            phone.WaitUntil(() => phone.CurrentPage is PageHomeDayLunch);

            phone.Do("tap btnNews");
            phone.Do("tap lstNews 0");
            phone.WaitFor("Nuovo menu invernale");
            var news = server.State.Sites.First(s => s.Id == "beta").News.First(n => n.Id == 3);
            // The read mark is polled rather than asserted, so the check does not depend on when
            // the server receives it.
            phone.WaitUntil(() => news.ReadBy.Contains("luca"));

            phone.Do("tap AttachmentsPanel 0");
            Assert.EndsWith("menu-invernale.pdf", phone.LastOpened);
            // Here LastOpened must be an existing local file, unlike the unreachable case, where
            // it holds the remote address.
            Assert.True(File.Exists(phone.LastOpened));

            // The two backs undo the news list and news detail steps, so btnCalendar is tapped
            // from the home page.
            phone.Do("back");
            phone.Do("back");
            phone.Do("tap btnCalendar");
            Assert.IsType<pageDashboardDayLunch>(phone.CurrentPage);
            phone.Do("tap btnBack");
            Assert.IsType<PageHomeDayLunch>(phone.CurrentPage);
        }
    }
}
