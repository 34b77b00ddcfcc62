/*
 * Covers EasyLunch log in, staying logged in and password recovery, driving the app on a Phone
 * against a StubServer.ServerHost. StartLoggedOut and Login are the shared entry steps, also used
 * by the employee and merchant tests. StartLoggedOut starts the app on a data directory and waits
 * for PageLogin, and Login fills both fields and taps login. Tests of the stored login run two
 * Phone starts on one data directory, so the second start reads what the first wrote. Server state
 * such as Tokens, CentralUsers and Mails is checked or changed directly.
 */
using com.albedex.fendaria;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>EASY_LUNCH jobs E1 (log in), E2 (stay logged in, Esci), E3 (forgotten password).</summary>
    public class EasyLunchAccountTests
    {
        /// <summary>
        /// Each call yields a new folder under the temp path, named by a Guid in N form (no
        /// dashes). Runs therefore share no stored login unless a test passes the same folder
        /// twice.
        /// </summary>
        static string NewDataDir() => Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A null dataDir gets a fresh folder. The method returns only once PageLogin is current,
        /// so callers can type at once.
        /// </summary>
        internal static Phone StartLoggedOut(StubServer.ServerHost server, string dataDir = null)
        {
            var phone = Phone.Start(App.EasyLunch, server.BaseAddress, dataDir ?? NewDataDir());
            phone.WaitUntil(() => phone.CurrentPage is PageLogin);
            return phone;
        }

        /// <summary>
        /// Login does not wait for any result, so each caller follows it with its own WaitUntil or
        /// alert check. The password defaults to pass123 for every call that passes none.
        /// </summary>
        internal static void Login(Phone phone, string user, string password = "pass123")
        {
            phone.Do("type eUsername " + user);
            phone.Do("type ePassword " + password);
            phone.Do("tap btnLogin");
        }

        /// <summary>
        /// A user with one node lands on PageHome inside a Dashboard window page. Its menu holds
        /// the merchant items but not Dove mangiare, which the employee sees in E2, and no alert is
        /// raised.
        /// </summary>
        [Fact]
        public async Task E1_LoginWithOneNodeOpensDashboardWithTheMenuOfTheRole()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = StartLoggedOut(server);

            Login(phone, "esercente1");
            phone.WaitUntil(() => phone.CurrentPage is PageHome);
            Assert.IsType<Dashboard>(phone.OnUi(() => phone.Window.Page));
            var menu = phone.Do("menu");
            foreach (var item in new[] { "Profilo", "Scan Virtual Badge", "Archivio consumi", "Esci" })
                Assert.Contains(item, menu);
            Assert.DoesNotContain("Dove mangiare", menu);
            Assert.Null(phone.LastAlert);
        }

        [Fact]
        public async Task E1_EmptyFieldsWrongPasswordAndNoNodeStayOnLogin()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = StartLoggedOut(server);

            // The password is left empty here. The tap must raise no alert and create no token on
            // the server, so the request never reaches it.
            phone.Do("type eUsername dipendente1");
            phone.Do("tap btnLogin");
            Assert.Null(phone.LastAlert);
            Assert.Empty(server.State.Tokens);

            Login(phone, "dipendente1", "sbagliata");
            Assert.Equal("Utente o password errati", phone.LastAlert?.Message);
            phone.Do("ok");

            // nessuno logs in with the default password but has no node. This gives a different
            // message and leaves PageLogin current.
            Login(phone, "nessuno");
            Assert.Equal("Non hai acceso a nessun nodo", phone.LastAlert?.Message);
            Assert.IsType<PageLogin>(phone.CurrentPage);
        }

        /// <summary>
        /// Waiting for Nodo Sud ensures lvCities is filled before row 1 is tapped. The chosen node
        /// then sets ServiceURL.BaseURL, whose end is compared case-insensitively.
        /// </summary>
        [Fact]
        public async Task E1_SeveralNodesAreChosenOnPageChooseCity()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = StartLoggedOut(server);

            Login(phone, "doppio");
            phone.WaitUntil(() => phone.CurrentPage is PageChooseCity);
            phone.WaitFor("Nodo Sud");
            phone.Do("tap lvCities 1");
            phone.WaitUntil(() => phone.CurrentPage is PageHome);
            Assert.EndsWith("nodes/sud/", ServiceURL.BaseURL, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first phone logs in and is disposed at the end of its using block, leaving its login
        /// stored in dataDir. A second phone on that folder must reach PageHome with UserConfig set
        /// and IsLogged true without typing.
        /// </summary>
        [Fact]
        public async Task E2_StoredLoginLogsInByItselfAndEsciClearsIt()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = NewDataDir();
            using (var first = StartLoggedOut(server, dataDir))
            {
                Login(first, "dipendente1");
                first.WaitUntil(() => first.CurrentPage is PageHome);
            }

            using var phone = Phone.Start(App.EasyLunch, server.BaseAddress, dataDir);
            phone.WaitUntil(() => APPWorkSpace.UserConfig != null && phone.CurrentPage is PageHome);
            Assert.True(APPWorkSpace.IsLogged);
            phone.Do("menu");
            var screen = phone.WaitFor("Dove mangiare");
            Assert.Contains("Virtual Badge", screen);

            // Row 3 of the employee menu is Esci. Confirming its question must end on PageLogin
            // with LoginData.Exists false.
            phone.Do("tap lstMenu 3");
            Assert.Equal("Vuoi davvero uscire?", phone.PendingAlert?.Message);
            phone.Do("ok");
            phone.WaitUntil(() => phone.CurrentPage is PageLogin);
            Assert.False(phone.OnUi(() => LoginData.Exists));
        }

        [Fact]
        public async Task E2_StoredLoginRefusedByTheNodeReturnsToLogin()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = NewDataDir();
            using (var first = StartLoggedOut(server, dataDir))
            {
                Login(first, "dipendente1");
                first.WaitUntil(() => first.CurrentPage is PageHome);
            }
            // Changing the central password after the first login makes the stored credentials
            // stale. The next start is refused, returns to PageLogin and drops the stored login.
            server.State.CentralUsers.First(u => u.Username == "dipendente1").Password = "cambiata";

            using var phone = Phone.Start(App.EasyLunch, server.BaseAddress, dataDir);
            phone.WaitUntil(() => phone.CurrentPage is PageLogin);
            Assert.False(phone.OnUi(() => LoginData.Exists));
        }

        /// <summary>
        /// The recovery page keeps the same rules: an empty username raises nothing, and a filled
        /// one gets the confirmation alert plus exactly one mail in server State.
        /// </summary>
        [Fact]
        public async Task E3_ForgottenPasswordSendsTheRequest()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = StartLoggedOut(server);

            phone.Do("tap lblForgotten");
            phone.WaitUntil(() => phone.CurrentPage is PageForgotPassword);
            phone.Do("tap btnLogin");
            Assert.Null(phone.LastAlert);

            phone.Do("type eUsername dipendente1");
            phone.Do("tap btnLogin");
            Assert.Equal("Abbiamo inviato una mail all'indirizzo indicato.", phone.LastAlert?.Message);
            Assert.Single(server.State.Mails);
        }
    }
}
