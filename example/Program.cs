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
            SceneManager.SceneBuilder = index => Scene.Build();
            Scene.Build();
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
    }
}
