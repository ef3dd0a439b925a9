/*
 * Places a graph's nodes by a multilevel force scheme: d builds a hierarchy in which every level
 * is a prefix of one shared node array and the top level holds the seed nodes. YV spreads those
 * seeds with e, then walks down the levels, placing each newly added node from three reference
 * nodes and refining each level with force rounds in S. All per-node state lives in parallel
 * arrays indexed by node.X that u allocates and N releases, so u must run before the other
 * helpers, and the arrays are valid only during one YV call.
 */
using System;

namespace W
{
	/// <summary>
	/// A multilevel force-directed node placement. A few seed nodes are placed on a circle,
	/// the remaining nodes are added level by level and refined by force iterations.
	/// </summary>
	public partial class Klo : rY
	{
		/// <summary>
		/// Node count taken from graph.J; it sizes every per-node array.
		/// </summary>
		private int E;
		/// <summary>
		/// Per-node step size: set to cnh in u, reset for each level in YV, and adapted by K from
		/// the angle between successive forces.
		/// </summary>
		private double[] cnc;
		private double[] cnd;
		private double[] I;
		private double[] C;
		private double[] G;
		private double[] O;
		private double[] V;
		/// <summary>
		/// Per-node cosine between the last two forces, starting at 1; K compares its sign with the
		/// new cosine.
		/// </summary>
		private double[] cne;
		private double[] X;
		private double[] Y;
		/// <summary>
		/// Square of cnf, used as the target squared distance per unit of graph distance; u
		/// recomputes it because cog can widen cnf.
		/// </summary>
		private double cng;
		private int cnk;
		private int[] cnl;
		private sH[] cnm;
		private Klo.OwU cnn;
		private int[] cno;
		private sH[] cnp;
		private int[] cnq;
		private sv cnr;
		private sH[] cns;
		private double R;
		private int[] cnt;
		private Klo.OwD[][] cnu;
		private wv cnv;
		private double cnw;
		private double cnx;
		private int[] cny;
		private int[] cnz;
		private double[][] coa;
		private int[] cob;
		private double[] coc;
		private double[] cod;
		private BJ coe;
		private int dl;
		private bool A;
		private bool cog;
		/// <summary>
		/// Base distance per unit of graph distance; YV widens it for the duration of a run when
		/// cog is set and restores it at the end.
		/// </summary>
		private int cnf = 40;
		private int cnh = 15;
		private int cni = 3;
		/// <summary>
		/// Top-level round count plus one; levels above 0 run (cnj - 1) × (1 + level²) rounds.
		/// </summary>
		private int cnj = 10;
		/// <summary>
		/// Level-0 round count plus one; on that level S calls B instead of P.
		/// </summary>
		private int H = 25;
		private double U = 2d;
		private bool cof = true;
		
		/// <summary>
		/// Sizes the scratch space for P: coa holds the pairwise values of six candidate points,
		/// coc and cod their coordinates, cob the three chosen.
		/// </summary>
		public Klo()
		{
			cng = cnf * cnf;
			coa = new double[6][];
			for (int row = 0; row < coa.Length; row++)
			{
				coa[row] = new double[6];
			}
			cob = new int[3];
			coc = new double[6];
			cod = new double[6];
		}
		
		public override bool Yb(sv graph)
		{
			return graph != null;
		}
		
		public virtual int y
		{
			get
			{
				return cnj;
			}
			set
			{
				cnj = value;
			}
		}
		
		public virtual int h
		{
			get
			{
				return H;
			}
			set
			{
				H = value;
			}
		}
		
		public virtual int g
		{
			get
			{
				return cnf;
			}
			set
			{
				cnf = value;
			}
		}
		
		public virtual int B
		{
			get
			{
				return cnh;
			}
			set
			{
				cnh = value;
			}
		}
		
