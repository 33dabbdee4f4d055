using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using PowerControlService;


namespace PowerTray
{
    /// <summary>
    /// Power Control setup form
    /// </summary>
    public class PowerControlSetup : System.Windows.Forms.Form
    {
        #region Class Variables
        
        //form variables
        private System.Windows.Forms.NotifyIcon ntico_powerTrayMenu;
        private System.Windows.Forms.ContextMenuStrip cntxstrip_powerControlMenu;
        private System.Windows.Forms.CheckBox cb_startMin;
        private System.Windows.Forms.CheckBox cb_windStart;
        private System.Windows.Forms.CheckBox cb_showDescript;
        private System.Windows.Forms.Button btn_help;
        private System.Windows.Forms.Button btn_cancel;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.GroupBox gb_points;
        private System.Windows.Forms.Button btn_reconnect;
        private System.Windows.Forms.Button btn_MPAdd;
        private System.Windows.Forms.Button btn_up;
        private System.Windows.Forms.Button btn_down;
        private System.Windows.Forms.Button btn_MPRemove;
        private System.Windows.Forms.ListView lv_ptDevices;
        private System.Windows.Forms.ColumnHeader ch_mpName;
        private System.Windows.Forms.ColumnHeader ch_mpHost;
        private System.Windows.Forms.ColumnHeader ch_mpDescription;
        private System.Windows.Forms.ColumnHeader ch_Connected;

        //power tray devices
        private PowerTrayDevices _ptdevices = new PowerTrayDevices();

        //form component container
        private IContainer components;

        #endregion

        #region Constructor

        /// <summary>
        ///  setup form constructor
        /// </summary>
        public PowerControlSetup()
        {
            //Load form componens
            InitializeComponent();
            
            //load the config from xml and registry
            LoadConfig();

            //build the tray menu
            RefreshTrayMenu();

            //refresh the power tray devices list
            refreshPtDevices();
        }
        #endregion

        #region Form Methods

