namespace oz.dm.meta
{
	/// <summary>
	/// Start or end mark of a dynamic part of a set's SQL (tags STARTSQLSTRING and ENDSQLSTRING).
	/// It belongs to its data set but is not one of its fields.
	/// </summary>
	public sealed class OZJDBCDynamicSqlMarkField : OZComponent, ICDATAHoldable
	{
		private readonly bool m_isStart;
		private OZDataSet m_dataSet;
		private System.Text.StringBuilder m_text = new System.Text.StringBuilder();

		public OZJDBCDynamicSqlMarkField(bool isStart)
		{
			m_isStart = isStart;
		}

		/// <summary>True for STARTSQLSTRING, false for ENDSQLSTRING.</summary>
		public bool IsStart
		{
			get { return m_isStart; }
		}

		internal override OZDataModule DataModule
		{
			get { return m_dataSet == null ? null : m_dataSet.DataModule; }
		}

		internal override OZComponent Parent
		{
			get { return m_dataSet; }
			set { m_dataSet = value as OZDataSet; }
		}

		internal override OZClassID ClassID
		{
			get { return OZClassID.DynamicSqlMarkField; }
		}

		public void AddString(string text)
		{
			m_text.Append(text);
		}

		public void CompleteText()
		{
		}

		public string GetText()
		{
			return m_text.ToString();
		}
	}
}
