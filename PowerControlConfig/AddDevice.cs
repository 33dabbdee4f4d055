/*
 * Collects a device's name, port, output number, trigger-mode flag and device type, and hands them
 * to the PowerController given to the constructor. OK passes them on and closes the form only when
 * that call returns; any exception is shown in a message box and the dialog stays open so the
 * input can be corrected. Cancel closes the form through CancelButton without calling the
 * controller.
 */
using System;
using System.Windows.Forms;
using PowerControlService;

namespace PowerControlConfig
{
    /// <summary>
    /// Adds a device to the connected server
    /// </summary>
    public class AddDevice : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbl_name;
        private System.Windows.Forms.TextBox tb_name;
        private System.Windows.Forms.Label lbl_port;
        private System.Windows.Forms.TextBox tb_port;
        private System.Windows.Forms.Label lbl_output;
        /// <summary>
        /// Range 0–7: Maximum is set to 7 and Minimum keeps its default of 0, with no decimal
        /// places, so the int cast in btn_ok_Click loses nothing.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nud_output;
        private System.Windows.Forms.CheckBox cb_triggerMode;
        private System.Windows.Forms.Label lbl_deviceType;
        private System.Windows.Forms.ComboBox cb_deviceType;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;

        private PowerController _ppc;

        public AddDevice(PowerController ppc)
        {
            InitializeComponent();

            _ppc = ppc;
            // Filling the list from the enum makes SelectedItem a DeviceTypes value, which the
            // cast in btn_ok_Click relies on.
            cb_deviceType.DataSource = Enum.GetValues(typeof(PowerDevice.DeviceTypes));
        }

        private void btn_ok_Click(object sender, System.EventArgs e)
        {
            try
            {
                _ppc.AddDevice(tb_name.Text, tb_port.Text, (int)nud_output.Value, cb_triggerMode.Checked, (PowerDevice.DeviceTypes)cb_deviceType.SelectedItem);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text + " - Error");
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_name = new System.Windows.Forms.Label();
            this.tb_name = new System.Windows.Forms.TextBox();
            this.lbl_port = new System.Windows.Forms.Label();
            this.tb_port = new System.Windows.Forms.TextBox();
            this.lbl_output = new System.Windows.Forms.Label();
            this.nud_output = new System.Windows.Forms.NumericUpDown();
            this.cb_triggerMode = new System.Windows.Forms.CheckBox();
            this.lbl_deviceType = new System.Windows.Forms.Label();
            this.cb_deviceType = new System.Windows.Forms.ComboBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nud_output)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_name
            // 
            this.lbl_name.AutoSize = true;
            this.lbl_name.Location = new System.Drawing.Point(12, 15);
            this.lbl_name.Name = "lbl_name";
            this.lbl_name.Size = new System.Drawing.Size(38, 13);
            this.lbl_name.Text = "Name:";
            // 
            // tb_name
            // 
            this.tb_name.Location = new System.Drawing.Point(100, 12);
            this.tb_name.Name = "tb_name";
            this.tb_name.Size = new System.Drawing.Size(172, 20);
            this.tb_name.TabIndex = 10;
            // 
            // lbl_port
            // 
            this.lbl_port.AutoSize = true;
            this.lbl_port.Location = new System.Drawing.Point(12, 41);
            this.lbl_port.Name = "lbl_port";
            this.lbl_port.Size = new System.Drawing.Size(29, 13);
            this.lbl_port.Text = "Port:";
            // 
            // tb_port
            // 
            this.tb_port.Location = new System.Drawing.Point(100, 38);
            this.tb_port.Name = "tb_port";
            this.tb_port.Size = new System.Drawing.Size(172, 20);
            this.tb_port.TabIndex = 20;
            // 
            // lbl_output
            // 
            this.lbl_output.AutoSize = true;
            this.lbl_output.Location = new System.Drawing.Point(12, 67);
            this.lbl_output.Name = "lbl_output";
            this.lbl_output.Size = new System.Drawing.Size(42, 13);
            this.lbl_output.Text = "Output:";
            // 
            // nud_output
            // 
            this.nud_output.Location = new System.Drawing.Point(100, 64);
            this.nud_output.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.nud_output.Name = "nud_output";
            this.nud_output.Size = new System.Drawing.Size(50, 20);
            this.nud_output.TabIndex = 30;
            // 
            // cb_triggerMode
            // 
            this.cb_triggerMode.AutoSize = true;
            this.cb_triggerMode.Location = new System.Drawing.Point(100, 90);
            this.cb_triggerMode.Name = "cb_triggerMode";
            this.cb_triggerMode.Size = new System.Drawing.Size(88, 17);
            this.cb_triggerMode.TabIndex = 40;
            this.cb_triggerMode.Text = "Trigger Mode";
            this.cb_triggerMode.UseVisualStyleBackColor = true;
            // 
            // lbl_deviceType
            // 
            this.lbl_deviceType.AutoSize = true;
            this.lbl_deviceType.Location = new System.Drawing.Point(12, 116);
            this.lbl_deviceType.Name = "lbl_deviceType";
            this.lbl_deviceType.Size = new System.Drawing.Size(71, 13);
            this.lbl_deviceType.Text = "Device Type:";
            // 
            // cb_deviceType
            // 
            this.cb_deviceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_deviceType.Location = new System.Drawing.Point(100, 113);
            this.cb_deviceType.Name = "cb_deviceType";
            this.cb_deviceType.Size = new System.Drawing.Size(172, 21);
            this.cb_deviceType.TabIndex = 50;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(116, 145);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 60;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(197, 145);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 70;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // AddDevice
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(284, 180);
            this.Controls.Add(this.lbl_name);
            this.Controls.Add(this.tb_name);
            this.Controls.Add(this.lbl_port);
            this.Controls.Add(this.tb_port);
            this.Controls.Add(this.lbl_output);
            this.Controls.Add(this.nud_output);
            this.Controls.Add(this.cb_triggerMode);
            this.Controls.Add(this.lbl_deviceType);
            this.Controls.Add(this.cb_deviceType);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddDevice";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Device";
            ((System.ComponentModel.ISupportInitialize)(this.nud_output)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
