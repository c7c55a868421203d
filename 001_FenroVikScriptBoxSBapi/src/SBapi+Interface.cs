using System;
using System.Collections.ObjectModel;
using System.Net.Security;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using System.ServiceModel;

namespace FenroVik.ScriptBox.SBapi
    {
    /// <remarks>Interface that must be implemented in any script file at runtime</remarks>
    public interface IRemoteInterface
        {
        /// <summary>Main method for executing code</summary>
        /// <remarks>Main method for executing code</remarks>
        object Main(object[] parameters);
        }

    /// <summary>Class Encapsulates server side method signatures</summary>
    /// <remarks>Class Encapsulates server side method signatures</remarks>
    [ServiceContract (ProtectionLevel=System.Net.Security.ProtectionLevel.EncryptAndSign)]
    public interface IRemoteService
        {
        #region system console
        /// <summary>Adds a message to the system console, this a one way operation typically for logging</summary>
        /// <remarks>Adds a message to the system console, this a one way operation typically for logging</remarks>
        [OperationContract (IsOneWay=true)]
        void ConsoleAdd(string theMessage);
        #endregion

        #region system messaging
        /// <summary>Method used to add messages to the console</summary>
        /// <remarks>Method used to add messages to the console</remarks>
        [OperationContract]
        bool MessageAdd(string theMessage, bool remoteMsg);

        /// <summary>Method used to purge console</summary>
        /// <remarks>Method used to purge console</remarks>
        [OperationContract]
        bool MessagesPurge();
        #endregion

        #region file management

        /// <summary>Method used to append a filename with given datablock</summary>
        /// <remarks>Method used to append a filename with given datablock</remarks>
        [OperationContract]
        bool FileAppend(string theScript, string dataBlock);

       /// <summary>Method is used to delete a file</summary>
       /// <remarks>Method is used to delete a file</remarks>
        [OperationContract]
        bool FileDelete(string theScript);

        /// <summary>Method Checks a file exists</summary>
        /// <remarks>Method Checks a file exists</remarks>
        [OperationContract]
        bool FileExists(string theScript);
        #endregion

        #region script management
       
        /// <summary>Method sends a message to a script to shut down</summary>
        /// <remarks>Method sends a message to a script to shut down, can be used to close a script exceeding
		/// a runtime envelope</remarks>
        [OperationContract]
        bool KillScript(string theFile);
        
        /// <summary>Method to run a script</summary>
        /// <remarks>Method to run a script</remarks>
        [OperationContract]
        bool RunScript(string theFile, int runtime);

		/// <summary>Method returns true if the script is running</summary>
		/// <remarks>Method returns true if the script is running</remarks>
		[OperationContract]
		bool IsRunning(string theScript);

        /// <summary>Method to create a new script</summary>
        /// <remarks>Method to create a new script</remarks>
        [OperationContract]
        bool NewScript(string fileName);

        /// <summary>Method to update an existing script</summary>
        /// <remarks>Method to update an existing script</remarks>
        [OperationContract]
        bool UpdateScript(string fileName);
        #endregion

        #region script config management
        /// <summary>Method that gets a list of settings for named script</summary>
        /// <remarks>Method that gets a list of settings for named script</remarks>
        [OperationContract]
        Collection<string> GetScriptSettingList(string theScript);

        /// <summary>Method that adds a setting for a named script</summary>
        /// <remarks>Method that adds a setting for a named script</remarks>
        [OperationContract]
        bool ScriptSettingAdd(string theScript, string theName, string theSetting);

        /// <summary>Method that deletes a setting for a named script</summary>
        /// <remarks>Method that deletes a setting for a named script</remarks>
        [OperationContract]
        bool ScriptSettingDelete(string theScript, string theName);

        /// <summary>Method that gets the value of setting for a named script</summary>
        /// <remarks>Method that gets the value of setting for a named script</remarks>
        [OperationContract]
        string ScriptSettingGet(string theScript, string theName);

        /// <summary>Method that purges settings for a named script</summary>
        /// <remarks>Method that purges settings for a named script</remarks>
        [OperationContract]
        bool ScriptSettingPurge(string theScript);
        #endregion

        #region system config management
        /// <summary>Method that save a system setting</summary>
        /// <remarks>Method that save a system setting</remarks>
        [OperationContract]
        bool SettingAdd(string theName, string theSetting);

        /// <summary>Method that deletes a system setting</summary>
        /// <remarks>Method that deletes a system setting</remarks>
        [OperationContract]
        bool SettingDelete(string theName);

        /// <summary>Method that gets a system setting</summary>
        /// <remarks>Method that gets a system setting</remarks>
        [OperationContract]
        string SettingGet(string theName);
        #endregion

        #region system cache
        /// <summary>Method to get assembly list from engine</summary>
        /// <remarks>Method to get assembly list from engine</remarks>
        [OperationContract]
        Collection<string> GetAssemblyList();

        /// <summary>Method to get message list from engine</summary>
        /// <remarks>Method to get message list from engine</remarks>
        [OperationContract]
        Collection<string> GetMessageList();

        /// <summary>Method to get script list from engine</summary>
        /// <remarks>Method to get script list from engine</remarks>
        [OperationContract]
        Collection<string> GetScriptList();

        /// <summary>Method to get setting list from engine</summary>
        /// <remarks>Method to get setting list from engine</remarks>
        [OperationContract]
        Collection<string> GetSettingList();
        #endregion

        #region runtime management
        /// <summary>Method to append a log file on the engine</summary>
        /// <remarks>Method to append a log file on the engine</remarks>
        [OperationContract]
        bool SystemAppendLog(string fileName, string theMessage);

        /// <summary>Method to close the engine</summary>
        /// <remarks>Method to close the engine</remarks>
        [OperationContract]
        bool SystemClose();

        /// <summary>Method that gets the cpu usage in 3(s) interval</summary>
        /// <remarks>Method that gets the cpu usage in 3(s) interval</remarks>
        [OperationContract]
        float SystemCpuUsage();

        /// <summary>Method that gets the name of the machine engine is running on</summary>
        /// <remarks>Method that gets the name of the machine engine is running on</remarks>
        [OperationContract]
        string SystemMachineName();

        /// <summary>Method that gets engine memory usage</summary>
        /// <remarks>Method that gets engine memory usage</remarks>
        [OperationContract]
        Int64 SystemPhysicalMemory();

        /// <summary>Method that gets the processor time</summary>
        /// <remarks>Method that gets the processor time</remarks>
        [OperationContract]
        TimeSpan SystemProcessorTime();

        /// <summary>Method that gets the number of threads being used by the engine</summary>
        /// <remarks>Method that gets the number of threads being used by the engine</remarks>
        [OperationContract]
        Int32 SystemThreadCount();
        #endregion

        #region trigger management
        /// <summary>Method that returns the number of triggers in the queue</summary>
        /// <remarks>Method that returns the number of triggers in the queue</remarks>
        [OperationContract]
        Int32 TriggerCount();

        /// <summary>Method that deletes a trigger from the queue</summary>
        /// <remarks>Method that deletes a trigger from the queue</remarks>
        [OperationContract]
        bool TriggerDelete(string theTrigger);

        /// <summary>Method that purges the trigger queue</summary>
        /// <remarks>Method that purges the trigger queue</remarks>
        [OperationContract]
        bool TriggerPurge();

        /// <summary>Method that arms a trigger with script name and runtime settings</summary>
        /// <remarks>Method that arms a trigger with script name and runtime settings</remarks>
        [OperationContract]
        bool TriggerRunScript(string theScript, int theRuntime, string theTrigger);

        /// <summary>Method that fires a named trigger from queue</summary>
        /// <remarks>Method that fires a named trigger from queue</remarks>
        [OperationContract]
        bool TriggerSend(string theTrigger);
        #endregion
        }
    }

namespace FenroVik.ScriptBox.SBapi
    {
    /// <remarks>Default COM interfaces of the SB_ classes</remarks>
    public interface ISetting
        {
        }

    /// <summary>
    /// Like ISetting, this declares no members, so implementing it adds no obligation to a class.
    /// Any member added here must then be supplied by every class that names it.
    /// </summary>
    public interface IScriptSetting
        {
        }

    /// <summary>
    /// This declares no members. Code that casts to ISystem gets nothing callable through it beyond
    /// what object already offers.
    /// </summary>
    public interface ISystem
        {
        }

    /// <summary>
    /// This declares no members and is kept separate from IRemoteService, so it carries none of
    /// that contract's service attributes or protection level.
    /// </summary>
    public interface ITrigger
        {
        }
    }
