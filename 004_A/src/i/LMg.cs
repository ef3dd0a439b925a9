using @H;
using @Q;
using @O;
using @c;
using @lc;
using @zc;

namespace @i
{

	/// <summary>
	/// Places the nodes of an orthogonal representation into a grid.
	/// </summary>
	internal sealed partial class LMg
	{

		/// <summary>
		/// The graph of the orthogonal representation.
		/// </summary>
		protected zaldaNia.jalsaTro.Algorithms.Graph C;

		/// <summary>
		/// The orthogonal representation to lay out.
		/// </summary>
		protected LOh bzc;

		/// <summary>
		/// The node model.
		/// </summary>
		protected LFM v;

		protected zaldaNia.jalsaTro.Algorithms.Graph x;

		protected QP I;

		/// <summary>
		/// The bend creator used by this layout.
		/// </summary>
		protected LMB bzd;

		/// <summary>
		/// The grid distance.
		/// </summary>
		protected int P;
		private bool R;

		/// <summary>
		/// Maps each node to its dummy nodes.
		/// </summary>
		protected Nw bzg;

		protected Ng bzh;

		protected Ng t;

		protected Ng K;

		protected bool bze = true;

		/// <summary>
		/// The minimal width of the resulting graph.
		/// </summary>
		protected int H = -1;

		/// <summary>
		/// The minimal height of the resulting graph.
		/// </summary>
		protected int bzi = -1;

		/// <summary>
		/// The initial height of the resulting graph.
		/// </summary>
		protected int bzj;

		/// <summary>
		/// Returns the minimal width of the resulting graph.
		/// </summary>
		public int k()
		{
			return H;
		}

		/// <summary>
		/// Returns the minimal height of the resulting graph.
		/// </summary>
		public int m()
		{
			return bzi;
		}

		/// <summary>
		/// Returns the initial height of the resulting graph.
		/// </summary>
		public int l()
		{
			return bzj;
		}

		/// <param name="representation"> the orthogonal representation of the graph to be layouted.
		/// </param>
		/// <param name="nodeModel"> the id of the node model.
		/// </param>
		/// <param name="gridDistance"> the grid distance.
		/// </param>
		public LMg(LOh representation, short nodeModel, int gridDistance)
		{
			// The graph is read from the representation before any check, so a null representation
			// throws here, before the grid distance is validated.
			this.C = representation.p();
			this.bzc = representation;
			this.P = gridDistance;
			// The grid distance must be at least 1. It is passed to several node models and is
			// used as a multiplier in the side spacing.
			if (P < 1)
			{
				throw new System.ArgumentException("Invalid grid distance !");
			}
			this.v = jL(nodeModel);
			if (v == null)
			{
				throw new System.ArgumentException("Invalid node model !");
			}
			// Copied from the node model once, so later changes to the model do not reach this
			// flag.
			bze = v.a9();
		}
		/// <summary>
		/// Creates the node model for the specified id. </summary>
		/// <param name="layoutModel"> The id to select the node model. </param>
		/// <returns> A node model for the specified id, or null for an unknown id. </returns>
		protected LFM jL(short layoutModel)
		{
		  short id = layoutModel;
		  // The ids run from 0 to 4. Any other id returns null, and the constructor turns that
		  // null into an ArgumentException.
		  switch (id) 
		  {
			case 4:
			  return new LFa();
			case 2:
			  return new LFw(P);
			default:
			  return null;
			case 0:
			  return new LFI(P);
			case 3:
			  return new LFF();
			case 1:
			  return new LFx(P);
		  }
		}


		/// <summary>
		/// Sets static state, so the flag applies to every instance, not only to this one.
		/// </summary>
		public static void a(bool flag)
		{
		  if (flag)
		  {
			D = 1;
			Y = true;
		  }
		  else
		  {
			D = 0;
			Y = false;
		  }
		}

		public bool i()
		{
			return R;
		}

		public void b(bool value)
		{
			R = value;
		}

		/// <summary>
		/// Returns the bend creator used by this layout.
		/// </summary>
		public LMB g()
		{
			return bzd;
		}

