// Stand-in for the phone platform that hosts the MAUI app: the console "phone". It starts the app
// in the given mode against the given server, prints the screen and takes commands on stdin.
namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = "DAY_LUNCH", server = "http://127.0.0.1:5080/", data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
                switch (args[i])
                {
                    case "--mode": mode = args[i + 1]; break;
                    case "--server": server = args[i + 1].EndsWith('/') ? args[i + 1] : args[i + 1] + "/"; break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("usage: --mode DAY_LUNCH|EASY_LUNCH --server URL [--data DIR]"); return 2;
                }
            data ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fendaria-phone", mode);
            using var phone = Phone.Start(mode, server, data);
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.WriteLine(phone.Do(line));
            }
            return 0;
        }
    }
}
