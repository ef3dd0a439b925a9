/*
 * Builds placement for a group of items: ru walks the group's linked list (b.v, then item.K),
 * stacks each item's object along one axis, and records where each one lands. It then shifts the
 * combined result d according to side and position, and for alignment 1 also derives two bend
 * coordinates from how far the entries moved. Next, each edge goes through RoutePath and d.R.
 * Finally AdjustLabelsAtNode runs when b.P is set. The position, side, alignment, size, gap and
 * spacing fields are shared configuration that every step reads, and the Position setter also
 * decides which shared comparer GetSourceComparer returns.
 */
using System;
using p;
namespace p
{

	using IComparer = System.Collections.IComparer;


	public partial class ClassicEdgeLabelingStrategy : Mh, LjQ, ICloneable
	{

		/// <summary>
		/// Static comparer instances shared by every strategy object; GetSourceComparer picks
		/// descendingComparer when position is 0 or 2 and ascendingComparer otherwise.
		/// </summary>
		private static readonly IComparer ascendingComparer = new ClassicEdgeLabelingStrategy.LabelComparer(true);
		private static readonly IComparer descendingComparer = new ClassicEdgeLabelingStrategy.LabelComparer(false);
		private double labelHeight;
		private double labelWidth;
		private double leadingGap;
		private double trailingGap;
		private double spacingFactor;
		private double spacingLimit;
		/// <summary>
		/// position, side and alignment hold enum values cast to sbyte; the initializers on side
		/// and alignment are overwritten, since every constructor chains into the nine-argument
		/// one.
		/// </summary>
		private sbyte position;
		private sbyte side = 1;
		private sbyte alignment = 1;


		/// <summary>
		/// Defaults: position 0, side 2, alignment 1, both sizes 40, and zero for the gaps, factor
		/// and limit; side 2 has no case of its own in ru, so it reaches the default offset branch.
		/// </summary>
		public ClassicEdgeLabelingStrategy() : this((LjE)0, (Ljh) 2, (Ljc) 1, 40.0, 40.0)
		{
		}

		public ClassicEdgeLabelingStrategy(LjE position, double height, double width) : this(position, (Ljh) 2, (Ljc) 1, height, width)
		{
		}

		public ClassicEdgeLabelingStrategy(LjE position, Ljh side, double height, double width) : this(position, side, (Ljc) 1, height, width)
		{
		}

		public ClassicEdgeLabelingStrategy(LjE position, Ljh side, Ljc alignment, double height, double width) : this(position, side, alignment, height, width, 0.0, 0.0, 0.0, 0.0)
		{
		}

		/// <summary>
		/// Stores every argument with no range or sign check; the enum arguments are narrowed to
		/// sbyte.
		/// </summary>
		public ClassicEdgeLabelingStrategy(LjE position, Ljh side, Ljc alignment, double height, double width, double leading, double trailing, double factor, double limit)
		{
			this.position = (sbyte) position;
			this.side = (sbyte) side;
			this.alignment = (sbyte) alignment;
			labelHeight = height;
			labelWidth = width;
			leadingGap = leading;
			trailingGap = trailing;
			spacingFactor = factor;
			spacingLimit = limit;
		}


