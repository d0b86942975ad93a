/*
 * Holds the single process-wide License. It is loaded at construction from a registry value
 * wrapped in a SecureMessage, or a new request license is created when that value is empty. Every
 * change is written back to the same registry value through UpdateRegLic: mileage increments, a
 * license loaded from a file, or a license returned by the server. For the App application type, a
 * background thread runs the validity check every fifteen minutes and opens ActivateDialog when
 * the license is invalid. That dialog calls back into LoadLicense, RequestTrial and ActivateOnline
 * on Instance.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Net;
using System.Threading;

using BririMex.FrameWork.Cryptography;
using BririMex.FrameWork.ExceptionManagement;
using BririMex.FrameWork.UIControls;
using BririMex.FrameWork.WebServices;

namespace BririMex.FrameWork
{
	public class LicenseManager
	{
		/// <summary>
		/// Created when the type is initialised, so the first use of LicenseManager loads the
		/// license and may start the check thread.
		/// </summary>
		public static readonly LicenseManager Instance = new LicenseManager();
		#region Constructors and Destructors
		private LicenseManager()
		{
			Initialize();
		}
		#endregion
		#region Properties


		#endregion
		#region Private Methods
		private void Initialize ( ) 
		{
			try
			{
				lic = null;
				string licsxml =HelperMethods.RegRead(Constants.LicRegFolder,Constants.LicRegData,string.Empty);
				SecureMessage sm = null;
				// If the data is present but deserialises to null, lic stays null and
				// ProductLicense calls Initialize again on its next read.
				if(licsxml!=string.Empty)
				{
					sm  = SecureMessage.Deserialize(licsxml);
					if(sm!=null) lic  = License.Deserialize(sm.Data);
				}
				else
				{
					this.lic = License.CreateRequestLicense();
				}
			}
			catch(Exception exp)
			{
				ExceptionManager.Publish(exp);
			}
			finally
			{
				// Placed in finally so the check thread starts even when loading threw.
				if(HelperMethods.application.App == AppType.App)
				{
					nagThread = new Thread(new ThreadStart(NagThread));
					nagThread.Start();
				}
			}
			
		}
		#endregion
		#region Public Methods

		internal void StopNagThread()
		{
			nagThread.Abort();
		}
		private void NagThread()
		{
			try
			{
				// Fifteen minutes between passes; the first pass runs as soon as the thread
				// starts.
				TimeSpan span = new TimeSpan(0,0,15,0,0);
				do
				{
					lic.IncMilage();
					
					UpdateRegLic();
					// The dialog runs modally on this background thread. The license is tested
					// again afterwards because the dialog may have replaced it, and the process is
					// killed only if it is still invalid.
					if(!lic.IsValid())
					{
						ActivateDialog nfrm =new ActivateDialog();
						nfrm.ShowDialog();
						if(!lic.IsValid())
						{
							Process.GetCurrentProcess().Kill();
						}
					}
					Thread.Sleep(span);
				}while(!bStop);
			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Serialises the current license into a SecureMessage and stores it under the registry
		/// value that Initialize reads.
		/// </summary>
		private void UpdateRegLic()
		{
			// Save the license information
			SecureMessage sm = new SecureMessage();
			sm.Data = License.Serialize(lic);
			HelperMethods.RegSave(Constants.LicRegFolder,Constants.LicRegData,SecureMessage.Serialize(sm));
		}


		internal License ProductLicense { get { 
			if(lic==null) Initialize();
			return lic;}}
		/// <summary>
		/// For the App application type, each call also increments the mileage and persists it, so
		/// calling this method changes state.
		/// </summary>
		public bool IsValidLicense() {
			if(HelperMethods.application.App == AppType.App) 
			{	
				lic.IncMilage();
				UpdateRegLic();
			}
			return lic.IsValid();
		}
		/// <summary>
		/// These queries go through ProductLicense, so a null license triggers a reload and they
		/// return false if it is still null.
		/// </summary>
		public bool IsLicensed() {return (ProductLicense!=null && ProductLicense.IsValid());}
		public bool IsFeatureLicensed(string feature) {return (ProductLicense!=null && ProductLicense.IsFeatureEnabled(feature));}
		public bool IsTrial() {return (ProductLicense!=null && ProductLicense.Type == LicenseType.Trial);}

		/// <summary>
		/// Writes the current license to a file in the SecureMessage format that LoadLicense reads;
		/// the dialog uses it to save a request file.
		/// </summary>
		public void SaveLicnese(string filepath)
		{
			SecureMessage sm = new SecureMessage();
			sm.Data = License.Serialize(lic);
			SecureMessage.FileSerialize(filepath,sm);

		}

		public string	LoadLicense(string filepath)
		{
			string err=string.Empty;
			try 
			{
				SecureMessage sm = SecureMessage.FileDeserialize(filepath);
				License lsc  =  License.Deserialize(sm.Data);
				if(lsc!=null)
				{
					if(lsc.IsValid())
					{
						// A valid license with the same ID as the current one is refused as
						// already used. Only a different ID replaces lic and is persisted. The
						// method returns empty on success, otherwise the error text.
						if(lsc.ID.CompareTo(lic.ID)!=0)
						{
							lic = lsc;
							UpdateRegLic();
						}
						else
						{
							err = Constants.ErrorLicenseIsAlreadyUsed;
						}
					}
					else
					{
						err = lsc.ValidationErrors;
					}
				}
				else
				{
					err = Constants.ErrorInvalidLicenseFile;
				}
			}
			catch(Exception)
			{
				// Any failure, such as a missing or unreadable file, is reported as an invalid
				// license file.
				err = Constants.ErrorInvalidLicenseFile;			
			}

			return err;
		}

		public string	RequestTrial()
		{
			string err=string.Empty;
			try 
			{
				// Only a request-type license is sent; for any other type the method returns empty
				// without contacting the server.
				if(lic.Type == LicenseType.Request)
				{
					BririMex.FrameWork.WebServices.WebMessage wmsg = new WebMessage();
					wmsg.ContType = WebMessage.EMessageContents.TrialRequest;
					wmsg.Data = License.Serialize(lic);
					err = SendToServer(wmsg, null);
				}
			}  
			catch (Exception)
			{
				err = Constants.ErrorInvalidLicenseFile;
			}
			return err;
		}

		/// <summary>
		/// Asks the licence server to activate the licence with the given key for this machine and
		/// user, through the proxy when one is given. Returns the server's message, or empty when
		/// the licence was activated.
		/// </summary>
		public string ActivateOnline(string key, IWebProxy proxy)
		{
			string err=string.Empty;
			try 
			{
				// The serialisation round trip gives a separate copy, so setting its ID to the key
				// leaves lic unchanged until the server answers.
				License request = License.Deserialize(License.Serialize(lic));
				request.ID = key;
				WebMessage wmsg = new WebMessage();
				wmsg.ContType = WebMessage.EMessageContents.ActivationRequest;
				wmsg.Data = License.Serialize(request);
				err = SendToServer(wmsg, proxy);
			}  
			catch (Exception)
			{
				err = Constants.ErrorInvalidLicenseFile;
			}
			return err;
		}

		/// <summary>
		/// Sends a request to the licence server and takes a licence that comes back. Returns the
		/// server's message, or empty when a licence came back.
		/// </summary>
		private string SendToServer(WebMessage wmsg, IWebProxy proxy)
		{
			string err=string.Empty;
			// The shared client keeps whichever proxy was set last.
			client.Proxy = proxy;
			wmsg = HelperMethods.Unwrap(client.ExecCommand(HelperMethods.Wrap(wmsg)));
			// A ProductLicense reply replaces and persists lic, a Message reply returns its text
			// as the error, and any other content type is treated as an invalid license file.
			switch(wmsg.ContType)
			{
				case WebMessage.EMessageContents.ProductLicense:
					lic = License.Deserialize(wmsg.Data);
					UpdateRegLic();
					break;
				case WebMessage.EMessageContents.Message:
					err = wmsg.Data;
					break;
				default:
					err = Constants.ErrorInvalidLicenseFile;
					break;
			}
			return err;
		}
		#endregion
		#region Private Data Members
		private Thread			nagThread;
		private				bool	 bStop=false;
		private License			lic = null;
		WSClient				client = new WSClient(Constants.ProductLicenseServerUrl);
		#endregion
    }
}
