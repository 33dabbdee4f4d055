/*
 * Windows Forms dialog that manages power devices on a remote PowerControl server through .NET
 * Remoting and controls the local PowerControl Windows service. The constructor loads the last
 * target and ports from the registry, then starts a timer whose ticks call serviceCheck to re-read
 * the service's startup type and status and update the service buttons. RefreshDevices gets a
 * proxy and the device list, fills the list view and sets _connected, which UpdateUI uses to
 * enable the device buttons and lock the target fields. Add, Remove and Test act through the proxy
 * and then refresh, and OK saves the target to the registry and exits.
 */
#region Using Statements
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using PowerControlService;
using PowerTray;
#endregion

namespace PowerControlConfig
{
	public class PowerControlConfig : System.Windows.Forms.Form
	{



		private System.Windows.Forms.Button btn_refresh;
		private System.Windows.Forms.Button btn_changeTarget;
		private System.Windows.Forms.Label lbl_managing;
		private System.Windows.Forms.TextBox tb_target;
		private System.Windows.Forms.Button btn_test;
		private System.Windows.Forms.Button btn_remove;
		private System.Windows.Forms.Button btn_add;
		private System.Windows.Forms.ListView lv_devices;
		private System.Windows.Forms.ColumnHeader ch_name;
		private System.Windows.Forms.ColumnHeader ch_port;
		private System.Windows.Forms.ColumnHeader ch_output;
		private System.Windows.Forms.ColumnHeader ch_triggerMode;
		private System.Windows.Forms.ColumnHeader ch_isOn;
		private System.Windows.Forms.Button btn_help;
		private System.Windows.Forms.Button btn_ok;
		private System.Windows.Forms.Button btn_serviceEnableDisable;
		private System.Windows.Forms.Button btn_startStopService;
		private System.Windows.Forms.TextBox tb_serviceStatus;
		private System.Windows.Forms.Label lbl_serviceSta;
		private System.Windows.Forms.Timer tmr_serviceCheck;
		private System.Windows.Forms.GroupBox gb_devices;
		private System.Windows.Forms.GroupBox gb_serviceControl;
		private System.Windows.Forms.Button btn_changePort;
		private System.Windows.Forms.TextBox tb_serverPort;
		private System.Windows.Forms.Label lbl_serverPort;
		private System.Windows.Forms.Label lbl_port;
		private System.Windows.Forms.TextBox tb_targetPort;
		private System.Windows.Forms.ColumnHeader ch_deviceType;
        private IContainer components;

		/// <summary>
		/// Remote proxy set by RefreshDevices; Add, Remove and Test use it, and their buttons start
		/// disabled until a connect succeeds.
		/// </summary>
		private PowerController _ppc;
		private PowerDevices _pcdevices;
		/// <summary>
		/// Drives UpdateUI and decides whether btn_changeTarget disconnects or connects.
		/// </summary>
		private bool _connected=false;
		private bool _localServiceEnabled;
		/// <summary>
		/// Set by serviceCheck: 0 stopped or paused, 1 running, 2 pending or unknown.
		/// </summary>
		private int _localServiceState; 

		/// <summary>
		/// Primary Constructor
		/// </summary>
		public PowerControlConfig()
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();

			// Fills the server port and last target fields from the registry, falling back to 4019
			// and localhost.
			LoadConfig();

			// The timer polls the local service every 500 ms, an interval set in
			// InitializeComponent.
			tmr_serviceCheck.Start();


		}

