/*
 * Carries a row limit for a named set across an OZDataStream. Write emits the int limit before the
 * UTF set name, and Read consumes them in that same order, so the two must stay in step.
 */
using oz.framework.cp.io;

namespace oz.util
{
	public sealed class OZMaxRow : ITransportable
	{
		private string	m_setName;
		private int		m_maxRow;

		#region Getter & Setter

		public string SetName
		{
			set { this.m_setName = value; }
			get { return this.m_setName; }
		}

		public int MaxRow
		{
			set { this.m_maxRow = value; }
			get { return this.m_maxRow; }
		}

		#endregion


		public OZMaxRow(string sn, int mr)
		{
			this.m_setName = sn;
			this.m_maxRow = mr;
		}

		/// <summary>
		/// Leaves the name null and the limit 0 until Read or the setters fill them.
		/// </summary>
		public OZMaxRow()
		{
		}


		public void Read(OZDataStream @in)
		{
			this.m_maxRow = @in.ReadInt();
			this.m_setName = @in.ReadUTF();
		}
		public void Write(OZDataStream @out)
		{
			@out.WriteInt(this.m_maxRow);
			@out.WriteUTF(this.m_setName);
		}
	}
}
