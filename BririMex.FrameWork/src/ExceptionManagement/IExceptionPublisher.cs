using System;
using System.Collections.Specialized;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Interface which defines a contract for the publisher implementation.
	/// So it accepts an Exception object, the additional info in
	/// NameVAlueCollection and the config settings in a NameValueCollection	
	/// </summary>
	public interface IExceptionPublisher
	{
		/// <summary>
		/// Receives the live Exception object, matching PublisherFormat.Exception; XML-format
		/// publishers get an XmlDocument instead.
		/// </summary>
		void Publish(Exception exception, NameValueCollection additionalInfo, NameValueCollection configSettings);
	}
}
