using System;
using System.IO;
using Assets.Core;
using Assets.Model;
using Examples;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The app in the player, with a board of one kind in range and a data folder of its own.
    /// </summary>
    public sealed class App : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public App(string board, string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "app-tests", Guid.NewGuid().ToString());
            // The app's log and the mail app print to the console.
            Console.SetOut(_output);
            Player = new Player(board, Data, _output);
        }

        public string Data { get; }

        public Player Player { get; }

        public BluetoothLeDevice Device => Get<BluetoothLeMessageHandler>().Device;

        public string Screen => Run("show");

        /// <summary>
        /// Types the lines and gives what was printed meanwhile.
        /// </summary>
        public string Run(params string[] lines)
        {
            _output.GetStringBuilder().Clear();
            foreach (var line in lines)
            {
                Player.Run(line);
            }
            return _output.ToString();
        }

        /// <summary>
        /// Accepts the EULA through its dialog, as a user does, and waits for the connection.
        /// </summary>
        public App Connect()
        {
            Run("set Scrollbar Vertical 0", "EulaController.OnAcceptButtonClick", "frames 20");
            return this;
        }

        public T Get<T>() where T : Component => Player.Find<T>();

        public void Dispose()
        {
            Console.SetOut(_console);
            Directory.Delete(Data, true);
        }
    }
}
