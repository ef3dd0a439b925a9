/*
 * Replaces qualifying cluster nodes with chains of new nodes and later undoes the change. The
 * constructor registers two edge maps on the graph under the keys P and q, which YiM reads. The
 * insets map exists only when node insets are stored under UR.b; the owners map records which
 * removed node a new edge stands for. sZ splits the nodes through NodeSplitHandler, builds a YOq
 * over the result, and attaches listeners that copy map values when edges are split (sR) or merged
 * (sP). Rx uses splitter and so must follow sZ: it removes maps and listeners, calls splitter.t,
 * and restores through YOz.K with the same blocks.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace b
{
	internal sealed class YiW : Yqd
	{
		public static readonly string P = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string q = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		/// <summary>
		/// Initialize the splitter.
		/// </summary>
		/// <param name="structure">the component structure</param>
		public YiW(Yfn structure, RU blocks)
		{
			this.structure = structure;
			this.H = blocks;

			this.graph = structure.d();
		
			// edgeInsets stays null when the graph has no node insets, and the handler, sZ and Rx
			// each check for that.
			nodeInsets = graph.yT(UR.b);
			if (nodeInsets != null)
			{
				edgeInsets = graph.fx();
				graph.l(P, (Yx)edgeInsets);
			}
			
			edgeOwners = graph.fx();
			graph.l(q, (Yx)edgeOwners);
			constraints = structure.e();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void s(YOq value)
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void t(int value)
		{
		}
		
		/// <summary>
		/// Split all block.
		/// </summary>
		public void sZ()
		{
			// Yfs.H and po run before node splitting and pJ after it. The YOq is built only once
			// the new nodes and edges exist.
			Yfs.H(structure, H);
			structure.po();

			YfG.w(new NodeSplitHandler(this), constraints);
			structure.pJ();

			splitter = new YOq(structure.d());

			Rq edgeCursor = structure.d().fp();
			while (edgeCursor.h)
			{
				Yh edge = edgeCursor.S;
				Yh edgeSegment = structure.Kh(edge);

				// Each edge is registered with its twin from structure.Kh. Edges for which
				// structure.Q holds are also passed to fH.
				splitter.u(edge, edgeSegment);
				if (structure.Q(edge))
				{
					splitter.fH(edge);
				}

				edgeCursor.G();
			}

			RR nodeCursor = graph.fu();
			while (nodeCursor.h)
			{
				RL node = nodeCursor.d;
				if (structure.WW(node) || structure.WM(node))
				{
					splitter.Wn(node);
				}

				nodeCursor.G();
			}

			splitter.e();

			if (edgeInsets != null)
			{
				insetsListener = new InsetsListener(edgeInsets);
				splitter.b(insetsListener);
			}

			ownerListener = new OwnerListener(edgeOwners);
			splitter.b(ownerListener);
		
			// Requires at least one constraint and at least one edge at its node. The first such
			// edge is converted by YOq.Y and handed to splitter.d.
			YfC constraint = (YfC)constraints.gy().it().U;
			Yh interiorArc = structure.WR(constraint.a()).A().S;
			splitter.d(((YRM)splitter).Y(interiorArc));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public YOq u()
		{
			return splitter;
		}

		/// <summary>
		/// Unsplit all blocks
		/// </summary>
		public void Rx()
		{
			// The maps are removed and the listeners detached before splitter.t and YOz.K run.
			if (edgeInsets != null)
			{
				graph.kX(edgeInsets);
			}

			if (insetsListener != null)
			{
				splitter.a(insetsListener);
			}

			if (ownerListener != null)
			{
				splitter.a(ownerListener);
			}
		
			graph.kX(edgeOwners);
		
			splitter.t();

			YOz.K(structure, H);
		}
		
		private Yfn structure;

		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private Yfj constraints;
		private YOq splitter;
		
		private Yx nodeInsets;

		private Yz edgeInsets;
		private Yz edgeOwners;

		private YOn insetsListener;
		private YOn ownerListener;

		private sealed class NodeSplitHandler : Yff
		{
			private readonly YiW owner;

			internal NodeSplitHandler(YiW owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Skips constraints for which ix or iw holds, and nodes that have no edges. Edges are
			/// taken in pairs: the cursor moves with v() before the loop and with n() on each pass,
			/// and each pass creates one new node.
			/// </summary>
			public void Wb(YfO constraint)
			{
				if (constraint.ix() || constraint.iw())
				{
					return;
				}

				YfC cluster = (YfC)constraint;
				RL node = cluster.a();
				RU edges = owner.structure.Wf(node);
				if (edges.C == 0)
				{
					return;
				}

				RY newNodes = new RY();
				Rq edgeCursor = edges.A();
				edgeCursor.v();
				while (edgeCursor.h)
				{
					Yh first = edgeCursor.S;
					Yh firstTwin = owner.structure.Kh(first);
					Yh second = owner.structure.WR(first);
					Yh secondTwin;
					// second is normalised so that, like first, it is the copy that does not end
					// at node. Both then start at splitNode, and their twins end at splitNode.
					if (second.e == node)
					{
						secondTwin = second;
						second = owner.structure.Kh(second);
					}
					else
					{
						secondTwin = owner.structure.Kh(second);
					}

					RL splitNode = owner.graph.p();
					owner.structure.Wj(splitNode);
					owner.graph.I(first, splitNode, first.e);
					owner.graph.I(second, splitNode, second.e);
					owner.graph.I(firstTwin, firstTwin.R, splitNode);
					owner.graph.I(secondTwin, secondTwin.R, splitNode);
					RU splitEdges = owner.structure.WR(splitNode);
					splitEdges.Y(first);
					splitEdges.Y(second);
					newNodes.Y(splitNode);
					edgeCursor.n();
				}

				Rn insets = null;
				if (owner.nodeInsets != null)
				{
					insets = RO.HA(owner.nodeInsets.j(node));
				}

				RU ringEdges = new RU();
				RL previous = newNodes.A();
				RR nodeCursor = newNodes.H();
				// Links the new nodes one after another, starting with previous = newNodes.A().
				// Each link edge and its reverse from Ki are registered with KG and mapped to the
				// removed node, and they get the node's insets when insets exist. Only the reverse
				// edge is passed to l().fH.
				while (nodeCursor.h)
				{
					RL current = nodeCursor.d;
					Yh edge = owner.graph.o(previous, current);
					if (owner.nodeInsets != null)
					{
						owner.edgeInsets.j(edge, insets);
					}

					owner.structure.KG(edge);
					owner.edgeOwners.j(edge, node);
					Yh reverse = owner.structure.Ki(edge);
					owner.structure.KG(reverse);
					owner.edgeOwners.j(reverse, node);
					owner.structure.l().fH(reverse);
					ringEdges.Y(edge);

					RU adjacent = owner.structure.WR(previous);
					// The link edge is placed in previous's adjacency list relative to p(), and
					// the reverse edge in current's list relative to t().
					owner.structure.F(previous, adjacent.p(), edge);
					adjacent = owner.structure.WR(current);
					owner.structure.F(current, adjacent.t(), reverse);

					previous = current;
					nodeCursor.G();
				}

				// After linking, the original node is given to Py with the link edges and is then
				// removed from the graph.
				owner.structure.Py(node, ringEdges);
				owner.graph.yR(node);
			}
		}

		internal sealed class InsetsListener : YOn
		{
			internal Yz insets;

			internal InsetsListener(Yz insets)
			{
				this.insets = insets;
			}

			/// <summary>
			/// Every part gets the original edge's insets, so a split does not lose them.
			/// </summary>
			public void sR(Yh original, Yh[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					insets.j(parts[i], insets.j(original));
				}
			}

			public void sP(Yh[] parts, Yh merged)
			{
				// The merged edge is given the value stored for parts[0].
				insets.j(merged, insets.j(parts[0]));
			}

			public void bR(Yh edge, YfR[] oldFaces, YfR[] newFaces)
			{
			}

			public void bP(Yh edge, YfR[] oldFaces, YfR[] newFaces)
			{
			}
		}

		internal sealed class OwnerListener : YOn
		{
			internal Yz owners;

			internal OwnerListener(Yz owners)
			{
				this.owners = owners;
			}

			/// <summary>
			/// Works the same way as InsetsListener but copies the owner node. Face changes
			/// reported through bR and bP are ignored by both listeners.
			/// </summary>
			public void sR(Yh original, Yh[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					owners.j(parts[i], owners.j(original));
				}
			}

			public void sP(Yh[] parts, Yh merged)
			{
				owners.j(merged, owners.j(parts[0]));
			}

			public void bR(Yh edge, YfR[] oldFaces, YfR[] newFaces)
			{
			}

			public void bP(Yh edge, YfR[] oldFaces, YfR[] newFaces)
			{
			}
		}
	}
}