		public LF h()
		{
			return bzf;
		}

		/// <summary>
		/// Copies the edges of source, mapped onto the dummy nodes, to target.
		/// </summary>
		private void A(LOh source, LOh target)
		{
			LY cursor = source.i();
			while (cursor.D)
			{
				LMa edge = (LMa) cursor.X;
				target.a(B(edge));
				cursor.Ph();
			}
		}

		private LMa B(LMa c)
		{
			NF source = c.e();
			NF target = c.b();
			LMa f;
			// Every node must already have an entry in bzg, which is filled by E(). Without it the
			// cast to YQm gets null and the calls below throw.
			LMg.YQm sourceDummies = (LMg.YQm) bzg.N(source);
			LMg.YQm targetDummies = (LMg.YQm) bzg.N(target);
			LMx direction = c.c();
			// The direction decides which dummy of each end the copied edge joins. For a single
			// dummy (YQg) all four accessors return the same node.
			if (ReferenceEquals(direction, LMx.r))
			{
				f = new LMa(sourceDummies.In(), targetDummies.IS(), c.d(), c.a(), direction);
			}
			else if (ReferenceEquals(direction, LMx.E))
			{
				f = new LMa(sourceDummies.IS(), targetDummies.In(), c.d(), c.a(), direction);
			}
			else if (ReferenceEquals(direction, LMx.Y))
			{
				f = new LMa(sourceDummies.Iu(), targetDummies.IS(), c.d(), c.a(), direction);
			}
			else
			{
				// Every direction that is not r, E or Y falls through to this branch.
				f = new LMa(sourceDummies.IS(), targetDummies.Iu(), c.d(), c.a(), direction);
			}
			return f;
		}

		protected void s()
		{
			if (v.IO())
			{
				z();
			}
			else
			{
				p();
			}
		}

		private void E()
		{
			NM nodes = C.xm();
			while (nodes.D)
			{
				NF node = nodes.O;
				// A node without corner dummies gets one dummy node, marked by the checks below. A
				// node with corner dummies gets four dummies, stored in a YQo.
				if (!v.Gn(node))
				{
					NF dummy = x.m();
					if (bzc.jG(node))
					{
						bzd.jD(dummy);
					}
					if (bzc.jO(node))
					{
						bzd.jY(dummy);
					}
					// ju marks with jD just like jG, so a node matching both gets jD applied
					// twice.
					if (bzc.ju(node))
					{
						bzd.jD(dummy);
					}
					bzg.N(node, new LMg.YQg(dummy));
				}
				else
				{
					NF dummy = x.m();
					bzd.jT(dummy);
					LMg.YQo quadruple = new LMg.YQo();
					quadruple.X(dummy);
					dummy = x.m();
					bzd.jT(dummy);
					quadruple.z(dummy);
					dummy = x.m();
					bzd.jT(dummy);
					quadruple.l(dummy);
					dummy = x.m();
					bzd.jT(dummy);
					quadruple.E(dummy);
					bzg.N(node, quadruple);
				}
				nodes.Ph();
			}
		}

		/// <summary>
		/// Returns the edge of the given node at which the enumeration of its bends
		/// starts, or null if the node has no edges.
		/// </summary>
		protected Lz jL(NF c)
		{
			// A node with no edges has no start edge, so callers must handle null.
			if (c.r == 0)
			{
				return null;
			}
			short[] usedSides = new short[4];
			int minSide = 4;
			Lz edge = null;
			NL cursor = c.pp();
			while (cursor.D)
			{
				edge = cursor.Y;
				int side = bzc.ff(edge);
				usedSides[side] = 1;
				if (side < minSide)
				{
					minSide = side;
				}
				cursor.Ph();
			}
			bool searching;
			// If the edges use more than one side, the start is the first edge on the lowest side
			// that follows an edge on another side. The first loop walks off the run of edges on
			// minSide, and the second loop finds the next edge on minSide.
			if (usedSides[0] + usedSides[1] + usedSides[2] + usedSides[3] != 1)
			{
				NL around = c.pp();
				searching = true;
				while (searching)
				{
					edge = around.Y;
					// Both loops assume the node has an edge on a side other than minSide, which
					// the count above guarantees. Each loop advances once more after a match, but
					// the matching edge is still the one returned.
					if (bzc.ff(edge) != minSide)
					{
						searching = false;
					}
					around.Pe();
				}
				searching = true;
				while (searching)
				{
					edge = around.Y;
					if (bzc.ff(edge) == minSide)
					{
						searching = false;
					}
					around.Pe();
				}
				return edge;
			}
			// All the edges are on one side. The search stops at the first edge whose jD value is
			// 4 and loops forever if no edge has that value.
			searching = true;
			NL backwards = c.pp();
			while (searching)
			{
				edge = backwards.Y;
				if (bzc.jD(edge) == 4)
				{
					searching = false;
				}
				backwards.Pe();
			}
			return edge;
		}

