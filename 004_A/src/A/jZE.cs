/*
 * Splits a graph into components, lays out each component on its own and then arranges the
 * finished components next to each other. PF buckets nodes and edges by the component index LG
 * assigns. That index comes from connectivity, from ids read with the UC key and, optionally, from
 * parent links in FindComponents. PF then records each component's centers, bounds and padded
 * frame in ComponentInfo, and KG moves whole components according to the style bits in QG. Grid
 * styles rasterize each component into an OccupancyGrid and push later grids outward from a seed
 * grid until no cell is shared; RF buckets components the same way to ask LK whether each can be
 * laid out.
 */
namespace A
{
	using System;

	/// <summary>
	/// The layouter given to the first constructor is stored in the inherited AV; RF answers true
	/// without any checks while AV is null.
	/// </summary>
	public class JZE : JG
	{
		/// <summary>
		/// Preferred arrangement size; NG keeps both values above zero, and several styles use
		/// their width/height ratio.
		/// </summary>
		private double preferredWidth;

		private double preferredHeight;

		/// <summary>
		/// Key passed to graph.RE; when a map is found, only components holding a node for which
		/// its M returns true get laid out or checked, otherwise all do.
		/// </summary>
		public static readonly object HC = "y.layout.ComponentLayouter.LAYOUT_NODE_DPKEY";

		/// <summary>
		/// Key for a per-node value; nodes sharing an equal non-null value always end up in one
		/// component (see LG).
		/// </summary>
		public static readonly object UC = "y.layout.ComponentLayouter.GIVEN_COMPONENT_ID_DPKEY";

		/// <summary>
		/// Zero or below disables the grid; above zero, frame sizes are rounded to grid multiples
		/// and final moves snap to it.
		/// </summary>
		private double gridSpacing;

		/// <summary>
		/// Extra room added to each component's frame; CreateGrid also grows node and label
		/// rectangles by half of it on each side.
		/// </summary>
		private double componentSpacing;

		private bool groupingSupported;

		private bool componentArrangement;

		/// <summary>
		/// Low five bits pick the arrangement in KG; bits 32 and 64 are flags read there.
		/// </summary>
		private sbyte style;

		private bool considerLabels;

		/// <summary>
		/// Per-component data for the current PF call, read by KG and the center comparers and
		/// reset to null in PF's finally block.
		/// </summary>
		private JZE.ComponentInfo[] components;

		public JZE(YCE coreLayouter) : this()
		{
			AV = coreLayouter;
		}

		/// <summary>
		/// Defaults: style 1 (EJE.YE in KG), component spacing 45, preferred size 400 by 400, grid
		/// spacing left at 0 so no grid.
		/// </summary>
		public JZE()
		{
			groupingSupported = true;
			componentArrangement = true;
			style = 1;
			considerLabels = true;
			componentSpacing = 45.0;
			NG(400.0, 400.0);
		}

		/// <summary>
		/// The test is a negated positive check, so NaN also throws, because NaN &gt; 0 is false.
		/// </summary>
		public virtual void NG(double width, double height)
		{
			if (!(width > 0.0 && height > 0.0))
			{
				throw new System.ArgumentException("Width (" + width + ") and height (" + height + ") must be greater than 0.");
			}
			preferredWidth = width;
			preferredHeight = height;
		}

		/// <summary>
		/// Builds a fresh LY on each call, so changing the result leaves the settings alone.
		/// </summary>
		public virtual LY PG
		{
			get
			{
				return new LY(preferredWidth, preferredHeight);
			}
		}

