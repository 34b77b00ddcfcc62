using com.albedex.fendaria;
using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>The start: App on the phone host, with nothing stored, shows the login page of its mode.</summary>
    public class HostTests
    {
        [Theory]
        [InlineData(App.DayLunch, typeof(PageLoginDayLunch))]
        [InlineData(App.EasyLunch, typeof(PageLogin))]
        public async Task FirstStartShowsTheLoginOfTheMode(string mode, Type loginPage)
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            var dataDir = Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N"));
            using var phone = Phone.Start(mode, server.BaseAddress, dataDir);

            phone.WaitUntil(() => phone.CurrentPage?.GetType() == loginPage);
            Assert.Contains("[" + loginPage.Name + "]", phone.Screen());
        }
    }
}