		private void RefreshDevices()
		{
			try
			{
				_ppc=null;
				_ppc = (PowerController)Activator.GetObject(typeof(PowerController), ("tcp://"+tb_target.Text+":"+tb_targetPort.Text+"/RemotePowerControl"));
				_pcdevices = _ppc.GetDevices();
				lv_devices.Items.Clear();
				foreach (PowerDevice ppd in _pcdevices)
				{
					ListViewItem temp;
					temp = new ListViewItem(ppd.Name);
					temp.SubItems.Add(ppd.Port.ToString());
					temp.SubItems.Add(ppd.Output.ToString());
					temp.SubItems.Add(ppd.UseTriggerMode.ToString());
					// Status reads Unknown whenever StateUnknown is set, whatever IsOn holds.
					if (!ppd.StateUnknown)
					{
						if (ppd.IsOn)
							temp.SubItems.Add("On");
						else
							temp.SubItems.Add("Off");
					}
					else
					{
						temp.SubItems.Add("Unknown");
					}
					// Subitems are added in the same order as the ch_* column headers.
					temp.SubItems.Add(ppd.DeviceType.ToString());

					lv_devices.Items.Add(temp);
				}
				// Sorts rows by their item text, the device name.
				lv_devices.Sorting = SortOrder.Ascending;
				lv_devices.Sort();
				// Reached only when the whole fetch succeeded.
				_connected=true;
				UpdateUI();
			}
			catch
			{
				// Any failure, including a bad port or a lost server, returns to the disconnected
				// state, which also clears the list.
				_connected=false;
				UpdateUI();
				MsgBox("Unable to Connect","Unable to connect to server " + tb_target.Text + " on port " + tb_targetPort.Text ,"Check that the server is running and that nothing is blocking port " + tb_targetPort.Text,"");
			}

		}

		/// <summary>
		/// Joins the three lines with newlines and captions the box "PowerControl Config - title";
		/// an empty line leaves a blank row.
		/// </summary>
		private void MsgBox(string title,string line1,string line2, string line3)
		{

			MessageBox.Show(line1 + Environment.NewLine + line2 + Environment.NewLine + line3,this.Text + " - " + title);
		}

		/// <summary>
		/// Connected enables the device buttons and locks the target fields; disconnected clears
		/// the list, unlocks the fields and selects the host text for editing.
		/// </summary>
		private void UpdateUI()
		{
			if (_connected)
			{
				btn_add.Enabled=true;
				btn_remove.Enabled=true;
				btn_refresh.Enabled=true;
				btn_test.Enabled=true;
				tb_target.ReadOnly=true;
				tb_targetPort.ReadOnly=true;
				btn_changeTarget.Text = "Change";
			}
			else
			{
				lv_devices.Items.Clear();
				btn_add.Enabled=false;
				btn_remove.Enabled=false;
				btn_refresh.Enabled=false;
				btn_test.Enabled=false;
				tb_target.ReadOnly=false;
				tb_targetPort.ReadOnly=false;
				btn_changeTarget.Text = "Connect";
				tb_target.SelectAll();
				tb_target.Focus();
			}

		}



		private void btn_ok_Click(object sender, System.EventArgs e)
		{
			// SetSetting reports a failed write itself, and the exit below happens either way.
			Saveconfig();
			Application.Exit();

		}



		private void btn_help_Click(object sender, System.EventArgs e)
		{
			helpAbout frmhelpAbout = new helpAbout();
			frmhelpAbout.ShowDialog();
		}

