/*
 * Computes node geometry and label placement for a layout. SVC derives inset and label sizes once
 * from a layout and a set of insets, and serves them per direction. NVC places a node's labels one
 * after another around the node, reports each position and offset to a consumer, and reports label
 * boxes and an enlarged node box. PVC finds the first graph with a zero FE as its root and
 * measures the depth of the tree below it. LVC orders two items by the difference of their OC
 * values.
 */
namespace A
{
    using System;
    
    /// <summary>
    /// Info object that contains precalculated values for fast access.
    /// </summary>
	internal class SVC
	{
		/// <summary>
		/// Creates a new SVC instance containing additional information for the
		/// specified insets and node layout.
		/// </summary>
		internal SVC(NHC.SHC insets, FQE layout)
		{
			this.insets = insets;
			this.layout = layout;

            // The inset pair comes from layout.F and layout.V transformed by the insets; the label
            // pair below does the same with layout.R and layout.K.
            NHC.CHC margins = NHC.CHC.S(layout.F, layout.V);
            NHC.CHC trans = margins.S(insets);
			leftInset = trans.P(0);
			topInset = trans.P(1);

            NHC.CHC dimensions = NHC.CHC.S(layout.R, layout.K);
            NHC.CHC labelDim = dimensions.S(insets);
			leftLabelDim = labelDim.P(0);
			topLabelDim = labelDim.P(1);

			// A negative inset is folded into the label size and made positive. For example,
			// leftInset -3 with leftLabelDim 10 becomes leftLabelDim 7 and leftInset 3.
			if (leftInset < 0)
			{
				leftLabelDim += leftInset;
				leftInset = -leftInset;
			}
			if (topInset < 0)
			{
				topLabelDim += topInset;
				topInset = -topInset;
			}
		}

		internal virtual NHC.SHC P()
		{
			return insets;
		}

		internal virtual FQE F()
		{
			return layout;
		}

		/// <summary>
		/// Only the four listed directions are accepted. L and cho add the matching inset to the
		/// label size, and any other direction throws.
		/// </summary>
		public virtual double S(NHC.CHC direction)
		{
			if (direction.Equals(NHC.CHC.chn))
			{
				return this.S();
			}
			else if (direction.Equals(NHC.CHC.L))
			{
				return this.S() + V();
			}
			else if (direction.Equals(NHC.CHC.T))
			{
				return L();
			}
			else if (direction.Equals(NHC.CHC.cho))
			{
				return L() + I();
			}
			else
			{
				throw new System.ArgumentException("Invalid direction " + direction);
			}
		}

		public virtual double V()
		{
			return topInset;
		}

		public virtual double I()
		{
			return leftInset;
		}

		public virtual double L()
		{
			return leftLabelDim;
		}

		public virtual double S()
		{
			return topLabelDim;
		}

		public virtual double Z()
		{
			return leftLabelDim;
		}

		public virtual double K()
		{
			return topLabelDim;
		}

		public virtual double Q()
		{
			return leftLabelDim + leftInset;
		}

		public virtual double T()
		{
			return topLabelDim + topInset;
		}

		/// <summary>
		/// Adds half the left inset, so with leftLabelDim 7 and leftInset 3 the result is 8.5.
		/// </summary>
		public virtual double R()
		{
			return leftLabelDim + leftInset / 2.0;
		}

		private NHC.SHC insets;
		private FQE layout;
		private double leftInset;
		private double topInset;
		private double leftLabelDim;
		private double topLabelDim;
	}
	
	/// <summary>
	/// Additional information for nodes.
	/// </summary>
	internal class NVC
	{
		private const int DIR_WEST = 0;
		private const int DIR_NORTH = 1;
		private const int DIR_EAST = 2;
		private const int DIR_SOUTH = 3;
		private const int DIR_UNKNOWN = 4;

		private KSE graph;
		private FZE layout;
        
		/// <summary>Constructs an info object for nodes given a graph instance.</summary>
		internal NVC(KSE graph, FZE layout)
		{
			this.graph = graph;
			this.layout = layout;
		}

