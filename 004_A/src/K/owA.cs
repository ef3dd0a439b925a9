using System;
namespace K
{
	public partial class owA : QS
	{
		public virtual int Repulsion
		{
			set
			{
				// Repulsion and Attraction each accept only 0, 1 or 2 and store the value as an
				// sbyte; cid selects the branch of the distance switch in v.
				if (value > 2)
				{
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				}
				if (value < 0)
				{
					throw new System.ArgumentException("Repulsion must lie within [0,2]");
				}
				cid = (sbyte)value;
			}

			get
			{
				return cid;
			}

		}

		public virtual int Attraction
		{
			set
			{
				if (value > 2)
				{
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				}
				if (value < 0)
				{
					throw new System.ArgumentException("Attraction must lie within [0,2]");
				}
				cic = (sbyte)value;
			}

			get
			{
				return cic;
			}

		}

		public static readonly System.Object chg = "SPHERE_OF_ACTION_NODES";
		public static readonly System.Object chh = "y.layout.organic.OrganicLayouter.FIXED_GROUP_NODES_DPKEY";
		public static readonly System.Object d = "OrganicLayouter.EDGE_LENGTH_DATA";
		private sbyte chi;
		private sbyte chj;
		private double F;
		private double chk;
		private double chl;
		private double A;
		/// <summary>
		/// Running sum of all node temperatures: R removes a node's old temperature and adds its
		/// new one, and bC loops while this exceeds its threshold.
		/// </summary>
		private double V;
		/// <summary>
		/// Running sum of squared node temperatures, which R keeps in step with V; W divides by it.
		/// </summary>
		private double chm;
		/// <summary>
		/// Running coordinate sums of the nodes: Y adds every move here, and k and W divide by the
		/// node count to get the centroid and the mean depth.
		/// </summary>
		private aeG chn;
		private double cho;
		private double S;
		private bool chp;
		private int chq;
		private kJ chr;
		private aei[] e;
		private int I;
		private aei[] chs;
		private Jn cht;
		private bool chu;
		private long N;
		private double chv;
		private double chw;
		private ot chx;
		private double H;
		private double X;
		private double[] chy;
		private double[] chz;
		private bool cia;
		private bool cib;
		private sbyte cic;
		private sbyte cid;
		private int cie;
		private Jf cif;
		private YA cig;
		private YA cih;
		private kB cii;
		private sbyte[] cij;
		private double cik;
		private double cil;
		private int cim;
		private int g;
		private int cin;
		private Ax cio;
		private double L;
		private int[] cip;
		private sbyte ciq;
		public virtual Ax GroupBoundsCalculator
		{
			set
			{
				cio = value;
			}

			get
			{
				return cio;
			}

		}

		public virtual double GroupNodeCompactness
		{
			set
			{
				if (value >= 0.0 && value <= 1.0)
				{
					L = value;
				}
				else
				{
					throw new System.ArgumentException(value + " not in [0,1]");
				}
			}

			get
			{
				return L;
			}

		}

		public virtual onA GroupNodePolicy
		{
			// Accepts only onA.c, onA.a and onA.y; any other value throws with its numeric value.
			// aeq.wV branches on this policy.
			set
			{
				if (value == onA.c)
				{
					ciq = (sbyte)value;
				}
				else if (value == onA.a)
				{
					ciq = (sbyte)value;
				}
				else if (value == onA.y)
				{
					ciq = (sbyte)value;
				}
				else
				{
					throw new System.ArgumentException(((sbyte)value).ToString());
				}
			}

			get
			{
				return (onA)ciq;
			}

		}

		public virtual double InitialTemperature
		{
			set
			{
				F = value;
			}

			get
			{
				return F;
			}

		}

		public virtual double FinalTemperature
		{
			set
			{
				chk = value;
			}

			get
			{
				return chk;
			}

		}

