/*
 * Declares dispatch-only COM interfaces for a query server, plus the sub-kinds of query the code
 * tells apart. A session opened by UserLogon yields query definitions, either new from BuildQuery
 * or by name from the workspace object that GetWorkSpace returns. Fields and filter nodes are
 * added to a definition, BuildResultSet turns it into a result set, and rows are then read one
 * column ordinal at a time. Every call is dispatched by its DispId through IDispatch, so each
 * DispId must match the server's member, and the order of declarations inside an interface carries
 * no meaning.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using oz.framework.exception;
using oz.util;

namespace oz.dm.meta.cq
{
	/// <summary>
	/// A definition grows in place: BuildField adds an output column by field path, and
	/// CreateTopNode starts the filter tree whose nodes are IClearQuestQueryFilter objects; bool_op
	/// and the other operator arguments are raw ints passed through unchanged.
	/// </summary>
	[Guid("14BE7431-785A-11D0-A431-00A024DED613")]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IClearQuestQueryDef
	{
		// Methods
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(9)]
		void BuildField([MarshalAs(UnmanagedType.BStr)] string field_path);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(10)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryFilter BuildFilterOperator(int bool_op);

		/// <summary>
		/// position is a 16-bit short, so no position above 32767 can be requested.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(13)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryFieldDef GetFieldByPosition(short position);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(19)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryFilter CreateTopNode(int bool_op);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(17)]
		string GetPrimaryEntityDefName();

		// Properties
		[DispId(5)]
		IClearQuestQueryFieldDefs QueryFieldDefs { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] set; }
	}

	/// <summary>
	/// Per-column settings reached through QueryFieldDefs.item or GetFieldByPosition; each property
	/// uses one DispId for both its getter and its setter.
	/// </summary>
	[Guid("14BE7437-785A-11D0-A431-00A024DED613")]
	[System.Runtime.InteropServices.ComImport()]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IClearQuestQueryFieldDef
	{
        // Properties 
		[DispId(6)]
        bool IsShown { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] set; }
        [DispId(7)]
        string Label { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] set; }
        [DispId(8)]
        int SortType { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] set; }
        [DispId(9)]
        int SortOrder { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]  get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)] set; }
    }

	/// <summary>
	/// item has DispId 0, the default member of a COM collection, and takes its index by ref as a
	/// VARIANT, so a C# caller must pass a variable holding the boxed index, never a literal.
	/// </summary>
	[Guid("24A57433-3F6C-11D1-B2C0-00A0C9851B52")]
	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	public interface IClearQuestQueryFieldDefs
	{
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0)][return: MarshalAs(UnmanagedType.IDispatch)]
        IClearQuestQueryFieldDef item([MarshalAs(UnmanagedType.Struct)] ref object Index);

        // Properties
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] set; }
	}	

	/// <summary>
	/// A node can spawn a child node through BuildFilterOperator or add a leaf condition through
	/// BuildFilter, so a filter of any depth is built as a tree rooted at CreateTopNode.
	/// </summary>
	[Guid("3A8CCF40-4F1B-11D1-B2DD-00A0C9851B52")]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IClearQuestQueryFilter
	{
        // Methods
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)][return: MarshalAs(UnmanagedType.IDispatch)]
        IClearQuestQueryFilter BuildFilterOperator(int bool_op);

		/// <summary>
		/// value is marshalled as a VARIANT, so a boxed int, double, string or DateTime crosses as
		/// the matching variant type.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
		void BuildFilter([MarshalAs(UnmanagedType.BStr)] string FieldPath, int comp_op, [MarshalAs(UnmanagedType.Struct)] object value);
	}

	/// <summary>
	/// Columns are addressed by int ordinal: GetNumberOfColumns gives the count, GetColumnType and
	/// GetColumnLabel describe a column, GetColumnValue reads it from the current row, and MoveNext
	/// steps to the next row and reports an int status.
	/// </summary>
	[Guid("14BE7434-785A-11D0-A431-00A024DED613")]
	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	public interface IClearQuestResultSet
	{
		// Methods
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(1)]
		int GetColumnType(int ordinal_column_number);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)][return: MarshalAs(UnmanagedType.BStr)]
		string GetColumnLabel(int ordinal_column_number);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)]
		int GetNumberOfColumns();

		/// <summary>
		/// The VARIANT comes back as a boxed .NET object whose runtime type depends on the column,
		/// and an empty variant arrives as null, so test the value before casting it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)][return: MarshalAs(UnmanagedType.Struct)]
		object GetColumnValue(int ordinal_column_number);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(5)]
		int MoveNext();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
		void Execute();

		// Properties
		[DispId(0x11)]
		int MaxRowsInMemory { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x11)] get; [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x11)] set; }
	}

	[Guid("94773111-72E8-11D0-A42E-00A024DED613")]
	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	public interface IClearQuestSession
	{
		// Methods
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x15)]
		void UserLogon([MarshalAs(UnmanagedType.BStr)] string login_name, [MarshalAs(UnmanagedType.BStr)] string password, [MarshalAs(UnmanagedType.BStr)] string database_name, int session_type, [MarshalAs(UnmanagedType.BStr)] string database_set);

		/// <summary>
		/// Produces a result set straight from SQL text, bypassing the query-definition path.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x1d)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestResultSet BuildSQLQuery([MarshalAs(UnmanagedType.BStr)] string sql_string);

		/// <summary>
		/// Returns a bare IDispatch object; casting it to IClearQuestWorkspace makes the runtime
		/// call QueryInterface for that interface's GUID, and the cast throws InvalidCastException
		/// if the object lacks it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x2b)][return: MarshalAs(UnmanagedType.IDispatch)]
		object GetWorkSpace();

		/// <summary>
		/// query_def is typed object but marshalled as IDispatch, so a definition from BuildQuery,
		/// GetQueryDef or GetChartDef passes straight in.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(10)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestResultSet BuildResultSet([MarshalAs(UnmanagedType.IDispatch)] object query_def);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(30)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryDef BuildQuery([MarshalAs(UnmanagedType.BStr)] string primary_entitydef_name);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x36)]
		bool SignOff();
	}

	[System.Runtime.InteropServices.ComImport()]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FAggregatable)]
	[Guid("C5330130-ECA3-11D0-82B3-00A0C911F0B7")]
	public interface IClearQuestWorkspace
	{
		// Methods
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(3)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryDef GetQueryDef([MarshalAs(UnmanagedType.BStr)] string name);

		/// <summary>
		/// Chart definitions also come back as IClearQuestQueryDef, so the same field and filter
		/// code serves the results of both getters.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)][return: MarshalAs(UnmanagedType.IDispatch)]
		IClearQuestQueryDef GetChartDef([MarshalAs(UnmanagedType.BStr)] string name);
	}

	/// <summary>
	/// Query is 0, so a QuerySubType field that is never assigned reads as Query.
	/// </summary>
	[DenyObfuscation]
	internal enum QuerySubType
	{
		Query = 0,
		Chart = 1,
		Report = 2,
		RecordID = 3
	}
}
