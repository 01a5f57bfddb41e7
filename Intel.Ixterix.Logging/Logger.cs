using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using Intel.Ixterix.ConfigurationProviders;

namespace Intel.Ixterix.Logging
{
    /// <summary>
    /// Generic logging structure.  Provides basic functions in a thread safe environment.
    /// </summary>
    public class Logger : ILogger
    {
        #region Constants.

        //Note that we include milliseconds in the date and time signature because we don't 
        //have an advance log viewing tool that evaluates message time signatures.
        private const string DateTimeFormat = "yyyy/MM/dd-HH:mm:ss.FFFF";
        private const string WarningString = "WARN";
        private const string InformationString = "INFO";
        private const string ErrorString = "!ERR";
        private const string ImmediateString = "IMMD";
        #endregion Constants.

        #region Objects and Variables.
        /// <summary>
        /// This object is used to keep the logging thread safe.
        /// </summary>
        private readonly object synchronizationLock = new object();
        private string immediateLogFile;
        /// <summary>
        /// Used to guard against multiple initialization calls.
        /// </summary>
        private bool isLoggingInitialized;
        private ConfigurationProvider configurationProvider;

        #endregion Objects and Variables.

        #region Constructors.
        /// <summary>
        /// Default ctor.
        /// </summary>
        public Logger()
        {
            ConfigurationProvider = new MemoryProvider();
        }
        #endregion Constructors.

        #region Properties.
        public ConfigurationProvider ConfigurationProvider 
        {
            get 
            {
                return configurationProvider ?? (configurationProvider = new LocalStorageProvider(@"Logger.settings"));
            }
            set 
            {
                configurationProvider = value;
            }
        }
        #endregion Properties.

        #region Public Methods.