		public virtual bool ActivateDeterministicMode
		{
			set
			{
				cib = value;
			}

			get
			{
				return cib;
			}

		}

		public virtual bool ActivateTreeBeautifier
		{
			set
			{
				cia = value;
			}

			get
			{
				return cia;
			}

		}

		public virtual double GravityFactor
		{
			set
			{
				chv = value;
			}

			get
			{
				return chv;
			}

		}

		public virtual onS SphereOfAction
		{
			// A nonzero value also sets InitialPlacement to onx.a, so setting InitialPlacement
			// afterwards overrides that choice.
			set
			{
				chj = (sbyte)value;
				if (chj != 0)
				{
					InitialPlacement = onx.a;
				}
			}

			get
			{
				return (onS)chj;
			}

		}

		public virtual onx InitialPlacement
		{
			set
			{
				chi = (sbyte)value;
			}

			get
			{
				return (onx)chi;
			}

		}

		public virtual long MaximumDuration
		{
			set
			{
				N = value;
			}

			get
			{
				return N;
			}

		}

		public virtual double IterationFactor
		{
			set
			{
				S = value;
			}

			get
			{
				return S;
			}

		}

		public virtual int PreferredEdgeLength
		{
			set
			{
				A = value;
			}

			get
			{
				return YR.th(A);
			}

		}

		public virtual bool ObeyNodeSize
		{
			set
			{
				chp = value;
			}

			get
			{
				return chp;
			}

		}

		public override bool bG(kJ a)
		{
			return true;
		}

		public override void bC(kJ graph)
		{
			if (graph == null)
			{
				return;
			}
			chr = graph;
			bool grouped = Jf.fv(graph);
			ofY treeHelper = null;
			// Grouped graphs are prepared by ch and undone by UR in the outer finally; if ch
			// fails, the method returns before either finally block is entered. Other graphs are
			// prepared by M, with the tree helper's P run before it and its T run to undo it,
			// including on the early return when M fails.
			if (grouped)
			{
				if (!ch(graph))
				{
					return;
				}
			}
			else
			{
				treeHelper = new ofY(graph);
				if (ActivateTreeBeautifier)
				{
					treeHelper.P();
				}
				if (!M(graph, null))
				{
					if (ActivateTreeBeautifier)
					{
						treeHelper.T();
					}
					return;
				}
			}
			try
			{
				aeG force = new aeG();
				long iteration = 0L;
				// The iteration budget is S·n² + 20·n for n nodes in chs; S = 2 and n = 10 give
				// 2·100 + 200 = 400, which nQ.d then adjusts against 10000.
				long maxIterations = YR.tw(S * cP(chs.Length) + 20 * chs.Length);
				maxIterations = nQ.d(maxIterations, 10000L, 422, 417);
				// The loop ends once the summed temperature V drops to chk²·n or below; chk = 2
				// and n = 10 give a threshold of 40.
				double threshold = chk * chk * chs.Length;
				int countdown = cie;
				try
				{
					try
					{
						while (V > threshold && iteration < maxIterations)
						{
							aei node = cn((int)(iteration & int.MaxValue));
							// Every cie + 1 iterations, elapsed time chx.c() is checked against
							// MaximumDuration N. Exceeding it sets iteration to the cap, so the
							// loop ends after this step. The abort check may throw instead, which
							// ends the loop through the empty catch while Uv still runs.
							if (countdown-- == 0)
							{
								if (chx.c() > N)
								{
									iteration = maxIterations;
								}
								zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.k();
								countdown = cie;
							}
							// B must come first because it assigns the force rather than adding to
							// it, which clears the previous node's values. When chj is 1 and the
							// node is inactive, the force is zeroed instead, so the node gets no
							// jitter, gravity or depth pull.
							if (chj != 1 || node.O)
							{
								B(node, force);
								k(node, force);
								W(node, force);
							}
							else
							{
								force.t = force.W = force.U = 0.0;
							}
							// chu chooses the P/x pair or the J/n pair; J and n take the
							// Attraction and Repulsion exponents cic and cid.
							if (chu)
							{
								P(node, force);
								x(node, force);
							}
							else
							{
								J(cic, node, force);
								n(cid, node, force);
							}
							double length = YM.a(force.t * force.t + force.W * force.W + force.U * force.U, '\u0329', 770);
							// R must run before Y: it compares the new force with the previous one
							// stored on the node, and Y then overwrites that store and moves the
							// node by the updated temperature.
							R(node, force, length);
							Y(node, force, length);
							// Grouped layouts then update the node via cD and relax its radius
							// toward its target with cA.
							if (grouped)
							{
								cD(node);
								cA(node);
							}
							iteration++;
						}
					}
					catch (zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException)
					{
					}
				}
				finally
				{
					Uv();
				}
			}
			finally
			{
				if (grouped)
				{
					UR();
				}
				else if (ActivateTreeBeautifier)
				{
					treeHelper.T();
				}
			}
		}

