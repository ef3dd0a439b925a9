/*
 * Computes a multilevel force-directed layout. q builds nested levels, each a prefix of one node
 * order, and the last level holds cih nodes. MI places that coarsest level with On and relaxes it
 * with s. For each finer level, MI then seeds every newly added node from three placed nodes,
 * through j and R or through a plain average, and relaxes the whole level again. Node state lives
 * in parallel arrays indexed by node.Y. G(graph) sets up these arrays and G() drops them, so MI
 * must call G(graph) before G(). Coordinates are written back to the graph only at the end.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace K
{
	/// <summary>
	/// Multilevel force-directed layouter that places the nodes level by level,
	/// from the coarsest to the finest, and refines their positions with local forces.
	/// </summary>
	public partial class eUZ : RS
	{
		private int Y;
		/// <summary>
		/// Step length per node. Each move is scaled to this length, and EK changes it from one
		/// round to the next.
		/// </summary>
		private double[] cic;
		/// <summary>
		/// Force magnitude from the previous round, copied from N. While it is zero, EK makes no
		/// adjustment.
		/// </summary>
		private double[] O;
		private double[] N;
		/// <summary>
		/// Pending x move (y in L). It holds the raw force first and is then scaled to the step
		/// length.
		/// </summary>
		private double[] A;
		private double[] L;
		/// <summary>
		/// Raw force of the previous round (x in W, y in cid). EK compares it with the new force.
		/// </summary>
		private double[] W;
		private double[] cid;
		/// <summary>
		/// Previous cosine between two consecutive forces. It starts at 1.
		/// </summary>
		private double[] cie;
		/// <summary>
		/// Node coordinates (x in Z, y in tG), indexed by node.Y.
		/// </summary>
		private double[] Z;
		private double[] tG;
		private double J;
		private int H;
		/// <summary>
		/// Node count per level. The nodes of level L are the first I[L] entries of cij, so each
		/// finer level extends the coarser one.
		/// </summary>
		private int[] I;
		private BW[] cij;
		private eUZ.eWS cik;
		/// <summary>
		/// Deepest level each node reaches, indexed by node.Y.
		/// </summary>
		private int[] B;
		/// <summary>
		/// Three reference nodes used to seed a new node. Their multipliers are in cim.
		/// </summary>
		private BW[] cil;
		private int[] cim;
		private CQ X;
		private BW[] cin;
		private double cio;
		/// <summary>
		/// Neighbourhood size per level. U reads this many entries of a node's list.
		/// </summary>
		private int[] cip;
		private eUZ.eWJ[][] ciq;
		private QX cir;
		private double cit;
		private double ciu;
		private int[] Q;
		private int[] M;
		private double[][] civ;
		private int[] ciw;
		private double[] tt;
		private double[] tx;
		private RQ cix;
		private int ciy;
		private bool cja;
		private bool cjb;
		/// <summary>
		/// Preferred edge length. MI enlarges it for one run when cjb is set.
		/// </summary>
		private int cif = 40;
		private int cig = 15;
		/// <summary>
		/// Size of the coarsest level, passed to q.
		/// </summary>
		private int cih = 3;
		private int cii = 10;
		/// <summary>
		/// Round count on the finest level, where s uses the other force.
		/// </summary>
		private int S = 25;
		private double cis = 2d;
		private bool ciz = true;

		public eUZ()
		{
			// J is cif squared. G(graph) recomputes it, because the t setter or MI may change cif.
			J = cif * cif;
			// civ holds the pairwise values of six candidate points and ciw the best triple. tt
			// and tx hold the candidate coordinates. The size is six because j fills three pairs
			// of slots.
			civ = new double[6][];
			for (int i = 0; i < civ.Length; i++)
			{
				civ[i] = new double[6];
			}

			ciw = new int[3];
			tt = new double[6];
			tx = new double[6];
		}

		public override bool MQ(CQ graph)
		{
			return graph != null;
		}

		public virtual int e
		{
			get
			{
				return cii;
			}

			set
			{
				cii = value;
			}
		}

		public virtual int b
		{
			get
			{
				return S;
			}

			set
			{
				S = value;
			}
		}

		public virtual int t
		{
			get
			{
				return cif;
			}

			set
			{
				cif = value;
			}
		}

		public virtual int y
		{
			get
			{
				return cig;
			}

			set
			{
				cig = value;
			}
		}

		public override void MI(CQ graph)
		{
			// With fewer than two nodes, only FI.q runs. With exactly two, the first node goes to
			// (0, 0) and the second to (0, cif), in the same argument order as the final
			// write-back.
			if (graph != null && ((zaldaNia.jalsaTro.Algorithms.Graph)graph).A >= 2)
			{
				if (((zaldaNia.jalsaTro.Algorithms.Graph)graph).A == 2)
				{
					FI.q(graph, true);
					Bp enumerator = graph.vS();
					BW d = enumerator.m;
					graph.x(d, 0, 0);
					enumerator.Q();
					if (cjb)
					{
						// With cjb set, half of each node's EE value is added. For cif 40 and EE
						// values 20 and 30, the second node lands at 65.
						graph.x(enumerator.m, 0, cif + graph.EE(enumerator.m) / 2d + graph.EE(d) / 2d);
					}
					else
					{
						graph.x(enumerator.m, 0, cif);
					}

					return;
				}

				cin = graph.vW();
				int originalLength = cif;
				if (cjb)
				{
					cio = 0;
					// cio is the average of (EV + EE) / 4 over all nodes. Adding twice cio to cif
					// spaces nodes by their size: values of 30 and 30 give cio 15 and raise cif
					// from 40 to 70.
					for (int k = cin.Length - 1; k >= 0; k--)
					{
						BW node = cin[k];
						cio += (graph.EV(node) + graph.EE(node)) / 4d;
					}

					cio /= cin.Length;
					cif = (int)(cif + 2 * cio);
				}

				// G(graph) reads cin, so cin must be set first.
				G(graph);
				int level = H - 1;
				On();
				for (int i = cii - 1; i > 0; i--)
				{
					s(level, false);
				}

				for (level = H - 2; level >= 0; level--)
				{
					int amount = I[level];
					double stepSize;
					// Coarser levels start with larger steps: cig times 4^(level-1) times (1 + cif
					// / 80), using integer division. With cig 15 and cif 40, level 2 gives 60 and
					// level 0 gives 7.5.
					if (level > 0)
					{
						stepSize = cig * (1 << (level - 1) * 2) * (1 + cif / 80);
					}
					else
					{
						stepSize = cig * 0.5f * (1 + cif / 80);
					}

					for (int i = amount - 1; i >= 0; i--)
					{
						cic[cij[i].Y] = stepSize;
					}

					// Only positions I[level + 1] through amount - 1 are new on this level,
					// because the coarser level's nodes form the prefix of cij.
					for (int i = I[level + 1]; i < amount; i++)
					{
						BW node = cij[i];
						int nIndex = node.Y;
						// The three reference nodes are read from cil after En(node) has run.
						En(node);
						int index1 = cil[0].Y;
						int index2 = cil[1].Y;
						int index3 = cil[2].Y;
						if (!ciz)
						{
							Z[nIndex] = (Z[index1] + Z[index2] + Z[index3]) / 3;
							tG[nIndex] = (tG[index1] + tG[index2] + tG[index3]) / 3;
						}
						else
						{
							// Each call turns two reference circles into a pair of tt/tx slots
							// (0-1, 2-3, 4-5). R then takes the centroid of the tightest three of
							// these six points.
							j(0, 1, 0);
							j(0, 2, 2);
							j(1, 2, 4);
							R(nIndex);
						}

						// Two refinement moves that use only the three reference nodes, with the
						// same step update as s.
						for (int h = 2; h > 0; h--)
						{
							this.m(node, 3);
							EK(node);
							W[nIndex] = A[nIndex];
							cid[nIndex] = L[nIndex];
							O[nIndex] = N[nIndex];
							A[nIndex] *= cic[nIndex];
							L[nIndex] *= cic[nIndex];
							// Dividing by the force magnitude makes the move exactly one step long
							// in the force's direction. A zero force leaves A and L at zero.
							if (N[nIndex] != 0)
							{
								A[nIndex] /= N[nIndex];
								L[nIndex] /= N[nIndex];
							}

							Z[nIndex] += A[nIndex];
							tG[nIndex] += L[nIndex];
						}
					}

					if (level >= 1)
					{
						// Coarser levels get more rounds, (cii - 1)(1 + level²). With cii 10,
						// level 2 gets 45 rounds.
						for (int i = (cii - 1) * (1 + level * level); i > 0; i--)
						{
							s(level, false);
						}
					}
					else
					{
						// The finest level uses the force from i instead of U, for S - 1 rounds.
						for (int i = S - 1; i > 0; i--)
						{
							s(level, true);
						}
					}
				}

				if (cjb)
				{
					// Restores the caller's cif so the enlargement does not carry over to later
					// runs.
					cif = originalLength;
				}

				for (int i = Y - 1; i >= 0; i--)
				{
					graph.x(cin[i], Z[i], tG[i]);
				}

				G();
			}
			else if (graph != null)
			{
				FI.q(graph, true);
			}
		}

		/// <summary>
		/// Resets all allocated resources and releases all allocated memory.
		/// </summary>
		private void G()
		{
			cin = null;
			cix = null;
			Q = null;
			M = null;
			A = null;
			L = null;
			cic = null;
			O = null;
			N = null;
			W = null;
			cid = null;
			cie = null;
			Z = null;
			tG = null;
			cip = null;
			ciq = null;
			cil = null;
			cim = null;
			I = null;
			cij = null;
			B = null;
		}

		/// <summary>
		/// Places the node at the center of the smallest triangle
		/// formed by three of the six candidate points.
		/// </summary>
		/// <param name="index">the index of the node to place</param>
		private void R(int index)
		{
			// Compares all 20 triples of the six points by the sum of their pairwise values in
			// civ. Because the test is strict <, the first minimal triple wins a tie.
			double weight = double.MaxValue;
			for (int first = 0; first < 6; first++)
			{
				for (int i = first + 1; i < 6; i++)
				{
					civ[first][i] = civ[i][first] = eCR.eaO.G((tt[first] - tt[i]) * (tt[first] - tt[i]) + (tx[first] - tx[i]) * (tx[first] - tx[i]), 'Ŕ', 316);
				}
			}

			for (int first = 0; first < 6; first++)
			{
				for (int i = first + 1; i < 6; i++)
				{
					for (int i3 = i + 1; i3 < 6; i3++)
					{
						double perimeter = civ[first][i] + civ[first][i3] + civ[i][i3];
						if (perimeter < weight)
						{
							weight = perimeter;
							ciw[0] = first;
							ciw[1] = i;
							ciw[2] = i3;
						}
					}
				}
			}

			Z[index] = (tt[ciw[0]] + tt[ciw[1]] + tt[ciw[2]]) / 3;
			tG[index] = (tx[ciw[0]] + tx[ciw[1]] + tx[ciw[2]]) / 3;
		}

		/// <summary>
		/// Fills slots i2 and i2 + 1 of tt/tx from circles around reference nodes i5 and i1, with
		/// radii cim times cif / 2. a is the offset from the first centre along the centre line and
		/// b the offset across it. For r1 = r2 = 20 and d = 30, a is 15 and aa is 175, which gives
		/// two mirrored points.
		/// </summary>
		private void j(int i5, int i1, int i2)
		{
			int i7 = cil[i5].Y;
			int i8 = cil[i1].Y;
			double dX = Z[i8] - Z[i7];
			double dY = tG[i8] - tG[i7];
			double r1 = cim[i5] * cif * 0.5f;
			double r2 = cim[i1] * cif * 0.5f;
			double d = eCR.eaO.G(dX * dX + dY * dY, 'Y', 49);
			if (d > 0)
			{
				double a = (r2 * r2 - r1 * r1 - d * d) / (-2 * d);
				double aa = r1 * r1 - a * a;
				if (aa > 0)
				{
					double b = eCR.eaO.G(aa, 'A', 41);
					tt[i2] = Z[i7] + (dX * a + dY * b) / d;
					tx[i2] = tG[i7] + (dY * a - dX * b) / d;
					tt[++i2] = Z[i7] + (dX * a - dY * b) / d;
					tx[i2] = tG[i7] + (dY * a + dX * b) / d;
				}
				else
				{
					// If the circles do not cross, both slots get one point on the centre line at
					// ratio times the centre offset. Separate circles with r1 = r2 = 10 and d = 30
					// give ratio 0.5, the midpoint. When the first circle holds the second, as
					// with r1 50, r2 10 and d 20, the ratio is 2.
					double ratio;
					if (r1 > r2 + d)
					{
						ratio = (r1 + r2 + d) / (2 * d);
					}
					else if (r2 > r1 + d)
					{
						ratio = (-r1 + (d - r2)) / (2 * d);
					}
					else
					{
						ratio = (r1 + (d - r2)) / (2 * d);
					}

					tt[i2] = tt[1 + i2] = Z[i7] + dX * ratio;
					tx[i2] = tx[1 + i2] = tG[i7] + dY * ratio;
				}
			}
			else
			{
				// Coincident centres give both slots the first centre.
				tt[i2] = tt[1 + i2] = Z[i7];
				tx[i2] = tx[1 + i2] = tG[i7];
			}
		}

		/// <summary>
		/// Recalculates the positions of the nodes for the current level.
		/// </summary>
		/// <param name="level">the current level</param>
		/// <param name="adjustForce">selects the force computation to use</param>
		private void s(int level, bool adjustForce)
		{
			// Computes every node's move first and applies all moves afterwards. This way each
			// force in a round uses the positions from before that round.
			int amount = I[level];
			for (int i = 0; i < amount; i++)
			{
				if (adjustForce)
				{
					this.i(cij[i], level);
				}
				else
				{
					U(cij[i], level);
				}

				// EK must run before W, cid and O are overwritten, because it compares the new
				// force with the previous one.
				EK(cij[i]);
				int node1Index = cij[i].Y;
				W[node1Index] = A[node1Index];
				cid[node1Index] = L[node1Index];
				O[node1Index] = N[node1Index];
				A[node1Index] *= cic[node1Index];
				L[node1Index] *= cic[node1Index];
				if (N[node1Index] != 0)
				{
					A[node1Index] = A[node1Index] / N[node1Index];
					L[node1Index] = L[node1Index] / N[node1Index];
				}
			}

			for (int i = 0; i < amount; i++)
			{
				int node1Index = cij[i].Y;
				Z[node1Index] += A[node1Index];
				tG[node1Index] += L[node1Index];
			}
		}

		/// <summary>
		/// Positions the nodes of the coarsest level on a circle
		/// and centers them.
		/// </summary>
		private void On()
		{
			int amountOfRepulsiveForces = H - 1;
			int amount = I[amountOfRepulsiveForces];
			double xPlacer = 0;
			double yPlacer = 0;
			// cif / 4 uses integer division, so cif 40 with H 3 gives a radius of 8 × 10 = 80. The
			// first cih nodes of cij are set at angle i·2π/cih times this radius.
			double radius = (1 << H) * (cif / 4);
			for (int i = 0; i < cih; i++)
			{
				BW q2 = cij[i];
				Z[q2.Y] = eBh.x(i * 3.141592653589793 * 2 / cih, 200, '\u0085') * radius;
				tG[q2.Y] = eCR.eaO.G(i * 3.141592653589793 * 2 / cih, '͈', 801) * radius;
				En(q2);
			}

			// Shifts the whole coarsest level so that its mean lies at the origin.
			for (int i = 0; i < amount; i++)
			{
				xPlacer += Z[cij[i].Y];
				yPlacer += tG[cij[i].Y];
			}

			xPlacer /= amount;
			yPlacer /= amount;
			for (int i = 0; i < amount; i++)
			{
				Z[cij[i].Y] = Z[cij[i].Y] - xPlacer;
				tG[cij[i].Y] = tG[cij[i].Y] - yPlacer;
			}
		}

		/// <summary>
		/// Initializes the data structures for the given graph.
		/// </summary>
		/// <param name="graph">the graph to lay out</param>
		private void G(CQ graph)
		{
			X = graph;
			// When cja is set, cir is built with the fixed argument 42.
			if (cja)
			{
				cir = new QX(42L);
			}
			else
			{
				cir = new QX();
			}

			FI.q(graph, true);
			Y = graph.J;
			ciy = 0;
			cix = new RQ(Y + 1);
			Q = new int[Y];
			M = new int[Y];
			cil = new BW[3];
			cim = new int[3];
			// J is the squared preferred length used by m and U. It is recomputed here because MI
			// may have enlarged cif.
			J = cif * cif;
			cit = J * cif / (2 * cis);
			ciu = 1.0 / (2 * cis * cif);
			cih = eIC.egM.J(Y, cih, 242, 145);
			cik = q(graph, cih);
			H = cik.n;
			I = cik.t;
			cij = cik.cjd;
			B = cik.P;
			cic = new double[Y];
			O = new double[Y];
			N = new double[Y];
			A = new double[Y];
			L = new double[Y];
			W = new double[Y];
			cid = new double[Y];
			cie = new double[Y];
			Z = new double[Y];
			tG = new double[Y];
			// OO needs H and I, so it must run after q.
			OO();
			ciq = (eUZ.eWJ[][])(object)Bv.t(typeof(eUZ.eWJ), Y, H);
			// Z and tG are indexed by node.Y everywhere else, so this loop relies on cin[i].Y
			// being i.
			for (int i = 0; i < Y; i++)
			{
				cic[i] = cig;
				cie[i] = 1;
				W[i] = 0;
				cid[i] = 0;
				A[i] = 0;
				L[i] = 0;
				Z[i] = graph.n(cin[i]);
				tG[i] = graph.R(cin[i]);
			}
		}

		/// <summary>
		/// Computes the forces on a node caused by the already placed nodes.
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="fromLevel">the number of placed nodes to consider</param>
		private void m(BW node, int fromLevel)
		{
			// Sums the pulls of the first fromLevel nodes of cil, with d as the squared distance.
			// The numerator d / (cim² J) - 1 is zero when the distance equals cim times cif and
			// changes sign there, so nodes too far and too close are pushed in opposite
			// directions.
			int nIndex = node.Y;
			double xPlacer = Z[nIndex];
			double yPlacer = tG[nIndex];
			double queckx = 0;
			double quecky = 0;
			int lvl = fromLevel - 1;
			for (; lvl >= 0; lvl--)
			{
				int i7 = cil[lvl].Y;
				double dX = Z[i7] - xPlacer;
				double dY = tG[i7] - yPlacer;
				double d = dX * dX + dY * dY;
				if (d > 0)
				{
					double radius = cim[lvl] * cim[lvl];
					double e = (d / (radius * J) - 1) / (eCR.eaO.G(d, 'ϭ', 901) * cim[lvl]);
					queckx += e * dX;
					quecky += e * dY;
				}
			}

			A[nIndex] = queckx;
			L[nIndex] = quecky;
			// N keeps the magnitude that EK and the move scaling divide by.
			N[nIndex] = System.Math.Sqrt(queckx * queckx + quecky * quecky);
		}

		/// <summary>
		/// Computes the forces on a node caused by its neighbourhood.
		/// </summary>
		/// <param name="node">the node</param>
		/// <param name="level">the level</param>
		private void U(BW node, int level)
		{
			// Uses the same force law as m, over the first cip[level] entries of the node's list
			// for this level. Each entry's weight takes the place of cim.
			int nIndex = node.Y;
			BW[] coneAdjacentNodes = ciq[nIndex][level].I;
			int[] coneWeights = ciq[nIndex][level].cjc;
			double queckx = 0;
			double quecky = 0;
			int coneDegree = cip[level] - 1;
			for (; coneDegree >= 0; coneDegree--)
			{
				int iIndex = coneAdjacentNodes[coneDegree].Y;
				int eWeight = coneWeights[coneDegree];
				if (eWeight == 0)
				{
					continue;
				}

				double dX = Z[iIndex] - Z[nIndex];
				double dY = tG[iIndex] - tG[nIndex];
				double d = dX * dX + dY * dY;
				// Coincident nodes get an offset from cir.K(-0.5, 0.5) and a d of 0.01, so d is
				// not zero and the pair has a direction.
				if (d == 0)
				{
					dX = cir.K(-0.5, 0.5);
					dY = cir.K(-0.5, 0.5);
					d = 0.01;
				}

				double eWeightSquare = eWeight * eWeight;
				double e = (d / (eWeightSquare * J) - 1) / (eCR.eaO.G(d, 'Ϻ', 914) * eWeight);
				queckx += dX * e;
				quecky += dY * e;
			}

			A[nIndex] = queckx;
			L[nIndex] = quecky;
			N[nIndex] = System.Math.Sqrt(queckx * queckx + quecky * quecky);
		}

		/// <summary>
		/// Calculates the node's step size.
		/// </summary>
		/// <param name="node">the node</param>
		private void EK(BW node)
		{
			// tK is the dot product of the new force (A, L) and the previous force (W, cid),
			// divided by both magnitudes, so it is the cosine between them. If tK has the same
			// sign as the previous cosine in cie, the step changes by 0.45·tK, otherwise by
			// 0.15·tK. Two aligned forces (tK 1) grow the step by 0.45.
			int nIndex = node.Y;
			double step = cic[nIndex];
			double lastValue = O[nIndex];
			double value = N[nIndex];
			if (value != 0)
			{
				// O stays zero until a round has stored a magnitude, so the first round leaves the
				// step unchanged.
				if (lastValue != 0)
				{
					double dQ = A[nIndex] * W[nIndex] + L[nIndex] * cid[nIndex];
					double tK = dQ / (value * lastValue);
					if (cie[nIndex] * tK > 0)
					{
						step += tK * 0.45;
					}
					else
					{
						step += tK * 0.15;
					}

					cie[nIndex] = tK;
					cic[nIndex] = step;
				}
			}
		}

		/// <summary>
		/// Defines the neighbourhood size for each level.
		/// </summary>
		private void OO()
		{
			// newSize is the first level with at most 100 nodes (I² ≤ 10000). If no level
			// qualifies, it stays 0 and every level takes the second branch.
			double defaultSize = 10000;
			int newSize = 0;
			// maxSize is twice X.X, but at least 10000.
			double maxSize = X.X * 2;
			if (maxSize < defaultSize)
			{
				maxSize = defaultSize;
			}

			for (int i = 0; i < H; i++)
			{
				if ((double)I[i] * (double)I[i] - defaultSize <= 0)
				{
					newSize = i;
					break;
				}
			}

			cip = new int[H];
			for (int i = 0; i < H; i++)
			{
				if (i < newSize)
				{
					// Larger levels scale V(i, 0, 2, 10000, 1) by maxSize / I[i]. V gives 2 at
					// level 0 and 1.9999 at level 1.
					cip[i] = eIC.egM.J(cih - 1, eIC.egM.J(Bv.Hk(V(i, 0, 2, 10000, 1) * maxSize / I[i]), I[i] - 1, 37, 70), 84, 48);
				}
				else
				{
					cip[i] = eIC.egM.J(I[i] - 1, cih - 1, 710, 674);
				}
			}

			// The finest level's neighbourhood is doubled, but capped at Y - 1, the number of
			// other nodes.
			cip[0] = System.Math.Min(2 * cip[0], Y - 1);
		}

		/// <summary>
		/// Interpolates linearly between two results for a value in the given range.
		/// </summary>
		/// <param name="value">the value</param>
		/// <param name="lower">the lower bound of the range</param>
		/// <param name="lowerResult">the result at the lower bound</param>
		/// <param name="upper">the upper bound of the range</param>
		/// <param name="upperResult">the result at the upper bound</param>
		/// <returns>the interpolated result</returns>
		private static double V(int value, int lower, int lowerResult, int upper, int upperResult)
		{
			// Example: V(5000, 0, 2, 10000, 1) is -1 / 10000 × 5000 + 2 = 1.5.
			if (value <= lower)
			{
				return lowerResult;
			}

			if (value > upper)
			{
				return upperResult;
			}

			return (double)(upperResult - lowerResult) / (double)(upper - lower) * (value - lower) + lowerResult;
		}

		/// <summary>
		/// When true, MI seeds new nodes from the circle candidates. When false, it uses the
		/// average of the three reference nodes.
		/// </summary>
		public virtual bool GetDivineAdjustability
		{
			get
			{
				return ciz;
			}

			set
			{
				ciz = value;
			}
		}

		public virtual bool v
		{
			get
			{
				return cja;
			}

			set
			{
				cja = value;
			}
		}

		public virtual double GetShortestLongestEdgeRatio
		{
			get
			{
				return cis;
			}

			set
			{
				cis = value;
			}
		}

		/// <summary>
		/// Enables size-aware spacing in MI.
		/// </summary>
		public virtual bool r
		{
			get
			{
				return cjb;
			}

			set
			{
				cjb = value;
			}
		}

		/// <summary>
		/// Selects the nodes of the next level among the first <paramref name="upperbound" /> nodes.
		/// </summary>
		/// <returns>the number of selected nodes at index 0, followed by a flag per node</returns>
		internal static int[] C(CQ graph, BW[] nodesInOrder, int upperbound, int level)
		{
			// A greedy pass in node order. A node still flagged -1 is picked and flagged 1. m then
			// collects nodes into hasNode with theta = 2^level, and each collected node within the
			// first upperbound positions is flagged 0 so it cannot be picked. Every slot ends as 0
			// or 1, and slot 0 holds the count.
			int theta = 1 << level;
			int i;
			int count = 0;
			int[] newSi = new int[upperbound + 1];
			CJ.A(newSi, -1);
			RQ hasNode = new RQ(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A);
			RQ queue = new RQ(((zaldaNia.jalsaTro.Algorithms.Graph)graph).A + theta + 1);
			int[] nodePos = new int[((zaldaNia.jalsaTro.Algorithms.Graph)graph).A];
			for (int position = 0; position < nodesInOrder.Length; position++)
			{
				// nodePos maps node.Y to the node's position, which is needed to find the slot of
				// each collected node.
				nodePos[nodesInOrder[position].Y] = position;
			}

			int[] marks = new int[((zaldaNia.jalsaTro.Algorithms.Graph)graph).A];
			for (i = 0; i < upperbound; i++)
			{
				if (newSi[i + 1] != -1)
				{
					continue;
				}

				m(graph, nodesInOrder[i], theta, i + 1, queue, marks, hasNode);
				count++;
				newSi[i + 1] = 1;
				// The first element of hasNode is taken out without being flagged.
				hasNode.U();
				while (!hasNode.b())
				{
					int dnodePos = nodePos[((BW)hasNode.U()).Y];
					if (dnodePos < upperbound)
					{
						newSi[dnodePos + 1] = 0;
					}
				}
			}

			newSi[0] = count;
			return newSi;
		}

		/// <summary>
		/// Calculates the multilevel structure.
		/// </summary>
		/// <returns>Returns the result of the calculation</returns>
		private static eUZ.eWS q(CQ graph, int coarsestSize)
		{
			// Level 0 holds all nodes. Each further level is chosen by C from the previous level's
			// prefix, and its nodes are swapped to the front. As a result, every level is a prefix
			// of nodesInOrder and lies inside the level below.
			int nodeCount = graph.J;
			int levelCount = Bv.Hk(OF.e(nodeCount, 489, 394) / OF.e(10d, 858, 825)) + 2;
			int[] amountOfNodesInLevel = new int[levelCount];
			int[] tmpOrderPosition = new int[nodeCount];
			eUZ.eWS structure = new eUZ.eWS();
			BW[] nodesInOrder = RO.p(graph);
			int level, i;
			for (i = 0; i < nodeCount; i++)
			{
				tmpOrderPosition[i] = 0;
			}

			amountOfNodesInLevel[0] = nodeCount;
			for (level = 1; level < levelCount; level++)
			{
				int previousAmount = amountOfNodesInLevel[level - 1];
				int[] selection = C(graph, nodesInOrder, previousAmount, level);
				amountOfNodesInLevel[level] = selection[0];
				int position = 0;
				for (i = 1; i <= amountOfNodesInLevel[level - 1]; i++)
				{
					if (selection[i] != 1)
					{
						continue;
					}

					// tmpOrderPosition ends as the deepest level the node reached.
					tmpOrderPosition[nodesInOrder[i - 1].Y] = level;
					C(nodesInOrder, position++, i - 1);
				}

				if (amountOfNodesInLevel[level] >= coarsestSize + 1)
				{
					continue;
				}

				// When too few nodes are picked, the next nodes in order, taken from the previous
				// level, are added until there are coarsestSize. For example, 2 picked with
				// coarsestSize 3 adds the node at position 2.
				for (i = amountOfNodesInLevel[level]; i < coarsestSize; i++)
				{
					tmpOrderPosition[nodesInOrder[i].Y] = level;
				}

				amountOfNodesInLevel[level] = coarsestSize;
				levelCount = level + 1;
				break;
			}

			// If the loop used up all levels while the last was still too big, nodes past
			// coarsestSize drop back one level. Either way the loop ends, the coarsest level holds
			// coarsestSize nodes.
			if (amountOfNodesInLevel[levelCount - 1] > coarsestSize)
			{
				for (i = coarsestSize; i < amountOfNodesInLevel[levelCount - 1]; i++)
				{
					tmpOrderPosition[nodesInOrder[i].Y] = levelCount - 2;
				}

				amountOfNodesInLevel[levelCount - 1] = coarsestSize;
			}

			structure.n = levelCount;
			structure.t = amountOfNodesInLevel;
			structure.cjd = nodesInOrder;
			structure.P = tmpOrderPosition;
			return structure;
		}

		/// <summary>
		/// Swaps two nodes in the given array.
		/// </summary>
		/// <param name="nodesInOrder">the nodes</param>
		/// <param name="first">the index of the first node</param>
		/// <param name="second">the index of the second node</param>
		private static void C(BW[] nodesInOrder, int first, int second)
		{
			BW hlp = nodesInOrder[first];
			nodesInOrder[first] = nodesInOrder[second];
			nodesInOrder[second] = hlp;
		}

		/// <summary>
		/// Neighbour list of one node on one level, with the weights in cjc, as read by U.
		/// </summary>
		internal sealed class eWJ
		{
			internal BW[] I;
			internal int[] cjc;
			internal static char[] Pu;
		}

		/// <summary>
		/// Holds the multilevel structure of a graph.
		/// </summary>
		/// <seealso cref="eUZ.q(CQ,int)" />
		internal sealed class eWS
		{
			/// <summary>
			/// Holds, in order, the level count, the node count per level, the reordered nodes and
			/// each node's deepest level.
			/// </summary>
			internal int n;
			internal int[] t;
			internal BW[] cjd;
			internal int[] P;

			internal static byte[] r<T0>(T0 encoded, short key1, short key2) where T0 : class
			{
				System.Array result = null;
				char[] table1 = UX.PK;
				byte[] table2 = Wv.Pq;
				int[] table3 = ny.Ph;
				char[] table4 = vU.dC;
				int attempt = 0;
				int state = table2[112] - 219;
				while (true)
				{
					switch (state)
					{
						case 0:
							attempt = 0;
							state = table2[112] - 219;
							break;
						case 1:
							result = System.Convert.FromBase64String((string)(object)encoded);
							state = 6;
							break;
						case 2:
							result = null;
							state = 6;
							break;
						case 3:
						case 11:
							return result as byte[];
						case 4:
						case 10:
							state = 8;
							break;
						case 5:
						case 6:
							attempt++;
							state = table4[48] - 47777;
							break;
						case 7:
							state = table4[48] - 47777;
							break;
						case 8:
							if ((((key1 ^ key2) - 97) ^ attempt) == 0)
							{
								state = table3[264] - 16759;
							}
							else
							{
								state = 2;
							}

							break;
						default:
							state = table1[243] - 64233;
							break;
					}
				}
			}
		}
	}
}
