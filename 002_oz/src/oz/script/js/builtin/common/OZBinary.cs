using System;
using System.IO;
using System.Runtime.InteropServices;

namespace oz.script.js.builtin.common
{
	/// <summary>
	/// Binary data held in memory for scripts (OZCreator.GetBuiltInObject("OZBinary")). The
	/// repository object fills it on download (Construct) and reads it on upload (Stream).
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class OZBinary : IBuiltinObject
	{
		private MemoryStream m_data = new MemoryStream();
		private string m_name = string.Empty;

		public OZBinary()
		{
		}

		/// <summary>Name of the data, for example the item or file name.</summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>Number of bytes held.</summary>
		public int Length
		{
			get { return (int)m_data.Length; }
		}

		/// <summary>
		/// The data as a stream positioned at its start; a new reader each time, so the held data
		/// is not consumed.
		/// </summary>
		internal Stream Stream
		{
			get { return new MemoryStream(m_data.GetBuffer(), 0, (int)m_data.Length, false); }
		}

		/// <summary>Replaces the held data with the rest of the given stream.</summary>
		internal void Construct(Stream _input)
		{
			MemoryStream data = new MemoryStream();
			if (_input != null)
			{
				IOUtil.Transfer(_input, data);
			}
			m_data = data;
		}

		/// <summary>Reads the whole file into this object.</summary>
		public void LoadFromFile(string path)
		{
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Construct(input);
			}
			if (m_name.Length == 0)
			{
				m_name = Path.GetFileName(path);
			}
		}

		/// <summary>Writes the held data to the file, replacing it.</summary>
		public void SaveToFile(string path)
		{
			using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				output.Write(m_data.GetBuffer(), 0, (int)m_data.Length);
			}
		}

		public string ToBase64String()
		{
			return Convert.ToBase64String(m_data.GetBuffer(), 0, (int)m_data.Length);
		}

		public void FromBase64String(string text)
		{
			byte[] bytes = Convert.FromBase64String(text == null ? string.Empty : text);
			m_data = new MemoryStream();
			m_data.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Drops the held data.</summary>
		public void Release()
		{
			m_data = new MemoryStream();
		}
	}
}
