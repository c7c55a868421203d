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
            Assert.Equal(0, engine.WaitForExit());
            Assert.Contains("Express ran in Express", engine.Output);
        }
    }

    [Fact]
    public void ConsoleModeServesTheBusToTheExampleScript()
    {
        using (Engine engine = new Engine("console", Path.Combine(Engine.Root, "examples", "Hello.cs")))
        {
            string output = engine.WaitFor("cache added script setting, name=Hello, value=");
            Assert.Contains("Hello: sent=True, greeting=Hello from a script, machine=" + System.Environment.MachineName, output);
            Assert.Contains("cache added script setting, name=Hello, value=Hello done", output);
        }
    }
}