		public override void YV(sv graph)
		{
			// Fewer than two nodes: only HM.F runs.
			if (graph == null || ((zaldaNia.jalsaTro.Algorithms.Graph) graph).l < 2)
			{
				if (graph != null)
				{
					HM.F(graph, true);
				}
				return;
			}
			// Two nodes are stacked on x = 0, cnf apart, or further apart by half of each node's c
			// value when cog is set.
			if (((zaldaNia.jalsaTro.Algorithms.Graph) graph).l == 2)
			{
				HM.F(graph, true);
				sc cursor = graph.S();
				sH first = cursor.I;
				graph.l(first, 0d, 0d);
				cursor.V();
				if (cog)
				{
					graph.l(cursor.I, 0d, cnf + graph.c(cursor.I) / 2d + graph.c(first) / 2d);
				}
				else
				{
					graph.l(cursor.I, 0d, cnf);
				}
				return;
			}
			
			cns = graph.r();
			int originalLength = cnf;
			// With cog, R is the mean of (r + c) / 4 over all nodes and cnf grows by 2R; e.g. r +
			// c = 60 for every node gives R = 15, so cnf 40 becomes 70.
			if (cog)
			{
				R = 0d;
				for (int n = cns.Length - 1; n >= 0; n--)
				{
					sH node = cns[n];
					R += (graph.r(node) + graph.c(node)) / 4d;
				}
				R /= cns.Length;
				cnf = (int) (cnf + 2d * R);
			}
			
			// u must come first: it allocates the arrays and builds the hierarchy that e and S
			// read.
			u(graph);
			int level = cnk - 1;
			e();
			for (int round = cnj - 1; round > 0; round--)
			{
				this.S(level, false);
			}
			
			for (level = cnk - 2; level >= 0; level--)
			{
				int count = cnl[level];
				double step;
				// The step grows fourfold per level, and cnf / 80 is integer division: with cnh 15
				// and cnf 40, level 0 gets 7.5, level 1 gets 15 and level 2 gets 60.
				if (level <= 0)
				{
					step = cnh * 0.5f * (1 + cnf / 80);
				}
				else
				{
					step = cnh * (1 << (level - 1) * 2) * (1 + cnf / 80);
				}
				for (int n = count - 1; n >= 0; n--)
				{
					cnc[cnm[n].X] = step;
				}
				
				// Nodes from cnl[level + 1] up to count are new at this level, since each level is
				// a prefix of cnm; after Jl, the code reads three reference nodes from cnp and
				// their graph distances from cnq.
				for (int n = cnl[level + 1]; n < count; n++)
				{
					sH node = cnm[n];
					int index = node.X;
					this.Jl(node);
					int first = cnp[0].X;
					int second = cnp[1].X;
					int third = cnp[2].X;
					// With cof, candidates come from circle intersections around each pair of
					// references and P picks the tightest triple; otherwise the node starts at the
					// references' centroid.
					if (cof)
					{
						J(0, 1, 0);
						J(0, 2, 2);
						J(1, 2, 4);
						P(index);
					}
					else
					{
						X[index] = (X[first] + X[second] + X[third]) / 3d;
						Y[index] = (Y[first] + Y[second] + Y[third]) / 3d;
					}
					// Two force steps against only the three references settle the new node before
					// the whole level is refined.
					for (int iteration = 2; iteration > 0; iteration--)
					{
						e(node, 3);
						K(node);
						O[index] = C[index];
						V[index] = G[index];
						cnd[index] = I[index];
						// Scaling by the step and dividing by the force length makes the move
						// exactly cnc long along the force; a zero force leaves the move at zero.
						C[index] *= cnc[index];
						G[index] *= cnc[index];
						if (I[index] != 0d)
						{
							C[index] /= I[index];
							G[index] /= I[index];
						}
						X[index] += C[index];
						Y[index] += G[index];
					}
				}
				
				// Deeper levels get more rounds; level 0 calls S with useAllNodes set.
				if (level >= 1)
				{
					for (int round = (cnj - 1) * (1 + level * level); round > 0; round--)
					{
						this.S(level, false);
					}
				}
				else
				{
					for (int round = H - 1; round > 0; round--)
					{
						this.S(level, true);
					}
				}
			}
			
			if (cog)
			{
				cnf = originalLength;
			}
			// Positions are written back by array index n, so cns must list nodes in node.X order,
			// as u also assumes when reading them.
			for (int n = E - 1; n >= 0; n--)
			{
				graph.l(cns[n], X[n], Y[n]);
			}
			// Drops the working arrays so they do not outlive the call.
			N();
		}
		
		private void N()
		{
			cns = null;
			coe = null;
			cny = null;
			cnz = null;
			C = null;
			G = null;
			cnc = null;
			cnd = null;
			I = null;
			O = null;
			V = null;
			cne = null;
			X = null;
			Y = null;
			cnt = null;
			cnu = null;
			cnp = null;
			cnq = null;
			cnl = null;
			cnm = null;
			cno = null;
		}
		