		/// <summary>
		/// Places the node labels one after another in the specified direction and
		/// reports the resulting positions to the consumer.
		/// </summary>
		internal virtual void S(DUC.MUC lblConsumer, sbyte preferredDirection, double labelDistance, GQE labelModel)
		{
			// Returns without reporting anything when there is no data, no label provider, no
			// labels, or one label whose R is zero.
			ABE data = this.graph.IE;
			if (data == null)
			{
				return;
			}

			OBE labelProvider = this.layout.RE(JDE.S);
			if (labelProvider == null)
			{
				return;
			}

			ZDE[] labels = (ZDE[])labelProvider.Q(data);
			if (labels == null || labels.Length == 0)
			{
				return;
			}
			if (labels.Length == 1 && labels[0].R == 0.0)
			{
				return;
			}

			// A negative direction means none was given, so it is derived from the label position:
			// J of 2 gives 2, 4 gives 1, 8 gives 3, and any other value gives 0. A missing
			// position falls back to the bottom position.
			if (preferredDirection < 0)
			{
				RHE labelPosition = RHE.NE(this.layout, data);
				if (labelPosition == null)
				{
					labelPosition = RHE.PE(DME.XE_BOTTOM);
				}

				sbyte rp = (sbyte)labelPosition.J;
				switch (rp)
				{
					case 2:
						preferredDirection = 2;
						break;
					case 4:
						preferredDirection = 1;
						break;
					case 8:
						preferredDirection = 3;
						break;
					default:
						preferredDirection = 0;
						break;
				}
			}

			double x = lblConsumer.H;
			double y = lblConsumer.U;
			double startX = x;
			double startY = y;
			FQE nodeLayout = this.layout.IC(this.graph);
			// The placement is fixed before the loop, so every label uses the same placement and
			// classification hint.
			AQE placement = this.DetermineNodeLabelPlacement(data, preferredDirection);

            MBE laidOutLabels = new MBE();

			// Each label is laid out by the model first and then wrapped with its original index,
			// so the loop below reads the positions the model just set.
			for (int i = 0; i < labels.Length; ++i)
			{
				labelModel.K(this.layout, labels[i], placement);
				laidOutLabels.M(new NVC.LabelEntry(labels[i], i));
			}

			laidOutLabels.XE();
			HG it = laidOutLabels.HE();
			while (it.I)
			{
				NVC.LabelEntry entry = (NVC.LabelEntry)it.Z();
                ZDE label = entry.Label;

				// Read right after Z has advanced the iterator, so it is true only for the final
				// entry.
				bool lastLabel = !it.I;

				// Margins are considered to be part of the label
				double insetWidth = label.R;
				double insetHeight = label.K;
				double insetMargin = System.Math.Max(0.0, label.Q.CE);

				double labelX;
				double labelY;

				// The classification picks the edge the label is aligned to. DIR_UNKNOWN, or a
				// class that does not match the direction, centres the label on the running
				// coordinate.
				int classification = this.Class(label, placement);
				switch (preferredDirection)
				{
					case 3:
						labelX = lblConsumer.PE - insetWidth - labelDistance;
						if (classification == DIR_NORTH)
						{
							labelY = y + insetMargin;
						}
						else if (classification == DIR_WEST)
						{
							labelY = y - insetHeight - insetMargin;
						}
						else
						{
							labelY = y - insetHeight * 0.5;
						}
						// For directions 3 and 0 the cursor is set to the label's own near edge.
						// For 2 and 1 it moves past the label. For example, in direction 1 with TE
						// 100, distance 5 and width 20, labelX is 105 and x becomes 125.
						x = lblConsumer.PE - insetWidth - labelDistance;
						break;
					case 0:
						labelY = lblConsumer.LE - insetHeight - labelDistance;
						if (classification == DIR_SOUTH)
						{
							labelX = x - insetWidth - insetMargin;
						}
						else if (classification == DIR_EAST)
						{
							labelX = x + insetMargin;
						}
						else
						{
							labelX = x - insetWidth * 0.5;
						}
						y = lblConsumer.LE - insetHeight - labelDistance;
						break;
					case 2:
						labelY = lblConsumer.RE + labelDistance;
						if (classification == DIR_EAST)
						{
							labelX = x + insetMargin;
						}
						else if (classification == DIR_SOUTH)
						{
							labelX = x - insetWidth - insetMargin;
						}
						else
						{
							labelX = x - insetWidth * 0.5;
						}
						y = lblConsumer.RE + insetHeight + labelDistance;
						break;
					case 1:
						labelX = lblConsumer.TE + labelDistance;
						if (classification == DIR_WEST)
						{
							labelY = y - insetHeight - insetMargin;
						}
						else if (classification == DIR_NORTH)
						{
							labelY = y + insetMargin;
						}
						else
						{
							labelY = y - insetHeight * 0.5;
						}
						x = lblConsumer.TE + insetWidth + labelDistance;
						break;
					default:
						throw new System.InvalidOperationException("Should not reach");
				}
				lblConsumer.G(x, y);

				// Label coordinates are stored relative to the node's R and K origin, and the
				// reported offset adds that origin back.
				label.F(labelX - nodeLayout.R, labelY - nodeLayout.K);

				TY currentOffset = new TY(label.L);
				currentOffset.XE(nodeLayout.R, nodeLayout.K);
				lblConsumer.P(currentOffset);

				// After the last label, the offset and the cursor move once more by labelDistance
				// in the placement direction. This leaves a gap after the row before the end
				// points are reported.
				if (lastLabel)
				{
					double offsetX = 0.0;
					double offsetY = 0.0;
					switch (preferredDirection)
					{
						case 1:
							offsetX = labelDistance;
							break;
						case 0:
							offsetY = -labelDistance;
							break;
						case 2:
							offsetY = labelDistance;
							break;
						case 3:
							offsetX = -labelDistance;
							break;
					}
					currentOffset.XE(offsetX, offsetY);
					lblConsumer.P(currentOffset);
					x += offsetX;
					y += offsetY;
				}
			}
			// Reports the starting and final cursor positions, so the consumer gets the full
			// extent of the label row.
			lblConsumer.SE(startX, startY, x, y);
		}

