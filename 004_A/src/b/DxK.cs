/*
 * Map-backed lookup that accepts only Di keys and returns whatever h stored for a key.
 */
namespace B
{
	internal sealed class DxK : Uw {
		public DxK() {
			this.map = new UM();
		}

		public override bool Jv(object a) {
			if(a is Di) {
				return true;
			}
			return false;
		}

		public override object m(object a) { 
			return this.map.JB(a);
		}
		
		public void h(Di a, object b) {
			this.map.T(a, b);
		}
		
		private UM map;
	}
}
