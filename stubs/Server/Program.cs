/*
 * Stand-in for the app's REST servers, as a console program: `dotnet run --project stubs/Server
 * -- --port 5080 [--seed file.json]` serves on 127.0.0.1, prints its base address and every mail
 * it would send (password-reset codes), and runs until Ctrl+C.
 */
namespace StubServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            int port = 5080;
            string seed = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--seed") seed = args[i + 1];
            }
            await using var host = await ServerHost.StartAsync(port, seed);
            Console.WriteLine("Server stand-in listening on " + host.BaseAddress);
            await host.WaitForShutdownAsync();
        }
    }
}
