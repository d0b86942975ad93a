using System.Xml;

namespace BririMex.FrameWork.ExceptionManagement
{
	/// <summary>
	/// Interface which defines a contract for an Xml Fabricator
	/// </summary>
	public interface IExceptionXmlPublisher
	{
		/// <summary>
		/// Receives the exception already rendered as XML, not an Exception object.
		/// </summary>
		void Publish(XmlDocument exceptionInfo, System.Collections.Specialized.NameValueCollection configSettings);
	}
}
