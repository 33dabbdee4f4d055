/*
 * Builds a PowerDevice from the typed name, server:port host and description, adds it to the
 * PowerTrayDevices given to the constructor, then closes. Nothing is checked here, so empty fields
 * go through as empty strings. Cancel closes the form through CancelButton without adding
 * anything.
 */
using System;
using System.Windows.Forms;
using PowerControlService;

namespace PowerTray
{
    /// <summary>
    /// Adds a device of a power control server to the power tray devices
    /// </summary>
    public class AddPTDevice : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbl_name;
        private System.Windows.Forms.TextBox tb_name;
        private System.Windows.Forms.Label lbl_host;
        private System.Windows.Forms.TextBox tb_host;
        private System.Windows.Forms.Label lbl_description;
        private System.Windows.Forms.TextBox tb_description;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        //the live power tray devices list that the device is added to
        private PowerTrayDevices _ptdevices;

        public AddPTDevice(PowerTrayDevices ptdevices)
        {
            InitializeComponent();

            _ptdevices = ptdevices;
        }

        /// <summary>
        ///  add the device and close
        /// </summary>
        private void btn_ok_Click(object sender, System.EventArgs e)
        {
            PowerDevice _ptdevice = new PowerDevice();
            _ptdevice.Name = tb_name.Text;
            // Stored as typed; the label asks for server:port, but the text is not split or parsed
            // here.
            _ptdevice.Host = tb_host.Text;
            _ptdevice.Description = tb_description.Text;
            _ptdevice.Connected = true;
            // No try/catch here, so an exception from AddDevice leaves the click handler before
            // Close and the dialog stays open.
            _ptdevices.AddDevice(_ptdevice);
            this.Close();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_name = new System.Windows.Forms.Label();
            this.tb_name = new System.Windows.Forms.TextBox();
            this.lbl_host = new System.Windows.Forms.Label();
            this.tb_host = new System.Windows.Forms.TextBox();
            this.lbl_description = new System.Windows.Forms.Label();
            this.tb_description = new System.Windows.Forms.TextBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_name
            // 
            this.lbl_name.AutoSize = true;
            this.lbl_name.Location = new System.Drawing.Point(12, 15);
            this.lbl_name.Name = "lbl_name";
            this.lbl_name.Size = new System.Drawing.Size(75, 13);
            this.lbl_name.Text = "Device Name:";
            // 
            // tb_name
            // 
            this.tb_name.Location = new System.Drawing.Point(100, 12);
            this.tb_name.Name = "tb_name";
            this.tb_name.Size = new System.Drawing.Size(172, 20);
            this.tb_name.TabIndex = 10;
            // 
            // lbl_host
            // 
            this.lbl_host.AutoSize = true;
            this.lbl_host.Location = new System.Drawing.Point(12, 41);
            this.lbl_host.Name = "lbl_host";
            this.lbl_host.Size = new System.Drawing.Size(82, 13);
            this.lbl_host.Text = "Server:Port:";
            // 
            // tb_host
            // 
            this.tb_host.Location = new System.Drawing.Point(100, 38);
            this.tb_host.Name = "tb_host";
            this.tb_host.Size = new System.Drawing.Size(172, 20);
            this.tb_host.TabIndex = 20;
            // 
            // lbl_description
            // 
            this.lbl_description.AutoSize = true;
            this.lbl_description.Location = new System.Drawing.Point(12, 67);
            this.lbl_description.Name = "lbl_description";
            this.lbl_description.Size = new System.Drawing.Size(63, 13);
            this.lbl_description.Text = "Description:";
            // 
            // tb_description
            // 
            this.tb_description.Location = new System.Drawing.Point(100, 64);
            this.tb_description.Name = "tb_description";
            this.tb_description.Size = new System.Drawing.Size(172, 20);
            this.tb_description.TabIndex = 30;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(116, 95);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 40;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(197, 95);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 50;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // AddPTDevice
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(284, 130);
            this.Controls.Add(this.lbl_name);
            this.Controls.Add(this.tb_name);
            this.Controls.Add(this.lbl_host);
            this.Controls.Add(this.tb_host);
            this.Controls.Add(this.lbl_description);
            this.Controls.Add(this.tb_description);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddPTDevice";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add PowerTray Device";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
