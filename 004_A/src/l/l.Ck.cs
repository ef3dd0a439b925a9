/*
 * Computes, for each layer of a graph, a band from its unmarked nodes, and from those bands a free
 * region in which one node can be placed between neighbouring layers. d hides the nodes that c
 * selects, the nodes in the marked map and the edges whose b flag is set, then layers what is left
 * with gH. It then restores the marked nodes and runs XB over the same layers with the marked map
 * registered under Xi.F. Last, it records each layer's top, bottom, extent and mean b.r in
 * parallel arrays. F and m only read those arrays, so d must run first; m also calls k for an area
 * that supplies defaults where no neighbouring layer exists.
 */
namespace l
{
	internal sealed partial class nCK
	{
		/// <summary>
		/// Holds each node's layer number. Every node of b starts at -1 in d, and a node that no
		/// layer lists keeps that value, which makes m return null for it.
		/// </summary>
		private DC layerIndices;

		private double[] layerTop;

		private double[] layerBottom;

		private double[] layerCenter;

		/// <summary>
		/// Stays false for a layer whose members are all marked. m's neighbour search skips such
		/// layers, and their center stays 0.
		/// </summary>
		private bool[] layerHasNodes;

		/// <summary>
		/// Also counts marked members through b.t, so an all-marked layer still has a size that m
		/// adds to its skipped distance.
		/// </summary>
		private double[] layerExtent;

		private double spacing;

		internal static int[] rn;

		internal nCK(double b)
		{
			this.spacing = b;
		}

		public void d(pn b, Oj c)
		{
			this.layerIndices = pQ.J();
			nQ bounds = b.nT();
			DC nodeData = pQ.J();
			Ds edgeData = pQ.A();
			// Every node gets a fresh AET before layering, because layers cast provider entries to
			// AEq when nodes are added or reordered. edgeData receives no entries here.
			ga provider = new nCK.AEY(nodeData, edgeData);
			DM nodeCursor = b.Eu();
			while (nodeCursor.r)
			{
				DH node = nodeCursor.c;
				this.layerIndices.g(nodeCursor.c, -1);
				VT value = new nCK.AET(null, null, null);
				nodeData.U(node, value);
				nodeCursor.e();
			}
			gT layers = new nCK.AEr(provider);
			DD marked = b.nO(zK.bsr);
			pX hider = new pX(b);
			DO markedNodes = new DO();
			DM candidates = b.Eu();
			while (candidates.r)
			{
				DH candidate = candidates.c;
				// Nodes chosen by c are hidden and not restored before the measurements. Marked
				// nodes are hidden too, but they are kept in markedNodes so they can be restored
				// before sequencing.
				if (c.I(candidate))
				{
					hider.Dn(candidate);
				}
				else if (marked.K(candidate))
				{
					markedNodes.Add(candidate);
					hider.Dn(candidate);
				}
				candidates.e();
			}
			Di edgeCursor = b.EC();
			while (edgeCursor.r)
			{
				Dp edge = edgeCursor.T;
				if (edge.b)
				{
					hider.Dn(edge);
				}
				edgeCursor.e();
			}
			// Layering sees only the nodes and edges that are still visible.
			gH initialLayering = new gH();
			initialLayering.w = 30.0;
			initialLayering.g(b, layers, provider);
			// After the marked nodes are restored, a second pass over the edges hides those with
			// the b flag again, since such edges may have come back along with the nodes.
			hider.b(markedNodes, true);
			Di restoredEdges = b.EC();
			while (restoredEdges.r)
			{
				Dp edge = restoredEdges.T;
				if (edge.b)
				{
					hider.Dn(edge);
				}
				restoredEdges.e();
			}
			// The marked map is registered under Xi.F only for the XB run and is removed right
			// after it.
			b.X(Xi.F, marked);
			XB sequencer = new XB(new wR());
			sequencer.g(b, layers, provider);
			((zaldaNia.jalsaTro.Algorithms.Graph)b).nb(Xi.F);
			this.layerTop = new double[layers.pV()];
			this.layerBottom = new double[layers.pV()];
			this.layerExtent = new double[layers.pV()];
			this.layerCenter = new double[layers.pV()];
			this.layerHasNodes = new bool[layers.pV()];
			int layerIndex = 0;
			while (layerIndex < layers.pV())
			{
				VQ layer = layers.iB(layerIndex);
				// Top and bottom start at bounds.C and bounds.A. For each unmarked member they are
				// then folded through nUj.N and nfM.l with b.Y(node) and b.Y(node) + b.t(node).
				this.layerTop[layerIndex] = bounds.C;
				this.layerBottom[layerIndex] = bounds.A;
				int nodeCount = 0;
				DM members = layer.j.P();
				while (members.r)
				{
					DH node = members.c;
					this.layerExtent[layerIndex] = nfM.l(this.layerExtent[layerIndex], b.t(node), 'ģ', 277);
					this.layerIndices.g(node, layerIndex);
					// Marked members set only their layer index and the extent; they add nothing
					// to the center, top or bottom.
					if (!marked.K(node))
					{
						nodeCount++;
						this.layerCenter[layerIndex] += b.r(node);
						this.layerTop[layerIndex] = nUj.N(this.layerTop[layerIndex], b.Y(node), 'ͣ', '̆');
						this.layerBottom[layerIndex] = nfM.l(this.layerBottom[layerIndex], b.Y(node) + b.t(node), 'Ƌ', 445);
						this.layerExtent[layerIndex] = nfM.l(this.layerExtent[layerIndex], this.layerBottom[layerIndex] - this.layerTop[layerIndex], 'Ł', 375);
					}
					members.e();
				}
				if (nodeCount > 0)
				{
					this.layerHasNodes[layerIndex] = true;
					// The center is the mean of b.r over the unmarked members; for example, values
					// 10 and 30 give 20.
					this.layerCenter[layerIndex] /= (double)nodeCount;
				}
				layerIndex++;
			}
			hider.E();
		}

