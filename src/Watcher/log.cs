/*
 * Waits until a named file or a file with a given extension shows up in a directory, logging
 * progress through an external native library. The Logger static constructor chooses a
 * LogServer.dll path from BENCHMARK_DIR and binds its Connect, Disconnect and LogMessage exports
 * into delegates that all Logger instances share. Main connects, validates the three arguments,
 * then points a FileSystemWatcher at the directory and spins until OnChanged clears the shared
 * volatile keepRunning flag. Main disconnects before returning when the directory, name or
 * watch-type argument is rejected, and after watching ends.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;

namespace watcher
{
	public class KernalLoader
    {
        [DllImport("Kernel32.dll")]
        private static extern IntPtr LoadLibrary(String path);

        [DllImport("Kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, String procName);

        /// <summary>
        /// Loads the library, looks up the named export and wraps its address as a delegate of type
        /// T, so T must be a delegate whose signature and calling convention match the export;
        /// callers cast the returned Delegate back to T.
        /// </summary>
        public static Delegate LoadFunction<T>(String dllPath, String functionName)
        {
            IntPtr hModule = LoadLibrary(dllPath);
            IntPtr functionAddress = GetProcAddress(hModule, functionName);
            return Marshal.GetDelegateForFunctionPointer(functionAddress, typeof(T));
        }
    }
	public class Logger
    {
        #region '--- Library functions ---'
        /// <summary>
        /// These delegates declare Cdecl, so the matching LogServer.dll exports must use that
        /// convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 LogMessageDelegate(String datetime, String scriptname, String msginfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 LoggerConnectDelegate(String datetime, String scriptname);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate Int32 LoggerDisconnectDelegate();
        private static Logger.LoggerConnectDelegate m_loggerConnect;
        private static Logger.LoggerDisconnectDelegate m_loggerDisconnect;
        private static Logger.LogMessageDelegate m_logMessage;

        #endregion
        #region "--- Logger wrapper functions ---"
        /// <summary>
        /// Runs once, before the first use of Logger. The search order is bin, then Source\Debug,
        /// then Source\Release; with BENCHMARK_DIR set to C:\b, C:\b\bin\LogServer.dll is tried
        /// first. If none exists, the bare name is passed to LoadLibrary and resolved by the
        /// Windows DLL search order.
        /// </summary>
        static Logger()
        {
            String BenchmarkDir = System.Environment.GetEnvironmentVariable("BENCHMARK_DIR");
            String DevAssemblyPath = BenchmarkDir + @"\Source\Debug\LogServer.dll";
            String DevReleaseAssemblyPath = BenchmarkDir + @"\Source\Release\LogServer.dll";
            String LogServerassembly = BenchmarkDir + @"\bin\LogServer.dll";
            String loggerDll = "LogServer.dll";
            if (File.Exists(LogServerassembly))
            {
                loggerDll = LogServerassembly;
            }
            else if (File.Exists(DevAssemblyPath))
            {
                loggerDll = DevAssemblyPath;
            }
            else if (File.Exists(DevReleaseAssemblyPath))
            {
                loggerDll = DevReleaseAssemblyPath;
            }
            else
            {
                loggerDll = "LogServer.dll";
            }

            m_loggerConnect = (Logger.LoggerConnectDelegate)KernalLoader.LoadFunction<LoggerConnectDelegate>(loggerDll, "Connect");
            m_loggerDisconnect = (Logger.LoggerDisconnectDelegate)KernalLoader.LoadFunction<LoggerDisconnectDelegate>(loggerDll, "Disconnect");
            m_logMessage = (Logger.LogMessageDelegate)KernalLoader.LoadFunction<LogMessageDelegate>(loggerDll, "LogMessage");

        }

        public Int32 LoggerConnect()
        {
            var datetime = DateTime.Now;
            // Parts are not zero-padded, so 9:05:07 on day 2 of month 3 becomes the year followed
            // by "-3-2 9:5:7".
            String st = datetime.Year + "-" + datetime.Month + "-" + datetime.Day + " " + datetime.Hour + ":" + datetime.Minute + ":" + datetime.Second;
            // Connect's own result is dropped; the caller receives the result of logging "Connect"
            // right after it.
            m_loggerConnect(st, "watcher.exe");
            return m_logMessage(st, "watcher.exe", "Connect");
        }



        public Int32 LoggerDisconnect()
        {
            var datetime = DateTime.Now;
            String st = datetime.Year+"-"+datetime.Month + "-" + datetime.Day+" "+datetime.Hour+":"+datetime.Minute+":"+datetime.Second;
            // The message is logged while the connection is still open; the result returned is
            // that of Disconnect.
            m_logMessage(st, "watcher.exe", "Disconnect");
            return m_loggerDisconnect();
        }

        public Int32 LogMessage(String msginfo)
        {
            var datetime = DateTime.Now;
            String st = datetime.Year + "-" + datetime.Month + "-" + datetime.Day + " " + datetime.Hour + ":" + datetime.Minute + ":" + datetime.Second;
            return m_logMessage(st, "watcher.exe", msginfo);
        }
        #endregion
    }
	class Log
	{
		public enum WATCHTYPE
		{
			file=0,
			extension
		};
		static class globalVar
		{
			
			public static String folderName = "";
			public static String logFileNameOrExt = "";
			/// <summary>
			/// Held as an int rather than the enum so that any parsed number can be stored and then
			/// checked with Enum.IsDefined.
			/// </summary>
			public static int watchType = (int)(WATCHTYPE.file);
			public static Logger logger = null;
			/// <summary>
			/// Volatile so the empty wait loop in Main sees the write made by OnChanged, which runs
			/// on a watcher thread.
			/// </summary>
			public static volatile bool keepRunning = true;
		};

		static void Main(string[] args)
		{
			
			globalVar.logger = new Logger();
			// Connecting before the argument check lets usage errors reach the log too.
			globalVar.logger.LoggerConnect();

			if (args.Length != 3)
			{
				System.Console.WriteLine(@"Usage: FileWatcher.exe <directory> <filename/extension> <watchType - file(0) or Ext(1)> args 2&3 should correspond");
				globalVar.logger.LogMessage(@"Usage: FileWatcher.exe <directory> <filename/extension> <watchType - file(0) or Ext(1)> args 2&3 should correspond");
				return;
			}

			try
			{ 
				globalVar.logger.LogMessage(@"PPro - Export workload");

				FileSystemWatcher watcher = new FileSystemWatcher();
				globalVar.folderName = args[0];
				globalVar.logFileNameOrExt = args[1];
				
				globalVar.logger.LogMessage(@"Watcher- Folder Name: " + globalVar.folderName);

				globalVar.logger.LogMessage(@"Watcher-logFileNameOrExt: " + globalVar.logFileNameOrExt);

				if (!Directory.Exists(globalVar.folderName))
				{
					System.Console.WriteLine(@"Usage: FileWatcher.exe <directory>Directory entered is not a valid directory");
					globalVar.logger.LogMessage(@"Usage: FileWatcher.exe <directory>Directory entered is not a valid directory");
					globalVar.logger.LoggerDisconnect();
					return;
				}

				if (0 == args[1].Length)
				{
					Console.WriteLine("Provide an arg for file or ext to watch'");
					globalVar.logger.LogMessage(@"Provide an arg for file or ext to watch");
					globalVar.logger.LoggerDisconnect();

					return;
				}
				


				// When args[2] is not a number, watchType keeps its default of file (0) and
				// watching goes on. A number other than 0 or 1 ends the program.
				if (args[2].Length > 0)
				{ 
					
					try
					{
						// A value too large for Int32 throws OverflowException, which this catch
						// does not take; it falls to the outer catch (Exception) instead.
						globalVar.watchType = Int32.Parse(args[2]);
					}
					catch (System.FormatException)
					{
						Console.WriteLine("Unable to parse '{0}'", args[2]);
						globalVar.logger.LogMessage(@"Unable to parse '" + args[2] + "'");
					}
				}
				else
				{
					Console.WriteLine("Provide an arg for type (file or ext) to watch'");
					globalVar.logger.LogMessage(@"Provide an arg for  type (file or ext) to watch");
					globalVar.logger.LoggerDisconnect();
					return;
				}
				// Rejects parsed values such as 2 or -1, since only 0 and 1 are defined.
				if (!Enum.IsDefined(typeof(WATCHTYPE), globalVar.watchType))
				{
					Console.WriteLine("Provide a type to watch: file(0) or Ext(1)");
					globalVar.logger.LogMessage(@"Provide a type to watch: file(0) or Ext(1)");
					globalVar.logger.LoggerDisconnect();
					return;
				}

				// Set the Path we want to watch.
				// We watch the passed file and process if it is created and exit successfully.
				// If the file is never created we time out in the calling bat/cmd file.
				watcher.Path = globalVar.folderName;
				globalVar.logger.LogMessage(@"Watcher Path:" + watcher.Path);

				// This broad filter also raises Changed for attribute, access and security
				// changes, so OnChanged can run many times for one file.
				watcher.NotifyFilter = NotifyFilters.FileName
								| NotifyFilters.DirectoryName
								| NotifyFilters.Attributes
								| NotifyFilters.Size
								| NotifyFilters.LastWrite
								| NotifyFilters.LastAccess
								| NotifyFilters.CreationTime
								| NotifyFilters.Security;


				// Every file is reported, and matching against the name or extension is left to
				// OnChanged.
				watcher.Filter = "*.*";
				watcher.Changed += new FileSystemEventHandler(OnChanged);
				// Sending Changed to the same handler covers a file created empty: it passes the
				// size check once later writes make it grow.
				watcher.Created += new FileSystemEventHandler(OnChanged);
				// Begin watching.
				watcher.EnableRaisingEvents = true;

				// Wait until the watched file appears; the handler ends the wait and Main disconnects.
				do
				{
				} while (globalVar.keepRunning);
				watcher.EnableRaisingEvents = false;

			}
			catch (IOException e)
			{
				System.Console.WriteLine("A Exception Occurred :" + e);
				globalVar.logger.LogMessage("A Exception Occurred :" + e);
			}
			catch (Exception e)
			{
				System.Console.WriteLine("An Exception Occurred :" + e);
				globalVar.logger.LogMessage("An Exception Occurred :" + e);
			}
			// Reached after normal completion and after either catch, so the logger is
			// disconnected on those paths.
			globalVar.logger.LoggerDisconnect();
		}

		// Define the event handlers. 
		public static void OnChanged(Object source, FileSystemEventArgs e)
		{
			if (globalVar.watchType == (int)(WATCHTYPE.file))
			{
				globalVar.logger.LogMessage("Watch type: file");

                // Exact, case-sensitive comparison of the bare file name against args[1].
                if (e.Name == globalVar.logFileNameOrExt )
				{
					var fullFilePath = globalVar.folderName + @"\" + e.Name;
					if (File.Exists(fullFilePath))
					{
						// An empty file does not end the wait; a later Changed event with a
						// nonzero size is needed.
						if (new FileInfo(fullFilePath).Length > 0)
						{
							globalVar.logger.LogMessage("Should exit");
							globalVar.keepRunning = false;
						}
					}
					else
					{
						globalVar.logger.LogMessage(globalVar.logFileNameOrExt + " at " + fullFilePath + " does not exit");

					}
				}
				
			}
			if (globalVar.watchType == (int)(WATCHTYPE.extension))
			{
				globalVar.logger.LogMessage("Watch type: extension");
				// args[1] is expected without the dot: "log" matches "out.log" as ".log". The
				// comparison is case-sensitive, and unlike file mode there is no existence or size
				// check.
				string extension = Path.GetExtension(e.Name);
				
				if (extension == "."+globalVar.logFileNameOrExt)
				{
					globalVar.keepRunning = false;
				}
			}
		}
		/// <summary>
		/// Produces an 18-digit, sortable stamp running from the year down to ten-thousandths of a
		/// second.
		/// </summary>
		public static string GetTimestamp(DateTime value)
		{
			return value.ToString("yyyyMMddHHmmssffff");
		}

	}
}