		/// <summary>
		/// Fills the symmetric table of pairwise values over the six candidates from J, tries all
		/// 20 triples and keeps the one with the smallest sum, placing the node at its centroid; on
		/// ties the first triple found wins.
		/// </summary>
		private void P(int index)
		{
			for (int row = 0; row < 6; row++)
			{
				for (int column = row + 1; column < 6; column++)
				{
					double dx = coc[row] - coc[column];
					double dy = cod[row] - cod[column];
					coa[row][column] = coa[column][row] = KlY.W(dx * dx + dy * dy, 96, 13);
				}
			}
			
			double best = double.MaxValue;
			for (int first = 0; first < 6; first++)
			{
				for (int second = first + 1; second < 6; second++)
				{
					for (int third = second + 1; third < 6; third++)
					{
						double sum = coa[first][second] + coa[first][third] + coa[second][third];
						if (sum < best)
						{
							best = sum;
							cob[0] = first;
							cob[1] = second;
							cob[2] = third;
						}
					}
				}
			}
			
			X[index] = (coc[cob[0]] + coc[cob[1]] + coc[cob[2]]) / 3d;
			Y[index] = (cod[cob[0]] + cod[cob[1]] + cod[cob[2]]) / 3d;
		}
		
		/// <summary>
		/// Fills candidate slots target and target + 1 from circles around references first and
		/// second with radii cnq × cnf / 2. With distance 10 and both radii 10, along is (100 - 100
		/// - 100) / -20 = 5 and squaredHeight is 75, giving two points mirrored about the line
		/// between the centers.
		/// </summary>
		private void J(int first, int second, int target)
		{
			int firstIndex = cnp[first].X;
			int secondIndex = cnp[second].X;
			double dx = X[secondIndex] - X[firstIndex];
			double dy = Y[secondIndex] - Y[firstIndex];
			double firstRadius = cnq[first] * cnf * 0.5f;
			double secondRadius = cnq[second] * cnf * 0.5f;
			double distance = KlY.W(dx * dx + dy * dy, 518, 619);
			if (distance > 0d)
			{
				double along = (secondRadius * secondRadius - firstRadius * firstRadius - distance * distance) / (-2d * distance);
				double squaredHeight = firstRadius * firstRadius - along * along;
				if (squaredHeight > 0d)
				{
					double height = KlY.W(squaredHeight, 98, 15);
					coc[target] = X[firstIndex] + (dx * along + dy * height) / distance;
					cod[target] = Y[firstIndex] + (dy * along - dx * height) / distance;
					coc[target + 1] = X[firstIndex] + (dx * along - dy * height) / distance;
					cod[target + 1] = Y[firstIndex] + (dy * along + dx * height) / distance;
					return;
				}
				
				// Without a crossing, both slots get one point on the line between the centers;
				// the first two cases handle one circle enclosing the other.
				double ratio;
				if (firstRadius > secondRadius + distance)
				{
					ratio = (firstRadius + secondRadius + distance) / (2d * distance);
				}
				else if (secondRadius > firstRadius + distance)
				{
					ratio = (-firstRadius + (distance - secondRadius)) / (2d * distance);
				}
				else
				{
					ratio = (firstRadius + (distance - secondRadius)) / (2d * distance);
				}
				coc[target] = coc[1 + target] = X[firstIndex] + dx * ratio;
				cod[target] = cod[1 + target] = Y[firstIndex] + dy * ratio;
				return;
			}
			// Coincident references give both slots the first reference's position.
			coc[target] = coc[1 + target] = X[firstIndex];
			cod[target] = cod[1 + target] = Y[firstIndex];
		}
		
		/// <summary>
		/// All moves are computed first and applied in a second loop, so every force in a round
		/// sees the same positions; merging the loops would let early moves change later forces.
		/// </summary>
		private void S(int level, bool useAllNodes)
		{
			int count = cnl[level];
			for (int n = 0; n < count; n++)
			{
				if (useAllNodes)
				{
					this.B(cnm[n], level);
				}
				else
				{
					P(cnm[n], level);
				}
				K(cnm[n]);
				int index = cnm[n].X;
				// The raw force is saved before rescaling, so the next K call compares unscaled
				// forces.
				O[index] = C[index];
				V[index] = G[index];
				cnd[index] = I[index];
				C[index] *= cnc[index];
				G[index] *= cnc[index];
				if (I[index] != 0d)
				{
					C[index] = C[index] / I[index];
					G[index] = G[index] / I[index];
				}
			}
			for (int n = 0; n < count; n++)
			{
				int index = cnm[n].X;
				X[index] += C[index];
				Y[index] += G[index];
			}
		}
		
