/*
 * Typed wrapper over OZComponentCollection whose indexers cast the shared _components storage to
 * OZDataSet by position or by name.
 */
namespace oz.dm.meta {
	/// <summary>OZDataSet の大文字扱いの辞書クラスです。</summary>
	public class OZDataSetCollection: OZComponentCollection {
		internal void Add(OZDataSet set) {base.add(set);}
		internal void Insert(int index, OZDataSet set) {base.insert(index, set);}

		internal OZDataSet this[int index] { 
			get {return (OZDataSet)_components[index];} 
		}
		internal OZDataSet this[string name] { 
			get {return (OZDataSet)_components[name];} 
		}
	}
}