		/// <summary>
		/// Connects two dummy nodes by a pair of edges and registers both with the
		/// bend creator. Returns null if the two nodes do not qualify.
		/// </summary>
		private Lz W(NF node, NF source, NF target, int direction, double length, int weight)
		{
			// Returns early with no edges created when this check holds for the two nodes.
			if (OL.wi.O<object, object>(source, target, 64, 16))
			{
				return null;
			}
			LMx forward = LMx.w(direction).c();
			LMx backward = LMx.w(direction).h();
			Lz edge = x.U(source, target);
			bzd.QW(edge, Sr.i<object>(forward, 905, 927));
			bzd.QW(edge, length);
			bzd.QW(edge, weight);
			NL cursor = target.pp();
			Lz result;
			// If the target already has edges, the back edge is inserted at a fixed place in the
			// target's edge order, next to the second edge the cursor reaches. Otherwise it is
			// simply appended.
			if (cursor.D)
			{
				cursor.Ph();
				Lz next = cursor.Y;
				result = x.C(target, next, source, (Lz) null, Nv.l, Nv.S);
			}
			else
			{
				result = x.U(target, source);
			}
			bzd.QW(result, Sr.i<object>(backward, 705, 727));
			bzd.QW(result, length);
			bzd.QW(result, weight);
			// Links the forward edge to its back edge, so each edge can find its reverse through
			// the bend creator.
			bzd.QW(edge, result);
			return result;
		}

		/// <summary>
		/// Creates a dummy node for each bend at each node and links the dummies
		/// of each edge with those of its reverse edge.
		/// </summary>
		private void X()
		{
			NM nodes = C.xm();
			while (nodes.D)
			{
				NF node = nodes.O;
				int[] bendCounts = bzc.jR(node);
				// Bends are assigned to consecutive edges in the node's edge order, starting at
				// jL(node). That is why jL must give a stable start edge.
				Lz edge = this.jL(node);
				for (int side = 0; side < 4; side++)
				{
					// For a node without edges the start edge is null, so a node with edges that
					// have no bends passes null through w() only when a count is nonzero.
					for (int bend = 0; bend < bendCounts[side]; bend++)
					{
						NF dummy = w(edge);
						bzh.N(edge, dummy);
						edge = bzc.o().nG(edge);
					}
				}
				nodes.Ph();
			}
			NL edges = C.xn();
			while (edges.D)
			{
				Lz edge = edges.Y;
				Lz reverse = bzc.jY(edge);
				// Each edge is mapped to the dummy of its reverse edge. This relies on bzh already
				// being filled for both edges by the loop above.
				t.N(edge, bzh.N(reverse));
				t.N(reverse, bzh.N(edge));
				edges.Ph();
			}
		}

		/// <summary>
		/// Returns a new dummy for a bend of a node.
		/// 
		/// </summary>
		private NF w(Lz edge)
		{
			NF dummy;
			if (v.Gn(edge.e))
			{
				dummy = x.m();
				bzd.jF(dummy);
			}
			else
			{
				LMg.YQm quadruple = (LMg.YQm) bzg.N(edge.e);
				// Every bend of such an edge shares the single dummy from bzg, since YQg returns
				// the same node from every accessor.
				dummy = quadruple.IS();
			}
			return dummy;
		}

