' Starts the script core, sends a greeting setting to the server, reads it back and prints the
' outcome with the server's machine name.
Imports System
Imports FenroVik.ScriptBox.SBapi

Namespace ScriptBox
    ' The VB twin of Hello.cs.
    Public Class Script
        Inherits MarshalByRefObject
        Implements IRemoteInterface

        Public Function Main(parameters As Object()) As Object Implements IRemoteInterface.Main
            Core.SBStartup(CacheApplication.UsrExpressMode)
            Dim sent As Boolean = SB_Setting.Send("Greeting", "Hello from a script", "server")
            Dim greeting As String = SB_Setting.Receive("Greeting", "server")
            Console.WriteLine("Hello: sent=" & sent & ", greeting=" & greeting & ", machine=" & SB_System.MachineName("server"))
            ' Main ignores parameters and hands this fixed string back to its caller.
            Return "Hello done"
        End Function
    End Class
End Namespace
