/*
 * Inserts extra layers of label nodes into a layered graph so that edge labels get their own
 * space, then sizes those nodes and positions the labels. S(VSE[]) runs first: it decides after
 * which layers a label layer is needed, splits the outgoing edges of such layers with label nodes,
 * assigns each label to one node of its edge's dummy chain and stacks the labels inside that node.
 * After the layout, P(UBE) shifts the labels by the final node positions and places the remaining
 * labels beside the horizontal segments at the edge ends. The nodeLabels map built by S(VSE[]) is
 * read by P(UBE), so the calls must happen in that order, and L() drops all references afterwards.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Inserts label nodes and label layers into a layered graph and places the edge labels
	/// at these nodes and at the ends of the edges.
	/// </summary>
	internal class HFS
	{
		private FZE graph;

		/// <summary>
		/// Lists of labels per label node, created in S(VSE[]) and handed to the graph at the end
		/// of P(UBE).
		/// </summary>
		private IEE nodeLabels;

		private bool labelingEnabled;

		/// <summary>
		/// Layer index of each node; chain walks step this index by one per dummy node.
		/// </summary>
		private IEE layerIds;

		/// <summary>
		/// Maps dummy and label nodes to the edge they stand for; a null entry marks an ordinary
		/// node.
		/// </summary>
		private IEE realEdges;

		/// <summary>
		/// Edges whose direction was reversed; used to swap the source and target ends when
		/// choosing a label node and to mirror label offsets.
		/// </summary>
		private OBE reversedEdges;

		/// <summary>
		/// When true (the default), a label layer follows a layer only if a labeled edge leaving it
		/// crosses no label-capable layer; when false every layer except the last gets one.
		/// </summary>
		private bool compactLabelLayers;

		public HFS(FZE graph, IEE layerIds, IEE realEdges, OBE reversedEdges)
		{
			this.graph = graph;
			this.layerIds = layerIds;
			this.realEdges = realEdges;
			this.reversedEdges = reversedEdges;
			compactLabelLayers = true;
		}

		/// <summary>
		/// Sort order for end labels: placement 1 first and placement 2 last; within one placement,
		/// side 16 comes before side 32, then all other sides.
		/// </summary>
		private static IComparer labelOrder = new HFS.LabelPlacementComparer(false);

		private static IComparer reverseLabelOrder = new HFS.LabelPlacementComparer(true);

		public virtual bool K()
		{
			return labelingEnabled;
		}

		public virtual void P(bool enabled)
		{
			labelingEnabled = enabled;
		}

		/// <summary>
		/// Adds label layers between the given layers where needed and assigns the edge labels to label nodes.
		/// </summary>
		public virtual VSE[] S(VSE[] layers)
		{
			// Labeling that is switched off, or a graph without a label map, leaves the layers
			// unchanged.
			if (!IsLabelingActive())
			{
				return layers;
			}

			IEE nodeTypes = VPE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			// Position of each node within its layer, indexed by the node's U; the comparators
			// below are built from these positions and passed to DS to reorder the edges.
			int[] positionInLayer = new int[graph.BS];
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				int position = 0;
				for (REE nodes = layers[layerIndex].OS(); nodes.O; nodes.G())
				{
					positionInLayer[nodes.RE.U] = position;
					position++;
				}
			}

			IComparer sourceComparer = new WFS(positionInLayer, 0);
			IComparer targetComparer = new WFS(positionInLayer, 1);
			graph.DS(targetComparer, sourceComparer);
			MBE result = new MBE();
			// One layer type per layer, kept aligned with the indices in result; label layers are
			// inserted at their own index further down.
			DBE layerTypes = new IES(layers.Length * 2);
			for (int i = 0; i < layers.Length; i++)
			{
				layerTypes.M(VPE.S(layers[i], (OBE)nodeTypes));
			}

			for (int i = 0; i < layers.Length; i++)
			{
				VSE layer = layers[i];
				// Index this layer gets in result, and the index of the label layer that may
				// follow it.
				object layerId = result.Count;
				object labelLayerId = result.Count + 1;
				result.M(layer);
				OBE labelMap = graph.RE(JDE.S);
				bool needsLabelLayer = !compactLabelLayers;
				QEE cell = layer.LE;
				// The first loop stops once a label layer is known to be needed; the loop after it
				// assigns layer ids to the nodes it did not reach.
				for (; cell != null && !needsLabelLayer; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					layerIds.H(node, layerId);
					// Dummy nodes are skipped, so each chain is judged from the ordinary node it
					// starts at.
					if (realEdges.Q(node) != null)
					{
						continue;
					}

					for (ABE edge = node.AE; edge != null && !needsLabelLayer; edge = edge.SE)
					{
						ABE realEdge = (ABE)realEdges.Q(edge.G);
						ZDE[] labels;
						if (realEdge != null)
						{
							labels = (ZDE[])labelMap.Q(realEdge);
						}
						else
						{
							labels = (ZDE[])labelMap.Q(edge);
						}

						if (labels != null && labels.Length > 0 && !HasLabelLayerOnPath(edge, layerTypes))
						{
							needsLabelLayer = true;
						}
					}
				}

				for (; cell != null; cell = cell.T())
				{
					layerIds.H(cell.K, layerId);
				}

				// The last layer never gets a label layer, because nothing lies below it.
				if (needsLabelLayer && i < layers.Length - 1)
				{
					VSE labelLayer = new VSE();
					result.M(labelLayer);
					layerTypes.M(result.Count - 1, VPE.SE);
					for (REE nodes = layer.OS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						// The out-degree is read once before splitting, because new out-edges of
						// node are created inside the loop.
						int outDegree = node.VE;
						YBE outEdges = node.JE();
						for (; outDegree > 0; outDegree--)
						{
							ABE edge = outEdges.PE;
							KSE target = edge.G;
							KSE labelNode = graph.IE();
							nodeTypes.H(labelNode, VPE.SE);
							// Placeholder size; ArrangeLabelNodes later sets the size from the
							// labels.
							graph.TN(labelNode, 1d, 1d);
							ABE firstHalf = graph.ZE(node, labelNode);
							ABE secondHalf = graph.ZE(labelNode, target);
							graph.ZC(firstHalf).I = graph.ZC(edge).I;
							graph.ZC(secondHalf).Z = graph.ZC(edge).Z;
							// The label node stands for the real edge of node if node is a dummy,
							// otherwise that of the target, and otherwise for the split edge
							// itself.
							object realEdge = realEdges.Q(node);
							if (realEdge == null)
							{
								realEdge = realEdges.Q(target);
							}

							if (realEdge == null)
							{
								realEdge = edge;
							}

							realEdges.H(labelNode, realEdge);
							labelLayer.M(labelNode);
							layerIds.H(labelNode, labelLayerId);
							graph.YE(edge);
							outEdges.G();
						}
					}
				}
			}

			// A chain has at most one node per layer, so the number of layers bounds its length.
			KSE[] chainNodes = new KSE[result.Count];
			nodeLabels = graph.XS();
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				// Only edges from an ordinary node into a dummy node start a chain, so each chain
				// is walked exactly once.
				if (realEdges.Q(edge.O) != null || realEdges.Q(edge.G) == null)
				{
					continue;
				}

				ABE realEdge = (ABE)realEdges.Q(edge.G);
				ZDE[] labels = S(realEdge);
				if (labels == null || labels.Length <= 0)
				{
					continue;
				}

				int count = 0;
				ABE chainEdge = edge;
				// Walks the dummy chain and collects the nodes that lie in label-type layers (SE,
				// BE or W).
				while (realEdges.Q(chainEdge.G) != null)
				{
					KSE dummy = chainEdge.G;
					object layerType = layerTypes.NS(layerIds.J(dummy));
					if (layerType == VPE.SE || layerType == VPE.BE || layerType == VPE.W)
					{
						chainNodes[count++] = dummy;
					}

					chainEdge = dummy.AE;
				}

				for (int k = 0; k < labels.Length; k++)
				{
					KSE labelNode;
					// Placement 1 takes the chain node nearest the source and placement 2 the node
					// nearest the target; for reversed edges the two ends swap. Placements 0, 4
					// and 7 take the middle node; for example, with count 3 that is chainNodes[1].
					switch (GetPlacement(labels[k].Q))
					{
						case 2:
							labelNode = chainNodes[reversedEdges.M(realEdge) ? 0 : count - 1];
							break;
						case 1:
							labelNode = chainNodes[reversedEdges.M(realEdge) ? count - 1 : 0];
							break;
						case 0:
						case 4:
							labelNode = chainNodes[count / 2];
							break;
						default:
							labelNode = chainNodes[0];
							break;
					}

					AddLabel(labelNode, labels[k]);
				}
			}

			ArrangeLabelNodes();
			return (VSE[])result.GE(new VSE[result.Count]);
		}

		/// <summary>
		/// Creates the label list for a node on first use.
		/// </summary>
		private void AddLabel(KSE node, ZDE label)
		{
			MBE labels = (MBE)nodeLabels.Q(node);
			if (labels == null)
			{
				labels = new MBE();
				nodeLabels.H(node, labels);
			}

			labels.M(label);
		}

		/// <summary>
		/// Returns the largest label width (R), or 0 for an empty list.
		/// </summary>
		internal virtual double S(DBE labels)
		{
			double maxWidth = 0d;
			for (int i = 0; i < labels.Count; i++)
			{
				maxWidth = Math.Max(((ZDE)labels.NS(i)).R, maxWidth);
			}

			return maxWidth;
		}

		/// <summary>
		/// Sizes each label node and sets label coordinates relative to its top-left corner. The
		/// edge line runs at x = leftWidth: side 16 labels lie to its right, side 32 labels to its
		/// left, and all others are centred on it.
		/// </summary>
		private void ArrangeLabelNodes()
		{
			DBE rightLabels = new IES(5);
			DBE leftLabels = new IES(5);
			DBE centerLabels = new IES(5);
			sbyte[] placementOrder = new sbyte[] { 1, 4, 0, 2 };
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				MBE labelList = (MBE)nodeLabels.Q(node);
				if (labelList == null)
				{
					continue;
				}

				ZDE[] labels = (ZDE[])labelList.GE(new ZDE[labelList.Count]);
				ABE realEdge = (ABE)realEdges.Q(node);
				if (realEdge == null)
				{
					throw new InvalidOperationException("realEdge == null: Can't be!!!");
				}

				double rightWidth = 0d;
				double leftWidth = 0d;
				double centerWidth = 0d;
				for (int i = 0; i < labels.Length; i++)
				{
					ZDE label = labels[i];
					int side = (sbyte)label.Q.O;
					if (side == 16)
					{
						rightWidth = Math.Max(rightWidth, label.R);
					}
					else if (side == 32)
					{
						leftWidth = Math.Max(leftWidth, label.R);
					}
					else
					{
						centerWidth = Math.Max(centerWidth, label.R);
					}
				}

				// A centred label needs half its width on each side; for example, a centre width
				// of 40 with right 10 and left 0 gives 20 on each side.
				if (centerWidth > rightWidth * 2d)
				{
					rightWidth = centerWidth / 2d;
				}

				if (centerWidth > leftWidth * 2d)
				{
					leftWidth = centerWidth / 2d;
				}

				double height = 0d;
				// Placement groups are stacked from top to bottom in the order 1, 4, 0, 2; within
				// a group, right and left labels stack side by side and centred labels go below
				// both.
				for (int p = 0; p < placementOrder.Length; p++)
				{
					rightLabels.Clear();
					leftLabels.Clear();
					centerLabels.Clear();
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						AHE model = label.Q;
						if (GetPlacement(model) != placementOrder[p])
						{
							continue;
						}

						int side = (sbyte)model.O;
						if (side == 16)
						{
							rightLabels.M(label);
						}
						else if (side == 32)
						{
							leftLabels.M(label);
						}
						else
						{
							centerLabels.M(label);
						}
					}

					double rightY = height;
					double leftY = height;
					for (int i = 0; i < rightLabels.Count; i++)
					{
						ZDE label = (ZDE)rightLabels.NS(i);
						label.F(leftWidth, rightY);
						rightY += label.K;
					}

					for (int i = 0; i < leftLabels.Count; i++)
					{
						ZDE label = (ZDE)leftLabels.NS(i);
						label.F(leftWidth - label.R, leftY);
						leftY += label.K;
					}

					height = Math.Max(rightY, leftY);
					for (int i = 0; i < centerLabels.Count; i++)
					{
						ZDE label = (ZDE)centerLabels.NS(i);
						label.F(leftWidth - label.R / 2d, height);
						height += label.K;
					}
				}

				graph.TN(node, rightWidth + leftWidth, height);
				// Ports are offsets from the node centre: x = leftWidth - totalWidth/2 (left 20
				// and right 30 give -5), with the in-edge at the top and the out-edge at the
				// bottom.
				RY inEdgePoint = new RY(-(rightWidth + leftWidth) / 2d + leftWidth, -height / 2d);
				graph.UN(node.IE, inEdgePoint);
				RY outEdgePoint = new RY(-(rightWidth + leftWidth) / 2d + leftWidth, height / 2d);
				graph.HN(node.AE, outEdgePoint);
				// For reversed edges the stack is mirrored vertically: with height 60, a label of
				// height 15 at y 0 moves to y 45.
				if (reversedEdges.M(realEdge))
				{
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						label.F(label.V, height - label.K - label.I);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the graph has no label map or the edge has no labels.
		/// </summary>
		public virtual ZDE[] S(ABE edge)
		{
			OBE labelMap = graph.RE(JDE.S);
			if (labelMap == null)
			{
				return null;
			}

			return (ZDE[])labelMap.Q(edge);
		}

		private ZDE[] GetNodeLabels(KSE node)
		{
			MBE labels = (MBE)nodeLabels.Q(node);
			if (labels != null)
			{
				return (ZDE[])labels.GE(new ZDE[labels.Count]);
			}

			return null;
		}

		private bool IsLabelingActive()
		{
			if (K())
			{
				OBE labelMap = graph.RE(JDE.S);
				return labelMap != null;
			}

			return false;
		}

		/// <summary>
		/// Moves the labels of the label nodes to their final positions and places the labels at the edge ends.
		/// </summary>
		public virtual void P(UBE layoutGraph)
		{
			if (!IsLabelingActive())
			{
				return;
			}

			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				ZDE[] labels = GetNodeLabels(node);
				if (labels == null)
				{
					continue;
				}

				ABE realEdge = (ABE)realEdges.Q(node);
				if (realEdge == null)
				{
					throw new InvalidOperationException("realEdge == null: Can't be!!!");
				}

				FQE nodeLayout = graph.JC(node);
				// Label coordinates were relative to the node; adding the node's R and K makes
				// them absolute.
				double offsetX = nodeLayout.R;
				double offsetY = nodeLayout.K;
				for (int i = 0; i < labels.Length; i++)
				{
					double x = labels[i].V;
					double y = labels[i].I;
					labels[i].F(x + offsetX, y + offsetY);
				}
			}

			// End labels are placed for the layoutGraph edges and for the flagged graph edges, and
			// then the label lists are passed to the graph.
			S(layoutGraph);
			T();
			graph.EC(nodeLabels);
		}

		public virtual void T()
		{
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				if (edges.PE.BE)
				{
					PlaceEndLabels(edges.PE);
				}
			}
		}

		public virtual void S(UBE layoutGraph)
		{
			for (YBE edges = layoutGraph.DS(); edges.O; edges.G())
			{
				PlaceEndLabels(edges.PE);
			}
		}

		/// <summary>
		/// Sorts the labels so that labels for the source end come first, then uses the first
		/// horizontal segment (equal R) found from each end of the edge path.
		/// </summary>
		private void PlaceEndLabels(ABE edge)
		{
			ZDE[] labels = S(edge);
			if (labels == null)
			{
				return;
			}

			TLE.Z((Array)labels, labelOrder);
			MBE path = graph.IN(edge);
			RY[] points = (RY[])path.GE(new RY[path.Count]);
			RY previous = points[0];
			int i = 1;
			while (i < points.Length)
			{
				RY current = points[i];
				if (previous.R == current.R)
				{
					S(previous, current, labels, true);
					break;
				}

				previous = current;
				i++;
			}

			previous = points[points.Length - 1];
			for (i = points.Length - 2; i >= 0; i--)
			{
				RY current = points[i];
				if (previous.R == current.R)
				{
					S(previous, current, labels, false);
					break;
				}

				previous = current;
			}
		}

		/// <summary>
		/// Lays out labels in a row next to the segment start, 10 units from it and 10 apart,
		/// centred vertically on the segment's y. At the source it walks from the front and stops
		/// at the first label with U equal to FME.P; at the target it walks from the back and stops
		/// at the first label without it. For example, going right from x 100 with widths 30 and 20
		/// puts the labels at 110 and 150.
		/// </summary>
		internal virtual void S(RY start, RY next, ZDE[] labels, bool atSource)
		{
			bool rightwards = start.T < next.T;
			if (rightwards)
			{
				double x = start.T + 10d;
				double y = start.R;
				if (atSource)
				{
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						if (label.Q.U == FME.P)
						{
							return;
						}

						label.F(x, y - label.K / 2d);
						x += label.R + 10d;
					}
				}
				else
				{
					for (int i = labels.Length - 1; i >= 0; i--)
					{
						ZDE label = labels[i];
						if (label.Q.U != FME.P)
						{
							return;
						}

						label.F(x, y - label.K / 2d);
						x += label.R + 10d;
					}
				}
			}
			else
			{
				double x = start.T - 10d;
				double y = start.R;
				if (atSource)
				{
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						if (label.Q.U == FME.P)
						{
							return;
						}

						// Going left, each label's right edge is placed at x.
						label.F(x - label.R, y - label.K / 2d);
						x -= label.R + 10d;
					}
				}
				else
				{
					for (int i = labels.Length - 1; i >= 0; i--)
					{
						ZDE label = labels[i];
						if (label.Q.U != FME.P)
						{
							return;
						}

						label.F(x - label.R, y - label.K / 2d);
						x -= label.R + 10d;
					}
				}
			}
		}

		/// <summary>
		/// Checks whether the edge's dummy chain, walked backward from its source and forward from
		/// its target, crosses a layer of type W or BE; the layer index moves by one per step.
		/// </summary>
		private bool HasLabelLayerOnPath(ABE edge, DBE layerTypes)
		{
			ABE current = edge;
			int layer = layerIds.J(current.O);
			while (realEdges.Q(current.O) != null)
			{
				object layerType = layerTypes.NS(layer);
				if (layerType == VPE.W || layerType == VPE.BE)
				{
					return true;
				}

				current = current.O.IE;
				layer--;
			}

			current = edge;
			layer = layerIds.J(current.O) + 1;
			while (realEdges.Q(current.G) != null)
			{
				current = current.G.AE;
				object layerType = layerTypes.NS(layer);
				if (layerType == VPE.W || layerType == VPE.BE)
				{
					return true;
				}

				layer++;
			}

			return false;
		}

		public virtual void L()
		{
			reversedEdges = null;
			realEdges = null;
			nodeLabels = null;
			layerIds = null;
			graph = null;
		}

		public virtual bool R()
		{
			return compactLabelLayers;
		}

		public virtual void S(bool compact)
		{
			compactLabelLayers = compact;
		}

		private static sbyte GetPlacement(AHE model)
		{
			// Placement 7 is treated like 0, the middle placement.
			sbyte placement = (sbyte)model.U;
			if (placement == 7)
			{
				return 0;
			}

			return placement;
		}

		private class LabelPlacementComparer : IComparer
		{
			internal bool reverse;

			internal LabelPlacementComparer(bool reverse)
			{
				this.reverse = reverse;
			}

			public virtual int Compare(object o1, object o2)
			{
				AHE first;
				AHE second;
				// The reverse flag swaps the arguments and so inverts the order.
				if (reverse)
				{
					second = ((ZDE)o1).Q;
					first = ((ZDE)o2).Q;
				}
				else
				{
					first = ((ZDE)o1).Q;
					second = ((ZDE)o2).Q;
				}

				int firstSide = (sbyte)first.O;
				int secondSide = (sbyte)second.O;
				int firstPlacement = (sbyte)first.U;
				int secondPlacement = (sbyte)second.U;
				if (firstPlacement == secondPlacement)
				{
					if (firstSide == secondSide)
					{
						return 0;
					}

					if (firstSide == 16)
					{
						return -1;
					}

					if (secondSide == 16)
					{
						return 1;
					}

					if (firstSide == 32)
					{
						return -1;
					}

					if (secondSide == 32)
					{
						return 1;
					}

					return 0;
				}

				if (firstPlacement == 1)
				{
					return -1;
				}

				if (firstPlacement == 2)
				{
					return 1;
				}

				if (secondPlacement == 1)
				{
					return 1;
				}

				if (secondPlacement == 2)
				{
					return -1;
				}

				return 0;
			}
		}
	}
}