		/// <summary>
		/// Places the first cni top-level nodes at equal angle steps of 2π / cni scaled by (1
		/// &lt;&lt; cnk) × (cnf / 4), with integer division, then shifts all top-level nodes so
		/// their mean lies at the origin.
		/// </summary>
		private void e()
		{
			int level = cnk - 1;
			int count = cnl[level];
			double centerX = 0d;
			double centerY = 0d;
			double radius = (1 << cnk) * (cnf / 4);
			for (int n = 0; n < cni; n++)
			{
				sH node = cnm[n];
				X[node.X] = eJ.Xg.G(n * Math.PI * 2d / cni, 'ɤ', 535) * radius;
				Y[node.X] = Bn.Kz.x(n * Math.PI * 2d / cni, 11, '#') * radius;
				this.Jl(node);
			}
			for (int n = 0; n < count; n++)
			{
				centerX += X[cnm[n].X];
				centerY += Y[cnm[n].X];
			}
			centerX /= count;
			centerY /= count;
			for (int n = 0; n < count; n++)
			{
				X[cnm[n].X] = X[cnm[n].X] - centerX;
				Y[cnm[n].X] = Y[cnm[n].X] - centerY;
			}
		}
		
		private void u(sv graph)
		{
			cnr = graph;
			// With A set, cnv is built with the fixed seed 42.
			if (A)
			{
				cnv = new wv(42L);
			}
			else
			{
				cnv = new wv();
			}
			HM.F(graph, true);
			E = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J;
			dl = 0;
			coe = new BJ(E + 1);
			cny = new int[E];
			cnz = new int[E];
			cnp = new sH[3];
			cnq = new int[3];
			cng = cnf * cnf;
			cnw = cng * cnf / (2d * U);
			cnx = 1d / (2d * U * cnf);
			// Yv.J may change cni from the node count before d uses it as the seed count.
			cni = Yv.J(E, cni, 533, 597);
			cnn = d(graph, cni);
			cnk = cnn.Y;
			cnl = cnn.o;
			cnm = cnn.Q;
			cno = cnn.W;
			cnc = new double[E];
			cnd = new double[E];
			I = new double[E];
			C = new double[E];
			G = new double[E];
			O = new double[E];
			V = new double[E];
			cne = new double[E];
			X = new double[E];
			Y = new double[E];
			q();
			// cnu gets one entry per node and level; the loop below starts every node with step
			// cnh, previous cosine 1, zero forces and its current graph coordinates.
			cnu = (Klo.OwD[][]) sf.q(typeof(Klo.OwD), E, cnk);
			for (int n = 0; n < E; n++)
			{
				cnc[n] = cnh;
				cne[n] = 1d;
				O[n] = 0d;
				V[n] = 0d;
				C[n] = 0d;
				G[n] = 0d;
				X[n] = graph.t(cns[n]);
				Y[n] = graph.B(cns[n]);
			}
		}
		
		/// <summary>
		/// Sums a force from the first count nodes of cnp; the numerator of factor is zero when the
		/// squared distance equals (graph distance × cnf)² and changes sign there, so each
		/// reference drives the node toward that spacing. Coincident pairs are skipped.
		/// </summary>
		private void e(sH node, int count)
		{
			int index = node.X;
			double x = X[index];
			double y = Y[index];
			double forceX = 0d;
			double forceY = 0d;
			for (int n = count - 1; n >= 0; n--)
			{
				int other = cnp[n].X;
				double dx = X[other] - x;
				double dy = Y[other] - y;
				double squaredDistance = dx * dx + dy * dy;
				if (squaredDistance > 0d)
				{
					int graphDistance = cnq[n];
					double squaredGraphDistance = graphDistance * graphDistance;
					double factor = (squaredDistance / (squaredGraphDistance * cng) - 1d) / (KlY.W(squaredDistance, 1, 108) * graphDistance);
					forceX += factor * dx;
					forceY += factor * dy;
				}
			}
			C[index] = forceX;
			G[index] = forceY;
			I[index] = System.Math.Sqrt(forceX * forceX + forceY * forceY);
		}
		
