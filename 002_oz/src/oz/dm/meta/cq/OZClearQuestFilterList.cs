/*
 * Typed list of ClearQuest filters kept in CollectionBase's inner list; the indexer casts each
 * stored entry back to OZClearQuestFilter.
 */
using System.Collections;

namespace oz.dm.meta.cq
{
	/// <summary>
	/// Summary description for OZClearQuestFilterList.
	/// </summary>
	internal sealed class OZClearQuestFilterList : CollectionBase
	{
		internal void Add( OZClearQuestFilter filter )
		{
			InnerList.Add( filter );
		}

		internal OZClearQuestFilter this[int index]
		{
			get
			{
				return (OZClearQuestFilter)InnerList[index];
			}
		}
	}
}
