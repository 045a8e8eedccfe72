using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;

namespace VMOracleRepairTool
{
    /// <summary>
    /// Rewrites Oracle network files and the database domain to the current computer name, then
    /// restarts the Oracle services. Each step returns false on failure, and Main stops at the
    /// first one that fails.
    /// </summary>
    class Program
    {

        public static object ThisLock = new object();  // lock object for logging to console
        public static string LogFilename;  // name of log file (computerName + ".log")
        public static string RootPath = Directory.GetCurrentDirectory(); // path where program reads and writes log file
        public static string OraclePath = string.Empty;  // path of Oracle directory C:\oracle\product\12.2.0\db_4
        public static string OracleBase = string.Empty;  // path of Oracle directory C:\oracle\product\12.2.0
        public static string InstallType = string.Empty; // from Empower hive is the InstallType Standlone or Client
        public static string EmpowerVersion = string.Empty; // SetupVersion from the Empower hive, 3471 is supported
        public static string ServicePacks = string.Empty; // service packs of the Empower install (Feature Release)
        public static string OracleServiceName = string.Empty;
        public static string OracleListenerName = string.Empty;
        public static string InstallationType = string.Empty; // SRS version of the DB : E3FR3 or E3FR4
        private static string OracleDatabaseHome; // install path for Oracle database sub directory - for stanalone environments
        public static string sqlNetPath = string.Empty;
        public static string sqlNetPathClient = string.Empty;
        public static string OracleHomePath = string.Empty;  //  path of Oracle directory C:\oracle\product\12.2.0\Client_4
        private static string tnsNamesPath;
        private static string tnsNamesClientPath;
        static void Main(string[] args)
        {
            string computerName = Environment.MachineName;

            if (!string.IsNullOrEmpty(RootPath))
                LogFilename = Path.Combine(RootPath, computerName + ".log");

            // Each run starts a fresh log, named after the machine, in the working directory.
            if (File.Exists(LogFilename))
                File.Delete(LogFilename);

            Console.WriteLine("Set Log file to: " + LogFilename);

            try
            {
                LogMessageToFile("***   START VM ORACLE REPAIR TOOL   ***");
                LogMessageToFile("Computer Name        : " + computerName);

                bool mySuccess = GetEmpowerRegistryKeys();

                // Runs before the registry result is checked. If the read failed before
                // SetupVersion was stored, EmpowerVersion is still empty, InstallationType stays
                // empty, and the run ends with "Unsupported version of Empower".
                DetermineEmpowerVersion();

                if (string.IsNullOrEmpty(InstallationType))
                {
                    LogMessageToFile("Unsupported version of Empower");
                    return;
                }

                if (!mySuccess)
                    return;

                mySuccess = EditTNSNamesOra(computerName, tnsNamesPath);

                if (!mySuccess)
                    return;

                if (InstallationType == "E3FR3" || InstallationType == "E3FR4")
                {
                    mySuccess = EditTNSNamesOra(computerName, tnsNamesClientPath);

                    if (!mySuccess)
                        return;
                }

                mySuccess = EditSQLNet(computerName, sqlNetPath);

                if (!mySuccess)
                    return;

                if (InstallationType == "E3FR3" || InstallationType == "E3FR4")
                {
                    mySuccess = EditSQLNet(computerName, sqlNetPathClient);

                    if (!mySuccess)
                        return;
                }

                // The pfile and domain steps run SQL*Plus against the local instance, so they run
                // only on Standalone installs. Client installs get only the file edits and the
                // service restarts.
                if (InstallType == "Standalone")
                {
                    if (InstallationType == "E3FR3" || InstallationType == "E3FR4")
                    {
                        mySuccess = CreateSPFile(computerName);

                        if (!mySuccess)
                            return;

                        mySuccess = EditLSTNRDomain(computerName);

                        if (!mySuccess)
                            return;
                    }
                }

                // give this more time to settle
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(15));

                // standalone E3 databases get the domain changed in the INIT and SPfile files
                if (InstallType == "Standalone" && InstallationType == "E3")
                {
                    mySuccess = EditDatabaseFiles(computerName);

                    if (!mySuccess)
                        return;
                }

                // The database service is stopped before the listener. On restart, the listener is
                // started only after the database service reports Running and a further 15 second
                // pause.
                mySuccess = StopService(OracleServiceName);

                if (!mySuccess)
                    return;

                // A failed listener stop or start is retried exactly once before the run is
                // abandoned; the database service gets no retry.
                mySuccess = StopService(OracleListenerName);

                // try this again             
                if (!mySuccess)
                {
                    LogMessageToFile("StopService   : ** Try Again **");

                    mySuccess = StopService(OracleListenerName);

                    if (!mySuccess)
                        return;
                }

                mySuccess = StartService(OracleServiceName);

                if (!mySuccess)
                    return;

                // give this more time to settle
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(15));