		/// <summary>
		/// Like e(node, count) but over this node's cnt[level] stored neighbors; zero graph
		/// distances are skipped, and coincident nodes take offsets from cnv with squared distance
		/// 0.01 so the division stays finite.
		/// </summary>
		private void P(sH node, int level)
		{
			int index = node.X;
			sH[] neighbors = cnu[index][level].i;
			int[] distances = cnu[index][level].E;
			double forceX = 0d;
			double forceY = 0d;
			for (int n = cnt[level] - 1; n >= 0; n--)
			{
				int other = neighbors[n].X;
				int graphDistance = distances[n];
				if (graphDistance == 0)
				{
					continue;
				}
				double dx = X[other] - X[index];
				double dy = Y[other] - Y[index];
				double squaredDistance = dx * dx + dy * dy;
				if (squaredDistance == 0d)
				{
					dx = cnv.t(-0.5, 0.5);
					dy = cnv.t(-0.5, 0.5);
					squaredDistance = 0.01;
				}
				double squaredGraphDistance = graphDistance * graphDistance;
				double factor = (squaredDistance / (squaredGraphDistance * cng) - 1d) / (KlY.W(squaredDistance, 393, 484) * graphDistance);
				forceX += dx * factor;
				forceY += dy * factor;
			}
			C[index] = forceX;
			G[index] = forceY;
			I[index] = System.Math.Sqrt(forceX * forceX + forceY * forceY);
		}
		
		/// <summary>
		/// Adapts the step from the cosine between new and previous force: if its sign matches the
		/// stored cosine the step changes by 0.45 × cosine, otherwise by 0.15 × cosine. E.g. step
		/// 15 with stored 1 and new 1 gives 15.45; a reversal with cosine -1 gives 14.85. A zero
		/// force changes nothing.
		/// </summary>
		private void K(sH node)
		{
			int index = node.X;
			double step = cnc[index];
			double previousLength = cnd[index];
			double length = I[index];
			if (length != 0d && previousLength != 0d)
			{
				double dot = C[index] * O[index] + G[index] * V[index];
				double cosine = dot / (length * previousLength);
				if (cne[index] * cosine > 0d)
				{
					step += cosine * 0.45;
				}
				else
				{
					step += cosine * 0.15;
				}
				cne[index] = cosine;
				cnc[index] = step;
			}
		}
		
		/// <summary>
		/// Clamped linear map: at or below lower gives lowerResult, above upper gives upperResult,
		/// otherwise interpolates; d(50, 0, 10, 100, 30) = 20.
		/// </summary>
		private static double d(int value, int lower, int lowerResult, int upper, int upperResult)
		{
			if (value <= lower)
			{
				return lowerResult;
			}
			if (value > upper)
			{
				return upperResult;
			}
			return (double) (upperResult - lowerResult) / (double) (upper - lower) * (value - lower) + lowerResult;
		}
		
		public virtual bool Q
		{
			get
			{
				return cof;
			}
			set
			{
				cof = value;
			}
		}
		
		/// <summary>
		/// When set, u seeds cnv with 42.
		/// </summary>
		public virtual bool r
		{
			get
			{
				return A;
			}
			set
			{
				A = value;
			}
		}
		
		/// <summary>
		/// U is used by u to derive cnw and cnx.
		/// </summary>
		public virtual double L
		{
			get
			{
				return U;
			}
			set
			{
				U = value;
			}
		}
		
		/// <summary>
		/// Enables the cog handling in YV, which widens cnf for the run.
		/// </summary>
		public virtual bool v
		{
			get
			{
				return cog;
			}
			set
			{
				cog = value;
			}
		}
		
