using ClassFileManipulator = oz.framework.cp.io.OZDataStream;

namespace com.jaltalin.db
{
	/// <summary>
	/// DB Crossing Reference를 표현합니다.
	/// </summary>
	public sealed class CrossReference
	{
		/// <summary>
		/// 기준 Table의 Primary Key
		/// </summary>
		public string PrimaryKey = string.Empty;

		/// <summary>
		/// 참조하는 Table의 이름
		/// </summary>
		public string ForeignTable = string.Empty;

		/// <summary>
		/// 참조하는 Table의 key
		/// </summary>
		public string ForeignKey = string.Empty;

		public CrossReference()
		{
		}

		public CrossReference(string pk, string ft, string fk)
		{
			PrimaryKey = pk;
			ForeignTable = ft;
			ForeignKey = fk;
		}

		/// <summary>
		/// Field order is the wire format and must match Write.
		/// </summary>
		internal void Read(ClassFileManipulator @in)
		{
			PrimaryKey = @in.ReadString();
			ForeignTable = @in.ReadString();
			ForeignKey = @in.ReadString();
		}

		/// <summary>
		/// A null field is written with length 0, so it reads back as an empty string, not null.
		/// </summary>
		internal void Write(ClassFileManipulator @out)
		{
			@out.WriteString(PrimaryKey);
			@out.WriteString(ForeignTable);
			@out.WriteString(ForeignKey);
		}
	}
}
