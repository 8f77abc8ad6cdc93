using System;

namespace SevenZip
{
	/// <summary>
	/// Data Error Exception class
	/// </summary>
	internal class DataErrorException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DataErrorException()
			: base("Data Error")
		{
		}
	}
}
