using System;
using FenroVik.ScriptBox.SBapi;

namespace ScriptBox
{
    // A script: the engine compiles it and calls Main in its own AppDomain.
    public class Script : MarshalByRefObject, IRemoteInterface
    {
        public object Main(object[] parameters)
        {
            // This domain has its own caches: load the settings to find the engine's bus.
            Core.SBStartup(CacheApplication.UsrExpressMode);
            bool sent = SB_Setting.Send("Greeting", "Hello from a script", "server");
            string greeting = SB_Setting.Receive("Greeting", "server");
            string machine = SB_System.MachineName("server");
            Console.WriteLine("Hello: sent=" + sent + ", greeting=" + greeting + ", machine=" + machine);
            return "Hello done";
        }
    }
}
