/*
 * Generated strongly typed resource class that holds a static ResourceManager field and a static
 * CultureInfo field for resource lookup.
 */
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Resources;
using System.Globalization;
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceHolder
{
	private static global::System.Resources.ResourceManager resourceMan;
	private static global::System.Globalization.CultureInfo resourceCulture;
}
