/*
 * Performs the script API's file work: appending to logs and data files, deleting files, checking
 * that they exist, and comparing or refreshing a script against a same-named copy in a folder
 * taken from a setting. Every public method except SystemExceptionLog first waits up to five
 * seconds for one shared lock object, and returns false without touching the disk if it does not
 * get it. The finally blocks release the lock only when it was taken. Failures are caught and
 * passed to SystemExceptionLog, which writes to CacheMessage and, through AppendLog, to a log
 * file. UpdateScript copies the other copy over the script and then calls NewScript to confirm the
 * copy, which works because Monitor locks can be re-entered by the thread that holds them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;

namespace FenroVik.ScriptBox.SBapi
{
	using y = StringTable;

	/// <summary>
	/// Handler for Script File Function Calls
	/// </summary>
	public static class FileIO
	{
		/// <summary>
		/// Single lock shared by every method here; because a thread can re-enter a Monitor lock it
		/// already holds, UpdateScript can call NewScript and any catch block can call
		/// SystemExceptionLog while holding it.
		/// </summary>
		private static volatile object _fno = new object ();
		
		/// <summary>
		/// Logs nothing when either argument is null or empty; otherwise builds one line from table
		/// strings, the current date-time, the message and the exception's Message, and sends it
		/// both to CacheMessage and to the log file.
		/// </summary>
		public static void SystemExceptionLog (string theMessage, Exception ex)
		{
			if (String.IsNullOrEmpty (theMessage) || (ex == null))
				return;

			string message = y.y (-2123332861) + Validation.GetDateTime + y.y (-2123332853) + theMessage + y.y (-2123332611) + ex.Message;
			CacheMessage.Add (message, true);
			AppendLog (y.y (-2123332655), message);
		} // END SystemExceptionLog

		/// <summary>
		/// Adds string message to the designated log file
		/// <param name="fileName">File name only</param>
		/// <param name="theMessage">The message string</param>
		/// <returns>bool</returns>
		/// </summary>
		public static bool AppendLog (string fileName, string theMessage)
		{
			bool isLocked = false, success = false;

			try
			{
				// Gives up after 5000 ms; a false here skips all work and the method returns
				// false.
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					// Returning from inside the try still runs the finally, so the lock is
					// released.
					if (String.IsNullOrEmpty (fileName) || String.IsNullOrEmpty (theMessage))
						return success;

					if (!Path.IsPathRooted (fileName))
					{
						// Relative names are placed under the application startup folder plus a
						// table suffix; rooted paths are used as given.
						fileName = Path.Combine (Application.StartupPath + y.y (-2123332658), fileName);
					} // END !IsPathRooted(fileName)

					// Append mode adds to the end of an existing file and creates the file if it
					// is absent.
					using (StreamWriter sr = new StreamWriter (fileName, true))
					{
						// Caps each entry at 1000 characters, e.g. a 1500-character message keeps
						// only its first 1000.
						if (theMessage.Length > 1000)
							theMessage = theMessage.Substring (0, 1000);

						sr.WriteLine (theMessage);
					}

					success = true;
				} // END isLocked
			}
			catch
			{
				// Reports only to CacheMessage; calling SystemExceptionLog here would re-enter
				// AppendLog for the same failing write.
				CacheMessage.Add (y.y (-2123332675), true);
			}
			finally
			{
				if (isLocked)
					Monitor.Exit (_fno);
			}

			return success;
		} // END AppendLog

		/// <summary>
		/// Appends dataBlock as one line to a file at the script path; an empty name or empty data
		/// returns false without writing.
		/// </summary>
		public static bool FileAppend (string fileName, string dataBlock)
		{
			bool isLocked = false, success = false;

			try
			{
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					if (String.IsNullOrEmpty (fileName) || String.IsNullOrEmpty (dataBlock))
						return success;

					// The name is passed through Validation.ValidateFullScriptPath, and its result
					// is the path actually opened.
					fileName = Validation.ValidateFullScriptPath (fileName);

					using (StreamWriter sr = new StreamWriter (fileName, true))
					{
						sr.WriteLine (dataBlock);
						success = true;
					}
				} // END isLocked
			} catch (Exception ex)
			{
				SystemExceptionLog (y.y (-2123333509), ex);
			}
			finally
			{
				if (isLocked)
					Monitor.Exit (_fno);
			}

			return success;
		} // END FileAppend


		public static bool FileDelete (string fileName)
		{
			bool isLocked = false, success = false;

			try
			{
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					if (String.IsNullOrEmpty (fileName))
						return success;

					fileName = Validation.ValidateFullScriptPath (fileName);

					// A missing file gives false; success also requires that the file is really
					// gone after the delete.
					if (File.Exists (fileName))
					{
						File.Delete (fileName);
						if (!File.Exists (fileName))
						{
							success = true;
						}
					} // END Exists
				} // END isLocked
			}
			catch (Exception ex)
			{
				SystemExceptionLog (y.y (-2123333549), ex);
			}
			finally
			{
				if (isLocked)
					System.Threading.Monitor.Exit (_fno);
			}

			return success;
		} // END FileDelete


		/// <summary>
		/// True only when the lock is obtained and the resolved path exists; errors are logged and
		/// give false.
		/// </summary>
		public static bool FileExists (string fileName)
		{
			bool isLocked = false, success = false;

			try
			{
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					if (String.IsNullOrEmpty (fileName))
						return success;

					fileName = Validation.ValidateFullScriptPath (fileName);

					if (File.Exists (fileName))
						success = true;
				} // END isLocked
			}
			catch (Exception ex)
			{
				SystemExceptionLog (y.y (-2123333557), ex);
			}
			finally
			{
				if (isLocked)
					System.Threading.Monitor.Exit (_fno);
			}

			return success;
		} // END FileExists
		
		
		/// <summary>
		/// Reports, without changing any file, whether the script differs from its comparison copy.
		/// </summary>
		public static bool NewScript (string fileName)
		{
			bool isLocked = false, success = false;

			try
			{
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					if (String.IsNullOrEmpty (fileName))
						return success;
					
					fileName = Validation.ValidateFullScriptPath (fileName);
					
					if (File.Exists (fileName))
					{
						// The comparison copy has the same file name inside the folder read from
						// the setting, followed by a table suffix.
						string gName = Path.Combine (CacheScriptBoxSetting.GetSetting (y.y (-2123333105)) + y.y (-2123333597), Path.GetFileName (fileName));
						
						if (!String.IsNullOrEmpty (gName))
						{

							if (File.Exists (gName))
							{
								FileInfo sfi = new FileInfo (fileName);
								FileInfo gfi = new FileInfo (gName);

								// Differs by last-write time, or by length when the times are
								// equal: equal times with lengths 100 and 120 give true, while
								// equal times and equal lengths give false. A missing script or a
								// missing copy also gives false.
								if (sfi.LastWriteTime == gfi.LastWriteTime)
								{
									if (sfi.Length != gfi.Length)
										success = true;
								} else
									success = true;
							} // END File Exists    
						} // END GCache path is not empty
					} // END File Exists
				} // END isLocked
			}
			catch (Exception ex)
			{
				SystemExceptionLog (y.y (-2123333589), ex);
			}
			finally
			{
				if (isLocked)
					Monitor.Exit (_fno);
			}

			return success;
		} //END NewScript
		

		/// <summary>
		/// Refreshes a script from its same-named copy in the settings folder and returns true once
		/// NewScript no longer sees a difference.
		/// </summary>
		public static bool UpdateScript (string fileName)
		{
			bool isLocked = false, success = false;

			try
			{
				isLocked = System.Threading.Monitor.TryEnter (_fno, 5000);
				if (isLocked)
				{
					if (String.IsNullOrEmpty (fileName))
						return success;
					
					fileName = Validation.ValidateFullScriptPath (fileName);
					
					if (File.Exists (fileName))
					{
						string gName = Path.Combine (CacheScriptBoxSetting.GetSetting (y.y (-2123333105)) + y.y (-2123333597), Path.GetFileName (fileName));
						if (!String.IsNullOrEmpty (gName))
						{
							if (File.Exists (gName))
							{
								// Polls every 20 ms until the system state equals the value this
								// method restores afterwards, then marks the state with a
								// different value while the copy runs.
								while (CacheSystem.GetSystemState != y.y (-2123330523))
								{
									// wait for 1/50th of a second
									Thread.Sleep (20);
								}

								CacheSystem.SetSystemState (y.y (-2123333632));

								FileInfo fi = new FileInfo (gName);
								// Overwrites the script with the comparison copy.
								fi.CopyTo (fileName, true);
								// NewScript re-enters the held lock and checks the pair again;
								// true means the files still differ, so success is reported only
								// when it returns false.
								if (NewScript (fileName))
                                {
                                    CacheMessage.Add (y.y (-2123333393) + fileName, true);
                                }
                                else
                                {
                                    CacheMessage.Add (y.y (-2123333386) + fileName, false);
	                                success = true;
                                }
							} // END GCache file Exists

							// Runs whether or not the copy branch ran, leaving the state at the
							// value the wait loop looks for.
							CacheSystem.SetSystemState (y.y (-2123330523));
						} // END GCache path is not empty
					} // END File Exists
				} // END isLocked
			}
			catch (Exception ex)
			{
				// A failed copy does not leave the system in the busy state set above.
				if (CacheSystem.GetSystemState == y.y (-2123333632))
					CacheSystem.SetSystemState (y.y (-2123330523));
				SystemExceptionLog (y.y (-2123333449), ex);
			}
			finally
			{
				if (isLocked)
					Monitor.Exit (_fno);
			}

			return success;
		} // END UpdateScript

    } // END FileIO class
} // END namespace
