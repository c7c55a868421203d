/*
 * Keeps four process-wide static caches for the SBapi program: global name/value settings,
 * name/value settings grouped by script, a system state string, and counters of live and total
 * threads. Each class guards its own data with its own private lock, taken through
 * Monitor.TryEnter with a five-second timeout. If the lock isn't obtained, or an exception is
 * caught and logged through FileIO.SystemExceptionLog, the member returns a default such as false,
 * zero, an empty string or an empty collection instead of throwing. The two setting caches are
 * lists of at most 500 entries searched linearly, and their additions and removals are reported
 * through CacheMessage.Add. Adding some settings also writes into CacheApplication or
 * CacheDragAndDropFile, and the keep-in-memory switch is read and written in CacheApplication.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Principal;


namespace FenroVik.ScriptBox.SBapi
{
    #region CacheScriptBoxSetting
    /// <summary>
    /// Provides a singleton object for caching SBapi.exe settings.
    /// </summary>
    /// <remarks>
    /// Members are threadsafe with locks. No need for CacheApplication.TryToGetAnyLock in client code.
    /// To clear prior to shutdown, call CacheScriptBoxSetting.Purge().
    /// </remarks>
    public static partial class CacheScriptBoxSetting
    {
        #region fields
        /// <summary>
        /// Private lock for this class only. Every member takes it through Monitor.TryEnter with a
        /// 5000 ms wait, so a caller blocked for longer than five seconds gets the member's default
        /// result instead of waiting indefinitely.
        /// </summary>
        static volatile Object s_lockThis = new Object();


        /// <summary>
        /// Upper bound on entries. Add refuses new names once the list holds 500, but updates to
        /// names already present still succeed.
        /// </summary>
        private const int s_iMaxCacheSize = 500;
        /// <summary>
        /// Both names are compared against the setting name after lowercasing, so they must stay
        /// lowercase to match anything.
        /// </summary>
        private const string s_strMaxThreadsName = "maxthreads";
        private const string s_strDisplayMode = "displaymode";


        /// <summary>
        /// Mutable entry: Add overwrites Value in place when the name is already cached.
        /// </summary>
        private sealed class SettingEntry { public string Name; public string Value; }
        /// <summary>
        /// Searched linearly and kept in insertion order, which is the order GetList reports.
        /// </summary>
        private static System.Collections.Generic.List<SettingEntry> s_dCache =
            new System.Collections.Generic.List<SettingEntry>(500);
        #endregion fields


        #region public void external members

        /// <summary>
        /// Adds a Name/Value pair of object SBapi.exe.config.Settings setting.
        /// </summary>
        /// <remarks>
        /// DisplayMode setting is special.
        /// </remarks>
        /// <param name="theName">Name of setting</param>
        /// <param name="theValue">Value of setting</param>
        /// <returns>True, if added</returns>
        public static bool Add(string theName, string theValue)
        {
            // Stays false when an existing entry is updated. Only appending a new entry returns
            // true.
            bool r_bStatus = false;
            bool r_bLockTaken = false;
            bool r_bOK = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                // On timeout nothing is touched, and finally skips Monitor.Exit because
                // r_bLockTaken is still false.
                if (!r_bLockTaken) return r_bStatus;


                // A null or empty name or value is rejected before any side effect below runs.
                if (String.IsNullOrEmpty(theName) || String.IsNullOrEmpty(theValue))
                    return r_bStatus;


                // maxthreads is rewritten when the license doesn't equal the expected constant.
                // The supplied value is replaced by the express-mode limit and
                // CacheApplication.MaxThreads is set to match, so the cache holds the enforced
                // limit rather than the configured one. For example, a configured 32 is stored as
                // GetExpressModeMaxThreads.
                if (theName.ToLower(CultureInfo.CurrentCulture) == s_strMaxThreadsName)
                {
                    if (CacheApplication.License != CacheApplication.AppLicenseConstant)
                    {
                        theValue = CacheApplication.GetExpressModeMaxThreads.ToString(CultureInfo.CurrentCulture);
                        CacheApplication.MaxThreads = CacheApplication.GetExpressModeMaxThreads;
                    }
                }


                // displaymode also forwards its value to CacheDragAndDropFile.Add with a second
                // argument of 0, but only when CacheApplication.DisplayMode equals the default
                // constant. This side effect, like the maxthreads one, runs even if the cache is
                // full and the entry is refused later.
                if (theName.ToLower(CultureInfo.CurrentCulture) == s_strDisplayMode)
                {
                    if (CacheApplication.DisplayMode == FenroVik.ScriptBox.Defaults.DisplayModeConstant)
                        CacheDragAndDropFile.Add(theValue, 0);
                }


                #region continue

                // Case-insensitive search using the current culture. The loop doesn't stop at the
                // first match, so every matching entry receives the new value.
                foreach (SettingEntry o in s_dCache)
                {
                    if (theName.ToLower(CultureInfo.CurrentCulture) == o.Name.ToLower(CultureInfo.CurrentCulture))
                    {
                        o.Value = theValue;
                        r_bOK = true;
                    }
                }

                // No match, so append a new entry while the list is under its 500-entry bound.
                // Otherwise the attempt is only logged, and false is returned.
                if (!r_bOK)
                {
                    SettingEntry t_o = new SettingEntry();
                    t_o.Name = theName;
                    t_o.Value = theValue;
                    if (s_dCache.Count < s_iMaxCacheSize)
                    {
                        s_dCache.Add(t_o);
                        r_bStatus = true;
                        CacheMessage.Add("cache added script setting, name=" + theName + ", value=" + theValue, false);
                    }
                    else
                        CacheMessage.Add("cache can't add script setting, name=" + theName + ", value=" + theValue, false);
                }

                #endregion continue

            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSettings.Add", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;

        }


        /// <summary>
        /// Returns a thread-safe count of the number of entries in the script setting cache
        /// </summary>
        /// <returns>The number of entries in the cache</returns>
        public static int Count()
        {
            bool r_bLockTaken = false;
            int r_iCount = 0;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                // A lock timeout yields 0, which callers can't tell apart from an empty cache.
                if (!r_bLockTaken) return r_iCount;
                r_iCount = s_dCache.Count;
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSetting.Count", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_iCount;

        }


        /// <summary>
        /// Returns a list of name/value pair strings joined by commas
        /// </summary>
        public static Collection<string> GetList
        {
            get
            {
                bool r_bLockTaken = false;
                Collection<string> r_dList = new Collection<string>();
                try
                {
                    Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                    if (!r_bLockTaken) return r_dList;
                    // Each line is the name, a comma and space, a double quote, then the value.
                    // The lines come in insertion order and go into a new collection, so callers
                    // can read it after the lock is released.
                    foreach (SettingEntry o in s_dCache) r_dList.Add(o.Name + ", \"" + o.Value);
                }
                catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSetting.GetList", t_e); }
                finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
                return r_dList;
            }
        }


        /// <summary>
        /// Returns a setting value or, string.Empty.
        /// </summary>
        /// <param name="theName">Name of desired setting</param>
        /// <returns>Setting value, if sucessful, string.Empty otherwise</returns>
        public static string GetSetting(string theName)
        {
            bool r_bLockTaken = false;
            string r_sValue = string.Empty;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_sValue;


                // Null or empty names skip the search. The loop runs to the end, so if more than
                // one entry matches, the last one wins. A missing name, a lock timeout and an
                // exception all give string.Empty.
                if (!String.IsNullOrEmpty(theName))
                    foreach (SettingEntry o in s_dCache)
                        if (theName.ToLower(CultureInfo.CurrentCulture) == o.Name.ToLower(CultureInfo.CurrentCulture))
                            r_sValue = o.Value;


            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSetting.GetSetting", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_sValue;

        }


        /// <summary>
        /// Clear the ScriptBoxSetting cache of name/value pairs.
        /// </summary>
        public static void Purge()
        {
            bool r_bLockTaken = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return;
                // Removes every entry. Changes made by Add to CacheApplication.MaxThreads or
                // CacheDragAndDropFile stay in place.
                s_dCache.Clear();
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSetting.Purge", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }

        }


        /// <summary>
        /// Removes a Name/value pair from the CacheScriptBoxSetting cache
        /// </summary>
        /// <param name="theName">Name of setting</param>
        /// <returns>True, if removed</returns>
        public static bool Remove(string theName)
        {
            bool r_bLockTaken = false;
            bool r_bStatus = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_bStatus;

                // Walks from the end so RemoveAt doesn't shift entries not yet visited. Every
                // entry whose name matches exactly, including case, is removed and logged, whereas
                // Add and GetSetting match names case-insensitively.
                if (!String.IsNullOrEmpty(theName))
                    for (int t_i = s_dCache.Count - 1; t_i >= 0; t_i--)
                    {
                        if (theName == s_dCache[t_i].Name)
                        {
                            s_dCache.RemoveAt(t_i);
                            CacheMessage.Add("cache removed script setting, name=" + theName, false);
                            r_bStatus = true;
                        }
                    }
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptBoxSetting.Remove", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;

        }

        #endregion public void external members

    }
    #endregion CacheScriptBoxSetting


    #region CacheScriptSetting
    /// <summary>
    /// Provides a singleton object for caching script settings.
    /// </summary>
    /// <remarks>
    /// Members are threadsafe with locks. No need for CacheApplication.TryToGetAnyLock in client code.
    /// To clear prior to shutdown, call CacheScriptSetting.Purge().
    /// </remarks>
    public static partial class CacheScriptSetting
    {
        #region fields
        /// <summary>
        /// Separate from CacheScriptBoxSetting's lock, so an operation on one of these caches never
        /// waits on the other.
        /// </summary>
        static volatile Object s_lockThis = new Object();


        private const int s_iMaxCacheSize = 500;
        /// <summary>
        /// Wildcard script name that makes GetList return the entries of every script.
        /// </summary>
        private const string s_strAllDot = "*.*";


        /// <summary>
        /// Keyed by the pair Script and Name, so the same Name can appear under different scripts
        /// with different values.
        /// </summary>
        private sealed class ScriptSettingEntry { public string Script; public string Name; public string Value; }
        private static System.Collections.Generic.List<ScriptSettingEntry> s_dCache =
            new System.Collections.Generic.List<ScriptSettingEntry>(500);
        #endregion fields


        #region public void external members

        /// <summary>
        /// Adds a Script/Name/Value triplet of SBapi.exe.config.Script setting.
        /// </summary>
        /// <param name="theScript">Name of script subsection in SBapi.exe.config</param>
        /// <param name="theName">Name of setting</param>
        /// <param name="theValue">Value of setting</param>
        /// <returns>True, if added</returns>
        public static bool Add(string theScript, string theName, string theValue)
        {
            ScriptSettingEntry t_o = null;
            // True only when a new triplet is appended. Updating an existing one returns false.
            bool r_bStatus = false;
            bool r_bOK = false;
            bool r_bLockTaken = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_bStatus;


                // All three arguments must be non-empty. Otherwise nothing happens and false is
                // returned.
                if (!String.IsNullOrEmpty(theScript) && !String.IsNullOrEmpty(theName) && !String.IsNullOrEmpty(theValue))
                {
                    foreach (ScriptSettingEntry o in s_dCache)
                    {
                        // Script and Name are both compared case-insensitively, so (Main, Timeout)
                        // and (MAIN, timeout) address the same entry.
                        if (theScript.ToLower(CultureInfo.CurrentCulture) == o.Script.ToLower(CultureInfo.CurrentCulture)
                        && theName.ToLower(CultureInfo.CurrentCulture) == o.Name.ToLower(CultureInfo.CurrentCulture))
                        {
                            o.Value = theValue;
                            r_bOK = true;
                        }
                    }

                    if (!r_bOK)
                    {
                        t_o = new ScriptSettingEntry();
                        t_o.Script = theScript;
                        t_o.Name = theName;
                        t_o.Value = theValue;
                        // The 500-entry bound is shared by all scripts together, not applied per
                        // script.
                        if (s_dCache.Count < s_iMaxCacheSize)
                        {
                            s_dCache.Add(t_o);
                            r_bStatus = true;
                            CacheMessage.Add("cache added script setting, script=" + theScript + ", name=" + theName + ", value=" + theValue, false);
                        }
                        else
                            CacheMessage.Add("cache can't add script setting, script=" + theScript + ", name=" + theName + ", value=" + theValue, false);
                    }
                }
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptSetting.Add", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;

        }
        /// <summary>
        /// Returns a list of name/value pair strings joined by commas, for a
        /// given script block in the configuration file
        /// </summary>
        /// <param name="theScript">Script name</param>
        public static Collection<string> GetList(string theScript)
        {
            bool r_bLockTaken = false;
            bool r_bScript = false;
            Collection<string> r_dList = new Collection<string>();
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_dList;


                // An empty script name returns an empty list rather than every entry. Use the
                // wildcard to get everything.
                if (String.IsNullOrEmpty(theScript)) return r_dList;
                // The wildcard is tested after lowercasing, which leaves *.* unchanged.
                if (theScript.ToLower(CultureInfo.CurrentCulture) == s_strAllDot) r_bScript = true;


                foreach (ScriptSettingEntry o in s_dCache)
                {
                    // Each line joins script, name and value with commas and double quotes, in
                    // insertion order.
                    if (r_bScript) r_dList.Add(o.Script + ", \"" + o.Name + "\", \"" + o.Value);
                    else
                    {
                        if (theScript.ToLower(CultureInfo.CurrentCulture) == o.Script.ToLower(CultureInfo.CurrentCulture))
                            r_dList.Add(o.Script + ", \"" + o.Name + "\", \"" + o.Value);
                    }
                }
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptSetting.GetList", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_dList;

        }


        /// <summary>
        /// Returns a setting value or, string.Empty.
        /// </summary>
        /// <param name="theScript">Name of subsection of SBapi.exe.config</param>
        /// <param name="theName">Name of desired setting</param>
        /// <returns>Setting value, if sucessful, string.Empty otherwise</returns>
        public static string GetSetting(string theScript, string theName)
        {
            bool r_bLockTaken = false;
            string r_sValue = string.Empty;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_sValue;
                // Both keys are required. The last matching entry wins, and string.Empty comes
                // back on no match, a timeout or an exception.
                if (!String.IsNullOrEmpty(theScript) && !String.IsNullOrEmpty(theName))
                    foreach (ScriptSettingEntry o in s_dCache)
                        if (theScript.ToLower(CultureInfo.CurrentCulture) == o.Script.ToLower(CultureInfo.CurrentCulture)
                            && theName.ToLower(CultureInfo.CurrentCulture) == o.Name.ToLower(CultureInfo.CurrentCulture))
                        {
                            r_sValue = o.Value;
                        }


            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptSetting.GetSetting", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_sValue;

        }


        /// <summary>
        /// Purges a group of settings for a given script
        /// </summary>
        /// <param name="theScript">Script name</param>
        /// <returns>Returns true if at least one setting is removed from the cache</returns>
        public static bool Purge(string theScript)
        {
            bool r_bLockTaken = false;
            bool r_bStatus = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_bStatus;
                // The backward walk removes every entry of the script, matched case-insensitively.
                // A log line is written for each removed entry, and the result is true if at least
                // one was removed.
                if (!String.IsNullOrEmpty(theScript))
                    for (int t_i = s_dCache.Count - 1; t_i >= 0; t_i--)
                    {
                        if (theScript.ToLower(CultureInfo.CurrentCulture) == s_dCache[t_i].Script.ToLower(CultureInfo.CurrentCulture))
                        {
                            s_dCache.RemoveAt(t_i);
                            CacheMessage.Add("cache removed all script settings, script=" + theScript, false);
                            r_bStatus = true;
                        }
                    }

            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptSetting.Purge", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;
        }

        /// <summary>
        /// Removes a Script/Name/value triplet from the CacheScriptSetting cache
        /// </summary>
        /// <param name="theScript">Script name</param>
        /// <param name="theName">Name of setting</param>
        /// <returns>True, if removed</returns>
        public static bool Remove(string theScript, string theName)
        {
            bool r_bLockTaken = false;
            bool r_bStatus = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_bStatus;
                if (!String.IsNullOrEmpty(theScript) && !String.IsNullOrEmpty(theName))
                    for (int t_i = s_dCache.Count - 1; t_i >= 0; t_i--)
                    {
                        // Both keys must match exactly, including case, unlike Add, GetSetting and
                        // Purge. So Remove("main", "x") won't remove an entry stored under Main.
                        if (theScript == s_dCache[t_i].Script && theName == s_dCache[t_i].Name)
                        {
                            s_dCache.RemoveAt(t_i);
                            CacheMessage.Add("cache removed script setting, name=" + theName, false);
                            r_bStatus = true;
                        }
                    }
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheScriptSetting.Remove", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;

        }
        #endregion public void external members

    }
    #endregion CacheScriptSetting


    #region CacheSystem
    /// <summary>
    /// Provides a singleton object for caching system state variables.
    /// </summary>
    /// <remarks>
    /// Members are threadsafe with locks. No need for CacheApplication.TryToGetAnyLock in client code.
    /// </remarks>
    public static partial class CacheSystem
    {
        #region fields
        /// <summary>
        /// Guards the state string and also the KeepInMemory reads and writes made through this
        /// class.
        /// </summary>
        static volatile Object s_lockThis = new Object();
        /// <summary>
        /// SetSystemState compares the current and requested states against these with exact,
        /// case-sensitive string equality.
        /// </summary>
        private const string s_strOff = "Off";
        private const string s_strPaused = "Paused";
        private const string s_strRunning = "Running";
        private const string s_strStop = "Stop";


        /// <summary>
        /// Starts as Off and is written by SetSystemState.
        /// </summary>
        private static string s_sState = s_strOff;
        #endregion fields


        #region public external members

        /// <summary>
        /// Returns the keep-in-memory switch.
        /// </summary>
        public static bool GetKeepInMemory
        {
            get
            {
                bool r_bLockTaken = false;
                bool r_bStatus = false;
                try
                {
                    Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                    if (!r_bLockTaken) return r_bStatus;
                    // Reads CacheApplication.KeepInMemory under this class's lock. A timeout
                    // returns false, the same as a switch that is off.
                    r_bStatus = CacheApplication.KeepInMemory;
                }
                catch (Exception t_e) { FileIO.SystemExceptionLog("CacheSystem.GetKeepInMemory", t_e); }
                finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
                return r_bStatus;
            }
        }



        /// <summary>
        /// Return a state.
        /// </summary>
        public static string GetSystemState
        {
            get
            {
                bool r_bLockTaken = false;
                string r_sState = string.Empty;
                try
                {
                    Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                    // A timeout returns string.Empty, which matches none of the state names.
                    if (!r_bLockTaken) return r_sState;
                    r_sState = s_sState;
                }
                catch (Exception t_e) { FileIO.SystemExceptionLog("CacheSystem.GetSystemState", t_e); }
                finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
                return r_sState;
            }
        }


        /// <summary>
        /// Sets the keep-in-memory switch.
        /// </summary>
        /// <param name="theValue">Value, true or false</param>
        /// <returns>True, if sucessful</returns>
        public static bool SetKeepInMemory(bool theValue)
        {
            bool r_bLockTaken = false;
            bool r_bStatus = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_bStatus;
                // Writes straight through to CacheApplication. True means the write happened.
                CacheApplication.KeepInMemory = theValue;
                r_bStatus = true;
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheSystem.SetKeepInMemory", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_bStatus;

        }


        /// <summary>
        /// Set the current state.
        /// </summary>
        /// <remarks>
        /// Used by the application to limit
        /// state changes, and to switch logic
        /// in other methods.
        /// </remarks>
        /// <param name="theState">New state</param>
        public static void SetSystemState(string theState)
        {
            bool r_bLockTaken = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return;


                // Transition rules: empty input is ignored, and while the state is Paused no call
                // here changes it. While Running, only Stop is accepted, and it sets Off rather
                // than Stop. From any other state, including Off and Stop, any non-empty value is
                // taken as given. Example: from Off, Running sets Running, then Paused is ignored,
                // then Stop sets Off.
                if (!String.IsNullOrEmpty(theState))
                    if (s_sState != s_strPaused)
                        if (s_sState != s_strRunning)
                            s_sState = theState;
                        else
                            if (theState == s_strStop)
                                s_sState = s_strOff;
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheSystem.SetSystemState", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
        }
        #endregion public external members

    }
    #endregion CacheSystem


    #region CacheThreads
    /// <summary>
    /// Provides a singleton object for caching current thread count and total thread numbers.
    /// </summary>
    /// <remarks>
    /// Members are threadsafe with locks. No need for CacheApplication.TryToGetAnyLock in client code.
    /// </remarks>
    public static class CacheThreads
    {
        #region fields
        /// <summary>
        /// One lock covers both counters, so Add changes them together and readers never see one
        /// updated without the other.
        /// </summary>
        static volatile Object s_lockThis = new Object();


        /// <summary>
        /// Threads currently counted as live. Remove never lets it drop below zero.
        /// </summary>
        private static int s_iThreadCount;
        /// <summary>
        /// Running total of Add calls that obtained the lock. It is never decreased.
        /// </summary>
        private static int s_iTotalThreads;
        #endregion fields


        #region public external members

        /// <summary>
        /// Increments the current thread count and the running total.
        /// </summary>
        public static void Add()
        {
            bool r_bLockTaken = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                // A lock timeout skips the increment without reporting it, so the counts can fall
                // short of the real number of threads.
                if (!r_bLockTaken) return;
                // Both counters advance together. For example, Add, Add, Remove leaves Count at 1
                // and TotalCount at 2.
                s_iThreadCount = s_iThreadCount + 1;
                s_iTotalThreads = s_iTotalThreads + 1;


            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheThreads.Add", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
        }


        /// <summary>
        /// Returns the current thread count.
        /// </summary>
        /// <returns>The current thread count</returns>
        public static int Count()
        {
            bool r_bLockTaken = false;
            int r_iCount = 0;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                if (!r_bLockTaken) return r_iCount;
                r_iCount = s_iThreadCount;


            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheThreads.Count", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_iCount;
        }


        /// <summary>
        /// Decrements the current thread count.
        /// </summary>
        public static void Remove()
        {
            bool r_bLockTaken = false;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                // A timeout skips the decrement without reporting it, leaving the live count one
                // higher.
                if (!r_bLockTaken) return;
                s_iThreadCount = s_iThreadCount - 1;
                // Clamps the count, so a Remove with no matching Add leaves 0 instead of a
                // negative number.
                if (s_iThreadCount < 0) s_iThreadCount = 0;
            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheThreads.Remove", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }

        }

        /// <summary>
        /// Returns the running total threads.
        /// </summary>
        /// <returns>The total thread count</returns>
        public static int TotalCount()
        {
            bool r_bLockTaken = false;
            int r_iCount = 0;
            try
            {
                Monitor.TryEnter(s_lockThis, 5000, ref r_bLockTaken);
                // A timeout returns 0, the same as when no thread has been added yet.
                if (!r_bLockTaken) return r_iCount;
                r_iCount = s_iTotalThreads;


            }
            catch (Exception t_e) { FileIO.SystemExceptionLog("CacheThreads.TotalCount", t_e); }
            finally { if (r_bLockTaken) Monitor.Exit(s_lockThis); }
            return r_iCount;


        }

        #endregion public external members

    }
    #endregion CacheThreads
}
