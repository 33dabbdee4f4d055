/*
 * Tests the service object itself: its startup load, add and remove over remoting with persistence
 * to PowerControlSvcDevices.xml, saving on stop and reloading, logging of load errors, and the
 * installer's declared settings. All tests share the one instance from Service.Running and call
 * non-public members such as OnStop and loadConfig by reflection through Service.Call.
 */
using System;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Linq;
using PowerControlService;
using Xunit;

namespace PowerControl.Tests
{
    public class ServiceTests
    {
        PowerControlSVC service = Service.Running;

        static string[] Names(PowerDevices devices)
        {
            return devices.powerdevices.Select(d => d.Name).ToArray();
        }

        [Fact]
        public void StartLoadsTheSavedDevicesAndServesThemOnTheRegistryPort()
        {
            PowerDevice saved = Service.Remote().GetDevices().powerdevices.Single(d => d.Name == "Saved");
            Assert.Equal("888", saved.Port);
            Assert.Equal(3, saved.Output);
            // Start wrote Port into ServerPort and then read RunningPort back, so the two must
            // match.
            Assert.Equal(Service.Port.ToString(), Service.RunningPort);
        }

        [Fact]
        public void AddAndRemoveOverRemotingAreSavedAndADuplicateNameIsRefused()
        {
            PowerController remote = Service.Remote();
            remote.AddDevice("Lamp", "889", 1, false, PowerDevice.DeviceTypes.NativeParallel);
            Assert.Contains("<Name>Lamp</Name>", File.ReadAllText(Service.Xml));

            // The refusal crosses remoting as an exception, so only its message is checked.
            Exception refused = Assert.ThrowsAny<Exception>(() => remote.AddDevice("Lamp", "890", 2, true, PowerDevice.DeviceTypes.K8055));
            Assert.Equal("Device Name already in use!", refused.Message);
            // Exactly one "Lamp" remains, and it is the first one added.
            Assert.Single(Names(remote.GetDevices()), "Lamp");

            remote.RemoveDevice("Lamp");
            // Removing a name that is not listed completes without an exception.
            remote.RemoveDevice("Not there");
            Assert.DoesNotContain("Lamp", Names(remote.GetDevices()));
            Assert.DoesNotContain("<Name>Lamp</Name>", File.ReadAllText(Service.Xml));
            Assert.Contains("Saved", Names(remote.GetDevices()));
        }

        [Fact]
        public void StopSavesTheDevicesAndTheNextStartLoadsThemBack()
        {
            Service.Remote().AddDevice("Fan", "889", 4, false, PowerDevice.DeviceTypes.NativeParallel);
            // The XML is deleted before OnStop, so the file that loadConfig reads can only come
            // from the save on stop.
            File.Delete(Service.Xml);
            Service.Call(service, "OnStop");
            // Clearing the in-memory list means Fan can only come back from the file.
            PowerControlSVC.CurrentDevices = new PowerDevices();

            Service.Call(service, "loadConfig");
            Assert.Contains("Fan", Names(Service.Remote().GetDevices()));
            Service.Remote().RemoveDevice("Fan");
        }

        [Fact]
        public void ADamagedOrMissingFileIsLoggedAndKeepsTheList()
        {
            string saved = File.ReadAllText(Service.Xml);
            Func<int> loadErrors = () => Service.EventLogMessages().Count(m => m.StartsWith("There was an error loading the config to XML:"));
            int before = loadErrors();
            try
            {
                // First a truncated file, then no file; each load should log one error, and the
                // count rises by 2 while "Saved" stays listed.
                File.WriteAllText(Service.Xml, "<Devices><PowerDevices>");
                Service.Call(service, "loadConfig");
                File.Delete(Service.Xml);
                Service.Call(service, "loadConfig");
            }
            finally
            {
                // The saved text is written back even if a load throws, so later tests still find
                // "Saved".
                File.WriteAllText(Service.Xml, saved);
            }
            Assert.Equal(before + 2, loadErrors());
            Assert.Contains("Saved", Names(Service.Remote().GetDevices()));
        }

        [Fact]
        public void TheInstallerDeclaresADisabledLocalSystemServiceNamedPowerControl()
        {
            Installer[] installers = new ProjectInstaller().Installers.Cast<Installer>().ToArray();
            ServiceInstaller service = installers.OfType<ServiceInstaller>().Single();
            Assert.Equal("PowerControl", service.ServiceName);
            Assert.Equal(ServiceStartMode.Disabled, service.StartType);
            Assert.Equal(ServiceAccount.LocalSystem, installers.OfType<ServiceProcessInstaller>().Single().Account);
        }
    }
}
