/*
 * Writes one event-log entry for each published exception. The entry holds the GTException
 * severity when there is one, then each additional-info pair, then the exception's text, or "No
 * Exception." when it is null.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Publishes exceptions to an event log under an event source, creating the source when it
	/// is missing.
	/// </summary>
	public class DefaultPublisher : IExceptionPublisher
	{
		private string logName;
		private string source;

		public DefaultPublisher(string logName, string source)
		{
			this.logName = logName;
			this.source = source;
		}

		#region IExceptionPublisher Members
		public void Publish(Exception exception, NameValueCollection additionalInfo, NameValueCollection configSettings)
		{
			StringBuilder msgInfo = new StringBuilder();
			// Any exception other than a GTException stays Error. A GTException at Warning becomes
			// Warning, one above Warning becomes Information, and one below Warning stays Error.
			EventLogEntryType entryType = EventLogEntryType.Error;
			GTException gte = exception as GTException;
			if (gte != null)
			{
				msgInfo.AppendFormat("Exception Severity: {0}{1}", gte.Severity, Environment.NewLine);
				if (gte.Severity == ESeverity.Warning)
				{
					entryType = EventLogEntryType.Warning;
				}
				else if (gte.Severity > ESeverity.Warning)
				{
					entryType = EventLogEntryType.Information;
				}
			}
			if (additionalInfo != null)
			{
				foreach (string key in additionalInfo)
				{
					msgInfo.AppendFormat("{0}: {1}{2}", key, additionalInfo.Get(key), Environment.NewLine);
				}
			}
			msgInfo.Append(exception != null ? exception.ToString() : "No Exception.");

			// Creating an event source normally needs administrative rights on Windows.
			if (!EventLog.SourceExists(source))
			{
				EventLog.CreateEventSource(source, logName);
			}
			EventLog.WriteEntry(source, msgInfo.ToString(), entryType);
		}
		#endregion
	}
}
