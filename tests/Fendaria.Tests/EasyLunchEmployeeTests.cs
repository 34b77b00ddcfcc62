/*
 * Covers the EasyLunch employee pages for the virtual badge, consumed meals and where to eat, each
 * reached by logging in and picking a side-menu row. Open turns a menu label into its row and
 * returns the Phone on that page. Field reads a non-public instance field of the current page by
 * reflection on the UI thread, so tests can check controls that the screen text does not show. Two
 * of the tests compare dipendente1 with dipendente2 on the same server.
 */
using com.albedex.fendaria.MapRender;
using com.albedex.fendaria.Pages;
using PhoneHost;
using static Fendaria.Tests.EasyLunchAccountTests;

namespace Fendaria.Tests
{
    /// <summary>EASY_LUNCH employee jobs E7 (virtual badge), E8 (consumed meals), E9 (where to eat).</summary>
    public class EasyLunchEmployeeTests
    {
        /// <summary>
        /// The row is the label's position in the array, for example Dove mangiare gives 2. Waiting
        /// for the label before tapping makes sure the menu has rendered.
        /// </summary>
        static Phone Open(StubServer.ServerHost server, string user, string menuItem)
        {
            int row = Array.IndexOf(new[] { "Virtual Badge", "Pasti consumati", "Dove mangiare" }, menuItem);
            var phone = StartLoggedOut(server);
            Login(phone, user);
            phone.WaitUntil(() => phone.CurrentPage is PageHome);
            phone.Do("menu");
            phone.WaitFor(menuItem);
            phone.Do("tap lstMenu " + row);
            return phone;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails with
        /// NullReferenceException, and the cast fails if the field is not a T.
        /// </summary>
        static T Field<T>(Phone phone, string name) => phone.OnUi(() =>
            (T)phone.CurrentPage.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(phone.CurrentPage));

        /// <summary>
        /// dipendente1's badge shows name, department and ticket, with the QR visible and the
        /// warning panel hidden. dipendente2's badge shows the warning and hides the QR.
        /// </summary>
        [Fact]
        public async Task E7_VirtualBadgeShowsOwnerAndQRCode_InactiveShowsWarning()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using (var phone = Open(server, "dipendente1", "Virtual Badge"))
            {
                var screen = phone.WaitFor("Paolo Neri");
                Assert.Contains("Produzione - Logistica", screen);
                Assert.Contains("Buono pasto 7,00 €", screen);
                Assert.True(phone.OnUi(() => Field<VisualElement>(phone, "qrCode").IsVisible));
                Assert.False(phone.OnUi(() => Field<VisualElement>(phone, "panelAlertVirtualBadge").IsVisible));
            }
            using (var phone = Open(server, "dipendente2", "Virtual Badge"))
            {
                phone.WaitFor("Sara Gialli");
                Assert.True(phone.OnUi(() => Field<VisualElement>(phone, "panelAlertVirtualBadge").IsVisible));
                Assert.False(phone.OnUi(() => Field<VisualElement>(phone, "qrCode").IsVisible));
            }
        }

        /// <summary>
        /// WaitFor matches the list summary, so dipendente1 must reach three rows with
        /// panelNoOrders hidden. dipendente2 has none and sees the panel.
        /// </summary>
        [Fact]
        public async Task E8_ConsumedMealsListed_NoneShowsEmptyPanel()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using (var phone = Open(server, "dipendente1", "Pasti consumati"))
            {
                var screen = phone.WaitFor("lvOrders: list (3)");
                Assert.Contains("Trattoria Da Gino", screen);
                Assert.False(phone.OnUi(() => Field<VisualElement>(phone, "panelNoOrders").IsVisible));
            }
            using (var phone = Open(server, "dipendente2", "Pasti consumati"))
            {
                phone.WaitFor("Non ci sono pasti consumati");
                Assert.True(phone.OnUi(() => Field<VisualElement>(phone, "panelNoOrders").IsVisible));
            }
        }

        /// <summary>
        /// The test first waits for two pins, then searches in the list view. The monza hit's info
        /// page hides btnOpenInMap, while the gino hit's page shows it. Opening that point leaves
        /// every pin at latitude 45.457, which LastOpened must then carry.
        /// </summary>
        [Fact]
        public async Task E9_SupplyPointsOnMapAndSearch_InfoOpensInMaps()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = Open(server, "dipendente1", "Dove mangiare");
            phone.WaitUntil(() => Field<CustomMap>(phone, "mainMap").Pins.Count == 2);

            phone.Do("tap btnList");
            phone.Do("type tbSearch monza");
            phone.Do("tap btnSearch");
            phone.WaitFor("Mensa Aziendale");
            phone.Do("tap lvSupplyPoins 0");
            phone.WaitUntil(() => phone.CurrentPage is PageSupplyPointInfo);
            Assert.False(phone.OnUi(() => Field<VisualElement>(phone, "btnOpenInMap").IsVisible));

            phone.Do("back");
            phone.Do("type tbSearch gino");
            phone.Do("tap btnSearch");
            phone.WaitFor("Trattoria Da Gino");
            phone.Do("tap lvSupplyPoins 0");
            phone.WaitFor("Cucina casalinga");
            Assert.All(Field<CustomMap>(phone, "mainMap").Pins, p => Assert.Equal(45.457, p.Location.Latitude));
            phone.Do("tap btnOpenInMap");
            Assert.Contains("45.457", phone.LastOpened);
        }
    }
}
