/*
 * Modal form for an invalid or trial license. Through LicenseManager.Instance, it lets the user
 * continue a trial, request a trial online, save a request file, load a license file, or activate
 * a key online. On load it fills its labels from HelperMethods and the current license, and shows
 * or hides buttons according to the license type. A one-second timer keeps calling Activate so the
 * form returns to the front. When LicenseManager's check thread shows it, closing the form without
 * a valid license leads that thread to kill the process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Net;

namespace BririMex.FrameWork.UIControls
{
	public class ActivateDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbActivekey;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.LinkLabel llGetStore;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.TextBox tbEmailAddress;
		private System.Windows.Forms.Label lbOrganization;
		private System.Windows.Forms.Label lbOSSerial;
		private System.Windows.Forms.Label lblTel;
		private System.Windows.Forms.TextBox tbOrg;
		private System.Windows.Forms.TextBox tbTelNo;
		private System.Windows.Forms.Button btnSaveRequest;
		private System.Windows.Forms.Button btnContinueTrial;
		private System.Windows.Forms.Button btnRqstTrlOnLine;
		private System.Windows.Forms.Button btnLoadLsnce;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblLogin;
		private System.Windows.Forms.Label lblEmailAddress;
		private System.Windows.Forms.Label lblLicenseKey;
		/// <summary>
		/// Both file dialogs start in the user's application data folder, which is set just before
		/// each is shown.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog ofp;
		/// <summary>
		/// Enabled at one-second intervals from construction; each tick brings the form back to the
		/// front.
		/// </summary>
		private System.Windows.Forms.Timer tmrTimeLimit;
		private System.Windows.Forms.SaveFileDialog sfd;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ActivateDialog()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivateDialog));
			this.lblLicenseKey = new System.Windows.Forms.Label();
			this.tbActivekey = new System.Windows.Forms.TextBox();
			this.btnActivate = new System.Windows.Forms.Button();
			this.llGetStore = new System.Windows.Forms.LinkLabel();
			this.btnRqstTrlOnLine = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnLoadLsnce = new System.Windows.Forms.Button();
			this.btnSaveRequest = new System.Windows.Forms.Button();
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblLogin = new System.Windows.Forms.Label();
			this.lblEmailAddress = new System.Windows.Forms.Label();
			this.tbEmailAddress = new System.Windows.Forms.TextBox();
			this.lbOrganization = new System.Windows.Forms.Label();
			this.lbOSSerial = new System.Windows.Forms.Label();
			this.lblTel = new System.Windows.Forms.Label();
			this.tbOrg = new System.Windows.Forms.TextBox();
			this.tbTelNo = new System.Windows.Forms.TextBox();
			this.btnContinueTrial = new System.Windows.Forms.Button();
			this.ofp = new System.Windows.Forms.OpenFileDialog();
			this.tmrTimeLimit = new System.Windows.Forms.Timer(this.components);
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// lblLicenseKey
			// 
			this.lblLicenseKey.Location = new System.Drawing.Point(24, 344);
			this.lblLicenseKey.Name = "lblLicenseKey";
			this.lblLicenseKey.Size = new System.Drawing.Size(184, 16);
			this.lblLicenseKey.TabIndex = 0;
			this.lblLicenseKey.Text = "Please enter your License No/key:";
			// 
			// tbActivekey
			// 
			this.tbActivekey.Location = new System.Drawing.Point(232, 344);
			this.tbActivekey.Name = "tbActivekey";
			this.tbActivekey.Size = new System.Drawing.Size(456, 20);
			this.tbActivekey.TabIndex = 1;
			// 
			// btnActivate
			// 
			this.btnActivate.Location = new System.Drawing.Point(736, 344);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(176, 23);
			this.btnActivate.TabIndex = 2;
			this.btnActivate.Text = "Activate License online";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// llGetStore
			// 
			this.llGetStore.Location = new System.Drawing.Point(608, 392);
			this.llGetStore.Name = "llGetStore";
			this.llGetStore.Size = new System.Drawing.Size(328, 23);
			this.llGetStore.TabIndex = 3;
			this.llGetStore.TabStop = true;
			this.llGetStore.Text = "Go To Northwind Software site to buy a license online.";
			this.llGetStore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llGetStore_LinkClicked);
			// 
			// btnRqstTrlOnLine
			// 
			this.btnRqstTrlOnLine.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnRqstTrlOnLine.Location = new System.Drawing.Point(736, 200);
			this.btnRqstTrlOnLine.Name = "btnRqstTrlOnLine";
			this.btnRqstTrlOnLine.Size = new System.Drawing.Size(176, 23);
			this.btnRqstTrlOnLine.TabIndex = 4;
			this.btnRqstTrlOnLine.Text = "Request a Trial License online";
			this.btnRqstTrlOnLine.Click += new System.EventHandler(this.btnRqstTrlOnLine_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(24, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(912, 96);
			this.lblMessage.TabIndex = 5;
			this.lblMessage.Text = "You have  days left for your trial";
			// 
			// btnLoadLsnce
			// 
			this.btnLoadLsnce.Location = new System.Drawing.Point(736, 296);
			this.btnLoadLsnce.Name = "btnLoadLsnce";
			this.btnLoadLsnce.Size = new System.Drawing.Size(176, 23);
			this.btnLoadLsnce.TabIndex = 6;
			this.btnLoadLsnce.Text = "Load a license from a file";
			this.btnLoadLsnce.Click += new System.EventHandler(this.btnLoadLsnce_Click);
			// 
			// btnSaveRequest
			// 
			this.btnSaveRequest.Location = new System.Drawing.Point(736, 248);
			this.btnSaveRequest.Name = "btnSaveRequest";
			this.btnSaveRequest.Size = new System.Drawing.Size(176, 23);
			this.btnSaveRequest.TabIndex = 7;
			this.btnSaveRequest.Text = "Save Request to a file";
			this.btnSaveRequest.Click += new System.EventHandler(this.btnSaveRequest_Click);
			// 
			// lblProduct
			// 
			this.lblProduct.Location = new System.Drawing.Point(24, 128);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(688, 16);
			this.lblProduct.TabIndex = 8;
			this.lblProduct.Text = "Product:";
			// 
			// lblLogin
			// 
			this.lblLogin.Location = new System.Drawing.Point(24, 160);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(688, 16);
			this.lblLogin.TabIndex = 9;
			this.lblLogin.Text = "Login Name:";
			// 
			// lblEmailAddress
			// 
			this.lblEmailAddress.Location = new System.Drawing.Point(24, 192);
			this.lblEmailAddress.Name = "lblEmailAddress";
			this.lblEmailAddress.Size = new System.Drawing.Size(88, 16);
			this.lblEmailAddress.TabIndex = 10;
			this.lblEmailAddress.Text = "Email Address:";
			// 
			// tbEmailAddress
			// 
			this.tbEmailAddress.Location = new System.Drawing.Point(128, 192);
			this.tbEmailAddress.Name = "tbEmailAddress";
			this.tbEmailAddress.Size = new System.Drawing.Size(560, 20);
			this.tbEmailAddress.TabIndex = 11;
			// 
			// lbOrganization
			// 
			this.lbOrganization.Location = new System.Drawing.Point(24, 224);
			this.lbOrganization.Name = "lbOrganization";
			this.lbOrganization.Size = new System.Drawing.Size(112, 23);
			this.lbOrganization.TabIndex = 12;
			this.lbOrganization.Text = "Organization Name:";
			// 
			// lbOSSerial
			// 
			this.lbOSSerial.Location = new System.Drawing.Point(24, 304);
			this.lbOSSerial.Name = "lbOSSerial";
			this.lbOSSerial.Size = new System.Drawing.Size(672, 23);
			this.lbOSSerial.TabIndex = 13;
			this.lbOSSerial.Text = "OS Serial Number:";
			// 
			// lblTel
			// 
			this.lblTel.Location = new System.Drawing.Point(24, 264);
			this.lblTel.Name = "lblTel";
			this.lblTel.Size = new System.Drawing.Size(88, 23);
			this.lblTel.TabIndex = 14;
			this.lblTel.Text = "Telephone No:";
			// 
			// tbOrg
			// 
			this.tbOrg.Location = new System.Drawing.Point(128, 224);
			this.tbOrg.Name = "tbOrg";
			this.tbOrg.Size = new System.Drawing.Size(560, 20);
			this.tbOrg.TabIndex = 15;
			// 
			// tbTelNo
			// 
			this.tbTelNo.Location = new System.Drawing.Point(128, 264);
			this.tbTelNo.Name = "tbTelNo";
			this.tbTelNo.Size = new System.Drawing.Size(560, 20);
			this.tbTelNo.TabIndex = 16;
			// 
			// btnContinueTrial
			// 
			this.btnContinueTrial.Location = new System.Drawing.Point(736, 160);
			this.btnContinueTrial.Name = "btnContinueTrial";
			this.btnContinueTrial.Size = new System.Drawing.Size(176, 23);
			this.btnContinueTrial.TabIndex = 17;
			this.btnContinueTrial.Text = "Continue Trial";
			this.btnContinueTrial.Click += new System.EventHandler(this.btnContinueTrial_Click);
			// 
			// ofp
			// 
			this.ofp.Filter = "License Files(*.lic)|*.lic|All Files(*.*)|*.*";
			this.ofp.Title = "Load License from file";
			// 
			// tmrTimeLimit
			// 
			this.tmrTimeLimit.Enabled = true;
			this.tmrTimeLimit.Interval = 1000;
			this.tmrTimeLimit.Tick += new System.EventHandler(this.tmrTimeLimit_Tick);
			// 
			// sfd
			// 
			this.sfd.DefaultExt = "req";
			this.sfd.FileName = "TrialLicense.req";
			this.sfd.Filter = "All Files (*.*) |*.*";
			this.sfd.RestoreDirectory = true;
			this.sfd.Title = "Save License Request to file ";
			// 
			// ActivateDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.CancelButton = this.btnRqstTrlOnLine;
			this.ClientSize = new System.Drawing.Size(954, 424);
			this.Controls.Add(this.btnContinueTrial);
			this.Controls.Add(this.tbTelNo);
			this.Controls.Add(this.tbOrg);
			this.Controls.Add(this.lblTel);
			this.Controls.Add(this.lbOSSerial);
			this.Controls.Add(this.lbOrganization);
			this.Controls.Add(this.tbEmailAddress);
			this.Controls.Add(this.lblEmailAddress);
			this.Controls.Add(this.lblLogin);
			this.Controls.Add(this.lblProduct);
			this.Controls.Add(this.btnSaveRequest);
			this.Controls.Add(this.btnLoadLsnce);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnRqstTrlOnLine);
			this.Controls.Add(this.llGetStore);
			this.Controls.Add(this.btnActivate);
			this.Controls.Add(this.tbActivekey);
			this.Controls.Add(this.lblLicenseKey);
			this.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivateDialog";
			this.Text = "Activate";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ActivateDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Does nothing for a blank key. Otherwise it asks for confirmation and optional proxy
		/// details in ActivateConfirmDialog. An empty result from ActivateOnline means the license
		/// was activated and the form closes; any other result is shown, and the form stays open
		/// for another try.
		/// </summary>
		private void btnActivate_Click(object sender, System.EventArgs e)
		{
			if(tbActivekey.Text.Trim().Length>0)
			{
				ActivateConfirmDialog dlg = new ActivateConfirmDialog();
				dlg.lblMessage.Text = 
					string.Format("Warning: you are about to activate the license \"{0}\" Once the license is activated the sale is finale. ",tbActivekey.Text);
				if(dlg.ShowDialog()== DialogResult.OK)
				{
					WebProxy proxy = null;
					if(dlg.cbUseProxy.Checked)
					{
						// The proxy address joins host and port, for example host "proxy" and port
						// "8080" give "proxy:8080"; the credentials come from the confirmation
						// dialog's login, password and domain fields.
						proxy = new WebProxy(dlg.tbProxy.Text.Trim() + ":" + dlg.tbPort.Text.Trim());
						proxy.Credentials = new NetworkCredential(dlg.tbLgnId.Text, dlg.tbPassword.Text, dlg.tbDomain.Text);
					}
					string err = LicenseManager.Instance.ActivateOnline(tbActivekey.Text.Trim(), proxy);
					if(err!=string.Empty)
					{
						MessageBox.Show(err,BririMex.FrameWork.Constants.Error,MessageBoxButtons.OK,MessageBoxIcon.Stop);
					}
					else
					{
						Close();
					}
				}
			}
		}

		/// <summary>
		/// Opens the configured web address through the shell's default handler.
		/// </summary>
		private void llGetStore_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start( BririMex.FrameWork.Constants.GTWebAddress);
		}

		private void btnTry_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Enables and shows, or disables and hides, the button in one step.
		/// </summary>
		private void SetButtonVisibility(Button btn, bool enabled)
		{
			btn.Enabled		= enabled;
			btn.Visible		= enabled;

		}

		/// <summary>
		/// Reading ProductLicense here can reload the license from the registry. The key box is
		/// prefilled with the current license ID.
		/// </summary>
		private void ActivateDialog_Load(object sender, System.EventArgs e)
		{
			lblProduct.Text = string.Format(
				BririMex.FrameWork.Constants.ProductID,
				HelperMethods.GetProductID(),
				HelperMethods.GetProductVersion());

			lblLogin.Text = string.Format(BririMex.FrameWork.Constants.LoginID, BririMex.FrameWork.HelperMethods.GetLoginID());
			lbOSSerial.Text = string.Format(BririMex.FrameWork.Constants.OSSerial, BririMex.FrameWork.HelperMethods.OSSerialNumber());
			if(LicenseManager.Instance.ProductLicense!=null)
			{
				tbActivekey.Text		= LicenseManager.Instance.ProductLicense.ID;
				switch(LicenseManager.Instance.ProductLicense.Type)
				{
					case LicenseType.Trial:
						int days = LicenseManager.Instance.ProductLicense.RemainingDays();
						// Zero or negative days means the trial has expired, so Continue Trial is
						// hidden; otherwise the message shows the remaining days. Online trial
						// requests are hidden for every trial license.
						if(days <= 0) 
						{
							lblMessage.Text = BririMex.FrameWork.Constants.TrialLicenseExpired;
							SetButtonVisibility(this.btnContinueTrial,false);
						}
						else
						{
							lblMessage.Text = string.Format(BririMex.FrameWork.Constants.TrialLicenseDays,days);
							SetButtonVisibility(this.btnContinueTrial,true);
						}
						tbEmailAddress.Text = LicenseManager.Instance.ProductLicense.User.EmailAddress;
						tbOrg.Text			= LicenseManager.Instance.ProductLicense.User.Organization;
						tbTelNo.Text		= LicenseManager.Instance.ProductLicense.User.TelNo;
						SetButtonVisibility(this.btnRqstTrlOnLine,false);
						break;
					// A request license shows only the message and leaves the contact fields empty
					// for the user to fill in.
					case LicenseType.Request:
						lblMessage.Text = BririMex.FrameWork.Constants.InvalidLicenseInfo;
						break;
					// Unlimited and Limited licenses clear the message and show the stored contact
					// details.
					default:
						lblMessage.Text			= string.Empty;
						tbEmailAddress.Text		= LicenseManager.Instance.ProductLicense.User.EmailAddress;
						tbOrg.Text				= LicenseManager.Instance.ProductLicense.User.Organization;
						tbTelNo.Text			= LicenseManager.Instance.ProductLicense.User.TelNo;
						break;
				}
			}
			this.Focus();

		}

		private void tmrTimeLimit_Tick(object sender, System.EventArgs e)
		{
			this.Activate();
		}

		/// <summary>
		/// Only closes the form; the caller's check decides what happens next.
		/// </summary>
		private void btnContinueTrial_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnLoadLsnce_Click(object sender, System.EventArgs e)
		{
			ofp.InitialDirectory = Application.UserAppDataPath;
			if(ofp.ShowDialog()==DialogResult.OK)
			{
				// An empty string means success, and the newly loaded ID is shown. Any error text
				// gets the standard ending appended and the form stays open.
				string err = LicenseManager.Instance.LoadLicense(ofp.FileName);
				if(err==string.Empty)
				{
					MessageBox.Show(this,string.Format(BririMex.FrameWork.Constants.MsgLicenseLoaded, BririMex.FrameWork.LicenseManager.Instance.ProductLicense.ID),
						BririMex.FrameWork.Constants.LicenseLoadedCaption, MessageBoxButtons.OK,MessageBoxIcon.Information);
					this.Close();
				}
				else
				{
					err += BririMex.FrameWork.Constants.ErrorInvalidLicesneEnding;
					MessageBox.Show(this, err, BririMex.FrameWork.Constants.LicenseCoundLoadCaption,MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}

		private void btnSaveRequest_Click(object sender, System.EventArgs e)
		{
			sfd.InitialDirectory = Application.UserAppDataPath;
			if(sfd.ShowDialog()==DialogResult.OK)
			{
				// Saves the current license as it stands, which is the request license when no
				// other has been obtained.
				BririMex.FrameWork.LicenseManager.Instance.SaveLicnese(sfd.FileName);
				MessageBox.Show(this,string.Format(BririMex.FrameWork.Constants.RequestTrialLicenseInfo,sfd.FileName),
					BririMex.FrameWork.Constants.RequestTrialInstructions,MessageBoxButtons.OK,MessageBoxIcon.Information);
			}

		}

		/// <summary>
		/// Only the email address is required; organisation and telephone may be blank.
		/// </summary>
		private bool ValidInfo()
		{
			bool isValid = tbEmailAddress.Text.Trim()!=string.Empty;
			if(!isValid)
			{
				MessageBox.Show(BririMex.FrameWork.Constants.ErrorEmailInfoRequired,BririMex.FrameWork.Constants.MissingInfo,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			return isValid;
		}

		private void btnRqstTrlOnLine_Click(object sender, System.EventArgs e)
		{
			if(ValidInfo())
			{
				// The contact details are stored on the current license before RequestTrial
				// serialises it into the request.
				LicenseManager.Instance.ProductLicense.User_Email = tbEmailAddress.Text.Trim();
				LicenseManager.Instance.ProductLicense.User_Organization = tbOrg.Text.Trim();
				LicenseManager.Instance.ProductLicense.User_TelephoneNo = tbTelNo.Text.Trim();
				string err = BririMex.FrameWork.LicenseManager.Instance.RequestTrial();
				if(err!=string.Empty)
				{
					MessageBox.Show(err,BririMex.FrameWork.Constants.Error,MessageBoxButtons.OK,MessageBoxIcon.Stop);
				}
				// Closes whether or not the request succeeded, leaving the caller to re-test the
				// license.
				Close();
			}
		}
	}
}
