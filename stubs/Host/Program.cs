// Stands in for the phone platform: the program's start. Boots the phone, starts the app, shows
// the screen and reads the user's commands on standard input, one a line (typed or piped).
using System;

namespace meltetix.Host
{
    public static class Program
    {
        /// <summary>
        /// Options: --server URL (default http://127.0.0.1:5080), --data DIR (default .hostdata).
        /// </summary>
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:5080";
            string data = ".hostdata";
            for (int i = 0; i < args.Length; i++)
            {
                if ((args[i] == "--server" || args[i] == "--data") && i + 1 < args.Length)
                {
                    if (args[i] == "--server")
                        server = args[++i];
                    else
                        data = args[++i];
                }
                else if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("Host [--server URL] [--data DIR]; commands on standard input:");
                    Console.WriteLine(Commands.Help);
                    return 0;
                }
                else
                {
                    Console.Error.WriteLine("unknown option " + args[i] + " (--server URL, --data DIR)");
                    return 2;
                }
            }

            Phone.Boot(data, server);
            Phone.Out.WriteLine("phone: data " + Phone.DataDir + ", server " + Phone.ServerUrl);
            Phone.StartApp();
            Phone.Out.WriteLine(Screen.Read().Text);

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Phone.Out.WriteLine("> " + line);
                var output = Commands.Execute(line);
                if (output == null)
                    break;
                Phone.Out.WriteLine(output);
            }
            if (!Commands.Quit)
                Commands.Execute("quit");
            Phone.Out.Flush();
            return 0;
        }
    }
}
