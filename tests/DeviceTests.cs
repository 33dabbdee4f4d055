using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PowerControlService;
using Xunit;

namespace PowerControl.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Remote starts the service before returning the proxy, so every test instance gets a live
        /// connection.
        /// </summary>
        PowerController remote = Service.Remote();

        /// <summary>
        /// The last logged line for the port or card ends in the output byte as eight binary
        /// digits, for example "00000100".
        /// </summary>
        string LastWrite(string file, string device)
        {
            return Service.Writes(file, device).Last().Split(' ').Last();
        }

        [Fact]
        public void ToggleSendsOneByteBuiltFromEveryDeviceOnTheParallelPort()
        {
            // Both devices share port 890, so each write carries one combined byte: Lamp on gives
            // 00000100 (bit 2), Heater on gives 00000101, and Lamp off leaves 00000001.
            remote.AddDevice("Lamp", "890", 2, false, PowerDevice.DeviceTypes.NativeParallel);
            remote.AddDevice("Heater", "890", 0, false, PowerDevice.DeviceTypes.NativeParallel);
            try
            {
                remote.Toggle("Lamp");
                Assert.Equal("00000100", LastWrite("inpout32.log", "port 890"));
                remote.Toggle("Heater");
                Assert.Equal("00000101", LastWrite("inpout32.log", "port 890"));
                remote.Toggle("Lamp");
                Assert.Equal("00000001", LastWrite("inpout32.log", "port 890"));
                Assert.False(remote.GetState("Lamp"));
                Assert.True(remote.GetState("Heater"));
            }
            finally
            {
                remote.RemoveDevice("Lamp");
                remote.RemoveDevice("Heater");
            }
        }

        [Fact]
        public void ATriggerModeDevicePulsesAndReadsOffAgain()
        {
            // Trigger mode is on. Both Toggle and TurnOn write the bit and then zero, giving the
            // four writes checked below, and the saved XML still records IsOn false.
            remote.AddDevice("Bell", "891", 1, true, PowerDevice.DeviceTypes.NativeParallel);
            string savedOff = @"<Name>Bell</Name>\s*<IsOn>false</IsOn>";
            remote.Toggle("Bell");
            Assert.Matches(savedOff, File.ReadAllText(Service.Xml));
            remote.TurnOn("Bell");
            Assert.Matches(savedOff, File.ReadAllText(Service.Xml));
            remote.RemoveDevice("Bell");
            Assert.Equal(new[] { "00000010", "00000000", "00000010", "00000000" },
                Service.Writes("inpout32.log", "port 891").Select(w => w.Split(' ').Last()));
            // Asked after removal, the state of an unknown name reads false.
            Assert.False(remote.GetState("Bell"));
        }

        [Fact]
        public void TurnOnAndTurnOffSwitchAK8055Output()
        {
            // Card "1", output 3 sets bit 3: 00001000.
            remote.AddDevice("Pump", "1", 3, false, PowerDevice.DeviceTypes.K8055);
            try
            {
                remote.TurnOn("Pump");
                Assert.Equal("00001000", LastWrite("k8055d.log", "card 1"));
                Assert.True(remote.GetState("Pump"));
                remote.TurnOff("Pump", false);
                Assert.Equal("00000000", LastWrite("k8055d.log", "card 1"));
                Assert.False(remote.GetState("Pump"));
            }
            finally
            {
                remote.RemoveDevice("Pump");
            }
        }

        [Fact]
        public void APrintServerGetsTheByteAndOneThatDoesNotAnswerMarksTheStateUnknown()
        {
            // Port 0 lets the system choose a free port, which is read back for the device
            // address.
            TcpListener printServer = new TcpListener(IPAddress.Loopback, 0);
            printServer.Start();
            string port = "127.0.0.1:" + ((IPEndPoint)printServer.LocalEndpoint).Port;
            remote.AddDevice("Printer", port, 4, false, PowerDevice.DeviceTypes.PrintServer);
            try
            {
                remote.Toggle("Printer");
                // One toggle is answered by two connections; each carries the byte 16, bit 4 for
                // output 4.
                for (int write = 0; write < 2; write++)
                {
                    using (TcpClient sent = printServer.AcceptTcpClient())
                    {
                        Assert.Equal(16, sent.GetStream().ReadByte());
                    }
                }
                Assert.False(remote.GetDevices().powerdevices.Single(d => d.Name == "Printer").StateUnknown);

                // Once the listener is stopped, connections fail. The device is marked
                // StateUnknown, and the event log records the address.
                printServer.Stop();
                remote.Toggle("Printer");
                Assert.True(remote.GetDevices().powerdevices.Single(d => d.Name == "Printer").StateUnknown);
                Assert.Contains(Service.EventLogMessages(), m => m.StartsWith("Failed to access print server: " + port));
            }
            finally
            {
                remote.RemoveDevice("Printer");
            }
        }
    }
}
