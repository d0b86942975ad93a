/*
 * Publishes exceptions by appending a plain-text block to a log file. The path and severity
 * threshold are static fields shared by every instance. Once Setup has run, IsSetup is true and
 * the configSettings passed to Publish are ignored. Until then, each Publish call re-reads
 * "fileName" and "severityLevel" from configSettings. A GTException whose Severity is numerically
 * above the threshold is dropped, while other exceptions pass the filter. Failures inside Publish
 * go to ExceptionManager.PublishInternalException instead of reaching the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Publishes exception information to a text log file.
	/// </summary>
	public class GTTextPublisher : IExceptionPublisher
	{
		#region Private Statics Data Members
		private static string logName = @"C:\Trace.txt";
		/// <summary>
		/// Diag is the largest severity value, so by default no GTException is filtered out.
		/// </summary>
		private static ESeverity sevLevel = ESeverity.Diag;
		#endregion
		#region Public Statics Data Members
		public static bool IsSetup = false;
		#endregion

		#region Constructors and Destructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GTTextPublisher() 
		{
		}
		#endregion
		#region Static Methods
		/// <summary>
		/// Fixes the path and threshold for all later Publish calls and stops them from reading
		/// configSettings.
		/// </summary>
		public static void Setup(string logFilePath, ESeverity slvl)
		{
			IsSetup = true;	
			logName = logFilePath;
			sevLevel = slvl;
		}
		#endregion
	
		#region IExceptionPublisher Members
		/// <summary>
		/// Method to Publish exception message
		/// </summary>
		public void Publish(Exception exception, NameValueCollection additionalInfo, NameValueCollection configSettings)
		{
			try
			{
				StringBuilder msgInfo = new StringBuilder();
				FileStream fs = null;
				StreamWriter sw = null;

				GTException gte = exception as GTException;
				if(!IsSetup)
				{
					if(configSettings!=null)
					{
						//
						// Read text file path
						//
						if ((configSettings["fileName"] != null) && (configSettings["fileName"].Length > 0))
						{
							// Month and day are not zero-padded, so the name has the form
							// name.YYYY_M_D.log and a new file starts each calendar day.
							logName = configSettings["fileName"]+"." + System.DateTime.Today.Year.ToString() + "_" + System.DateTime.Today.Month.ToString() + "_" + System.DateTime.Today.Day.ToString() + ".log";
						}
						//
						// Read Severity level
						//
						if ((configSettings["severityLevel"] != null) && (configSettings["severityLevel"].Length > 0))
						{
							// Enum.Parse accepts a member name such as "Warning" or a number; an
							// unknown name throws, and the catch below handles it, so nothing is
							// written.
							sevLevel = (ESeverity)Enum.Parse(typeof(ESeverity), configSettings["severityLevel"]);
						}
					}
				}
				if(gte!=null)
				{
					// Lower values are more severe: with a threshold of Warning (2), Info (3) and
					// Diag (4) are skipped, while Sever (0) and Medium (1) are written.
					if(gte.Severity > sevLevel)
					{
						return;
					}
				}
				if(additionalInfo!=null)
				{
					msgInfo.AppendFormat("{0}{0}.....................................................{0} ",Environment.NewLine);
					msgInfo.AppendFormat("{0}General Information{0} ",Environment.NewLine);
					msgInfo.AppendFormat("{0}Additional Info:",Environment.NewLine);
					foreach(string key in additionalInfo)
					{
						msgInfo.AppendFormat("{0}{1}: {2}", Environment.NewLine, key, additionalInfo.Get(key));
					}
				}
	
				if(exception!=null)
				{
					if(gte!=null)
					{
						msgInfo.AppendFormat("{0}Exception Severity: {1}", Environment.NewLine,gte.Severity);
					}
					msgInfo.AppendFormat("{0}Exception Information: {1}", Environment.NewLine,exception.Message);
				}
				else
				{
					msgInfo.AppendFormat("{0}{0}No Exception.{0}",Environment.NewLine);
				}
				// FileMode.Append creates the file if it is missing, and FileShare.ReadWrite lets
				// other readers and writers keep the log open meanwhile.
				fs = File.Open(logName,FileMode.Append,FileAccess.Write,FileShare.ReadWrite);
				sw = new StreamWriter(fs);
				sw.Write(msgInfo.ToString());
				sw.Close();
				fs.Close();
			}
			catch(Exception ee)
			{
				ExceptionManager.PublishInternalException(ee,null);
			}
		}
		#endregion
	}
 }
