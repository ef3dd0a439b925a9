/*
 * Lays out a graph with a core layouter while arranging marked top-level nodes as side-by-side
 * columns around the result. Each marked node becomes a KIE element whose spaces and minimal width
 * come from the margin and size providers. Every other node is mapped to the element of its
 * nearest marked ancestor, or to a shared default element, and that map is handed to the core
 * layouter under OPE.LC. Afterwards the marked nodes are stretched to a common height and moved to
 * their element locations, and marked nodes whose element got no position are added in a row. The
 * parent provider and any earlier OPE.LC provider are swapped out only for the core layouter call.
 */
using System;

namespace A
{
	/// <summary>
	/// Layout stage that arranges marked top-level nodes side by side around the
	/// layout computed by the core layouter.
	/// </summary>
	public class ZIE : JG
	{
		/// <summary>
		/// Denotes whether the <see cref="KIE.H"/> flag of the elements is set.
		/// </summary>
		bool useActiveFlag;

		/// <summary>
		/// Minimal distance between two neighboring elements.
		/// </summary>
		double minKIEDist;

		public ZIE()
		{
		}

		/// <summary>
		/// Modification/retrieval of the <see cref="ZIE.minKIEDist"/> variable.
		/// </summary>
		public virtual double HY
		{
			get { return this.minKIEDist; }
			set { this.minKIEDist = value; }
		}

		/// <summary>
		/// Modification/retrieval of the <see cref="ZIE.useActiveFlag"/> variable.
		/// </summary>
		public virtual bool UY
		{
			get { return this.useActiveFlag; }
			set { this.useActiveFlag = value; }
		}

		/// <summary>
		/// Checks whether the core layouter can handle the graph.
		/// </summary>
		/// <param name="graph">The graph under investigation.</param>
		public override bool RF(FZE graph)
		{
			// Without a core layouter this returns false rather than throwing.
			return AV != null && AV.RF(graph);
		}

		/// <summary>
		/// Lays out the graph with the core layouter and places the marked
		/// top-level nodes around the result.
		/// </summary>
		/// <param name="graph">The graph to work on.</param>
		public override void PF(FZE graph)
		{
			if (graph.CS)
			{
				return;
			}
			OBE markedProvider = graph.RE(GIC.L);
			OBE idProvider = graph.RE(GIC.S);
			OBE parentProvider = graph.RE(GIC.P);
			// Without all three providers no marked top-level node can be found, so the core
			// layouter runs alone.
			if (markedProvider == null || idProvider == null || parentProvider == null)
			{
				AV.PF(graph);
				return;
			}

			// Collecting every id first lets the next loop recognize top-level nodes: nodes whose
			// parent id belongs to no node in the graph.
			IAC ids = new IAC();
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				ids.M(idProvider.Q(nc.RE));
			}

			VSE markedNodes = new VSE();
			IVC elements = new VAC();
			IVC nodesById = new VAC();
			int counter = 0;
			OBE marginProvider = graph.RE(GIC.T);
			OBE sizeProvider = graph.RE(GIC.R);
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				nodesById.D(idProvider.Q(node), node);
				// Only marked top-level nodes get an element, and the Contains check keeps a node
				// from getting two.
				if (!markedProvider.M(node) || ids.Contains(parentProvider.Q(node)) || markedNodes.Contains(node))
				{
					continue;
				}
				markedNodes.M((object)node);
				// The counter gives each key a distinct index, which CenterKey uses to break ties
				// between equal centers.
				MarginElement element = new MarginElement(new CenterKey(graph, node, counter++));
				element.EE = 0d;
				element.BE = 0d;
				if (marginProvider != null)
				{
					MY margins = MAC.S(marginProvider.Q(node));
					if (margins != null)
					{
						element.BE = margins.P;
						element.EE = margins.T;
					}
				}
				if (sizeProvider != null)
				{
					object size = sizeProvider.Q(node);
					if (size is LY)
					{
						element.W = ((LY)size).HE;
					}
				}
				// The margins are stored before minKIEDist is added to the trailing space, so any
				// space added later can be told apart from the real margins; e.g. a trailing
				// margin of 5 and a minKIEDist of 10 give EE 15 with initialTrailing 5.
				element.initialLeading = element.BE;
				element.initialTrailing = element.EE;
				element.EE = element.EE + minKIEDist;
				element.H = useActiveFlag;
				elements.D(node, element);
			}

			KDC hider = new KDC(graph);
			System.Collections.IComparer order = new ElementComparer(elements);
			// Hiding the marked nodes means the core layouter sees only the remaining nodes.
			hider.J(markedNodes);
			for (YBE ec = hider.BE(); ec.O; ec.G())
			{
				EJE.G(graph, ec.PE);
			}

