using System;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// An exception of the framework and its products, with the severity publishers filter on.
	/// </summary>
	[Serializable]
	public class GTException : Exception
	{
		private ESeverity severity;

		public GTException(ESeverity severity, string message, Exception inner) : base(message, inner)
		{
			this.severity = severity;
		}

		public ESeverity Severity
		{
			get { return severity; }
		}
	}
}
