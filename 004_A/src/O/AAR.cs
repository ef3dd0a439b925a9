/*
 * Pulls a node back toward z = 0. W writes −z·AxZ.n(context.h(), k) into res's z component and
 * leaves x and y as they were. The nested muP first does the same and then, when edge.gl() is
 * true, passes n to res.JM.
 */
namespace O {
	using hI = ic.YS;

	internal class AAR: oy {
		
		private int k = 1;

		public virtual AxA W(hM edge, oc context, AxD res) {
			AxA position = edge.gp();
			res.hx(-position.gj() * AxZ.n(context.h(), k));
			return res;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int b() {
			return k;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int direction) {
		   k = direction;
		}
		
		public sealed class muP: AAR {
			private double n = 1;

			[System.Runtime.CompilerServices.SpecialName]
			public double a() {
				return n;
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public void a(double force) {
				n = force;
			}

			public override AxA W(hM edge, oc context, AxD res) {
				base.W(edge, context, res);
				if(edge.gl()) {
					res.JM(n);
				}
				return res;
			}
		}
	}
}
