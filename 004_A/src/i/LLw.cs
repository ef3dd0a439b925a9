/*
 * A set that keeps its items as keys of an LLx map, each mapped to the shared Present marker;
 * every operation forwards to the map, which can be given a comparer for its keys.
 */
namespace i 
{ 
	internal sealed class LLw : LaO, Lxa, System.ICloneable 
	{ 
		private static readonly object Present = new object();
		
		private LLx map;
		
		public LLw() : 
				base()
		{
			map = new LLx();
		}
		
		public LLw(BO source) : this()
		{
			this.h(source);
		}
		
		public LLw(System.Collections.IComparer comparer) : 
				base()
		{
			map = new LLx(comparer);
		}
		
		public override bool Add(object item)
		{
			// Add returns false exactly when map.O returns Present, the marker every entry holds;
			// Remove likewise returns true only when kQ(item) returns it.
			return !(Present == map.O(item, Present));
		}
		
		public override void Clear()
		{
			map.kQ();
		}
		
		public new object Clone()
		{
			LLw copy = null;
			// MemberwiseClone copies only the map reference, so the map is cloned separately;
			// without that step the copy and the original would share entries.
			copy = (LLw) this.MemberwiseClone();
			copy.map = (LLx) map.Clone();
			return copy;
		}
		
		public override bool Contains(object item)
		{
			return map.kk(item);
		}
		
		public System.Collections.IComparer Qj()
		{
			return map.Qa();
		}
		
		public object QD()
		{
			return map.QW();
		}
		
		public object QG()
		{
			return map.QR();
		}
		
		public override bool Empty
		{
			get
			{
				return map.get_Empty();
			}
			
		}
		
		public override BB V()
		{
			return ((BO) map.kI()).V();
		}
		
		public override bool Remove(object item)
		{
			return Present == map.kQ(item);
		}
		
		public override int Count
		{
			get
			{
				return map.kV();
			}
			
		}
	} 
}
