/*
 * Reads a ClearQuest sort direction from the SORT attribute and registers itself with its parent
 * ClearQuest data set when Parent is assigned.
 */
using System;

using oz.framework.errorcode;
using oz.util;

namespace oz.dm.meta.cq
{
    public class OZClearQuestSortOption : OZComponent
    {
        OZClearQuestDataSet _dataSet;
        ClearQuestSortDirection _option;

        public OZClearQuestSortOption()
        {
        }

        internal ClearQuestSortDirection Option
        {
            get
            {
                return _option;
            }
        }

        internal override OZDataModule DataModule
        {
            get
            {
                return _dataSet.DataModule;
            }
        }

        internal override OZComponent Parent
        {
            get
            {
                return _dataSet;
            }
            // Parent must be assigned an OZClearQuestDataSet before DataModule is read, since
            // DataModule goes through the stored data set.
            set
            {
                _dataSet = value as OZClearQuestDataSet;
                _dataSet.Add(this);
            }
        }

        internal override oz.util.OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // Only the exact upper-case strings ASC and DESC are recognized, so for example
                // "asc" is not accepted. Anything else, null included, is logged and leaves Option
                // at its default enum value.
                string direction = (string)value["SORT"];
                if ("ASC" == direction)
                {
                    _option = ClearQuestSortDirection.Ascending;
                }
                else if ("DESC" == direction)
                {
                    _option = ClearQuestSortDirection.Descending;
                }
                else
                {
                    log.Warn("Unknown sort option (will be ignored); " + direction);
                }
            }
        }

        internal override OZClassID ClassID
        {
            get
            {                
                return OZClassID.ClearQuestSortOption;
            }
        }
    }
}
