using System;
namespace i {
	/// <summary>
	/// Model that adapts the movement factor of a node by the angle between its consecutive forces.
	/// </summary>
	internal sealed class LOw : LBx {

		/// <summary>
		/// Factor for a positive cosine when the cosine keeps its sign.
		/// </summary>
		internal double E;

		/// <summary>
		/// Factor for a positive cosine when the cosine changes its sign.
		/// </summary>
		internal double Q;

		/// <summary>
		/// Factor for a non-positive cosine when the cosine keeps its sign.
		/// </summary>
		internal double d;

		/// <summary>
		/// Factor for a non-positive cosine when the cosine changes its sign.
		/// </summary>
		internal double bxa;

		private BU forces;

		/// <summary>
		/// Creates a new instance of <tt>LOw</tt> with default factors.
		/// </summary>
		internal LOw() : this(0.009000000000000001, 0.039, 0.01, 0.04) {
		}

		/// <summary>
		/// Creates a new instance of <tt>LOw</tt>.
		/// </summary>
		/// <param name="first">Defines the factor <see cref="F:i.LOw.Q">Q</see></param>
		/// <param name="second">Defines the factor <see cref="F:i.LOw.E">E</see></param>
		/// <param name="third">Defines the factor <see cref="F:i.LOw.bxa">bxa</see></param>
		/// <param name="fourth">Defines the factor <see cref="F:i.LOw.d">d</see></param>
		internal LOw(double first, double second, double third, double fourth) {
			forces = new BT();
			bxa = third;
			this.E = second;
			Q = first;
			d = fourth;
		}

		/// <summary>
		/// Fixed nodes (h9() equal to 1) always get a factor of 0. Otherwise the result is bounded
		/// by 1 through OL.wi.P and is never negative.
		/// </summary>
		public double QD(LNO node, LNg data) {
			if (node.h9() == 1.0) {
				return 0.0;
			}
			double val = K(node);
			double res = node.h6() + val;
			return System.Math.Max(0.0, OL.wi.P(res, 1.0, 877, 829));
		}

		/// <summary>
		/// Determines the change of the movement factor of the node.
		/// </summary>
		/// <param name="node">The node in question.</param>
		/// <returns>The value which is added to the current movement factor of the node.</returns>
		internal double K(LNO node) {
			LOw.YSL links = X(node);

			// Storing the new force shifts the old one into previous and recomputes the cosine, so
			// it must happen before the cosine is read.
			links.a(node.h7());
			double cosine = links.e();
			// The cosine from the step before is used as the reference. Matching signs select E or
			// d, while a sign change selects Q or bxa.
			double relForce = links.c();
			if(relForce*cosine >= 0) {
				if(cosine > 0) {
					// With the default E = 0.039, a cosine of 0.5 adds 0.0195 to the factor.
					return E*cosine;
				}
				return d*cosine;
			} else {
				if(cosine > 0) {
					return Q*cosine;
				}
				return bxa*cosine;
			}
		}
		
		/// <summary>
		/// Returns the force information of the node, creating it if necessary.
		/// </summary>
		/// <param name="node"> The node in question.</param>
		/// <returns>YSL object containing information about the preferred force and the last force of the node</returns>
		internal YSL X(LNO node) {
			// The state is created lazily on a node's first visit and kept per node for later
			// iterations.
			LOw.YSL ret = (LOw.YSL) forces.kM(node);
			if(ret == null) {
				ret = new LOw.YSL();
				forces.O(node, ret);
			}
			return ret;
		}

		/// <summary>
		/// Angular force.
		/// </summary>
		internal sealed class YSL {
			private LNM preferred;
			private LNM previous;
			private double cosine;
			private double lastCosine;

			/// <summary>
			/// Sets the preferred force and keeps the former one as the previous force.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName] public void a(LNB h) {
				// The old preferred force has to be copied out before it is overwritten, otherwise
				// previous would equal the new force.
				previous.ey(preferred.ex());
				previous.e0(preferred.ez());
				previous.e2(preferred.e1());
				preferred.ey(h.ex());
				preferred.e0(h.ez());
				preferred.e2(h.e1());
				g();
			}
			
			private void g() {
				lastCosine = cosine;
				double h = preferred.QL();
				double j = previous.QL();
				// A zero-length force on either side has no angle, so the cosine is reported as 0
				// and the neutral factors d or bxa apply.
				if (h == 0.0) {
					cosine = 0;
				} else if (j == 0.0) {
					cosine = 0;
				} else {
					cosine = (preferred.ex() * previous.ex() + preferred.ez() * previous.ez() + preferred.e1()*previous.e1()) / (h * j);
				}				
			}
			
			/// <returns>The cosine between the previous and the preferred force.</returns>
			[System.Runtime.CompilerServices.SpecialName] public double e() { return cosine; }
			
			/// <summary>
			/// c() and f() both return the cosine of the previous update.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName] public double c() { return lastCosine; }
			[System.Runtime.CompilerServices.SpecialName] public double f() { return lastCosine; }
			[System.Runtime.CompilerServices.SpecialName] public LNB b() { return previous; }
			[System.Runtime.CompilerServices.SpecialName] public LNB d() { return preferred; }

			public YSL() {
				preferred = new LNv();
				previous = new LNv();
			}
		}
	}
}
