using System;

namespace SevenZip
{
	/// <summary>
	/// Invalid Parameter Exception Class
	/// </summary>
	internal class InvalidParamException : ApplicationException
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidParamException()
			: base("Invalid Parameter")
		{
		}
	}
}
