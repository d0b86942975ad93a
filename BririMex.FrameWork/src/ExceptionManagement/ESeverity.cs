namespace BririMex.FrameWork.ExceptionManagement
{
/// <summary>
	/// Defines the seveierity of the exceptions in their order. 
	/// System defines smaller values than for higher severieties
	/// </summary>
	public enum ESeverity
	{
		/// <summary>
		/// Sever exceptions which might result into halt of app or termination
		/// </summary>
		Sever		= 0,
		/// <summary>
		/// Produces exceptions which might continue execution with a 
		/// possiblity of  incorrect results.
		/// </summary>
		Medium		= 1,
		/// <summary>
		/// Warning conditions which should be addressed 
		/// </summary>
		Warning		= 2,
		/// <summary>
		/// Information 
		/// </summary>
		Info		= 3,
		/// <summary>
		/// Debug or Diagnostics info
		/// </summary>
		Diag		= 4,
    }
}
