using System;
using System.IO;
using CosmoLift.Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CosmoLift.Tests
{
    /// <summary>
    /// Drives the console player with commands, in a persistent data folder of its own, and reads what it prints.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        private readonly StringWriter output = new StringWriter();

        public TestGame()
        {
            // This is set before any player start so the save lands here. Each instance gets a
            // fresh folder from a new GUID.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            // Host.Output is process-wide, which is why parallel tests are turned off for the
            // assembly.
            Host.Output = output;
        }

        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "cosmolift-tests-" + Guid.NewGuid().ToString("N"));

        public string SavePath => Path.Combine(DataPath, "run-save.json");

        /// <summary>Starts the player in MainMenu and returns what it printed.</summary>
        public string Start()
        {
            output.GetStringBuilder().Clear();
            ConsolePlayer.Start();
            return output.ToString();
        }

        /// <summary>Runs the commands and returns what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                // The buffer is cleared before each command, so only the last command's output is
                // returned.
                output.GetStringBuilder().Clear();
                ConsolePlayer.Execute(command);
            }

            return output.ToString();
        }

        /// <summary>Starts the player and plays into the Game scene's hub.</summary>
        public string Play()
        {
            Start();
            return Do("click PlayButton", "wait 2");
        }

        public void WriteSave(int day, int balance, bool waitingForPayment, int food = 2, int heat = 3, int version = 1)
        {
            // The folder may not exist yet when a save is written before the first start.
            Directory.CreateDirectory(DataPath);
            // bool.ToString gives "True", so it is lowered for JSON.
            File.WriteAllText(
                SavePath,
                $"{{\"version\":{version},\"currentDay\":{day},\"balance\":{balance},\"waitingForPayment\":{waitingForPayment.ToString().ToLowerInvariant()}," +
                $"\"needs\":[{{\"id\":\"food\",\"currentCells\":{food}}},{{\"id\":\"heat\",\"currentCells\":{heat}}}]}}");
        }

        public void Dispose()
        {
            if (Directory.Exists(DataPath))
            {
                // Removes the save so no run carries over into the next test.
                Directory.Delete(DataPath, true);
            }
        }
    }
}
