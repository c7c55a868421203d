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
    /// Script Box setting methods.
    ///
    /// <para>Type: <see cref="Class">Class</see></para>
    /// <para>Namespace: <see cref="FenroVik.ScriptBox.SBapi">FenroVik.ScriptBox.SBapi</see></para>
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComDefaultInterface(typeof(ISetting))]
    [PermissionSet(SecurityAction.Demand,
        XML = "<PermissionSet class=\"System.Security.PermissionSet\"\r\n               version=\"1\"\r\n               Unrestricted=\"true\"/>\r\n")]
    public static class SB_Setting
    {
        /// <summary>
        /// This lock is separate from SB_ScriptSetting's, so a global setting and a script setting
        /// can be written at the same time.
        /// </summary>
        private static volatile object mutex = new object();

        /// <summary>
        /// Delete a setting from memory based on the setting name.
        /// </summary>
        /// <param name="theName">
        /// Setting name.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the setting was deleted; false otherwise.
        /// </returns>
        public static bool Delete(string theName, string location)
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
                            if (Validation.CheckChannel(location))
                            {
                                // Only the plain "scriptbox" location mirrors changes into the
                                // local cache. "scriptbox.debug" and remote locations change only
                                // the service.
                                if (location.ToLower(CultureInfo.InvariantCulture) == "scriptbox")
                                {
                                    // The cache entry is removed before the service call. If the
                                    // call then returns false or throws, the local cache and the
                                    // service no longer match.
                                    CacheScriptBoxSetting.Remove(theName);
                                }

                                result = InterfaceClient.WcfSetting2(
                                    "Delete",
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
        /// Retrieve a setting from memory.
        /// </summary>
        /// <param name="theSetting">
        /// Setting name.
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
                                // Receive always asks the service and never reads the local cache,
                                // even for "scriptbox".
                                result = InterfaceClient.WcfSetting(
                                    "Receive",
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
        /// Save a setting to memory.
        /// </summary>
        /// <param name="theName">
        /// Setting name.
        /// </param>
        /// <param name="theValue">
        /// Setting value.
        /// </param>
        /// <param name="location">
        /// Channel queue location. This can be a remote channel queue, default
        /// "ScriptBox" or "ScriptBox.Debug"
        /// </param>
        /// <returns>
        /// Returns true if the setting is saved; false otherwise.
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
                            if (Validation.CheckString(theValue, 200))
                            {
                                if (Validation.CheckChannel(location))
                                {
                                    // The comparison is made after lowercasing with the invariant
                                    // culture, so "ScriptBox" and "SCRIPTBOX" both reach the
                                    // cache.
                                    if (location.ToLower(CultureInfo.InvariantCulture) == "scriptbox")
                                    {
                                        // The value is cached before the service confirms it, so a
                                        // failed send still leaves the new value in the local
                                        // cache.
                                        CacheScriptBoxSetting.Add(theName, theValue);
                                    }

                                    result = InterfaceClient.WcfSetting2(
                                        "Send",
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
