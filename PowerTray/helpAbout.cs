/*
 * Shows the running program's product name and version; its single OK button is both AcceptButton
 * and CancelButton, so Enter or Esc closes it.
 */
using System;
using System.Windows.Forms;

namespace PowerTray
{
    /// <summary>
    /// Help / About dialog of PowerTray and PowerControl Config: the running program's name and
    /// version
    /// </summary>
    public class helpAbout : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lbl_product;
        private System.Windows.Forms.Button btn_ok;

        public helpAbout()
        {
            InitializeComponent();

            lbl_product.Text = Application.ProductName + " " + Application.ProductVersion;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_product = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_product
            // 
            this.lbl_product.Location = new System.Drawing.Point(12, 15);
            this.lbl_product.Name = "lbl_product";
            this.lbl_product.Size = new System.Drawing.Size(260, 20);
            this.lbl_product.TabIndex = 0;
            // 
            // btn_ok
            // 
            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.Location = new System.Drawing.Point(197, 45);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            // 
            // helpAbout
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_ok;
            this.ClientSize = new System.Drawing.Size(284, 80);
            this.Controls.Add(this.lbl_product);
            this.Controls.Add(this.btn_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "helpAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Help / About";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