        /// <summary>
        /// This method must be called before logging will be enabled.  It performs the initial setup for the logging.
        /// </summary>
        /// <param name="logName">The name for the log.</param>
        /// <param name="logDirectory">The directory where the log(s) should reside.</param>
        public void Initialize(string logName, string logDirectory)
        {
            lock (synchronizationLock)
            {
                //Check to see if we have already been initialized.
                if (isLoggingInitialized)
                {
                    return;
                }

                //Turn on tracing immediately... after the logger is initialized this will be the only tracing.
                Trace.AutoFlush = true;

                //Setup our listener.  If the log cannot be set up because of an exception then we leave the logging at its default level,
                //which is all logging will go to debug, but the application will stay up.
                try
                {
                    //NOTE:  this is helpful for debugging startup.
                    Trace.Listeners.Add(new ConsoleTraceListener(true));

                    //Make sure we will be able to set the directory to proper access level.
                    SecurityIdentifier worldSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                    NTAccount everyone = worldSid.Translate(typeof(NTAccount)) as NTAccount;
                    if (null == everyone)
                    {
                        throw new InvalidOperationException("WorldSid resulted in a null-account.  This system doesn't have a valid NTAccount for Everyone?");
                    }

                    //Create and adjust rights on the log directory.
                    DirectoryInfo di = Directory.CreateDirectory(logDirectory);
                    try
                    {
                        //Every user may read the logs and add its own; deleting others' logs or changing the rights is left to the owners.
                        DirectorySecurity ds = di.GetAccessControl();
                        ds.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.ReadAndExecute | FileSystemRights.Write, AccessControlType.Allow));
                        di.SetAccessControl(ds);
                    }
                    catch (PlatformNotSupportedException)
                    {
                        //Directory access rules exist on Windows only (not under Mono); the directory keeps the rights it has.
                    }
                    TruncateLogDirectory(di, logName, "log");
                    
                    //Add the appropriate trace listeners.
                    string timeSignature = DateTime.Now.ToString("yyyyMMdd-HHmmssFFFF", CultureInfo.InvariantCulture);
                    string traceFileName = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.log", logName, timeSignature);
                    string immediateFileName = String.Format(CultureInfo.InvariantCulture, "{0}.IMMEDIATE.{1}.log", logName, timeSignature);
                    immediateLogFile = Path.Combine(logDirectory, immediateFileName);
                    TextWriterTraceListener listener = 
                        new TextWriterTraceListener(Path.Combine(logDirectory, traceFileName));
                    Trace.Listeners.Add(listener);

                    //*** Log Version Information.
                    //   1.  Assembly versions
                    LogInformation("*** LOG FILE STARTED ***");
                    LogInformation("{0} Version {1}", logName, GetVersionInformation());

                    //We are initialized.
                    isLoggingInitialized = true;
                }
                catch (Exception ex)
                {
                    LogWarning("Exception encountered during logging initialization");
                    LogWarning(ex);
                    immediateLogFile = null;
                }//End Try Catch -- logging initialization.
            }// End Lock.
        }// End Method -- Initialize logging manager.

        public void LogImmediate(string logMessage, params object[] arguments)
        {
            DateTime dt = DateTime.Now;
            string timeSignature = dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            string formattedMessage = String.Format(CultureInfo.InvariantCulture, logMessage, arguments);
            string fileMessage = String.Format(CultureInfo.InvariantCulture, "{0}] {1}", timeSignature, formattedMessage);
            LogBase(ImmediateString, "{0}", formattedMessage);

            if (!String.IsNullOrEmpty(immediateLogFile))
            {
                //When we need to log immediately, we want to remove as many abstractions as possible, this can be critical
                //in the case of unhandled exceptions, and more.
                FileStream logStream = null;
                try
                {
                    logStream = new FileStream(immediateLogFile, FileMode.Append, FileAccess.Write, FileShare.Read, 4096, FileOptions.WriteThrough);
                    using (StreamWriter logWriter = new StreamWriter(logStream))
                    {
                        logStream = null;
                        logWriter.WriteLine(fileMessage);
                        logWriter.Flush();
                    }
                }
                catch (Exception e)
                {
                    LogWarning("Exception encountered during Log Immediate call");
                    LogWarning(e);
                }
                finally
                {
                    if (null != logStream)
                    {
                        logStream.Dispose();
                    }
                }
            }// End If -- save immediate log to file.
        }// End Method -- LogImmediate.

        public void LogInformation(string logMessage, params object[] arguments)
        {
            LogBase(InformationString, logMessage, arguments);
        }

        public void LogInformation(Exception ex)
        {
            LogBase(InformationString, ex);
        }

        public void LogError(string logMessage, params object[] arguments)
        {
            LogBase(ErrorString, logMessage, arguments);
        }

        public void LogError(Exception ex)
        {
            LogBase(ErrorString, ex);
        }

        public void LogError(Exception ex, string logMessage)
        {
            string exMessage = String.Empty;
            if (ex != null)
            {
                exMessage = ex.ToString();
            }
            LogBase(ErrorString, "{0}{1}", logMessage, exMessage);
        }

        public void LogWarning(string logMessage, params object[] arguments)
        {
            LogBase(WarningString, logMessage, arguments);
        }

        public void LogWarning(Exception ex)
        {
            LogBase(WarningString, ex);
        }
        #endregion Public Methods.

        #region Helper Methods.
        private static string GetVersionInformation()
        {
            string versionString = VersionInformation.Version;
            string configurationString = VersionInformation.Configuration;
            if (!String.IsNullOrEmpty(configurationString))
            {
                versionString = String.Format(CultureInfo.InvariantCulture, "{0} - {1}", versionString, configurationString);
            }

            return versionString;
        }

        private void TruncateLogDirectory(DirectoryInfo directory, string logNamePrefix, string fileExtension)
        {
            //If the log limit isn't set then we will default it.
            if (null == ConfigurationProvider["Common::Logging::MaximumLogSizePerApp"])
            {
                ConfigurationProvider["Common::Logging::MaximumLogSizePerApp"] = 5242880;
            }
            long sizeAllowed = Convert.ToInt64(ConfigurationProvider["Common::Logging::MaximumLogSizePerApp"], NumberFormatInfo.InvariantInfo);
            
            //Find all the files in the log directory.
            FileInfo[] fileInfo = directory.GetFiles(logNamePrefix + "*." + fileExtension, SearchOption.TopDirectoryOnly);
            long sizeUsed = 0;
            foreach(FileInfo fi in fileInfo)
            {
                sizeUsed += fi.Length;
            }

            if (sizeUsed > sizeAllowed)
            {
                LogInformation("Cleaning log files.  Current file size is {0} bytes, max is {1} bytes", sizeUsed, sizeAllowed);

                //A little more clock cycles, but much more readable sorting that LINQ to Array solution.
                Array.Sort(fileInfo, delegate(FileInfo a, FileInfo b) { return b.CreationTimeUtc.CompareTo(a.CreationTimeUtc); });
                for (int fileIndex = fileInfo.Length - 1; sizeUsed > sizeAllowed; fileIndex--)
                {
                    FileInfo temp = fileInfo[fileIndex];
                    fileInfo[fileIndex] = null;
                    sizeUsed -= temp.Length;
                    try
                    {
                        temp.Delete();
                    }
                    catch (IOException)
                    {
                        //A log still open in another running instance stays until a later truncation.
                    }
                }
            }//End If -- log is over the max size allowed.
        }// End Method -- TruncateLogDirectory.

        private void LogBase(string msgType, Exception ex)
        {
            if (ex != null)
            {
                LogBase(msgType, "{0}", ex.ToString());
            }
            else
            {
                LogBase(msgType, "NULL-EXCEPTION");
            }
        }// End Method -- LogBase.

        private void LogBase(string msgType, string logMessage, params object[] arguments)
        {
            // Exceptions should NEVER propagate out of this method.  This function is
            // used to log exceptions and all other types of messages and if it throws
            // an exception we don't have a good way of handling it - "Who will watch the watchers?"
            // There is the last ditch try/catch-all.  This is purely to address any exceptions in 
            // the logging for reasons mentioned above.
            try
            {
                lock (synchronizationLock)
                {
                    //For example:
                    //    '2012/12/02-09:02:20.93|INFO] *** LOG FILE STARTED ***'

                    DateTime dt = DateTime.Now;
                    string timeSignature = dt.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                    string formattedMessage = String.Format(CultureInfo.InvariantCulture, logMessage, arguments);
                    string traceMessage = String.Format(CultureInfo.InvariantCulture, "{0}|{1}] {2}", timeSignature, msgType, formattedMessage);
                    Trace.WriteLine(traceMessage);
                }
            }
            catch
            {
                //Last-Ditch try/catch.  This should not be encountered; if it is then it means
                //something is seriously wrong with our logic above.  Of course we can't log this
                //event, we must simply hope we have enough resources to continue.
            }// End Last-Ditch Try Catch.
        }// End Method -- LogBase.
        #endregion Helper Methods.
    }// End Class -- Logger.
}
