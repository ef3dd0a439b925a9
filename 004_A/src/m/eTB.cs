namespace m {
	///<summary>
	/// Pulls nodes toward the plane z = 0.
	///</summary>
	internal class eTB : eWL {

		public virtual eea gg(eeJ node, eeR context, eei f) {
			eea position = node.h0();
			// Only the z component is set: the force is -z scaled by eTW.T at the configured
			// level, so z = 0 feels no pull.
			f.e2(-position.e1() * eTW.T(context.h(), this.level));
			return f;
		}

		public virtual int Level {
			get {
				return level;
			}
			set {
				level = value;
			}
		}
		int level = 1;

		public eTB() {
		}

		/// <summary>
		/// Scales the force of the base action for nodes that are flagged accordingly.
		/// </summary>
		public sealed class RGA : eTB {

			public double attractionDamping {
				get {
					return damping;
				}
				set {
					damping = value;
				}
			}

			public override eea gg(eeJ node, eeR context, eei force) {
				base.gg(node, context, force);

				// Only flagged nodes are scaled; a damping of 1.0 leaves the force unchanged.
				if (node.hw()) {
					force.aa(this.damping);
				}
				return force;
			}

			double damping = 1.0;

			public RGA() {
			}
		}
	}
}