		/// <summary>
		/// Links the corner dummies of each node that has them.
		/// </summary>
		private void J()
		{
			NM nodes = C.xm();
			while (nodes.D)
			{
				NF node = nodes.O;
				if (v.Gn(node))
				{
					LMg.YQm quadruple = (LMg.YQm) bzg.N(node);
					NF first = quadruple.IS();
					NF third = quadruple.IY();
					// Weight 0 when GY holds for the node, and weight 1 otherwise.
					int weight = v.GY(node) ? 0 : 1;
					LMa firstLink = new LMa(first, third, v.Gu(node), weight, LMx.Y);
					bzd.a(firstLink);
					LMa secondLink = new LMa(first, third, v.Gj(node), weight, LMx.r);
					bzd.a(secondLink);
				}
				nodes.Ph();
			}
		}

		/// <summary>
		/// Assigns the bend positions along each path of the bend creator.
		/// </summary>
		private void B()
		{
			LMT paths = bzd.N();
			while (paths.D)
			{
				LMv path = paths.hd();
				NL edges = path.m();
				Lz previous = edges.Y;
				edges.Ph();
				Lz first = edges.Y;
				// Walks the closed path once, until it comes back to its second edge. Each edge
				// gets a position taken relative to the direction of the edge before it.
				do
				{
					Lz edge = edges.Y;
					LMx previousDirection = bzd.fr(previous).d();
					int offset = previousDirection.m();
					int position = bzd.ff(edge);
					bzd.QR(edge, LMx.w(position - offset).m());
					previous = edge;
					edges.Pe();
				}
				while (!ReferenceEquals(edges.Y, first));
				paths.Ph();
			}
		}
		/// <summary>
		/// Connects the consecutive bend dummies along each side of the nodes.
		/// </summary>
		private void p()
		{
			// Runs only when the node model does not select z() in s(). This path connects
			// neighbouring bend dummies in order instead of centering them.
			Nr.o(this, 1, "Do not center edges !");
			NM nodes = C.xm();
			while (nodes.D)
			{
				NF node = nodes.O;
				if (v.Gn(node))
				{
					int[][] sides = bzc.jW(node);
					for (int side = 0; side < 4; side++)
					{
						LMx direction = LMx.w(side);
						int[] counts = sides[side];
						// The three counts split the edges of one side into before, middle and
						// after. A side with no edges is skipped.
						int total = counts[0] + counts[1] + counts[2];
						if (total == 0)
						{
							continue;
						}
						NY before = new NY();
						NY after = new NY();
						Lz middle = T(node, direction, before, after, counts);
						NY sequence = new NY();
						sequence.h((LY) before.w());
						sequence.Add(middle);
						sequence.h((LY) after.w());
						char marker = direction.g() ? '>' : '_';
						Lz current = null;
						NL cursor = sequence.w();
						while (cursor.D)
						{
							Lz previous = current;
							current = cursor.Y;
							if (previous != null)
							{
								NF from = (NF) bzh.N(previous);
								NF to = (NF) bzh.N(current);
								// Consecutive dummies are chained with length 1 and weight 1. The
								// marker picks the axis from the side's direction.
								LMa link = new LMa(from, to, 1, 1, LMx.B(marker));
								bzd.a(link);
							}
							cursor.Ph();
						}
					}
				}
				nodes.Ph();
			}
		}

