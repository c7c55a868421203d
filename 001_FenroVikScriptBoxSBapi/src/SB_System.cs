#region Using directives

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

#endregion

namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// Script Box system methods.
    ///
    /// <para>Type: <see cref="Class">Class</see></para>
    /// <para>Namespace: <see cref="FenroVik.ScriptBox.SBapi">FenroVik.ScriptBox.SBapi</see></para>
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComDefaultInterface(typeof(ISystem))]
    [PermissionSet(SecurityAction.Demand,
        XML = "<PermissionSet class=\"System.Security.PermissionSet\"\r\n               version=\"1\"\r\n               Unrestricted=\"true\"/>\r\n")]
    public static class SB_System
    {
        /// <summary>
        /// One lock covers every method in this class. A slow host query delays every other system
        /// call for up to 5000 ms.
        /// </summary>
        private static volatile object mutex = new object();

        /// <summary>
        /// Save a message to a log file.
        /// </summary>
        /// <param name="theFile">
        /// the log file name.
        /// </param>
        /// <param name="theMessage">
        /// the log message.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the log file was saved; false otherwise.
        /// </returns>
        public static bool AppendLog(string theFile, string theMessage, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theFile, 200))
                        {
                            // The message has a limit of 200, so a longer log line is rejected and
                            // returns false rather than being truncated.
                            if (Validation.CheckString(theMessage, 200))
                            {
                                if (Validation.CheckChannel(location))
                                {
                                    result = InterfaceClient.WcfSystem2(
                                        "AppendLog",
                                        theFile,
                                        theMessage,
                                        location.ToLower(CultureInfo.CurrentCulture));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.AppendLog", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Close a background instance of the monitorEngine.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the close command WAS successfully enqueued; false
        /// otherwise.
        /// </returns>
        public static bool Close(string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            // Close sends no payload. A true result means the command was
                            // delivered, not that the host has finished shutting down.
                            result = InterfaceClient.WcfSystem2(
                                "Close", 
                                string.Empty,
                                string.Empty,
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.Close", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Close the remote channels.
        /// </summary>
        /// <returns>
        /// Returns true on success; false otherwise.
        /// </returns>
        public static bool CloseRemoteChannel()
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        // Closing points the remote bus setting back at the local bus value. The
                        // local cache is updated first, then the same pair is sent to the service.
                        CacheScriptBoxSetting.Add(
                            CacheApplication.RemoteMsgBus, CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus));

                        // The target is always "scriptbox", whatever channel the caller is using.
                        // The local bus value is read from the cache a second time here, so both
                        // reads must give the same value for the cache and the service to match.
                        result =
                            InterfaceClient.WcfSetting2(
                                "Send",
                                CacheApplication.RemoteMsgBus,
                                CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus),
                                "scriptbox");
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.CloseRemoteChannel", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current cpu usage percentage.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns the cpu usage percentage does not contain a percent sign.
        /// </returns>
        public static float CpuUsage(string location)
        {
            bool isValid = false;
            // 0 is returned on timeout or rejected input, which cannot be told apart from a real
            // reading of zero.
            float result = 0;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem4(
                                "CpuUsage", location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.CpuUsage", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current name of the machine.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns the machine name as a string.
        /// </returns>
        public static string MachineName(string location)
        {
            bool isValid = false;
            string result = string.Empty;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem5(
                                "MachineName", location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.MachineName", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current amount of memory installed.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns the amount of memory installed as a whole value.
        /// </returns>
        public static long PhysicalMemory(string location)
        {
            bool isValid = false;
            // 0 stands for a timeout or rejected input.
            long result = 0;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem6(
                                "PhysicalMemory", location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.PhysicalMemory", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current processor time.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns the processor time as a TimeSpan; zero on error.
        /// </returns>
        public static TimeSpan ProcessorTime(string location)
        {
            bool isValid = false;
            // The default TimeSpan is zero, which is what a timeout or rejected input returns.
            TimeSpan result = new TimeSpan();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            TimeSpan value = InterfaceClient.WcfSystem7(
                                "ProcessorTime", location.ToLower(CultureInfo.CurrentCulture));

                            // isValid is false at this point, so value is always copied into
                            // result.
                            if (!isValid) result = value;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.ProcessorTime", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the currently loaded script assemblies.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns a collection of assembly script names; the collection
        /// is empty on error.
        /// </returns>
        public static Collection<string> GetAssemblyList(string location)
        {
            bool isValid = false;
            Collection<string> result = new Collection<string>();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            // The three list queries share WcfSystem3 and differ only in the
                            // operation string passed to it.
                            result = InterfaceClient.WcfSystem3(
                                "GetAssemblyList",
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.GetAssemblyList", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current messages.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns a collection of messages; the collection is empty on error.
        /// </returns>
        public static Collection<string> GetMessageList(string location)
        {
            bool isValid = false;
            Collection<string> result = new Collection<string>();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem3(
                                "GetMessageList",
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.GetMessageList", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current dispatch scripts.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns a collection of script names; the collection is empty on error.
        /// </returns>
        public static Collection<string> GetScriptList(string location)
        {
            bool isValid = false;
            Collection<string> result = new Collection<string>();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem3(
                                "GetScriptList",
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.GetScriptList", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the current dispatch settings.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns a collection of setting names; the collection is empty on error.
        /// </returns>
        public static Collection<string> GetSettingList(string location)
        {
            bool isValid = false;
            Collection<string> result = new Collection<string>();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            // Unlike SB_ScriptSetting.GetSettingList, no script name is passed, so
                            // the service returns settings for the whole host.
                            result = InterfaceClient.WcfSystem3(
                                "GetSettingList",
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.GetSettingList", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Open the remote channels.
        /// </summary>
        /// <param name="channelName">
        /// Channel queue name, for example, "ScriptBoxClient", or "ScriptBoxClient.Debug".
        /// </param>
        /// <returns>
        /// Returns true on success; false otherwise.
        /// </returns>
        public static bool OpenRemoteChannel(string channelName)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        // The channel name is checked only by length. It is not passed to
                        // CheckChannel, because it names the channel to open rather than a
                        // location to send to.
                        if (Validation.CheckString(channelName, 200))
                        {
                            // The remote bus name is cached locally first, then sent to the
                            // "scriptbox" settings store so the service uses the same value.
                            CacheScriptBoxSetting.Add(CacheApplication.RemoteMsgBus, channelName);
                            result = InterfaceClient.WcfSetting2("Send", CacheApplication.RemoteMsgBus, channelName, "scriptbox");
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.OpenRemoteChannel", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }

        /// <summary>
        /// Get the number of dispatch scripts.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns number of dispatch scripts on success; 0 otherwise.
        /// </returns>
        public static int ScriptCount(string location)
        {
            bool isValid = false;
            // 0 stands for both "no scripts" and a timeout or rejected input.
            int result = 0;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            result = InterfaceClient.WcfSystem(
                                "ScriptCount", location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.System.ScriptCount", error);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(mutex))
                {
                    Monitor.Exit(mutex);
                }
            }

            return result;
        }
    }
}