		/// <summary>
		/// Every node and edge is bucketed by component and passed to YE. Each selected component's
		/// elements then go to OE, LK is asked, and they go back to YE. At the end every element is
		/// passed to OE and the component map to EC.
		/// </summary>
		public override bool RF(FZE graph)
		{
			if (graph.CS)
			{
				return true;
			}
			if (AV == null)
			{
				return true;
			}
			bool canLayout = true;
			IEE componentMap = graph.XS();
			int componentCount = this.LG(graph, componentMap);
			IES[] nodeLists = new IES[componentCount];
			IES[] edgeLists = new IES[componentCount];
			bool[] isLayoutComponent = new bool[componentCount];
			// Initial list capacity is the average share per component, at least 15: 100 nodes in
			// 3 components give 33, and 20 nodes in 5 give 15.
			int nodeCapacity = System.Math.Max(15, graph.XE / componentCount);
			int edgeCapacity = System.Math.Max(15, graph.ES / componentCount);
			OBE layoutNodes = graph.RE(JZE.HC);
			for (int i = 0; i < componentCount; i++)
			{
				nodeLists[i] = new IES(nodeCapacity);
				edgeLists[i] = new IES(edgeCapacity);
				// Without the HC map every component is checked; with it, components start
				// unchecked and the node loop marks those holding a selected node.
				isLayoutComponent[i] = (layoutNodes == null);
			}
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				edgeLists[componentMap.J(edge.O)].M(edge);
				graph.YE(edge);
			}
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				nodeLists[componentMap.J(node)].M(node);
				graph.YE(nodes.RE);
				if (layoutNodes != null && layoutNodes.M(node))
				{
					isLayoutComponent[componentMap.J(node)] = true;
				}
			}
			for (int i = 0; i < componentCount; i++)
			{
				if (!isLayoutComponent[i])
				{
					continue;
				}
				for (int j = nodeLists[i].Count - 1; j >= 0; j--)
				{
					graph.OE((KSE)nodeLists[i].NS(j));
				}
				for (int j = edgeLists[i].Count - 1; j >= 0; j--)
				{
					graph.OE((ABE)edgeLists[i].NS(j));
				}
				canLayout = LK(graph);
				for (int j = edgeLists[i].Count - 1; j >= 0; j--)
				{
					graph.YE((ABE)edgeLists[i].NS(j));
				}
				for (int j = nodeLists[i].Count - 1; j >= 0; j--)
				{
					graph.YE((KSE)nodeLists[i].NS(j));
				}
				// canLayout holds only the latest answer, so the break keeps a false from being
				// overwritten by a later true.
				if (!canLayout)
				{
					break;
				}
			}
			// Every component, checked or not, gets its elements passed to OE here, matching the
			// YE calls of the bucketing loops.
			for (int i = 0; i < componentCount; i++)
			{
				for (int j = nodeLists[i].Count - 1; j >= 0; j--)
				{
					graph.OE((KSE)nodeLists[i].NS(j));
				}
				for (int j = edgeLists[i].Count - 1; j >= 0; j--)
				{
					graph.OE((ABE)edgeLists[i].NS(j));
				}
			}
			graph.EC(componentMap);
			return canLayout;
		}

		/// <summary>
		/// Fills componentMap with indexes 0 to count-1 and returns the count. Without a UC map,
		/// connectivity alone decides; with one, nodes sharing a non-null id always share a
		/// component, and nodes without an id join by connectivity.
		/// </summary>
		protected virtual int LG(FZE graph, IEE componentMap)
		{
			OBE givenIds = graph.RE(JZE.UC);
			if (givenIds == null)
			{
				return this.FindComponents(graph, componentMap);
			}
			IES keys = new IES();
			IVC nodesById = new VAC();
			// The null key is registered up front, so nodes without an id collect under it without
			// entering keys; it is removed again after the loop.
			nodesById.D(null, new IES());
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				object key = givenIds.Q(node);
				DBE list = (DBE)nodesById.M(key);
				if (list == null)
				{
					list = new IES();
					nodesById.D(key, list);
					// keys holds each distinct non-null id once, in first-seen order.
					keys.M(key);
				}
				list.M(node);
			}
			DBE unassigned = (DBE)nodesById.M(null);
			nodesById.J(null);
			// When every node has an id, the ids alone define components, whatever the
			// connectivity.
			if (unassigned.Count == 0)
			{
				// With two or more ids, keys is passed to TLE.Z, and each node takes its key's
				// position in keys afterwards; ids b, a, b give two components.
				if (nodesById.V() >= 2)
				{
					TLE.Z(keys, null);
					for (int i = 0; i < keys.Count; i++)
					{
						HG cursor = ((DBE)nodesById.M(keys.NS(i))).HE();
						while (cursor.I)
						{
							KSE node = (KSE)cursor.Z();
							componentMap.G(node, i);
						}
					}
					return keys.Count;
				}
				// A single shared id puts the whole graph into component 0.
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					componentMap.G(nodes.RE, 0);
				}
				return 1;
			}
			// When nodesById.I holds, connectivity alone is used.
			if (nodesById.I)
			{
				return this.FindComponents(graph, componentMap);
			}
			// Mixed case: connected components come first and are remapped. idIndex maps a
			// connected component to the position of a key found in it; when several keys share
			// one, the last key in keys wins. keys is not reordered in this branch.
			int connectedCount = this.FindComponents(graph, componentMap);
			int[] idIndex = new int[connectedCount];
			for (int i = 0; i < idIndex.Length; i++)
			{
				idIndex[i] = -1;
			}
			for (int i = 0; i < keys.Count; i++)
			{
				HG cursor = ((DBE)nodesById.M(keys.NS(i))).HE();
				while (cursor.I)
				{
					KSE node = (KSE)cursor.Z();
					idIndex[componentMap.J(node)] = i;
				}
			}
			// Connected components with no id get fresh indexes from keys.Count upward. With keys
			// A, B, an A node and unassigned n in component 0, and only unassigned m in component
			// 1: idIndex is [0, 2], n gets 0, m gets 2, and 3 is returned.
			int count = keys.Count;
			for (int i = 0; i < idIndex.Length; i++)
			{
				if (idIndex[i] < 0)
				{
					idIndex[i] = count++;
				}
			}
			// Unassigned nodes are remapped first, because their lookup reads the
			// connected-component index from componentMap, which the next loop overwrites for id
			// nodes.
			HG unassignedCursor = unassigned.HE();
			while (unassignedCursor.I)
			{
				KSE node = (KSE)unassignedCursor.Z();
				componentMap.G(node, idIndex[componentMap.J(node)]);
			}
			// Id nodes take their key's position, so equal ids end up together even across
			// separate connected components.
			for (int i = 0; i < keys.Count; i++)
			{
				HG cursor = ((DBE)nodesById.M(keys.NS(i))).HE();
				while (cursor.I)
				{
					KSE node = (KSE)cursor.Z();
					componentMap.G(node, i);
				}
			}
			return count;
		}

		/// <summary>
		/// With ZG off or OIC.EE(graph) false, PEE.S alone fills componentMap. Otherwise, for each
		/// node whose GIC.P value matches another node's GIC.S value, graph.ZE(node, parent) is
		/// called and its result kept. PEE.S runs while these results are present, and afterwards
		/// each one is passed to graph.ME until the list is empty.
		/// </summary>
		private int FindComponents(FZE graph, IEE componentMap)
		{
			if (!this.ZG || !OIC.EE(graph))
			{
				return PEE.S(graph, componentMap);
			}
			OBE nodeIds = graph.RE(GIC.S);
			OBE parentIds = graph.RE(GIC.P);
			IVC nodesById = new VAC();
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				nodesById.D(nodeIds.Q(nodes.RE), nodes.RE);
			}
			UBE groupingEdges = new UBE();
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				object parentId = parentIds.Q(node);
				// Nodes without a parent id, or whose parent id matches no node, add nothing.
				if (parentId != null)
				{
					KSE parent = (KSE)nodesById.M(parentId);
					if (parent != null)
					{
						groupingEdges.EE(graph.ZE(node, parent));
					}
				}
			}
			int count = PEE.S(graph, componentMap);
			while (groupingEdges.Count > 0)
			{
				graph.ME(groupingEdges.US());
			}
			return count;
		}

		/// <summary>
		/// Full layout run: bucket elements by component, lay out and measure each component alone,
		/// then arrange the components when FG is true.
		/// </summary>
		public override void PF(FZE graph)
		{
			if (graph.CS)
			{
				return;
			}
			IEE componentMap = graph.XS();
			try
			{
				// Edges between different given ids are handed to hider.J before LG runs; hider.Q
				// is called only after the arrangement.
				KDC hider = new KDC(graph);
				OBE givenIds = graph.RE(JZE.UC);
				if (givenIds != null)
				{
					this.HideEdgesBetweenGivenComponents(hider, graph, givenIds);
				}
				int componentCount = this.LG(graph, componentMap);
				// One ComponentInfo per index from LG; DoLayout follows the same HC rule as in RF.
				this.components = new JZE.ComponentInfo[componentCount];
				OBE layoutNodes = graph.RE(JZE.HC);
				for (int i = 0; i < componentCount; i++)
				{
					this.components[i] = new JZE.ComponentInfo();
					this.components[i].DoLayout = (layoutNodes == null);
				}
				for (YBE edges = graph.ZS(); edges.O; edges.G())
				{
					ABE edge = edges.PE;
					this.components[componentMap.J(edge.O)].Edges.M(edge);
					graph.YE(edge);
				}
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					if (layoutNodes != null && layoutNodes.M(node))
					{
						this.components[componentMap.J(node)].DoLayout = true;
					}
					this.components[componentMap.J(node)].Nodes.M(node);
					graph.YE(nodes.RE);
				}
				QX monitor = QX.EE(graph);
				// Codes 8 to 13 are the EJE.GE variants in KG; for them the frame sizes below are
				// rounded up to whole units.
				int arrangement = (sbyte)this.QG & 31;
				bool packed = arrangement == 8 || arrangement == 9 || arrangement == 10 || arrangement == 11 || arrangement == 12 || arrangement == 13;
				for (int i = 0; i < componentCount; i++)
				{
					monitor.O();
					JZE.ComponentInfo component = this.components[i];
					// OriginalCenter is the mean YC and OC over the component's nodes, taken
					// before TK; the same sums after TK give LayoutCenter, and KG style 0 uses the
					// difference.
					component.OriginalCenter.S = 0.0;
					component.OriginalCenter.P = 0.0;
					for (REE nodes = component.Nodes.OS(); nodes.O; nodes.G())
					{
						component.OriginalCenter.S += graph.YC(nodes.RE);
						component.OriginalCenter.P += graph.OC(nodes.RE);
						graph.OE(nodes.RE);
					}
					component.OriginalCenter.S /= component.Nodes.Count;
					component.OriginalCenter.P /= component.Nodes.Count;
					for (YBE edges = component.Edges.DS(); edges.O; edges.G())
					{
						graph.OE(edges.PE);
					}
					// TG is called before and after TK: the first result becomes OriginalBounds,
					// the second BoundingBox and Bounds.
					JY box = this.TG(graph);
					component.OriginalBounds = new JY.DY(box.O, box.G, box.W, box.BE);
					if (component.DoLayout)
					{
						TK(graph);
					}
					box = this.TG(graph);
					component.BoundingBox = new AY(box.O, box.G, box.W, box.BE);
					component.Bounds = new JY.DY(box.O, box.G, box.W, box.BE);
					// With a grid, each side is rounded up to a grid multiple with one spare cell,
					// then componentSpacing is added: width 100, grid 10 and spacing 45 give
					// ceil(101/10) = 11, plus 1 = 12, times 10 = 120, plus 45 = 165.
					if (this.gridSpacing > 0.0)
					{
						double width = this.componentSpacing + (System.Math.Ceiling((box.W + 1.0) / this.gridSpacing) + 1.0) * this.gridSpacing;
						double height = this.componentSpacing + (System.Math.Ceiling((box.BE + 1.0) / this.gridSpacing) + 1.0) * this.gridSpacing;
						component.Frame.V(box.O, box.G, width, height);
					}
					else if (!packed)
					{
						// Without a grid and outside codes 8 to 13, the frame is just the box
						// grown by componentSpacing.
						component.Frame.V(box.O, box.G, box.W + this.componentSpacing, box.BE + this.componentSpacing);
					}
					else
					{
						// Packed styles round up: width 100 and spacing 45 give ceil(145.5) = 146.
						component.Frame.V(box.O, box.G, System.Math.Ceiling(0.5 + box.W + this.componentSpacing), System.Math.Ceiling(0.5 + box.BE + this.componentSpacing));
					}
					for (YBE edges = component.Edges.DS(); edges.O; edges.G())
					{
						graph.YE(edges.PE);
					}
					for (REE nodes = component.Nodes.OS(); nodes.O; nodes.G())
					{
						component.LayoutCenter.S += graph.YC(nodes.RE);
						component.LayoutCenter.P += graph.OC(nodes.RE);
						graph.YE(nodes.RE);
					}
					component.LayoutCenter.S /= component.Nodes.Count;
					component.LayoutCenter.P /= component.Nodes.Count;
				}
				// Before arranging, every node and edge of every component is passed to OE.
				for (int i = 0; i < componentCount; i++)
				{
					for (REE nodes = this.components[i].Nodes.OS(); nodes.O; nodes.G())
					{
						graph.OE(nodes.RE);
					}
					for (YBE edges = this.components[i].Edges.DS(); edges.O; edges.G())
					{
						graph.OE(edges.PE);
					}
				}
				// With FG false KG is never called, so this class does not move components
				// relative to each other.
				if (this.componentArrangement)
				{
					// Parallel arrays in component order: index i refers to the same component in
					// each, and KG's style 0 and the comparers index this.components with it.
					VSE[] nodeLists = new VSE[componentCount];
					UBE[] edgeLists = new UBE[componentCount];
					AY[] boundingBoxes = new AY[componentCount];
					JY.DY[] frames = new JY.DY[componentCount];
					for (int i = 0; i < componentCount; i++)
					{
						nodeLists[i] = this.components[i].Nodes;
						edgeLists[i] = this.components[i].Edges;
						boundingBoxes[i] = this.components[i].BoundingBox;
						frames[i] = this.components[i].Frame;
					}
					this.KG(graph, nodeLists, edgeLists, boundingBoxes, frames);
				}
				if (givenIds != null)
				{
					this.UnhideEdges(hider);
				}
				HDC.T(this, "done !");
			}
			finally
			{
				// Runs even when an exception is thrown, clearing the per-call component state and
				// passing componentMap to EC.
				this.components = null;
				graph.EC(componentMap);
			}
		}

		/// <summary>
		/// Measures through EJE.PE with RG passed twice; PF calls it before and after TK on each
		/// component.
		/// </summary>
		protected virtual JY TG(FZE graph)
		{
			return EJE.PE(graph, graph.IS(), graph.ZS(), this.RG, this.RG, true);
		}

		/// <summary>
		/// Passed to EJE.PE in TG; true by default.
		/// </summary>
		public virtual bool RG
		{
			get
			{
				return this.considerLabels;
			}
			set
			{
				this.considerLabels = value;
			}
		}

		/// <summary>
		/// The low five bits of QG choose the arrangement. Bit 32 (asIs) makes styles 2 to 7
		/// respect original positions, and bit 64 adds an extra pass to style 0. MG styles move
		/// components themselves; the closing loops then call VG for every component with its frame
		/// origin.
		/// </summary>
		protected virtual void KG(FZE graph, VSE[] nodes, UBE[] edges, AY[] boxes, JY[] frames)
		{
			sbyte styleBits = (sbyte)this.QG;
			bool asIs = (styleBits & 32) == 32;
			switch (styleBits & 31)
			{
			// Style 0 keeps each component near where it was: its frame shifts by original center
			// minus layout center. A center that moved from (50, 50) to (10, 20) during layout
			// shifts the frame by (40, 30).
			case 0:
			{
				for (int i = 0; i < frames.Length; i++)
				{
					JZE.ComponentInfo component = this.components[i];
					double dx = component.OriginalCenter.S - component.LayoutCenter.S;
					double dy = component.OriginalCenter.P - component.LayoutCenter.P;
					frames[i].Z(frames[i].O + dx, frames[i].G + dy, frames[i].W, frames[i].BE);
				}
				// Each frame becomes a node of a separate VZE graph, with the frame's size and
				// position. JQC runs on that graph with the settings set here, and the values read
				// back from each node's IC layout replace the frame, so JQC never sees the real
				// components.
				if ((styleBits & 64) == 64)
				{
					FZE helperGraph = new VZE();
					KSE[] helperNodes = new KSE[this.components.Length];
					for (int i = 0; i < this.components.Length; i++)
					{
						helperNodes[i] = helperGraph.IE();
						FQE layout = helperGraph.IC(helperNodes[i]);
						layout.Z(frames[i].W, frames[i].BE);
						layout.I(frames[i].O, frames[i].G);
					}
					JQC overlapRemover = new JQC();
					overlapRemover.JRE = true;
					overlapRemover.DRE = false;
					overlapRemover.RI = 0.0;
					overlapRemover.MRE = IZC.L;
					overlapRemover.PF(helperGraph);
					for (int i = 0; i < this.components.Length; i++)
					{
						FQE layout = helperGraph.IC(helperNodes[i]);
						frames[i].V(layout.R, layout.K, layout.F, layout.V);
					}
				}
				break;
			}
			// Style 1, and any unknown code, uses EJE.YE with the preferred ratio; the default 400
			// by 400 gives 1.
			case 1:
			default:
				EJE.YE(frames, null, this.preferredWidth / this.preferredHeight);
				break;
			// Style 2 places frames left to right in index order, or by original X center when
			// asIs is set. Each frame is centered vertically against the tallest Bounds height:
			// with a maximum of 100, a frame 60 high gets y = 20.
			case 2:
			{
				System.Nullable<int>[] order = new System.Nullable<int>[nodes.Length];
				double maxHeight = double.MinValue;
				for (int i = 0; i < order.Length; i++)
				{
					order[i] = i;
					maxHeight = System.Math.Max(maxHeight, this.components[i].Bounds.BE);
				}
				if (asIs)
				{
					TLE.Z(order, new JZE.CenterXComparer(this));
				}
				double x = 0.0;
				for (int i = 0; i < order.Length; i++)
				{
					int index = MAC.P(order[i]);
					frames[index].V(x, (maxHeight - frames[index].BE) * 0.5, frames[index].W, frames[index].BE);
					x += frames[index].W;
				}
				break;
			}
			// Mirrors style 2 vertically: top to bottom, centered against the widest Bounds width,
			// ordered by original Y center when asIs is set.
			case 3:
			{
				System.Nullable<int>[] order = new System.Nullable<int>[nodes.Length];
				double maxWidth = double.MinValue;
				for (int i = 0; i < order.Length; i++)
				{
					order[i] = i;
					maxWidth = System.Math.Max(maxWidth, this.components[i].Bounds.W);
				}
				if (asIs)
				{
					TLE.Z(order, new JZE.CenterYComparer(this));
				}
				double y = 0.0;
				for (int i = 0; i < order.Length; i++)
				{
					int index = MAC.P(order[i]);
					frames[index].V((maxWidth - frames[index].W) * 0.5, y, frames[index].W, frames[index].BE);
					y += frames[index].BE;
				}
				break;
			}
			// Grid packings: 4 closes gaps, 5 does neither, 6 is circular with closed gaps, 7 is
			// circular only.
			case 4:
				this.MG(graph, nodes, edges, boxes, frames, false, true, asIs);
				break;
			case 5:
				this.MG(graph, nodes, edges, boxes, frames, false, false, asIs);
				break;
			case 6:
				this.MG(graph, nodes, edges, boxes, frames, true, true, asIs);
				break;
			case 7:
				this.MG(graph, nodes, edges, boxes, frames, true, false, asIs);
				break;
			// Styles 8 to 13 pass the preferred size to EJE.GE; odd codes set its boolean, and
			// each pair shares the last argument 0, 1 or 2.
			case 8:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, false, 0);
				break;
			case 9:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, true, 0);
				break;
			case 10:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, false, 1);
				break;
			case 11:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, true, 1);
				break;
			case 12:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, false, 2);
				break;
			case 13:
				EJE.GE(frames, null, this.preferredWidth, this.preferredHeight, true, 2);
				break;
			}
			// Without a grid, each component moves so its box's KS/FS corner lands on its frame
			// origin.
			if (this.gridSpacing <= 0.0)
			{
				for (int i = 0; i < frames.Length; i++)
				{
					this.VG(graph, nodes[i], edges[i], new RY(frames[i].O, frames[i].G), boxes[i]);
				}
				return;
			}
			// With a grid, the move distance snaps down to a grid multiple: frame origin 37, box
			// KS 5 and grid 10 give floor(32/10) * 10 = 30, so the corner goes to 35 and keeps its
			// offset within the grid.
			for (int i = 0; i < frames.Length; i++)
			{
				double offsetX = System.Math.Floor((frames[i].O - boxes[i].KS) / this.gridSpacing) * this.gridSpacing;
				double offsetY = System.Math.Floor((frames[i].G - boxes[i].FS) / this.gridSpacing) * this.gridSpacing;
				double x = boxes[i].KS + offsetX;
				double y = boxes[i].FS + offsetY;
				this.VG(graph, nodes[i], edges[i], new RY(x, y), boxes[i]);
			}
		}

		/// <summary>
		/// When false, PF skips KG.
		/// </summary>
		public virtual bool FG
		{
			get
			{
				return this.componentArrangement;
			}
			set
			{
				this.componentArrangement = value;
			}
		}

		/// <summary>
		/// Shifts one component by the origin minus the box's KS/FS corner. Each node's EN
		/// location, shifted, is passed to RN; each edge's FN points, shifted, go to QN; edge
		/// labels follow in MoveEdgeLabels.
		/// </summary>
		protected virtual void VG(FZE graph, VSE nodes, UBE edges, RY origin, AY box)
		{
			double dx = -box.KS + origin.T;
			double dy = -box.FS + origin.R;
			for (REE cursor = nodes.OS(); cursor.O; cursor.G())
			{
				RY location = graph.EN(cursor.RE);
				graph.RN(cursor.RE, new RY(location.T + dx, location.R + dy));
			}
			for (YBE cursor = edges.DS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				// A fresh point list is built for each edge and passed to QN wrapped in a VY.
				DBE points = new IES();
				for (JU pointCursor = graph.FN(edge).L(); pointCursor.O; pointCursor.G())
				{
					RY point = (RY)pointCursor.SE;
					points.M(new RY(point.T + dx, point.R + dy));
				}
				graph.QN(edge, new VY(points));
			}
			this.MoveEdgeLabels(graph, nodes, edges, origin, box);
		}

		/// <summary>
		/// Only edges whose two ends both have non-null UC values that differ are passed to
		/// hider.J; edges touching a node without an id stay.
		/// </summary>
		private void HideEdgesBetweenGivenComponents(KDC hider, FZE graph, OBE givenIds)
		{
			for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				if (givenIds.Q(edge.O) != null && givenIds.Q(edge.G) != null && !givenIds.Q(edge.O).Equals(givenIds.Q(edge.G)))
				{
					hider.J(edge);
				}
			}
		}

		private void UnhideEdges(KDC hider)
		{
			hider.Q();
		}

		/// <summary>
		/// Gives edge labels from the JDE.S map the same offset as VG. Edges without a label array
		/// are skipped, and nothing happens without the map.
		/// </summary>
		private void MoveEdgeLabels(FZE graph, VSE nodes, UBE edges, RY origin, AY box)
		{
			OBE labelLayouts = graph.RE(JDE.S);
			if (labelLayouts == null)
			{
				return;
			}
			double dx = -box.KS + origin.T;
			double dy = -box.FS + origin.R;
			for (YBE cursor = edges.DS(); cursor.O; cursor.G())
			{
				ZDE[] labels = (ZDE[])labelLayouts.Q(cursor.PE);
				if (labels == null)
				{
					continue;
				}
				for (int i = 0; i < labels.Length; i++)
				{
					labels[i].F(labels[i].V + dx, labels[i].I + dy);
				}
			}
		}

		/// <summary>
		/// Values at or below 0 disable grid snapping and grid-sized frames.
		/// </summary>
		public virtual double AG
		{
			get
			{
				return this.gridSpacing;
			}
			set
			{
				this.gridSpacing = value;
			}
		}

		/// <summary>
		/// Besides frame padding, MG uses this (at least 25) as the cell size when no grid is set.
		/// </summary>
		public virtual double IG
		{
			get
			{
				return this.componentSpacing;
			}
			set
			{
				this.componentSpacing = value;
			}
		}

		/// <summary>
		/// Turns on the parent-link pass in FindComponents.
		/// </summary>
		public virtual bool ZG
		{
			get
			{
				return this.groupingSupported;
			}
			set
			{
				this.groupingSupported = value;
			}
		}

		/// <summary>
		/// Stored as an sbyte, so the cast keeps only the low eight bits of the LME value.
		/// </summary>
		public virtual LME QG
		{
			get
			{
				return (LME)this.style;
			}
			set
			{
				this.style = (sbyte)value;
			}
		}

		/// <summary>
		/// Rasterizes one component into cells of cellWidth by cellHeight. A first pass finds the
		/// cell range covered by node and label rectangles grown by half the spacing and by edge
		/// path points, and pads it by two cells per side. A second pass fills those cells.
		/// </summary>
		private JZE.OccupancyGrid CreateGrid(FZE graph, VSE nodes, UBE edges, double cellWidth, double cellHeight, bool closeGaps)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			OBE labelLayouts = graph.RE(JDE.S);
			JY.DY rect = new JY.DY();
			double halfSpacing = this.IG * 0.5;
			for (REE cursor = nodes.OS(); cursor.O; cursor.G())
			{
				FQE layout = graph.IC(cursor.RE);
				rect.V(layout.R - halfSpacing, layout.K - halfSpacing, layout.F + halfSpacing * 2.0, layout.V + halfSpacing * 2.0);
				minX = System.Math.Min(MAC.S(System.Math.Floor(rect.S / cellWidth)), minX);
				minY = System.Math.Min(MAC.S(System.Math.Floor(rect.P / cellHeight)), minY);
				maxX = System.Math.Max(MAC.S(System.Math.Floor((rect.S + rect.L) / cellWidth)), maxX);
				maxY = System.Math.Max(MAC.S(System.Math.Floor((rect.P + rect.T) / cellHeight)), maxY);
			}
			for (YBE cursor = edges.DS(); cursor.O; cursor.G())
			{
				VY path = graph.AN(cursor.PE);
				for (SY points = path.T(); points.O; points.G())
				{
					minX = System.Math.Min(minX, MAC.S(System.Math.Floor(points.NE.S / cellWidth)));
					maxX = System.Math.Max(maxX, MAC.S(System.Math.Floor(points.NE.S / cellWidth)));
					minY = System.Math.Min(minY, MAC.S(System.Math.Floor(points.NE.P / cellHeight)));
					maxY = System.Math.Max(maxY, MAC.S(System.Math.Floor(points.NE.P / cellHeight)));
				}
			}
			if (labelLayouts != null)
			{
				for (YBE cursor = edges.DS(); cursor.O; cursor.G())
				{
					ZDE[] labels = (ZDE[])labelLayouts.Q(cursor.PE);
					if (labels == null)
					{
						continue;
					}
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						rect.V(label.V - halfSpacing, label.I - halfSpacing, label.R + halfSpacing * 2.0, label.K + halfSpacing * 2.0);
						minX = System.Math.Min(MAC.S(System.Math.Floor(rect.S / cellWidth)), minX);
						minY = System.Math.Min(MAC.S(System.Math.Floor(rect.P / cellHeight)), minY);
						maxX = System.Math.Max(MAC.S(System.Math.Floor((rect.S + rect.L) / cellWidth)), maxX);
						maxY = System.Math.Max(MAC.S(System.Math.Floor((rect.P + rect.T) / cellHeight)), maxY);
					}
				}
			}
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			JZE.OccupancyGrid grid = new JZE.OccupancyGrid(minX, minY, maxX - minX, maxY - minY);
			for (REE cursor = nodes.OS(); cursor.O; cursor.G())
			{
				FQE layout = graph.IC(cursor.RE);
				rect.V(layout.R - halfSpacing, layout.K - halfSpacing, layout.F + halfSpacing * 2.0, layout.V + halfSpacing * 2.0);
				// FillRect's end bounds are exclusive, hence the +1: a rectangle whose sides fall
				// in cells -1 and 1 fills cells -1, 0 and 1.
				grid.FillRect(MAC.S(System.Math.Floor(rect.S / cellWidth)), MAC.S(System.Math.Floor(rect.P / cellHeight)), 1 + MAC.S(System.Math.Floor((rect.S + rect.L) / cellWidth)), 1 + MAC.S(System.Math.Floor((rect.P + rect.T) / cellHeight)));
			}
			for (YBE cursor = edges.DS(); cursor.O; cursor.G())
			{
				VY path = graph.AN(cursor.PE);
				// Each segment of the edge path is drawn cell by cell by RasterizeSegment.
				for (DU segments = path.D(); segments.O; segments.G())
				{
					CY segment = segments.U;
					JZE.RasterizeSegment(grid, segment.W.S, segment.W.P, segment.BE.S, segment.BE.P, cellWidth, cellHeight);
				}
			}
			if (labelLayouts != null)
			{
				for (YBE cursor = edges.DS(); cursor.O; cursor.G())
				{
					ZDE[] labels = (ZDE[])labelLayouts.Q(cursor.PE);
					if (labels == null)
					{
						continue;
					}
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						rect.V(label.V - halfSpacing, label.I - halfSpacing, label.R + halfSpacing * 2.0, label.K + halfSpacing * 2.0);
						grid.FillRect(MAC.S(System.Math.Floor(rect.S / cellWidth)), MAC.S(System.Math.Floor(rect.P / cellHeight)), 1 + MAC.S(System.Math.Floor((rect.S + rect.L) / cellWidth)), 1 + MAC.S(System.Math.Floor((rect.P + rect.T) / cellHeight)));
					}
				}
			}
			// CloseGaps runs last, after nodes, edges and labels are in.
			if (closeGaps)
			{
				grid.CloseGaps();
			}
			return grid;
		}

		/// <summary>
		/// Marks the cells a segment passes through. A segment within one column or row, or with a
		/// near-zero change, fills a straight run. Otherwise the walk steps along the major axis
		/// one cell border at a time, computes where the line crosses the next border and marks the
		/// cell at both crossings. Ends are swapped so the walk always runs with increasing major
		/// coordinate.
		/// </summary>
		internal static void RasterizeSegment(JZE.OccupancyGrid grid, double x1, double y1, double x2, double y2, double cellWidth, double cellHeight)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			// Near-zero tolerance per axis; whatever the digit loop yields, the Min caps it at
			// 1E-05.
			double epsilonX = 0.1;
			if (cellWidth > 1.0)
			{
				int digits = 1 + MAC.S(MAC.I(cellWidth));
				while (digits > 0)
				{
					epsilonX /= 10.0;
					digits /= 10;
				}
			}
			epsilonX = System.Math.Min(epsilonX, 1E-05);
			double epsilonY = 0.1;
			if (cellHeight > 1.0)
			{
				int digits = 1 + MAC.S(MAC.I(cellHeight));
				while (digits > 0)
				{
					epsilonY /= 10.0;
					digits /= 10;
				}
			}
			epsilonY = System.Math.Min(epsilonY, 1E-05);
			int startX = MAC.S(System.Math.Floor(x1 / cellWidth));
			int startY = MAC.S(System.Math.Floor(y1 / cellHeight));
			int endX = MAC.S(System.Math.Floor(x2 / cellWidth));
			int endY = MAC.S(System.Math.Floor(y2 / cellHeight));
			int columns = endX - startX;
			int rows = endY - startY;
			// A segment in one column fills that column between both rows inclusive: rows 2 and 5
			// fill rows 2 to 5.
			if (columns == 0 || System.Math.Abs(dx) < epsilonX)
			{
				grid.FillRect(startX, System.Math.Min(startY, endY), startX + 1, System.Math.Max(startY, endY) + 1);
				return;
			}
			if (rows == 0 || System.Math.Abs(dy) < epsilonY)
			{
				grid.FillRect(System.Math.Min(startX, endX), startY, System.Math.Max(startX, endX) + 1, startY + 1);
				return;
			}
			// Walking the axis with the larger change keeps |slope| below 1, so with the square
			// cells MG uses, each step moves less than one cell on the other axis, and marking row
			// and nextRow covers it.
			if (System.Math.Abs(dx) > System.Math.Abs(dy))
			{
				double slope = dy / dx;
				double step = cellWidth * slope;
				if (startX <= endX)
				{
					double y = y1;
					// nextY is the line's y at the right border of its start column: x1 = 30, cell
					// width 45 and slope 0.5 give y1 + (45 - 30) * 0.5 = y1 + 7.5.
					double nextY = ((System.Math.Floor(x1 / cellWidth) + 1.0) * cellWidth - x1) * slope + y1;
					for (int column = startX; column < endX; column++)
					{
						int row = MAC.S(System.Math.Floor(y / cellHeight));
						int nextRow = MAC.S(System.Math.Floor(nextY / cellHeight));
						grid.SetCell(column, row, true);
						if (row != nextRow)
						{
							grid.SetCell(column, nextRow, true);
						}
						y = nextY;
						nextY += step;
					}
					// After the loop, y is where the line enters the last column; the end cell is
					// marked too in case the line reaches another row inside it.
					int lastRow = MAC.S(System.Math.Floor(y / cellHeight));
					grid.SetCell(endX, lastRow, true);
					if (lastRow != endY)
					{
						grid.SetCell(endX, endY, true);
					}
				}
				else
				{
					// For right-to-left segments the walk starts from the second end, so the
					// column still increases.
					double y = y2;
					double nextY = ((System.Math.Floor(x2 / cellWidth) + 1.0) * cellWidth - x2) * slope + y2;
					for (int column = endX; column < startX; column++)
					{
						int row = MAC.S(System.Math.Floor(y / cellHeight));
						int nextRow = MAC.S(System.Math.Floor(nextY / cellHeight));
						grid.SetCell(column, row, true);
						if (row != nextRow)
						{
							grid.SetCell(column, nextRow, true);
						}
						y = nextY;
						nextY += step;
					}
					int lastRow = MAC.S(System.Math.Floor(y / cellHeight));
					grid.SetCell(startX, lastRow, true);
					if (lastRow != startY)
					{
						grid.SetCell(startX, startY, true);
					}
				}
				return;
			}
			// Steep case: the same walk with the axes exchanged.
			double inverseSlope = dx / dy;
			double stepX = cellHeight * inverseSlope;
			if (startY <= endY)
			{
				double x = x1;
				double nextX = ((System.Math.Floor(y1 / cellHeight) + 1.0) * cellHeight - y1) * inverseSlope + x1;
				for (int row = startY; row < endY; row++)
				{
					int column = MAC.S(System.Math.Floor(x / cellWidth));
					int nextColumn = MAC.S(System.Math.Floor(nextX / cellWidth));
					grid.SetCell(column, row, true);
					if (column != nextColumn)
					{
						grid.SetCell(nextColumn, row, true);
					}
					x = nextX;
					nextX += stepX;
				}
				int lastColumn = MAC.S(System.Math.Floor(x / cellWidth));
				grid.SetCell(lastColumn, endY, true);
				if (lastColumn != endX)
				{
					grid.SetCell(endX, endY, true);
				}
			}
			else
			{
				double x = x2;
				double nextX = ((System.Math.Floor(y2 / cellHeight) + 1.0) * cellHeight - y2) * inverseSlope + x2;
				for (int row = endY; row < startY; row++)
				{
					int column = MAC.S(System.Math.Floor(x / cellWidth));
					int nextColumn = MAC.S(System.Math.Floor(nextX / cellWidth));
					grid.SetCell(column, row, true);
					if (column != nextColumn)
					{
						grid.SetCell(nextColumn, row, true);
					}
					x = nextX;
					nextX += stepX;
				}
				int lastColumn = MAC.S(System.Math.Floor(x / cellWidth));
				grid.SetCell(lastColumn, startY, true);
				if (lastColumn != startX)
				{
					grid.SetCell(startX, startY, true);
				}
			}
		}

		/// <summary>
		/// Cell size comes from the grid spacing, scaled up to at least 10, or else from the
		/// component spacing, at least 25. Grids are ordered, and the first becomes the placed
		/// area. Each later grid is centered on that area, or on its own original box center when
		/// asIs is set, pushed until free and merged in. Its component then moves by the grid's
		/// total shift in cells.
		/// </summary>
		protected virtual void MG(FZE graph, VSE[] nodes, UBE[] edges, AY[] boxes, JY[] frames, bool circular, bool closeGaps, bool asIs)
		{
			double cellWidth;
			double cellHeight;
			if (this.AG > 0.0)
			{
				if (this.AG > 10.0)
				{
					cellWidth = this.AG;
					cellHeight = this.AG;
				}
				else
				{
					// Small grid spacings are multiplied: spacing 4 gives factor ceil(2.5) = 3 and
					// cells of 12, while spacing 10 gives factor 1.
					int factor = MAC.S(System.Math.Ceiling(10.0 / this.AG));
					if (factor < 1)
					{
						factor = 1;
					}
					cellWidth = cellHeight = this.AG * factor;
				}
			}
			else
			{
				// The default component spacing of 45 gives 45-unit cells.
				cellWidth = cellHeight = System.Math.Max(this.IG, 25.0);
			}
			JZE.GridInfo[] grids = new JZE.GridInfo[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
			{
				grids[i] = new JZE.GridInfo();
				grids[i].Index = i;
				grids[i].Grid = this.CreateGrid(graph, nodes[i], edges[i], cellWidth, cellHeight, closeGaps);
				// CellCount is the Cells.P() value that GridSizeComparer orders by.
				grids[i].CellCount = grids[i].Grid.Cells.P();
			}
			TLE.Z(grids, new JZE.GridSizeComparer());
			// placedGrid grows, since Place merges each later grid into it.
			JZE.OccupancyGrid placedGrid = grids[0].Grid;
			for (int j = 1; j < grids.Length; j++)
			{
				JZE.GridInfo info = grids[j];
				int centerX;
				int centerY;
				if (!asIs)
				{
					centerX = placedGrid.X + placedGrid.Width / 2;
					centerY = placedGrid.Y + placedGrid.Height / 2;
				}
				else
				{
					AY box = boxes[info.Index];
					centerX = (int)MAC.T((box.KS + box.HE * 0.5) / cellWidth);
					centerY = (int)MAC.T((box.FS + box.UE * 0.5) / cellHeight);
				}
				info.Grid.Place(placedGrid, centerX, centerY, this.preferredWidth / this.preferredHeight, circular);
				int index = info.Index;
				// GetShiftX/Y hold the total cells the grid moved since creation, so the new
				// origin is the box's S/P plus the shift times the cell size; VG does the move.
				this.VG(graph, nodes[index], edges[index], new RY(boxes[index].S + info.Grid.GetShiftX() * cellWidth, boxes[index].P + info.Grid.GetShiftY() * cellHeight), boxes[index]);
				// The grid is dropped after merging; placedGrid keeps a copy of its cells.
				info.Grid = null;
			}
		}

		/// <summary>
		/// Orders boxed component indexes by the X of each component's original center; used by
		/// style 2 when asIs is set.
		/// </summary>
		private sealed class CenterXComparer : System.Collections.IComparer
		{
			private readonly JZE owner;

			public CenterXComparer(JZE owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				int index = MAC.P((int?)o1);
				int index2 = MAC.P((int?)o2);
				return TLE.I(this.owner.components[index].OriginalCenter.S, this.owner.components[index2].OriginalCenter.S);
			}
		}

		/// <summary>
		/// Orders by the Y of the original center; used by style 3 when asIs is set.
		/// </summary>
		private sealed class CenterYComparer : System.Collections.IComparer
		{
			private readonly JZE owner;

			public CenterYComparer(JZE owner)
			{
				this.owner = owner;
			}

			public int Compare(object o1, object o2)
			{
				int index = MAC.P((int?)o1);
				int index2 = MAC.P((int?)o2);
				return TLE.I(this.owner.components[index].OriginalCenter.P, this.owner.components[index2].OriginalCenter.P);
			}
		}

		/// <summary>
		/// Record built in PF for one component: its nodes and edges, centers before and after TK,
		/// its bounds, and the padded Frame that KG arranges.
		/// </summary>
		internal sealed class ComponentInfo
		{
			internal VSE Nodes;

			internal UBE Edges;

			internal QY.ZY LayoutCenter;

			internal JY.DY Bounds;

			internal QY.ZY OriginalCenter;

			internal JY.DY OriginalBounds;

			internal JY.DY Frame;

			internal AY BoundingBox;

			/// <summary>
			/// PF overwrites this with the HC rule.
			/// </summary>
			internal bool DoLayout = true;

			public ComponentInfo()
			{
				this.Nodes = new VSE();
				this.Edges = new UBE();
				this.LayoutCenter = new QY.ZY();
				this.Bounds = new JY.DY();
				this.OriginalCenter = new QY.ZY();
				this.OriginalBounds = new JY.DY();
				this.Frame = new JY.DY();
			}
		}

		/// <summary>
		/// Occupied-cell bitmap on an integer lattice: X and Y are the grid's current cell
		/// position, Width and Height its size, and cell (x, y) sits at index (y - Y) * Width + (x
		/// - X) in Cells.
		/// </summary>
		internal sealed class OccupancyGrid
		{
			internal int Width;

			internal int Height;

			internal int X;

			internal int Y;

			/// <summary>
			/// Sum of all moves, read back by MG to shift the component.
			/// </summary>
			internal int ShiftX;

			internal int ShiftY;

			internal HVC Cells;

			internal OccupancyGrid(int x, int y, int width, int height)
			{
				this.Width = width;
				this.Height = height;
				this.X = x;
				this.ShiftX = 0;
				this.Y = y;
				this.ShiftY = 0;
				this.Cells = new HVC(width * height);
			}

			internal int GetShiftX()
			{
				return this.ShiftX;
			}

			internal int GetShiftY()
			{
				return this.ShiftY;
			}

			/// <summary>
			/// Fills columns x1 up to but not including x2 on each row from y1 up to y2, in global
			/// cell coordinates; SetRow throws outside the grid.
			/// </summary>
			internal void FillRect(int x1, int y1, int x2, int y2)
			{
				for (int y = y1; y < y2; y++)
				{
					this.SetRow(x1, x2, y, true);
				}
			}

			/// <summary>
			/// Records the first and last occupied cell of every row and column. It then marks each
			/// run of cells in a row that lies between the row's extremes and also within each
			/// column's extremes. A cell enclosed both ways becomes occupied, so pockets inside a
			/// component are not offered to others.
			/// </summary>
			internal void CloseGaps()
			{
				int[] rowMin = new int[this.Height];
				int[] rowMax = new int[this.Height];
				int[] columnMin = new int[this.Width];
				int[] columnMax = new int[this.Width];
				for (int i = 0; i < rowMin.Length; i++)
				{
					rowMin[i] = this.Width;
					rowMax[i] = -1;
				}
				for (int i = 0; i < columnMin.Length; i++)
				{
					columnMin[i] = this.Height;
					columnMax[i] = -1;
				}
				// Visits the indexes returned by Cells.V, starting at 0 and asking again past each
				// one until the result is negative.
				int index = this.Cells.V(0);
				while (index >= 0)
				{
					int column = index % this.Width;
					int row = index / this.Width;
					rowMin[row] = System.Math.Min(rowMin[row], column);
					columnMin[column] = System.Math.Min(columnMin[column], row);
					rowMax[row] = System.Math.Max(rowMax[row], column);
					columnMax[column] = System.Math.Max(columnMax[column], row);
					index = this.Cells.V(index + 1);
				}
				int offset = 0;
				for (int row = 0; row < this.Height; row++)
				{
					for (int column = rowMin[row]; column < rowMax[row]; column++)
					{
						if (columnMin[column] > row || columnMax[column] < row)
						{
							continue;
						}
						int end = column + 1;
						while (columnMin[end] <= row && columnMax[end] >= row)
						{
							end++;
						}
						this.Cells.S(offset + column, offset + end);
					}
					offset += this.Width;
				}
			}

			/// <summary>
			/// Places this grid against other, the placed area. It first moves its center to
			/// (centerX, centerY) and then searches nearby offsets for one with no shared cells.
			/// Circular mode tries rings of growing radius; otherwise a rectangle of offsets grows
			/// in the direction that keeps its ratio near aspectRatio. The grid is then merged into
			/// other.
			/// </summary>
			internal void Place(JZE.OccupancyGrid other, int centerX, int centerY, double aspectRatio, bool circular)
			{
				int currentCenterX = this.X + this.Width / 2;
				int currentCenterY = this.Y + this.Height / 2;
				this.Translate(centerX - currentCenterX, centerY - currentCenterY);
				if (circular)
				{
					int radius = 0;
					while (!this.TryPlaceOnCircle(other, 0, 0, radius))
					{
						radius++;
					}
				}
				else
				{
					int horizontal = 0;
					int vertical = 0;
					bool placed = this.TryMove(other, 0, 0);
					while (!placed)
					{
						// Ratios below 1 are inverted, so both measure distance from aspectRatio.
						// At 0,0 both are infinite and vertical grows first; then, with
						// aspectRatio 1, widening gives 1 against infinity, so horizontal grows
						// next.
						double widerRatio = (double)(horizontal + 1) / vertical / aspectRatio;
						double tallerRatio = (double)horizontal / (vertical + 1) / aspectRatio;
						if (widerRatio < 1.0)
						{
							widerRatio = 1.0 / widerRatio;
						}
						if (tallerRatio < 1.0)
						{
							tallerRatio = 1.0 / tallerRatio;
						}
						if (widerRatio < tallerRatio)
						{
							// Only the new outer columns at ±horizontal are tried, over rows 0 to
							// ±vertical; failed tries leave the position unchanged.
							horizontal++;
							placed = this.TryMove(other, -horizontal, 0) || this.TryMove(other, horizontal, 0);
							for (int dy = 1; !placed && dy <= vertical; dy++)
							{
								placed = this.TryMove(other, -horizontal, -dy) || this.TryMove(other, -horizontal, dy) || this.TryMove(other, horizontal, -dy) || this.TryMove(other, horizontal, dy);
							}
						}
						else
						{
							vertical++;
							placed = this.TryMove(other, 0, -vertical) || this.TryMove(other, 0, vertical);
							for (int dx = 1; !placed && dx <= horizontal; dx++)
							{
								placed = this.TryMove(other, dx, -vertical) || this.TryMove(other, dx, vertical) || this.TryMove(other, -dx, -vertical) || this.TryMove(other, -dx, vertical);
							}
						}
					}
				}
				other.Merge(this);
			}

			/// <summary>
			/// Tries the eight symmetric points of each step as offsets from the current position;
			/// radius 0 tries only staying put. It returns true on the first free offset, which
			/// TryMove has already applied.
			/// </summary>
			internal bool TryPlaceOnCircle(JZE.OccupancyGrid other, int centerX, int centerY, int radius)
			{
				if (radius == 0)
				{
					return this.TryMove(other, centerX, centerY);
				}
				int x = radius;
				int y = 0;
				int radiusSquared = radius * radius;
				int error = radiusSquared;
				while (x >= y)
				{
					if (this.TryMove(other, centerX + x, centerY + y) || this.TryMove(other, centerX + x, centerY - y) || this.TryMove(other, centerX - x, centerY + y) || this.TryMove(other, centerX - x, centerY - y))
					{
						return true;
					}
					if (this.TryMove(other, centerX + y, centerY + x) || this.TryMove(other, centerX + y, centerY - x) || this.TryMove(other, centerX - y, centerY + x) || this.TryMove(other, centerX - y, centerY - x))
					{
						return true;
					}
					// x moves inward only when error has reached radiusSquared, otherwise only y
					// advances; the loop ends once x < y, after one octant.
					if (error >= radiusSquared)
					{
						error += 2 - 2 * x + 2 * y;
						x--;
						y++;
					}
					else
					{
						error += 1 + 2 * y;
						y++;
					}
				}
				return false;
			}

			/// <summary>
			/// Keeps the move and adds it to the shift when nothing overlaps other; otherwise
			/// restores X and Y and returns false.
			/// </summary>
			private bool TryMove(JZE.OccupancyGrid other, int dx, int dy)
			{
				this.X += dx;
				this.Y += dy;
				if (!this.Overlaps(other))
				{
					this.ShiftX += dx;
					this.ShiftY += dy;
					return true;
				}
				this.X -= dx;
				this.Y -= dy;
				return false;
			}

			/// <summary>
			/// Returns false early when the rectangles do not intersect. Otherwise it walks the
			/// occupied cells of both grids in the shared window in row-major global order, moving
			/// the one that is behind up to the other's cell. It returns true on the first cell
			/// occupied in both.
			/// </summary>
			public bool Overlaps(JZE.OccupancyGrid other)
			{
				if (other.X >= this.X + this.Width)
				{
					return false;
				}
				if (other.Y >= this.Y + this.Height)
				{
					return false;
				}
				if (other.X + other.Width <= this.X)
				{
					return false;
				}
				if (other.Y + other.Height <= this.Y)
				{
					return false;
				}
				JZE.OccupancyGrid first = this;
				JZE.OccupancyGrid second = other;
				int left = System.Math.Max(first.X, second.X);
				int right = System.Math.Min(first.X + first.Width, second.X + second.Width);
				int top = System.Math.Max(first.Y, second.Y);
				int bottom = System.Math.Max(first.Y + first.Height, second.Y + second.Height);
				if (left >= right)
				{
					return false;
				}
				if (top >= bottom)
				{
					return false;
				}
				int firstIndex = first.NextCell(left, top, left, top, right, bottom);
				int secondIndex = second.NextCell(left, top, left, top, right, bottom);
				while (firstIndex >= 0 && secondIndex >= 0)
				{
					int firstX = firstIndex % first.Width + first.X;
					int secondX = secondIndex % second.Width + second.X;
					int firstY = firstIndex / first.Width + first.Y;
					int secondY = secondIndex / second.Width + second.Y;
					if (firstY == secondY && firstX == secondX)
					{
						return true;
					}
					if (firstY > secondY || (firstY == secondY && firstX > secondX))
					{
						secondIndex = second.NextCell(firstX, firstY, left, top, right, bottom);
					}
					else
					{
						firstIndex = first.NextCell(secondX, secondY, left, top, right, bottom);
					}
				}
				return false;
			}

			internal static int NextCell(JZE.OccupancyGrid grid, int x, int y, int left, int top, int right, int bottom)
			{
				return grid.NextCell(x, y, left, top, right, bottom);
			}

			/// <summary>
			/// Returns the local index of the first occupied cell at or after global cell (x, y),
			/// in row-major order, inside the window (right and bottom exclusive), or -1. Positions
			/// left of the window jump to column left in the same row; others jump to the start of
			/// the next row, where the next check moves them to left.
			/// </summary>
			public int NextCell(int x, int y, int left, int top, int right, int bottom)
			{
				int index = x - this.X + (y - this.Y) * this.Width;
				left -= this.X;
				right -= this.X;
				top -= this.Y;
				bottom -= this.Y;
				if (index < 0 || !(index % this.Width >= left && index % this.Width < right && index / this.Width >= top && index / this.Width < bottom))
				{
					index += index % this.Width >= left ? this.Width - index % this.Width : left - index % this.Width;
				}
				while ((index = this.Cells.V(index)) >= 0)
				{
					if (index % this.Width >= left && index % this.Width < right && index / this.Width >= top && index / this.Width < bottom)
					{
						return index;
					}
					index += index % this.Width >= left ? this.Width - index % this.Width : left - index % this.Width;
				}
				return -1;
			}

			/// <summary>
			/// Throws IndexOutOfRangeException for a cell outside the grid; true sets the cell
			/// through Cells.F, false clears it through Cells.R.
			/// </summary>
			public void SetCell(int x, int y, bool value)
			{
				if (x < this.X || x >= this.X + this.Width || y < this.Y || y >= this.Y + this.Height)
				{
					throw new System.IndexOutOfRangeException();
				}
				int index = (y - this.Y) * this.Width + x - this.X;
				if (value)
				{
					this.Cells.F(index);
					return;
				}
				this.Cells.R(index);
			}

			/// <summary>
			/// Row form of SetCell; x2 may equal the right edge because it is exclusive.
			/// </summary>
			public void SetRow(int x1, int x2, int y, bool value)
			{
				if (x1 < this.X || x2 > this.X + this.Width || y < this.Y || y >= this.Y + this.Height)
				{
					throw new System.IndexOutOfRangeException();
				}
				int from = (y - this.Y) * this.Width + x1 - this.X;
				int to = (y - this.Y) * this.Width + x2 - this.X;
				if (value)
				{
					this.Cells.S(from, to);
					return;
				}
				this.Cells.P(from, to);
			}

			/// <summary>
			/// Moves unconditionally, unlike TryMove; Place uses it for the initial centering.
			/// </summary>
			public void Translate(int dx, int dy)
			{
				this.X += dx;
				this.Y += dy;
				this.ShiftX += dx;
				this.ShiftY += dy;
			}

			/// <summary>
			/// Grows this grid with Resize to the union of both rectangles when other is not fully
			/// inside, then copies other's occupied cells by their global positions.
			/// </summary>
			public void Merge(JZE.OccupancyGrid other)
			{
				if (other.X < this.X || other.X >= this.X + this.Width || other.Y < this.Y || other.Y >= this.Y + this.Height || other.X + other.Width > this.X + this.Width || other.Y + other.Height > this.Y + this.Height)
				{
					this.Resize(System.Math.Min(other.X, this.X), System.Math.Min(other.Y, this.Y), System.Math.Max(other.X + other.Width, this.X + this.Width), System.Math.Max(other.Y + other.Height, this.Y + this.Height));
				}
				int index = other.Cells.V(0);
				while (index >= 0)
				{
					int x = index % other.Width + other.X;
					int y = index / other.Width + other.Y;
					int target = x - this.X + (y - this.Y) * this.Width;
					this.Cells.F(target);
					index = other.Cells.V(index + 1);
				}
			}

			/// <summary>
			/// Reallocates Cells and re-indexes every occupied cell by its global position, so the
			/// occupied set stays the same; ShiftX and ShiftY are untouched.
			/// </summary>
			internal void Resize(int left, int top, int right, int bottom)
			{
				int newWidth = right - left;
				HVC cells = new HVC(newWidth * (bottom - top));
				int index = this.Cells.V(0);
				while (index >= 0)
				{
					int x = index % this.Width + this.X;
					int y = index / this.Width + this.Y;
					cells.F(x - left + (y - top) * newWidth);
					index = this.Cells.V(index + 1);
				}
				this.Cells = cells;
				this.X = left;
				this.Y = top;
				this.Width = newWidth;
				this.Height = bottom - top;
			}

			/// <summary>
			/// Text form: a header with X and Y, then one line per row with '#' for occupied and
			/// '.' for free cells.
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(this.Width * this.Height + this.Height + 1);
				for (int i = 0; i < this.Height; i++)
				{
					for (int j = 0; j < this.Width; j++)
					{
						if (this.Cells.K(i * this.Width + j))
						{
							stringBuilder.Append('#');
						}
						else
						{
							stringBuilder.Append('.');
						}
					}
					stringBuilder.Append('\n');
				}
				return string.Concat(new object[]
				{
					"x: ",
					this.X,
					" y: ",
					this.Y,
					"\n",
					stringBuilder.ToString()
				});
			}
		}

		/// <summary>
		/// Pairs a grid with its component index, so the index survives the ordering.
		/// </summary>
		internal sealed class GridInfo
		{
			internal int Index;

			internal JZE.OccupancyGrid Grid;

			internal int CellCount;
		}

		private sealed class GridSizeComparer : System.Collections.IComparer
		{
			public GridSizeComparer()
			{
			}

			/// <summary>
			/// Passes second's count before first's, so the order is the reverse of what TLE.I
			/// gives for the pair.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				JZE.GridInfo first = (JZE.GridInfo)o1;
				JZE.GridInfo second = (JZE.GridInfo)o2;
				return TLE.I(second.CellCount, first.CellCount);
			}
		}
	}
}
