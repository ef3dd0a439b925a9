namespace A {
    /// <summary>
    /// Implements an edge layout with a list of points that also has a source and target point.
    /// </summary>
    public class PQE : NQE {
        private IES points;
        private RY sourcePoint;
        private RY targetPoint;
        /// <summary>
        /// Source and target points start as RY.L. The initial list capacity is 5.
        /// </summary>
        public PQE() {
            sourcePoint = RY.L;
            targetPoint = RY.L;
            points = new IES(5);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public PQE(NQE other) : this() {
            // The point list is new, so adding or removing points here doesn't change the list of
            // the other layout.
            int i = 0;
            while (i < other.T()) {
                points.M(other.R(i));
                i++;
            }
            sourcePoint = other.I;
            targetPoint = other.Z;
        }

        /// <summary>
        /// Returns the number of points.
        /// </summary>
        public virtual int T() {
            return points.Count;
        }

        /// <summary>
        /// Returns a point.
        /// </summary>
        public virtual RY R(int index) {
            return (RY) points.NS(index);
        }

        /// <summary>
        /// CQE.LP uses this to overwrite points in place when the target already has the same
        /// number of points.
        /// </summary>
        public virtual void K(int index, double x, double y) {
            points.SS(index, new RY(x, y));
        }

        public virtual void F(double x, double y) {
            points.M(new RY(x, y));
        }

        public virtual void V() {
            points.Clear();
        }

		virtual public RY I {
			get {
				return sourcePoint;
			}
			
			set {
				sourcePoint = value;
			}
			
		}

		virtual public RY Z {
			get {
				return targetPoint;
			}
			
			set {
				targetPoint = value;
			}
			
		}
	}
}
