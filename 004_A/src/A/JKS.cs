/*
 * Reserves room for node labels in the four side ranges of each GRE.S node's layout data. The
 * graph-level S picks nodes by their group type and calls the per-node S for each. That method
 * first blocks out the fixed labels through the four-range S. It then sorts the free labels by
 * position and stacks each one outside the node, above or below, beyond the node insets and the
 * ranges already taken. While the node's box is in use, its R and K are set to zero, and they are
 * restored at the end.
 */
namespace A
{
	/// <summary>
	/// Reserves the space around nodes that is needed for their labels.
	/// </summary>
	internal class JKS
	{
		private double spacing = 1.0;

		public JKS()
		{
		}

		/// <summary>
		/// The minimum distance. </summary>
		public virtual double S()
		{
			return spacing;
		}

		/// <summary>Sets <see cref="S()"/> with the given new
		/// value.</summary>
		public virtual void S(double value)
		{
			spacing = value;
		}

		public virtual void S(FZE graph, GVE mapper, sbyte type, bool includeUngrouped)
		{
			for (REE nodes = graph.IS();nodes.O;nodes.G())
			{
				RAE group = mapper.T(nodes.RE).I;
				// Grouped nodes count only when the group type equals type. Nodes without a group
				// count only when includeUngrouped is set.
				if (group != null ? (sbyte) group.Z == type : includeUngrouped)
				{
					S(graph, nodes.RE, mapper);
				}
			}
		}

		/// <summary>
		/// Reserves the space for the labels of a node.
		/// </summary>
		public virtual void S(FZE graph, KSE node, GVE mapper)
		{
			HVE data = mapper.T(node);
			// Any type other than GRE.S returns at once, and its ranges are left as they are.
			if (data.SE != GRE.S)
			{
				return ;
			}
			FQE box = graph.IC(node);
			// R and K are kept so that box.I(0, 0) can be undone at the end. Label coordinates are
			// shifted by half of F and half of V into the box's own frame.
			double savedWidth = box.R, savedHeight = box.K, length = box.V, halfLength = length * 0.5, halfBreadth = box.F * 0.5;
			box.I(0, 0);
			ZDE[] fixedLabels = S(graph, node);
			if (fixedLabels != null)
			{
				// labels at fixed position have been placed already
				for (int i = 0; i < fixedLabels.Length; i++)
				{
					ZDE label = fixedLabels[i];
					S(data, box, label.V + halfBreadth, label.I + halfLength, label.R, label.K, true);
				}
			}
			IES labels = WTS.S(node, graph);
			if (labels != null && !labels.G)
			{
				// the labels are sorted by their position
				PAC.S(labels, new DKS());
				OTS previous = null;
				HG iterator = labels.HE();
				while (iterator.I)
				{
					OTS current = (OTS) iterator.Z();
					OTS.UTS position = current.L();
					// Once the position changes, the previous label's range is closed at a single
					// point at its own offset.
					if (previous != null && previous.L().L() != position.L())
					{
						QU previousRange = previous.L().S() ? data.EE(0, box) : data.EE(2, box);
						double previousOffset = previous.K() + halfLength;
						double previousPosition = previous.L().L() + halfBreadth;
						if (previous.L().S())
						{
							previousRange.K(previousPosition, previousPosition, previousOffset);
						}
						else
						{
							previousRange.F(previousPosition, previousPosition, previousOffset);
						}
					}
					QU range = position.S() ? data.EE(0, box) : data.EE(2, box);
					double labelLength = current.R().R;
					// With a positive F the label starts F before its position. Otherwise it ends
					// V after the position. For example, position 10, halfBreadth 5, F 0, V 2 and
					// length 8 give a start of 9 and an end of 17.
					double start = current.F() > 0.0
						? position.L() + halfBreadth - current.F()
						: position.L() + halfBreadth + current.V() - labelLength;
					double end = start + labelLength;
					// A label whose length is zero or less is skipped and does not become
					// previous.
					if (start >= end)
					{
						continue;
					}
					QU startSide = data.EE(3, box);
					QU endSide = data.EE(1, box);
					CJE insets = CJE.Z(graph, node);
					double distance = System.Math.Max(spacing, current.P());
					if (position.S())
					{
						// A label above the node sits just outside the smaller of -insets.L and
						// what the range already holds over start..end. For example, insets.L 2, a
						// range value of 0, T 10 and distance 1 give upper -2 and lower -13.
						double upper = System.Math.Min(-insets.L, range.AE(start, end));
						double lower = upper - current.T() - distance;
						range.K(start, end, lower);
						current.S(lower + current.T() * 0.5 - halfLength);
						// The side ranges 3 and 1 take the label's extent, lower..upper, at its
						// start and end.
						startSide.K(lower, upper, start);
						endSide.F(lower, upper, end);
					}
					else
					{
						double lower = System.Math.Max(length + insets.R, range.VE(start, end));
						double upper = lower + current.T() + distance;
						range.F(start, end, upper);
						current.S(upper - current.T() * 0.5 - halfLength);
						startSide.K(lower, upper, start);
						endSide.F(lower, upper, end);
					}
					previous = current;
				}
				// After the loop, the last label placed gets the same single-point closing as the
				// others.
				if (previous != null)
				{
					OTS.UTS lastPosition = previous.L();
					double lastPlace = lastPosition.L() + halfBreadth;
					QU lastRange = lastPosition.S() ? data.EE(0, box) : data.EE(2, box);
					double lastOffset = previous.K() + halfLength;
					if (lastPosition.S())
					{
						lastRange.K(lastPlace, lastPlace, lastOffset);
					}
					else
					{
						lastRange.F(lastPlace, lastPlace, lastOffset);
					}
				}
			}
			box.I(savedWidth, savedHeight);
		}
		
		protected virtual ZDE[] S(FZE graph, KSE node)
		{
			OBE provider = graph.RE(JDE.P);
			return provider != null ? (ZDE[]) provider.Q(node) : null;
		}

		public virtual void S(HVE data, FQE box, double x, double y, double width, double height, bool create)
		{
			// With create set, every side range is made through EE. Otherwise BE is used, which
			// may give null, and such a side is skipped. Sides 0 and 3 are updated with K, and
			// sides 1 and 2 with F.
			QU range = create ? data.EE(0, box) : data.BE(0);
			if (range != null)
			{
				range.K(x, x + width, y);
			}
			range = create ? data.EE(1, box) : data.BE(1);
			if (range != null)
			{
				range.F(y, y + height, x + width);
			}
			range = create ? data.EE(2, box) : data.BE(2);
			if (range != null)
			{
				range.F(x, x + width, y + height);
			}
			range = create ? data.EE(3, box) : data.BE(3);
			if (range != null)
			{
				range.K(y, y + height, x);
			}
		}

		/// <summary>
		/// Orders labels by their position.
		/// </summary>
		private class DKS : System.Collections.IComparer
		{
			public virtual int Compare(object o1, object o2)
			{
				OTS first = (OTS) o1;
				OTS second = (OTS) o2;
				// Labels are compared only by their position value, L of L().
				return TLE.I(first.L().L(), second.L().L());
			}
		}
	}
}
