#region Using directives

using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

#endregion

namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// Script Box trigger methods.
    ///
    /// <para>Type: <see cref="Class">Class</see></para>
    /// <para>Namespace: <see cref="FenroVik.ScriptBox.SBapi">FenroVik.ScriptBox.SBapi</see></para>
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComDefaultInterface(typeof(ITrigger))]
    [PermissionSet(SecurityAction.Demand,
        XML = "<PermissionSet class=\"System.Security.PermissionSet\"\r\n               version=\"1\"\r\n               Unrestricted=\"true\"/>\r\n")]
    public static class SB_Trigger
    {
        /// <summary>
        /// The trigger lock is separate from the system and setting locks, so scheduling runs
        /// alongside host queries.
        /// </summary>
        private static volatile object mutex = new object();

        /// <summary>
        /// Retrieve the queue count of triggers.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns 0 on error zero or more otherwise.
        /// </returns>
        public static int Count(string location)
        {
            bool isValid = false;
            int result = 0;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckChannel(location))
                        {
                            // Returns 0 on a timeout or rejected input, which looks the same as an
                            // empty queue.
                            result = InterfaceClient.WcfTrigger(
                                "Count", location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Trigger.Count", error);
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
        /// Delete a specific trigger.
        /// </summary>
        /// <param name="theTrigger">
        /// Unique trigger name of the trigger to be deleted.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the trigger was deleted; false otherwise.
        /// </returns>
        public static bool Delete(string theTrigger, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theTrigger, 200))
                        {
                            if (Validation.CheckChannel(location))
                            {
                                // All trigger operations go through WcfTrigger2 with a fixed
                                // argument order: operation, script, runtime, trigger, location.
                                // Delete leaves the script empty and the runtime at 0 and
                                // identifies the target only by trigger name.
                                result = InterfaceClient.WcfTrigger2(
                                    "Delete",
                                    string.Empty,
                                    0,
                                    theTrigger,
                                    location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Trigger.Delete", error);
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
        /// Delete all triggers for the monitor environment.
        /// </summary>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns true if the triggers were deleted; false otherwise.
        /// </returns>
        public static bool Purge(string location)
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
                            // Purge sends empty script and trigger names with runtime 0, so the
                            // service decides which triggers to remove.
                            result = InterfaceClient.WcfTrigger2(
                                "Purge",
                                string.Empty,
                                0,
                                string.Empty,
                                location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Trigger.Purge", error);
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
        /// Schedule a script to execute.
        /// </summary>
        /// <param name="theScript">
        /// Script name.
        /// </param>
        /// <param name="theRuntime">
        /// script execution delay time in milliseconds. the timer starts when the
        /// monitor environment processes the script. Typical use for the runtime
        /// argument is to stage the execution of settings: the initial script runtime
        /// is zero for immediate execution, and the following script runtimes are greater
        /// than zero to delay execution.
        /// </param>
        /// <param name="theTrigger">
        /// Unique trigger name.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the trigger was delivered; false otherwise.
        /// </returns>
        public static bool RunScript(string theScript, int theRuntime, string theTrigger, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theScript, 200))
                        {
                            // The runtime must lie within 0 to 9999 ms, so the longest delay is
                            // just under 10 seconds. For example, 10000 is rejected and the method
                            // returns false without sending anything.
                            if (Validation.CheckInt(theRuntime, 0, 9999))
                            {
                                // The trigger name is checked after the script and runtime, so a
                                // rejected script or runtime stops the call before the trigger is
                                // examined.
                                if (Validation.CheckString(theTrigger, 200))
                                {
                                    if (Validation.CheckChannel(location))
                                    {
                                        // A true result means the trigger was delivered. The delay
                                        // starts when the host processes it, not when this call
                                        // returns.
                                        result = InterfaceClient.WcfTrigger2(
                                            "RunScript",
                                            theScript,
                                            theRuntime,
                                            theTrigger,
                                            location.ToLower(CultureInfo.CurrentCulture));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Trigger.RunScript", error);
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
        /// Schedule a running script to execute.
        /// </summary>
        /// <param name="theTrigger">
        /// Unique trigger name.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug".
        /// </param>
        /// <returns>
        /// Returns true if the trigger was delivered; false otherwise.
        /// </returns>
        public static bool Send(string theTrigger, string location)
        {
            bool isValid = false;
            bool result = false;

            try
            {
                if (Monitor.TryEnter(mutex, 5000))
                {
                    if (!isValid)
                    {
                        if (Validation.CheckString(theTrigger, 200))
                        {
                            if (Validation.CheckChannel(location))
                            {
                                // Send uses the same call as RunScript but with no script name and
                                // a zero runtime. Only the trigger name selects which running
                                // script is signalled.
                                result = InterfaceClient.WcfTrigger2(
                                    "Send",
                                    string.Empty,
                                    0,
                                    theTrigger,
                                    location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                FileIO.SystemExceptionLog("ScriptBox.Trigger.Send", error);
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
