/*
 * Holds one parsed SELECT: its columns, its table filters, the combined join and WHERE condition,
 * the TOP limit and an optional UNION ALL successor. It binds those expressions to data set
 * filters before evaluation.
 */
using oz.framework.errorcode;
using oz.dm.meta;
using oz.sql;
using System.Data;
using oz.framework.db;
using Expression = SqlExpression;

namespace oz.sql.query
{
	/// <summary> Binds and evaluates a parsed SELECT statement.
	/// 
	/// </summary>
	internal partial class SelectStatement
	{
        internal bool IsPreProcess { get; set; }

        internal Expression[] Columns { get; set; }
        internal DataSetFilter[] DataSetFilters { get; set; }
        internal int ResultLength { get; set; }

        internal Expression Condition { get; set; }
        internal Expression HavingCondition { get; set; }

        internal int LimitStart { get; set; }
        internal int LimitCount { get; set; }

        internal SelectStatement Union { get; set; }
        internal SelectType UnionType { get; set; }

        private OZMergeDataStore store;

        internal SelectStatement(OZMergeDataStore store)
		{
			this.store = store;
		}

        internal void preprocess()
        {
            IsPreProcess = true;
        }

        /// <summary>
        /// Resolves the expressions against each of the statement's own filters in turn, and each
        /// filter also takes the condition.
        /// </summary>
        internal void tryBindingDataSets()
        {
            int size = DataSetFilters.Length;
            for (int i = 0; i < size; i++)
            {
                Resolve(DataSetFilters[i], true);
            }
        }

        /// <summary>
        /// When ownFilter is false or the filter is null, the expressions are resolved but the
        /// condition is not attached to a filter.
        /// </summary>
        internal void Resolve(DataSetFilter filter, bool ownFilter)
        {
            if (Condition != null)
            {
                Condition.Resolve(filter);
                if (filter != null && ownFilter)
                {
                    filter.SetCondition(Condition);
                }
            }
            int size = Columns.Length;
            for (int i = 0; (i < size); i++)
            {
                Columns[i].Resolve(filter);
            }
        }

        /// <summary>
        /// Reverses Resolve on the condition and on every column.
        /// </summary>
        internal void unresolve()
        {
            if (Condition != null)
            {
                Condition.Unresolve();
            }
            int size = Columns.Length;
            for (int i = 0; (i < size); i++)
            {
                Columns[i].Unresolve();
            }
        }

        /// <summary>
        /// Binds the data sets, then returns column 0 of the reader that GetResult(2) gives, and
        /// disposes the reader on return.
        /// </summary>
        internal object GetScalarValue(DataType type)
        {
            tryBindingDataSets();
            using (System.Data.IDataReader rs = GetResult(2))
            {
                return rs[0];
            }
        }
	}

}
