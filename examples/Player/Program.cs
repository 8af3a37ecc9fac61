using System;
using System.IO;

namespace Examples
{
    public static class Program
    {
        /// <summary>
        /// --board Xdk|SCD picks the board in range; --data DIR is the app's data folder.
        /// </summary>
        public static void Main(string[] args)
        {
            // The board kind defaults to Xdk.
            var board = Option(args, "--board") ?? "Xdk";
            if (board != "Xdk" && board != "SCD")
            {
                Console.WriteLine("--board takes Xdk or SCD.");
                return;
            }
            var data = Option(args, "--data") ?? Path.Combine(Path.GetTempPath(), "sensor-player");
            Console.WriteLine("A board of kind " + board + " is in range; the app keeps its data in " + data + ".");
            // RealTime makes frames take their time, so the chart's time axis moves with the
            // clock.
            var player = new Player(board, data, Console.Out) { RealTime = true };
            player.Run("show");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Echoes redirected input, so a transcript shows each input before its output.
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                player.Run(line);
            }
        }

        private static string Option(string[] args, string name)
        {
            var index = Array.IndexOf(args, name);
            // The value is the argument after the name; a name given last has none and yields
            // null.
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
        }
    }
}
