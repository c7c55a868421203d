using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// ScriptBox WCF client interface class.
    /// </summary>
    public static class InterfaceClient
    {
        /// <summary>
        /// Shared by every failure path in this class, so that only one thread at a time aborts a
        /// proxy, sets the status fields and writes the exception log.
        /// </summary>
        private static volatile object objLock = new object();

        /// <summary>
        /// Aborts the failed proxy, records the status for the subsystem chosen by location and
        /// logs the exception. If the lock cannot be taken within 5000 ms nothing is aborted or
        /// recorded, and the caller still returns its default result.
        /// </summary>
        private static void HandleWcfError(IRemoteService proxy, string methodName, string status, Exception ex, string location)
        {
            // Starts as true so that the finally block does not call Monitor.Exit when TryEnter
            // was never reached or returned false, which would throw SynchronizationLockException.
            bool timeOut = true;
            try
            {
                try
                {
                    // Waits at most 5000 ms for the lock. A true timeOut means the lock is not
                    // held and the whole handling step is skipped.
                    timeOut = !Monitor.TryEnter(objLock, 5000);

                    // Proxy can still be null here when the failure came from reading the setting
                    // or from creating the service; there is then nothing to abort.
                    if (!timeOut)
                    {
                        // Detect unexpected termination condition of client connector.
                        if (proxy != null)
                        {
                            ((ICommunicationObject)proxy).Abort();
                        }

                        // Update the status message.
                        SetStatus(location, status);

                        // Log the error.
                        FileIO.SystemExceptionLog(methodName, ex);
                    }
                }
                catch (Exception)
                {
                    // Log the error.
                    FileIO.SystemExceptionLog(methodName, ex);
                }
            }
            finally
            {
                // Releases the lock only when TryEnter succeeded, which keeps every Enter paired
                // with exactly one Exit.
                if (!timeOut)
                {
                    Monitor.Exit(objLock);
                }
            }
        }

        /// <summary>
        /// Records the status of a call for the local ScriptBox subsystem when location is C._local,
        /// else for the remote one.
        /// </summary>
        private static void SetStatus(string location, string status)
        {
            if (location == C._local)
            {
                CacheApplication.LocalMsgBusStatus = status;
            }
            else
            {
                CacheApplication.RemoteMsgBusStatus = status;
            }
        }

        /// <summary>
        /// A WCF client interface function to manage the remote console.
        /// </summary>
        /// <param name="theFunction">a WCF function [ADD].</param>
        /// <param name="theName">name of a console message.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static void WcfConsole(string theFunction, string theName, string location)
        {
            // Stays null until CreateWcfService returns; HandleWcfError then aborts nothing.
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                // This is an exact, case-sensitive match, so any other value, null included,
                // selects the remote subsystem. The WcfSystem methods lower-case the value first.
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                // An empty configured path skips the call but still falls through to setting the
                // status to OK. A null path throws and is reported as an interface error.
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    // Function names that are not recognised do nothing and are still treated as
                    // success.
                    if (theFunction == C.Add)
                    {
                        proxy.ConsoleAdd(theName);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                // Catch order matters, because the specific WCF exceptions must come before the
                // general Exception handler or they would never be reached.
                HandleWcfError(proxy, C._function, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._function, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._function, C.InterfaceErr, ex, location);
            }
        }

        /// <summary>
        /// A WCF client interface function to manage the message bus.
        /// </summary>
        /// <param name="theFunction">a WCF function [ADD|PURGE].</param>
        /// <param name="theMessage">the message to send.</param>
        /// <param name="remoteMsg">false for Local subsystem or true for Remote subsystem.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfMessage(string theFunction, string theMessage, bool remoteMsg, string location)
        {
            // Returned unchanged on any failure, so a false result cannot tell a refusal by the
            // service apart from a communication error.
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Add)
                    {
                        // The remoteMsg flag is passed straight through to the service, and
                        // location alone decides which endpoint is called.
                        result = proxy.MessageAdd(theMessage, remoteMsg);
                    }
                    else if (theFunction == C.Purge)
                    {
                        result = proxy.MessagesPurge();
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._messageAdd, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._messageAdd, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._messageAdd, C.InterfaceErr, ex, location);
            }

            // False means the service refused, the path is not configured, the function name is
            // not recognised, or a failure was logged.
            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the private scripts.
        /// </summary>
        /// <param name="theFunction">a WCF function [EXISTS|KILL|NEW|PUT|RUN|UPDATE].</param>
        /// <param name="theFile">name of script file to manage.</param>
        /// <param name="runtime">remaining runtime allocation in seconds. (Default is '0' -> Full 24hr).</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfScript(string theFunction, string theFile, int runtime, string location)
        {
            // Stays false for an empty path or an unknown function name, but those cases still
            // report OK status.
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.DeleteFile)
                    {
                        result = proxy.FileDelete(theFile);
                    }
                    else if (theFunction == C.Exists)
                    {
                        result = proxy.FileExists(theFile);
                    }
                    else if (theFunction == C.IsRunning)
                    {
                        result = proxy.IsRunning(theFile);
                    }
                    else if (theFunction == C.Kill)
                    {
                        result = proxy.KillScript(theFile);
                    }
                    else if (theFunction == C.New)
                    {
                        result = proxy.NewScript(theFile);
                    }
                    else if (theFunction == C.Run)
                    {
                        result = proxy.RunScript(theFile, runtime);
                    }
                    else if (theFunction == C.Update)
                    {
                        result = proxy.UpdateScript(theFile);
                    }
                    // Reliable script put algorithm.
                    else if (theFunction == C.Put)
                    {
                        // Check if the script file exists on the ScriptBox server.
                        bool operating = proxy.FileExists(theFile);
                        // If the delete returns false, no upload takes place and the result stays
                        // false.
                        if (operating == true)
                        {
                            // Delete the script file from ScriptBox server.
                            operating = proxy.FileDelete(theFile);
                        }
                        else
                        {
                            // When no copy exists there is nothing to delete, so the upload goes
                            // ahead.
                            operating = true;
                        }
                        if (operating == true)
                        {
                            // theFile serves both as the local path that is read here and as the
                            // name sent to the server, so a path with directories also sends those
                            // directories to the server.
                            using (FileStream fs = new FileStream(theFile, FileMode.Open, FileAccess.Read))
                            using (StreamReader sr = new StreamReader(fs))
                            {
                                String line;
                                // ReadLine removes line endings, so each line is sent without
                                // them. An empty file produces no FileAppend calls but still
                                // returns true.
                                while ((line = sr.ReadLine()) != null)
                                {
                                    // Send the full file as individual lines to the assigned management channel.
                                    proxy.FileAppend(theFile, line);
                                }
                            }
                            // This is set once all lines have been sent. The return values of
                            // FileAppend are not checked.
                            result = true;
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._script, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._script, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._script, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the private script settings.
        /// </summary>
        /// <param name="theFunction">a WCF function [GET].</param>
        /// <param name="theScript">name of a private script.</param>
        /// <param name="theName">name of a setting.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static string WcfScriptSetting(string theFunction, string theScript, string theName, string location)
        {
            // Empty on failure, so callers cannot tell a missing setting from an unreachable
            // service.
            string result = string.Empty;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Get)
                    {
                        result = proxy.ScriptSettingGet(theScript, theName);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._scriptSettingGet, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._scriptSettingGet, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._scriptSettingGet, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the private script settings.
        /// </summary>
        /// <param name="theFunction">a WCF function [ADD|DELETE|PURGE].</param>
        /// <param name="theScript">name of a private script.</param>
        /// <param name="theName">name of a setting.</param>
        /// <param name="theSetting">value of a setting for ADD.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfScriptSetting2(string theFunction, string theScript, string theName, string theSetting, string location)
        {
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Add)
                    {
                        result = proxy.ScriptSettingAdd(theScript, theName, theSetting);
                    }
                    else if (theFunction == C.Delete)
                    {
                        result = proxy.ScriptSettingDelete(theScript, theName);
                    }
                    else if (theFunction == C.Purge)
                    {
                        result = proxy.ScriptSettingPurge(theScript);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._scriptSetting, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._scriptSetting, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._scriptSetting, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the private script settings.
        /// </summary>
        /// <param name="theFunction">a WCF function [LIST].</param>
        /// <param name="theScript">name of a private script.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static Collection<string> WcfScriptSetting3(string theFunction, string theScript, string location)
        {
            // Callers get an empty collection rather than null on failure or for an unknown
            // function name. Whatever the service returns replaces it as it stands.
            Collection<string> result = new Collection<string>();
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.List)
                    {
                        result = proxy.GetScriptSettingList(theScript);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._scriptSettingList, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._scriptSettingList, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._scriptSettingList, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the public scripting environment settings.
        /// </summary>
        /// <param name="theFunction">a WCF function [GET].</param>
        /// <param name="theName">name of a setting.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static string WcfSetting(string theFunction, string theName, string location)
        {
            // Empty is returned both when the setting is absent and when the call fails.
            string result = string.Empty;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Get)
                    {
                        result = proxy.SettingGet(theName);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._scriptBoxSettingGet, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._scriptBoxSettingGet, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._scriptBoxSettingGet, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the public scripting environment settings.
        /// </summary>
        /// <param name="theFunction">a WCF function [ADD|DELETE].</param>
        /// <param name="theName">name of a setting.</param>
        /// <param name="theSetting">value of a setting for ADD.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfSetting2(string theFunction, string theName, string theSetting, string location)
        {
            // False on failure or when the function name is not recognised.
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Add)
                    {
                        result = proxy.SettingAdd(theName, theSetting);
                    }
                    else if (theFunction == C.Delete)
                    {
                        result = proxy.SettingDelete(theName);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._scriptBoxSetting, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._scriptBoxSetting, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._scriptBoxSetting, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [TCOUNT].</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static int WcfSystem(string theFunction, string location)
        {
            // Zero is ambiguous, because it is returned both on failure and as a real count.
            int result = 0;
            IRemoteService proxy = null;

            try
            {
                // With a null location no call is made, yet the status is still set to OK and 0 is
                // returned. In the methods without this check, null selects the remote path.
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    // Lower-casing makes the match case-insensitive, but it uses the current
                    // culture, so culture-specific casing rules can affect the result. The other
                    // methods compare the value exactly.
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.ThreadCount)
                        {
                            result = proxy.SystemThreadCount();
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._threadCount, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._threadCount, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._threadCount, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [CLOSE|LOG].</param>
        /// <param name="fileName">name of a logfile for the LOG function.</param>
        /// <param name="theMessage">content of a log entry for the LOG function.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfSystem2(string theFunction, string fileName, string theMessage, string location)
        {
            // False on failure or for a null location.
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.Close)
                        {
                            result = proxy.SystemClose();
                        }
                        else if (theFunction == C.Log)
                        {
                            result = proxy.SystemAppendLog(fileName, theMessage);
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._logClose, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._logClose, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._logClose, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [MSG|SETTIINGLIST|SCRIPTLIST|ASSMBLIST].</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static Collection<string> WcfSystem3(string theFunction, string location)
        {
            // Empty on failure. The documented names and the C constants checked below are matched
            // exactly.
            Collection<string> result = new Collection<string>();
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.AssemblyList)
                    {
                        result = proxy.GetAssemblyList();
                    }
                    else if (theFunction == C.MessageList)
                    {
                        result = proxy.GetMessageList();
                    }
                    else if (theFunction == C.SettingList)
                    {
                        result = proxy.GetSettingList();
                    }
                    else if (theFunction == C.ScriptList)
                    {
                        result = proxy.GetScriptList();
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._logList, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._logList, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._logList, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static float WcfSystem4(string theFunction, string location)
        {
            // Zero is returned on failure, when the location is null, or when the function name
            // does not match C.CpuUsage.
            float result = 0;
            IRemoteService proxy = null;

            try
            {
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.CpuUsage)
                        {
                            result = proxy.SystemCpuUsage();
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._systemCpu, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._systemCpu, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._systemCpu, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [MACHINE].</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static string WcfSystem5(string theFunction, string location)
        {
            // Empty on failure or when the location is null.
            string result = string.Empty;
            IRemoteService proxy = null;

            try
            {
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.Machine)
                        {
                            result = proxy.SystemMachineName();
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._systemMachine, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._systemMachine, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._systemMachine, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [MEMORY].</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static long WcfSystem6(string theFunction, string location)
        {
            // Zero is returned on failure or when the location is null.
            long result = 0;
            IRemoteService proxy = null;

            try
            {
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.Memory)
                        {
                            result = proxy.SystemPhysicalMemory();
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._systemMemory, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._systemMemory, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._systemMemory, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface  function to manage the remote system.
        /// </summary>
        /// <param name="theFunction">a WCF function [PROCESSOR].</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static TimeSpan WcfSystem7(string theFunction, string location)
        {
            // A zero TimeSpan is returned on failure or when the location is null.
            TimeSpan result = new TimeSpan(0);
            IRemoteService proxy = null;

            try
            {
                if (location != null)
                {
                    // Create the WCF service connection on the correct context path.
                    string remote_path;
                    if (location.ToLower(CultureInfo.CurrentCulture) == C._local)
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                    }
                    else
                    {
                        remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                    }
                    if (remote_path.Length > 0)
                    {
                        proxy = RemoteWcf.CreateWcfService(remote_path);

                        if (theFunction == C.Processor)
                        {
                            result = proxy.SystemProcessorTime();
                        }
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._systemProcessor, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._systemProcessor, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._systemProcessor, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote ScriptBox triggers.
        /// </summary>
        /// <param name="theFunction">a WCF function.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static int WcfTrigger(string theFunction, string location)
        {
            // Zero is returned on failure or when the function name does not match C.TriggerCount.
            int result = 0;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.TriggerCount)
                    {
                        result = proxy.TriggerCount();
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._triggerCount, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._triggerCount, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._triggerCount, C.InterfaceErr, ex, location);
            }

            return result;
        }

        /// <summary>
        /// A WCF client interface function to manage the remote ScriptBox triggers.
        /// </summary>
        /// <param name="theFunction">a WCF function [DELETE|PURGE|RUN].</param>
        /// <param name="theScript">the name of the current script.</param>
        /// <param name="theRuntime">the remaining runtime allocated to the current script.</param>
        /// <param name="theTrigger">name of a trigger to DELETE or RUN.</param>
        /// <param name="location">location of your ScriptBox subsystem. Omit or use 'loc_local' for local or 'loc_remote' for remote subsystem.</param>
        public static bool WcfTrigger2(string theFunction, string theScript, int theRuntime, string theTrigger, string location)
        {
            // False on failure or when the function name is not recognised.
            bool result = false;
            IRemoteService proxy = null;

            try
            {
                // Create the WCF service connection on the correct context path.
                string remote_path;
                if (location == C._local)
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
                }
                else
                {
                    remote_path = CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus);
                }
                if (remote_path.Length > 0)
                {
                    proxy = RemoteWcf.CreateWcfService(remote_path);

                    if (theFunction == C.Delete)
                    {
                        result = proxy.TriggerDelete(theTrigger);
                    }
                    else if (theFunction == C.Purge)
                    {
                        result = proxy.TriggerPurge();
                    }
                    else if (theFunction == C.Run)
                    {
                        // Only the Run function uses the script name and runtime. The other
                        // functions ignore them.
                        result = proxy.TriggerRunScript(theScript, theRuntime, theTrigger);
                    }
                    else if (theFunction == C.Send)
                    {
                        // Send is handled here as well as the documented functions.
                        result = proxy.TriggerSend(theTrigger);
                    }
                }

                // Update the status message.
                SetStatus(location, C.OK);
            }
            catch (CommunicationException ex)
            {
                HandleWcfError(proxy, C._triggerProxy, C.CommsErr, ex, location);
            }
            catch (TimeoutException ex)
            {
                HandleWcfError(proxy, C._triggerProxy, C.TimedOut, ex, location);
            }
            catch (Exception ex)
            {
                HandleWcfError(proxy, C._triggerProxy, C.InterfaceErr, ex, location);
            }

            return result;
        }
    }

    /// <summary>
    /// ScriptBox assembly loader marshaling class.
    /// </summary>
    public class Loader : MarshalByRefObject
    {
        /// <summary>
        /// Loads assemblyFile and creates typeName through a public instance constructor that
        /// matches constructArgs. Because this class derives from MarshalByRefObject, it can be
        /// called from another AppDomain, so the new object is created in the domain that hosts the
        /// Loader.
        /// </summary>
        public IRemoteInterface Create(string assemblyFile, string typeName, object[] constructArgs)
        {
            // ignoreCase is false, so typeName must match exactly. The cast throws
            // InvalidCastException if the type does not implement IRemoteInterface.
            return (IRemoteInterface)Activator.CreateInstanceFrom(assemblyFile, typeName, false, BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance, null, constructArgs, null, null).Unwrap();
        }
    }
}
