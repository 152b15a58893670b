using System;

namespace GalnoDor
{
	/// <summary>
	/// Thrown by the database framework when a query or its arguments fail.
	/// </summary>
	public class BlissException : Exception
	{
		public BlissException(string message) : base(message) { }
	}
}