		/// <summary>
		/// Shuffles chs in place, round by round. Step s uses slot last = count − 1 − s mod count,
		/// swaps in the node cht.AA(last + 1) picks from slots 0..last, and returns it. With count
		/// 4, steps 0 to 3 fill slots 3, 2, 1, 0. So when AA yields values below its argument, each
		/// round of count steps returns every node once.
		/// </summary>
		private aei cn(int step)
		{
			int count = chs.Length;
			int last = count - step % count - 1;
			int swapIndex = cht.AA(last + 1);
			aei picked = chs[swapIndex];
			chs[swapIndex] = chs[last];
			chs[last] = picked;
			return picked;
		}

		/// <summary>
		/// Adds repulsion from every node in e[0..I) whose J differs from this node's J, skipping
		/// coincident nodes. For exponents 0 to 2 the factor is X / (effective^(cid+1)·distance),
		/// which scales (dx, dy, dz). For example, cid 1, X = 8 and effective and distance both 2
		/// give 8/(2·2·2) = 1.
		/// </summary>
		private void v(aei node, aeG force)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			double forceZ = 0.0;
			for (int index = I - 1; index >= 0; index--)
			{
				aei other = e[index];
				if (other.J == node.J)
				{
					continue;
				}
				aei parent = other.S;
				double dx;
				double dy;
				double dz;
				// A node whose parent has cit 3 is placed at its parent's position plus its own.
				// It is skipped when that parent is this node or this node's parent.
				if (parent != null && parent.cit == 3)
				{
					if (parent == node || parent == node.S)
					{
						continue;
					}
					dx = node.cir - (parent.cir + other.cir);
					dy = node.D - (parent.D + other.D);
					dz = node.y - (parent.y + other.y);
				}
				else
				{
					dx = node.cir - other.cir;
					dy = node.D - other.D;
					dz = node.y - other.y;
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0.0)
				{
					continue;
				}
				double factor = 1;
				double distance = YM.a(distanceSquared, '\u0083', 168);
				double effective = distance;
				// With ObeyNodeSize, the gap left after subtracting both nodes' radii I, rather
				// than the centre distance, drives the strength.
				if (chp)
				{
					effective = YM.M(1.0E-6, distance - (node.I + other.I), '\u0309', 802);
				}
				switch (cid)
				{
					case 0:
					{
						factor = X / (effective * distance);
						break;
					}

					case 1:
					{
						factor = X / (effective * effective * distance);
						break;
					}

					case 2:
					{
						factor = X / (effective * effective * effective * distance);
						break;
					}

					default:
					{
						factor = X / (MS.t(effective, cid + 1, 'J', 'M') * distance);
						break;
					}

				}
				forceX += dx * factor;
				forceY += dy * factor;
				forceZ += dz * factor;
			}
			force.t += forceX;
			force.W += forceY;
			force.U += forceZ;
		}