		private AQE DetermineNodeLabelPlacement(ABE node, sbyte preference)
		{
			XBE layoutCompass = (XBE)(object)this.layout.RE(DUC.chv);
			// A non-null compass value for the node swaps each direction with its opposite, for
			// example 0 gives AQE.S instead of AQE.L.
			bool reversed = layoutCompass.Q(node) != null;
			switch (preference)
			{
				case 0:
					return (reversed ? AQE.S : AQE.L);
				case 1:
					return (reversed ? AQE.P : AQE.T);
				case 2:
					return (reversed ? AQE.L : AQE.S);
				case 3:
					return (reversed ? AQE.T : AQE.P);
				default:
					throw new System.InvalidOperationException(
						"Unknown node placer direction " + (int)preference);
			}
		}

		/// <summary>
		/// Returns one of the DIR constants from the label's flags combined with the placement
		/// hint. The rules are tested in the order south, east, west, north, so the first matching
		/// group wins. A label with RE set is always unknown.
		/// </summary>
		private int Class(ZDE label, AQE hint)
		{
			AHE pseudoSet = label.Q;
			if (pseudoSet.RE)
			{
				return DIR_UNKNOWN;
			}

			bool vertical = hint == AQE.T || hint == AQE.P;
			bool horizontal = hint == AQE.S || hint == AQE.L;

			if ((pseudoSet.ME && hint == AQE.S && pseudoSet.TE)
				|| (pseudoSet.ME && hint == AQE.L && pseudoSet.KE)
				|| (pseudoSet.DE && horizontal && pseudoSet.TE)
				|| (pseudoSet.JE && horizontal && pseudoSet.TE))
			{
				return DIR_SOUTH;
			}
			if ((pseudoSet.ME && hint == AQE.S && pseudoSet.KE)
				|| (pseudoSet.ME && hint == AQE.L && pseudoSet.TE)
				|| (pseudoSet.DE && horizontal && pseudoSet.KE)
				|| (pseudoSet.JE && horizontal && pseudoSet.KE))
			{
				return DIR_EAST;
			}
			if ((pseudoSet.ME && hint == AQE.T && pseudoSet.KE)
				|| (pseudoSet.ME && hint == AQE.P && pseudoSet.TE)
				|| (pseudoSet.DE && vertical && pseudoSet.TE)
				|| (pseudoSet.JE && vertical && pseudoSet.KE))
			{
				return DIR_WEST;
			}
			if ((pseudoSet.ME && hint == AQE.T && pseudoSet.TE)
				|| (pseudoSet.ME && hint == AQE.P && pseudoSet.KE)
				|| (pseudoSet.DE && vertical && pseudoSet.KE)
				|| (pseudoSet.JE && vertical && pseudoSet.TE))
			{
				return DIR_NORTH;
			}
			return DIR_UNKNOWN;
		}

		/// <summary>Reports the boxes of the node labels relative to the center of the node.</summary>
		internal virtual void P(DUC.MUC lblConsumer)
		{
			FQE layout = this.layout.IC(this.graph);
			OBE labelModelSet = this.layout.RE(JDE.P);
			if (labelModelSet != null)
			{
				ZDE[] labels = (ZDE[]) labelModelSet.Q(this.graph);
				if (labels != null)
				{
					// Label boxes are stored relative to the node centre. For example, R 10 and F
					// 40 give centerX 30, which is added to each box's S.
					double centerX = layout.R + layout.F / 2.0;
					double centerY = layout.K + layout.V / 2.0;
					for (int i = 0; i < labels.Length; ++i)
					{
						ZDE label = labels[i];
						AY box = label.L.U;
						lblConsumer.CE(box.S + centerX, box.P + centerY, ((LY)box).S, ((LY)box).P);
					}
				}
			}
		}