		/// <summary>
		/// Distributes the given edges in groups along a side of a node.
		/// </summary>
		private void J(NY edges, LMg.YQm quadruple, int sideLength, int groupCount, int distance, int reserved, int start, bool forward)
		{
			int count = edges.B;
			if (count == 0)
			{
				return;
			}
			int sign = forward ? 1 : -1;
			// Holds groupCount + 1 slots: a half-size group at each end and full groups in
			// between.
			int[] sizes = new int[groupCount + 1];
			double step = 1.0;
			if (groupCount > 0)
			{
				int groupSize = NP.Fk(Lwc.Y((double) count / (double) groupCount, 871, 820));
				// Example: count 7 and groupCount 3 give groupSize 3 and surplus 2. The sizes
				// start as [1 or 2, 3, 3, 1 or 2], and then the first two are each lowered by 1.
				int surplus = groupSize * groupCount - count;
				sizes[0] = NP.Fk(Lwc.Y(groupSize * 0.5, 361, 314));
				sizes[groupCount] = NP.Fk(eL.u(groupSize * 0.5, 805, '\u034F'));
				for (int group = 1; group < groupCount; group++)
				{
					sizes[group] = groupSize;
				}
				for (int group = 0; group < surplus; group++)
				{
					sizes[group]--;
				}
				step = (double) distance / (double) groupSize;
			}
			else
			{
				sizes[0] = count;
				if (sideLength != 0)
				{
					// With no groups, the edges are spread evenly over the free length of the
					// side. Example: sideLength 2, distance 10, reserved 4 and count 4 give (20 -
					// 4) / 8 = 2.
					step = (sideLength * distance - reserved) / (count * 2.0D);
				}
				else
				{
					step = 0.0D;
				}
			}
			NL cursor = edges.w();
			int basePosition = start + groupCount;
			for (int index = 0; index < sizes.Length; index++)
			{
				double offset = 0.0D;
				if (index > 0)
				{
					offset = -NP.Fk(Lwc.Y((sizes[index] - 1) / 2.0D, 626, 545)) * step;
				}
				// The last group starts at minus its size times step, which replaces the centered
				// offset set above.
				if (index == sizes.Length - 1)
				{
					offset = -sizes[index] * step;
				}
				for (int slot = 0; slot < sizes[index]; slot++)
				{
					Lz edge = cursor.Y;
					int position = basePosition - sign * (groupCount - index);
					E(edge, quadruple, position, sideLength - position);
					cursor.Ph();
					K.p(edge, sign * offset);
					// The edge and its reverse always get the same offset, so both ends line up.
					K.p(bzc.jY(edge), sign * offset);
					offset += step;
				}
			}
		}

		/// <summary>
		/// Connects the bend dummy of the given edge with the dummies of the node.
		/// </summary>
		private void E(Lz edge, LMg.YQm quadruple, int before, int after)
		{
			LMa j = null;
			LMa n = null;
			NF dummy = (NF) bzh.N(edge);
			LMx direction = bzc.fr(edge);
			// The checks are independent ifs, so if several match, the last one wins. If none
			// match, null links are passed to bzd.a.
			if (direction.jZ(LMx.j))
			{
				j = new LMa(quadruple.IS(), dummy, before, 1, LMx.r);
				n = new LMa(dummy, quadruple.In(), after, 1, LMx.r);
			}
			if (direction.jZ(LMx.Y))
			{
				j = new LMa(quadruple.Iu(), dummy, before, 1, LMx.r);
				n = new LMa(dummy, quadruple.IY(), after, 1, LMx.r);
			}
			if (direction.jZ(LMx.E))
			{
				j = new LMa(quadruple.IS(), dummy, before, 1, LMx.Y);
				n = new LMa(dummy, quadruple.Iu(), after, 1, LMx.Y);
			}
			if (direction.jZ(LMx.r))
			{
				j = new LMa(quadruple.In(), dummy, before, 1, LMx.Y);
				n = new LMa(dummy, quadruple.IY(), after, 1, LMx.Y);
			}
			bzd.a(j);
			bzd.a(n);
		}