		/// <summary>
		/// Works like v, but nodes with the same J are skipped only when cij is set, and the
		/// strength uses the exponent argument instead of cid.
		/// </summary>
		private void B(int exponent, aei node, aeG force)
		{
			double forceX = 0.0;
			double forceY = 0.0;
			double forceZ = 0.0;
			bool hasComponents = !(cij == null);
			for (int index = I - 1; index >= 0; index--)
			{
				aei other = e[index];
				if (hasComponents && other.J == node.J)
				{
					continue;
				}
				aei parent = other.S;
				double dx;
				double dy;
				double dz;
				if (parent != null && parent.cit == 3)
				{
					if (parent == node || parent == node.S)
					{
						continue;
					}
					dx = node.cir - (parent.cir + other.cir);
					dy = node.D - (parent.D + other.D);
					dz = node.y - (parent.y + other.y);
				}
				else
				{
					dx = node.cir - other.cir;
					dy = node.D - other.D;
					dz = node.y - other.y;
				}
				double distanceSquared = dx * dx + dy * dy + dz * dz;
				if (distanceSquared == 0.0)
				{
					continue;
				}
				double factor = 1;
				// With ObeyNodeSize, overlapping nodes (gap 0 or less) get factor X /
				// (1e-8·distance); for exponent 0 that push is 10⁸ times stronger than at gap 1.
				if (chp)
				{
					double distance = YM.a(distanceSquared, '\u0254', 639);
					double gap = distance - (node.I + other.I);
					if (gap > 0.0)
					{
						switch (exponent)
						{
							case 0:
							{
								factor = X / (gap * distance);
								break;
							}

							case 1:
							{
								factor = X / (gap * gap * distance);
								break;
							}

							case 2:
							{
								factor = X / (gap * gap * gap * distance);
								break;
							}

							default:
							{
								factor = X / (MS.t(gap, exponent + 1, '\u0273', '\u0274') * distance);
								break;
							}

						}
					}
					else
					{
						factor = X / (1.0E-8 * distance);
					}
				}
				else
				{
					// Without ObeyNodeSize the factor works on the squared distance d² directly.
					// Exponent 0 gives X/d², so (dx, dy, dz)·factor has length X/d; exponent 2
					// gives X/d⁴, a length of X/d³.
					switch (exponent)
					{
						case 0:
						{
							factor = X / distanceSquared;
							break;
						}

						case 1:
						{
							factor = X / (distanceSquared * YM.a(distanceSquared, '\u00BA', 145));
							break;
						}

						case 2:
						{
							factor = X / (distanceSquared * distanceSquared);
							break;
						}

						default:
						{
							factor = X / MS.t(distanceSquared, (exponent + 2) * 0.5, '\u03E8', '\u03EF');
							break;
						}

					}
				}
				forceX += dx * factor;
				forceY += dy * factor;
				forceZ += dz * factor;
			}
			force.t += forceX;
			force.W += forceY;
			force.U += forceZ;
		}

		/// <summary>
		/// Pulls the node's depth toward the mean depth, scaled by n/chm, so the pull grows as
		/// temperatures cool; mean 0, y = 5, n = 10 and chm = 50 add −5·10/50 = −1 to the depth
		/// force.
		/// </summary>
		private void W(aei node, aeG force)
		{
			double offset = chn.U / chs.Length - node.y;
			force.U += offset * chs.Length / chm;
		}

		/// <summary>
		/// Adds chw times the node's offset from the centroid; a zero chw skips the work.
		/// </summary>
		private void k(aei node, aeG force)
		{
			if (chw != 0.0)
			{
				double offsetX = chn.t / chs.Length - node.cir;
				double offsetY = chn.W / chs.Length - node.D;
				double offsetZ = chn.U / chs.Length - node.y;
				force.t += offsetX * chw;
				force.W += offsetY * chw;
				force.U += offsetZ * chw;
			}
		}

