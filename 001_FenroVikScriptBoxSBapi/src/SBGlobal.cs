using FenroVik.ScriptBox.SBapi;

namespace FenroVik.ScriptBox
{
    /// <summary>
    /// Default values of the engine.
    /// </summary>
    public static class Defaults
    {
        /// <summary>
        /// The default display mode is the starting one.
        /// </summary>
        public static readonly string DisplayModeConstant = CacheApplication.UsrConsoleMode;
    }
}

namespace FenroVik.ScriptBox.SBGlobal
{
    /// <summary>
    /// Log entries of the remote server, the WCF client and the SB_ classes.
    /// </summary>
    public enum DictionaryIndex
    {
        ScriptBoxAlreadyOpen,
        ScriptBoxClosedConnection,
        ScriptBoxConsolePurge,
        ScriptBoxMessageIsEmpty,
        ScriptBoxMessagePurge,
        ScriptBoxMSMQClose,
        ScriptBoxMSMQDelete,
        ScriptBoxMSMQOpen,
        ScriptBoxMSMQPeek,
        ScriptBoxMSMQPurge,
        ScriptBoxMSMQReceive,
        ScriptBoxMSMQSend,
        ScriptBoxRemoteConnection,
        ScriptBoxScriptDelete,
        ScriptBoxScriptExists,
        ScriptBoxScriptIsRunning,
        ScriptBoxScriptKill,
        ScriptBoxScriptNew,
        ScriptBoxScriptRun,
        ScriptBoxScriptSend,
        ScriptBoxScriptUpdate
    }

    public static class Dictionary
    {
        /// <summary>
        /// The log text of an index is its name.
        /// </summary>
        public static string ScriptBoxMessage(DictionaryIndex index)
        {
            return index.ToString();
        }
    }

    public static class LanguageSys
    {
        public const string Common = C.Add;
    }

    public static class LanguageMsg
    {
        public const string WcfMessageEmpty = C.Purge;
    }

    public static class XmlSetting
    {
        public static class Dir
        {
            /// <summary>
            /// Folder under the startup path where SB_Script.Send finds a relative script.
            /// </summary>
            public const string Script = "\\Drop";
        }

        public static class DisplayMode
        {
            public static readonly string ConsoleOnly = CacheApplication.UsrConsoleMode;
        }
    }

    /// <summary>
    /// Script functions as SB_Script passes them to InterfaceClient.WcfScript.
    /// </summary>
    public static class ScriptBoxService
    {
        public const string Script_Delete = C.DeleteFile;
        public const string Script_Exist = C.Exists;
        public const string Script_Is_Running = C.IsRunning;
        public const string Script_Kill = C.Kill;
        public const string Script_New = C.New;
        public const string Script_Run = C.Run;
        public const string Script_Send = C.Put;
        public const string Script_Update = C.Update;
    }
}
