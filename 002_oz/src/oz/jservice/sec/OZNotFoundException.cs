using System;

namespace oz.jservice.sec
{
	/// <summary>
	/// A class or method that the preview export loads by name was not found.
	/// </summary>
	internal class OZNotFoundException : Exception
	{
		internal OZNotFoundException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