		/// <summary>
		/// Overwrites the force with a random vector in a cube of half-width 1e-4·(x + 2), such as
		/// ±3e-4 at temperature 1, so coincident or balanced nodes still move.
		/// </summary>
		private void B(aei node, aeG force)
		{
			double range = 1.0E-4 * (node.x + 2.0);
			if (range > 0.0)
			{
				force.t = cht.B(-range, range);
				force.W = cht.B(-range, range);
				force.U = cht.B(-range, range);
			}
		}

		private void cA(aei node)
		{
			if (node.A != 0.0)
			{
				double target = dC.X(node.M, node.A, 250, 241);
				if (target > 0.0)
				{
					int slowRate = 10;
					int fastRate = 4;
					if (node.I > target + 10.0)
					{
						node.I = ((fastRate - 1) * node.I + target) / fastRate;
					}
					else if (node.I < target - 10.0)
					{
						node.I = ((slowRate - 1) * node.I + target) / slowRate;
					}
				}
			}
		}

		/// <summary>
		/// Adapts temperature x from the cosine between this force (length c) and the previous one
		/// Y stored (length a.U). If it has the same sign as the previous cosine T, the step is
		/// 0.45·cosine, otherwise 0.15·cosine; x = 1, cosine 0.8 and T 0.5 give 1.36. V and chm are
		/// updated around the change.
		/// </summary>
		internal virtual void R(aei a, aeG b, double c)
		{
			if (c != 0.0)
			{
				if (a.U != 0.0)
				{
					double cosine = (b.t * a.F + b.W * a.Q + b.U * a.C) / (c * a.U);
					chm -= a.x * a.x;
					V -= a.x;
					if (a.T * cosine > 0.0)
					{
						a.x += cosine * 0.45;
					}
					else
					{
						a.x += cosine * 0.15;
					}
					if (a.x > cho)
					{
						a.x = cho;
					}
					else if (a.x < 0.1)
					{
						a.x = 0.1;
					}
					// Inactive nodes in sphere-of-action mode 1 cool by an extra factor 1 −
					// 0.066·(cis + 1), which is 0.934 for cis 0.
					if (chj == 1 && !a.O)
					{
						a.x *= 1.0 - 0.066 * (a.cis + 1);
					}
					V += a.x;
					chm += a.x * a.x;
					a.T = cosine;
				}
			}
		}

		/// <summary>
		/// Moves the node by force·(x / c), a step of length x when c is the force length. It adds
		/// the same move to chn so the centroid sums stay current, and keeps c and the force for
		/// R's next comparison. A zero c changes nothing.
		/// </summary>
		internal virtual void Y(aei a, aeG b, double c)
		{
			if (c > 0.0)
			{
				double scale = a.x / c;
				double moveX = b.t * scale;
				a.cir += moveX;
				chn.t += moveX;
				double moveY = b.W * scale;
				a.D += moveY;
				chn.W += moveY;
				double moveZ = b.U * scale;
				a.y += moveZ;
				chn.U += moveZ;
				a.U = c;
				a.F = b.t;
				a.Q = b.W;
				a.C = b.U;
			}
		}

		public virtual void UY()
		{
			chr = null;
			e = null;
			chs = null;
			chz = null;
			chy = null;
		}

		internal sealed class aei
		{
			public readonly YM t;

			public double F;

			public double Q;

			public double C;

			public double U;

			public int J;

			public double x;

			public double cir;

			public double D;

			public double y;

			public double I;

			public double T;

			public readonly bool O;

			public int cis;

			public sbyte cit;

			public aei S;

			public double M;

			public double A;

