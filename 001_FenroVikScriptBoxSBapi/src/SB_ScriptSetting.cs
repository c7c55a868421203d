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
    /// Script compiled in memory setting methods.
    ///
    /// <para>Type: <see cref="Class">Class</see></para>
    /// <para>Namespace: <see cref="FenroVik.ScriptBox.SBapi">FenroVik.ScriptBox.SBapi</see></para>
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComDefaultInterface(typeof(IScriptSetting))]
    [PermissionSet(SecurityAction.Demand,
        XML = "<PermissionSet class=\"System.Security.PermissionSet\"\r\n               version=\"1\"\r\n               Unrestricted=\"true\"/>\r\n")]
    public static class SB_ScriptSetting
    {
        /// <summary>
        /// Each class has its own lock object, so calls in this class are serialized against each
        /// other but never against calls in the other SB_ classes.
        /// </summary>
        private static volatile object mutex = new object();

        /// <summary>
        /// Delete a setting from memory based on the script name.
        /// </summary>
        /// <param name="theName">
        /// Name of the setting to delete.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the setting Was deleted; false otherwise.
        /// </returns>
        public static bool Delete(string theName, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                // Waits at most 5000 ms for the lock. On timeout nothing is sent and the method
                // returns false, the same as a rejected input, so a false result does not show
                // which of the two happened.
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        // The name is checked against a limit of 200 before it is forwarded. If
                        // the check fails, no call is made and false is returned.
                        if (Validation.CheckString(theName, 200))
                        {
                            // The location is validated before it is lowercased below, so a
                            // location that fails the check is never passed to ToLower.
                            if (Validation.CheckChannel(location))
                            {
                                // The calling thread's name is sent as the second argument, so
                                // scripts running on differently named threads reach the service
                                // with different identities. An empty string stands in for the
                                // value, which a delete does not need.
                                result = InterfaceClient.WcfScriptSetting2(
                                    "Delete",
                                    Thread.CurrentThread.Name,
                                    theName,
                                    string.Empty,
                                    location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // The error is logged under the operation's name and then rethrown with its
                // original stack, so callers still see the exception. An empty or false result
                // therefore means a timeout or rejected input, never a thrown error.
                FileIO.SystemExceptionLog("ScriptBox.Setting.Delete", error);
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
        /// Retrieve a collection of setting names for a script.
        /// </summary>
        /// <param name="theScript">
        /// Script name the settings belong to.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns the setting collection; the collection is empty on error.
        /// </returns>
        public static Collection<string> GetSettingList(string theScript, string location)
        {
            bool isValid = false;
            // Starts as an empty collection rather than null, so a timeout or rejected input
            // returns an empty list that callers can enumerate without a null check.
            Collection<string> result = new Collection<string>();

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theScript, 200))
                        {
                            if (Validation.CheckChannel(location))
                            {
                                // Unlike the other calls here, no thread name is passed; only the
                                // script name and location go to the service.
                                result = InterfaceClient.WcfScriptSetting3(
                                    "GetSettingList",
                                    theScript,
                                    location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Setting.GetSettingList", error);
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
        /// Delete all settings for this monitor environment.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the settings Was deleted; false otherwise.
        /// </returns>
        public static bool Purge(string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                // Purge takes only a location. No name is validated, and both the name and value
                // slots are sent empty.
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            // The thread name is still sent, so the service can limit the purge to
                            // the caller's identity. Which settings are removed is decided by the
                            // service.
                            result = InterfaceClient.WcfScriptSetting2(
                                "Purge",
                                Thread.CurrentThread.Name,
                                string.Empty,
                                string.Empty,
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Setting.Purge", error);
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
        /// Retrieve a setting from memory based on the setting name.
        /// </summary>
        /// <param name="theSetting">
        /// setting name.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns empty on error; setting value otherwise.
        /// </returns>
        public static string Receive(string theSetting, string location)
        {
            bool isValid = false;
            // Starts as string.Empty, so a timeout or rejected input cannot be told apart from a
            // stored empty value.
            string result = string.Empty;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theSetting, 200))
                        {
                            if (Validation.CheckChannel(location))
                            {
                                result = InterfaceClient.WcfScriptSetting(
                                    "Receive",
                                    Thread.CurrentThread.Name,
                                    theSetting,
                                    location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Setting.Receive", error);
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
        /// Send a setting to memory.
        /// </summary>
        /// <param name="theName">
        /// Setting name.
        /// </param>
        /// <param name="theValue">
        /// setting value.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the setting WAS enqueued; false otherwise.
        /// </returns>
        public static bool Send(string theName, string theValue, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theName, 200))
                        {
                            // The value has the same 200 limit as the name. A longer value is
                            // rejected before any call, and the method returns false.
                            if (Validation.CheckString(theValue, 200))
                            {
                                if (Validation.CheckChannel(location))
                                {
                                    result = InterfaceClient.WcfScriptSetting2(
                                        "Send",
                                        Thread.CurrentThread.Name,
                                        theName,
                                        theValue,
                                        location.ToLower(CultureInfo.CurrentCulture));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Setting.Send", error);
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
