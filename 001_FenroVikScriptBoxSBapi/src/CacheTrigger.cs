using System;
using System.Collections.Generic;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
    public static partial class CacheTrigger
    {
        #region ' - - - < API: Cache: Trigger > - - - '

        #region ' - - - < Private Class > - - - '

        private sealed partial class q
        {
            /// <summary>
            /// Holds one trigger: its name, script, runtime in minutes and fired flag. Every setter
            /// except dn is an overload of dm, so the argument type picks the field: a string sets
            /// the name, an int sets the runtime and a bool sets the fired flag.
            /// </summary>
            private string di;
            private string dj;
            private int dk;
            private bool dl;

            internal string dm() { return di; }
            internal void dm(string theTrigger) { di = theTrigger; }
            internal string dn() { return dj; }
            internal void dn(string theScript) { dj = theScript; }
            internal int dp() { return dk; }
            internal void dm(int runtime) { dk = runtime; }
            internal bool dq() { return dl; }
            internal void dm(bool isFired) { dl = isFired; }
        }

        #endregion


        #region ' - - - < Private Methods > - - - '

        /// <summary>
        /// Every method takes this lock with a 5-second TryEnter. On timeout the work is skipped
        /// and the default result (false, 0 or empty) comes back, the same as a rejected request.
        /// Monitor is reentrant, so Add can call GetTriggerByName while it already holds the lock.
        /// </summary>
        private static volatile object triggerLock = new object();
        /// <summary>
        /// The initial capacity matches the 500-entry cap enforced in Add.
        /// </summary>
        private static List<q> triggerList = new List<q>(500);

        /// <summary>
        /// Cache Trigger: Private static method that retrieves a trigger value
        /// </summary>
        /// <param name="theTrigger">trigger alias name</param>
        /// <returns>trigger value</returns>
        private static string GetTriggerByName(string theTrigger)
        {
            // Returns the stored name when one matches and empty otherwise, so callers read empty
            // as "not present". Null or empty input always yields empty.
            string triggerName = string.Empty;
            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    if ((!string.IsNullOrEmpty(theTrigger)))
                    {
                        foreach (q item in triggerList)
                            if (item.dm() == theTrigger) triggerName = item.dm();
                    }
                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_getTriggerByName[string, string]", ex);
            }

            return triggerName;
        }

        #endregion


        #region ' - - - < Public Methods > - - - '

        /// <summary>
        /// Cache Trigger: Public static method that adds a new trigger to the trigger collection
        /// </summary>
        /// <param name="theScript">script alias name</param>
        /// <param name="runtime">run-time since start date in minutes</param>
        /// <param name="theTrigger">trigger alias name</param>
        /// <returns>flag indicating whether the trigger was successfully added to the collection</returns>
        public static bool Add(string theScript, int  runtime, string theTrigger)
        {
            bool isAdded = false;

            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    if ((!string.IsNullOrEmpty(theScript)) && (!string.IsNullOrEmpty(theTrigger)))
                    {
                        // Add refuses a name that is already present, so Send and Remove only ever
                        // meet one match per name.
                        if (((string.IsNullOrEmpty(GetTriggerByName(theTrigger)))))
                        {
                            q myTrigger = new q();
                            myTrigger.dm(theTrigger);
                            myTrigger.dn(theScript);
                            myTrigger.dm(runtime);
                            // New triggers start unfired; only Send sets the flag.
                            myTrigger.dm(false);

                            // Capped at 500. A full cache logs a message and returns false; no
                            // existing entry is replaced.
                            if ((triggerList.Count < 500))
                            {
                                triggerList.Add(myTrigger);
                                isAdded = true;
                                CacheMessage.Add("Trigger added to trigger cache: " + theTrigger + ", Script: " + theScript, false);
                            }
                            else
                                CacheMessage.Add("Trigger Cache has reached its limit, can not add Trigger: " + theTrigger + ", Script: " + theScript, false);
                        }
                        else
                            CacheMessage.Add("Trigger can not be added to trigger cache, Trigger already exists: " + theTrigger, false);
                    }

                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_Add[string, int, string]", ex);
            }

            return isAdded;
        }

        /// <summary>
        /// Cache Trigger: Public static method that retrieves the number of triggers in the trigger collection
        /// </summary>
        /// <returns>number of triggers</returns>
        public static int Count()
        {
            int count = 0;
            try
            {
                // On lock timeout this returns 0, which looks the same as an empty cache.
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    count = triggerList.Count;
                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_Count()", ex);
            }

            return count;
        }

        /// <summary>
        /// Cache Trigger: Public static method that processes the trigger collection
        /// </summary>    
        public static void Process()
        {
            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    // Walks from the last-added trigger to the first, so fired triggers are handed
                    // to the drop-file queue in reverse order of adding.
                    for (int i = (triggerList.Count - 1); (i >= 0); i--)
                    {
                        if (triggerList[i].dq())
                        {
                            // The fired flag is cleared only when the queue accepts the script. A
                            // refused hand-off stays fired and is retried on the next Process
                            // call. The trigger stays cached for later Sends.
                            if (CacheDragAndDropFile.Add(triggerList[i].dn(), triggerList[i].dp()))
                            {
                                triggerList[i].dm(false);
                            }
                        }
                    }

                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_Process()", ex);
            }
        }

        /// <summary>
        /// Cache Trigger: Public static method that removes all triggers from the trigger collection
        /// </summary>        
        /// <returns>flag indicating whether the trigger cache has been purged</returns>
        public static bool Purge()
        {
            bool isPurged = false;

            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    // Clears every trigger, fired or not, so pending fires are lost.
                    triggerList.Clear();
                    isPurged = true;
                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_Purge()", ex);
            }

            return isPurged;
        }

        /// <summary>
        /// Cache Trigger: Public static method that removes a trigger from the trigger collection
        /// </summary>
        /// <param name="theTrigger">trigger alias name</param>
        /// <returns>flag indicating whether the trigger was successfully removed from the collection</returns>
        public static bool Remove(string theTrigger)
        {
            bool isRemoved = false;

            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    if ((!string.IsNullOrEmpty(theTrigger)))
                    {
                        // Runs backwards so RemoveAt does not shift unvisited entries and cause
                        // one to be skipped.
                        for (int i = (triggerList.Count - 1); (i >= 0); i--)
                        {
                            if ((theTrigger == triggerList[i].dm()))
                            {
                                triggerList.RemoveAt(i);
                                isRemoved = true;
                                CacheMessage.Add("Trigger removed from trigger cache: " + theTrigger, false);
                            }
                        }
                    }

                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_remove[string]", ex);
            }

            return isRemoved;
        }

        /// <summary>
        /// Cache Trigger: Public static method that flags a trigger to be executed
        /// </summary>
        /// <param name="theTrigger">trigger alias name</param>
        /// <returns>flag indicating whether the trigger was flagged to be executed</returns>
        public static bool Send(string theTrigger)
        {
            bool isSent = false;

            try
            {
                if ((Monitor.TryEnter(triggerLock, 5000)))
                {
                    if ((!string.IsNullOrEmpty(theTrigger)))
                    {
                        foreach (q item in triggerList)
                            if ((theTrigger == item.dm()))
                            {
                                // Sending again before Process runs has no extra effect; the
                                // script is queued once per Process pass.
                                item.dm(true);
                                isSent = true;
                                CacheMessage.Add("Trigger flagged to execute in trigger cache: " + theTrigger, false);
                            }
                    }

                    Monitor.Exit(triggerLock);
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CacheTrigger_send[string]", ex);
            }

            return isSent;
        }

        #endregion

        #endregion
    }
}
