/*
 * Calls each SB_ class the way a client does, over the WCF bus to an engine served in this same
 * process, so each result can be checked directly against the engine's static caches. The "server"
 * channel reaches the local bus, and "client" reaches the address in the RemoteMsgBus setting. The
 * caches outlive each test, so tests purge or restore what they touch.
 */
using System;
using System.IO;
using System.Threading;
using FenroVik.ScriptBox.SBapi;
using Xunit;

/// <summary>
/// The SB_ classes as a client calls them, over the bus to an engine served in this process.
/// </summary>
public class ApiTests
{
    public ApiTests()
    {
        // xUnit builds a new instance for each test, so the bus is registered and its channel
        // asserted open before every test.
        Engine.StartBus();
    }

    [Fact]
    public void SettingSendReceiveDelete()
    {
        Assert.True(SB_Setting.Send("Colour", "blue", "server"));
        // Reading the cache directly shows that the bus call landed in this process's engine.
        Assert.Equal("blue", CacheScriptBoxSetting.GetSetting("Colour"));
        Assert.Equal("blue", SB_Setting.Receive("Colour", "server"));
        Assert.True(SB_Setting.Delete("Colour", "server"));
        // A deleted name reads back as an empty string.
        Assert.Equal(string.Empty, CacheScriptBoxSetting.GetSetting("Colour"));
    }

    [Fact]
    public void ScriptSettingsBelongToTheCallingScript()
    {
        string received = null;
        int ownCount = -1, allCount = -1;
        bool sent = false, deleted = false, purged = false;
        // Script settings are kept per calling script, here the thread named Nightly. Other's
        // Limit is added first, so Nightly's list holds Limit and Mode (2) while "*.*" lists all
        // three. Purge then clears only Nightly's entries and leaves Other's value.
        Thread script = new Thread(() =>
        {
            sent = SB_ScriptSetting.Send("Limit", "7", "server");
            SB_ScriptSetting.Send("Mode", "fast", "server");
            received = SB_ScriptSetting.Receive("Limit", "server");
            ownCount = SB_ScriptSetting.GetSettingList("Nightly", "server").Count;
            allCount = SB_ScriptSetting.GetSettingList("*.*", "server").Count;
            deleted = SB_ScriptSetting.Delete("Limit", "server");
            purged = SB_ScriptSetting.Purge("server");
        });
        CacheScriptSetting.Add("Other", "Limit", "1");
        script.Name = "Nightly";
        script.Start();
        script.Join();

        Assert.True(sent);
        Assert.Equal("7", received);
        Assert.Equal(2, ownCount);
        Assert.Equal(3, allCount);
        Assert.True(deleted);
        Assert.True(purged);
        Assert.Empty(CacheScriptSetting.GetList("Nightly"));
        Assert.Equal("1", CacheScriptSetting.GetSetting("Other", "Limit"));
        // Removes the entry this test put in the shared cache.
        CacheScriptSetting.Purge("Other");
    }

    [Fact]
    public void SystemReportsTheEngine()
    {
        string log = Path.Combine(Path.GetTempPath(), "sbapi-tests-system.log");
        // Deleting first leaves the log holding exactly the one appended line and its newline.
        File.Delete(log);
        Assert.True(SB_System.AppendLog(log, "logged line", "server"));
        Assert.Equal("logged line" + Environment.NewLine, File.ReadAllText(log));

        Assert.Equal(Environment.MachineName, SB_System.MachineName("server"));
        Assert.True(SB_System.PhysicalMemory("server") > 0);
        Assert.True(SB_System.ProcessorTime("server") > TimeSpan.Zero);
        Assert.True(SB_System.CpuUsage("server") >= 0);
        Assert.Equal(CacheThreads.Count(), SB_System.ScriptCount("server"));

        CacheAssemblyUsingFile.Add("Listed.dll");
        Assert.Contains("Listed.dll", SB_System.GetAssemblyList("server"));
        CacheMessage.Purge();
        CacheMessage.Add("listed message", true);
        Assert.Contains(SB_System.GetMessageList("server"), line => line.EndsWith("listed message", StringComparison.Ordinal));
        CacheDomainWatcher.Add(AppDomain.CurrentDomain, "Listed.cs", 0);
        // Script list lines begin with the script's name, and setting list lines begin with "name,
        // ".
        Assert.Contains(SB_System.GetScriptList("server"), line => line.StartsWith("Listed.cs", StringComparison.Ordinal));
        CacheDomainWatcher.RemoveDomain(AppDomain.CurrentDomain);
        Assert.Contains(SB_System.GetSettingList("server"), line => line.StartsWith(CacheApplication.LocalMsgBus + ", ", StringComparison.Ordinal));

        // The remote bus, opened on this engine's own address, answers "client" calls.
        string local = CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus);
        // Pointing the remote channel at this engine's own address lets a "client" call be
        // answered here. CloseRemoteChannel then resets RemoteMsgBus to the local address,
        // overwriting the value set just before it.
        SB_System.OpenRemoteChannel(local);
        Assert.Equal(Environment.MachineName, SB_System.MachineName("client"));
        CacheScriptBoxSetting.Add(CacheApplication.RemoteMsgBus, "net.tcp://localhost:18912/Elsewhere");
        SB_System.CloseRemoteChannel();
        Assert.Equal(local, CacheScriptBoxSetting.GetSetting(CacheApplication.RemoteMsgBus));

