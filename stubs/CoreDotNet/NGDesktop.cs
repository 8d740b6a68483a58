// Stand-in for the maker's helper assembly Melmedex.Prireza.PluginCoreDotNet (see README.md): the desktop
// program's message window and log are not rebuilt; their text goes to standard error.
using System;

namespace Melmedex.Prireza.PluginCoreDotNet.Util
{
    public static class NGDesktop
    {
        public static void AddErrorMessage(Exception ex, string message)
        {
            Console.Error.WriteLine("Error: " + message + (ex == null ? "" : ": " + ex.Message));
        }

        public static void Log(Exception ex, string message)
        {
            Console.Error.WriteLine("Log: " + message + (ex == null ? "" : ": " + ex.Message));
        }

        public static void LogDebug(string message)
        {
            Console.Error.WriteLine("Debug: " + message);
        }
    }
}
