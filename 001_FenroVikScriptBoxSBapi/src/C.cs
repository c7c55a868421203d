/*
 * Holds the string constants shared by the bus interface: a location name, function names, bus
 * status values and one log name per interface method. All of them are compile-time constants
 * except OK. OK is read from StringTable when the type initialises, so it is static readonly and
 * cannot be used as a switch case label or in an attribute.
 */
namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// Names InterfaceClient matches: the location that takes the local bus, the functions as the
    /// SB_ classes pass them, the bus statuses and the log name of each InterfaceClient method.
    /// </summary>
    public static class C
    {
        public const string _local = "server";

        /// <summary>
        /// Several members share one value. Add, Send and Put are all "Send", List and SettingList
        /// are both "GetSettingList", and Delete and DeleteFile are both "Delete". Code that
        /// compares these strings cannot tell those members apart.
        /// </summary>
        public const string Add = "Send";
        public const string Send = "Send";
        public const string Delete = "Delete";
        public const string Purge = "Purge";
        public const string Get = "Receive";
        /// <summary>
        /// The value differs from the member name here ("Receive" for Get), so the value sent is
        /// the constant, never the member's name.
        /// </summary>
        public const string List = "GetSettingList";
        public const string Run = "RunScript";
        public const string Close = "Close";
        public const string Log = "AppendLog";
        public const string CpuUsage = "CpuUsage";
        public const string Machine = "MachineName";
        public const string Memory = "PhysicalMemory";
        public const string Processor = "ProcessorTime";
        public const string AssemblyList = "GetAssemblyList";
        public const string MessageList = "GetMessageList";
        public const string ScriptList = "GetScriptList";
        public const string SettingList = "GetSettingList";
        public const string ThreadCount = "ScriptCount";
        /// <summary>
        /// TriggerCount is the bare "Count", while ThreadCount carries "ScriptCount".
        /// </summary>
        public const string TriggerCount = "Count";

        public const string DeleteFile = "Delete";
        public const string Exists = "Exists";
        public const string IsRunning = "IsRunning";
        public const string Kill = "Kill";
        public const string New = "NewScript";
        public const string Put = "Send";
        public const string Update = "UpdateScript";

        public static readonly string OK = StringTable.y(-1930023761);
        public const string CommsErr = "CommsErr";
        public const string TimedOut = "TimedOut";
        public const string InterfaceErr = "InterfaceErr";

        /// <summary>
        /// Log names repeat a base name and add a number, as in WcfScriptSetting, WcfScriptSetting2
        /// and WcfScriptSetting3, so each of these members has its own value.
        /// </summary>
        public const string _function = "WcfConsole";
        public const string _messageAdd = "WcfMessage";
        public const string _script = "WcfScript";
        public const string _scriptSettingGet = "WcfScriptSetting";
        public const string _scriptSetting = "WcfScriptSetting2";
        public const string _scriptSettingList = "WcfScriptSetting3";
        public const string _scriptBoxSettingGet = "WcfSetting";
        public const string _scriptBoxSetting = "WcfSetting2";
        public const string _threadCount = "WcfSystem";
        public const string _logClose = "WcfSystem2";
        public const string _logList = "WcfSystem3";
        public const string _systemCpu = "WcfSystem4";
        public const string _systemMachine = "WcfSystem5";
        public const string _systemMemory = "WcfSystem6";
        public const string _systemProcessor = "WcfSystem7";
        public const string _triggerCount = "WcfTrigger";
        public const string _triggerProxy = "WcfTrigger2";
    }
}
