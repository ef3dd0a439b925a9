/*
 * Kno and Kna are lookups backed by a cK map. HD accepts only Kr keys or only Knd keys
 * respectively. Values are stored through A or S and read back through D.
 */
#pragma warning disable 1591

namespace W {
	internal sealed class Kno : cY {
		private cK values;
		
		public Kno() {
			values = new cK();
		}
		
		public override bool HD(object key) {
			if (key is Kr) {
				return true;
			}
			return false;
		}
		
		public override object D(object key) {
			return values.HG(key);
		}
		
		public void A(Kr key, object value) {
			values.D(key, value);
		}
	}
	
	internal sealed class Kna : cY {
		private cK values;
		
		public Kna() {
			values = new cK();
		}
		
		public override bool HD(object key) {
			if (key is Knd) {
				return true;
			}
			return false;
		}
		
		public override object D(object key) {
			return values.HG(key);
		}
		
		public void S(Knd key, object value) {
			values.D(key, value);
		}
	}
}
