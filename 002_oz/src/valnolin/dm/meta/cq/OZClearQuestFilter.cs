/*
 * Forms one node of a filter tree attached to a query data set. Condition nodes hold an operator
 * and child nodes; field nodes hold a field name, an operator and values. Setting Parent links the
 * node into the tree, either under a parent condition that shares its data set or as the data
 * set's root filter. A node must therefore be parented before Values or DataModule are read. The
 * Attribute setter decides the node's kind and its operator.
 */
using System;
using System.Collections;
using valnolin.util;
using oz.util;
using OZClearQuestFilterCollection = oz.dm.meta.cq.OZClearQuestFilterList;

namespace oz.dm.meta.cq
{
	public class OZClearQuestFilter : OZComponent
	{
		/// <summary>
		/// The field initializer creates the array before this body runs. Codes 1 to 14 are paired
		/// so each maps to its partner and back, for example 3 to 6 and 6 to 3; index 0 stays 0.
		/// </summary>
		static OZClearQuestFilter()
		{
			_negativeOperators[1] = 2;
			_negativeOperators[2] = 1;
			_negativeOperators[3] = 6;
			_negativeOperators[4] = 5;
			_negativeOperators[5] = 4;
			_negativeOperators[6] = 3;
			_negativeOperators[7] = 8;
			_negativeOperators[8] = 7;
			_negativeOperators[9] = 10;
			_negativeOperators[10] = 9;
			_negativeOperators[11] = 12;
			_negativeOperators[12] = 11;
			_negativeOperators[13] = 14;
			_negativeOperators[14] = 13;
		}

		public bool IsCondition
		{
			get
			{
				return _isCondition;
			}
		}

		public bool IsField
		{
			get 
			{
				return !_isCondition;
			}
		}

		public int Operation
		{
			get
			{
				return _operation;
			}
		}

		/// <summary>
		/// Each read builds a new array and passes every non-null value through the store's
		/// parameter replacement; null entries stay null.
		/// </summary>
		public string[] Values
		{
			get 
			{
				string[] values = new string[_values.Length];
				for (int i = 0; i < _values.Length; i++)
				{
					if (_values[i] != null)
					{
						values[i] = _dataSet.DataStore.ReplaceParameters(_values[i]);
					}
				}
				
				return values;
			}
		}

		internal override OZDataModule DataModule
		{
			get { return this._dataSet.DataModule; }
		}

		internal void Add(OZClearQuestFilter child)
		{
			if (this._children == null)
			{
				this._children = new OZClearQuestFilterCollection();
			}
			this._children.Add(child);
		}

		internal bool HasChild
		{
			get { return this._children != null && 0 != this._children.Count; }
		}

		internal IEnumerable Children 
		{
			get { return this._children; }
		}

		internal override oz.util.OZAttributeList Attribute
		{
			set 
			{
				base.Attribute = value;

				string type = value["TYPE"];
				
				if ("CONDITION" == type)
				{
					this._isCondition = true;
					// A condition's operator is its Name parsed as an integer.
					this._operation = OZString.ParseInt(this.Name);
				}
				else if ("FIELD" == type)
				{
					bool isNot = OZString.EqualsIgnoreCase("true", value["ISNOT"]);
					int operation = OZString.ParseInt(value["OPERATOR"]);
					// With ISNOT true, operator 4 becomes 5; codes of 15 or more are left as
					// given.
					if (isNot && _negativeOperators.Length > operation)
					{
						operation = _negativeOperators[operation];
					}
					this._operation = operation;
				}
				else
				{
					log.Warn("Unknown filter type; " + type);
				}
	
				// Values are split on a fixed separator string for every node type.
				this._values = OZString.Split(value["VALUE"], "#%$valnolin*&^");
			}
		}

		internal override OZComponent Parent
		{
			get 
			{ 
				return this._dataSet;
			}
			// Any other parent type is ignored, leaving _dataSet unset.
			set 
			{		
				if (value is OZClearQuestFilter)
				{
					OZClearQuestFilter parentCondition = (OZClearQuestFilter) value;
					this._dataSet = parentCondition._dataSet;
					parentCondition.Add(this);
				}
				else if (value is OZClearQuestDataSet)
				{
					OZClearQuestDataSet dataSet = (OZClearQuestDataSet) value;
					this._dataSet = dataSet;
					dataSet.Filter = this;
				}
			}
		}

		internal override OZClassID ClassID
		{
			get
			{
                return OZClassID.ClearQuestFilter;
			}
		}

		private static int[] _negativeOperators = new int[15];

		private OZClearQuestFilterCollection _children;
		private bool _isCondition;
		private int _operation;
		private string[] _values;

		private OZClearQuestDataSet _dataSet;
	}
}
