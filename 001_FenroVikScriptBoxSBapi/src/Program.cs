/*
 * Starts the engine from the command line. An optional first word picks the mode, and each later
 * argument is queued as a script by its full path. The main thread then polls every 100 ms,
 * echoing the engine's console text, until SBProcess returns false and the engine shuts down.
 */
using System;
using System.IO;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// Starts the engine: SBapi.exe [console|express] [script ...]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int first = 0;
            string mode = CacheApplication.UsrConsoleMode;
            if (args.Length > 0 && (args[0] == "console" || args[0] == CacheApplication.UsrExpressMode))
            {
                if (args[0] == CacheApplication.UsrExpressMode) mode = CacheApplication.UsrExpressMode;
                // Skips the mode word so it is not queued as a script.
                first = 1;
            }

            Core.SBStartup(mode);
            CacheSystem.SetSystemState(CacheApplication.SysActive);
            for (int i = first; i < args.Length; i++)
                CacheDragAndDropFile.Add(Path.GetFullPath(args[i]), 0);

            do
            {
                Thread.Sleep(100);
                Console.Write(CacheConsole.Get());
            }
            while (Core.SBProcess());
            Core.SBShutdown();
        }
    }
}