        // Close is refused in console mode; elsewhere it lets the engine end.
        CacheSystem.SetKeepInMemory(true);
        // In console mode Close returns false and the keep-in-memory flag stays set. In express
        // mode it returns true and clears the flag. The finally block restores console mode for
        // later tests.
        Assert.False(SB_System.Close("server"));
        Assert.True(CacheSystem.GetKeepInMemory);
        CacheApplication.DisplayMode = CacheApplication.UsrExpressMode;
        try
        {
            Assert.True(SB_System.Close("server"));
            Assert.False(CacheSystem.GetKeepInMemory);
        }
        finally
        {
            CacheApplication.DisplayMode = CacheApplication.UsrConsoleMode;
        }
    }

    [Fact]
    public void TriggerArmedAndFiredQueuesItsScript()
    {
        CacheTrigger.Purge();
        CacheDragAndDropFile.Purge();
        // Each RunScript arms a trigger holding a script path, a number and a name. Only the one
        // that is sent gets queued.
        Assert.True(SB_Trigger.RunScript("/jobs/Report.cs", 3, "report", "server"));
        Assert.True(SB_Trigger.RunScript("/jobs/Spare.cs", 0, "spare", "server"));
        Assert.Equal(2, SB_Trigger.Count("server"));
        Assert.True(SB_Trigger.Send("report", "server"));

        // One SBProcess pass moves the fired trigger into the drag-and-drop queue as its path and
        // its number, the number as text.
        Core.SBProcess();
        Assert.Equal(new[] { "/jobs/Report.cs", "3" }, CacheDragAndDropFile.Get());

        Assert.True(SB_Trigger.Delete("spare", "server"));
        Assert.Equal(1, SB_Trigger.Count("server"));
        Assert.True(SB_Trigger.Purge("server"));
        Assert.Equal(0, CacheTrigger.Count());
    }

    [Fact]
    public void MessageSendAndPurge()
    {
        // MessageLevel is set so the client's message is stored whatever origin flag it carries.
        CacheApplication.MessageLevel = true;
        Assert.True(SB_Message.Send("from a client", "server"));
        Assert.Contains(CacheMessage.GetList, line => line.EndsWith("from a client", StringComparison.Ordinal));
        Assert.True(SB_Message.Purge("server"));
        Assert.Empty(CacheMessage.GetList);
    }

    [Fact]
    public void ConsoleSendThenReceive()
    {
        // Draining first drops text left by earlier tests. The loop then gathers output for up to
        // 50 × 100 ms, because the console text is not assumed to arrive at once.
        SB_Console.Receive();
        SB_Console.Send("to the console", "server");
        string received = string.Empty;
        for (int i = 0; i < 50 && !received.Contains("to the console"); i++)
        {
            Thread.Sleep(100);
            received += SB_Console.Receive();
        }
        Assert.Contains("to the console" + Environment.NewLine, received);
    }

    [Fact]
    public void RejectedCallsNeverReachTheEngine()
    {
        // Each call breaks one rule and must fail without touching the caches: an empty name, a
        // channel other than server or client, a 201-character value, and 10000, one above the
        // 0–9999 range that CheckInt accepts in RuleTests.
        Assert.False(SB_Setting.Send(string.Empty, "value", "server"));
        Assert.False(SB_Setting.Send("Rejected", "value", "elsewhere"));
        Assert.False(SB_Setting.Send("Rejected", new string('x', 201), "server"));
        Assert.Equal(string.Empty, CacheScriptBoxSetting.GetSetting("Rejected"));
        Assert.False(SB_Trigger.RunScript("/jobs/Late.cs", 10000, "late", "server"));
        Assert.Equal(0, CacheTrigger.Count());
    }

    [Fact]
    public void AnUnreachableBusGivesFalseAndLogsTheFailedCall()
    {
        CacheMessage.Purge();
        CacheScriptBoxSetting.Add(CacheApplication.RemoteMsgBus, "net.tcp://localhost:18913/Nobody");
        // Nothing listens on this address, so the call returns false. A message containing
        // C._scriptBoxSetting is logged and the remote status becomes InterfaceErr.
        Assert.False(SB_Setting.Send("Unreachable", "value", "client"));
        Assert.Contains(CacheMessage.GetList, line => line.Contains(C._scriptBoxSetting));
        Assert.Equal(C.InterfaceErr, CacheApplication.RemoteMsgBusStatus);

        // A call that then reaches the remote bus sets its status back, and the local one stays.
        CacheApplication.LocalMsgBusStatus = C.TimedOut;
        // The local status was set to TimedOut as a marker. A successful remote call resets only
        // the remote status to OK.
        CacheScriptBoxSetting.Add(CacheApplication.RemoteMsgBus, CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus));
        Assert.True(SB_Setting.Send("Reachable", "value", "client"));
        Assert.Equal(C.OK, CacheApplication.RemoteMsgBusStatus);
        Assert.Equal(C.TimedOut, CacheApplication.LocalMsgBusStatus);
        // Restores the local status for later tests.
        CacheApplication.LocalMsgBusStatus = C.OK;
    }

    [Fact]
    public void TheBusOpensAgainAfterItIsClosed()
    {
        // Closing the server drops the local channel. StartBus then reopens it and asserts it is
        // up, leaving the bus served for the tests that follow.
        RemoteServer.CloseWcfServer();
        Assert.False(RemoteServer.CheckForLocalChannel());
        Engine.StartBus();
    }
}
