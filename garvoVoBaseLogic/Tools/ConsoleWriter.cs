using System;

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Writes a coloured line to the console and restores the colours afterwards.
    /// </summary>
    public static class ConsoleWriter
    {
        public static void WriteLine(string message, ConsoleColor foreground, ConsoleColor background)
        {
            Console.ForegroundColor = Enum.Parse<System.ConsoleColor>(foreground.ToString());
            Console.BackgroundColor = Enum.Parse<System.ConsoleColor>(background.ToString());
            Console.WriteLine(message);
            Console.ResetColor();
        }
    }
}
