// Stand-in for System.ServiceProcess.ServiceController, which under Mono on Linux has no service
// manager to talk to; the Config compiles it in place of the framework's. A service is the
// record NAME.service that stubs/InstallUtil writes in $SCM_DIR (default ~/.mono/services): its
// start type, then its program. Status is Running while the mono-service process whose id is in
// NAME.lock lives, else Stopped; Start runs the program under mono-service with that lock file;
// Stop sends the process SIGTERM, so that the service's OnStop runs.
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

    public class ServiceController
    {
        private readonly string record, lockFile;

        public ServiceController(string name)
        {
            string folder = Environment.GetEnvironmentVariable("SCM_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "services");
            record = Path.Combine(folder, name + ".service");
            lockFile = Path.Combine(folder, name + ".lock");
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(record))
                    throw new InvalidOperationException("Service " + Path.GetFileNameWithoutExtension(record) + " was not found.");
                return ServiceProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono-service", "-l:\"" + lockFile + "\" \"" + File.ReadAllLines(record)[1] + "\"");
            start.UseShellExecute = false;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(start).WaitForExit();
        }

        public void Stop()
        {
            Process service = ServiceProcess();
            if (service == null)
                throw new InvalidOperationException("The service is not running.");
            Process.Start("kill", "-TERM " + service.Id).WaitForExit();
        }

        /// <summary>Holds no service manager handle, so there is nothing to release.</summary>
        public void Close()
        {
        }

        /// <summary>The live mono-service process of the service, or null.</summary>
        private Process ServiceProcess()
        {
            try
            {
                Process service = Process.GetProcessById(int.Parse(File.ReadAllText(lockFile).Trim()));
                return service.HasExited ? null : service;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