        /// <summary>
        ///  refresh the tray icon menu
        /// </summary>
        private void RefreshTrayMenu()
        {
            //clear the context strip power control menu items
            cntxstrip_powerControlMenu.Items.Clear();

            //build the menu header
            ToolStripLabel ptHeader = new ToolStripLabel();
            // The menu is cleared and rebuilt from scratch each time, so the header and separator
            // are added again here before any device items.
            ptHeader.Text = "PowerTray";
            ptHeader.Font = new Font("Tahoma", 12, FontStyle.Italic);
            ptHeader.Image = PowerTray.Properties.Resources.power;
            ptHeader.ImageScaling = ToolStripItemImageScaling.SizeToFit;
            cntxstrip_powerControlMenu.Items.Add(ptHeader);

            //build the menu speerator
            ToolStripSeparator sep1 = new ToolStripSeparator();
            sep1.Name = "toolStipSeparator1";
            sep1.Size = new System.Drawing.Size(149, 6);
            cntxstrip_powerControlMenu.Items.Add(sep1);

            // This is reset on every refresh, so a new failure warns again on the next rebuild.
            bool _connErr = false;

            //go through the power tray devices list
            foreach (PowerControlService.PowerDevice _pt in _ptdevices)
            {
                //if the point is connected
                if (_pt.Connected)
                {
                    try
                    {

                        //create a new power tray menu item and assign its properties
                        PowerTrayMenuItem ptdmenuitm = new PowerTrayMenuItem();
                        ptdmenuitm.Text = _pt.Name;
                        ptdmenuitm.Host = _pt.Host;
                        // The click handler sends Name and Host to the remote service. Text can
                        // carry the description, so it must not be used as the device key.
                        ptdmenuitm.Name = _pt.Name;

                        //if show description on menu is checked
                        //show the description on the item
                        if (cb_showDescript.Checked)
                        {
                            // With descriptions shown, the description is appended to the item
                            // text, e.g. "Lamp - Desk". Otherwise it goes into the tooltip, while
                            // Name stays the bare device name either way.
                            ptdmenuitm.Text = ptdmenuitm.Text + " - " + _pt.Description;
                        }
                        else
                        {
                            ptdmenuitm.ToolTipText = _pt.Description;
                        }

                        //formatting
                        ptdmenuitm.Font = new Font("Tahoma", 9);

                        //get the power state
                        // Each refresh asks the remote service for every connected device's state,
                        // so opening the menu costs one round trip per device. A host that does
                        // not answer throws here and lands in the catch below.
                        PowerControlService.PowerController _pc = (PowerControlService.PowerController)Activator.GetObject(typeof(PowerControlService.PowerController), "tcp://" + _pt.Host + "/RemotePowerControl");

                        //if the point is on
                        if (_pc.GetState(_pt.Name))
                        {
                            //show the on image
                            ptdmenuitm.Image = PowerTray.Properties.Resources.On;
                        }
                        else
                        {
                            //otherwise show the off image
                            ptdmenuitm.Image = PowerTray.Properties.Resources.Off;
                        }

                        //item formatting
                        ptdmenuitm.ImageScaling = ToolStripItemImageScaling.SizeToFit;

                        //add the menu item to the context menu
                        cntxstrip_powerControlMenu.Items.Add(ptdmenuitm);
                    }
                    catch
                    {
                        // A failed device is marked disconnected and gets no further calls until
                        // Re-Connect sets Connected back to true. Devices already disconnected are
                        // skipped by the check above, so they never appear in the menu.
                        _pt.Connected = false;

                        // The flag limits the warning to one message box per refresh, however many
                        // devices fail in the same pass.
                        if (!_connErr)
                        {
                            // The tray icon is hidden while the message box is open and shown
                            // again after it closes.
                            ntico_powerTrayMenu.Visible = false;
                            MsgBox("Unable to Connect", "Unable to connect to some devices", "Check the device server then click re-conect to re-connect the device", "");
                            ntico_powerTrayMenu.Visible = true;
                            _connErr = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the configuration
        /// hides the form and refreshes the tray menu
        /// </summary>
        private void btn_ok_Click(object sender, System.EventArgs e)
        {
            // Saving comes first so that the refreshed menu and the stored file reflect the same
            // device list.
            Saveconfig();
            RefreshTrayMenu();
            HideSetup();
        }

        /// <summary>
        ///  exit the application
        /// </summary>
        private void btn_cancel_Click(object sender, System.EventArgs e)
        {
            // The Exit button also saves, so it keeps changes rather than discarding them. If the
            // XML save throws, the exit is not reached.
            Saveconfig();
            Application.Exit();
        }

        /// <summary>
        ///  display the help and about dialog
        /// </summary>
        private void btn_help_Click(object sender, System.EventArgs e)
        {
            helpAbout _help = new helpAbout();
            _help.ShowDialog();
        }

        /// <summary>
        ///  get the load on start value from the registry
        /// </summary>
        private bool loadOnStartState()
        {
            // The per-user Run key decides whether the program starts with Windows, and the
            // presence of the "PowerTray" value is the whole on/off state.
            RegistryKey runkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (runkey.GetValue("PowerTray") == null)
            {
                runkey.Close();
                return false;
            }

            runkey.Close();
            return true;
        }

        /// <summary>
        ///  set the load on start registry key
        /// </summary>
        private void loadOnStart(bool _loadOnStart)
        {
            RegistryKey runkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            //if load on start is checked then add the registry key
            if (_loadOnStart)
            {
                // The current executable path is stored, so moving the program leaves a stale
                // startup entry until this is saved again.
                runkey.SetValue("PowerTray", Application.ExecutablePath);
            }
            else //otherwise remove it
            {
                // Passing false means a missing value is not an error when start-with-Windows is
                // off.
                runkey.DeleteValue("PowerTray", false);
            }
            runkey.Close();
        }

        /// <summary>
        ///  Gets a setting from the registry
        /// </summary>
        public static string GetSetting(string Setting, string Default)
        {
            try
            {
                // If the PowerControl key is missing, OpenSubKey returns null and GetValue throws,
                // which the catch turns into the default value.
                RegistryKey MySubKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\PowerControl", true);
                // The cast expects a string value. A value of another registry type throws here
                // and also falls back to the default.
                string SettingValue = (string)MySubKey.GetValue(Setting);
                MySubKey.Close();
                if (SettingValue != null)
                {
                    return SettingValue;
                }
                else
                {
                    return Default;
                }
            }
            catch
            {
                return Default;
            }
        }

        /// <summary>
        ///  Save a setting to the registry
        /// </summary>
        public static void SetSetting(string Setting, string Value)
        {
            try
            {
                // A null key is turned into an exception so that the catch below creates the key.
                // It is then opened again for writing.
                RegistryKey MySubKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\PowerControl", true);
                if (MySubKey == null)
                {
                    throw new Exception();
                }
                MySubKey.Close();
            }
            catch
            {
                Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PowerControl");
            }
            try
            {
                RegistryKey MySubKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\PowerControl", true);
                MySubKey.SetValue(Setting, Value);
                MySubKey.Close();
            }
            catch
            {
                // Registry write failures are reported but not rethrown, so the rest of the save
                // still goes ahead.
                MsgBox("Error", "Unable to save settings to registry!", "", "");
            }

        }

        /// <summary>
        ///  Displays a messsage box to the user
        /// </summary>
        public static void MsgBox(string title, string line1, string line2, string line3)
        {
            MessageBox.Show(line1 + System.Environment.NewLine + line2 + System.Environment.NewLine + line3, "PowerTray - " + title);
        }

        /// <summary>
        ///  refresh the power trayy devices list in the form
        /// </summary>
        private void refreshPtDevices()
        {
            //get the currently selected item
            string _currselected = "";

            //if something is currenlty selected then store its name
            if (lv_ptDevices.SelectedItems.Count > 0)
            {
                // The selection is remembered by item Name, which is the device name, so it
                // survives the rebuild below. Duplicate names resolve to the first match.
                _currselected = lv_ptDevices.SelectedItems[0].Name;
            }

            //clear items
            lv_ptDevices.Items.Clear();

            //go through the power tray devices list
            foreach (PowerControlService.PowerDevice _ptdevice in _ptdevices)
            {
                //display the power tray device name for each
                ListViewItem _lvitem = new ListViewItem(_ptdevice.Name);
                _lvitem.Name = _ptdevice.Name;

                //store in othe rsubitems
                _lvitem.SubItems.Add(_ptdevice.Host);
                _lvitem.SubItems.Add(_ptdevice.Description);
                _lvitem.SubItems.Add(_ptdevice.Connected.ToString());

                //add the item to the list view
                lv_ptDevices.Items.Add(_lvitem);

            }

            //make sure the device list vie is focused
            lv_ptDevices.Select();

            //if there was something selected
            try
            {
                // An empty or unknown key makes the indexer return null, and setting Selected then
                // throws. The catch falls back to the first row, or to no selection when the list
                // is empty.
                lv_ptDevices.Items[_currselected].Selected = true;
            }
            catch
            {
                if (lv_ptDevices.Items.Count > 0)
                {
                    lv_ptDevices.Items[0].Selected = true;
                }
            }
        }

        /// <summary>
        ///  save the configuration to xml
        /// </summary>
        private void Saveconfig()
        {
            try
            {
                //create the xml file that stores the power devices
                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PowerTrayDevices), "");
                // Encoding.Default is the system default ANSI code page, so names with characters
                // outside that page may not round-trip. The file lives under the user's roaming
                // application data folder.
                XmlTextWriter tx = new XmlTextWriter(GetUserDataPath() + @"\PowerControlDevices.xml", Encoding.Default);

                tx.Formatting = Formatting.Indented;

                // Create an XmlSerializerNamespaces object.
                System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();

                // Add  an empty namespace and empty value
                ns.Add("", "");

                serializer.Serialize(tx, this._ptdevices, ns);

                tx.Close();
            }
            catch (Exception _ex)
            {
                // Serialization failures are rethrown with the message attached. The registry
                // settings below are then skipped for this save.
                throw new Exception("There was an error saving the config to XML:" + Environment.NewLine + _ex.Message);
            }

            // These settings are written only after the XML save succeeds.
            loadOnStart(cb_windStart.Checked);

            // The key spelling "ShowDescriptopOnMenu" must match LoadConfig exactly, or the saved
            // setting is never read back.
            SetSetting("ShowDescriptopOnMenu", cb_showDescript.Checked.ToString());

            SetSetting("StartMin", cb_startMin.Checked.ToString());
        }

        /// <summary>
        /// Gets the users app data folder
        /// </summary>
        public static string GetUserDataPath()
        {
            string p = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            p = Path.Combine(p, "PowerControl");
            // The folder is created on first use so that the XML writer does not fail on a missing
            // directory.
            if (!Directory.Exists(p))
            {
                Directory.CreateDirectory(p);
            }
            return p;
        }

        /// <summary>
        ///  loads the config from xml and registry
        /// </summary>
        private void LoadConfig()
        {
            //open up the power tray devices xml
            try
            {
                // This serializer has no empty default namespace, which matches the file
                // Saveconfig writes without namespaces.
                XmlSerializer _xser = new XmlSerializer(typeof(PowerTrayDevices));
                using (XmlTextReader _xtr = new XmlTextReader(GetUserDataPath() + @"\PowerControlDevices.xml"))
                {
                    // A null resolver stops external entities and DTDs in the file from being fetched.
                    _xtr.XmlResolver = null;
                    // On any failure, such as a missing file on first run or bad XML, the empty
                    // list from the field initializer is kept.
                    this._ptdevices = (PowerTrayDevices)_xser.Deserialize(_xtr);
                    _xtr.Close();
                }
            }
            catch (Exception _ex)
            {
                // A file that is there but can't be read is reported, as the next save writes
                // over it.
                if (File.Exists(GetUserDataPath() + @"\PowerControlDevices.xml"))
                {
                    MsgBox("Error", "There was an error loading the config from XML:", _ex.Message, "");
                }
            }

            //load the load on start value from registry
            cb_windStart.Checked = loadOnStartState();
            //load the  visible descriptions on context menu value from registry
            cb_showDescript.Checked = Convert.ToBoolean(GetSetting("ShowDescriptopOnMenu", "False"));
            //load the startup minimised value from registry
            cb_startMin.Checked = Convert.ToBoolean(GetSetting("StartMin", "False"));
        }

        #endregion

        #region MessageProcessing Methods
        /// <summary>
        ///  start dialog to add a power devices
        /// </summary>
        private void btn_MPAdd_Click(object sender, System.EventArgs e)
        {
            // The add dialog gets the live collection and adds to it directly. Nothing is saved
            // until OK or Exit.
            AddPTDevice _addMP = new AddPTDevice(this._ptdevices);
            _addMP.ShowDialog();
            refreshPtDevices();
        }

        /// <summary>
        ///  remove a power device
        /// </summary>
        private void btn_MPRemove_Click(object sender, System.EventArgs e)
        {
            if (lv_ptDevices.SelectedItems.Count > 0)
            {
                foreach (PowerControlService.PowerDevice _pt in _ptdevices)
                {
                    // Devices are matched on the list row text, which is the device name. With
                    // duplicate names, the first device in the list order wins.
                    if (_pt.Name == lv_ptDevices.SelectedItems[0].Text)
                    {
                        // The loop returns right after changing the list, because going on with
                        // the ArrayList enumerator after a change would throw.
                        this._ptdevices.RemoveDevice(_pt);
                        this.refreshPtDevices();
                        return;
                    }
                }
            }
        }

        /// <summary>
        ///  move a power device up in the priority
        /// </summary>
        private void btn_up_Click(object sender, System.EventArgs e)
        {
            if (lv_ptDevices.SelectedItems.Count > 0)
            {
                foreach (PowerControlService.PowerDevice _pt in _ptdevices)
                {
                    if (_pt.Name == lv_ptDevices.SelectedItems[0].Text)
                    {
                        this._ptdevices.moveUp(_pt);
                        this.refreshPtDevices();
                        return;
                    }
                }
            }
        }

        /// <summary>
        ///  move power device down in the priority
        /// </summary>
        private void btn_down_Click(object sender, System.EventArgs e)
        {
            if (lv_ptDevices.SelectedItems.Count > 0)
            {
                foreach (PowerControlService.PowerDevice _pt in _ptdevices)
                {
                    if (_pt.Name == lv_ptDevices.SelectedItems[0].Text)
                    {
                        this._ptdevices.moveDown(_pt);
                        this.refreshPtDevices();
                        return;
                    }
                }
            }
        }
        #endregion

        #region Tray Menu Methods

        /// <summary>
        ///  refresh the tray menu
        /// </summary>
        private void ntico_powerTrayMenu_MouseClick(object sender, MouseEventArgs e)
        {
            // A single click rebuilds the menu, which polls every connected device before the
            // context menu shows its states.
            RefreshTrayMenu();
        }

        /// <summary>
        ///  process clicks from the power tray menu from the tray icon, turning power on off
        /// </summary>
        private void MenuStripPowerTray_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            //if it is a power tray menu item
            if (e.ClickedItem is PowerTrayMenuItem)
            {

                //get a power tray menu item
                PowerTrayMenuItem _ptitem = (PowerTrayMenuItem)e.ClickedItem;

                try
                {
                    //try and connect to the power control service
                    // A fresh remote proxy is made for every click, and the host comes from the
                    // menu item, not from the device list. The menu is rebuilt only after a toggle
                    // succeeds.
                    PowerControlService.PowerController _pc = (PowerControlService.PowerController)Activator.GetObject(typeof(PowerControlService.PowerController), "tcp://" + _ptitem.Host + "/RemotePowerControl");

                    //toggle the power
                    _pc.Toggle(_ptitem.Name);

                    //refresh the tray menu with its new state
                    RefreshTrayMenu();
                }
                catch
                {
                    // A failed toggle only shows a message and leaves the device's Connected flag
                    // as it was.
                    MsgBox("Unable to Connect","Unable to connect to access decvice" + _ptitem.Name,"Check that the device is server is running","");
                }
            }
        }

        /// <summary>
        ///  pringt the setup dialog wehn the tray icon is double clicked
        /// </summary>
        private void ntico_powerTrayMenu_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowSetup();
            refreshPtDevices();
        }
        #endregion
        
        #region Reconnect Methods
        /// <summary>
        ///  tries to re-aconnect to a device
        /// </summary>
        private void btn_reconnect_Click(object sender, EventArgs e)
        {
            if (lv_ptDevices.SelectedItems.Count > 0)
            {
                foreach (PowerControlService.PowerDevice _pt in _ptdevices)
                {
                    // There is no break here, so every device with the selected name is marked for
                    // another attempt. The menu refresh below then tests the connections.
                    if (_pt.Name == lv_ptDevices.SelectedItems[0].Text)
                    {
                        _pt.Connected = true;
                    }
                }
            }

            RefreshTrayMenu();
            refreshPtDevices();
        }
        #endregion

        #region Show and hide form
        /// <summary>
        ///  minimise to tray on startup if checked
        /// </summary>
        private void PowerControlSetup_Load(object sender, System.EventArgs e)
        {
            // The minimise state is read in LoadConfig, which the constructor runs before Load
            // fires, so the checkbox already holds the stored value.
            if (cb_startMin.Checked)
            {
                HideSetup();
            }
        }

        /// <summary>
        ///  set the form oppacity to 0 to hide it
        /// </summary>
        private void HideSetup()
        {
            // The form is hidden by making it fully transparent rather than calling Hide, so it
            // stays loaded and the tray icon keeps working.
            this.Opacity = 0;
        }

        /// <summary>
        ///  show the form 
        /// </summary>
        private void ShowSetup()
        {
            // Opacity is a fraction where 1.0 means fully opaque, and larger values behave the
            // same as 1.0.
            this.Opacity = 100;
            this.Activate();
        }
        #endregion

        #region Disposal
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerControlSetup));
            this.ntico_powerTrayMenu = new System.Windows.Forms.NotifyIcon(this.components);
            this.cntxstrip_powerControlMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cb_startMin = new System.Windows.Forms.CheckBox();
            this.cb_windStart = new System.Windows.Forms.CheckBox();
            this.cb_showDescript = new System.Windows.Forms.CheckBox();
            this.btn_help = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.gb_points = new System.Windows.Forms.GroupBox();
            this.btn_reconnect = new System.Windows.Forms.Button();
            this.btn_MPAdd = new System.Windows.Forms.Button();
            this.btn_up = new System.Windows.Forms.Button();
            this.btn_down = new System.Windows.Forms.Button();
            this.btn_MPRemove = new System.Windows.Forms.Button();
            this.lv_ptDevices = new System.Windows.Forms.ListView();
            this.ch_mpName = new System.Windows.Forms.ColumnHeader();
            this.ch_mpHost = new System.Windows.Forms.ColumnHeader();
            this.ch_mpDescription = new System.Windows.Forms.ColumnHeader();
            this.ch_Connected = new System.Windows.Forms.ColumnHeader();
            this.gb_points.SuspendLayout();
            this.SuspendLayout();
            // 
            // ntico_powerTrayMenu
            // 
            this.ntico_powerTrayMenu.ContextMenuStrip = this.cntxstrip_powerControlMenu;
            this.ntico_powerTrayMenu.Icon = ((System.Drawing.Icon)(resources.GetObject("ntico_powerTrayMenu.Icon")));
            this.ntico_powerTrayMenu.Text = "PowerTray";
            this.ntico_powerTrayMenu.Visible = true;
            this.ntico_powerTrayMenu.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ntico_powerTrayMenu_MouseClick);
            this.ntico_powerTrayMenu.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ntico_powerTrayMenu_MouseDoubleClick);
            // 
            // cntxstrip_powerControlMenu
            // 
            this.cntxstrip_powerControlMenu.Name = "contextMenuStrip1";
            this.cntxstrip_powerControlMenu.Size = new System.Drawing.Size(61, 4);
            this.cntxstrip_powerControlMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.MenuStripPowerTray_ItemClicked);
            // 
            // cb_startMin
            // 
            this.cb_startMin.AutoSize = true;
            this.cb_startMin.Location = new System.Drawing.Point(13, 259);
            this.cb_startMin.Name = "cb_startMin";
            this.cb_startMin.Size = new System.Drawing.Size(104, 17);
            this.cb_startMin.TabIndex = 123;
            this.cb_startMin.Text = "Minimize on start";
            this.cb_startMin.UseVisualStyleBackColor = true;
            // 
            // cb_windStart
            // 
            this.cb_windStart.AutoSize = true;
            this.cb_windStart.Location = new System.Drawing.Point(13, 236);
            this.cb_windStart.Name = "cb_windStart";
            this.cb_windStart.Size = new System.Drawing.Size(205, 17);
            this.cb_windStart.TabIndex = 122;
            this.cb_windStart.Text = "Start PowerTry When Windows Starts";
            this.cb_windStart.UseVisualStyleBackColor = true;
            // 
            // cb_showDescript
            // 
            this.cb_showDescript.AutoSize = true;
            this.cb_showDescript.Location = new System.Drawing.Point(13, 282);
            this.cb_showDescript.Name = "cb_showDescript";
            this.cb_showDescript.Size = new System.Drawing.Size(176, 17);
            this.cb_showDescript.TabIndex = 124;
            this.cb_showDescript.Text = "Show Descriptions in menu item";
            this.cb_showDescript.UseVisualStyleBackColor = true;
            // 
            // btn_help
            // 
            this.btn_help.Location = new System.Drawing.Point(12, 305);
            this.btn_help.Name = "btn_help";
            this.btn_help.Size = new System.Drawing.Size(87, 23);
            this.btn_help.TabIndex = 125;
            this.btn_help.Text = "Help / About";
            this.btn_help.UseVisualStyleBackColor = true;
            this.btn_help.Click += new System.EventHandler(this.btn_help_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(245, 305);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 127;
            this.btn_cancel.Text = "Exit";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(326, 305);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 126;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // gb_points
            // 
            this.gb_points.Controls.Add(this.btn_reconnect);
            this.gb_points.Controls.Add(this.btn_MPAdd);
            this.gb_points.Controls.Add(this.btn_up);
            this.gb_points.Controls.Add(this.btn_down);
            this.gb_points.Controls.Add(this.btn_MPRemove);
            this.gb_points.Controls.Add(this.lv_ptDevices);
            this.gb_points.Location = new System.Drawing.Point(4, 5);
            this.gb_points.Name = "gb_points";
            this.gb_points.Size = new System.Drawing.Size(397, 204);
            this.gb_points.TabIndex = 121;
            this.gb_points.TabStop = false;
            this.gb_points.Text = "PowerTray Menu Devices";
            // 
            // btn_reconnect
            // 
            this.btn_reconnect.Location = new System.Drawing.Point(144, 175);
            this.btn_reconnect.Name = "btn_reconnect";
            this.btn_reconnect.Size = new System.Drawing.Size(91, 23);
            this.btn_reconnect.TabIndex = 61;
            this.btn_reconnect.Text = "Re-Connect";
            this.btn_reconnect.UseVisualStyleBackColor = true;
            this.btn_reconnect.Click += new System.EventHandler(this.btn_reconnect_Click);
            // 
            // btn_MPAdd
            // 
            this.btn_MPAdd.Location = new System.Drawing.Point(333, 175);
            this.btn_MPAdd.Name = "btn_MPAdd";
            this.btn_MPAdd.Size = new System.Drawing.Size(58, 23);
            this.btn_MPAdd.TabIndex = 30;
            this.btn_MPAdd.Text = "Add";
            this.btn_MPAdd.UseVisualStyleBackColor = true;
            this.btn_MPAdd.Click += new System.EventHandler(this.btn_MPAdd_Click);
            // 
            // btn_up
            // 
            this.btn_up.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_up.Location = new System.Drawing.Point(8, 175);
            this.btn_up.Name = "btn_up";
            this.btn_up.Size = new System.Drawing.Size(45, 23);
            this.btn_up.TabIndex = 60;
            this.btn_up.Text = " Up";
            this.btn_up.UseVisualStyleBackColor = true;
            this.btn_up.Click += new System.EventHandler(this.btn_up_Click);
            // 
            // btn_down
            // 
            this.btn_down.Location = new System.Drawing.Point(59, 175);
            this.btn_down.Name = "btn_down";
            this.btn_down.Size = new System.Drawing.Size(45, 23);
            this.btn_down.TabIndex = 50;
            this.btn_down.Text = "Down";
            this.btn_down.UseVisualStyleBackColor = true;
            this.btn_down.Click += new System.EventHandler(this.btn_down_Click);
            // 
            // btn_MPRemove
            // 
            this.btn_MPRemove.Location = new System.Drawing.Point(269, 175);
            this.btn_MPRemove.Name = "btn_MPRemove";
            this.btn_MPRemove.Size = new System.Drawing.Size(58, 23);
            this.btn_MPRemove.TabIndex = 40;
            this.btn_MPRemove.Text = "Remove";
            this.btn_MPRemove.UseVisualStyleBackColor = true;
            this.btn_MPRemove.Click += new System.EventHandler(this.btn_MPRemove_Click);
            // 
            // lv_ptDevices
            // 
            this.lv_ptDevices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_mpName,
            this.ch_mpHost,
            this.ch_mpDescription,
            this.ch_Connected});
            this.lv_ptDevices.FullRowSelect = true;
            this.lv_ptDevices.Location = new System.Drawing.Point(8, 19);
            this.lv_ptDevices.MultiSelect = false;
            this.lv_ptDevices.Name = "lv_ptDevices";
            this.lv_ptDevices.Size = new System.Drawing.Size(382, 143);
            this.lv_ptDevices.TabIndex = 20;
            this.lv_ptDevices.UseCompatibleStateImageBehavior = false;
            this.lv_ptDevices.View = System.Windows.Forms.View.Details;
            // 
            // ch_mpName
            // 
            this.ch_mpName.Text = "Name";
            this.ch_mpName.Width = 89;
            // 
            // ch_mpHost
            // 
            this.ch_mpHost.Text = "Host";
            this.ch_mpHost.Width = 66;
            // 
            // ch_mpDescription
            // 
            this.ch_mpDescription.Text = "Description";
            this.ch_mpDescription.Width = 120;
            // 
            // ch_Connected
            // 
            this.ch_Connected.Text = "Connected";
            this.ch_Connected.Width = 85;
            // 
            // PowerControlSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 337);
            this.ControlBox = false;
            this.Controls.Add(this.cb_startMin);
            this.Controls.Add(this.cb_windStart);
            this.Controls.Add(this.cb_showDescript);
            this.Controls.Add(this.btn_help);
            this.Controls.Add(this.gb_points);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "PowerControlSetup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "PowerTray Setup";
            this.Load += new System.EventHandler(this.PowerControlSetup_Load);
            this.gb_points.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

    /// <summary>
    ///  Collections of power tray devices
    /// </summary>
    [Serializable]
    [XmlRoot("Devices")]
    public class PowerTrayDevices
    {
        /// <summary>
        /// The XML names Devices, PowerDevices and PowerDevice define the file layout. Renaming
        /// them breaks loading of files already saved.
        /// </summary>
        [XmlArray("PowerDevices")]
        [XmlArrayItem("PowerDevice", typeof(PowerDevice))]
        public ArrayList powertraydevices;

        /// <summary>
        /// The list is created here so that an empty file, or a failed load, still gives an empty
        /// collection rather than null.
        /// </summary>
        public PowerTrayDevices()
        {
            this.powertraydevices = new ArrayList();
        }

        /// <summary>
        ///  add a power tray device
        /// </summary>
        public void AddDevice(PowerDevice PTDevice)
        {
            this.powertraydevices.Add(PTDevice);
        }

        
        /// <summary>
        ///  move the power tray device up in priority
        /// </summary>
        public void moveUp(PowerDevice PTDevice)
        {
                //delete the power tray device
                int _currpos = 0;
                // The device is removed and then inserted one place earlier. At index 0 it goes
                // back where it was.
                _currpos = this.powertraydevices.IndexOf(PTDevice);
                // If the device is not found, IndexOf is -1, and inserting at -1 throws.
                this.powertraydevices.Remove(PTDevice);
                if (_currpos > 0)
                {
                    this.powertraydevices.Insert(_currpos - 1, PTDevice);
                }
                else //or add it back in again
                {
                    this.powertraydevices.Insert(_currpos, PTDevice);
                }
        }

        /// <summary>
        ///  move a power tray device down in priority
        /// </summary>
        public void moveDown(PowerDevice PTDevice)
        {
                //delete the power tray device
                int _currpos = 0;
                // After removal, Count is one lower. For a device in the last place, _currpos
                // equals Count, so it is put back at the end.
                _currpos = this.powertraydevices.IndexOf(PTDevice);
                this.powertraydevices.Remove(PTDevice);
                if (_currpos < this.powertraydevices.Count)
                {
                    // Example: in [A,B,C], moving A removes it to give [B,C], then inserts at 1 to
                    // give [B,A,C].
                    this.powertraydevices.Insert(_currpos + 1, PTDevice);
                }
                else //or add it back in again
                {
                    this.powertraydevices.Insert(_currpos, PTDevice);
                }
        }

        /// <summary>
        ///  remove a power tray device
        /// </summary>
        public void RemoveDevice(PowerDevice PTDevice)
        {
            this.powertraydevices.Remove(PTDevice);
        }

        /// <summary>
        ///  gets the enumerator for the power tray device collection
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // This public GetEnumerator is what lets foreach walk the collection, even though the
            // class does not implement IEnumerable.
            return this.powertraydevices.GetEnumerator();
        }

        /// <summary>
        ///  clears the power tray device collection
        /// </summary>
        public void Clear()
        {
            this.powertraydevices.Clear();
        }
    }

    /// <summary>
    ///  custom power tray menu item
    /// </summary>
    class PowerTrayMenuItem : ToolStripMenuItem
    {
        private string host;
        
        public string Host
        {
            get
            {
                return this.host;
            }
            set
            {
                this.host = value;
            }
        }
    }
}
