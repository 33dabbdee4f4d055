/*
 * Drives the PowerControl configuration window against the one in-process service that
 * Service.Running starts on Service.Port. Each test opens the form through Open, invokes its
 * private click handlers with Forms.Click and reads its private controls with Forms.Get. Modal
 * windows are answered through Forms.Answer, which returns their captions for checking. Before
 * every test the constructor rebuilds a service record under SCM_DIR. Tests that change
 * HKLM\SOFTWARE\PowerControl values read them first and put them back with Service.Restore in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PowerControl.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the constructor below runs before every test,
    /// not once per class.
    /// </summary>
    public class ConfigTests
    {
        /// <summary>The installed service: a copy of the service in its own folder, recorded Disabled.</summary>
        static readonly string ScmFolder = Path.Combine(Service.Folder, "scm");
        /// <summary>
        /// Holds two lines: a start value and the path of the copied exe.
        /// AServiceThatIsNotInstalledIsNotAccessible deletes it, and the service panel then reports
        /// the service as not accessible.
        /// </summary>
        static readonly string Record = Path.Combine(ScmFolder, "PowerControl.service");

        public ConfigTests()
        {
            // Set before any form is created, so code in this process that reads SCM_DIR finds
            // ScmFolder.
            Environment.SetEnvironmentVariable("SCM_DIR", ScmFolder);
            string program = Path.Combine(ScmFolder, "service");
            Directory.CreateDirectory(program);
            // The exe is copied together with the two native libraries into one folder; overwrite
            // is true so the copy succeeds again on later runs of the constructor.
            foreach (string file in new[] { "PowerControlService.exe", "libinpout32.so", "libk8055d.so" })
            {
                File.Copy(Path.Combine(Service.Folder, file), Path.Combine(program, file), true);
            }
            // Rewritten for every test, so a deletion or state change by one test does not carry
            // into the next.
            File.WriteAllText(Record, "4\n" + Path.Combine(program, "PowerControlService.exe") + "\n");
            // Touching the Lazy value starts the service once, so its remoting server is listening
            // before any test connects; the GetType result is unused.
            Service.Running.GetType();
        }

        /// <summary>
        /// Shows the form so its handles exist, and fills in target and port without connecting;
        /// tests click btn_changeTarget_Click themselves. Port "1" is used where nothing should
        /// answer.
        /// </summary>
        static PowerControlConfig.PowerControlConfig Open(string port)
        {
            PowerControlConfig.PowerControlConfig config = new PowerControlConfig.PowerControlConfig();
            config.Show();
            Forms.Get<TextBox>(config, "tb_target").Text = "localhost";
            Forms.Get<TextBox>(config, "tb_targetPort").Text = port;
            return config;
        }

        [Fact]
        public void ConnectListsTheServersDevices()
        {
            using (PowerControlConfig.PowerControlConfig config = Open(Service.Port.ToString()))
            {
                // The first click connects. The list then shows "Saved" from the XML that
                // Service.Start wrote: port 888, output 3, trigger False, state Off, type
                // NativeParallel.
                Forms.Click(config, "btn_changeTarget_Click");
                ListViewItem saved = Forms.Get<ListView>(config, "lv_devices").Items.Cast<ListViewItem>().Single(i => i.Text == "Saved");
                Assert.Equal(new[] { "Saved", "888", "3", "False", "Off", "NativeParallel" }, saved.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                Assert.Equal("Change", Forms.Get<Button>(config, "btn_changeTarget").Text);

                // The same handler disconnects when the button reads "Change", so a second click
                // clears the list and restores "Connect".
                Forms.Click(config, "btn_changeTarget_Click");
                Assert.Empty(Forms.Get<ListView>(config, "lv_devices").Items);
                Assert.Equal("Connect", Forms.Get<Button>(config, "btn_changeTarget").Text);
            }
        }

        [Fact]
        public void AServerThatDoesNotAnswerCannotBeConnected()
        {
            using (PowerControlConfig.PowerControlConfig config = Open("1"))
            {
                // The error box is closed as soon as it shows. Only the first line of its caption
                // and text is compared, with trailing whitespace trimmed.
                var captions = Forms.Answer(() => Forms.Click(config, "btn_changeTarget_Click"), form => form.Close());
                Assert.Equal("PowerControl Config - Unable to Connect: Unable to connect to server localhost on port 1", captions.Single().Split('\n')[0].TrimEnd());
                // A failed connect leaves adding disabled and the button on "Connect".
                Assert.False(Forms.Get<Button>(config, "btn_add").Enabled);
                Assert.Equal("Connect", Forms.Get<Button>(config, "btn_changeTarget").Text);
            }
        }

        [Fact]
        public void AddTestAndRemoveADeviceAndADuplicateNameIsRefused()
        {
            using (PowerControlConfig.PowerControlConfig config = Open(Service.Port.ToString()))
            {
                Forms.Click(config, "btn_changeTarget_Click");
                bool stayedOpen = false;
                // Closes any window other than AddDevice, which here is the duplicate-name message
                // box. The name depends on the list: with only "Saved" listed it enters "Kettle";
                // once Kettle is listed the count is 2, so it enters "Saved", a duplicate.
                Action<Form> answer = form =>
                {
                    PowerControlConfig.AddDevice add = form as PowerControlConfig.AddDevice;
                    if (add == null)
                    {
                        form.Close();
                        return;
                    }
                    Forms.Get<TextBox>(add, "tb_name").Text = Forms.Get<ListView>(config, "lv_devices").Items.Count > 1 ? "Saved" : "Kettle";
                    Forms.Get<TextBox>(add, "tb_port").Text = "893";
                    Forms.Get<NumericUpDown>(add, "nud_output").Value = 6;
                    Forms.Get<Button>(add, "btn_ok").PerformClick();
                    // Read before the explicit Close. An accepted device closes the dialog, so
                    // false; a refused one leaves it visible, so true.
                    stayedOpen = add.Visible;
                    add.Close();
                };
                // A successful add shows only the dialog itself.
                Assert.Equal(new[] { "Add Device" }, Forms.Answer(() => Forms.Click(config, "btn_add_Click"), answer));
                Assert.False(stayedOpen);
                ListView devices = Forms.Get<ListView>(config, "lv_devices");
                ListViewItem kettle = devices.Items.Cast<ListViewItem>().Single(i => i.Text == "Kettle");
                Assert.Equal(new[] { "Kettle", "893", "6", "False", "Off", "NativeParallel" }, kettle.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

                // The refusal adds a second window, the error box, which the answer closes; the
                // list stays at two items.
                Assert.Equal(new[] { "Add Device", "Add Device - Error: Device Name already in use!" }, Forms.Answer(() => Forms.Click(config, "btn_add_Click"), answer));
                Assert.True(stayedOpen);
                Assert.Equal(2, devices.Items.Count);

                // The item is looked up again instead of reusing kettle, so the test does not rely
                // on the list keeping the same ListViewItem objects after each action.
                devices.Items.Cast<ListViewItem>().Single(i => i.Text == "Kettle").Selected = true;
                Forms.Click(config, "btn_test_Click");
                // SubItems[4] is the state column, the one that read "Off" when Kettle was added.
                Assert.Equal("On", devices.Items.Cast<ListViewItem>().Single(i => i.Text == "Kettle").SubItems[4].Text);

                devices.Items.Cast<ListViewItem>().Single(i => i.Text == "Kettle").Selected = true;
                Forms.Click(config, "btn_remove_Click");
                Assert.Equal(new[] { "Saved" }, devices.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void HelpAboutOpensAndOkSavesTheLastTargetForTheNextStart()
        {
            // CreateSubKey makes sure the key exists. The old values are kept so that the finally
            // block can restore them; a null value makes Restore delete the value.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PowerControl");
            object lastTarget = key.GetValue("LastTarget"), lastTargetPort = key.GetValue("LastTargetPort");
            try
            {
                using (PowerControlConfig.PowerControlConfig config = Open("4321"))
                {
                    // The target is changed after Open, while the port stays the "4321" given to
                    // Open; both should come back on the next start.
                    Forms.Get<TextBox>(config, "tb_target").Text = "127.0.0.1";
                    Assert.Equal(new[] { "Help / About" }, Forms.Answer(() => Forms.Click(config, "btn_help_Click"), form => form.Close()));
                    // DoEvents processes the messages left by the OK handler before the form is
                    // disposed.
                    Forms.Click(config, "btn_ok_Click");
                    Application.DoEvents();
                }
                // Not shown: the constructor alone must fill both boxes from what OK saved.
                using (PowerControlConfig.PowerControlConfig config = new PowerControlConfig.PowerControlConfig())
                {
                    Assert.Equal("127.0.0.1", Forms.Get<TextBox>(config, "tb_target").Text);
                    Assert.Equal("4321", Forms.Get<TextBox>(config, "tb_targetPort").Text);
                }
            }
            finally
            {
                Service.Restore("LastTarget", lastTarget);
                Service.Restore("LastTargetPort", lastTargetPort);
            }
        }

        /// <summary>
        /// Returns true only if a TCP connection to the port succeeds; a refused connection raises
        /// SocketException and gives false.
        /// </summary>
        static bool Listens(int port)
        {
            try
            {
                new TcpClient("localhost", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void TheServicePanelEnablesStartsStopsAndDisablesTheServiceOnTheChangedPort()
        {
            // OpenSubKey is enough here because Service.Start already created the key.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PowerControl");
            object serverPort = key.GetValue("ServerPort"), runningPort = key.GetValue("RunningPort");
            using (PowerControlConfig.PowerControlConfig config = Open("4219"))
            {
                TextBox status = Forms.Get<TextBox>(config, "tb_serviceStatus");
                Button enable = Forms.Get<Button>(config, "btn_serviceEnableDisable"), startStop = Forms.Get<Button>(config, "btn_startStopService");
                // Calls serviceCheck directly instead of waiting for tmr_serviceCheck, then
                // compares the status text exactly, including its spacing.
                Func<string, bool> shows = text =>
                {
                    Service.Call(config, "serviceCheck");
                    return status.Text == text;
                };
                try
                {
                    // The record written by the constructor makes the panel start disabled, with
                    // start/stop unavailable.
                    Assert.True(shows("SERVICE DISABLED -  Stopped "));
                    Assert.Equal("Enable Service", enable.Text);
                    Assert.False(startStop.Enabled);

                    Forms.Click(config, "btn_serviceEnable_Click");
                    Assert.True(shows("SERVICE AUTO START -  Stopped "));
                    Assert.Equal("Disable Service", enable.Text);
                    Assert.Equal("Start Service", startStop.Text);

                    // The handler is clicked on either side of writing 4219 into tb_serverPort;
                    // the later Listens(4219) check shows that the started service uses the new
                    // port.
                    Forms.Click(config, "btn_changePort_Click");
                    Forms.Get<TextBox>(config, "tb_serverPort").Text = "4219";
                    Forms.Click(config, "btn_changePort_Click");
                    Forms.Click(config, "btn_startStopService_Click");
                    // The expected status includes the RunningPort that the form reads back
                    // through its own GetSetting. The wait is up to 10 s, and status.Text is the
                    // failure message.
                    Assert.True(SpinWait.SpinUntil(() => shows("SERVICE AUTO START -  Running : TCP:" + Service.Call(config, "GetSetting", "RunningPort", "")), 10000), status.Text);
                    Assert.Equal("Stop Service", startStop.Text);
                    // Starting can take a while, so the port is polled for up to 60 s.
                    Assert.True(SpinWait.SpinUntil(() => Listens(4219), 60000));
                    // Open set the target port to 4219, so connecting now reaches the newly
                    // started service.
                    Forms.Click(config, "btn_changeTarget_Click");
                    Assert.Equal("Change", Forms.Get<Button>(config, "btn_changeTarget").Text);

                    // With the service running, this click both stops and disables it; the wait is
                    // up to 30 s.
                    Forms.Click(config, "btn_serviceEnable_Click");
                    Assert.True(SpinWait.SpinUntil(() => shows("SERVICE DISABLED -  Stopped "), 30000), status.Text);
                }
                finally
                {
                    // If an assertion failed while the service was running, it is stopped here so
                    // it does not hold port 4219 for later tests; the registry values are then
                    // restored.
                    if (status.Text.Contains("Running"))
                    {
                        Forms.Click(config, "btn_startStopService_Click");
                    }
                    Service.Restore("ServerPort", serverPort);
                    Service.Restore("RunningPort", runningPort);
                }
            }
        }

        [Fact]
        public void AServiceThatIsNotInstalledIsNotAccessible()
        {
            using (PowerControlConfig.PowerControlConfig config = Open("1"))
            {
                // The record is deleted after Open, so only the explicit check below sees the
                // missing service.
                File.Delete(Record);
                List<string> shown = Forms.Answer(() => Service.Call(config, "serviceCheck"), form => form.Close());
                Application.DoEvents();
                Assert.StartsWith("PowerControl Config - Service not Accessible: The status of the local PowerControl service is unknown.", shown.Single());
                // After the warning, the check leaves its timer stopped.
                Assert.False(Forms.Get<System.Windows.Forms.Timer>(config, "tmr_serviceCheck").Enabled);
            }
        }
    }
}
