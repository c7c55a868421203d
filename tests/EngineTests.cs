/*
 * Runs the built SBapi.exe as a separate process through Engine, one engine per test. Each case is
 * judged only by what that process prints, by its exit code, or by files it writes. The scripts
 * are C# or VB files written to a temporary folder and passed on the command line after the mode.
 */
using System.IO;
using Xunit;

public class EngineTests
{
    [Fact]
    public void ExpressModeRunsTheScriptAndEndsByItself()
    {
        string script = Engine.Script("Express.cs", "Console.WriteLine(\"Express ran in \" + Thread.CurrentThread.Name);\nreturn true;");
        using (Engine engine = new Engine("express", script))
        {
            // In express mode the engine exits on its own with code 0 once the script has run.
            Assert.Equal(0, engine.WaitForExit());
            Assert.Contains("Express ran in Express", engine.Output);
        }
    }

    [Fact]
    public void ConsoleModeServesTheBusToTheExampleScript()
    {
        using (Engine engine = new Engine("console", Path.Combine(Engine.Root, "examples", "Hello.cs")))
        {
            // The engine logs a script's return value as a script setting named after the script.
            // Waiting for that line means Hello.cs has finished.
            string output = engine.WaitFor("cache added script setting, name=Hello, value=");
            Assert.Contains("Hello: sent=True, greeting=Hello from a script, machine=" + System.Environment.MachineName, output);
            Assert.Contains("cache added script setting, name=Hello, value=Hello done", output);
        }
    }

    [Fact]
    public void ScriptFunctionsReachTheEngine()
    {
        string target = Engine.Script("Target.cs", "Console.WriteLine(\"Target ran\");\nreturn \"ran\";");
        string put = Engine.Script("Put.cs", "return 1;");
        string shared = Path.Combine(Path.GetTempPath(), "sbapi-tests-shared");
        Directory.CreateDirectory(shared + "_2123333597");
        File.WriteAllText(Path.Combine(shared + "_2123333597", "Put.cs"), "// the shared cache's older copy");
        File.SetLastWriteTime(Path.Combine(shared + "_2123333597", "Put.cs"), new System.DateTime(2020, 1, 1));
        string longRun = Engine.Script("Long.cs", "Thread.Sleep(60000);\nreturn \"finished\";");
        // The control script runs in its own domain, so it loads the settings first. It waits up
        // to 60 × 250 ms for Long.cs to start, kills it, waits as long again for it to stop, then
        // makes each other SB_Script call and prints every result.
        string control = Engine.Script("Control.cs", @"
            Core.SBStartup(CacheApplication.UsrExpressMode);
            bool running = false, stopped = false;
            for (int i = 0; i < 60 && !running; i++) { running = SB_Script.IsRunning(""Long.cs"", ""server""); Thread.Sleep(250); }
            bool killed = SB_Script.Kill(""Long.cs"", ""server"");
            for (int i = 0; i < 60 && !stopped; i++) { stopped = !SB_Script.IsRunning(""Long.cs"", ""server""); Thread.Sleep(250); }
            bool sent = SB_Script.Send(@""" + put + @""", ""server"");
            bool exists = SB_Script.Exists(""Put.cs"", ""server"");
            SB_Setting.Send(""_2123333105"", @""" + shared + @""", ""server"");
            bool isNew = SB_Script.NewScript(""Put.cs"", ""server"");
            bool deleted = SB_Script.Delete(""Put.cs"", ""server"");
            bool gone = !SB_Script.Exists(""Put.cs"", ""server"");
            bool run = SB_Script.RunScript(@""" + target + @""", 0, ""server"");
            bool logged = SB_System.AppendLog(""Control.log"", ""bare name line"", ""server"");
            Console.WriteLine(""Control: running="" + running + "", killed="" + killed + "", stopped="" + stopped + "", sent="" + sent
                + "", exists="" + exists + "", new="" + isNew + "", deleted="" + deleted + "", gone="" + gone + "", run="" + run + "", logged="" + logged);
            return ""done"";");
        using (Engine engine = new Engine("console", longRun, control))
        {
            string output = engine.WaitFor("Target ran", "name=Control, value=done");
            Assert.Contains("Control: running=True, killed=True, stopped=True, sent=True, exists=True, new=True, deleted=True, gone=True, run=True, logged=True", output);
            // AppendLog resolves a bare log name to a folder under the build tree, and this line
            // reads the log from there.
            Assert.Contains("bare name line", File.ReadAllText(Path.Combine(Engine.Root, "build", "SBapi_2123332658", "Control.log")));
            Assert.Contains("Target ran", output);
            // Long.cs returns "finished" only after its 60-second sleep, so the absence of that
            // text shows the kill took effect.
            Assert.DoesNotContain("value=finished", output);
        }
    }

    [Fact]
    public void AFailingScriptsDomainIsReleased()
    {
        string script = Engine.Script("Throws.cs", "throw new InvalidOperationException(\"script failed\");");
        // Both the thrown exception's text and the fixed marker must appear in the engine's
        // output.
        using (Engine engine = new Engine("console", script))
            Assert.Contains("_2123331109", engine.WaitFor("script failed", "_2123331109"));
    }

    [Fact]
    public void VbScriptRunsAndItsResultIsStored()
    {
        string script = Engine.ScriptFile("VbJob.vb", "Namespace ScriptBox\nPublic Class Script\nInherits System.MarshalByRefObject\nImplements FenroVik.ScriptBox.SBapi.IRemoteInterface\n"
            + "Public Function Main(parameters As Object()) As Object Implements FenroVik.ScriptBox.SBapi.IRemoteInterface.Main\nReturn 6 * 7\nEnd Function\nEnd Class\nEnd Namespace\n");
        // 6 * 7 gives 42, which is stored under the script setting VbJob, the file name without
        // its extension.
        using (Engine engine = new Engine("console", script))
            Assert.Contains("cache added script setting, name=VbJob, value=42", engine.WaitFor("name=VbJob"));
    }

    [Fact]
    public void VbCompileErrorGivesTheCompilersLineAndText()
    {
        string script = Engine.ScriptFile("VbBad.vb", "Namespace ScriptBox\nPublic Class Script\nPublic Function Main() As Object\nReturn Undefined\nEnd Function\nEnd Class\nEnd Namespace\n");
        // "Return Undefined" is the fourth line of the file, so the error reports Line: 4 with the
        // VB compiler's message.
        using (Engine engine = new Engine("console", script))
            Assert.Contains("Line: 4 File: VbBad.vb Error: 'Undefined' is not declared.", engine.WaitFor("File: VbBad.vb"));
    }
}