			if (graph.CS)
			{
				//only marked nodes: place them in a row
				hider.Q();
				if (useActiveFlag)
				{
					// The sort compares the centers of the current node layouts; without the
					// active flag the row keeps the marked list order.
					markedNodes.XE(order);
				}
				double maxHeight = 0d;
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					maxHeight = Math.Max(maxHeight, graph.JC(nc.RE).V);
				}
				double x = 0d;
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					FQE layout = graph.JC(nc.RE);
					// Each node gets the tallest height and sits at y 0, starting minKIEDist after
					// the right edge of the node before it.
					layout.Z(layout.F, maxHeight);
					layout.I(x, 0d);
					x += layout.F + minKIEDist;
				}
				return;
			}

			// The key of the default element has no node, so CenterKey sorts it before every
			// marked node's element.
			KIE defaultElement = new KIE((System.IComparable)new CenterKey(graph, null, ++counter));
			defaultElement.H = false;
			defaultElement.BE = 0d;
			defaultElement.EE = minKIEDist;
			// During the core layout, a node whose parent is a hidden marked node reports that
			// marked node's own parent instead.
			PO redirectedParents = new ParentRedirector(parentProvider, nodesById, markedNodes);
			graph.TC(GIC.P);
			graph.LC(GIC.P, redirectedParents);
			IEE elementMap = graph.XS();
			IAC usedNodes = new IAC();
			for (REE nc = graph.IS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				KIE element = defaultElement;
				object parentId = parentProvider.Q(node);
				// The walk stops at the first marked ancestor; if an id leaves the graph first,
				// the node keeps the default element.
				while (ids.Contains(parentId))
				{
					KSE parent = (KSE)nodesById.M(parentId);
					if (markedNodes.Contains(parent))
					{
						element = (KIE)elements.M(parent);
						usedNodes.M(parent);
						break;
					}
					parentId = parentProvider.Q(parent);
				}
				elementMap.H(node, element);
			}

			// With the active flag, marked nodes that no visible node maps to still need room.
			// Their width plus minKIEDist goes to the trailing space of the preceding used
			// element, or is carried forward as leading space of the next used one; e.g. unused
			// widths 30 and 20 before the first used element, with minKIEDist 10, add 70 to its
			// leading space.
			if (usedNodes.Count != markedNodes.Count && useActiveFlag)
			{
				//add the widths of unused nodes to the spaces of their neighbors
				markedNodes.XE(order);
				double pending = 0d;
				KIE previous = null;
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					KSE node = nc.RE;
					KIE element = (KIE)elements.M(node);
					if (usedNodes.Contains(node))
					{
						element.BE = element.BE + pending;
						pending = 0d;
						previous = element;
					}
					else
					{
						double width = graph.JC(node).F;
						if (previous != null)
						{
							previous.EE = previous.EE + width + minKIEDist;
						}
						else
						{
							pending += width + minKIEDist;
						}
					}
				}
			}

			// The earlier OPE.LC provider is removed for the core layout and put back afterwards,
			// so only that call sees the element map.
			OBE oldProvider = graph.RE(OPE.LC);
			if (oldProvider != null)
			{
				graph.TC(oldProvider);
			}
			graph.LC(OPE.LC, elementMap);
			AV.PF(graph);
			graph.TC(GIC.P);
			graph.LC(GIC.P, parentProvider);
			graph.TC(OPE.LC);
			if (oldProvider != null)
			{
				graph.LC(OPE.LC, oldProvider);
			}
			graph.EC(elementMap);
			HY bounds = graph.DC();
			hider.Q();

			// The column height spans the vertical extent of the core layout, widened by each
			// marked node's top and bottom margins, or by 10 on each side without a margin
			// provider; the size provider can only raise it.
			double top = bounds.P;
			double bottom = bounds.P + bounds.L;
			if (marginProvider != null)
			{
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					MY margins = MAC.S(marginProvider.Q(nc.RE));
					if (margins != null)
					{
						top = Math.Min(bounds.P - margins.S, top);
						bottom = Math.Max(bounds.P + bounds.L + margins.L, bottom);
					}
				}
			}
			else
			{
				top -= 10d;
				bottom += 10d;
			}
			double height = bottom - top;
			if (sizeProvider != null)
			{
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					object size = sizeProvider.Q(nc.RE);
					if (size is LY)
					{
						double minHeight = ((LY)size).UE;
						if (height < minHeight)
						{
							height = minHeight;
						}
					}
				}
			}

			// lastEnd is the right edge of the last placed column, and maxEnd is the rightmost
			// edge of any column placed through its element.
			bool placed = false;
			double lastEnd = double.NaN;
			double maxEnd = double.MinValue;
			if (usedNodes.G)
			{
				placed = true;
				lastEnd = maxEnd = defaultElement.CE + defaultElement.PE;
			}
			for (REE nc = markedNodes.OS(); nc.O; nc.G())
			{
				KSE node = nc.RE;
				KIE element = (KIE)elements.M(node);
				FQE layout = graph.IC(node);
				// A negative RE means the core layouter gave the element no position; with the
				// active flag, such a node goes directly right of the last column, but only once
				// some column has been placed.
				if (element.RE < 0)
				{
					if (placed && useActiveFlag)
					{
						layout.Z(layout.F, height);
						layout.I(lastEnd + minKIEDist, top);
						lastEnd = layout.R + layout.F;
					}
					continue;
				}

				double leading = 0d;
				double trailing = 0d;
				if (element is MarginElement)
				{
					MarginElement marginElement = (MarginElement)element;
					// Space added beyond the initial margins is cut off the node's width; e.g. CE
					// 100, PE 80, unchanged leading and trailing raised by 10 give a node at x 100
					// with width 70.
					leading = element.BE - marginElement.initialLeading;
					trailing = element.EE - marginElement.initialTrailing;
				}
				layout.Z(element.PE - (leading + trailing), height);
				layout.I(element.CE + leading, top);
				lastEnd = layout.R + layout.F;
				maxEnd = Math.Max(lastEnd, maxEnd);
				// Marked nodes before the first positioned one in list order have no column yet,
				// so they are stacked leftwards from its left edge, each minKIEDist apart.
				if (!placed && useActiveFlag)
				{
					//place the preceding nodes to the left of the first placed one
					REE back = markedNodes.OS();
					while (back.O && back.SE != (object)node)
					{
						back.G();
					}
					// The iterator stands on the current node, so one step back reaches the node
					// just before it.
					back.W();
					double start = layout.R;
					while (back.O)
					{
						FQE previousLayout = graph.IC(back.RE);
						previousLayout.Z(previousLayout.F, height);
						previousLayout.I(start - previousLayout.F - minKIEDist, top);
						start -= previousLayout.F + minKIEDist;
						back.W();
					}
				}
				placed = true;
			}

			// Without the active flag, nodes whose element got no position are added after the
			// rightmost column.
			if (!useActiveFlag)
			{
				for (REE nc = markedNodes.OS(); nc.O; nc.G())
				{
					KSE node = nc.RE;
					KIE element = (KIE)elements.M(node);
					if (element.RE < 0)
					{
						FQE layout = graph.IC(node);
						layout.Z(layout.F, height);
						layout.I(maxEnd + minKIEDist, top);
						maxEnd = layout.R + layout.F;
					}
				}
			}
		}

		/// <summary>
		/// Compares nodes by the elements assigned to them.
		/// </summary>
		private sealed class ElementComparer : System.Collections.IComparer
		{
			private readonly IVC elements;

			public ElementComparer(IVC elements)
			{
				this.elements = elements;
			}

			public int Compare(object o1, object o2)
			{
				// Both nodes must have elements in the map; the order is that of the elements'
				// keys.
				System.IComparable first = (System.IComparable)elements.M(o1);
				System.IComparable second = (System.IComparable)elements.M(o2);
				return first.CompareTo((object)second);
			}
		}

		/// <summary>
		/// Parent provider that skips marked nodes.
		/// </summary>
		private sealed class ParentRedirector : PO
		{
			private readonly OBE parents;
			private readonly IVC nodesById;
			private readonly VSE markedNodes;

			public ParentRedirector(OBE parents, IVC nodesById, VSE markedNodes)
			{
				this.parents = parents;
				this.nodesById = nodesById;
				this.markedNodes = markedNodes;
			}

			public override object Q(object key)
			{
				// Only one level is skipped: the parent's own parent id is returned without
				// checking whether that node is marked too.
				object parentId = parents.Q(key);
				object parent = nodesById.M(parentId);
				if (markedNodes.Contains(parent))
				{
					return parents.Q(parent);
				}
				return parentId;
			}
		}

		/// <summary>
		/// Element that remembers its initial spaces.
		/// </summary>
		private class MarginElement : KIE
		{
			/// <summary>
			/// These hold the margins before minKIEDist and the widths of unused neighbors were
			/// added; PF subtracts them to recover the added amount.
			/// </summary>
			internal double initialLeading;
			internal double initialTrailing;

			public MarginElement(System.IComparable key) : base(key)
			{
			}
		}

		/// <summary>
		/// Orders nodes by the center of their layout, then by their index.
		/// </summary>
		private class CenterKey : System.IComparable
		{
			private readonly FZE graph;
			private readonly KSE node;
			private int index;

			public CenterKey(FZE graph, KSE node, int index)
			{
				this.graph = graph;
				this.node = node;
				this.index = index;
			}

			public virtual int CompareTo(object o)
			{
				// Keys with a node compare by horizontal layout center, then by index; a key
				// without a node sorts before any key with one, and two keys without a node are
				// equal.
				CenterKey other = (CenterKey)o;
				if (node != null)
				{
					if (other.node == null)
					{
						return 1;
					}
					FQE layout = graph.JC(node);
					FQE otherLayout = graph.JC(other.node);
					double center = layout.R + layout.F * 0.5;
					double otherCenter = otherLayout.R + otherLayout.F * 0.5;
					int res = TLE.I(center, otherCenter);
					if (res != 0)
					{
						return res;
					}
					return TLE.I(index, other.index);
				}
				if (o == (object)this || other.node == null)
				{
					return 0;
				}
				return -1;
			}
		}
	}
}
