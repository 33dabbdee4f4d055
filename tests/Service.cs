using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using PowerControlService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PowerControl.Tests
{
    /// <summary>
    /// The service as mono-service runs it, started once in the test process on a test port:
    /// OnStart loads the XML beside PowerControlService.exe, opens the remoting server and
    /// re-sends the outputs.
    /// </summary>
    public static class Service
    {
        public const int Port = 4119;
        public static readonly string Folder = Path.GetDirectoryName(typeof(PowerControlSVC).Assembly.Location);
        public static readonly string Xml = Path.Combine(Folder, "PowerControlSvcDevices.xml");
        public static readonly string EventLogFolder = Path.Combine(Folder, "eventlog");
        public static readonly string StubsLogFolder = Path.Combine(Folder, "stubslog");
        static readonly Lazy<PowerControlSVC> running = new Lazy<PowerControlSVC>(Start);

        public static PowerControlSVC Running { get { return running.Value; } }
        /// <summary>The RunningPort that the start wrote.</summary>
        public static string RunningPort;

        static PowerControlSVC Start()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
            foreach (string folder in new[] { EventLogFolder, StubsLogFolder })
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                Directory.CreateDirectory(folder);
            }
            Environment.SetEnvironmentVariable("STUBS_LOG_DIR", StubsLogFolder);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PowerControl");
            object oldPort = key.GetValue("ServerPort"), oldRunningPort = key.GetValue("RunningPort");
            key.SetValue("ServerPort", Port.ToString());
            File.WriteAllText(Xml, "<Devices><PowerDevices><PowerDevice><Name>Saved</Name><Port>888</Port>"
                + "<Output>3</Output><DeviceType>NativeParallel</DeviceType></PowerDevice></PowerDevices></Devices>");
            PowerControlSVC service = new PowerControlSVC();
            try
            {
                Call(service, "OnStart", new object[] { new string[0] });
                RunningPort = (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PowerControl").GetValue("RunningPort");
            }
            finally
            {
                Restore("ServerPort", oldPort);
                Restore("RunningPort", oldRunningPort);
            }
            return service;
        }

        /// <summary>Puts back a registry value of this machine's own programs (HKLM\SOFTWARE\PowerControl unless named).</summary>
        public static void Restore(string name, object value, RegistryKey root = null, string path = @"SOFTWARE\PowerControl")
        {
            RegistryKey key = (root ?? Registry.LocalMachine).CreateSubKey(path);
            if (value == null) key.DeleteValue(name, false); else key.SetValue(name, value);
        }

        /// <summary>A client of the running service; the server's channel is registered first.</summary>
        public static PowerController Remote()
        {
            running.Value.GetType();
            return (PowerController)Activator.GetObject(typeof(PowerController), "tcp://localhost:" + Port + "/RemotePowerControl");
        }

        /// <summary>Calls a member the program calls but the tests can't name.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(target, args);
        }

        /// <summary>The writes that a device stand-in recorded for one port or card.</summary>
        public static string[] Writes(string file, string device)
        {
            string path = Path.Combine(StubsLogFolder, file);
            return File.Exists(path) ? File.ReadAllLines(path).Where(l => l.StartsWith(device + " outputs ")).ToArray() : new string[0];
        }

        public static string[] EventLogMessages()
        {
            return EventLog.Exists("Application") ? new EventLog("Application").Entries.Cast<EventLogEntry>().Select(e => e.Message).ToArray() : new string[0];
        }
    }
}
