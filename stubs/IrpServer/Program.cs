// Stand-in for the IRP management server: start-up and the administrator's typed commands.
using System;

namespace IrpServer
{
    public static class Program
    {
        private const string Commands =
@"Commands: nodes | approve NODE_ID | approve all | block NODE_ID | users | help | quit";

        public static int Main(string[] args)
        {
            ServerSettings settings;
            try
            {
                settings = ServerSettings.Load(args, Environment.GetEnvironmentVariable);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(ServerSettings.Usage);
                return 2;
            }

            using var server = new StandInServer(settings);
            server.Start();
            Console.WriteLine($"IRP server stand-in listening on {settings.Host}:{server.Port} (protocol 1.3, 1.3 short, 1.2)");
            Console.WriteLine($"CA: {server.Pki.Ca.Subject}" + (settings.CaFile != null ? $", PEM written to {settings.CaFile}" : ""));
            Console.WriteLine($"Capabilities: {string.Join(",", settings.Capabilities)}; users: {settings.Users.Count}; auto-approve: {settings.AutoApprove}");
            Console.WriteLine(Commands);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                string arg = parts.Length > 1 ? parts[1].Trim() : "";
                switch (parts[0])
                {
                    case "nodes": Console.WriteLine(server.ListNodes()); break;
                    case "approve": Console.WriteLine(server.Approve(arg)); break;
                    case "block": Console.WriteLine(server.Block(arg)); break;
                    case "users":
                        lock (server.Store.Lock)
                            foreach (var u in server.Store.Users.Values)
                                Console.WriteLine($"{u.Id}{(u.Licensed ? "" : " (no licence)")}");
                        break;
                    case "quit": return 0;
                    default: Console.WriteLine(Commands); break;
                }
            }

            // Standard input closed (started in the background): keep serving until the process is stopped.
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }
}