		/// <summary>
		/// With b.j == 0 the result is just l(b) plus the optional node adjustment; otherwise
		/// labels are stacked, d is offset, bends are computed and every edge is routed.
		/// </summary>
		protected override Mc.Up ru(nD b, MZ c)
		{
			Mc.Up d;
			yn f = bec.nv(b);
			if (b.j == 0)
			{
				d = l(b);
			}
			else
			{
				// first becomes the head object; every later label is passed to first.Db, and
				// after the loop first goes into d.Db.
				Mc.Up first = null;
				d = l(b);
				Lj box = d.s;
				double spacing = 0.0;
				double origin = 0.0;
				double firstBend = origin;
				double secondBend = origin;
				// Position 0 or 2 takes this branch, which stacks along x and records label.e; any
				// other position stacks along y and records label.y.
				if (UsesVerticalLayout())
				{
					// An unbounded range anchored at origin 0, used as the reference when d and
					// each label are shifted toward it.
					Lk range = new Lk(double.MinValue, double.MaxValue, origin);
					bool above = position == 0;
					Lk previousBounds = null;
					double middle = 0.0;
					int index = 0;
					int middleIndex;
					// middleIndex picks the centre entry: b.j = 5 gives 2 and middle is that
					// entry's offset; b.j = 4 gives 1, and even averages the offsets at indexes 1
					// and 2.
					if (b.j % 2 == 1)
					{
						middleIndex = (b.j - 1) / 2;
					}
					else
					{
						middleIndex = b.j / 2 - 1;
					}
					bool even = b.j % 2 == 0;
					if (above)
					{
						d.N(0.0, d.Di(2).fm(range) - labelHeight);
					}
					else
					{
						d.N(0.0, -range.fm(d.Di(0)) + labelHeight);
					}
					double minCoordinate = bec.i(b);
					double maxCoordinate = minCoordinate;
					// One slot per counted item; the alignment pass later indexes it in the order
					// of d.De(), so that list must not be longer than b.j.
					double[] offsets = new double[b.j];
					LZ item = b.v;
					while (item != null)
					{
						Mc.Up label = this.p(item.w);
						Ly edgeBox = bec.aX(item);
						// Tracks the smallest and largest edgeBox.E seen, starting from bec.i(b);
						// cases 6 and 7 pass this pair to GetVerticalShift.
						if (minCoordinate > edgeBox.E)
						{
							minCoordinate = edgeBox.E;
						}
						if (maxCoordinate < edgeBox.E)
						{
							maxCoordinate = edgeBox.E;
						}
						if (above)
						{
							label.N(0.0, -range.fm(label.Di(0)));
						}
						else
						{
							label.N(0.0, label.Di(2).fm(range));
						}
						label.F(label.e, label.y, label.e, origin);
						// The first label only seeds previousBounds; each later one is shifted
						// along x by an amount from previousBounds and its own Di(3) plus
						// labelWidth, and previousBounds is then updated with its Di(1), so labels
						// follow one another.
						if (previousBounds != null)
						{
							label.N(-previousBounds.fm(label.Di(3)) + labelWidth, 0.0);
							previousBounds.h(label.Di(1));
						}
						else
						{
							previousBounds = label.Di(1);
						}
						// Recorded after stacking but before d is offset, so the alignment pass
						// can measure how far each entry moved afterwards.
						offsets[index] = label.e;
						if (first != null)
						{
							first.Db(label);
						}
						else
						{
							first = label;
						}
						if (even)
						{
							if (index == middleIndex)
							{
								middle = label.e;
							}
							else if (index == middleIndex + 1)
							{
								middle += label.e;
								middle *= 0.5;
							}
						}
						else if (index == middleIndex)
						{
							middle = label.e;
						}
						// Called for each item before any routing, with a null box argument.
						ResetPath(null, label, item);
						item = item.K;
						index++;
					}
					double offsetX;
					double offsetY = 0.0;
					// side chooses the x offset of d relative to box; cases 6 and 7 also set a y
					// offset. Side 2 and any unlisted value use the midpoint of first.f and
					// first.t.
					switch (side)
					{
					case 0:
						offsetX = first.t - box.P - labelWidth;
						break;

					case 1:
						offsetX = first.t - box.u;
						break;

					case 3:
						offsetX = middle - box.t;
						break;

					case 4:
						offsetX = first.f - box.P;
						break;

					case 5:
						offsetX = first.f - box.p + labelWidth;
						break;

					case 6:
						offsetX = first.f - box.p + labelWidth;
						if (above)
						{
							// GetVerticalShift result minus half the label height when above, plus
							// it otherwise; labelHeight 40 gives a change of 20.
							offsetY = GetVerticalShift(bec.i(b), minCoordinate, maxCoordinate) - labelHeight * 0.5;
						}
						else
						{
							offsetY = GetVerticalShift(bec.i(b), minCoordinate, maxCoordinate) + labelHeight * 0.5;
						}
						break;

					case 7:
						offsetX = first.t - box.P - labelWidth;
						if (above)
						{
							offsetY = GetVerticalShift(bec.i(b), minCoordinate, maxCoordinate) - labelHeight * 0.5;
						}
						else
						{
							offsetY = GetVerticalShift(bec.i(b), minCoordinate, maxCoordinate) + labelHeight * 0.5;
						}
						break;

					default:
						offsetX = (first.f + first.t) * 0.5 - box.t;
						break;
					}
					d.N(offsetX, offsetY);
					// Only alignment 1 computes bends; for other alignments firstBend and
					// secondBend stay at origin 0.
					if (alignment == 1)
					{
						index = 0;
						double deviation = 0.0;
						// deviation is the largest absolute move of any entry: offsets 10 and 30
						// that now read 12 and 25 give moves 2 and 5, so deviation is 5.
						LZ other = d.De().v;
						while (other != null)
						{
							double current = bec.aX(other).V;
							double original = offsets[index];
							deviation = System.Math.Max(deviation, System.Math.Abs(current - original));
							other = other.K;
							index++;
						}
						// No movement gives zero spacing; any movement scales by spacingFactor and
						// passes through vE.oU.n with spacingLimit.
						if (deviation > 0.0)
						{
							spacing = vE.oU.n(deviation * spacingFactor, spacingLimit, '\u009A', 220);
						}
						else
						{
							spacing = 0.0;
						}
						// extent sums spacing, leadingGap and trailingGap; size comes from
						// labelHeight and extent and drives both the shift of d and the bend
						// positions.
						double extent = spacing + leadingGap + trailingGap;
						double size = vE.oU.n(labelHeight, extent, '¼', 250);
						if (above)
						{
							d.N(0.0, -size + labelHeight);
							double start = -size + vE.oU.n(size - trailingGap - spacing, vE.oU.n((size - spacing) * 0.5, leadingGap, 'ʯ', 745), 'h', 45);
							double end = -vE.oU.n(size - leadingGap - spacing, vE.oU.n((size - spacing) * 0.5, trailingGap, 'ɤ', 546), 'μ', 1017);
							double center = (start + end) * 0.5;
							// The two bends sit spacing apart around center: center -50 with
							// spacing 10 gives secondBend -55 and firstBend -45 above; below, the
							// signs swap.
							secondBend = center - spacing * 0.5;
							firstBend = center + spacing * 0.5;
						}
						else
						{
							d.N(0.0, size - labelHeight);
							double start = size - vE.oU.n(size - trailingGap - spacing, vE.oU.n((size - spacing) * 0.5, leadingGap, 'Ǎ', 395), '\u0006', 67);
							double end = vE.oU.n(size - leadingGap - spacing, vE.oU.n((size - spacing) * 0.5, trailingGap, 'ȍ', 587), 'D', 1);
							double center = (end + start) * 0.5;
							secondBend = center + spacing * 0.5;
							firstBend = center - spacing * 0.5;
						}
					}
				}
				else
				{
					// Mirrors the vertical branch with axes swapped: y stacking uses labelHeight,
					// and min and max track edgeBox.u starting from bec.V(b).
					bool right = position == 1;
					Lk range = new Lk(double.MinValue, double.MaxValue, origin);
					Lk previousBounds = null;
					double middle = 0.0;
					int index = 0;
					int middleIndex;
					if (b.j % 2 == 1)
					{
						middleIndex = (b.j - 1) / 2;
					}
					else
					{
						middleIndex = b.j / 2 - 1;
					}
					bool even = b.j % 2 == 0;
					if (right)
					{
						d.N(-range.fm(d.Di(3)) + labelWidth, 0.0);
					}
					else
					{
						d.N(d.Di(1).fm(range) - labelWidth, 0.0);
					}
					double minCoordinate = bec.V(b);
					double maxCoordinate = minCoordinate;
					double[] offsets = new double[b.j];
					LZ item = b.v;
					while (item != null)
					{
						Mc.Up label = this.p(item.w);
						Ly edgeBox = bec.aX(item);
						if (minCoordinate > edgeBox.u)
						{
							minCoordinate = edgeBox.u;
						}
						if (maxCoordinate < edgeBox.u)
						{
							maxCoordinate = edgeBox.u;
						}
						if (right)
						{
							label.N(label.Di(1).fm(range), 0.0);
						}
						else
						{
							label.N(-range.fm(label.Di(3)), 0.0);
						}
						label.F(label.e, label.y, origin, label.y);
						if (previousBounds != null)
						{
							// Each later label moves down by labelHeight minus the overlap measure
							// against previousBounds, then extends previousBounds with its Di(2).
							double overlap = previousBounds.fm(label.Di(0));
							label.N(0.0, -overlap + labelHeight);
							previousBounds.h(label.Di(2));
						}
						else
						{
							previousBounds = label.Di(2);
						}
						offsets[index] = label.y;
						if (first != null)
						{
							first.Db(label);
						}
						else
						{
							first = label;
						}
						if (even)
						{
							if (index == middleIndex)
							{
								middle = label.y;
							}
							else if (index == middleIndex + 1)
							{
								middle += label.y;
								middle *= 0.5;
							}
						}
						else if (index == middleIndex)
						{
							middle = label.y;
						}
						ResetPath(null, label, item);
						item = item.K;
						index++;
					}
					double offsetX = 0.0;
					double offsetY;
					// Same side cases as the vertical branch, but they set offsetY; cases 6 and 7
					// add an x offset from GetHorizontalShift plus or minus half labelWidth.
					switch (side)
					{
					case 0:
						offsetY = first.P - box.D - labelHeight;
						break;

					case 1:
						offsetY = first.P - box.h;
						break;

					case 3:
						offsetY = middle - box.V;
						break;

					case 4:
						offsetY = first.d_ - box.D;
						break;

					case 5:
						offsetY = first.d_ - box.T + labelHeight;
						break;

					case 6:
						offsetY = first.d_ - box.T + labelHeight;
						if (right)
						{
							offsetX = GetHorizontalShift(bec.V(b), minCoordinate, maxCoordinate) + labelWidth * 0.5;
						}
						else
						{
							offsetX = GetHorizontalShift(bec.V(b), minCoordinate, maxCoordinate) - labelWidth * 0.5;
						}
						break;

					case 7:
						offsetY = first.P - box.D - labelHeight;
						if (right)
						{
							offsetX = GetHorizontalShift(bec.V(b), minCoordinate, maxCoordinate) + labelWidth * 0.5;
						}
						else
						{
							offsetX = GetHorizontalShift(bec.V(b), minCoordinate, maxCoordinate) - labelWidth * 0.5;
						}
						break;

					default:
						offsetY = (first.d_ + first.P) * 0.5 - box.V;
						break;
					}
					d.N(offsetX, offsetY);
					if (alignment == 1)
					{
						index = 0;
						double deviation = 0.0;
						// Compares each entry's bi against its recorded y offset to get the
						// deviation that sets the spacing.
						LZ other = d.De().v;
						while (other != null)
						{
							double current = bec.aX(other).bi;
							double original = offsets[index];
							deviation = vE.oU.n(deviation, vE.oU.K(current - original, 'ʭ', 744), 'ύ', 907);
							other = other.K;
							index++;
						}
						if (deviation > 0.0)
						{
							spacing = vE.oU.n(deviation * spacingFactor, spacingLimit, 'Ǥ', 418);
						}
						else
						{
							spacing = 0.0;
						}
						double extent = spacing + leadingGap + trailingGap;
						double size = vE.oU.n(labelWidth, extent, 'Ʋ', 500);
						if (right)
						{
							d.N(size - labelWidth, 0.0);
							double start = size - vE.oU.n(size - trailingGap - spacing, vE.oU.n((size - spacing) * 0.5, leadingGap, 'ϵ', 947), '£', 230);
							double end = vE.oU.n(size - leadingGap - spacing, vE.oU.n((size - spacing) * 0.5, trailingGap, 'ɭ', 555), 'Ǽ', 441);
							double center = (end + start) * 0.5;
							secondBend = center + spacing * 0.5;
							firstBend = center - spacing * 0.5;
						}
						else
						{
							d.N(-size + labelWidth, 0.0);
							double start = -size + vE.oU.n(size - trailingGap - spacing, vE.oU.n((size - spacing) * 0.5, leadingGap, '\\', 26), '\u008B', 206);
							double end = -vE.oU.n(size - leadingGap - spacing, vE.oU.n((size - spacing) * 0.5, trailingGap, '̖', 848), '˯', 682);
							double center = (start + end) * 0.5;
							secondBend = center - spacing * 0.5;
							firstBend = center + spacing * 0.5;
						}
					}
				}
				// Routing happens only after d has its final offset, because RoutePath and
				// UpdatePath read label and edge coordinates.
				d.Db(first);
				LZ edge = b.v;
				while (edge != null)
				{
					Mc.Up edgeLabel = this.p(edge.w);
					RoutePath(f, edgeLabel, edge, firstBend, secondBend);
					d.R(bec, edge);
					edge = edge.K;
				}
			}
			// The node adjustment needs b.P; the anchor is the caller's c narrowed to sbyte.
			if (b.P != null)
			{
				yP path = bec.ny(b.P);
				AdjustLabelsAtNode(bec, b, f, d, b.P, path, (sbyte) c);
			}
			return d;
		}