		public int F(DH b)
		{
			// Yields -1 for a node that no layer contained when d ran.
			int result = this.layerIndices.R(b);
			return result;
		}

		/// <summary>
		/// Builds a ny whose second and fourth arguments are the start and length of the free span
		/// between the nearest layers with unmarked nodes at lower and higher indices. area.o and
		/// area.X come from k, and the result is null when b has no layer.
		/// </summary>
		public ny m(DH b, pn c, DC e)
		{
			int layerIndex = this.layerIndices.R(b);
			if (layerIndex < 0)
			{
				return null;
			}
			nQ area = this.k(c, b, e);
			double previousEnd = area.A;
			double previousCenter = area.A;
			bool hasPrevious = false;
			// Searches toward lower indices: the end is that layer's bottom plus spacing. Without
			// such a layer it stays at area.A.
			int below = layerIndex - 1;
			while (below >= 0)
			{
				if (this.layerHasNodes[below])
				{
					previousEnd = this.layerBottom[below] + this.spacing;
					previousCenter = this.layerCenter[below];
					hasPrevious = true;
					break;
				}
				below--;
			}
			double nextStart = area.C;
			double nextCenter = area.C;
			double skipped = 0.0;
			int above = layerIndex + 1;
			while (above < this.layerHasNodes.Length)
			{
				if (this.layerHasNodes[above])
				{
					nextStart = this.layerTop[above] - this.spacing;
					nextCenter = this.layerCenter[above];
					break;
				}
				// Each layer with no unmarked members that is passed going up adds its extent plus
				// spacing to skipped.
				skipped += this.layerExtent[above] + this.spacing;
				above++;
			}
			// With no lower neighbour, all four bounds are shifted back by the distance skipped
			// above.
			if (!hasPrevious)
			{
				previousEnd -= skipped;
				previousCenter -= skipped;
				nextStart -= skipped;
				nextCenter -= skipped;
			}
			// When the gap is too small for c.t(b), the centers are used instead: the span between
			// them if they are more than c.t(b) apart, else a span of c.t(b) centered on their
			// midpoint. For example, centers 100 and 110 with size 30 give offset 10 and a span
			// from 90 to 120.
			if (nextStart - previousEnd <= c.t(b))
			{
				if (nextCenter - previousCenter > c.t(b))
				{
					return new ny(area.o, previousCenter, area.X, nextCenter - previousCenter);
				}
				double offset = (previousCenter - nextCenter + c.t(b)) * 0.5;
				return new ny(area.o, previousCenter - offset, area.X, c.t(b));
			}
			return new ny(area.o, previousEnd, area.X, nextStart - previousEnd);
		}

		/// <summary>
		/// Takes the box around the nodes of b that e accepts (all nodes when e is null) and widens
		/// it by a margin. When no node is accepted, it returns only c's size at the origin.
		/// </summary>
		private nQ k(pn b, DH c, DD e)
		{
			nK size = b.E(c);
			bool found = false;
			double minX = 1.7976931348623157E+308;
			double minY = 1.7976931348623157E+308;
			double maxX = -1.7976931348623157E+308;
			double maxY = -1.7976931348623157E+308;
			DM nodeCursor = b.Eu();
			while (nodeCursor.r)
			{
				if (e == null || e.K(nodeCursor.c))
				{
					pj box = b.nC(nodeCursor.c);
					minX = nUj.N(minX, box.E, '\u009F', 'ú');
					minY = nUj.N(minY, box.w, 'Ǩ', 'ƍ');
					maxX = nfM.l(maxX, box.E + box.d, 'ʠ', 662);
					maxY = nfM.l(maxY, box.w + box.A, 'Ã', 245);
					found = true;
				}
				nodeCursor.e();
			}
			if (!found)
			{
				return new nQ.AT(0.0, 0.0, size.d, size.A);
			}
			// The margin on each side is spacing + 100 + size. For example, minX 0, maxX 200,
			// spacing 20 and size.d 50 give a start of -170 and a width of 540, so the box ends at
			// 370.
			return new nQ.AT(minX - this.spacing - size.d - 100.0, minY - this.spacing - size.A - 100.0, maxX - minX + 2.0 * (this.spacing + 100.0 + size.d), maxY - minY + 2.0 * (this.spacing + 100.0 + size.A));
		}
	}
}