		/// <summary>
		/// Handles the edges whose end points share the same grid position.
		/// </summary>
		private void U(BI positions)
		{
			NY candidates = new NY();
			LwY graph = (LwY) bzc.o();
			NL edges = C.xn();
			while (edges.D)
			{
				Lz edge = edges.Y;
				// Only edges of zero length count: edges that are not Wq, whose both ends share a
				// grid position and pass DL.
				if (!graph.Wq(edge) && r(edge, positions) && graph.DL(edge.e) && graph.DL(edge.c))
				{
					candidates.Add(edge);
				}
				edges.Ph();
			}
			for (NL cursor = candidates.w(); cursor.D; cursor.Ph())
			{
				Lz candidate = cursor.Y;
				NL around = candidate.e.pM();
				// An end with no adjacent edge is skipped. If the first edge is Wq, the next edge
				// is used instead.
				if (around.Y == null)
				{
					continue;
				}
				if (graph.Wq(around.Y))
				{
					around.Pe();
				}
				Lz first = around.Y;
				Lz firstReverse = graph.U(first);
				around = candidate.c.pp();
				if (around.Y == null)
				{
					continue;
				}
				if (graph.Wq(around.Y))
				{
					around.Pe();
				}
				Lz second = around.Y;
				Lz secondReverse = graph.U(second);
				bool atSource = graph.DT(first.e);
				// Continues only when exactly one side passes DT. The data is then taken from the
				// edge on that side.
				if (atSource == graph.DT(second.c))
				{
					continue;
				}
				if (!atSource)
				{
					first = second;
					firstReverse = secondReverse;
				}
				graph.DZ(candidate.e);
				Lz replacement = graph.DZ(candidate.c);
				graph.DR(replacement);
				Lz replacementReverse = graph.U(replacement);
				// The replacement edge and its reverse take over the offset, side data and dummies
				// of the chosen edge, with the dummy maps crossed for the reverse.
				K.p(replacement, K.p(first));
				K.p(replacementReverse, K.p(first));
				bzc.QW(replacement, bzc.jW(first));
				bzc.QW(replacementReverse, bzc.jW(firstReverse));
				bzh.N(replacement, bzh.N(first));
				t.N(replacement, t.N(first));
				t.N(replacementReverse, bzh.N(first));
				bzh.N(replacementReverse, t.N(first));
				Lz current = replacement;
				// Copies the offset outward along chains of DW nodes on both ends. Each inner loop
				// assumes a matching edge exists around the node, or it cycles forever.
				while (graph.DW(current.e))
				{
					Lz original = graph.DZ(current);
					NL adjacent = current.e.g(current);
					adjacent.Pe();
					Lz next = adjacent.Y;
					while (!ReferenceEquals(graph.DZ(graph.U(next)), original))
					{
						adjacent.Pe();
						next = adjacent.Y;
					}
					Lz nextReverse = graph.U(next);
					K.p(nextReverse, K.p(first));
					K.p(next, K.p(first));
					current = nextReverse;
				}
				current = replacement;
				while (graph.DW(current.c))
				{
					Lz original = graph.DZ(current);
					NL adjacent = current.c.g(current);
					adjacent.Pe();
					Lz next = adjacent.Y;
					while (!ReferenceEquals(graph.DZ(next), original))
					{
						adjacent.Pe();
						next = adjacent.Y;
					}
					Lz nextReverse = graph.U(next);
					K.p(next, K.p(first));
					K.p(nextReverse, K.p(first));
					current = next;
				}
			}
		}
			/// <param name="edge"> The edge to look at. </param>
			/// <returns> True, if the edge's both end points have the same grid position.</returns>
			private bool r(Lz edge, BI positions)
			{
				return positions.X(edge.e) == positions.X(edge.c) && positions.K(edge.e) == positions.K(edge.c);
			}

			internal interface YQm
			{
				NF IS();
				NF In();
				NF IY();
				NF Iu();
			}
			internal sealed class YQo : YQm
			{
				internal NF S;
				internal NF t;
				internal NF j;
				internal NF K;
				internal void X(NF node)
				{
					S = node;
				}
				internal void E(NF node)
				{
					t = node;
				}
				internal void l(NF node)
				{
					j = node;
				}
				internal void z(NF node)
				{
					K = node;
				}
				public NF IS()
				{
					return S;
				}
				public NF In()
				{
					return t;
				}
				public NF IY()
				{
					return j;
				}
				public NF Iu()
				{
					return K;
				}
			}
			internal sealed class YQg : YQm
			{
				internal NF w;
				internal YQg(NF node)
				{
					w = node;
				}
				public NF IS()
				{
					return w;
				}
				public NF In()
				{
					return w;
				}
				public NF IY()
				{
					return w;
				}
				public NF Iu()
				{
					return w;
				}
			}
			private static int D;
			private static bool Y;
			}
}