		/// <summary>
		/// True for positions 0 and 2; this switches ru's axis, the points UpdatePath uses and the
		/// comparer choice.
		/// </summary>
		private bool UsesVerticalLayout()
		{
			return position == 0 || position == 2;
		}

		/// <summary>
		/// Alignment 1 always returns -center; otherwise position 0 uses -max, 2 uses -min and any
		/// other value -center.
		/// </summary>
		private double GetVerticalShift(double center, double min, double max)
		{
			if (alignment == 1)
			{
				return -center;
			}

			switch (position)
			{
			case 0:
				return -max;
			case 2:
				return -min;
			default:
				return -center;
			}
		}

		/// <summary>
		/// Alignment 1 always returns -center; otherwise position 1 uses -min, 3 uses -max and any
		/// other value -center.
		/// </summary>
		private double GetHorizontalShift(double center, double min, double max)
		{
			if (alignment == 1)
			{
				return -center;
			}

			switch (position)
			{
			case 1:
				return -min;
			case 3:
				return -max;
			default:
				return -center;
			}
		}

		/// <summary>
		/// Anchors -2 and -1 return at once with no change; other values run the switch below and
		/// then labels.N().
		/// </summary>
		protected virtual void AdjustLabelsAtNode(aq graph, nD group, yn nodeBox, Mc.Up labels, LZ edge, yP path, sbyte anchor)
		{
			if (anchor == -2)
			{
				return;
			}
			if (anchor == -1)
			{
				return;
			}

			// A null style falls back to the one built from default(Dg), so the flag tests below
			// never see null.
			Dn style = Dn.l(graph, edge);
			if (style == null)
			{
				style = Dn.l(default(Dg));
			}
			// Far node edges are the start plus the extent; labelWidth 40 gives halfWidth 20 and
			// quarterWidth 10 for the offsets below.
			double nodeMaxX = nodeBox.u + nodeBox.h;
			double nodeMaxY = nodeBox.V + nodeBox.R;
			double halfHeight = labelHeight * 0.5;
			double halfWidth = labelWidth * 0.5;
			double quarterHeight = labelHeight * 0.25;
			double quarterWidth = labelWidth * 0.25;
			// position selects the block and anchor the branch; the style flags are tested in an
			// else-if chain, so only the first true flag moves labels, and some anchors add two
			// more X calls afterwards.
			switch (position)
			{
			case 0:
				if (anchor == 0)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + halfWidth, labels.y);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + quarterHeight);
						labels.X(nodeBox.u - halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - halfWidth, labels.y);
					}
				}
				else if (anchor == 1)
				{
					if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + quarterHeight);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - halfWidth, labels.y);
						labels.X(labels.e, labels.P - halfHeight);
					}
				}
				else if (anchor == 2 || anchor == 3)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + halfWidth, labels.y);
						labels.X(labels.e, labels.P - halfHeight);
					}
					else if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + quarterHeight);
					}
					if (anchor == 2)
					{
						labels.X(labels.t - halfWidth, labels.y);
						labels.X(labels.t - halfWidth, labels.d_);
					}
				}
				break;

			case 1:
				if (anchor == 2)
				{
					if (style.G)
					{
						labels.X(labels.f + halfWidth, labels.y);
					}
					else if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
						labels.X(labels.f + halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - quarterWidth, labels.y);
					}
				}
				else if (anchor == 1)
				{
					if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + halfHeight);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - quarterWidth, labels.y);
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
				}
				else if (anchor == 0 || anchor == 3)
				{
					if (style.G)
					{
						labels.X(labels.f + halfWidth, labels.y);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + halfHeight);
						labels.X(labels.f + halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - quarterWidth, labels.y);
					}
					if (anchor == 3)
					{
						labels.X(labels.e, labels.P - halfHeight);
						labels.X(labels.t, labels.P - halfHeight);
					}
				}
				break;

			case 2:
				if (anchor == 2)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + halfWidth, labels.y);
					}
					else if (style.J)
					{
						labels.X(labels.e, nodeBox.V - quarterHeight);
						labels.X(nodeBox.u - halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - halfWidth, labels.y);
					}
				}
				else if (anchor == 1)
				{
					if (style.J)
					{
						labels.X(labels.e, nodeBox.V - quarterHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, labels.d_ + halfHeight);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - halfWidth, labels.y);
						labels.X(labels.e, labels.d_ + halfHeight);
					}
				}
				else if (anchor == 0 || anchor == 3)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + halfWidth, labels.y);
						labels.X(labels.e, labels.d_ + halfHeight);
					}
					else if (style.J)
					{
						labels.X(labels.e, nodeBox.V - quarterHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + halfHeight);
					}
					if (anchor == 0)
					{
						labels.X(labels.t - halfWidth, labels.y);
						labels.X(labels.t - halfWidth, labels.P);
					}
				}
				break;

			case 3:
				if (anchor == 3)
				{
					if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + halfHeight);
					}
					else if (style.G)
					{
						labels.X(nodeMaxX + quarterWidth, labels.y);
						labels.X(labels.e, nodeBox.V - halfHeight);
					}
				}
				else if (anchor == 2)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + quarterWidth, labels.y);
					}
					else if (style.J)
					{
						labels.X(labels.e, nodeBox.V - halfHeight);
						labels.X(labels.t - halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(labels.t - quarterWidth, labels.y);
					}
				}
				else if (anchor == 0 || anchor == 1)
				{
					if (style.G)
					{
						labels.X(nodeMaxX + quarterWidth, labels.y);
					}
					else if (style.e)
					{
						labels.X(labels.e, nodeMaxY + halfHeight);
						labels.X(labels.t - halfWidth, labels.y);
					}
					else if (style.d)
					{
						labels.X(nodeBox.u - halfWidth, labels.y);
					}
					if (anchor == 1)
					{
						labels.X(labels.e, labels.P - halfHeight);
						labels.X(labels.f, labels.P - halfHeight);
					}
				}
				break;
			}
			// Runs for every anchor that gets past the early returns, including a position outside
			// 0 to 3 where no X call was made.
			labels.N();
		}

		/// <summary>
		/// Overridable hook; the base version fetches the edge's path and calls rh on it, ignoring
		/// graphBox and label.
		/// </summary>
		protected virtual void ResetPath(yn graphBox, Mc.Up label, LZ edge)
		{
			yP path = bec.ny(edge);
			path.rh();
		}

		/// <summary>
		/// For any alignment other than 1, PrepareRoute runs first and UpdatePath runs twice; the
		/// bend arguments only matter for alignment 1.
		/// </summary>
		protected virtual void RoutePath(yn graphBox, Mc.Up label, LZ edge, double firstBend, double secondBend)
		{
			if (alignment != 1)
			{
				PrepareRoute(graphBox, label, edge);
			}
			UpdatePath(label, edge, firstBend, secondBend);
		}

		/// <summary>
		/// Passes zero bends, which UpdatePath ignores unless alignment is 1.
		/// </summary>
		protected virtual void PrepareRoute(yn graphBox, Mc.Up label, LZ edge)
		{
			UpdatePath(label, edge, 0.0, 0.0);
		}

		private void UpdatePath(Mc.Up label, LZ edge, double firstBend, double secondBend)
		{
			// Alignment 3 leaves the path and the label untouched; mE reports -2 in the same case.
			if (alignment == 3)
			{
				return;
			}
			yP path = bec.ny(edge);
			path.rh();
			// Alignment 1 gives two coordinate pairs built from the bends; vertical layout puts
			// the bends on y, horizontal on x.
			if (alignment == 1)
			{
				Ly edgeBox = bec.aX(edge);
				if (UsesVerticalLayout())
				{
					path.nn(edgeBox.V, secondBend);
					path.nn(label.e, firstBend);
				}
				else
				{
					path.nn(secondBend, edgeBox.bi);
					path.nn(firstBend, label.y);
				}
			}
			else if (alignment == 2)
			{
				// Alignment 2 gives a single pair mixing the label's coordinate with the edge box;
				// any other alignment adds none before label.i.
				Ly edgeBox = bec.aX(edge);
				if (UsesVerticalLayout())
				{
					path.nn(label.e, edgeBox.bi);
				}
				else
				{
					path.nn(edgeBox.V, label.y);
				}
			}
			// Reached for every alignment except 3, even when no pair was passed to nn.
			label.i(path);
		}

		/// <summary>
		/// Setting this changes which ru branch runs and which comparer is returned; no range
		/// check.
		/// </summary>
		public virtual LjE Position
		{
			get
			{
				return (LjE) position;
			}
			set
			{
				position = (sbyte) value;
			}
		}

		public virtual Ljh Side
		{
			get
			{
				return (Ljh) side;
			}
			set
			{
				side = (sbyte) value;
			}
		}

		/// <summary>
		/// Reports -2 when alignment is 3, otherwise the raw position value.
		/// </summary>
		protected override sbyte mE(nD b)
		{
			if (alignment == 3)
			{
				return -2;
			}
			return position;
		}

		public virtual Ljc Alignment
		{
			get
			{
				return (Ljc) alignment;
			}
			set
			{
				alignment = (sbyte) value;
			}
		}

		public virtual double LabelHeight
		{
			get
			{
				return labelHeight;
			}
			set
			{
				labelHeight = value;
			}
		}

		public virtual double LeadingGap
		{
			get
			{
				return leadingGap;
			}
			set
			{
				leadingGap = value;
			}
		}

		public virtual double TrailingGap
		{
			get
			{
				return trailingGap;
			}
			set
			{
				trailingGap = value;
			}
		}

		public virtual double SpacingFactor
		{
			get
			{
				return spacingFactor;
			}
			set
			{
				spacingFactor = value;
			}
		}

		public virtual double SpacingLimit
		{
			get
			{
				return spacingLimit;
			}
			set
			{
				spacingLimit = value;
			}
		}

		public virtual double LabelWidth
		{
			get
			{
				return labelWidth;
			}
			set
			{
				labelWidth = value;
			}
		}

		/// <summary>
		/// Positions 0 and 2 get the descending comparer, all others the ascending one.
		/// </summary>
		public virtual IComparer GetSourceComparer()
		{
			if (UsesVerticalLayout())
			{
				return descendingComparer;
			}
			return ascendingComparer;
		}

		/// <summary>
		/// Both ends share one ordering rule.
		/// </summary>
		public virtual IComparer GetTargetComparer()
		{
			return GetSourceComparer();
		}

		internal sealed partial class LabelComparer : IComparer
		{
			/// <summary>
			/// Fixed at construction; the two shared instances differ only in this flag.
			/// </summary>
			private readonly bool ascending;

			/// <summary>
			/// Write-only; direction starts at 1 and nothing here reads it.
			/// </summary>
			public int Direction
			{
				set
				{
					direction = value;
				}
			}

			private int direction = 1;

			internal LabelComparer(bool ascending)
			{
				this.ascending = ascending;
			}
		}
	}

}
