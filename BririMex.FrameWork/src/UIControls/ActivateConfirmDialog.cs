/*
 * A fixed-size confirmation dialog whose form and Activate button take their colours from
 * ColorManager, and which can collect optional proxy details: address, port, login ID, password
 * and domain. These proxy fields start hidden, and ticking the checkbox shows all ten proxy labels
 * and boxes together. Activate, or Enter, closes the form with DialogResult.OK. Cancel, or Escape,
 * returns Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace BririMex.FrameWork.UIControls
{
	public class ActivateConfirmDialog : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.Label lblMessage;
		protected internal System.Windows.Forms.CheckBox cbUseProxy;
		private System.Windows.Forms.Label lblProxyAddress;
		protected internal System.Windows.Forms.TextBox tbProxy;
		private System.Windows.Forms.Label lblPort;
		protected internal System.Windows.Forms.TextBox tbPort;
		private System.Windows.Forms.Label lblUsrName;
		protected internal System.Windows.Forms.TextBox tbLgnId;
		private System.Windows.Forms.Label lblPswrd;
		protected internal System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label lblDomain;
		protected internal System.Windows.Forms.TextBox tbDomain;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		public ActivateConfirmDialog()
		{
			InitializeComponent();
			// Colours are set after InitializeComponent so they replace the designer defaults.
			this.BackColor = ColorManager.YellowBackgroundColor;
			this.ForeColor = ColorManager.HeavyForegroundColor;
			this.btnActivate.BackColor = ColorManager.YellowBackgroundColor;
			this.btnActivate.ForeColor = ColorManager.ForegroundColor;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			lblMessage = new System.Windows.Forms.Label();
			cbUseProxy = new System.Windows.Forms.CheckBox();
			lblProxyAddress = new System.Windows.Forms.Label();
			tbProxy = new System.Windows.Forms.TextBox();
			lblPort = new System.Windows.Forms.Label();
			tbPort = new System.Windows.Forms.TextBox();
			lblUsrName = new System.Windows.Forms.Label();
			tbLgnId = new System.Windows.Forms.TextBox();
			lblPswrd = new System.Windows.Forms.Label();
			tbPassword = new System.Windows.Forms.TextBox();
			lblDomain = new System.Windows.Forms.Label();
			tbDomain = new System.Windows.Forms.TextBox();
			btnActivate = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(664, 32);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "This will ...";
			// 
			// cbUseProxy
			// 
			this.cbUseProxy.Location = new System.Drawing.Point(24, 56);
			this.cbUseProxy.Name = "cbUseProxy";
			this.cbUseProxy.Size = new System.Drawing.Size(208, 24);
			this.cbUseProxy.TabIndex = 1;
			this.cbUseProxy.Text = "Use proxy to access the internet.";
			this.cbUseProxy.CheckedChanged += new System.EventHandler(this.cbUseProxy_CheckedChanged);
			// 
			// lblProxyAddress
			// 
			this.lblProxyAddress.Location = new System.Drawing.Point(24, 88);
			this.lblProxyAddress.Name = "lblProxyAddress";
			this.lblProxyAddress.Size = new System.Drawing.Size(96, 23);
			this.lblProxyAddress.TabIndex = 2;
			this.lblProxyAddress.Text = "Proxy Address:";
			this.lblProxyAddress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblProxyAddress.Visible = false;
			// 
			// tbProxy
			// 
			this.tbProxy.Location = new System.Drawing.Point(128, 88);
			this.tbProxy.Name = "tbProxy";
			this.tbProxy.Size = new System.Drawing.Size(200, 20);
			this.tbProxy.TabIndex = 3;
			this.tbProxy.Text = "";
			this.tbProxy.Visible = false;
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(352, 88);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(40, 16);
			this.lblPort.TabIndex = 4;
			this.lblPort.Text = "Port:";
			this.lblPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblPort.Visible = false;
			// 
			// tbPort
			// 
			this.tbPort.Location = new System.Drawing.Point(408, 88);
			this.tbPort.Name = "tbPort";
			this.tbPort.Size = new System.Drawing.Size(64, 20);
			this.tbPort.TabIndex = 5;
			this.tbPort.Text = "";
			this.tbPort.Visible = false;
			// 
			// lblUsrName
			// 
			this.lblUsrName.Location = new System.Drawing.Point(24, 119);
			this.lblUsrName.Name = "lblUsrName";
			this.lblUsrName.Size = new System.Drawing.Size(96, 23);
			this.lblUsrName.TabIndex = 6;
			this.lblUsrName.Text = "Login ID:";
			this.lblUsrName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblUsrName.Visible = false;
			// 
			// tbLgnId
			// 
			this.tbLgnId.Location = new System.Drawing.Point(128, 119);
			this.tbLgnId.Name = "tbLgnId";
			this.tbLgnId.Size = new System.Drawing.Size(200, 20);
			this.tbLgnId.TabIndex = 7;
			this.tbLgnId.Text = "";
			this.tbLgnId.Visible = false;
			// 
			// lblPswrd
			// 
			this.lblPswrd.Location = new System.Drawing.Point(24, 150);
			this.lblPswrd.Name = "lblPswrd";
			this.lblPswrd.Size = new System.Drawing.Size(96, 23);
			this.lblPswrd.TabIndex = 8;
			this.lblPswrd.Text = "Password:";
			this.lblPswrd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblPswrd.Visible = false;
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(128, 150);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.Size = new System.Drawing.Size(200, 20);
			this.tbPassword.TabIndex = 9;
			this.tbPassword.Text = "";
			this.tbPassword.Visible = false;
			// 
			// lblDomain
			// 
			this.lblDomain.Location = new System.Drawing.Point(24, 181);
			this.lblDomain.Name = "lblDomain";
			this.lblDomain.Size = new System.Drawing.Size(96, 23);
			this.lblDomain.TabIndex = 10;
			this.lblDomain.Text = "Domain:";
			this.lblDomain.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblDomain.Visible = false;
			// 
			// tbDomain
			// 
			this.tbDomain.Location = new System.Drawing.Point(128, 181);
			this.tbDomain.Name = "tbDomain";
			this.tbDomain.Size = new System.Drawing.Size(200, 20);
			this.tbDomain.TabIndex = 11;
			this.tbDomain.Text = "";
			this.tbDomain.Visible = false;
			// 
			// btnActivate
			// 
			this.btnActivate.Location = new System.Drawing.Point(688, 16);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(120, 23);
			this.btnActivate.TabIndex = 12;
			this.btnActivate.Text = "Activate";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(688, 64);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(120, 23);
			this.btnCancel.TabIndex = 13;
			this.btnCancel.Text = "Cancel";
			// 
			// ActivateConfirmDialog
			// 
			this.AcceptButton = this.btnActivate;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(818, 231);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnActivate);
			this.Controls.Add(this.tbDomain);
			this.Controls.Add(this.lblDomain);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.lblPswrd);
			this.Controls.Add(this.tbLgnId);
			this.Controls.Add(this.lblUsrName);
			this.Controls.Add(this.tbPort);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.tbProxy);
			this.Controls.Add(this.lblProxyAddress);
			this.Controls.Add(this.cbUseProxy);
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ActivateConfirmDialog";
			this.Text = "Confirm Activation";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Unticking the checkbox only hides the fields, so any text typed into them is kept.
		/// </summary>
		private void cbUseProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			tbPassword.Visible = cbUseProxy.Checked;
			lblPswrd.Visible = cbUseProxy.Checked;
			tbDomain.Visible = cbUseProxy.Checked;
			lblDomain.Visible = cbUseProxy.Checked;
			lblProxyAddress.Visible = cbUseProxy.Checked;
			tbProxy.Visible = cbUseProxy.Checked;
			tbLgnId.Visible = cbUseProxy.Checked;
			lblUsrName.Visible = cbUseProxy.Checked;
			tbPort.Visible = cbUseProxy.Checked;
			lblPort.Visible = cbUseProxy.Checked;
		}

		private void btnActivate_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult alone would end a modal ShowDialog. Close also ends a modeless
			// display.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
