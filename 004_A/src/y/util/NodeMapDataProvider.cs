/*
 * Serves values that Set stores per node; Defined reports true for any Node key, even one never
 * given a value.
 */
namespace Y.util {
	internal sealed class NodeMapDataProvider : DataProviderBase {
		
		private HashMap map;
		
		public NodeMapDataProvider() {
			map = new HashMap();
		}
		
		public override bool Defined(object key) {
			if (key is Node) {
				return true;
			}
			return false;
		}
		
		public override object Get(object key) {
			return map.Get(key);
		}
		
		public void Set(Node n, object value) {
			map.Put(n, value);
		}
		
	}

}
