/*
 * Lowers the overlap measured on a YJS structure built with the spacing. The first loop repeats
 * XJS.S, L on every structure entry and Relax until the overlap reaches zero. The second loop lets
 * a Merger join reported pairs and relaxes after each round that merged something. Both loops stop
 * on the QX abort check or once Relax runs out of time. The KDC created first is released by Q
 * after structure.R().
 */
namespace A {
	public class NQC : JG {
		private const double RelativeTolerance = 0.0001;
		internal const double P = 0.1;
		private long startTime;
		private int iterationCount;
		private bool stopped;
		private double spacing = 10d;
		private long maximumDuration = 9223372036854775807L;
		public NQC(YCE coreLayouter) : base(coreLayouter) {
		}
		public NQC() {
		}
		public static readonly object OC = "y.layout.organic.OrganicRemoveOverlapsStage.FIXED_NODE_DPKEY";
		public virtual long KF {
			get {
				return this.maximumDuration;
			}
			set {
				// Negative durations are clamped to 0. The default long.MaxValue means the time
				// check never ends a run.
				this.maximumDuration = System.Math.Max(0L, value);
			}
		}
		public virtual double ZRE {
			get {
				return this.spacing;
			}
			set {
				this.spacing = value;
			}
		}
		public override bool RF(FZE graph) {
			return true;
		}
		public override void PF(FZE graph) {
			if (this.AV != null) {
				this.AV.PF(graph);
			}
			this.startTime = MAC.T();
			this.stopped = false;
			this.iterationCount = 0;
			KDC hider = new KDC(graph);
			hider.J(graph.ZS());
			YJS structure = new YJS(graph, this.spacing);
			double overlap = double.MaxValue;
			QX abortHandler = QX.EE(graph);
			while (!abortHandler.O() && !this.stopped && overlap > 0d) {
				XJS.S(structure);
				for (int i = 0; i < structure.K(); i++) {
					structure.S(i).L();
				}
				overlap = this.Relax(structure);
			}
			bool merged = true;
			while (!abortHandler.O() && !this.stopped && merged) {
				XJS.S(structure);
				NQC.Merger merger = new NQC.Merger(structure);
				BY.P(structure.I(), merger);
				merged = merger.S();
				if (merged) {
					for (int i = 0; i < structure.K(); i++) {
						structure.S(i).L();
					}
					this.Relax(structure);
				}
			}
			structure.R();
			hider.Q();
		}
		private double Relax(YJS structure) {
			double overlap = structure.V();
			if (overlap == 0d) {
				return 0d;
			}
			// Starting at twice the overlap guarantees one pass. Passes continue only while each
			// cuts overlap by more than 0.01%: 1000 falling to 999.95 stops.
			double previousOverlap = 2d * overlap;
			IES elements = structure.P();
			while (overlap > 0d && previousOverlap - overlap > RelativeTolerance * previousOverlap) {
				this.iterationCount++;
				previousOverlap = overlap;
				for (int i = 0; i < elements.Count; i++) {
					OJS element = (OJS)elements.NS(i);
					// Entries whose R() is not positive (including NaN), or that S() already
					// flags, stay where they are.
					if (!(element.R() > 0d) || element.S()) {
						continue;
					}
					double sumX = 0d;
					double sumY = 0d;
					double weightSum = 0d;
					double maxY = double.MinValue;
					for (int j = 0; j < element.M(); j++) {
						GVS connection = element.S(j);
						OJS other = connection.S(element);
						double otherX = other.T();
						double otherY = other.L();
						if (other.V() && otherY > maxY) {
							maxY = otherY;
						}
						double dx = element.T() - otherX;
						double dy = element.L() - otherY;
						// Scales the offset so the neighbour's suggestion lies R() away from it
						// along the current direction; coincident centers give a zero factor, so
						// that neighbour suggests its own center.
						double length = System.Math.Sqrt(dx * dx + dy * dy);
						double factor = length > 0d ? connection.R() / length : 0d;
						double weight = connection.F();
						sumX += weight * (otherX + factor * dx);
						sumY += weight * (otherY + factor * dy);
						weightSum += weight;
					}
					element.L(sumX / weightSum);
					element.S(sumY / weightSum);
					for (int j = 0; j < element.M(); j++) {
						GVS connection = element.S(j);
						double previous = connection.T();
						double current = connection.V();
						double delta = current - previous;
						OJS other = connection.S(element);
						if (other.V() && current >= previous && current > 0d) {
							element.S(true);
						}
						// Adds each connection's change to the running total and also passes it to
						// connection.S() and connection.P().
						if (delta != 0d) {
							overlap += delta;
							connection.S().P(delta);
							connection.P().P(delta);
						}
					}
					if (element.R() >= element.I() && element.S()) {
						// maxY is the largest L() among V() neighbours, so the element is set 0.1
						// past it.
						element.T(maxY + P);
					}
				}
				// Reads the clock only every 1500 passes. The counter persists across Relax calls,
				// and an exceeded limit sets stopped, which ends both loops in PF.
				if (this.iterationCount == 1500) {
					this.iterationCount = 0;
					long elapsed = MAC.T() - this.startTime;
					if (elapsed > this.maximumDuration) {
						this.stopped = true;
						return overlap;
					}
				}
			}
			return overlap;
		}
		private class Merger : BY.HU {
			private readonly YJS structure;
			private bool merged;
			internal Merger(YJS structure) {
				this.structure = structure;
			}
			public virtual bool S() {
				return this.merged;
			}
			public virtual void V(object first, object second) {
				OJS a = (OJS)first;
				OJS b = (OJS)second;
				// Pairs where both entries are V() are never merged.
				if (a.V() && b.V()) {
					return;
				}
				this.structure.S(a, b);
				this.merged = true;
			}
		}
	}
}
