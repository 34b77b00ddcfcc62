using com.albedex.fendaria;
using com.albedex.fendaria.Pages;
using com.albedex.fendaria.Pages.PasswordOptionsDayLunch;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>DAY_LUNCH account jobs D1, D2, D8, D9, D10, D11: App on the phone host against the server stand-in.</summary>
    public class DayLunchAccountTests
    {
        static string NewDataDir() => Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N"));

        static Phone Start(StubServer.ServerHost server, string dataDir) => Phone.Start(App.DayLunch, server.BaseAddress, dataDir);

        static void PickTown(Phone phone, string town)
        {
            phone.Do("type eCity " + town);
            phone.Do("pick lstCities 0");
        }

        static string LogIn(Phone phone, string user, string password)
        {
            phone.Do("type eUsername " + user);
            phone.Do("type ePassword " + password);
            return phone.Do("tap btnLogin");
        }

        static Phone LoggedIn(StubServer.ServerHost server, string dataDir, string user = "mario", string password = "mario123")
        {
            var phone = Start(server, dataDir);
            PickTown(phone, "Alfa");
            LogIn(phone, user, password);
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch);
            return phone;
        }

        [Fact]
        public async Task D1_TownListFiltersAndLoginOpensDashboard()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = Start(server, NewDataDir());
            const string hint = "lblNoCities: \"Esegui la ricerca";

            Assert.Contains(hint, phone.Screen());
            var screen = phone.Do("type eCity alf");
            Assert.Contains("lstCities 0: Comune di Alfa", screen);
            Assert.DoesNotContain("Beta", screen);
            Assert.Contains("lstCities: list (0)", phone.Do("type eCity zzz"));
            Assert.Contains(hint, phone.Do("type eCity"));

            PickTown(phone, "Alfa");
            Assert.Contains("lblNomeComune: \"Comune di Alfa\"", phone.Screen());
            phone.Do("type ePassword mario123");
            Assert.Contains("ePassword: entry \"mario123\" (Password)\n", phone.Do("tap showPwd").Replace("\r", ""));
            Assert.Contains("ePassword: entry \"mario123\" (Password) password", phone.Do("tap hidePwd"));

            LogIn(phone, "mario", "mario123");
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch);
            screen = phone.WaitFor("Mario Rossi");
            Assert.Contains("Saldo: € 25.50", screen);
            Assert.Contains("lblCompany: \"Comune di Alfa\"", phone.Do("menu"));
        }

        [Fact]
        public async Task D1_WrongPasswordShowsTownsAgain_ServerDownShowsCommunicationError()
        {
            var server = await StubServer.ServerHost.StartAsync();
            using var phone = Start(server, NewDataDir());
            PickTown(phone, "Alfa");

            LogIn(phone, "mario", "sbagliata");
            Assert.Equal("Le credenziali inserite sono sbagliate", phone.LastAlert?.Message);
            var screen = phone.Do("ok");
            Assert.Contains("btnAnnulla", screen);
            Assert.Contains("ePassword: entry \"\"", screen);
            Assert.IsType<PageLoginDayLunch>(phone.CurrentPage);

            await server.DisposeAsync();
            LogIn(phone, "mario", "mario123");
            phone.WaitUntil(() => phone.PendingAlert != null);
            Assert.Equal("Errore di comunicazione col server", phone.LastAlert.Message);
            Assert.IsType<PageLoginDayLunch>(phone.CurrentPage);
        }

        [Fact]
        public async Task D2_StoredCredentialLogsInByItself_EsciForgetsIt()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = NewDataDir();
            LoggedIn(server, dataDir).Dispose();

            using (var phone = Start(server, dataDir))
            {
                phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch);
                phone.WaitFor("Mario Rossi");
                phone.Do("menu");
                Assert.Contains("Vuoi davvero uscire?", phone.Do("tap lstMenu 2"));
                phone.Do("ok");
                phone.WaitUntil(() => phone.CurrentPage is PageLoginDayLunch);
                Assert.Empty(await App.Database.getUserConfig());
            }
            using (var phone = Start(server, dataDir))
            {
                Assert.Contains("lblNoCities", phone.Screen());
                Assert.IsType<PageLoginDayLunch>(phone.CurrentPage);
            }
        }

        [Fact]
        public async Task D8_ProfileChangesPassword_StoredCredentialFollows()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = NewDataDir();
            using (var phone = LoggedIn(server, dataDir))
            {
                phone.Do("menu");
                var screen = phone.Do("tap lstMenu 0");
                Assert.Contains("lblName: \"Mario Rossi\"", screen);
                Assert.Contains("lblCode: \"A001\"", screen);
                phone.Do("tap btnChangePassword");
                phone.Do("type eAPassword sbagliata");
                phone.Do("type ePassword Nuova.123");
                phone.Do("type eCPassword Nuova.123");
                phone.Do("tap btnChangePassword");
                Assert.Equal("La password attuale non è corretta", phone.LastAlert?.Message);
                phone.Do("ok");
                phone.Do("type eAPassword mario123");
                phone.Do("tap btnChangePassword");
                Assert.Equal("Password modificata correttamente", phone.LastAlert?.Message);
                phone.Do("ok");
                phone.WaitUntil(() => phone.CurrentPage is PageProfileDayLunch);
                Assert.Equal("Nuova.123", server.State.Sites.First(s => s.Id == "alfa").Users.First(u => u.Username == "mario").Password);
                Assert.Equal("Nuova.123", (await App.Database.getUserConfig()).Single().ePassword);
            }
            using (var phone = Start(server, dataDir))
            {
                phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch);
                phone.WaitFor("Mario Rossi");
                Assert.Null(phone.LastAlert);
            }
        }

        [Fact]
        public async Task D9_FirstPasswordForcesChange_BackAsksAndLogsOut()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = Start(server, NewDataDir());
            PickTown(phone, "Alfa");
            LogIn(phone, "giulia", "primo123");

            phone.WaitUntil(() => phone.CurrentPage is DLChangePassword);
            Assert.Contains("Cambio password obbligatorio", phone.Screen());
            Assert.Contains("Sei sicuro di voler uscire?", phone.Do("tap btnBack"));
            phone.Do("ok");
            phone.WaitUntil(() => phone.CurrentPage is PageLoginDayLunch);
            Assert.Empty(await App.Database.getUserConfig());
        }

        [Fact]
        public async Task D10_ForgotPasswordWithMailedCode_NewPasswordLogsIn()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = Start(server, NewDataDir());
            PickTown(phone, "Beta");
            Assert.DoesNotContain("Password dimenticata?", phone.Screen());
            PickTown(phone, "Alfa");

            phone.Do("tap lblResetPassword2");
            Assert.IsType<DLForgotPassword>(phone.CurrentPage);
            phone.Do("type eUsername mario.rossi@example.it");
            phone.Do("tap btnForgotPassword");
            phone.Do("ok");
            phone.WaitUntil(() => phone.CurrentPage is DLChangePassword);
            phone.Do("type eCode " + server.State.Mails.Last().Code);
            phone.Do("type ePassword Nuova.123");
            phone.Do("type eCPassword Nuova.123");
            phone.Do("tap btnChangePassword");
            Assert.Equal("Password modificata correttamente", phone.LastAlert?.Message);
            phone.Do("ok");

            phone.WaitUntil(() => phone.CurrentPage is PageLoginDayLunch);
            PickTown(phone, "Alfa");
            LogIn(phone, "mario", "Nuova.123");
            phone.WaitUntil(() => phone.CurrentPage is pageDashboardDayLunch);
        }

        [Fact]
        public async Task D11_MenuBadgeShowsNumberAndQRCode()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = LoggedIn(server, NewDataDir());
            phone.Do("menu");
            var screen = phone.Do("tap lstMenu 1");
            Assert.IsType<PageMyQRCodeDayLunch>(phone.CurrentPage);
            Assert.Contains("Badge n° VB-A001", screen);
            var qr = phone.OnUi(() => phone.CurrentPage.GetVisualTreeDescendants().OfType<ZXing.Net.Maui.Controls.BarcodeGeneratorView>().Single());
            Assert.True(qr.IsVisible);
            Assert.Equal("VB-A001", qr.Value);
            Assert.NotNull(qr.Matrix);
        }
    }
}
