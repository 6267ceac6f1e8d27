/*
 * An API exception that only code in this assembly can construct.
 */
using System;

#region OZAPIException class

namespace oz.framework.api
{

	public class OZAPIException : ApplicationException 
	{
		internal OZAPIException( String message ) :base ( message )
		{
		}
	}
}
#endregion // OZAPIException class
