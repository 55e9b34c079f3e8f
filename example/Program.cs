// The start: does the Unity host's part for the client. It builds the scene, runs the engine
// stand-in's player loop and takes one typed action per line from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace garvoVo.Example
{
    public static class Program
    {
        /// <summary>
        /// Runs until the user quits from the game's menu or the input ends, which closes the
        /// program as closing its window would. The engine's log goes to standard error.
        /// </summary>
        public static void Main()
        {
            TextWriter output = Console.Out;
            Console.SetOut(Console.Error);
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GARVOVO_DATA") ?? Application.persistentDataPath;
            SceneManager.SceneBuilder = index => Build();
            Build();
            Host.Settle(1);
            output.WriteLine("actions: " + Host.Usage);
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                output.WriteLine(Host.Do(line));
            }
            if (!PlayerLoop.QuitRequested)
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Builds the scene. Two clients on one machine each keep their own data in the folder
        /// GARVOVO_DATA names; GARVOVO_SERVER names the game-server's address; GARVOVO_CONTROLLER=1
        /// turns on the keyboard and gamepad input of the menus.
        /// </summary>
        private static void Build()
        {
            Scene.Build();
            SRManager.Instance.ServerAddress = Environment.GetEnvironmentVariable("GARVOVO_SERVER") ?? SRManager.Instance.ServerAddress;
            InputTypeHelper.Instance.EnableControllerInput = Environment.GetEnvironmentVariable("GARVOVO_CONTROLLER") == "1";
        }
    }
}
