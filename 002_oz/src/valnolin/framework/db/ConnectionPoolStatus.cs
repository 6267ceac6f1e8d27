/*
 * Holds one connection pool's health: a status code, an error text, and the free and checked-out
 * connection counts. It serializes these through ITransportable for transfer over OZDataStream.
 */
using System;

using valnolin.util;
using oz.util;
using valnolin.framework.cp.io;
using oz.framework.cp.io;
using oz.framework.db;


namespace valnolin.framework.db
{
	public class ConnectionPoolStatus : ITransportable 
	{
		private int			m_freeCount;
		private int			m_checkedOutCount;
		private Status		m_status		= Status.OK ;
		/// <summary>
		/// With these defaults, a new instance reads as OK with an empty ErrorMessage until
		/// something sets them.
		/// </summary>
		private string		m_error			= string.Empty ;

		#region == CONSTRUCTOR ==
		public ConnectionPoolStatus()
		{

		}

		internal ConnectionPoolStatus( Status status )
		{
			m_status	= status ;
		}
	
		internal ConnectionPoolStatus( Status status, Exception e )
		{
			m_status	= status ;
			// The error text is built as type name, " : ", message. For example, an
			// InvalidOperationException with message "closed" gives "InvalidOperationException :
			// closed". A null exception throws NullReferenceException here and in the Error
			// setter.
			m_error		= e.GetType().Name + " : " + e.Message ;
		}
		#endregion

		#region == PROPERTIES ==
		public Status Status
		{
			get { return m_status ; }
			set { m_status = value ; }
		}

		public Exception Error			{ set { m_error = value.GetType().Name + " : " + value.Message ; } }
		public string	 StatusString	{ get { return OZString.GetDescription((Enum)m_status) ; } }

		public int FreeConnectionCount
		{
			get { return m_freeCount ; }
			set { m_freeCount = value ; }
		}

		public int CheckedOutConnectionCount
		{
			get { return m_checkedOutCount ; }
			set { m_checkedOutCount = value ; }
		}

		public string ErrorMessage		{ get { return m_error ; } }
		#endregion

		#region ITransportable 멤버

		#region == REQUEST QUEUE TRANSPORTATION

		public void Read( OZDataStream input )
		{
			// Read must take fields in exactly the order Write emits them: status as int, error
			// string, free count, then checked-out count. Reordering either side misaligns every
			// later field.
			m_status			= (Status)input.ReadInt();
			m_error				= input.ReadString();
			m_freeCount			= input.ReadInt() ;
			m_checkedOutCount	= input.ReadInt() ;
		}

		public void Write( OZDataStream output )
		{
			output.WriteInt( (Enum)m_status );
			output.WriteString( m_error );
			output.WriteInt( m_freeCount );
			output.WriteInt( m_checkedOutCount );
		}
		#endregion

		public override string ToString() 
		{
			return "StatusString = " + StatusString + Environment.NewLine
					+ "free = " + FreeConnectionCount + Environment.NewLine
					+ "checkedout = " + CheckedOutConnectionCount ;
		}
		#endregion

		#region == SUPPORT ==
		static internal ConnectionPoolStatus[] ToArray( System.Collections.ICollection col )
		{
			// A null collection yields null and an empty one a zero-length array. Every element
			// must be a ConnectionPoolStatus for CopyTo to succeed.
			if( col == null ) return null ;
			ConnectionPoolStatus[] arr = new ConnectionPoolStatus[col.Count] ;
			col.CopyTo( arr, 0 ) ;
			return arr ;
		}
		#endregion
	}
}