			/// <summary>
			/// U starts at 0.0001 rather than 0, so R can form a cosine on the first step; because
			/// F, Q and C are still zero, that cosine is 0.
			/// </summary>
			internal aei(YM node, double temperature, bool active, double edgeLength, int nodeCount, Jn random, kJ graph, sbyte placement)
			{
				t = node;
				U = 0.0001;
				O = active;
				x = temperature;
				T = 1.0;
				// The radius is a quarter of graph.Un plus graph.UU for this node.
				I = (graph.Un(node) + graph.UU(node)) / 4.0;
				M = edgeLength;
				// Placement 1 starts at the origin, and 0 scatters nodes in a cube of half-width
				// 0.45·edgeLength·YM.a(nodeCount). Any other value keeps the node's x and y from
				// the graph and gives a random depth within ±0.3·edgeLength to active nodes only.
				switch (placement)
				{
					case 1:
					{
						cir = D = y = 0.0;
						break;
					}

					case 0:
					{
						double spread = 0.45 * edgeLength * YM.a(nodeCount, '\u00FE', 213);
						cir = random.B(-spread, spread);
						D = random.B(-spread, spread);
						y = random.B(-spread, spread);
						break;
					}

					default:
					{
						cir = graph.x(node).F;
						D = graph.x(node).a_;
						if (O)
						{
							y = random.B(-edgeLength * 0.3, edgeLength * 0.3);
						}
						else
						{
							y = 0.0;
						}
						break;
					}

				}
			}
		}

		private static int cP(int a)
		{
			return a * a;
		}

		private static double cb(double a)
		{
			return a * a;
		}

		/// <summary>
		/// A force vector reused across iterations; t, W and U are added to cir, D and y.
		/// </summary>
		internal sealed class aeG
		{
			public double t;

			public double W;

			public double U;
		}

		private sealed class aeq : EB
		{
			private readonly owA owner;

			/// <summary>
			/// With no graph or no inner stage H there is nothing to check, so it reports true.
			/// </summary>
			public override bool wt(kJ graph)
			{
				if (graph == null || H == null)
				{
					return true;
				}
				return H.wt(graph);
			}

			public override void wV(kJ graph)
			{
				if (H == null)
				{
					return;
				}
				if (!Jf.fv(graph))
				{
					H.wV(graph);
					return;
				}
				// Policy a and unlisted values just run H. Policy c wraps H in hR with the group
				// bounds calculator. Policy y runs H with chh mapping each node to
				// grouping.u(node).
				switch (owner.GroupNodePolicy)
				{
					case onA.a:
					{
						this.H.wV(graph);
						return;
					}

					case onA.c:
					{
						hR stage = new hR(this.H);
						stage.n = new okh.alS(owner.GroupBoundsCalculator);
						stage.wV(graph);
						return;
					}

					default:
					{
						this.H.wV(graph);
						return;
					}

					case onA.y:
					{
						YB fixedNodes = null;
						// The map is built, and later removed, only when no chh provider is
						// registered; an existing provider is used and left in place.
						if (graph.py(owA.chh) == null)
						{
							fixedNodes = graph.wx();
							graph.u(owA.chh, fixedNodes);
							Jf grouping = new Jf(graph);
							oB cell = ((oM)grouping.k(grouping.A)).J;
							while (cell != null)
							{
								YM node = (YM)cell.C;
								fixedNodes.X(node, grouping.u(node));
								cell = cell.P();
							}
							grouping.k();
						}
						this.H.wV(graph);
						if (fixedNodes != null)
						{
							graph.cn(owA.chh);
							graph.cR(fixedNodes);
							fixedNodes = null;
						}
						return;
					}

				}
			}

			internal aeq(owA a)
			{
				owner = a;
			}
		}

		private sealed class aej : AA
		{

			public aej()
			{
			}

			/// <summary>
			/// When h.o is set, the result is an ol.GN built from the four values of b.ph(c);
			/// otherwise the base result is returned.
			/// </summary>
			public override ol C(kJ b, YM c, YJ h)
			{
				if (!h.o)
				{
					return base.C(b, c, h);
				}
				ER bounds = b.ph(c);
				return new ol.GN(bounds.A, bounds.H, bounds.c, bounds.U);
			}
		}
	}
}
