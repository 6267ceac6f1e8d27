/*
 * Gives script code an IDbCommand through which to set parameters and run queries or updates.
 * Every member but Close and SetFetchRow first checks that the command is still held and throws
 * DataException if not. Close only drops the reference, so later calls fail that check.
 */
using System;
using Microsoft.JScript;
using System.Data;
using System.Runtime.InteropServices;
using oz.framework.db;
using oz.script.js.builtin;
using oz.framework.validation;
using oz.util;

namespace oz.script.js.builtin.db
{
	/// <summary>
	/// OZJSPreparedStatement
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class OZJSPreparedStatement
	{
		private IDbCommand m_command = null;

		internal OZJSPreparedStatement(IDbCommand cmd)
		{
			m_command = cmd;
		}

		private void assertCommandExistence()
		{
			if (m_command == null)
			{
				throw new DataException("Command is null. ");
			}
		}
		/// <summary>
		/// 关闭查询对象
		/// </summary>
		public void Close()
		{
			m_command = null;
		}
		/// <summary>
		/// 清除已经设置的参数
		/// </summary>
		public void ClearParameters()
		{
			this.assertCommandExistence();
			this.m_command.Parameters.Clear();
		}
		/// <summary>
		/// 执行查询
		/// </summary>
		/// <returns>OZJSResultSet</returns>
		public OZJSResultSet ExecuteQuery()
		{
			this.assertCommandExistence();
			// The reader goes into an OZJSResultSet, which the script reads from.
			return new OZJSResultSet(this.m_command.ExecuteReader());
		}
		/// <summary>
		/// 执行更新
		/// </summary>
		public int ExecuteUpdate()
		{
			this.assertCommandExistence();
			return this.m_command.ExecuteNonQuery();
		}

		/// <summary>
		/// 设置值
		/// </summary>
		/// <param name="name">系统参数</param>
		/// <param name="value">传入值</param>
		/// <param name="type">目标类型</param>
		public void SetParameter(string name, Object value, [Optional]Object type)
		{
			this.assertCommandExistence();
			// Without a type the parameter is added as VARCHAR.
			if (OZValidator.IsNull(type))
			{
				type = DataType.VARCHAR;
			}
			OZData.AddParameter(m_command, name, (DataType)type);
			// The value goes on the last entry of Parameters, taken as the one AddParameter just
			// appended.
			IDbDataParameter param = ((IDbDataParameter)m_command.Parameters[m_command.Parameters.Count - 1]);
			param.Value = value;
		}
		/// <summary>
		/// 准备语句
		/// </summary>
		public void Prepare()
		{
			this.assertCommandExistence();
			this.m_command.Prepare();
		}
		/// <summary>
		/// 设置超时
		/// </summary>
		public void SetQueryTimeout(int value)
		{
			this.assertCommandExistence();
			// The value is passed to CommandTimeout unchanged.
			this.m_command.CommandTimeout = value;
		}
		/// <summary>
		/// 设置读取行数
		/// </summary>
		/// <param name="rows">行数</param>
		public void SetFetchRow(int rows)
		{
			// 暂时不支持
		}
	}

}
