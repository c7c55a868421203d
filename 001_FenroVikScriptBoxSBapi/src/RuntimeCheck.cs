using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal static partial class RuntimeCheck
{
 static RuntimeCheck.CheckState state = new RuntimeCheck.CheckState();
 private sealed class Verifier
 {
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static int Compute()
  {
   // Returns a fixed value when called from another assembly or when ac() reports false; otherwise
   // the result is combined from the listed types.
   if (Assembly.GetCallingAssembly() != typeof(RuntimeCheck.Verifier).Assembly || !RuntimeCheck.ac())
    return 1106695601;
   return RuntimeCheck.e.ah(RuntimeCheck.ab(typeof(RuntimeCheck.Verifier)), RuntimeCheck.e.aj(RuntimeCheck.e.ai(RuntimeCheck.ab(typeof(RuntimeCheck.j)), RuntimeCheck.ab(typeof(RuntimeCheck.f))), RuntimeCheck.e.aj(RuntimeCheck.ab(typeof(RuntimeCheck.h)) ^ unchecked(-~~-(-~-~~-~-995425279)), RuntimeCheck.j.ao())));
  }
 }
 /// <summary>
 /// Holds two integers for RuntimeCheck; they are set nowhere in this class.
 /// </summary>
 private sealed class CheckState
 {
  private int first;
  private int second;
 }
}
