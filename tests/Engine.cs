using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using FenroVik.ScriptBox.SBapi;
using Xunit;

// The caches are process-wide statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the built SBapi.exe as a user does, or serves the engine's bus in this process.
/// </summary>
public sealed class Engine : IDisposable
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Engine).Assembly.CodeBase).LocalPath), "..", "..", "..", ".."));
    private readonly Process process = new Process();
    private readonly StringBuilder output = new StringBuilder();

    public Engine(params string[] args)
    {
        process.StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "build", "SBapi", "SBapi.exe") + "\" " + string.Join(" ", args))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        process.StartInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
        process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    /// <summary>Waits until the output holds every text, or 60 seconds; gives the output.</summary>
    public string WaitFor(params string[] texts)
    {
        for (int i = 0; i < 600 && !Array.TrueForAll(texts, Output.Contains); i++)
            Thread.Sleep(100);
        return Output;
    }

    /// <summary>Waits for the engine to end by itself; gives its exit code.</summary>
    public int WaitForExit()
    {
        Assert.True(process.WaitForExit(60000), Output);
        process.WaitForExit();
        return process.ExitCode;
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>Writes a C# script whose entry class is the one the shipped settings name.</summary>
    public static string Script(string name, string body)
    {
        return ScriptFile(name, "using System;\nusing System.Threading;\nusing FenroVik.ScriptBox.SBapi;\n"
            + "namespace ScriptBox { public class Script : MarshalByRefObject, IRemoteInterface {\n"
            + "public object Main(object[] parameters) {\n" + body + "\n} } }\n");
    }

    /// <summary>Writes a script file in the tests' own folder; gives its full path.</summary>
    public static string ScriptFile(string name, string text)
    {
        string folder = Path.Combine(Path.GetTempPath(), "sbapi-tests");
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>Gives what a call returns on a thread of its own, which waits for a lock that this thread kept.</summary>
    public static T OnAnotherThread<T>(Func<T> call)
    {
        T result = default(T);
        Thread thread = new Thread(() => result = call());
        thread.Start();
        thread.Join();
        return result;
    }

    /// <summary>Serves the engine's bus in this process, the way Core.SBStartup does.</summary>
    public static void StartBus()
    {
        CacheScriptBoxSetting.Add(CacheApplication.LocalMsgBus, "net.tcp://localhost:18911/ScriptBox");
        RemoteServer.StartRemoteServer(CacheScriptBoxSetting.GetSetting(CacheApplication.LocalMsgBus));
        Assert.True(RemoteServer.CheckForLocalChannel());
    }
}