		/// <summary>
		/// Reports the box of the node enlarged by the insets stored for the node.
		/// </summary>
		internal virtual void S(DUC.MUC consumer)
		{
			// Without an event cell nothing is reported.
			CJE eventCell = CJE.Z(this.layout, this.graph);
			if (eventCell != null)
			{
				AY nodeBox = this.layout.PN(this.graph);
                // The origin moves up and left by T and L, and the size grows by both sides'
                // insets: T plus K for the first size and L plus R for the second.
                consumer.CE(
					nodeBox.KS - eventCell.T, nodeBox.FS - eventCell.L, 
					nodeBox.HE + eventCell.T + eventCell.K, nodeBox.UE + eventCell.L + eventCell.R);
			}
		}

		private sealed class LabelEntry : System.IComparable
		{
            internal ZDE Label;
			internal int Index;

			internal LabelEntry(ZDE label, int index)
			{
				this.Label = label;
				this.Index = index;
			}

			/// <summary>
			/// Ranks each label as -1 when LE is set, 0 when PE is set, and 1 otherwise. The result
			/// is the difference of the two ranks, so labels with LE set order first.
			/// </summary>
			public int CompareTo(object o)
			{
				NVC.LabelEntry other = (NVC.LabelEntry)o;
				AHE set = Label.Q;
				AHE set2 = other.Label.Q;

				int v1 = 0;
				if (set.LE) {
					v1 = -1;
				} else if (set.PE) {
					v1 = 0;
				} else {
					v1 = 1;
				}

				int v2 = 0;
				if (set2.LE) {
					v2 = -1;
				} else if (set2.PE) {
					v2 = 0;
				} else {
					v2 = 1;
				}

				return (v1 - v2);
			}
		}

	}
	
	internal class PVC
	{
		public PVC(FZE layout)
		{
			this.layout = layout;
			// The root is searched at construction, and P() searches again while it is still null.
			this.FindRoot();
		}

		public virtual KSE L(KSE graph)
		{
			ABE data = this.T(graph);
			if (data != null)
			{
				return data.O;
			}
			return null;
		}

		public virtual ABE T(KSE graph)
		{
			return graph.DE().PE;
		}

		public virtual bool P(KSE graph)
		{
			return root == graph;
		}

		public virtual KSE P()
		{
			if (root == null)
			{
				this.FindRoot();
			}
			return root;
		}

		/// <summary>
		/// Returns -1 when no root was found. Otherwise it returns the number of levels, counting
		/// the root, so a root with one childless child gives 2.
		/// </summary>
		public virtual int T()
		{
			if (root == null)
			{
				return -1;
			}
			else
			{
				return this.GetDepth(root);
			}
		}

		private int GetDepth(KSE graph)
		{
			int result = 0;
			REE it = graph.YE();
			while (it.O)
			{
				// Recursion depth follows tree depth, and a graph with no children yields 1.
				result = System.Math.Max(result, this.GetDepth(it.RE));
				it.G();
			}
			return result + 1;
		}

		public virtual bool R(KSE graph)
		{
			return graph.VE == 0;
		}

		private void FindRoot()
		{
            REE it = layout.IS();
			while (it.O)
			{
				// The first graph from IS() whose FE is zero becomes the root, and later
				// candidates are ignored.
				if (it.RE.FE == 0)
				{
                    root = it.RE;
					return;
				}
				it.G();
			}
		}

		internal FZE layout;
		internal KSE root;
	}

    internal class LVC : System.Collections.IComparer, TLE.GPE
    {
        public LVC()
        {
        }

        public virtual int Compare(object x, object y)
        {
            // Both arguments must be ABE instances whose G is a KSE, otherwise the casts throw.
            KSE graphA = (KSE)((ABE)x).G;
            KSE graphB = (KSE)((ABE)y).G;
            // Both graphs' values are read through graphA's H. The difference, B minus A, is
            // scaled by 100 before MAC.S turns it into the result.
            FZE subtreeLayoutInfo = (FZE)(object)graphA.H;
            return MAC.S(100.0 * (subtreeLayoutInfo.OC(graphB) - subtreeLayoutInfo.OC(graphA)));
        }
    }
}
