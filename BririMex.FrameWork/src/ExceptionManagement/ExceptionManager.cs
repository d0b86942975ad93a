using System;
using System.Collections.Specialized;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Hands exceptions to the publisher that SetPublisher chose; until then they go to the
	/// framework's trace buffer.
	/// </summary>
	public class ExceptionManager
	{
		private static IExceptionPublisher publisher = null;

		public static void SetPublisher(IExceptionPublisher exceptionPublisher)
		{
			publisher = exceptionPublisher;
		}

		public static void Publish(Exception exception)
		{
			Publish(exception, null);
		}

		public static void Publish(Exception exception, NameValueCollection additionalInfo)
		{
			if (publisher == null)
			{
				PublishInternalException(exception, additionalInfo);
				return;
			}
			try
			{
				publisher.Publish(exception, additionalInfo, null);
			}
			catch (Exception ex)
			{
				PublishInternalException(ex, additionalInfo);
			}
		}

		/// <summary>
		/// Records an exception that no publisher could take, such as a publisher's own failure,
		/// in the trace buffer (HelperMethods.GetTrace).
		/// </summary>
		public static void PublishInternalException(Exception exception, NameValueCollection additionalInfo)
		{
			HelperMethods.Trace(string.Format("{0}: {1}", DateTime.Now, exception));
			if (additionalInfo != null)
			{
				foreach (string key in additionalInfo)
				{
					HelperMethods.Trace(string.Format("{0}: {1}", key, additionalInfo.Get(key)));
				}
			}
		}
	}
}
