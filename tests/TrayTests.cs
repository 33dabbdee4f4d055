/*
 * Tests PowerTray's setup window and tray menu against the running service. The tray's device list
 * is kept in PowerControlDevices.xml under an appdata folder beside the tests, chosen through
 * XDG_CONFIG_HOME; its options and the Run entry are kept in HKCU. The constructor records those
 * registry values and Dispose restores them, since xUnit disposes each test instance. SaveDevices
 * writes a known device file directly, Rows flattens the list for comparison, and AddDevice builds
 * the answer that fills the add dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using PowerControlService;
using PowerTray;
using Xunit;

namespace PowerControl.Tests
{
    public class TrayTests : IDisposable
    {
        static readonly string Xml = Path.Combine(Service.Folder, "appdata", "PowerControl", "PowerControlDevices.xml");
        const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Captured before each test; a null means the value was absent, so Restore deletes it.
        /// </summary>
        readonly object runValue, showDescription, startMinimized;

        /// <summary>
        /// The tray keeps its devices in the user's application data folder, here one of the tests,
        /// and reads the Run key that every Windows has.
        /// </summary>
        public TrayTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Service.Folder, "appdata"));
            runValue = Registry.CurrentUser.CreateSubKey(Run).GetValue("PowerTray");
            RegistryKey settings = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PowerControl");
            showDescription = settings.GetValue("ShowDescriptopOnMenu");
            startMinimized = settings.GetValue("StartMin");
            Service.Running.GetType();
        }

        public void Dispose()
        {
            Service.Restore("PowerTray", runValue, Registry.CurrentUser, Run);
            Service.Restore("ShowDescriptopOnMenu", showDescription, Registry.CurrentUser);
            Service.Restore("StartMin", startMinimized, Registry.CurrentUser);
        }

        /// <summary>
        /// Each argument is "name@host", split on '@'. For example, "Saved@localhost:4119" gives
        /// Name Saved and Host localhost:4119. Every device gets Description Desk and Connected
        /// true.
        /// </summary>
        static void SaveDevices(params string[] nameAndHost)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Xml));
            File.WriteAllText(Xml, "<Devices><PowerDevices>" + string.Concat(nameAndHost.Select(d => "<PowerDevice><Name>" + d.Split('@')[0]
                + "</Name><Description>Desk</Description><Host>" + d.Split('@')[1] + "</Host><Connected>true</Connected></PowerDevice>"))
                + "</PowerDevices></Devices>");
        }

        /// <summary>
        /// Each row becomes its subitem texts joined by spaces, for example "Saved localhost:4119
        /// Desk True".
        /// </summary>
        static string[] Rows(PowerControlSetup tray)
        {
            return Forms.Get<ListView>(tray, "lv_ptDevices").Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
        }

        /// <summary>
        /// Items[name] looks rows up by key, so this only works because rows are keyed by device
        /// name.
        /// </summary>
        static void Select(PowerControlSetup tray, string name)
        {
            Forms.Get<ListView>(tray, "lv_ptDevices").Items[name].Selected = true;
        }

        /// <summary>
        /// A null name presses Cancel instead of OK, which lets a test check that a cancelled add
        /// leaves the list unchanged.
        /// </summary>
        static Action<Form> AddDevice(string name, string host, string description)
        {
            return form =>
            {
                Forms.Get<TextBox>(form, "tb_name").Text = name;
                Forms.Get<TextBox>(form, "tb_host").Text = host;
                Forms.Get<TextBox>(form, "tb_description").Text = description;
                Forms.Get<Button>(form, name == null ? "btn_cancel" : "btn_ok").PerformClick();
            };
        }

        [Fact]
        public void TheSetupWindowAddsMovesAndRemovesDevicesAndOkSavesThemWithTheOptions()
        {
            // Deleting the file makes the window start with no devices.
            File.Delete(Xml);
            using (PowerControlSetup tray = new PowerControlSetup())
            {
                tray.Show();
                string host = "localhost:" + Service.Port;
                Assert.Equal(new[] { "Add PowerTray Device" }, Forms.Answer(() => Forms.Click(tray, "btn_MPAdd_Click"), AddDevice("Saved", host, "Desk")));
                Forms.Answer(() => Forms.Click(tray, "btn_MPAdd_Click"), AddDevice("Kettle", host, "Kitchen"));
                Forms.Answer(() => Forms.Click(tray, "btn_MPAdd_Click"), AddDevice(null, host, "Cancelled"));
                Assert.Equal(new[] { "Saved " + host + " Desk True", "Kettle " + host + " Kitchen True" }, Rows(tray));

                Select(tray, "Kettle");
                // Kettle moves above Saved, and the later move down puts the order back before
                // Kettle is removed.
                Forms.Click(tray, "btn_up_Click");
                Assert.Equal(new[] { "Kettle", "Saved" }, Rows(tray).Select(r => r.Split(' ')[0]));
                Select(tray, "Kettle");
                Forms.Click(tray, "btn_down_Click");
                Select(tray, "Kettle");
                Forms.Click(tray, "btn_MPRemove_Click");
                Assert.Equal(new[] { "Saved " + host + " Desk True" }, Rows(tray));

                Forms.Get<CheckBox>(tray, "cb_windStart").Checked = true;
                Forms.Get<CheckBox>(tray, "cb_showDescript").Checked = true;
                Forms.Get<CheckBox>(tray, "cb_startMin").Checked = true;
                Forms.Click(tray, "btn_ok_Click");
                // OK leaves the window at Opacity 0 instead of closing it.
                Assert.Equal(0, tray.Opacity);
            }
            // With cb_windStart checked, OK wrote the executable path into the Run key.
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(Run).GetValue("PowerTray"));
            // A new window must read the saved devices and options back.
            using (PowerControlSetup tray = new PowerControlSetup())
            {
                tray.Show();
                Assert.Equal(new[] { "Saved localhost:" + Service.Port + " Desk True" }, Rows(tray));
                Assert.True(Forms.Get<CheckBox>(tray, "cb_windStart").Checked && Forms.Get<CheckBox>(tray, "cb_showDescript").Checked);
                Assert.Equal(0, tray.Opacity);

                // Unchecking and pressing Cancel still removes the Run value; DoEvents processes
                // the handler's pending messages.
                Forms.Get<CheckBox>(tray, "cb_windStart").Checked = false;
                Forms.Click(tray, "btn_cancel_Click");
                Application.DoEvents();
            }
            Assert.Null(Registry.CurrentUser.OpenSubKey(Run).GetValue("PowerTray"));
        }

        [Fact]
        public void TheTrayMenuShowsConnectedDevicesAndAClickTogglesOneOnItsServer()
        {
            SaveDevices("Saved@localhost:" + Service.Port);
            // Stored as the string "False", the description stays out of the menu text but still
            // appears as the tooltip.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PowerControl").SetValue("ShowDescriptopOnMenu", "False");
            using (PowerControlSetup tray = new PowerControlSetup())
            {
                ContextMenuStrip menu = Forms.Get<ContextMenuStrip>(tray, "cntxstrip_powerControlMenu");
                // The menu holds a title, a separator with empty text, and one entry per connected
                // device.
                Assert.Equal(new[] { "PowerTray", "", "Saved" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal("Desk", menu.Items[2].ToolTipText);

                bool wasOn = Service.Remote().GetState("Saved");
                // The item-click handler is called directly; each click toggles the device on the
                // service, so two clicks restore the original state.
                Service.Call(tray, "MenuStripPowerTray_ItemClicked", menu, new ToolStripItemClickedEventArgs(menu.Items[2]));
                Assert.NotEqual(wasOn, Service.Remote().GetState("Saved"));
                Service.Call(tray, "MenuStripPowerTray_ItemClicked", menu, new ToolStripItemClickedEventArgs(menu.Items[2]));
                Assert.Equal(wasOn, Service.Remote().GetState("Saved"));

                Forms.Get<CheckBox>(tray, "cb_showDescript").Checked = true;
                // A left click on the tray icon rebuilds the menu with the option now checked,
                // giving "Saved - Desk".
                Service.Call(tray, "ntico_powerTrayMenu_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.Equal("Saved - Desk", menu.Items[2].Text);

                // After HideSetup, a double click on the icon shows the window again at Opacity 1.
                Service.Call(tray, "HideSetup");
                Service.Call(tray, "ntico_powerTrayMenu_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                Assert.Equal(1, tray.Opacity);
            }
        }

        [Fact]
        public void DevicesWhoseServerFailsAreMarkedNotConnectedWithOneWarning()
        {
            // Two devices point at port 1, where nothing answers, yet only one "Unable to Connect"
            // box is expected. The captions are compared only up to the first ':'.
            SaveDevices("Lamp@localhost:1", "Saved@localhost:" + Service.Port, "Fan@localhost:1");
            PowerControlSetup tray = null;
            Assert.Equal(new[] { "PowerTray - Unable to Connect" },
                Forms.Answer(() => tray = new PowerControlSetup(), form => form.Close()).Select(c => c.Split(':')[0]));
            using (tray)
            {
                // The failing devices stay in the list in their order with Connected False, while
                // the menu has three items: title, separator and Saved.
                Assert.Equal(new[] { "Lamp localhost:1 Desk False", "Saved localhost:" + Service.Port + " Desk True", "Fan localhost:1 Desk False" }, Rows(tray));
                Assert.Equal(3, Forms.Get<ContextMenuStrip>(tray, "cntxstrip_powerControlMenu").Items.Count);
            }
        }

        [Fact]
        public void MovingUpAtTheTopOrDownAtTheBottomKeepsTheOrder()
        {
            // moveUp on the first item and moveDown on the last leave the order unchanged. From
            // [a,b,c], moveDown(a) gives [b,a,c] and moveUp(c) gives [b,c,a].
            PowerDevice a = new PowerDevice(), b = new PowerDevice(), c = new PowerDevice();
            PowerTrayDevices devices = new PowerTrayDevices();
            devices.AddDevice(a);
            devices.AddDevice(b);
            devices.AddDevice(c);
            devices.moveUp(a);
            devices.moveDown(c);
            Assert.Equal(new[] { a, b, c }, devices.powertraydevices.Cast<PowerDevice>());
            devices.moveDown(a);
            devices.moveUp(c);
            Assert.Equal(new[] { b, c, a }, devices.powertraydevices.Cast<PowerDevice>());
        }
    }
}
