using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Reflection;
using System.Security.Permissions;
using System.Security.Policy;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

namespace FenroVik.ScriptBox.SBapi
    {
    /// <summary>description of class ScriptEngine</summary>
    /// <remarks>description of class ScriptEngine
    /// The class allows for a [.cs] or [.vb] source code script to be compiled into a library
    /// and run within an isolated application domain.</remarks>
    public class ScriptEngine
        {
        #region members

        /// <summary>Provider member</summary>
        /// <remarks>Provider member</remarks>
        private CodeDomProvider provider;

        /// <summary>Compiler parameters member</summary>
        /// <remarks>Compiler parameters member</remarks>
        private CompilerParameters param = new CompilerParameters();

        #endregion

        #region constructors

        /// <summary>Initializes a new instance of the ScriptEngine class</summary>
        /// <remarks>Initializes a new instance of the ScriptEngine class</remarks>
        public ScriptEngine()
            {
            }

        #endregion

        #region methods

        /// <summary>Determine the code language either .cs or .vb</summary>
        /// <remarks>Determine the code language either .cs or .vb</remarks>
        private bool set_LanguageProvider(string theFile)
            {
            // Path.GetExtension gives null only for null input. A file with no extension yields an
            // empty string, which matches neither branch, so the method returns false unless
            // provider was already set on this instance.
            string ext = null;
            bool ret = false;
            try
                {
                ext = Path.GetExtension(theFile);
                if (ext != null && ext.ToLower(CultureInfo.CurrentCulture) == ".cs")
                    {
                    // "CSharp" and "vb" are language names registered with CodeDomProvider. An
                    // unregistered name throws, which lands in the catch and returns false.
                    provider = CodeDomProvider.CreateProvider("CSharp");
                    }
                else if (ext != null && ext.ToLower(CultureInfo.CurrentCulture) == ".vb")
                    {
                    provider = CodeDomProvider.CreateProvider("vb");
                    }
                if (provider != null)
                    {
                    ret = true;
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::set_LanguageProvider>", ex);
                }
            return ret;
            }

        /// <summary>Sets the default assembly attributes</summary>
        /// <remarks>Sets the default assembly attributes</remarks>
        private void set_Parameters(string theFile, string theModule)
            {
            try
                {
                // The assembly is written to disk rather than kept in memory, because RunDomain
                // has the child domain load it by path.
                param.GenerateInMemory = false;
                // For example, "C:\s\job.cs" with module "3" gives "C:\s\job.cs3.dll". RunDomain
                // builds the same name to load the library, and set_Cleanup builds it again to
                // delete it, so all three must stay in step.
                param.OutputAssembly = theFile + theModule + ".dll";
                // Temporary compiler files go to StartupPath\bin and are kept (true). set_Cleanup
                // later removes the ones whose name matches this collection's BasePath.
                param.TempFiles = new TempFileCollection(Application.StartupPath + "\\bin", true);
                }
            catch (Exception e)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::set_Parameters>", e);
                }
            }

        /// <summary>Used to set cached assemblies referenced by any console to library files [*.dll]</summary>
        /// <remarks>Used to set cached assemblies referenced by any console to library files [*.dll]</remarks>
        private void set_CachedAssemblies()
            {
            try
                {
			    // Each cached reference is looked up in StartupPath first, then StartupPath\bin.
			    // Otherwise the bare name is handed to the compiler's own search.
			    Collection<string> list = CacheAssemblyUsingFile.GetList;
                foreach (string item in list)
                    {
					string theFile = Application.StartupPath;
					string fullPath = Path.Combine(theFile, item);
					if (File.Exists(fullPath))
						{
						param.ReferencedAssemblies.Add(fullPath);
						}
					else
						{
						theFile = Application.StartupPath + "\\bin\\";
						fullPath = Path.Combine(theFile, item);
						if (File.Exists(fullPath))
							{
							param.ReferencedAssemblies.Add(fullPath);
							}
						else
							{
							param.ReferencedAssemblies.Add(item);
							}
						}
					}
                }
            catch (Exception e)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::set_CachedAssemblies>", e);
                }
            }

        /// <summary>Used to find the script file, either at the given path or within the bin folder</summary>
        /// <remarks>Used to find the script file, either at the given path or within the bin folder</remarks>
        private static string get_SourceCode(string theFile)
            {
            // Callers get an empty string, not null, when the file is missing at both places.
            string ret = string.Empty;
            try
                {
                if (File.Exists(theFile) == true)
                    {
                    ret = theFile;
                    }
                else
                    {
                    // The fallback drops any directory in theFile and looks only for its file name
                    // under StartupPath\bin.
                    string fullPath = Validation.ValidateFullScriptPath(theFile);
                    if (File.Exists(fullPath) == true)
                        {
                        ret = fullPath;
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::get_SourceCode>", ex);
                }
            return ret;
            }

        /// <summary>Compiles a script file into a library</summary>
        /// <remarks>Compiles a script file into a library, returns true when the compilation finished without errors</remarks>
        public bool Load(string theFile, string domainNumber)
            {
            string scriptPath = null;
            string sourceCode = null;
            bool ret = false;
            try
                {
                if (set_LanguageProvider(theFile) != true)
                    {
                    // failed to load provider parameters
                    CacheMessage.Add("no language provider for script " + Path.GetFileName(theFile), true);
                    }
                else
                    {
                    // first we need a unique name for the file 
                    set_Parameters(theFile, domainNumber);
                    // we need to let the provider know which assemblies to use
                    set_CachedAssemblies();
                    // get the path of the script file
					scriptPath = get_SourceCode(theFile);
                    // The compiled library is named from theFile, not scriptPath, so it lands
                    // beside the given path even when the source came from bin.
                    sourceCode = FileIoInternal.LoadScript(scriptPath);
                    // need to check if there is source code, if there is continue if not abort;
                    if (sourceCode.Length <= 0)
                        {
                        CacheMessage.Add("not compiling, script running asynchonously " + Path.GetFileName(theFile), true);
                        }
                    else
                        {
                        // The state reads "running" only while the compiler runs and returns to
                        // "waiting" once results are back, whether or not the compile succeeded.
                        CacheSystem.SetSystemState("running");
                        CacheMessage.Add("compiling script " + Path.GetFileName(theFile) + domainNumber, false);
                        // using the code provider we create 
                        // the compiled assembly 
                        CompilerResults results = provider.CompileAssemblyFromSource(param, new String[] {sourceCode});
                        // check if the compilation of the source file finished without errors
                        if (results.Errors.Count == 0)
                            {
                            // the return value is true [good compile]
                            ret = true;
                            }
                        else
                            {
                            // display the errors in the compile
                            foreach(CompilerError error in results.Errors)
                                {
                                // Every compiler error is reported separately, with its line in
                                // the script source, the script file name and the error text.
                                CacheMessage.Add("Line: " + error.Line.ToString(CultureInfo.CurrentCulture) + " File: " + Path.GetFileName(theFile) + " Error: " + error.ErrorText, true);
                                }
                            }
                        CacheSystem.SetSystemState("waiting");
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::Load>", ex);
                }
            return ret;
            }

        /// <summary>Compiles a script and runs it within a new application domain</summary>
        /// <remarks>Compiles a script and runs it within a new application domain, returns the value of the script</remarks>
        public object RunDomain(string theFile, string theModule, int runtime)
            {
            AppDomainSetup info;
            Evidence evidence;
            bool error = false;
            string internalDomainNumber = string.Empty;
            object retvalue = null;
            AppDomain domain = null;
            try
                {
                // The child domain shares this domain's base directory and configuration file, so
                // the Loader type and host assemblies resolve there the same way. Code download is
                // turned off.
                info = new AppDomainSetup();
                info.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                info.DisallowBindingRedirects = false;
                info.DisallowCodeDownload = true;
                info.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                // The child domain is created with the host domain's own evidence.
                evidence = AppDomain.CurrentDomain.Evidence;
                // This one value names the domain, suffixes the compiled library and is passed to
                // set_Cleanup. It is what ties the three together for a run.
                internalDomainNumber = CacheDomains.Get();
                domain = AppDomain.CreateDomain(internalDomainNumber, evidence, info);
                // The resolver runs whenever the child domain fails to locate an assembly.
                domain.AssemblyResolve += new ResolveEventHandler(ScriptEngine.AssemblyResolver);
                // first we need a file name and a unique number for the domain
                bool loadLibary = this.Load(theFile, internalDomainNumber);
                if (loadLibary == true)
                    {
                    CacheSystem.SetSystemState("executing");
                    CacheMessage.Add("executing script: " + Path.GetFileNameWithoutExtension(theFile)
                        + "." + theModule + internalDomainNumber, false);
                    // then we use that to set up a Loader handler in the new domain
                    Loader loader = (Loader)domain.CreateInstance(typeof(Loader).Assembly.FullName, typeof(Loader).FullName).Unwrap(); // a refelction method
                    // The path matches OutputAssembly from set_Parameters. Every script must
                    // declare the type CacheApplication.Namespace + "." + CacheApplication.Class
                    // and implement IRemoteInterface.
                    IRemoteInterface handle = (IRemoteInterface)loader.Create(theFile + internalDomainNumber + ".dll", CacheApplication.Namespace + "." + CacheApplication.Class, null);
                    // a final check that the script file has loaded correctly means the script can be executed
                    if (handle == null)
                        {
                        CacheMessage.Add("script " + Path.GetFileNameWithoutExtension(theFile) + " can not run, failed library interface", true);
                        }
                    else
                        {
                        // a single empty parameter is passed to the script
                        object[] param = new object[1] {String.Empty};
                        
                        // load watcher, where name = file name being run, which is loaded with the domain and time out value of the
                        // script being run [runtime]
                        CacheDomainWatcher.Add(domain, Path.GetFileName(theFile), runtime);
                        // change system state not scripts being executed
                        CacheSystem.SetSystemState("waiting");
                        // script execution command
                        retvalue = handle.Main(param);
                        }
                    // always release security boundaries after script is executed or fails to register a library interface
                    handle = null;
                    // remove domain watcher otherwise get out of sync error if script ends normally
                    CacheDomainWatcher.RemoveDomain(domain);
                    AppDomain.Unload(domain);
                    // release security boundary
                    domain = null;
                    }
                }
			catch (AppDomainUnloadedException ex)
				{
				// error = true makes the finally block skip unloading the domain again, and makes
				// set_Cleanup skip its two-second wait.
				error = true;
				FileIO.SystemExceptionLog("<ScriptEngine::RunDomain>", ex);
				}
            catch (Exception ex)
                {
				internalDomainNumber = string.Empty;
				FileIO.SystemExceptionLog("<ScriptEngine::RunDomain>", ex);
                }
			finally
				{
				// a domain still loaded after a failed compile or a failing script is released here
				if (domain != null && error != true)
					{
					CacheDomainWatcher.RemoveDomain(domain);
					AppDomain.Unload(domain);
					}
				// Cleanup runs on every path, including when the domain was never created or the
				// compile failed.
				set_Cleanup(theFile, internalDomainNumber, error);
				}
            return retvalue;
            }

        /// <summary>Cleans up compiler unwanted files once a script is run, sleeps main thread</summary>
		/// <remarks>require 2 seconds to make sure appdomain is killed before file unlock</remarks>
        private void set_Cleanup(string theFile, string domainExt, bool error)
            {
            try
                {
                // sleep only required if watcher thread did not terminate appdomain
                if (error != true)
                    {
                    // basically await a time out of the operating system to release file lock
                    Thread.Sleep(2000);
                    }
                // File.Delete does not throw when the file is absent, so this is reached without
                // error after a failed compile.
                File.Delete(theFile + domainExt + ".dll");
                // This scans every file in bin, not only the files this run created; the name
                // comparison below decides what goes.
                string[] list = Directory.GetFiles(Application.StartupPath + "\\bin");
                for (int index = 0; index < list.Length; index++)
                    {
                    string fileList = list[index];
                    // Two passes strip two extensions, e.g. "abcd.0.cs" becomes "abcd.0" and then
                    // "abcd". A single-extension file such as "abcd.tmp" also becomes "abcd".
                    string fullPath1 = Path.GetFileNameWithoutExtension(fileList);
                    fullPath1 = Path.GetFileNameWithoutExtension(fullPath1);
                    // BasePath is a full path; only its file name, without extension, is compared.
                    // This relies on param still holding the same TempFileCollection used in the
                    // compile.
                    string fullPath2 = param.TempFiles.BasePath.ToString(CultureInfo.CurrentCulture);
                    fullPath2 = Path.GetFileNameWithoutExtension(fullPath2);
                    if (fullPath1 == fullPath2)
                        {
                        File.Delete(fileList);
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptEngine::set_Cleanup>", ex);
                }
            }

		/// <summary>When a assembly being compiled/run is not on the application path, this method adjust the resolution to enable the script to work</summary>
		/// <remarks>When a assembly being compiled/run is not on the application path, this method adjust the resolution to enable the script to work
		/// It works by resolving the actual path of the dynamic library [*.dll], as long as the assembly is forced loaded, the compiler will use it</remarks>
		private static Assembly AssemblyResolver(object sender, ResolveEventArgs args)
			{
            // check any assembly with version information injected into name and remove
            string filepath = string.Empty;
            Assembly returnObject;
            try
                {
				if (args.Name.IndexOf(", version", StringComparison.OrdinalIgnoreCase) >= 0)
					{
					filepath = Application.StartupPath + "\\bin\\" + args.Name.Substring(0, args.Name.IndexOf(", version", StringComparison.OrdinalIgnoreCase)) + ".dll";
					}
				else
					{
					filepath = Application.StartupPath + "\\bin\\" + args.Name + ".dll";
					}
                }
            catch
                {
                }
            finally 
                {
                // Only StartupPath\bin is searched. Returning null lets the runtime report the
                // load failure as usual.
                returnObject = File.Exists(filepath) ? Assembly.LoadFrom(filepath) : null;
                }
            return returnObject;
			}

        #endregion
        }

    /// <summary>description of class ScriptRunner</summary>
    /// <remarks>description of class ScriptRunner</remarks>
    public class ScriptRunner
        {
        #region members

        private BackgroundWorker hookWorker;
        private string filename;
        private string moduleno;
        private int runtime;
        private object retvalue;
        #endregion

        #region methods

        /// <summary>Run the console in a separate thread</summary>
        /// <remarks>Run the console in a separate thread</remarks>
        public void RunThread(string theFile, string theModule, int runtime)
            {
            // The arguments are kept in fields because the worker is started without an argument
            // and DoWork reads them from here.
            filename = theFile;
            moduleno = theModule;
            this.runtime = runtime;
            // This is paired with CacheThreads.Remove in RunWorkerCompleted.
            CacheThreads.Add();
            hookWorker = new BackgroundWorker(); 
            hookWorker.DoWork += new DoWorkEventHandler(this.DoWork);
            hookWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.RunWorkerCompleted);
            // simulation of a running parameter receiver without delaying thread
            hookWorker.RunWorkerAsync();
            }

        /// <summary>Method does the work in the background or worker thread</summary>
        /// <remarks>Method does the work in the background or worker thread</remarks>
        private void DoWork(object sender, DoWorkEventArgs e)
            {
            ScriptEngine engine = null;
            try
                {
                // The worker thread is named after the script file, without extension.
                Thread.CurrentThread.Name = Path.GetFileNameWithoutExtension(filename);
                engine = new ScriptEngine();
                // Run method
                this.retvalue = engine.RunDomain(filename, moduleno, runtime);
                }			
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptRunner::RunThread>", ex);
                }
            }

        /// <summary>this method is executed on the RunWorkerCompleted event</summary>
        /// <remarks>this method is executed on the RunWorkerCompleted event</remarks>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            { 
            try
                {
                // Only bool, int and string results are stored, with bool written as "True" or
                // "False". Other types and empty strings store nothing. The key is the script file
                // name without extension.
                if (this.retvalue != null)
                    {
                    Type objType = this.retvalue.GetType();
                    string retvalue;
                    if (objType == typeof(bool))
                        {
                        retvalue = Convert.ToString((bool)this.retvalue, CultureInfo.InvariantCulture);
                        }
                    else if (objType == typeof(int))
                        {
                        retvalue = Convert.ToString((int)this.retvalue, CultureInfo.InvariantCulture);
                        }
					else if (objType == typeof(string))
						{
						retvalue = (string)this.retvalue;
						}
					else
                        {
                        retvalue = string.Empty;
                        }
                    if (retvalue.Length > 0)
                        {
                        CacheScriptBoxSetting.Add(Path.GetFileNameWithoutExtension(filename), retvalue);
                        }
                    }
                CacheThreads.Remove();
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<ScriptRunner::RunThread>", ex);
                }
            finally
				{
				// The handlers are detached before disposing, so each run of RunThread attaches
				// its own fresh worker.
				this.hookWorker.DoWork -= this.DoWork;
				this.hookWorker.RunWorkerCompleted -= this.RunWorkerCompleted;
				// cleanup for looping
				if (this.hookWorker != null)
					{
					this.hookWorker.Dispose();
					}
				}
            }
        #endregion
        }
    }
