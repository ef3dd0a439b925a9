/*
 * Map-backed lookup that accepts only Dxy keys and returns whatever M stored for a key.
 */
namespace B
{
	internal sealed class Dxt : Uw {
		public Dxt() {
			this.map = new UM();
		}

		public override bool Jv(object a) {
			if(a is Dxy) {
				return true;
			}
			return false;
		}

		public override object m(object a) { 
			return this.map.JB(a);
		}
		
		public void M(Dxy a, object b) {
			this.map.T(a, b);
		}
		
		private UM map;
	}
}
