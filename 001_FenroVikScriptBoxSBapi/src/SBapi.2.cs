/*
 * Connects this process to ScriptBox services in both directions. RemoteServer hosts
 * RemoteServiceClass on a net.tcp WCF endpoint, and each of its operations hands the request to a
 * static cache, FileIO or CoreSystem. RemoteWcf builds one shared client proxy and reuses it.
 * SB_Console, SB_Message and SB_Script check their arguments and send requests through
 * InterfaceClient with the location lowercased, while SB_MSMQ wraps a single MessageQueue that
 * Open must set up before Send, Peek, Receive or Purge do anything. The SB_ classes and
 * RemoteWcf.CreateWcfService each lock their own object with Monitor.TryEnter for up to 5000 ms,
 * and if the lock times out they skip the work and return their default.
 */
using System;
using System.Globalization;
using System.Messaging;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Windows.Forms;
using FenroVik.ScriptBox.SBGlobal;
using Message = System.Messaging.Message;
using MsgDefault = FenroVik.ScriptBox.SBGlobal.LanguageMsg;

namespace FenroVik.ScriptBox.SBapi
{
    /// <summary>
    /// Class RemoteServer.
    /// </summary>
    public static class RemoteServer
    {
        //
        // ServiceHost to handle the remote
        // WCF requests that will be made.
        // They will be subscribed to the 
        // IRemoteService interface.
        static ServiceHost _ServiceHost;
        /// <summary>
        /// Checks for local channel.
        /// </summary>
        /// <returns><c>true</c> if local channel exists, <c>false</c> otherwise.</returns>
        public static bool CheckForLocalChannel()
        {
            // Returns true only when a host exists and has reached Opened. A host that failed to
            // open, is still opening, or was closed, aborted or faulted reports false, and so does
            // a null host.
            bool status = false;
            if (_ServiceHost != null)
            {
                if (_ServiceHost.State == CommunicationState.Opened)
                {
                    status = true;
                }
            }
            return status;
        }
        /// <summary>
        /// Starts the remote server.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns><c>true</c> if started, <c>false</c> otherwise.</returns>
        public static bool StartRemoteServer(string serviceName)
        {
            NetTcpBinding theChannel;
            bool isRunning;
            bool status = false;
            try
            {
                // isRunning first holds whether serviceName is null or empty. In that case no host
                // is built and the method returns false. Further down, the same variable is reused
                // to record whether a host is already open.
                isRunning = string.IsNullOrEmpty(serviceName);
                if (!isRunning)
                {
                    // The server binding uses transport security over TCP with Windows credentials
                    // and encrypt-and-sign protection. RemoteWcf.CreateChannel applies the same
                    // security mode, credential type, protection level and reliable-session
                    // setting, so a proxy from there can reach this endpoint.
                    theChannel = new NetTcpBinding();
                    theChannel.Security.Mode = SecurityMode.Transport;
                    theChannel.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    theChannel.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                    theChannel.ListenBacklog = 20;
                    theChannel.TransactionFlow = false;
                    theChannel.PortSharingEnabled = false;
                    // ReliableSession is checked for null before each use, so the reliable-session
                    // settings are applied only when the binding exposes that object. The
                    // inactivity timeout of 10 minutes applies to sessions that go quiet.
                    if (theChannel.ReliableSession != null)
                        theChannel.ReliableSession.Enabled = true;
                    theChannel.TransferMode = TransferMode.Buffered;
                    if (theChannel.ReliableSession != null)
                        theChannel.ReliableSession.InactivityTimeout = TimeSpan.FromMinutes(10);
                    // Receive, send, open and close each time out after 10 seconds. The client
                    // proxy built by RemoteWcf waits 11 seconds per operation.
                    theChannel.ReceiveTimeout = new TimeSpan(0, 0, 10);
                    theChannel.SendTimeout = new TimeSpan(0, 0, 10);
                    theChannel.OpenTimeout = new TimeSpan(0, 0, 10);
                    theChannel.CloseTimeout = new TimeSpan(0, 0, 10);
                    // Connection and throttling limits: at most 20 pending connections in the
                    // backlog and 20 connections. The throttling behaviour below adds its own
                    // limits on calls, sessions and instances.
                    theChannel.MaxConnections = 20;
                    // In buffered transfer mode WCF requires MaxBufferSize to equal
                    // MaxReceivedMessageSize, so the two 2048 values have to change together. Any
                    // incoming request whose encoded size exceeds 2048 bytes is rejected by the
                    // server, so the strings sent to these operations must stay small.
                    theChannel.MaxBufferSize = 2048;
                    theChannel.MaxReceivedMessageSize = 2048L;
                    theChannel.MaxBufferPoolSize = 40960L;
                    // If a host is already open, nothing is rebuilt and the method returns false,
                    // even when serviceName differs from the running endpoint. A host in any other
                    // state, such as Closed or Faulted, is simply replaced by a new one.
                    isRunning = _ServiceHost != null && _ServiceHost.State == CommunicationState.Opened;
                    if (!isRunning)
                    {
                        // The host is built from the service type, so WCF creates
                        // RemoteServiceClass instances itself according to its ServiceBehavior
                        // attribute. There are no base addresses, so serviceName has to be an
                        // absolute net.tcp address for AddServiceEndpoint to accept it.
                        _ServiceHost = new ServiceHost(typeof(RemoteServiceClass));
                        _ServiceHost.AddServiceEndpoint(typeof(IRemoteService), theChannel, serviceName);
                        // Throttling allows 20 concurrent calls, 40 sessions and 80 service
                        // instances. This throttling behaviour is added before Open, because a
                        // host's description cannot be changed once it is open.
                        var serviceBehavior = new ServiceThrottlingBehavior();
                        serviceBehavior.MaxConcurrentCalls = 20;
                        serviceBehavior.MaxConcurrentSessions = 40;
                        serviceBehavior.MaxConcurrentInstances = 80;
                        _ServiceHost.Description.Behaviors.Add(serviceBehavior);
                        // Open can throw, for example AddressAlreadyInUseException when another
                        // listener already holds the address. In that case status stays false, and
                        // _ServiceHost keeps the unopened host, so CheckForLocalChannel reports
                        // false afterwards.
                        _ServiceHost.Open();
                        status = true;
                    }
                }
            }
            catch (AddressAlreadyInUseException ex)
            {
                // Both handlers log under the same dictionary message and swallow the exception.
                // Callers learn of a failed start only through the false return value.
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxAlreadyOpen), ex);
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxAlreadyOpen), ex);
            }
            return status;
        }
        /// <summary>
        /// Closes the WCF server.
        /// </summary>
        public static void CloseWcfServer()
        {
            try
            {
                // A faulted host cannot be closed gracefully, so it is aborted instead, and a null
                // host is ignored. _ServiceHost is not cleared. Either way the host ends in the
                // Closed state, so CheckForLocalChannel reports false and a later
                // StartRemoteServer builds a new host.
                if (_ServiceHost != null && _ServiceHost.State != CommunicationState.Faulted)
                {
                    _ServiceHost.Close();
                }
                else if (_ServiceHost != null)
                {
                    _ServiceHost.Abort();
                }
            }
            catch (Exception ex)
            {
                // Errors from Close, such as a timeout during the graceful shutdown, are logged
                // and swallowed, and the method returns normally.
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxClosedConnection), ex);
            }
        }
    }
    /// <summary>
    /// Class RemoteServiceClass.
    /// SERVER WCF CONTRACT.
    /// </summary>
    [ServiceBehavior(
    InstanceContextMode = InstanceContextMode.PerCall,
    ConcurrencyMode = ConcurrencyMode.Multiple,
    AutomaticSessionShutdown = true)]
    public class RemoteServiceClass : IRemoteService
    {
        /// <summary>
        /// The write function.
        /// </summary>
        /// <param name="theMessage">The message.</param>
        public void ConsoleAdd(string theMessage)
        {
            // With PerCall instancing and Multiple concurrency, each request runs on a fresh
            // instance that has no fields. All state these operations touch lives in the static
            // caches, FileIO and CoreSystem, and several requests may reach them at the same time.
            string message = theMessage;
            // The text is stored in CacheConsole, and SB_Console.Receive reads entries back from
            // there through CacheConsole.Get.
            CacheConsole.Add(message);
        }
        /// <summary>
        /// Messages the add.
        /// </summary>
        /// <param name="theMessage">The message.</param>
        /// <param name="remoteMsg">if set to <c>true</c> [remote MSG].</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool MessageAdd(string theMessage, bool remoteMsg)
        {
            // The text and the remoteMsg flag are forwarded unchanged, and the reply is exactly
            // what CacheMessage.Add reports. SB_Message.Purge reaches the purge path through
            // InterfaceClient with an empty text and the flag set.
            return CacheMessage.Add(theMessage, remoteMsg);
        }
        /// <summary>
        /// Messages the purge.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool MessagesPurge()
        {
            return CacheMessage.Purge();
        }
        /// <summary>
        /// Files the append.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <param name="dataBlock">The data block.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool FileAppend(string theScript, string dataBlock)
        {
            // The script name and data block are passed to FileIO exactly as received. This layer
            // adds no checks of its own, so FileIO alone decides what is accepted.
            return FileIO.FileAppend(theScript, dataBlock);
        }
        /// <summary>
        /// Files the delete.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool FileDelete(string theScript)
        {
            return FileIO.FileDelete(theScript);
        }
        /// <summary>
        /// Files the exists.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <returns><c>true</c> if the file exists, <c>false</c> otherwise.</returns>
        public bool FileExists(string theScript)
        {
            return FileIO.FileExists(theScript);
        }
        /// <summary>
        /// Determines whether the specified file is running.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <returns><c>true</c> if the specified file is running; otherwise, <c>false</c>.</returns>
        public bool IsRunning(string theScript)
        {
            // IsRunning and KillScript both use CacheDomainWatcher, so a script reported as
            // running is one that KillScript can remove.
            return CacheDomainWatcher.IsRunning(theScript);
        }
        /// <summary>
        /// Kills the script.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool KillScript(string theFile)
        {
            // Killing a script means removing it from CacheDomainWatcher. The boolean result comes
            // from that removal.
            return CacheDomainWatcher.RemoveScript(theFile);
        }
        /// <summary>
        /// News the script.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool NewScript(string fileName)
        {
            return FileIO.NewScript(fileName);
        }
        /// <summary>
        /// Runs the script.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="runtime">The runtime.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool RunScript(string theFile, int runtime)
        {
            // Run requests go to CacheDragAndDropFile.Add together with the runtime value, rather
            // than to CacheDomainWatcher. The client-side SB_Script.RunScript only sends runtimes
            // that pass Validation.CheckInt with bounds 0 and 9999.
            return CacheDragAndDropFile.Add(theFile, runtime);
        }
        /// <summary>
        /// Updates the script.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool UpdateScript(string fileName)
        {
            return FileIO.UpdateScript(fileName);
        }
        /// <summary>
        /// Gets the setting list.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <returns>Collection{System.String}.</returns>
        public System.Collections.ObjectModel.Collection<string> GetScriptSettingList(string theScript)
        {
            // Per-script settings are kept in CacheScriptSetting, keyed by script name and setting
            // name. The SettingAdd, SettingDelete and SettingGet operations further down use the
            // separate CacheScriptBoxSetting store, which is not tied to a script.
            return CacheScriptSetting.GetList(theScript);
        }
        /// <summary>
        /// Scripts the setting add.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <param name="theName">Name of the name.</param>
        /// <param name="theSetting">The setting.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool ScriptSettingAdd(string theScript, string theName, string theSetting)
        {
            // Adds a setting under theName for the given script. What happens when a name is added
            // twice is decided by CacheScriptSetting.Add, whose result is returned.
            return CacheScriptSetting.Add(theScript, theName, theSetting);
        }
        /// <summary>
        /// Scripts the setting delete.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <param name="theName">Name of the name.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool ScriptSettingDelete(string theScript, string theName)
        {
            return CacheScriptSetting.Remove(theScript, theName);
        }
        /// <summary>
        /// Scripts the setting get.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <param name="theName">Name of the name.</param>
        /// <returns>System.String.</returns>
        public string ScriptSettingGet(string theScript, string theName)
        {
            return CacheScriptSetting.GetSetting(theScript, theName);
        }
        /// <summary>
        /// Scripts the setting purge.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool ScriptSettingPurge(string theScript)
        {
            // Purge clears the settings of the named script only, and does not touch the other
            // scripts in CacheScriptSetting.
            return CacheScriptSetting.Purge(theScript);
        }
        /// <summary>
        /// Setting the add.
        /// </summary>
        /// <param name="theName">Name of the name.</param>
        /// <param name="theSetting">The setting.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool SettingAdd(string theName, string theSetting)
        {
            // These settings live in CacheScriptBoxSetting and are addressed by name alone,
            // independent of any script.
            return CacheScriptBoxSetting.Add(theName, theSetting);
        }
        /// <summary>
        /// Setting the delete.
        /// </summary>
        /// <param name="theName">Name of the name.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool SettingDelete(string theName)
        {
            return CacheScriptBoxSetting.Remove(theName);
        }
        /// <summary>
        /// Settings the get.
        /// </summary>
        /// <param name="theName">Name of the name.</param>
        /// <returns>System.String.</returns>
        public string SettingGet(string theName)
        {
            return CacheScriptBoxSetting.GetSetting(theName);
        }
        /// <summary>
        /// Gets the assembly list.
        /// </summary>
        /// <returns>Collection{System.String}.</returns>
        public System.Collections.ObjectModel.Collection<string> GetAssemblyList()
        {
            // The list operations return the cache's GetList property directly, and WCF serializes
            // that collection into the reply.
            return CacheAssemblyUsingFile.GetList;
        }
        /// <summary>
        /// Gets the message list.
        /// </summary>
        /// <returns>Collection{System.String}.</returns>
        public System.Collections.ObjectModel.Collection<string> GetMessageList()
        {
            return CacheMessage.GetList;
        }
        /// <summary>
        /// Gets the script list.
        /// </summary>
        /// <returns>Collection{System.String}.</returns>
        public System.Collections.ObjectModel.Collection<string> GetScriptList()
        {
            return CacheDomainWatcher.GetList;
        }
        /// <summary>
        /// Gets the setting list.
        /// </summary>
        /// <returns>Collection{System.String}.</returns>
        public System.Collections.ObjectModel.Collection<string> GetSettingList()
        {
            return CacheScriptBoxSetting.GetList;
        }
        /// <summary>
        /// Systems the append log.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="theMessage">The message.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool SystemAppendLog(string fileName, string theMessage)
        {
            return FileIO.AppendLog(fileName, theMessage);
        }
        /// <summary>
        /// Systems the close.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool SystemClose()
        {
            bool status;
            
            // When the application runs in ConsoleOnly display mode, a remote close is refused and
            // false is returned without touching CacheSystem. In every other mode the result is
            // whatever CacheSystem.SetKeepInMemory(false) reports.
            if (CacheApplication.DisplayMode == XmlSetting.DisplayMode.ConsoleOnly)
            {
                status = false;
            }
            else
            {
                status = CacheSystem.SetKeepInMemory(false);
            }
            return status;
        }
        /// <summary>
        /// Systems the cpu usage.
        /// </summary>
        /// <returns>System.Single.</returns>
        public float SystemCpuUsage()
        {
            // The CPU, machine-name, memory and processor-time figures come straight from
            // CoreSystem, and each call reads them afresh.
            return CoreSystem.CpuUsage();
        }
        /// <summary>
        /// Systems the name of the machine.
        /// </summary>
        /// <returns>System.String.</returns>
        public string SystemMachineName()
        {
            return CoreSystem.MachineName();
        }
        /// <summary>
        /// Systems the physical memory.
        /// </summary>
        /// <returns>System.Int64.</returns>
        public long SystemPhysicalMemory()
        {
            return CoreSystem.PhysicalMemory();
        }
        /// <summary>
        /// Systems the processor time.
        /// </summary>
        /// <returns>TimeSpan.</returns>
        public TimeSpan SystemProcessorTime()
        {
            return CoreSystem.ProcessorTime();
        }
        /// <summary>
        /// Systems the thread count.
        /// </summary>
        /// <returns>Int32.</returns>
        public int SystemThreadCount()
        {
            // The thread count comes from CacheThreads, so it counts the entries that cache tracks
            // rather than reading a figure from the operating system.
            return CacheThreads.Count();
        }
        /// <summary>
        /// Triggers the count.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int TriggerCount()
        {
            return CacheTrigger.Count();
        }
        /// <summary>
        /// Triggers the delete.
        /// </summary>
        /// <param name="theTrigger">The trigger.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool TriggerDelete(string theTrigger)
        {
            return CacheTrigger.Remove(theTrigger);
        }
        /// <summary>
        /// Triggers the purge.
        /// </summary>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool TriggerPurge()
        {
            return CacheTrigger.Purge();
        }
        /// <summary>
        /// Triggers the run script.
        /// </summary>
        /// <param name="theScript">The script.</param>
        /// <param name="theRuntime">The runtime.</param>
        /// <param name="theTrigger">The trigger.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool TriggerRunScript(string theScript, int theRuntime, string theTrigger)
        {
            // A trigger pairs a script and runtime with the trigger name. TriggerSend,
            // TriggerDelete and TriggerPurge later work through the same CacheTrigger store, and
            // TriggerCount reports its size.
            return CacheTrigger.Add(theScript, theRuntime, theTrigger);
        }
        /// <summary>
        /// Triggers the send.
        /// </summary>
        /// <param name="theTrigger">The trigger.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public bool TriggerSend(string theTrigger)
        {
            return CacheTrigger.Send(theTrigger);
        }
    }
    /// <summary>
    /// Class RemoteWcf.
    /// CLIENT WCF CONTRACT.
    /// </summary>
    public static class RemoteWcf
    {
        /// <summary>
        /// The _channel
        /// </summary>
        static IRemoteService _Channel;
        /// <summary>
        /// The _service name
        /// </summary>
        static string _ServiceName = string.Empty;
        /// <summary>
        /// The _locker
        /// </summary>
        static volatile object _Locker = new object();
        /// <summary>
        /// Changes the channel.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="theChannel">The channel.</param>
        /// <returns>a new channel.</returns>
        static IRemoteService ChangeChannel(string serviceName, IRemoteService theChannel)
        {
            // Replaces a client proxy. It closes the given one if any, builds a binding with
            // CreateChannel, creates a proxy for serviceName, and records that name in
            // _ServiceName so that CreateWcfService can detect an address change. It returns the
            // new proxy, or on failure whatever reference theChannel held when the error occurred.
            NetTcpBinding theBinding = null;
            string theAddress;
            bool ignoreComponent;
            try
            {
                ignoreComponent = theChannel == null;
                if (!ignoreComponent)
                {
                    ((ICommunicationObject)theChannel).Close();
                }
                // ChannelFactory's static CreateChannel returns a proxy without connecting it. The
                // TCP connection and its security handshake happen on the first call made through
                // the proxy, so a wrong address surfaces there and not here.
                theBinding = CreateChannel();
                theAddress = serviceName;
                theChannel = ChannelFactory<IRemoteService>.CreateChannel(
                theBinding, new EndpointAddress(theAddress));
                // _ServiceName is written only after a proxy has been created, so a failure during
                // creation leaves the previous name in place.
                _ServiceName = serviceName;
                var clientChannel = theChannel as IClientChannel;
                ignoreComponent = clientChannel == null;
                if (!ignoreComponent)
                {
                    // Calls through this proxy give up after 11 seconds, one second more than the
                    // server's 10-second send and receive timeouts.
                    clientChannel.OperationTimeout = new TimeSpan(0, 0, 11);
                }
            }
            catch (Exception ex)
            {
                // On failure, whichever channel theChannel refers to at that moment is aborted,
                // either the old one or the new proxy. Abort leaves it in the Closed state, so the
                // next CreateWcfService call sees Closed and builds a fresh proxy.
                ICommunicationObject channel = (ICommunicationObject)theChannel;
                ignoreComponent = channel == null;
                if (!ignoreComponent)
                {
                    channel.Abort();
                }
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxRemoteConnection), ex);
            }
            return theChannel;
        }
        /// <summary>
        /// Creates the channel.
        /// </summary>
        /// <returns><c>new channel</c>.</returns>
        static NetTcpBinding CreateChannel()
        {
            // The client binding sets only security and reliable session, and every quota and
            // timeout keeps the NetTcpBinding defaults. The 2048-byte limit the server applies to
            // requests is therefore not enforced here, so oversized requests fail at the server.
            NetTcpBinding theChannel = new NetTcpBinding();
            try
            {
                theChannel.Security.Mode = SecurityMode.Transport;
                theChannel.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                theChannel.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                if (theChannel.ReliableSession != null)
                    theChannel.ReliableSession.Enabled = true;
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxRemoteConnection), ex);
            }
            return theChannel;
        }
        /// <summary>
        /// Creates the WCF service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>IRemoteService.</returns>
        public static IRemoteService CreateWcfService(string serviceName)
        {
            // Returns the shared proxy, building or replacing it only when needed: when none
            // exists, when it is Faulted or Closed, or when another service name is requested. For
            // example, a first call with address A builds a proxy for A, a second call with A
            // returns that same proxy, and a call with B closes the A proxy and returns one for B.
            bool ignoreComponent;
            ICommunicationObject channel;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = System.Threading.Monitor.TryEnter(_Locker, 5000);
                // If the lock is not obtained within 5 seconds, the method returns the current
                // _Channel as it stands, which may be null, faulted or aimed at another address.
                if (ignoreComponent)
                {
                    channel = (ICommunicationObject)_Channel;
                    if (_Channel == null)
                    {
                        _Channel = ChangeChannel(serviceName, _Channel);
                    }
                    else if (channel.State == CommunicationState.Faulted)
                    {
                        // The faulted channel is aborted first, which moves it to Closed. The
                        // Close that ChangeChannel then issues on it finds nothing left to shut
                        // down.
                        channel.Abort();
                        _Channel = ChangeChannel(serviceName, _Channel);
                    }
                    else if (channel.State == CommunicationState.Closed)
                    {
                        _Channel = ChangeChannel(serviceName, _Channel);
                    }
                    else if (_ServiceName != serviceName)
                    {
                        // A healthy proxy aimed at a different address is replaced. The !=
                        // comparison is ordinal and case-sensitive, so two addresses that differ
                        // only in letter case count as different services.
                        _Channel = ChangeChannel(serviceName, _Channel);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception aborts the shared proxy and logs the error without rethrowing. The
                // aborted proxy stays in _Channel and is rebuilt on the next call, because its
                // state is Closed.
                ICommunicationObject channel1 = (ICommunicationObject)_Channel;
                ignoreComponent = channel1 == null;
                if (!ignoreComponent)
                {
                    channel1.Abort();
                }
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxRemoteConnection), ex);
            }
            finally
            {
                // IsEntered guards the Exit call, so a thread whose TryEnter timed out does not
                // release a lock it never acquired.
                if (System.Threading.Monitor.IsEntered(_Locker))
                {
                    System.Threading.Monitor.Exit(_Locker);
                }
            }
            return _Channel;
        }
    }
    /// <summary>
    /// Class SB_Console.
    /// </summary>
    public static class SB_Console
    {
        /// <summary>
        /// The _locker
        /// </summary>
        static volatile object _Locker = new object();
        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="theMessage">The message.</param>
        /// <param name="location">The location.</param>
        public static void Send(string theMessage, string location)
        {
            // Sends console text to the location through InterfaceClient.WcfConsole. The method
            // returns nothing, so if Validation.CheckString with a limit of 200 or
            // Validation.CheckChannel rejects the input, or the lock times out, the caller gets no
            // sign of it.
            bool ignoreComponent;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theMessage, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // The location is lowercased with the current culture before use, so
                            // callers may pass it in any letter case.
                            InterfaceClient.WcfConsole(LanguageSys.Common, theMessage, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxConsolePurge), ex);
                // The bare throw rethrows after logging and keeps the original stack trace, so the
                // caller still sees the real failure.
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
        }
        /// <summary>
        /// Receives this instance.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string Receive()
        {
            bool ignoreComponent;
            string receive = string.Empty;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                // Returns string.Empty when the lock times out or an exception occurs. Unlike
                // Send, errors here are logged and swallowed rather than rethrown.
                if (ignoreComponent)
                {
                    receive = CacheConsole.Get();
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxConsolePurge), ex);
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return receive;
        }
    }
    /// <summary>
    /// Class SB_Message.
    /// </summary>
    public static class SB_Message
    {
        /// <summary>
        /// The _locker
        /// </summary>
        static volatile object _Locker = new object();
        /// <summary>
        /// Sends the specified message.
        /// </summary>
        /// <param name="theMessage">The message.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Send(string theMessage, string location)
        {
            // Returns false when the lock times out or either validation fails, and otherwise
            // returns whatever InterfaceClient.WcfMessage reports. Exceptions are logged and then
            // rethrown.
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theMessage, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // The false flag marks an ordinary message carrying theMessage. Purge
                            // reuses this same call with an empty text and the flag set to true.
                            status = InterfaceClient.WcfMessage(LanguageSys.Common, theMessage, false, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMessageIsEmpty), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Purges the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Purge(string location)
        {
            // Only the location is validated here, since a purge carries no caller text.
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckChannel(location);
                    if (ignoreComponent)
                    {
                        // A purge is sent as a message call with empty text and the flag set to
                        // true. MsgDefault.WcfMessageEmpty takes the place of LanguageSys.Common
                        // in the first argument.
                        status = InterfaceClient.WcfMessage(MsgDefault.WcfMessageEmpty, string.Empty, true, location.ToLower(CultureInfo.CurrentCulture));
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMessagePurge), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
    }
    /// <summary>
    /// Class SB_MSMQ.
    /// </summary>
    public static class SB_MSMQ
    {
        /// <summary>
        /// The _locker
        /// </summary>
        static volatile object _Locker = new object();
        /// <summary>
        /// The _MSMQ
        /// </summary>
        static MessageQueue _Msmq;
        /// <summary>
        /// The _queue name
        /// </summary>
        static string _QueueName;
        /// <summary>
        /// Closes this instance.
        /// </summary>
        public static void Close()
        {
            // Releases the shared queue and clears both _Msmq and _QueueName. Until Open runs
            // again, Send returns false, Peek and Receive return empty, and Purge does nothing.
            // With no queue open, Close itself does nothing.
            bool ignoreComponent;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = _Msmq != null;
                    if (ignoreComponent)
                    {
                        // The handle is closed before both fields are cleared, so Close, Delete
                        // and Open never see a name without a queue.
                        _Msmq.Close();
                        _Msmq = null;
                        _QueueName = null;
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQClose), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
        }
        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public static void Delete()
        {
            bool ignoreComponent;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    // Delete works on the name stored by the last successful Open. It empties the
                    // queue, removes it from MSMQ, then releases the local handle. Purge and Close
                    // take _Locker again on the same thread, which Monitor allows, and each of
                    // their finally blocks releases only that inner level of the hold.
                    ignoreComponent = MessageQueue.Exists(_QueueName);
                    if (ignoreComponent)
                    {
                        Purge();
                        MessageQueue.Delete(_QueueName);
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQDelete), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
        }
        /// <summary>
        /// Opens the specified MSG queue.
        /// </summary>
        /// <param name="msgQueue">The MSG queue.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Open(string msgQueue)
        {
            // Opens the named queue if it exists and creates it otherwise, after closing any queue
            // opened before. The class therefore holds at most one queue at a time, and a failed
            // validation leaves any previous queue open.
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(msgQueue, 200);
                    if (ignoreComponent)
                    {
                        // Close re-enters _Locker on this thread. Monitor counts the nested entry
                        // and Close's finally releases only that inner level, so the lock is still
                        // held for the rest of Open.
                        Close();
                        ignoreComponent = MessageQueue.Exists(msgQueue);
                        if (ignoreComponent)
                        {
                            _Msmq = new MessageQueue(msgQueue);
                        }
                        else
                        {
                            // MessageQueue.Create with only a path makes a non-transactional
                            // queue. Creating a queue can throw, for example when the caller lacks
                            // the rights, and that exception is logged and rethrown.
                            _Msmq = MessageQueue.Create(msgQueue);
                        }
                        ignoreComponent = _Msmq != null;
                        if (ignoreComponent)
                        {
                            // The name is recorded only once a queue object exists, so a later
                            // Delete targets the queue that was actually opened.
                            _QueueName = msgQueue;
                            status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQOpen), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Peeks this instance.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string Peek()
        {
            // Reads the first message without removing it, so repeated Peek calls return the same
            // text until Receive or Purge takes it.
            bool ignoreComponent;
            string peek = string.Empty;
            Message theMessage = null;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = _Msmq != null;
                    if (ignoreComponent)
                    {
                        // If the queue stays empty for 2 seconds, MessageQueue.Peek throws a
                        // MessageQueueException for the timeout. The catch below logs and rethrows
                        // it, so an empty queue surfaces as an exception rather than an empty
                        // string.
                        theMessage = _Msmq.Peek(new TimeSpan(0, 0, 2));
                        ignoreComponent = theMessage != null;
                        if (ignoreComponent)
                        {
                            // The formatter must be set before Body is read, so that the XML body
                            // deserializes as a string, matching the formatter Send uses.
                            theMessage.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                            peek = theMessage.Body.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQPeek), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
                // The message is disposed in finally after the lock is released, whether or not
                // reading its body succeeded.
                ignoreComponent = (theMessage != null);
                if (ignoreComponent)
                {
                    theMessage.Dispose();
                }
            }
            return peek;
        }
        /// <summary>
        /// Purges this instance.
        /// </summary>
        public static void Purge()
        {
            // Removes every message in the open queue. With no queue open, nothing happens and no
            // error is raised.
            bool ignoreComponent;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = _Msmq != null;
                    if (ignoreComponent)
                    {
                        _Msmq.Purge();
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQPurge), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
        }
        /// <summary>
        /// Receives this instance.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string Receive()
        {
            // Takes the first message off the queue, waiting up to 5 seconds. As with Peek, the
            // timeout raises a MessageQueueException that is logged and rethrown.
            bool ignoreComponent;
            string receive = string.Empty;
            Message theMessage = null;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = _Msmq != null;
                    if (ignoreComponent)
                    {
                        theMessage = _Msmq.Receive(new TimeSpan(0, 0, 5));
                        ignoreComponent = theMessage != null;
                        if (ignoreComponent)
                        {
                            // The same string XML formatter as in Peek and Send is needed, so that
                            // Body turns back into the text that was sent.
                            theMessage.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                            receive = theMessage.Body.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQReceive), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
                ignoreComponent = theMessage != null;
                if (ignoreComponent)
                {
                    theMessage.Dispose();
                }
            }
            return receive;
        }
        /// <summary>
        /// Sends the specified MSG.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Send(string msg)
        {
            bool ignoreComponent;
            bool status = false;
            // The Message is built before the lock is taken, with a string XML formatter, so it is
            // created even when the lock times out or validation fails.
            Message theMessage = new Message(msg, new XmlMessageFormatter(new Type[] { typeof(string) }));
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    // Text that fails Validation.CheckString with a limit of 200 is not sent and
                    // false is returned, and so is any text sent while no queue is open.
                    ignoreComponent = Validation.CheckString(msg, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = _Msmq != null;
                        if (ignoreComponent)
                        {
                            // The queue's own formatter is also set to the string XML formatter
                            // that Peek and Receive apply when reading.
                            _Msmq.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                            _Msmq.Send(theMessage);
                            // status becomes true only after MSMQ accepted the message without
                            // throwing. Delivery to a reader is not confirmed.
                            status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxMSMQSend), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
                ignoreComponent = msg != null;
                if (ignoreComponent)
                {
                    theMessage.Dispose();
                }
            }
            return status;
        }
    }
    /// <summary>
    /// Class SB_Script.
    /// </summary>
    public static class SB_Script
    {
        /// <summary>
        /// The _locker
        /// </summary>
        static volatile object _Locker = new object();
        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Delete(string theFile, string location)
        {
            // Each SB_Script method follows the same path. It takes _Locker for up to 5 seconds,
            // checks the file with Validation.CheckString and a limit of 200, checks the location
            // with Validation.CheckChannel, then calls InterfaceClient.WcfScript with a
            // ScriptBoxService command code, the file, a runtime and the lowercased location. Any
            // failed step returns false.
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // Commands other than running a script pass 0 as the runtime.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Delete, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each method logs under its own dictionary message and then rethrows, so callers
                // still receive the exception.
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptDelete), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if the specified file exists; otherwise, <c>false</c>.</returns>
        public static bool Exists(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // Asks the location whether the file exists, using the Script_Exist
                            // command code.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Exist, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptExists), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Determines whether the specified file is running.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if the specified file is running; otherwise, <c>false</c>.</returns>
        public static bool IsRunning(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // The running state is reported by the remote side for the given file
                            // name.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Is_Running, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptIsRunning), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
    	/// Kills the specified file.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Kill(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // The Script_Kill command asks the location to stop the named script.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Kill, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptKill), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// News the script.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool NewScript(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // Script_New asks the location to create the named script.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_New, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptNew), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Runs the script.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="runtime">The runtime.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool RunScript(string theFile, int runtime, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        // Run requests also need the runtime to pass Validation.CheckInt with
                        // bounds 0 and 9999 before anything is sent. For example, a runtime of 30
                        // continues to the channel check, while a runtime CheckInt rejects returns
                        // false without contacting the location.
                        ignoreComponent = Validation.CheckInt(runtime, 0, 9999);
                        if (ignoreComponent)
                        {
                            ignoreComponent = Validation.CheckChannel(location);
                            if (ignoreComponent)
                            {
                                // Only this command forwards the caller's runtime. The server side
                                // hands it to CacheDragAndDropFile.Add.
                                status = InterfaceClient.WcfScript(ScriptBoxService.Script_Run, theFile, runtime, location.ToLower(CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptRun), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Sends the specified file.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool Send(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // A relative file name is resolved against Application.StartupPath
                            // followed by XmlSetting.Dir.Script, while a rooted path is kept as
                            // given. The two parts are joined by plain concatenation, so any
                            // separator between them has to be part of XmlSetting.Dir.Script.
                            ignoreComponent = System.IO.Path.IsPathRooted(theFile);
                            if (!ignoreComponent)
                            {
                                theFile = System.IO.Path.Combine(Application.StartupPath + XmlSetting.Dir.Script, theFile);
                            }
                            // A message made of Script_Send followed by the resolved path is sent
                            // first, and its result is ignored. Only the WcfScript result that
                            // follows is returned.
                            InterfaceClient.WcfMessage(LanguageSys.Common,
                            ScriptBoxService.Script_Send + theFile, false, location.ToLower(CultureInfo.CurrentCulture));
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Send, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptSend), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
        /// <summary>
        /// Updates the script.
        /// </summary>
        /// <param name="theFile">The file.</param>
        /// <param name="location">The location.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        public static bool UpdateScript(string theFile, string location)
        {
            bool ignoreComponent = false;
            bool status = false;
            try
            {
                //
                // Captures the wait handle.
                //
                ignoreComponent = Monitor.TryEnter(_Locker, 5000);
                if (ignoreComponent)
                {
                    ignoreComponent = Validation.CheckString(theFile, 200);
                    if (ignoreComponent)
                    {
                        ignoreComponent = Validation.CheckChannel(location);
                        if (ignoreComponent)
                        {
                            // Script_Update asks the location to update the named script, and the
                            // result comes from InterfaceClient.WcfScript.
                            status = InterfaceClient.WcfScript(ScriptBoxService.Script_Update, theFile, 0, location.ToLower(CultureInfo.CurrentCulture));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FileIO.SystemExceptionLog(Dictionary.ScriptBoxMessage(DictionaryIndex.ScriptBoxScriptUpdate), ex);
                throw;
            }
            finally
            {
                if (Monitor.IsEntered(_Locker))
                {
                    Monitor.Exit(_Locker);
                }
            }
            return status;
        }
    }
}