                mySuccess = StartService(OracleListenerName);

                // try this again 
                if (!mySuccess)
                {
                    LogMessageToFile("StartService  : ** Try Again **");

                    mySuccess = StartService(OracleListenerName);

                    if (!mySuccess)
                        return;
                }
                LogMessageToFile("***   END VM ORACLE REPAIR TOOL   ***");

            }
            catch (Exception e)
            {
                LogMessageToFile("*Program : caught exception: " + e.Message);
                LogMessageToFile("*Program : exiting with return value -1");
                return;
            }
           
        }

        private static void DetermineEmpowerVersion()
        {

            if (EmpowerVersion == "3471")
            {
                // Feature Release 4 is tested before Feature Release 3, so a ServicePacks string
                // naming both is treated as E3FR4. Any other 3471 service pack, or any other
                // SetupVersion, leaves InstallationType empty and Main stops with "Unsupported
                // version of Empower".
                if (ServicePacks.Contains("Feature Release 4"))
                {
                    InstallationType = "E3FR4";
                    // Every path here ends in a backslash because callers append file names
                    // directly. For example, OracleBase C:\oracle\product\12.2.0 gives
                    // C:\oracle\product\12.2.0\Oracle12c\Network\Admin\tnsnames.ora.
                    sqlNetPath = OracleBase + @"\Oracle12c\Network\Admin\";
                    sqlNetPathClient = OracleBase + @"\Oracle12cClient\Network\Admin\";
                    // Built from the 64-bit ORACLE_HOME. For example,
                    // C:\oracle\product\12.2.0\db_4 gives C:\oracle\product\12.2.0\db_4\database\,
                    // and CreateSPFile appends file names onto it without a separator.
                    OracleDatabaseHome = OracleHomePath + @"\database\";
                    tnsNamesPath = OracleBase + @"\Oracle12c\Network\Admin\";
                    tnsNamesClientPath = OracleBase + @"\Oracle12cClient\Network\Admin\";
                    OracleServiceName = "OracleServiceEMPOWER";
                    OracleListenerName = "OracleEmpowerOracle12cTNSListener";
                   
                }
                else if (ServicePacks.Contains("Feature Release 3"))
                {
                    InstallationType = "E3FR3";
                    sqlNetPath = OracleBase + @"\Oracle11g_4\Network\Admin\";
                    sqlNetPathClient = OracleBase + @"\Oracle11gClient_4\Network\Admin\";
                    OracleDatabaseHome = OracleHomePath + @"\database\";
                    tnsNamesPath = OracleBase + @"\Oracle11g_4\Network\Admin\";
                    tnsNamesClientPath = OracleBase + @"\Oracle11gClient_4\Network\Admin\";
                    OracleServiceName = "OracleServiceEMPOWER";
                    OracleListenerName = "OracleEmpower11g_4TNSListener";
                }
                else
                {
                    return;
                }
            }

        }
        private static bool GetEmpowerRegistryKeys()
        {
            try
            {
                // The Empower values are read from the 32-bit registry view. A missing key makes
                // OpenSubKey return null, a missing value makes GetValue return null, and the
                // resulting exception is caught below and returned as false.
                string eHive = @"Software\Wow6432Node\Waters\Empower\";
                // The following code is used to obtain the Empower client register

                RegistryKey rkeyempower = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(eHive, false);

                // get the  InstallationType install path
                InstallType = rkeyempower.GetValue("InstallType").ToString();
                LogMessageToFile("Empower InstallType  : " + InstallType);

                // get the  EmpowerVersion install path
                EmpowerVersion = rkeyempower.GetValue("SetupVersion").ToString();
                LogMessageToFile("Empower SetupVersion : " + EmpowerVersion);

                // get the empower Service Packs install path
                ServicePacks = rkeyempower.GetValue("Service Packs").ToString();
                LogMessageToFile("Empower ServicePacks : " + ServicePacks);
               
                rkeyempower.Close();

                // The following code is used to obtain the Oracle client register
                rkeyempower = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\ORACLE\", false);

                // get the ORACLE install path
                OraclePath = rkeyempower.GetValue("ORACLE_HOME").ToString();

                // ORACLE_HOME is read twice. The 32-bit view gives OraclePath, whose parent
                // becomes OracleBase; the 64-bit view gives OracleHomePath, used for SQL*Plus and
                // the database folder. For example, C:\oracle\product\12.2.0\db_4 gives OracleBase
                // C:\oracle\product\12.2.0.
                rkeyempower = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ORACLE\", false);

                // get the ORACLE install path
                OracleHomePath = rkeyempower.GetValue("ORACLE_HOME").ToString();
               
                // Get the parent directory
                OracleBase = Directory.GetParent(OraclePath).FullName;

                rkeyempower.Close();

                // Write to the log 
                LogMessageToFile("ORACLE Home : " + OraclePath);

               
                return true;

            }
            catch (Exception e)
            {
                LogMessageToFile("GetEmpowerRegistryKeys : " + e.Message);
                return false;
            }
        }
        private static bool EditTNSNamesOra(string computerName, string path)
        {

            // this routine finds and reads the TNSNAMES.ORA file and makes changes to 
            // host and SERVICENAME - it saves the file as tnsnames.bak first

            try
            {
                string tnsnamesPathInstalled = path + "tnsnames.ora";

                // tnsnames.bak is overwritten on every run, so a second run replaces the backup
                // with the already edited file. A missing tnsnames.ora fails the step and stops
                // Main.
                if (File.Exists(tnsnamesPathInstalled))
                {
                    // backup the file in case we need to fix something
                    File.Copy(tnsnamesPathInstalled, path + "tnsnames.bak", true);

                    LogMessageToFile("EditTNSNamesOra      : " + tnsnamesPathInstalled);

                    string[] lines = File.ReadAllLines(tnsnamesPathInstalled);
                    // newLines has the same length as lines and every index is filled, so the
                    // rewrite keeps the line count. WriteAllLines ends every line, including the
                    // last, with a newline.
                    string[] newLines = new string[lines.Length];

                    // open file - search for the addresss, should be host: new host name

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];

                        // The match needs exactly "ADDRESS = " with single spaces, so entries
                        // written as ADDRESS=( are not rewritten.
                        if (line.Contains("ADDRESS = "))
                        {
                            // Any line containing # anywhere is left untouched. Every other
                            // ADDRESS line is replaced whole, so its original protocol, port and
                            // indentation give way to TCP on port 1521 with six leading spaces.
                            if (!(line.Contains("#")))
                                line = "      (ADDRESS = (PROTOCOL = TCP)(HOST = " + computerName + ")(PORT = 1521))";

                        }
                        else if (line.Contains("SERVICE_NAME") && InstallType == "Standalone")
                        {
                            // SERVICE_NAME is rewritten only for Standalone installs, to
                            // Empower.<computer name>; lines containing # are kept.
                            if (!(line.Contains("#")))
                                line = "      (SERVICE_NAME = Empower." + computerName + ")";
                        }

                        newLines[i] = line;
                    }
                  
                    File.WriteAllLines(tnsnamesPathInstalled, newLines);
                }
                else
                {
                    LogMessageToFile("*EditTNSNamesOra : Can not find file: " + tnsnamesPathInstalled);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("EditTNSNamesOra : " + e.Message);
                return false;
            }
        }
       
        private static bool EditSQLNet(string computerName, string path)
        {

            // this routine finds and reads the SQLNet.ORA file and makes changes to the hostname in the TCP.INVITED_NODES
            // it caves a backup as sqlnet.bak
            // it reads and writes a text file

            try
            {
                // sqlnet.ora is edited only when ServicePacks mentions Feature Release 2.
                // Otherwise the file is not even looked for and the step reports success.
                if (!ServicePacks.Contains("Feature Release 2"))
                    return true;
               
                string netadminPathInstalled = path + "sqlnet.ora";

                if (File.Exists(netadminPathInstalled))
                {
                    // backup the file in case we need to fix something
                    File.Copy(netadminPathInstalled, path + "sqlnet.bak", true);

                    LogMessageToFile("EditSQLNetOra   : " + netadminPathInstalled);

                    string[] lines = File.ReadAllLines(netadminPathInstalled);
                    string[] newLines = new string[lines.Length];

                    // open file - search for TCP.INVITED_NODES, should be local host and computername

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];

                        // As with tnsnames.ora, the whole non-comment line is replaced, so any
                        // nodes listed besides localhost and this computer are dropped.
                        if (line.Contains("TCP.INVITED_NODES = "))
                        {
                            if (!(line.Contains("#")))
                                line = "TCP.INVITED_NODES = (localhost, " + computerName + ")";

                        }

                        newLines[i] = line;
                    }

                    File.WriteAllLines(netadminPathInstalled, newLines);
                }
                else
                {
                    LogMessageToFile("EditSQLNetOra   : Can not find file: " + netadminPathInstalled);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("EditSQLNetOra   : " + e.Message);
                return false;
            }
        }

        private static bool EditDatabaseFiles(string computerName)
        {

            // this routine finds and reads the init.ora and spfile.ora files and makes domain name changes
            // in .txt copies of them
            // it reads and writes a text file

            try
            {
                string init = "initEmpower";
                string spfile = "spfileEmpower";

                string databaseinitPathInstalled = Path.Combine(OracleDatabaseHome, init + ".ora");

                LogMessageToFile("EditDatabaseFiles      : " + databaseinitPathInstalled);

                // A missing initEmpower.ora is only logged, but a missing spfileEmpower.ora
                // returns false. Both edits go into .txt copies; the .ora files themselves are not
                // rewritten.
                if (File.Exists(databaseinitPathInstalled))
                {
                    // make a copy, since we can't write to the actual file
                    File.Copy(OracleDatabaseHome + @"\" + init, OracleDatabaseHome + @"\" + init + ".txt", true);

                    // look for the copy of the file we just made
                    databaseinitPathInstalled = Path.Combine(OracleDatabaseHome, init + ".txt");

                    LogMessageToFile("EditinitEmpower      : " + databaseinitPathInstalled);

                    string[] lines = File.ReadAllLines(databaseinitPathInstalled);
                    string[] newLines = new string[lines.Length];

                    // open file - search for *db_domain, should be the computername

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];

                        if (line.Contains("*db_domain"))
                        {                       
                                line = "*db_domain=" + computerName;
                        }
                        newLines[i] = line;
                    }

                    File.WriteAllLines(databaseinitPathInstalled, newLines);
                }
                else
                {
                    LogMessageToFile("*EditinitEmpower : Can not find file: " + databaseinitPathInstalled);
                    // don't fail out - it could be a client
                }

                databaseinitPathInstalled = Path.Combine(OracleDatabaseHome, spfile + ".ora");

                if (File.Exists(databaseinitPathInstalled))
                {
                    // make a copy, since we can't write to the actual file
                    File.Copy(OracleDatabaseHome + spfile, OracleDatabaseHome + @"\" + spfile + ".txt", true);

                    databaseinitPathInstalled = Path.Combine(OracleDatabaseHome, spfile + ".txt");

                    LogMessageToFile("EditSPFileEmpower      : " + databaseinitPathInstalled);

                    string[] lines = File.ReadAllLines(databaseinitPathInstalled);
                    string[] newLines = new string[lines.Length];

                    // open file - search for domain, should be the computername

                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];

                        // Matching is on "domain" anywhere in the line and is case-sensitive, so
                        // every such line becomes the same *.db_domain assignment. Here the value
                        // is quoted, unlike in the init file.
                        if (line.Contains("domain"))
                        {
                            
                                line = "*.db_domain='" + computerName + "'";
                        }

                        newLines[i] = line;
                    }

                    File.WriteAllLines(databaseinitPathInstalled, newLines);
                }
                else
                {
                    LogMessageToFile("*EditSPFileEmpower : Can not find file: " + databaseinitPathInstalled);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("EditDatabaseFiles : " + e.Message);
                return false;
            }
        }

        private static bool CreateSPFile(string computerName)
        {

            // this routine creates a pfile from the spfile, makes the domain name change in it
            // and starts the database with the edited pfile
            // it uses batch files and sql files

            // this routine is for FR3 and FR4 standalone DB's only

            try
            {
                string spfile = "spfileEmpower";
                string pfile = "s_params.ora";
                string cFile = "Createfile.bat";
                string createpfilesql = "Createfile.sql";
                string rFile = "RunPfile.bat";
                string runpfilesql = "Runfile.sql";

                string databaseinitPathInstalled = Path.Combine(OracleDatabaseHome, pfile);

                // write a bat file - this is too complex for a command line set, let's execute a batch file
                // at the Oracle install path
                using (StreamWriter outputFile = File.CreateText(OracleDatabaseHome + cFile))
                {
                    outputFile.WriteLine("Set local=");
                    outputFile.WriteLine(OracleHomePath + @"\BIN\SQLPlus / as sysdba @" + createpfilesql);
                    LogMessageToFile("CreateSPFile  Createfile.bat file: . . . " + OracleHomePath + @"\BIN\SQLPlus / as sysdba @" + createpfilesql);
                    LogMessageToFile("CreateSPFile  : . . . " + OracleDatabaseHome + cFile);
                }

                // write a sql file - this creates the params.ora
                using (StreamWriter pfilesqlFile = File.CreateText(OracleDatabaseHome + createpfilesql))
                {
                    pfilesqlFile.WriteLine("CREATE PFILE ='" + pfile + "' FROM SPFILE = '" + OracleDatabaseHome + spfile + ".ora';");
                    LogMessageToFile("CreateSPFile : . . . CREATE PFILE ='" + pfile + "' FROM SPFILE = '" + OracleDatabaseHome + @"\" + spfile + ".ora';");
                    pfilesqlFile.WriteLine("exit;");
                    LogMessageToFile("CreateSPFile  Createfile.sql file: . . . " + OracleDatabaseHome + createpfilesql);
                }

                // The batch runs with OracleDatabaseHome as working directory, so SQL*Plus finds
                // Createfile.sql by its bare name. The read below then expects the relative
                // s_params.ora to exist in OracleDatabaseHome; if it does not, ReadAllLines throws
                // and the catch returns false.
                StartProcess(OracleDatabaseHome, OracleDatabaseHome + cFile, "CreateSPFile: ");

                // read the s_param file 
                LogMessageToFile("CreateSPFile Edit s_params.ora   : " + databaseinitPathInstalled);

                string[] lines = File.ReadAllLines(databaseinitPathInstalled);
                string[] newLines = new string[lines.Length];

                // open file - search for *.db_domain, should be the computername

                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];

                    // Only lines containing *.db_domain are replaced, with the computer name in
                    // single quotes, e.g. *.db_domain='VM01'.
                    if (line.Contains("*.db_domain"))
                    {
                        line = "*.db_domain='" + computerName + "'";
                    }
                    newLines[i] = line;
                }

                File.WriteAllLines(databaseinitPathInstalled, newLines);


                 // write a bat file - this is too complex for a command line set, let's execute a batch file
                // at the Oracle install path
                using (StreamWriter outputFile = File.CreateText(OracleDatabaseHome + rFile))
                {
                    outputFile.WriteLine("Set local=");
                    outputFile.WriteLine(OracleHomePath + @"\BIN\SQLPlus / as sysdba @" + runpfilesql);
                    LogMessageToFile("CreateSPFile  : . . . " + OracleHomePath + @"\BIN\SQLPlus / as sysdba @" + runpfilesql);
                    LogMessageToFile("CreateSPFile  Runfile.bat file: . . . " + OracleDatabaseHome + rFile);
                }

                // write a sql file - this starts the database with the params.ora
                using (StreamWriter pfilesqlFile = File.CreateText(OracleDatabaseHome + runpfilesql))
                {
                    pfilesqlFile.WriteLine("startup pfile='" + OracleDatabaseHome + pfile + "';");
                    pfilesqlFile.WriteLine("exit;");
                    LogMessageToFile("CreateSPFile: . . . startup pfile='" + OracleDatabaseHome + pfile + "';");
                    LogMessageToFile("CreateSPFile  Runfile.sql file: . . . " + OracleDatabaseHome + runpfilesql);
                }

                // The temporary batch, SQL and s_params.ora files are deleted only when every
                // earlier step got through without an exception. Otherwise they stay in
                // OracleDatabaseHome.
                StartProcess(OracleDatabaseHome, OracleDatabaseHome + rFile, "CreateSPFile: ");

                // delete files
                File.Delete(OracleDatabaseHome + runpfilesql);
                File.Delete(OracleDatabaseHome + rFile);
                File.Delete(OracleDatabaseHome + cFile);
                File.Delete(OracleDatabaseHome + createpfilesql);
                File.Delete(OracleDatabaseHome + pfile);
                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("EditDatabaseFiles : " + e.Message);
                return false;
            }
        }

        private static bool EditLSTNRDomain(string computerName)
        {

            // this routine changes the domain and database link name data - standalone servers only
            // it uses a batch file and a sql file

            try
            {
                LogMessageToFile("EditLSTNRDomain Starting: ");

                string cFile = "change_db_domain.bat";
                string dbsqlfile = "change_db_domain.sql";

                // write a bat file - this is too complex for a command line set, let's execute a batch file
                // at the Oracle home path - stand alone only
                using (StreamWriter outputFile = File.CreateText(OracleHomePath + @"\" + cFile))
                {
                    outputFile.WriteLine("Set local=");
                    outputFile.WriteLine(OracleHomePath + @"\BIN\SQLPlus / as sysdba @" + dbsqlfile);
                    LogMessageToFile("EditLSTNRDomain  Createfile.bat file: . . . " + OracleHomePath + cFile);
                }

                // write a sql file - this changes the databse domain and resets the database
                using (StreamWriter pfilesqlFile = File.CreateText(OracleHomePath + @"\" + dbsqlfile))
                {
                    // With scope=spfile the new domain is only stored in the server parameter
                    // file, so the shutdown immediate and startup that follow in the same script
                    // are what make it take effect.
                    pfilesqlFile.WriteLine("alter system set db_domain='" + computerName + "' scope=spfile sid='empower';");
                    pfilesqlFile.WriteLine("shutdown immediate;");
                    pfilesqlFile.WriteLine("startup;");
                    pfilesqlFile.WriteLine("exit;");
                    LogMessageToFile("EditLSTNRDomain  Createfile.sql file: . . . " + OracleHomePath + dbsqlfile);
                }

                // The batch and SQL file live in OracleHomePath, which is also the working
                // directory, so the @change_db_domain.sql reference resolves. Both are deleted
                // only if the run gets past this point without an exception.
                StartProcess(OracleHomePath, OracleHomePath + @"\" + cFile, "EditLSTNRDomain: ");

                // delete the files
                File.Delete(OracleHomePath + @"\" + cFile);
                File.Delete(OracleHomePath + @"\" + dbsqlfile);
                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("EditLSTNRDomain : " + e.Message);
                return false;
            }
        }

        private static void StartProcess(string workingDirectory, string fileName, string log)
        {
            // this routine executes a bat file
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.UseShellExecute = true;
            proc.WorkingDirectory = workingDirectory;
            proc.FileName = fileName;
            proc.CreateNoWindow = true;
            proc.WindowStyle = ProcessWindowStyle.Hidden;
            // The runas verb is only honoured when UseShellExecute is true, so these two settings
            // must change together. A declined elevation prompt makes Process.Start throw, and the
            // calling method's catch turns that into false.
            proc.Verb = "runas";  // elevate the process privilege

            LogMessageToFile(log + fileName);
            Process p = Process.Start(proc);

            // Waits with no timeout, so a SQL*Plus script that hangs blocks the whole tool until
            // it ends.
            p.WaitForExit();

            LogMessageToFile(log + " - Done ");


        }

        private static bool StopService(string serviceName)
        {
            try
            {
                // this routine stops a service, waits for the serivce to stop, and writes to the console and the log
                ServiceController ctl = new ServiceController(serviceName);

                // Only a Running service is stopped; any other state, including StopPending or
                // Paused, is logged as "Stopped" without waiting. WaitForStatus has no timeout, so
                // a service that never stops blocks the tool. A service name that does not exist
                // throws when Status is read, and the catch returns false.
                if (ctl.Status.Equals(ServiceControllerStatus.Running))
                {
                    ctl.Stop();
                    LogMessageToFile("StopService   : " + serviceName + " Service Stopping");
                    ctl.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                LogMessageToFile("StopService   : " + serviceName + " Service Stopped");
                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("*StopService  : " + e.Message);
                return false;
            }
        }

        private static bool StartService(string serviceName)
        {
            try
            {
                // this routine starts a service, waits for the service to start, and writes to the console and log
                ServiceController ctl = new ServiceController(serviceName);

                // Only a Stopped service is started; a service already Running or in a pending
                // state is logged as "Started" without waiting. WaitForStatus has no timeout here
                // either.
                if (ctl.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    ctl.Start();
                    LogMessageToFile("StartService  : " + serviceName + " Service Starting");
                    ctl.WaitForStatus(ServiceControllerStatus.Running);
                }
                LogMessageToFile("StartService  : " + serviceName + " Service Started");
                return true;
            }
            catch (Exception e)
            {
                LogMessageToFile("*StartService : " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Opens and closes the log file for every message, so each line is on disk even if the
        /// tool stops abruptly. The lock keeps console and file lines from interleaving. Format "G"
        /// gives the current culture's short date and long time.
        /// </summary>
        public static void LogMessageToFile(string msg)
        {
            lock (ThisLock)
            {
                StreamWriter sw = File.AppendText(LogFilename);
                try
                {
                    string logLine = string.Format("{0} - {1}", DateTime.Now.ToString("G"), msg);
                    Console.WriteLine(logLine);
                    sw.WriteLine(logLine);
                }
                finally
                {
                    sw.Close();
                }
            }

        }
    }
}
