/*
 * Adds a direction-dependent term to a node's energy; each node keeps its last two h7 movements in
 * a lazily created MovementState, and the signs of the current and previous angle values pick one
 * of four coefficients.
 */
namespace m {
	///<summary>
	/// Adjusts the energy of a node depending on whether its movement keeps or
	/// changes direction between steps.
	///</summary>
	internal sealed class eTN : eWU {
		internal double btn;
		internal double c;
		internal double N;
		internal double x;
		TH movements;

		internal eTN()
			: this(0.009000000000000001, 0.039, 0.01, 0.04) {
		}

		/// <summary>
		/// Argument order differs from field order: a goes to c, b to btn, d to x and e to N.
		/// </summary>
		internal eTN(double a, double b, double d, double e)
			: base() {
			movements = new TO();
			x = d;
			btn = b;
			c = a;
			N = e;
		}

		/// <summary>
		/// Nodes with h9() equal to 1.0 get 0; otherwise h6() plus w's term is capped at 1.0 by
		/// eTi.m and raised to at least 0, so results lie in [0, 1].
		/// </summary>
		public double RL(eeJ a, eeR b) {
			if (a.h9() == 1.0) {
				return 0.0;
			}
			double forceBalancingNode = w(a);
			double energy = a.h6() + forceBalancingNode;
			return System.Math.Max(0.0, eTi.m(energy, 1.0, '\u035C', '\u0360'));
		}

		internal double w(eeJ a) {
			eTN.MovementState state = p(a);
			state.Update(a.h7());
			double angle = state.Angle;
			double previousAngle = state.PreviousAngle;
			// Same sign, counting zero, uses btn or N; a sign flip uses c or x. With defaults,
			// angle 0.5 after 0.2 gives 0.039 * 0.5 = 0.0195.
			if (previousAngle * angle >= 0) {
				if (angle > 0) {
					return btn * angle;
				} else {
					return N * angle;
				}
			} else {
				if (angle > 0) {
					return c * angle;
				} else {
					return x * angle;
				}
			}
		}

		internal eTN.MovementState p(eeJ a) {
			eTN.MovementState state = (eTN.MovementState)this.movements.Pz(a);
			if (state == null) {
				state = new eTN.MovementState();
				this.movements.V(a, state);
			}
			return state;
		}

		internal sealed class MovementState {
			eei current;
			eei previous;
			double angle;
			double previousAngle;

			internal double PriorAngle {
				get {
					return previousAngle;
				}
			}

			internal eea PreviousMovement {
				get {
					return previous;
				}
			}

			internal eea CurrentMovement {
				get {
					return current;
				}
			}

			///<summary>
			/// Stores the next movement and keeps the current one as previous.
			///</summary>
			internal void Update(eea movement) {
				// previous must be copied before current is overwritten, otherwise both would hold
				// the new movement.
				this.previous.ey(current.ex());
				this.previous.e0(current.ez());
				this.previous.e2(current.e1());
				this.current.ey(movement.ex());
				this.current.e0(movement.ez());
				this.current.e2(movement.e1());
				ComputeAngle();
			}

			void ComputeAngle() {
				previousAngle = angle;
				double d1 = current.RW();
				double d2 = previous.RW();
				if (d1 == 0 || d2 == 0) {
					angle = 0;
				} else {
					angle = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (d1 * d2);
				}
			}

			internal double Angle {
				get {
					return angle;
				}
			}

			internal double PreviousAngle {
				get {
					return previousAngle;
				}
			}

			public MovementState() : base() {
				current = new eWT();
				previous = new eWT();
			}
		}
	}
}
