/*
 * Checks the engine's rules directly, without the bus: encryption and hashing, the validation
 * helpers, the behaviour of the settings, trigger, domain-watcher and message caches, and how the
 * system state moves between requests.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FenroVik.ScriptBox.SBapi;
using Xunit;

public class RuleTests
{
    [Fact]
    public void CryptoRoundTrip()
    {
        string cipher = Crypto.EncryptString("a secret");
        Assert.NotEqual("a secret", cipher);
        Assert.Equal("a secret", Crypto.DecryptString(cipher));
        // An empty input encrypts to an empty string rather than to a cipher.
        Assert.Equal(string.Empty, Crypto.EncryptString(string.Empty));
    }

    [Fact]
    public void HashVerifiesAndAMismatchClearsTheSerialNumber()
    {
        string key = Hash.ComputeHash("SN-1");
        Assert.Equal(44, key.Length);
        Assert.True(Hash.VerifyHash("SN-1", key));

        // When a serial number is set, a failed VerifyHash also clears it.
        CacheApplication.SerialNumber = "SN-2";
        Assert.False(Hash.VerifyHash("SN-2", key));
        Assert.Equal(string.Empty, CacheApplication.SerialNumber);
    }

    [Fact]
    public void ValidationRules()
    {
        Assert.True(Validation.ValidateSetting("text", CacheApplication.ErrorMsg));
        Assert.True(Validation.ValidateSetting("12", CacheApplication.ErrorNum));
        Assert.False(Validation.ValidateSetting("twelve", CacheApplication.ErrorNum));
        Assert.True(Validation.ValidateSetting("False", CacheApplication.ErrorBool));
        Assert.False(Validation.ValidateSetting("no", CacheApplication.ErrorBool));
        // A type name such as Double is refused.
        Assert.False(Validation.ValidateSetting("text", "Double"));

        // Both bounds are inclusive: 0 and 9999 pass, while -1 and 10000 fail.
        Assert.True(Validation.CheckInt(0, 0, 9999));
        Assert.True(Validation.CheckInt(9999, 0, 9999));
        Assert.False(Validation.CheckInt(10000, 0, 9999));
        Assert.False(Validation.CheckInt(-1, 0, 9999));

        // The length limit is inclusive: 200 characters pass and 201 fail. An empty string also
        // fails.
        Assert.True(Validation.CheckString(new string('x', 200), 200));
        Assert.False(Validation.CheckString(new string('x', 201), 200));
        Assert.False(Validation.CheckString(string.Empty, 200));

        // Server and client are accepted in any case, while other names and null are refused.
        Assert.True(Validation.CheckChannel("Server"));
        Assert.True(Validation.CheckChannel("client"));
        Assert.False(Validation.CheckChannel("scriptbox"));
        Assert.False(Validation.CheckChannel(null));

        // Only the file name is kept, and its folder is replaced by the bin folder under the
        // startup path.
        Assert.Equal(Path.Combine(Application.StartupPath + "\\bin", "Job.cs"),
            Validation.ValidateFullScriptPath("/any/folder/Job.cs"));
    }

    [Fact]
    public void ScriptBoxSettingsMatchNamesIgnoringCaseButRemoveExactly()
    {
        Assert.True(CacheScriptBoxSetting.Add("RuleName", "1"));
        // Add matches an existing name ignoring case, so it returns false but still replaces the
        // value. Remove needs the exact case, so only "RuleName" removes the entry.
        Assert.False(CacheScriptBoxSetting.Add("rulename", "2"));
        Assert.Equal("2", CacheScriptBoxSetting.GetSetting("RULENAME"));
        Assert.False(CacheScriptBoxSetting.Remove("rulename"));
        Assert.True(CacheScriptBoxSetting.Remove("RuleName"));
        Assert.Equal(string.Empty, CacheScriptBoxSetting.GetSetting("RuleName"));

        // The licence stays the express one, so any maxthreads value is held at its limit.
        CacheApplication.MaxThreads = 10;
        CacheScriptBoxSetting.Add(CacheApplication.AppThreads, "8");
        Assert.Equal("2", CacheScriptBoxSetting.GetSetting("maxthreads"));
        Assert.Equal(CacheApplication.GetExpressModeMaxThreads, CacheApplication.MaxThreads);
    }

    [Fact]
    public void SystemStateTransitions()
    {
        // Paused is never left: run the rule in a domain of its own.
        AppDomain domain = AppDomain.CreateDomain("states", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            domain.DoCallBack(StateWalk);
            Assert.Equal("Off Running Running Off waiting Paused Paused", domain.GetData("states"));
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void StateWalk()
    {
        string states = CacheSystem.GetSystemState;
        foreach (string request in new[] { "Running", "Paused", "Stop", CacheApplication.SysActive, "Paused", CacheApplication.SysActive })
        {
            CacheSystem.SetSystemState(request);
            states += " " + CacheSystem.GetSystemState;
        }
        // The callback runs in the other domain, so its result comes back through domain data.
        AppDomain.CurrentDomain.SetData("states", states);
    }

    [Fact]
    public void TriggerQueuesItsScriptOncePerSend()
    {
        CacheTrigger.Purge();
        CacheDragAndDropFile.Purge();
        Assert.True(CacheTrigger.Add("/jobs/Job.cs", 5, "nightly"));
        // A second trigger under an existing name is refused.
        Assert.False(CacheTrigger.Add("/jobs/Other.cs", 0, "nightly"));

        // An armed trigger that has not been sent queues nothing. One Send followed by two Process
        // passes queues its script only once.
        CacheTrigger.Process();
        Assert.Equal(0, CacheDragAndDropFile.Count());

        Assert.True(CacheTrigger.Send("nightly"));
        CacheTrigger.Process();
        CacheTrigger.Process();
        Assert.Equal(1, CacheDragAndDropFile.Count());
        Assert.Equal(new[] { "/jobs/Job.cs", "5" }, CacheDragAndDropFile.Get());
        Assert.False(CacheTrigger.Send("unknown"));
    }

    [Fact]
    public void CachesKeepNoLockAfterAFailedRead()
    {
        CacheDragAndDropFile.Purge();
        // Reading an empty queue must release its lock. The add runs on another thread because a
        // lock held by this thread would not block this thread.
        CacheDragAndDropFile.Get();
        Assert.True(Engine.OnAnotherThread(() => CacheDragAndDropFile.Add("/jobs/Next.cs", 0)));
        CacheDragAndDropFile.Purge();

        // The watcher reads the name of a domain that is already unloaded.
        AppDomain domain = AppDomain.CreateDomain("gone");
        // The unloaded domain's name cannot be read, so it drops out of GetList. Its entry still
        // counts for IsRunning until RemoveDomain.
        CacheDomainWatcher.Add(domain, "Gone.cs", 0);
        AppDomain.Unload(domain);
        Assert.Empty(CacheDomainWatcher.GetList);
        Assert.True(Engine.OnAnotherThread(() => CacheDomainWatcher.IsRunning("Gone.cs")));
        CacheDomainWatcher.RemoveDomain(domain);
        Assert.False(CacheDomainWatcher.IsRunning("Gone.cs"));
        // An add and a remove on another thread show the failed reads left no lock held.
        Assert.True(Engine.OnAnotherThread(() => { CacheDomainWatcher.Add(AppDomain.CurrentDomain, "Here.cs", 0); return CacheDomainWatcher.RemoveDomain(AppDomain.CurrentDomain); }));
    }

    [Fact]
    public void MessagesKeepTheNewest500AndLocalOnesOnlyAtMessageLevel()
    {
        CacheMessage.Purge();
        CacheApplication.MessageLevel = false;
        // A local message is accepted but not kept while MessageLevel is off.
        Assert.True(CacheMessage.Add("local", false));
        Assert.Empty(CacheMessage.GetList);

        // Adding m0 to m500, 501 messages in all, keeps the newest 500. m0 is dropped, so the list
        // runs from m1 to m500.
        for (int i = 0; i <= 500; i++)
            CacheMessage.Add("m" + i, true);
        Assert.Equal(500, CacheMessage.GetList.Count);
        Assert.EndsWith("m1", CacheMessage.GetList[0]);
        Assert.EndsWith("m500", CacheMessage.GetList[499]);
        // Sets MessageLevel back on for later tests.
        CacheApplication.MessageLevel = true;
    }
}
