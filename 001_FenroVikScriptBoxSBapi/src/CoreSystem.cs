/*
 * Reports figures about the machine and this process for the engine. A background worker samples
 * the system-wide processor percentage once a second into a shared field. Machine name, working
 * set and total processor time are read on demand. Every accessor takes its own lock with a
 * five-second TryEnter and returns a default value if the lock is not obtained. The first CpuUsage
 * call starts the sampler, which runs until the system state becomes stopped.
 * Core.ProcessScriptCache compares the returned percentage against CacheApplication.CpuThrottle
 * before starting a script.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
    public static class CoreSystem
    {
        #region ' - - - < API: Core > - - - '

        #region ' - - - < Private Methods > - - - '

        private static BackgroundWorker cpuWorker;
        private static volatile object cpuLock = new object();
        /// <summary>
        /// Holds -2 until the sampler is started, then 0 from the first CpuUsage call until the
        /// first sample arrives, then the latest reading, and -1 once the sampler has ended.
        /// </summary>
        private static float currentCpuUsage = -2;

        private static void SetCpuUsage(float theCpuUsage)
        {
            // If the lock is not obtained within five seconds, this sample is dropped and the
            // previous value stays.
            bool isLocked = Monitor.TryEnter(cpuLock, 5000);
            if ((isLocked))
            {
                currentCpuUsage = theCpuUsage;
                Monitor.Exit(cpuLock);
            }
        }

        private static void UpdateCpuUsage(object sender, DoWorkEventArgs e)
        {
            PerformanceCounter cpuCounter = new PerformanceCounter();

            cpuCounter.CategoryName = @"Processor";
            cpuCounter.CounterName = @"% Processor Time";
            cpuCounter.InstanceName = "_Total";

            try
            {
                // The system state is checked once per pass, after the one-second sleep and the
                // sample, so the worker exits about a second after a stop.
                while (CacheSystem.GetSystemState != CacheApplication.SysStopped)
                {
                    Thread.Sleep(1000);
                    SetCpuUsage(cpuCounter.NextValue());
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog("API_CoreSystem_CPU_UpdateCpuUsage[object, DoWorkEventArgs]", ex);
            }
            finally
            {
                // Writing -1 rather than -2 keeps CpuUsage from starting a second worker after
                // this one ends, so later readings stay at -1.
                currentCpuUsage = -1;
                cpuCounter.Dispose();
            }
            
        }

        #endregion


        #region ' - - - < Public Methods > - - - '

        /// <summary>
        /// Core: Public static method that retrieves the current CPU utilization percentage
        /// </summary>
        /// <returns>system CPU utilization</returns>
        public static float CpuUsage()
        {
            float usage = 0;

            // Only the initial -2 passes this test. Writing 0 straight after starting the worker
            // moves the field past it, so later calls go directly to the locked read. Until the
            // first sample arrives about a second later, callers get 0.
            if ((currentCpuUsage < -1))
            {
                cpuWorker = new BackgroundWorker();
                cpuWorker.DoWork += new DoWorkEventHandler(UpdateCpuUsage);
                cpuWorker.RunWorkerAsync();

                SetCpuUsage(0);
            }

            bool isLocked = Monitor.TryEnter(cpuLock, 5000);
            if ((isLocked))
            {
                usage = currentCpuUsage;
                Monitor.Exit(cpuLock);
            }

            // Returns 0 when the lock is not obtained within five seconds.
            return usage;
        }

        /// <summary>
        /// Core: Public static method that retrieves the machine name   
        /// </summary>
        /// <returns>name of the local machine</returns>
        public static string MachineName()
        {
            string name = string.Empty;
            // An empty string is returned if the lock is not obtained within five seconds.
            bool isLocked = Monitor.TryEnter(machineLock, 5000);
            if ((isLocked))
            {
                name = Environment.MachineName;
                Monitor.Exit(machineLock);
            }

            return name;
        }
        private static volatile object machineLock = new object();

        /// <summary>
        /// Core: Public static method that determines the size of memory utilization
        /// </summary>
        /// <returns>memory utilization</returns>
        public static long PhysicalMemory()
        {
            long memory = 0;
            bool isLocked = Monitor.TryEnter(memoryLock, 5000);
            if ((isLocked))
            {
                try
                {
                    // This is the working set of the current process in bytes. Any exception
                    // leaves the result at 0, and the finally block releases the lock either way.
                    long workingSet = Process.GetCurrentProcess().WorkingSet64;
                    memory = workingSet;
                }
                catch (Exception) { }
                finally
                {
                    Monitor.Exit(memoryLock);
                }
            }

            return memory;
        }
        private static volatile object memoryLock = new object();

        /// <summary>
        /// Core: Public static method that determines the process utilization time
        /// </summary>
        /// <returns>TimeSpan(Days, Hours, Min, Sec, ms) process utilization</returns>
        public static TimeSpan ProcessorTime()
        {
            TimeSpan processorTime = new TimeSpan(0);
            bool isLocked = Monitor.TryEnter(processorLock, 5000);
            if ((isLocked))
            {
                try
                {
                    // This is the processor time used by the current process across all its
                    // threads. A failed read or a lock timeout returns a zero TimeSpan.
                    TimeSpan totalTime = Process.GetCurrentProcess().TotalProcessorTime;
                    processorTime = totalTime;
                }
                catch (Exception) { }
                finally
                {
                    Monitor.Exit(processorLock);
                }
            }

            return processorTime;
        }
        private static volatile object processorLock = new object();

        #endregion

        #endregion
    }
}
