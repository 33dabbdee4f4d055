// Stand-in for the install that InstallUtil.exe does for a service program (Mono's installutil
// runs the installers but registers nothing): it takes each ServiceInstaller of the program's
// [RunInstaller(true)] installers and records the service for the service manager stand-in
// (stubs/advapi32.c, stubs/ServiceController.cs) as NAME.service in $SCM_DIR (default
// ~/.mono/services): its start type, then the program's full path.
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

static class InstallUtil
{
    static void Main(string[] args)
    {
        string program = Path.GetFullPath(args[0]);
        string folder = Environment.GetEnvironmentVariable("SCM_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "services");
        Directory.CreateDirectory(folder);
        foreach (Type type in Assembly.LoadFrom(program).GetTypes())
        {
            RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (run == null || !run.RunInstaller)
                continue;
            foreach (Installer installer in ((Installer)Activator.CreateInstance(type)).Installers)
            {
                ServiceInstaller service = installer as ServiceInstaller;
                if (service == null)
                    continue;
                File.WriteAllText(Path.Combine(folder, service.ServiceName + ".service"), (int)service.StartType + "\n" + program + "\n");
                Console.WriteLine("Installed service {0} ({1}): {2}", service.ServiceName, service.StartType, program);
            }
        }
    }
}