		private void btn_add_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the same proxy; the list is refreshed once it closes, whatever the
			// outcome.
			AddDevice frmAddDevice = new AddDevice(_ppc);
			frmAddDevice.ShowDialog();
			RefreshDevices();
		}

		private void btn_remove_Click(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so at most one row is selected; with none nothing happens.
			if (lv_devices.SelectedItems.Count > 0)
			{
				// Devices are removed by name, the row's first column.
				_ppc.RemoveDevice(lv_devices.SelectedItems[0].Text);
				RefreshDevices();
			}
		}




		/// <summary>
		/// When connected this only drops the local state, with no remote call, so the fields can
		/// be edited; otherwise it tries to connect.
		/// </summary>
		private void btn_changeTarget_Click(object sender, System.EventArgs e)
		{

			if (_connected)
			{
				_connected = false;
				UpdateUI();
			}
			else
			{
				RefreshDevices();
			}
		}




		private void btn_refresh_Click(object sender, System.EventArgs e)
		{
			RefreshDevices();
		}


		/// <summary>
		/// Reads a string value under HKLM\SOFTWARE\PowerControl; a missing key, a missing value, a
		/// non-string value or denied write access (the key is opened writable) all return Default.
		/// </summary>
		private string GetSetting (string Setting,string Default)
		{
			//Get Subkey for app.
			RegistryKey settingkey;
			try 
			{
				settingkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PowerControl",true);
				string retsetting;
				retsetting = (string)settingkey.GetValue(Setting);
				settingkey.Close();
				if (retsetting!=null)
					return retsetting;

				return Default;
			}
			catch
			{
				return Default;
			}
		}


		/// <summary>
		/// Makes sure the key exists, then writes the value; failure is reported as a missing
		/// administrator right.
		/// </summary>
		private void SetSetting (string Setting, string Value)
		{
			//Does Key exist, if not then create it.
			try {
				// OpenSubKey returns null when the key is absent, so the calls below throw and the
				// catch creates the key.
				RegistryKey testkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey ("SOFTWARE\\PowerControl",true);
				// Just to use testkey.
				testkey.GetType();
				testkey.Close();
			}
			catch
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\PowerControl");
			}

			//Write the setting to Registry.
			try 
			{
				RegistryKey settingkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey ("SOFTWARE\\PowerControl",true);
				settingkey.SetValue(Setting,Value);
				settingkey.Close();
			}
			catch
			{
				MsgBox("Error","Unable to save settings to registry","Make sure you are running PowerControl Config as an administrator","");
			}
		}



		// Routines to Save and Load Configuration
		private void Saveconfig()
		{
			// Only the target host and port are stored here; ServerPort is written by
			// btn_changePort_Click.
			SetSetting("LastTarget",tb_target.Text);
			SetSetting("LastTargetPort",tb_targetPort.Text);
		}

		private void LoadConfig()
		{
			tb_serverPort.Text = GetSetting("ServerPort","4019");
			tb_target.Text = GetSetting("LastTarget","localhost");
			tb_targetPort.Text = GetSetting("LastTargetPort","4019");
		}






		/// <summary>
		/// Toggles the selected device by name, then refreshes so the Status column shows the new
		/// state.
		/// </summary>
		private void btn_test_Click(object sender, System.EventArgs e)
		{
			if (lv_devices.SelectedItems.Count > 0)
			{
				_ppc.Toggle(lv_devices.SelectedItems[0].Text);
			}
			RefreshDevices();
		}

		/// <summary>
		/// Acts on the flags from the last serviceCheck: an auto-start service is stopped if
		/// running and set disabled, any other is set to auto start without being started.
		/// </summary>
		private void btn_serviceEnable_Click(object sender, System.EventArgs e)
		{
			//Find out the current state of the local service and
			//enable or disable it appropriately
			try
			{
				ServiceController sc = new ServiceController("PowerControl");
				if (_localServiceEnabled)
				{
					// Stops only when running (state 1).
					if (_localServiceState == 1)
						sc.Stop();
					ServiceManager.ChangeStartupType("PowerControl",ServiceStartupType.SERVICE_DISABLED);
				}
				else
				{
					ServiceManager.ChangeStartupType("PowerControl",ServiceStartupType.SERVICE_AUTO_START);
				}
			}
			catch
			{
				MsgBox("Error","Unable to enable the service!","","");

			}
			
		}

		/// <summary>
		/// Chooses stop or start from the last polled state; serviceCheck disables this button
		/// while pending or when the service is not auto start.
		/// </summary>
		private void btn_startStopService_Click(object sender, System.EventArgs e)
		{
			ServiceController sc = new ServiceController("PowerControl");
			if (_localServiceState == 1)
			{
				try
				{
					sc.Stop();
				}
				catch
				{
					MsgBox("Error","Unable to stop the service!","","");
				}
			}
			else
			{
				try
				{
					sc.Start();
				}
				catch
				{
					MsgBox("Error","Unable to start the service!","","");
				}
			}
		}

		private void tmr_serviceCheck_Tick(object sender, System.EventArgs e)
		{
			serviceCheck();
		}

		/// <summary>
		/// Polls the startup type and status, maps the status to _localServiceState, and updates
		/// the buttons and status text from both.
		/// </summary>
		private void serviceCheck()
		{
			ServiceController sc = new ServiceController("PowerControl");
			try
			{
				// Manual or disabled startup both count as not enabled.
				if (ServiceManager.GetStartupType("PowerControl") == ServiceStartupType.SERVICE_AUTO_START)
					_localServiceEnabled = true;
				else
					_localServiceEnabled = false;

			}
			catch
			{
				_localServiceEnabled = false;
			}

			try
			{
				// Starting at 2 makes statuses not listed below, such as ContinuePending, read as
				// pending.
				_localServiceState = 2;
				switch (sc.Status)
				{
					case ServiceControllerStatus.Running:
						_localServiceState = 1;
						break;
					case ServiceControllerStatus.Stopped:
						_localServiceState = 0;
						break;
					// Paused counts as stopped, so the button offers Start.
					case ServiceControllerStatus.Paused:
						_localServiceState = 0;
						break;
					case ServiceControllerStatus.StartPending:
						_localServiceState = 2;
						break;
					case ServiceControllerStatus.StopPending:
						_localServiceState = 2;
						break;
					case ServiceControllerStatus.PausePending:
						_localServiceState = 2;
						break;
				}
			}
			catch
			{
                _localServiceState = 2;
			}


			// The port is shown only while running, read from the RunningPort registry value.
			string runningPort = "";
			
			switch (_localServiceState)
			{
				case 0:
					btn_startStopService.Text = "Start Service";
					btn_startStopService.Enabled = true;
					btn_serviceEnableDisable.Enabled = true;
					break;
				case 1:
					btn_startStopService.Text = "Stop Service";
					btn_startStopService.Enabled = true;
					btn_serviceEnableDisable.Enabled = true;
					// Gives a suffix such as ": TCP:4019".
					runningPort = ": TCP:"+GetSetting("RunningPort","");
					break;
				case 2:
					btn_startStopService.Enabled = false;
					btn_serviceEnableDisable.Enabled = false;
					break;
			}
				
			if (_localServiceEnabled == true)
				btn_serviceEnableDisable.Text = "Disable Service";
			else
			{
				// A service that is not auto start cannot be started here until it is enabled.
				btn_serviceEnableDisable.Text = "Enable Service";
				btn_startStopService.Enabled = false;
			}

			try
			{
            	// Underscores in the startup type's text become spaces.
            	string strStartupType = ServiceManager.GetStartupType("PowerControl").ToString().Replace("_"," ") + " - ";
				string strServiceStatus = sc.Status.ToString();
				tb_serviceStatus.Text = strStartupType + " " + strServiceStatus + " " + runningPort;
			}
			catch
			{
				// Stopping the timer first keeps later ticks from raising more message boxes while
				// this one is open before the exit.
				tmr_serviceCheck.Stop();
				tb_serviceStatus.Text = "";
				tb_serverPort.Text  = "";
				MsgBox("Service not Accessible","The status of the local PowerControl service is unknown.","Make sure the service is installed correctly.","");
				Application.Exit();
			}
			sc.Close();
		}



		/// <summary>
		/// The first click unlocks the field; the second writes ServerPort to the registry and
		/// locks it again.
		/// </summary>
		private void btn_changePort_Click(object sender, System.EventArgs e)
		{
			if (tb_serverPort.ReadOnly == true)
			{
				tb_serverPort.ReadOnly = false;
				btn_changePort.Text = "Set Port";
			}			
			else
			{
				SetSetting("ServerPort",tb_serverPort.Text);
				tb_serverPort.ReadOnly = true;
				btn_changePort.Text = "Change Server Port";
			}
		}

		/// <summary>
		/// Disposes the designer components, which include the timer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the device buttons start disabled until a connect succeeds.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerControlConfig));
            this.btn_help = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.btn_changeTarget = new System.Windows.Forms.Button();
            this.lbl_managing = new System.Windows.Forms.Label();
            this.tb_target = new System.Windows.Forms.TextBox();
            this.btn_test = new System.Windows.Forms.Button();
            this.btn_remove = new System.Windows.Forms.Button();
            this.btn_add = new System.Windows.Forms.Button();
            this.lv_devices = new System.Windows.Forms.ListView();
            this.ch_name = new System.Windows.Forms.ColumnHeader();
            this.ch_port = new System.Windows.Forms.ColumnHeader();
            this.ch_output = new System.Windows.Forms.ColumnHeader();
            this.ch_triggerMode = new System.Windows.Forms.ColumnHeader();
            this.ch_isOn = new System.Windows.Forms.ColumnHeader();
            this.ch_deviceType = new System.Windows.Forms.ColumnHeader();
            this.btn_startStopService = new System.Windows.Forms.Button();
            this.tb_serviceStatus = new System.Windows.Forms.TextBox();
            this.lbl_serviceSta = new System.Windows.Forms.Label();
            this.btn_serviceEnableDisable = new System.Windows.Forms.Button();
            this.tmr_serviceCheck = new System.Windows.Forms.Timer(this.components);
            this.gb_devices = new System.Windows.Forms.GroupBox();
            this.lbl_port = new System.Windows.Forms.Label();
            this.tb_targetPort = new System.Windows.Forms.TextBox();
            this.gb_serviceControl = new System.Windows.Forms.GroupBox();
            this.tb_serverPort = new System.Windows.Forms.TextBox();
            this.lbl_serverPort = new System.Windows.Forms.Label();
            this.btn_changePort = new System.Windows.Forms.Button();
            this.gb_devices.SuspendLayout();
            this.gb_serviceControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_help
            // 
            this.btn_help.Location = new System.Drawing.Point(6, 353);
            this.btn_help.Name = "btn_help";
            this.btn_help.Size = new System.Drawing.Size(87, 23);
            this.btn_help.TabIndex = 120;
            this.btn_help.Text = "Help / About";
            this.btn_help.UseVisualStyleBackColor = true;
            this.btn_help.Click += new System.EventHandler(this.btn_help_Click);
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(364, 353);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 110;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_refresh
            // 
            this.btn_refresh.Enabled = false;
            this.btn_refresh.Location = new System.Drawing.Point(375, 184);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(58, 23);
            this.btn_refresh.TabIndex = 40;
            this.btn_refresh.Text = "Refresh";
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // btn_changeTarget
            // 
            this.btn_changeTarget.Location = new System.Drawing.Point(375, 213);
            this.btn_changeTarget.Name = "btn_changeTarget";
            this.btn_changeTarget.Size = new System.Drawing.Size(58, 23);
            this.btn_changeTarget.TabIndex = 70;
            this.btn_changeTarget.Text = "Connect";
            this.btn_changeTarget.UseVisualStyleBackColor = true;
            this.btn_changeTarget.Click += new System.EventHandler(this.btn_changeTarget_Click);
            // 
            // lbl_managing
            // 
            this.lbl_managing.AutoSize = true;
            this.lbl_managing.Location = new System.Drawing.Point(6, 216);
            this.lbl_managing.Name = "lbl_managing";
            this.lbl_managing.Size = new System.Drawing.Size(110, 13);
            this.lbl_managing.TabIndex = 26;
            this.lbl_managing.Text = "Power Control Server:";
            // 
            // tb_target
            // 
            this.tb_target.Location = new System.Drawing.Point(122, 213);
            this.tb_target.Name = "tb_target";
            this.tb_target.Size = new System.Drawing.Size(115, 20);
            this.tb_target.TabIndex = 50;
            // 
            // btn_test
            // 
            this.btn_test.Enabled = false;
            this.btn_test.Location = new System.Drawing.Point(288, 184);
            this.btn_test.Name = "btn_test";
            this.btn_test.Size = new System.Drawing.Size(58, 23);
            this.btn_test.TabIndex = 30;
            this.btn_test.Text = "Test";
            this.btn_test.UseVisualStyleBackColor = true;
            this.btn_test.Click += new System.EventHandler(this.btn_test_Click);
            // 
            // btn_remove
            // 
            this.btn_remove.Enabled = false;
            this.btn_remove.Location = new System.Drawing.Point(70, 184);
            this.btn_remove.Name = "btn_remove";
            this.btn_remove.Size = new System.Drawing.Size(58, 23);
            this.btn_remove.TabIndex = 20;
            this.btn_remove.Text = "Remove";
            this.btn_remove.UseVisualStyleBackColor = true;
            this.btn_remove.Click += new System.EventHandler(this.btn_remove_Click);
            // 
            // btn_add
            // 
            this.btn_add.Enabled = false;
            this.btn_add.Location = new System.Drawing.Point(6, 184);
            this.btn_add.Name = "btn_add";
            this.btn_add.Size = new System.Drawing.Size(58, 23);
            this.btn_add.TabIndex = 10;
            this.btn_add.Text = "Add";
            this.btn_add.UseVisualStyleBackColor = true;
            this.btn_add.Click += new System.EventHandler(this.btn_add_Click);
            // 
            // lv_devices
            // 
            this.lv_devices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_name,
            this.ch_port,
            this.ch_output,
            this.ch_triggerMode,
            this.ch_isOn,
            this.ch_deviceType});
            this.lv_devices.FullRowSelect = true;
            this.lv_devices.Location = new System.Drawing.Point(6, 19);
            this.lv_devices.MultiSelect = false;
            this.lv_devices.Name = "lv_devices";
            this.lv_devices.Size = new System.Drawing.Size(427, 159);
            this.lv_devices.TabIndex = 130;
            this.lv_devices.UseCompatibleStateImageBehavior = false;
            this.lv_devices.View = System.Windows.Forms.View.Details;
            // 
            // ch_name
            // 
            this.ch_name.Text = "Name";
            this.ch_name.Width = 112;
            // 
            // ch_port
            // 
            this.ch_port.Text = "Port";
            this.ch_port.Width = 39;
            // 
            // ch_output
            // 
            this.ch_output.Text = "Output";
            this.ch_output.Width = 51;
            // 
            // ch_triggerMode
            // 
            this.ch_triggerMode.Text = "TriggerMode";
            this.ch_triggerMode.Width = 78;
            // 
            // ch_isOn
            // 
            this.ch_isOn.Text = "Status";
            this.ch_isOn.Width = 53;
            // 
            // ch_deviceType
            // 
            this.ch_deviceType.Text = "Type";
            this.ch_deviceType.Width = 90;
            // 
            // btn_startStopService
            // 
            this.btn_startStopService.Enabled = false;
            this.btn_startStopService.Location = new System.Drawing.Point(126, 66);
            this.btn_startStopService.Name = "btn_startStopService";
            this.btn_startStopService.Size = new System.Drawing.Size(114, 23);
            this.btn_startStopService.TabIndex = 90;
            this.btn_startStopService.Text = "Stop Service";
            this.btn_startStopService.UseVisualStyleBackColor = true;
            this.btn_startStopService.Click += new System.EventHandler(this.btn_startStopService_Click);
            // 
            // tb_serviceStatus
            // 
            this.tb_serviceStatus.Location = new System.Drawing.Point(126, 13);
            this.tb_serviceStatus.Name = "tb_serviceStatus";
            this.tb_serviceStatus.ReadOnly = true;
            this.tb_serviceStatus.Size = new System.Drawing.Size(307, 20);
            this.tb_serviceStatus.TabIndex = 210;
            // 
            // lbl_serviceSta
            // 
            this.lbl_serviceSta.AutoSize = true;
            this.lbl_serviceSta.Location = new System.Drawing.Point(12, 16);
            this.lbl_serviceSta.Name = "lbl_serviceSta";
            this.lbl_serviceSta.Size = new System.Drawing.Size(108, 13);
            this.lbl_serviceSta.TabIndex = 234;
            this.lbl_serviceSta.Text = "Local Service Status:";
            // 
            // btn_serviceEnableDisable
            // 
            this.btn_serviceEnableDisable.Location = new System.Drawing.Point(6, 66);
            this.btn_serviceEnableDisable.Name = "btn_serviceEnableDisable";
            this.btn_serviceEnableDisable.Size = new System.Drawing.Size(114, 23);
            this.btn_serviceEnableDisable.TabIndex = 80;
            this.btn_serviceEnableDisable.Text = "Enable Service";
            this.btn_serviceEnableDisable.UseVisualStyleBackColor = true;
            this.btn_serviceEnableDisable.Click += new System.EventHandler(this.btn_serviceEnable_Click);
            // 
            // tmr_serviceCheck
            // 
            this.tmr_serviceCheck.Interval = 500;
            this.tmr_serviceCheck.Tick += new System.EventHandler(this.tmr_serviceCheck_Tick);
            // 
            // gb_devices
            // 
            this.gb_devices.Controls.Add(this.lbl_port);
            this.gb_devices.Controls.Add(this.tb_targetPort);
            this.gb_devices.Controls.Add(this.btn_changeTarget);
            this.gb_devices.Controls.Add(this.btn_test);
            this.gb_devices.Controls.Add(this.btn_remove);
            this.gb_devices.Controls.Add(this.btn_add);
            this.gb_devices.Controls.Add(this.tb_target);
            this.gb_devices.Controls.Add(this.lbl_managing);
            this.gb_devices.Controls.Add(this.lv_devices);
            this.gb_devices.Controls.Add(this.btn_refresh);
            this.gb_devices.Location = new System.Drawing.Point(6, 5);
            this.gb_devices.Name = "gb_devices";
            this.gb_devices.Size = new System.Drawing.Size(440, 241);
            this.gb_devices.TabIndex = 237;
            this.gb_devices.TabStop = false;
            this.gb_devices.Text = "Device Manager";
            // 
            // lbl_port
            // 
            this.lbl_port.AutoSize = true;
            this.lbl_port.Location = new System.Drawing.Point(243, 218);
            this.lbl_port.Name = "lbl_port";
            this.lbl_port.Size = new System.Drawing.Size(29, 13);
            this.lbl_port.TabIndex = 202;
            this.lbl_port.Text = "Port:";
            // 
            // tb_targetPort
            // 
            this.tb_targetPort.Location = new System.Drawing.Point(288, 215);
            this.tb_targetPort.Name = "tb_targetPort";
            this.tb_targetPort.Size = new System.Drawing.Size(58, 20);
            this.tb_targetPort.TabIndex = 60;
            // 
            // gb_serviceControl
            // 
            this.gb_serviceControl.Controls.Add(this.tb_serverPort);
            this.gb_serviceControl.Controls.Add(this.lbl_serverPort);
            this.gb_serviceControl.Controls.Add(this.btn_startStopService);
            this.gb_serviceControl.Controls.Add(this.tb_serviceStatus);
            this.gb_serviceControl.Controls.Add(this.lbl_serviceSta);
            this.gb_serviceControl.Controls.Add(this.btn_serviceEnableDisable);
            this.gb_serviceControl.Controls.Add(this.btn_changePort);
            this.gb_serviceControl.Location = new System.Drawing.Point(6, 252);
            this.gb_serviceControl.Name = "gb_serviceControl";
            this.gb_serviceControl.Size = new System.Drawing.Size(440, 95);
            this.gb_serviceControl.TabIndex = 238;
            this.gb_serviceControl.TabStop = false;
            this.gb_serviceControl.Text = "Local Service";
            // 
            // tb_serverPort
            // 
            this.tb_serverPort.Location = new System.Drawing.Point(126, 41);
            this.tb_serverPort.Name = "tb_serverPort";
            this.tb_serverPort.ReadOnly = true;
            this.tb_serverPort.Size = new System.Drawing.Size(87, 20);
            this.tb_serverPort.TabIndex = 200;
            // 
            // lbl_serverPort
            // 
            this.lbl_serverPort.AutoSize = true;
            this.lbl_serverPort.Location = new System.Drawing.Point(53, 44);
            this.lbl_serverPort.Name = "lbl_serverPort";
            this.lbl_serverPort.Size = new System.Drawing.Size(63, 13);
            this.lbl_serverPort.TabIndex = 238;
            this.lbl_serverPort.Text = "Server Port:";
            // 
            // btn_changePort
            // 
            this.btn_changePort.Location = new System.Drawing.Point(319, 66);
            this.btn_changePort.Name = "btn_changePort";
            this.btn_changePort.Size = new System.Drawing.Size(114, 23);
            this.btn_changePort.TabIndex = 100;
            this.btn_changePort.Text = "Change Server Port";
            this.btn_changePort.UseVisualStyleBackColor = true;
            this.btn_changePort.Click += new System.EventHandler(this.btn_changePort_Click);
            // 
            // PowerControlConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 388);
            this.ControlBox = false;
            this.Controls.Add(this.gb_serviceControl);
            this.Controls.Add(this.gb_devices);
            this.Controls.Add(this.btn_help);
            this.Controls.Add(this.btn_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "PowerControlConfig";
            this.Text = "PowerControl Config";
            this.gb_devices.ResumeLayout(false);
            this.gb_devices.PerformLayout();
            this.gb_serviceControl.ResumeLayout(false);
            this.gb_serviceControl.PerformLayout();
            this.ResumeLayout(false);

		}

	}
}
