/*
 * Runs a JQC pass set up with a minimum distance. When that pass moved nodes far relative to the
 * drawing's size, the recorded centers are scaled about their mean, written back to the graph, and
 * the pass is repeated. Centers and enlarged sizes sit in parallel arrays indexed like the node
 * array ER. VQC reads those arrays through its owner and turns each reported pair into an edge
 * weighted by the factor that would separate the two rectangles. AQC pairs a node index with its
 * rectangle.
 */
namespace A {
	public class IQC : EZE {
		private YCE coreLayouter;
		protected FZE JE;
		protected JJC BR;
		protected double[] PE;
		protected double[] LE;
		protected double[] NE;
		protected double[] I;
		protected KSE[] ER;
		private double minimumDistance;
		/// <summary>
		/// Uses the fixed seed 42, so runs repeat. The other constructor replaces a null JJC with a
		/// default one.
		/// </summary>
		public IQC(double minimumDistance) : this(new JJC(42L), minimumDistance) {
		}
		public IQC(JJC random, double minimumDistance) {
			if (random == null) {
				random = new JJC();
			}
			this.BR = random;
			this.minimumDistance = minimumDistance;
		}
		public virtual bool RF(FZE graph) {
			return this.coreLayouter == null || this.coreLayouter.RF(graph);
		}
		public virtual void PF(FZE graph) {
			if (this.coreLayouter != null) {
				this.coreLayouter.PF(graph);
			}
			// The core layouter has already run, so an XE below 1 ends here with the arrays
			// untouched.
			if (graph.XE < 1) {
				return;
			}
			this.JE = graph;
			this.ER = graph.VS();
			this.PE = new double[this.ER.Length];
			this.LE = new double[this.ER.Length];
			this.NE = new double[this.ER.Length];
			this.I = new double[this.ER.Length];
			double sumX = 0d;
			double sumY = 0d;
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			for (int i = this.ER.Length - 1; i >= 0; i--) {
				FQE bounds = graph.IC(this.ER[i]);
				// Adding the distance to each size raises the half-sum of two sizes by exactly
				// that distance.
				if (this.minimumDistance > 0d) {
					this.NE[i] = bounds.F + this.minimumDistance;
					this.I[i] = bounds.V + this.minimumDistance;
				} else {
					this.NE[i] = bounds.F;
					this.I[i] = bounds.V;
				}
				// R and K are the corner, and F and V are the size. The min/max checks below
				// therefore give the union box of all nodes.
				double centerX = bounds.R + bounds.F / 2d;
				double centerY = bounds.K + bounds.V / 2d;
				this.PE[i] = centerX;
				sumX += centerX;
				this.LE[i] = centerY;
				sumY += centerY;
				double halfWidth = 0.5 * bounds.F;
				double halfHeight = 0.5 * bounds.V;
				if (centerX + halfWidth > maxX) {
					maxX = centerX + halfWidth;
				}
				if (centerY + halfHeight > maxY) {
					maxY = centerY + halfHeight;
				}
				if (centerX - halfWidth < minX) {
					minX = centerX - halfWidth;
				}
				if (centerY - halfHeight < minY) {
					minY = centerY - halfHeight;
				}
			}
			double area = System.Math.Max((maxX - minX) * (maxY - minY), 1d);
			JQC remover = new JQC();
			remover.RI = this.minimumDistance;
			remover.DRE = false;
			remover.JRE = true;
			remover.MRE = IZC.L;
			// Limits the scaled retries to ten. The counter drops only when the ratio test passes.
			int remainingIterations = 10;
			bool repeat;
			do {
				remover.PF(graph);
				double meanSquaredShift = 0d;
				double maxSquaredShift = 0d;
				for (int i = this.ER.Length - 1; i >= 0; i--) {
					double dx = this.PE[i] - graph.YC(this.ER[i]);
					double dy = this.LE[i] - graph.OC(this.ER[i]);
					meanSquaredShift += dx * dx + dy * dy;
					maxSquaredShift = System.Math.Max(maxSquaredShift, dx * dx + dy * dy);
				}
				meanSquaredShift /= this.ER.Length;
				// Compares the root-mean-square shift with 2.5% of the box side. Area 10000 gives
				// 2.5, so an average shift of 5 gives ratio 2.
				double ratio = System.Math.Sqrt(meanSquaredShift) / (System.Math.Sqrt(area) * 0.025);
				repeat = false;
				if (ratio > 1.01 && remainingIterations-- > 0) {
					// When the minimum distance is zero or less, this test always passes.
					repeat = System.Math.Sqrt(maxSquaredShift) >= this.minimumDistance;
				}
				if (repeat) {
					double meanX = sumX / this.ER.Length;
					double meanY = sumY / this.ER.Length;
					sumX = sumY = 0d;
					// The growth factor rises with the ratio but is capped at 2. Ratio 2 gives
					// about 1.12, and ratio 361 or more gives exactly 2.
					double factor = System.Math.Min(2d, 1.05 + System.Math.Sqrt(ratio) * 0.05);
					area *= factor * factor;
					for (int i = this.ER.Length - 1; i >= 0; i--) {
						// Scales the recorded centers, not the remover's result, so the next pass
						// starts from an enlarged copy of the earlier layout. The sums are rebuilt
						// for the next mean.
						sumX += this.PE[i] = meanX + (this.PE[i] - meanX) * factor;
						sumY += this.LE[i] = meanY + (this.LE[i] - meanY) * factor;
						graph.LN(this.ER[i], this.PE[i], this.LE[i]);
					}
				}
			} while (repeat);
		}
		protected virtual void QRE() {
			int i = this.ER.Length - 1;
			while (true) {
				if (i < 0) {
					break;
				}
				this.PE[i] = this.JE.YC(this.ER[i]);
				this.LE[i] = this.JE.OC(this.ER[i]);
				i--;
			}
		}
		public virtual YCE AV {
			get {
				return this.coreLayouter;
			}
			set {
				this.coreLayouter = value;
			}
		}
		internal class VQC : BY.HU {
			internal zaldaNia.jalsaTro.Algorithms.Graph cgh;
			internal KSE[] cgi;
			internal MBE cgj;
			internal IEE T;
			internal XBE R;
			internal double K;
			private readonly IQC owner;
			internal VQC(IQC owner, zaldaNia.jalsaTro.Algorithms.Graph graph, KSE[] nodes, IEE nodeMap, XBE edgeMap) {
				this.owner = owner;
				this.cgj = new MBE();
				this.R = edgeMap;
				// Adds one AQC per node, from the last index down to 0, each holding the enlarged
				// rectangle around the recorded center.
				int i = this.owner.PE.Length - 1;
				while (true) {
					if (i < 0) {
						break;
					}
					AY bounds = new AY(this.owner.PE[i] - this.owner.NE[i] / 2d, this.owner.LE[i] - this.owner.I[i] / 2d, this.owner.NE[i], this.owner.I[i]);
					this.cgj.V(new IQC.AQC(i, bounds));
					i--;
				}
				this.cgi = nodes;
				this.T = nodeMap;
				this.cgh = graph;
			}
			public virtual void S() {
				int i = 0;
				QEE cell = this.cgj.LE;
				while (true) {
					if (cell == null) {
						break;
					}
					AY bounds = new AY(this.owner.PE[i] - this.owner.NE[i] / 2d, this.owner.LE[i] - this.owner.I[i] / 2d, this.owner.NE[i], this.owner.I[i]);
					((IQC.AQC)cell.K).P = bounds;
					i++;
					cell = cell.T();
				}
			}
			/// <summary>
			/// Resets K and every node value in T to 1 and removes all edges of cgh. BY.P then
			/// reports pairs to V, which creates the new edges.
			/// </summary>
			public virtual void L() {
				this.K = 1d;
				if (this.cgh.ES > 0) {
					for (YBE edges = this.cgh.ZS(); edges.O; edges.G()) {
						this.cgh.ME(edges.PE);
					}
				}
				for (int i = this.cgi.Length - 1; i >= 0; i--) {
					this.T.O(this.cgi[i], 1d);
				}
				BY.P(this.cgj, this);
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual double P() {
				return this.K;
			}
			public virtual void V(object first, object second) {
				IQC.AQC a = (IQC.AQC)first;
				IQC.AQC b = (IQC.AQC)second;
				ABE edge = this.cgh.ZE(this.cgi[a.S], this.cgi[b.S]);
				int source = a.S;
				int target = b.S;
				double dx = this.owner.PE[target] - this.owner.PE[source];
				double dy = this.owner.LE[target] - this.owner.LE[source];
				double sourceWidth = this.owner.NE[source];
				double sourceHeight = this.owner.I[source];
				double targetWidth = this.owner.NE[target];
				double targetHeight = this.owner.I[target];
				double distance = System.Math.Sqrt(dx * dx + dy * dy);
				double factor;
				if (distance == 0d) {
					// Coincident centers cannot be separated by scaling, so no spreading is recorded.
					factor = 1d;
				} else if (dx == 0d) {
					// Vertically aligned centers must move apart to half the height sum: heights
					// 10 and 20 at distance 5 give 30 / 10 = 3.
					factor = (sourceHeight + targetHeight) / (2d * distance);
				} else if (dy == 0d) {
					factor = (sourceWidth + targetWidth) / (2d * distance);
				} else {
					double slope = dy / dx;
					// The extent is the smaller of the horizontal gap the heights need along this
					// slope and half the width sum. With dx 4, dy 3 and all sizes 10, extent is
					// min(13.33, 10) = 10, giving 12.5 / 5 = 2.5.
					double extent = System.Math.Min(System.Math.Abs((sourceHeight + targetHeight) / (slope * 2d)), (sourceWidth + targetWidth) * 0.5);
					factor = System.Math.Sqrt(extent * extent + extent * extent * slope * slope) / distance;
				}
				// Each node keeps the largest factor among its pairs. Because L starts every node
				// at 1, factors below 1 leave it unchanged, although the edge in R still gets
				// them.
				if (this.T.D(this.cgi[source]) < factor) {
					this.T.O(this.cgi[source], factor);
				}
				if (this.T.D(this.cgi[target]) < factor) {
					this.T.O(this.cgi[target], factor);
				}
				if (factor > this.K) {
					this.K = factor;
				}
				this.R.O(edge, factor);
			}
		}
		internal class AQC : EY {
			internal int S;
			internal AY P;
			internal AQC(int index, AY bounds) {
				this.S = index;
				this.P = bounds;
			}
			public virtual AY U {
				get {
					return this.P;
				}
			}
		}
	}
}
