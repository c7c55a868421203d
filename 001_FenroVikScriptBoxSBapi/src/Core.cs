using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FenroVik.ScriptBox.SBapi
{
    public static class Core
    { 
        #region ' - - - < API: Core > - - - '
        
        #region ' - - - < Private Functions > - - - '
        
        /// <summary>
        /// Starts at load time so the first pass is not held back. A console start-up moves it
        /// forward by StartDelay seconds.
        /// </summary>
        private static DateTime runDelay = DateTime.Now;
        
        /// <summary>
        /// Core: Private static function that retrieves the run delay date
        /// </summary>
        /// <returns>run delay system date</returns>
        private static DateTime GetRunDelay() { return runDelay;}
        
        /// <summary>
        /// Core: Private static function that sets the run delay date
        /// </summary>
        /// <param name="theDateTime">system date</param>
        private static void SetRunDelay(DateTime theDateTime) { runDelay = theDateTime; }
        
        /// <summary>
        /// Core: Private static function that loads the trigger cache   
        /// </summary>
        private static void LoadTriggerCache()
        {
            // The trigger and script files come from the data folder; the schedule file comes from
            // the config folder.
            FileIoInternal.LoadXmlFile(CacheScriptBoxFile.TriggerFile, CacheApplication.DataFolder);
        }
        
        /// <summary>
        /// Core: Private static function that loads the schedule cache   
        /// </summary>
        private static void LoadScheduleCache()
        {
            FileIoInternal.LoadXmlFile(CacheScriptBoxFile.ScheduleFile, CacheApplication.ConfigFolder);
        }
        
        /// <summary>
        /// Core: Private static function that loads the script cache   
        /// </summary>
        private static void LoadScriptCache()
        {
            FileIoInternal.LoadXmlFile(CacheScriptBoxFile.ScriptFile, CacheApplication.DataFolder);
        }
        
        /// <summary>
        /// Core: Private static function that checks that the resource folders exist
        /// </summary>
        private static void CheckFolders()
        {
            // Missing folders are only reported to the console; nothing is created here.
            bool exists = Directory.Exists(Application.StartupPath + @"\Cache");
            if (!exists) CacheConsole.Add("Cache folder not found");

            exists = Directory.Exists(Application.StartupPath + @"\Config");
            if (!exists) CacheConsole.Add("Config folder not found");

            exists = Directory.Exists(Application.StartupPath + @"\Data");
            if (!exists) CacheConsole.Add("Data folder not found");

            exists = Directory.Exists(Application.StartupPath + @"\Logs");
            if (!exists) CacheConsole.Add("Logs folder not found");

            exists = Directory.Exists(Application.StartupPath + @"\Drop");
            if (!exists) CacheConsole.Add("Drop folder not found");

            exists = Directory.Exists(Application.StartupPath + @"\Finished");
            if (!exists) CacheConsole.Add("Finished folder not found");
        }
        
        /// <summary>
        /// Core: Private static function that copies the configuration settings into the application cache
        /// </summary>
        private static void CopyConfigSettings()
        {
            string setting = string.Empty;
            bool isValid = false;

            try
            {
                // Each setting follows one pattern. A valid stored value is copied into
                // CacheApplication. An invalid one is replaced in the store by the current
                // in-memory value, so the store gains a default entry. An exception in any
                // conversion skips every setting after it.
                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppClass);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorMsg);
                if ((isValid)) CacheApplication.Class = setting; else CacheScriptBoxSetting.Add(CacheApplication.AppClass, CacheApplication.Class);

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppCpu);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorNum);
                if ((isValid)) CacheApplication.CpuThrottle = Convert.ToInt32(setting, CultureInfo.InvariantCulture); else CacheScriptBoxSetting.Add(CacheApplication.AppCpu, CacheApplication.CpuThrottle.ToString(CultureInfo.CurrentCulture));

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppMemory);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorBool);
                if ((isValid)) CacheApplication.KeepInMemory = Convert.ToBoolean(setting, CultureInfo.InvariantCulture); else CacheScriptBoxSetting.Add(CacheApplication.AppMemory, CacheApplication.KeepInMemory.ToString(CultureInfo.CurrentCulture));

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppThreads);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorNum);
                // Under the express license MaxThreads is forced to the express cap, whatever
                // number is stored.
                if ((isValid))
                    if ((CacheApplication.License == CacheApplication.GetExpressLicense)) CacheApplication.MaxThreads = CacheApplication.GetExpressModeMaxThreads; else CacheApplication.MaxThreads = Convert.ToInt32(setting, CultureInfo.InvariantCulture);
                else CacheScriptBoxSetting.Add(CacheApplication.AppThreads, CacheApplication.MaxThreads.ToString(CultureInfo.CurrentCulture));

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppNamespace);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorMsg);
                if ((isValid)) CacheApplication.Namespace = setting; else CacheScriptBoxSetting.Add(CacheApplication.AppNamespace, CacheApplication.Namespace);

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppDelay);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorNum);
                if ((isValid)) CacheApplication.StartDelay = Convert.ToInt32(setting, CultureInfo.InvariantCulture); else CacheScriptBoxSetting.Add(CacheApplication.AppDelay, CacheApplication.StartDelay.ToString(CultureInfo.CurrentCulture));

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorMsg);
                // The message-bus value is not copied here. It is only defaulted to True when
                // invalid, and SBStartup reads it again.
                if ((!isValid)) CacheScriptBoxSetting.Add(CacheApplication.LocalMsgBus, CacheApplication.True);

                setting = CacheScriptBoxSetting.GetSetting(CacheApplication.AppLogLevel);
                isValid = Validation.ValidateSetting(setting, CacheApplication.ErrorBool);
                if ((isValid)) CacheApplication.MessageLevel = Convert.ToBoolean(setting, CultureInfo.InvariantCulture); else CacheScriptBoxSetting.Add(CacheApplication.AppLogLevel, CacheApplication.MessageLevel.ToString(CultureInfo.CurrentCulture));
            }
            catch (Exception ex)
            {
                CacheMessage.Add("An error occurred reading CPU Threshold value", true);
                FileIO.SystemExceptionLog("API_Core_copyConfigSettings()", ex);
            }
        }

        /// <summary>
        /// Core: Private static function that processes the script cache once the run delay has passed
        /// </summary>
        private static void ProcessScriptCache()
        {
            // One pass starts at most one script. It does so only when the system is active, the
            // run delay has passed, a thread slot is free and CPU usage is at or below the
            // throttle.
            if ((CacheSystem.GetSystemState == CacheApplication.SysActive))
            {
                if ((GetRunDelay() < DateTime.Now))
                {
                    if ((CacheDragAndDropFile.Count() > 0))
                    {
                        if ((CacheThreads.Count() < CacheApplication.MaxThreads))
                        {
                            if ((CoreSystem.CpuUsage() <= CacheApplication.CpuThrottle))
                            {
                                ScriptRunner runner = new ScriptRunner();
                                string[] scriptFile = new string[2];

                                // Element 0 is the script and element 1 its runtime, which is
                                // parsed with the invariant culture.
                                scriptFile = CacheDragAndDropFile.Get();
                                runner.RunThread(scriptFile[0], CacheApplication.DatetimeDisplay, Convert.ToInt32(scriptFile[1], CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    else
                    {
                        // unload the Scriptbox service remote connection if there are no scripts left to process.
                        //    - this is to insure that the remote connection is not hung during a "Kill" event    
                        if ((!RemoteServer.CheckForLocalChannel())) CacheSystem.SetKeepInMemory(false);
                    }

                    // Reset after every pass whether or not a script started, so scripts launch no
                    // faster than one per second.
                    SetRunDelay(DateTime.Now.AddSeconds(1));
                }
            }
        }
        
        #endregion
        
        #region ' - - - < Public Functions > - - - '
        
        /// <summary>
        /// Core: Public static function that runs the cache processor method on each clock tick 
        /// </summary>
        public static bool SBProcess()
        {
            AppDomain myDomain = null;
            bool isActive = true;
            try
            {
                // Order per tick: unload a finished domain, queue fired triggers, then either
                // purge the queue (stopped) or start one script. A trigger fired this tick can
                // therefore start in the same tick.
                myDomain = CacheDomainWatcher.Check();
                if ((myDomain != null))
                {
                    // A domain is unloaded only if the watcher removes it first, so the same
                    // domain is not unloaded twice.
                    if ((CacheDomainWatcher.RemoveDomain(myDomain))) AppDomain.Unload(myDomain);
                }

                // process event triggers
                if ((CacheTrigger.Count() > 0)) CacheTrigger.Process();

                // process script timers
                if ((CacheSystem.GetSystemState == CacheApplication.SysStopped))
                    CacheDragAndDropFile.Purge();
                else
                    ProcessScriptCache();

            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_Core_Process()", ex);
            }
            finally
            {
                // check for "keepinmemory" flag - if flag is false & zero threads and not "console" then flag to clock tick remove
                if ((!CacheSystem.GetKeepInMemory))
                    if ((CacheDragAndDropFile.Count() == 0))
                        if ((CacheThreads.Count() == 0 && CacheApplication.DisplayMode != CacheApplication.UsrConsoleMode)) isActive = false;
            }

            // False only when keep-in-memory is off, the queue is empty, no threads run and the
            // mode is not console. The check sits in finally, so it is made even after an
            // exception.
            return isActive;
        }

        /// <summary>
        /// Core: Public static function that processes the scriptbox engine shutdown
        /// </summary>
        public static void SBShutdown()
        {
            // Keep-in-memory and the stopped state are set first. The stopped state ends the CPU
            // sampling loop and makes SBProcess purge the queue instead of starting scripts, so no
            // new script starts while domains are purged and the server closes.
            CacheSystem.SetKeepInMemory(false);
            CacheSystem.SetSystemState(CacheApplication.SysStopped);
            CacheDragAndDropFile.Purge();
            CacheDomainWatcher.PurgeDomains();
            RemoteServer.CloseWcfServer();
        }

        /// <summary>
        /// Core: Public static function that processes the scriptbox engine start-up
        /// </summary>
        /// <param name="runType">display mode the engine runs in</param>
        public static void SBStartup(string runType)
        {
            string setting;
            try
            {
                // Set first because the express and console checks below read DisplayMode.
                CacheApplication.DisplayMode = runType;
                CacheApplication.VersionNumber = CacheApplication.AppVersion;

                LoadTriggerCache();
                LoadScriptCache();
                LoadScheduleCache();
                // Settings are copied only after the XML caches have loaded.
                CopyConfigSettings();

                // Express mode never starts the remote server.
                if ((CacheApplication.DisplayMode != CacheApplication.UsrExpressMode))
                {
                    setting = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    if ((!Validation.ValidateSetting(setting, CacheApplication.ErrorMsg)))
                    {
                        // An invalid bus setting is written back as True, but the server is not
                        // started during this start-up.
                        CacheScriptBoxSetting.Add(CacheApplication.LocalMsgBus, CacheApplication.True);
                    }
                    else
                    {
                        // load the Scriptbox service remote connection 
                        //    - insures that the remote connection is available to send scripts for processing. 
                        RemoteServer.StartRemoteServer(setting);

                        // allow a script execution delay if running in console mode
                        if ((CacheApplication.DisplayMode == CacheApplication.UsrConsoleMode)) SetRunDelay(DateTime.Now.AddSeconds(CacheApplication.StartDelay));
                    }
                }

                // apply physical resource folder checks
                CheckFolders();
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_Core_Startup()", ex);
            }

        }
        #endregion
        
        #endregion
    }
}
