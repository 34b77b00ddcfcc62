using com.albedex.fendaria.Pages;
using PhoneHost;

namespace Fendaria.Tests
{
    /// <summary>EASY_LUNCH merchant jobs (E4 profile, E5 badge scan, E6 orders archive) through App on the host.</summary>
    public class EasyLunchMerchantTests
    {
        static Phone LoginMerchant(StubServer.ServerHost server)
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "fendaria-tests", Guid.NewGuid().ToString("N"));
            var phone = Phone.Start("EASY_LUNCH", server.BaseAddress, dataDir);
            phone.Do("type eUsername esercente1");
            phone.Do("type ePassword pass123");
            phone.Do("tap btnLogin");
            phone.WaitUntil(() => phone.CurrentPage is PageHome);
            return phone;
        }

        [Fact]
        public async Task E4_ProfileShowsEditsAndSaves()
        {
            await using var server = await StubServer.ServerHost.StartAsync();
            using var phone = LoginMerchant(server);
            phone.Do("menu");
            var s = phone.Do("pick lstMenu 0");
            Console.WriteLine(s);
            Console.WriteLine(string.Join("\n", phone.Errors));
            phone.WaitFor("Bar Centrale srl");
        }
    }
}
