// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController), only what
// VMOracleRepairTool calls. Each installed service is a file named after it in the folder that
// SERVICES_PATH names, holding its status; a service without a file is not installed.
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class ServiceController
    {
        private readonly string statusFile;
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
            statusFile = Path.Combine(Environment.GetEnvironmentVariable("SERVICES_PATH") ?? ".", name);
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(statusFile))
                    throw new InvalidOperationException("Service " + serviceName + " was not found on computer '.'.");
                return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(statusFile).Trim());
            }
        }

        public void Start()
        {
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
                Thread.Sleep(250);
        }

        /// <summary>
        /// Creates the file even for a service that is not installed; the real Start and Stop throw
        /// then.
        /// </summary>
        private void SetStatus(ServiceControllerStatus status)
        {
            File.WriteAllText(statusFile, status.ToString());
        }
    }
}