		/// <summary>
		/// Picks among the first count nodes greedily in order: result[0] is the number picked and
		/// result[n + 1] is 1 for a picked node, or 0 for a node yielded by collected after l ran
		/// from a picked node with radius 2^level; nodes marked 0 are skipped when their turn
		/// comes.
		/// </summary>
		internal static int[] S(sv graph, sH[] nodes, int count, int level)
		{
			int radius = 1 << level;
			int selected = 0;
			int[] result = new int[count + 1];
			iK.S(result, -1);
			BJ collected = new BJ(((zaldaNia.jalsaTro.Algorithms.Graph) graph).l);
			BJ buffer = new BJ(((zaldaNia.jalsaTro.Algorithms.Graph) graph).l + radius + 1);
			// Maps node.X to its index in nodes, so collected nodes can be checked against the
			// first count entries.
			int[] positions = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).l];
			for (int n = 0; n < nodes.Length; n++)
			{
				positions[nodes[n].X] = n;
			}
			int[] distances = new int[((zaldaNia.jalsaTro.Algorithms.Graph) graph).l];
			for (int n = 0; n < count; n++)
			{
				if (result[n + 1] != -1)
				{
					continue;
				}
				l(graph, nodes[n], radius, n + 1, buffer, distances, collected);
				selected++;
				result[n + 1] = 1;
				// The first item taken from collected is discarded before marking.
				collected.h();
				while (!collected.b())
				{
					int position = positions[((sH) collected.h()).X];
					if (position < count)
					{
						result[position + 1] = 0;
					}
				}
			}
			result[0] = selected;
			return result;
		}
		
		/// <summary>
		/// Level 0 is every node; each higher level is the selection S makes from the level below.
		/// levelCount starts at Ce of the ratio of the two G results plus 2.
		/// </summary>
		private static Klo.OwU d(sv graph, int seedCount)
		{
			int nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).J;
			int levelCount = sf.Ce(eJ.Xg.G(nodeCount, 'ŋ', 319) / eJ.Xg.G(10d, 'ę', 365)) + 2;
			int[] levelSizes = new int[levelCount];
			int[] nodeLevels = new int[nodeCount];
			Klo.OwU hierarchy = new Klo.OwU();
			sH[] nodes = ri.J((zaldaNia.jalsaTro.Algorithms.Graph) graph);
			for (int n = 0; n < nodeCount; n++)
			{
				nodeLevels[n] = 0;
			}
			levelSizes[0] = nodeCount;
			for (int level = 1; level < levelCount; level++)
			{
				int[] selection = S(graph, nodes, levelSizes[level - 1], level);
				levelSizes[level] = selection[0];
				int next = 0;
				for (int n = 1; n <= levelSizes[level - 1]; n++)
				{
					if (selection[n] == 1)
					{
						nodeLevels[nodes[n - 1].X] = level;
						// Picked nodes are swapped to the front; the swap only disturbs positions
						// already visited, so selection indices stay valid.
						Swap(nodes, next++, n - 1);
					}
				}
				// A level with at most seedCount nodes is padded to seedCount with the nodes that
				// follow, and lowering levelCount ends the loop.
				if (levelSizes[level] < seedCount + 1)
				{
					for (int n = levelSizes[level]; n < seedCount; n++)
					{
						nodeLevels[nodes[n].X] = level;
					}
					levelSizes[level] = seedCount;
					levelCount = level + 1;
				}
			}
			// A top level larger than seedCount is cut to seedCount, and its extra nodes go back
			// to the level below.
			if (levelSizes[levelCount - 1] > seedCount)
			{
				for (int n = seedCount; n < levelSizes[levelCount - 1]; n++)
				{
					nodeLevels[nodes[n].X] = levelCount - 2;
				}
				levelSizes[levelCount - 1] = seedCount;
			}
			hierarchy.Y = levelCount;
			hierarchy.o = levelSizes;
			hierarchy.Q = nodes;
			hierarchy.W = nodeLevels;
			return hierarchy;
		}
		
		private static void Swap(sH[] nodes, int first, int second)
		{
			sH temp = nodes[first];
			nodes[first] = nodes[second];
			nodes[second] = temp;
		}
		
		/// <summary>
		/// Neighbor list for one node and level: i holds nodes and E their graph distances, read by
		/// P(node, level).
		/// </summary>
		internal sealed class OwD
		{
			internal sH[] i;
			internal int[] E;
		}
		
		/// <summary>
		/// Result of d: Y is the level count, o the level sizes, Q the node order whose prefixes
		/// are the levels, W each node's level by node.X.
		/// </summary>
		internal sealed class OwU
		{
			internal int Y;
			internal int[] o;
			internal sH[] Q;
			internal int[] W;
		}
	}
}
