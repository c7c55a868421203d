using System;
using System.Linq;
/// <summary>
/// The request GridLoader.Run takes: the program's command-line arguments after its own name, the
/// command first and its argument second.
/// </summary>
internal static class SessionRegistry
{
    internal static string[] ar()
    {
        return Environment.GetCommandLineArgs().Skip(1).ToArray();
    }
}
