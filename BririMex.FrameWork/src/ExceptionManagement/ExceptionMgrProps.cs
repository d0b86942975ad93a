using System;

namespace BririMex.FrameWork.ExceptionManagement
{	/// <summary>
	/// Possible values for Exception Management Mode
	/// </summary>
	public enum ExceptionManagementMode
	{
		/// <summary>
		/// Zero, so an unset value means management is off.
		/// </summary>
		Off = 0,	// Exception management is off
		On	= 1		// Exception management is on
	};

	/// <summary>
	/// Possible values for Publisher Mode
	/// </summary>
	public enum PublisherMode
	{
		Off = 0,	// Publishing is off
		On	= 1		// Publishing is on
	};

	/// <summary>
	/// Possible values for PublisherFormat
	/// </summary>
	public enum PublisherFormat
	{ 
		/// <summary>
		/// Zero, so an unset value means instance-based publishing.
		/// </summary>
		Exception = 0,		// Exception instance based publisher
		Xml		  = 1		// Xml based publisher
	};
}
