/*
 * A data set whose rows come from running a stored query over other data sets bound through its
 * OZMergeDataStore. The query text arrives in pieces and is frozen by CompleteText.
 * GetDataSetGroup records the module and output stream, and GetDataReader uses them to bind the
 * referenced sets before running the query.
 */
using System;
using System.Data;
using System.Text;
using oz.dm.mid;
using oz.framework.cp.io;
using ClassID = oz.dm.meta.OZClassID;
using IQueryTextHolder = oz.dm.meta.ICDATAHoldable;
using RDBMergeExecutor = oz.sql.query.SelectFilter;


namespace oz.dm.meta
{
	public class OZMergeDataSet : OZDataSet, IQueryTextHolder
	{

		private StringBuilder _queryBuilder = new StringBuilder();
		private string _query;
		private DataModule _rawDataModule;
		private OZDataStream _out;

		public OZMergeDataSet()
		{
		}

		public void AddString(String @string)
		{
			_queryBuilder.Append(@string);
		}

		/// <summary>
		/// GetText returns null until this is called, and later AddString calls stay invisible
		/// until it is called again.
		/// </summary>
		public void CompleteText()
		{
			_query = _queryBuilder.ToString();
		}

		public String GetText()
		{
			return _query;
		}

		internal override ClassID ClassID
		{
			get
			{
				return ClassID.OZMergeDataSet;
			}
		}

		public override DataSetGroup GetDataSetGroup(DataModule module)
		{
			_rawDataModule = module;
			return base.GetDataSetGroup(module);
		}

		protected override DataSetGroup GetDataSetGroup(DataModule module, OZDataStream @out)
		{
			_rawDataModule = module;
			_out = @out;
			return base.GetDataSetGroup(module, @out);
		}

		public override IDataReader GetDataReader()
		{
			// Throws InvalidCastException if DataStore is not an OZMergeDataStore.
			OZMergeDataStore mdstore = (OZMergeDataStore)this.DataStore;
			// The reader is opened before the group is made: the module of the bind in progress.
			mdstore.PrepareReferencingDataSets(this, _rawDataModule != null ? _rawDataModule : DataModule.BindModule, _out);

			RDBMergeExecutor executor =
				new RDBMergeExecutor(mdstore, _query);
			// The executor parses the frozen query against the store, and the result is capped at
			// MaxRow rows.
			return executor.parseSelect().GetResult(MaxRow);
		}
	}
}
