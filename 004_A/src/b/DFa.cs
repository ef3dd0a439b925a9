/*
 * Lays out a node's children in one row (placement 0 or 2) or one column (placement 1 or 3) and
 * moves the node by an alignment code. It then sets the edge points from the node to each child
 * and routes the node's incoming edge. JR drives the work. It sets each child against the children
 * before it and records each child's d or C value. It then shifts the parent, and for routing
 * style 1 it derives a bus band from the largest gap between those recorded values and the values
 * read back afterwards. The band is passed as busStart and busEnd through t, Q and RoutePoints for
 * every child. The settings are plain fields read at each step, so changing them affects every
 * later layout.
 */
using System;

namespace B
{
	/// <summary>
	/// Places the children of a node next to each other in a single row or column and routes
	/// the edges from the node to its children through a common bus segment.
	/// </summary>
	public class DFa : PM, DFN, System.ICloneable
	{
		private double verticalSpacing;
		private double horizontalSpacing;
		private double minimumFirstSegment;
		private double minimumLastSegment;
		private double busSpreadRatio;
		private double minimumBusSpread;
		/// <summary>
		/// Placement code. Values 0 and 2 take the row branch of JR and any other value takes the
		/// column branch. The value also selects the bend set in the incoming-edge routine t.
		/// </summary>
		private sbyte placement;
		/// <summary>
		/// Alignment code read by the switches in JR. Values 0, 1 and 3 to 7 have their own cases.
		/// Any other value, including the default 2, uses the midpoint of the children's span.
		/// </summary>
		private sbyte alignment = 1;
		/// <summary>
		/// Routing code. Style 1 builds a two-point bus route and style 2 a one-point route. Style
		/// 3 makes RoutePoints return early and makes sD return -2. Other values add no points.
		/// </summary>
		private sbyte routingStyle = 1;

		/// <summary> Instantiates an instance with default settings and a spacing of 40 in both directions. </summary>
		public DFa() : this((DHG)0, (DHL)2, (DHj)1, 40.0, 40.0) { }

		/// <summary> Instantiates an instance with the given placement and spacing values. </summary>
		public DFa(DHG b, double e, double g) : this(b, (DHL)2, (DHj)1, e, g) { }

		/// <summary> Instantiates an instance with the given placement, alignment and spacing values. </summary>
		public DFa(DHG b, DHL e, double g, double j) : this(b, e, (DHj)1, g, j) { }

		/// <summary> Instantiates an instance with the given placement, alignment, routing style and spacing values. </summary>
		public DFa(DHG b, DHL e, DHj g, double j, double k) : this(b, e, g, j, k, 0.0, 0.0, 0.0, 0.0) { }

		/// <summary> Instantiates an instance and sets all settings. </summary>
		/// <param name="b">The placement of the children.</param>
		/// <param name="e">The alignment of the parent.</param>
		/// <param name="g">The routing style of the edges.</param>
		/// <param name="j">The vertical spacing.</param>
		/// <param name="k">The horizontal spacing.</param>
		/// <param name="n">The minimum length of the first edge segment.</param>
		/// <param name="o">The minimum length of the last edge segment.</param>
		/// <param name="p">The ratio used to spread the bus.</param>
		/// <param name="q">The minimum spread of the bus.</param>
		public DFa(DHG b, DHL e, DHj g, double j, double k, double n, double o, double p, double q)
		{
			// The enum arguments are narrowed to sbyte, so every later switch works on these small
			// integer codes.
			placement = (sbyte)b;
			alignment = (sbyte)e;
			routingStyle = (sbyte)g;
			verticalSpacing = j;
			horizontalSpacing = k;
			minimumFirstSegment = n;
			minimumLastSegment = o;
			busSpreadRatio = p;
			minimumBusSpread = q;
		}

		protected override PD.VVC JR(wG graph, Pw mode)
		{
			// Fetched once and passed to each child's routing call and to the incoming-edge
			// routine at the end.
			Uy context = bbf.Be(graph);
			PD.VVC result;
			// With no children only the node's own layout is taken, but the incoming edge is still
			// routed further down.
			if (graph.H == 0) {
				result = l(graph);
			} else {
				PD.VVC union = null;
				result = l(graph);
				Db resultBox = result.G;
				double busSpread = 0.0;
				double origin = 0.0;
				// busStart and busEnd stay at origin (0) unless routing style 1 computes a bus, so
				// the other styles hand zeros to the child routing.
				double busStart = origin;
				double busEnd = origin;
				if (IsHorizontal()) {
					// children in a row
					DL baseLine = new DL(Double.MinValue, Double.MaxValue, origin);
					// Placements 0 and 2 share this branch. This flag chooses which side of
					// baseLine the parent and children are set against, and the sign of each
					// spacing term.
					bool placeAbove = placement == 0;
					DL previous = null;
					double medianX = 0.0;
					int index = 0;
					int medianIndex;
					// Example: five children give medianIndex 2; four children give medianIndex 1,
					// and the median then averages children 1 and 2.
					if (graph.H % 2 == 1) {
						medianIndex = (graph.H - 1) / 2;
					} else {
						medianIndex = graph.H / 2 - 1;
					}
					bool evenCount = graph.H % 2 == 0;
					if (placeAbove) {
						result.P(0.0, result.st(2).fA(baseLine) - verticalSpacing);
					} else {
						result.P(0.0, -baseLine.fA(result.st(0)) + verticalSpacing);
					}
					// The range is seeded with the node's own value, so it always contains it.
					// Only alignments 6 and 7 read minValue and maxValue.
					double minValue = bbf.U(graph);
					double maxValue = minValue;
					double[] positions = new double[graph.H];
					// Children are walked from n through w. index must stay below graph.H, because
					// positions has exactly that many slots.
					Dz child = graph.n;
					while (child != null) {
						PD.VVC childLayout = f(child.H);
						DV childBox = bbf.on(child);
						if (minValue > childBox.b) {
							minValue = childBox.b;
						}
						if (maxValue < childBox.b) {
							maxValue = childBox.b;
						}
						if (placeAbove) {
							childLayout.P(0.0, -baseLine.fA(childLayout.st(0)));
						} else {
							childLayout.P(0.0, childLayout.st(2).fA(baseLine));
						}
						childLayout.i(childLayout.d, childLayout.C, childLayout.d, origin);
						// previous starts as the first child's st(1) and then receives each later
						// child's st(1) through k. It therefore carries state from all earlier
						// children, not only the last one.
						if (previous != null) {
							childLayout.P(-previous.fA(childLayout.st(3)) + horizontalSpacing, 0.0);
							previous.k(childLayout.st(1));
						} else {
							previous = childLayout.st(1);
						}
						// Recorded before the parent moves. Routing style 1 later compares each
						// child's bd against this value.
						positions[index] = childLayout.d;
						if (union != null) {
							union.U(childLayout);
						} else {
							union = childLayout;
						}
						// With four children, child 1's d is stored, then child 2's d is added and
						// halved; for example, 30 and 70 give 50.
						if (evenCount) {
							if (index == medianIndex) {
								medianX = childLayout.d;
							} else if (index == medianIndex + 1) {
								medianX += childLayout.d;
								medianX *= 0.5;
							}
						} else if (index == medianIndex) {
							medianX = childLayout.d;
						}
						// Passes a null context, so overrides of ResetPoints must not depend on
						// it.
						ResetPoints(null, childLayout, child);
						child = child.w;
						index++;
					}
					double dx;
					double dy = 0.0;
					switch (alignment) {
						case 0:
							dx = union.T - resultBox.k - horizontalSpacing;
							break;
						case 1:
							dx = union.T - resultBox.U;
							break;
						case 3:
							// Case 3 aligns on the median child computed above, not on the span of
							// all children.
							dx = medianX - resultBox.D;
							break;
						case 4:
							dx = union.Y - resultBox.k;
							break;
						case 5:
							dx = union.Y - resultBox.t + horizontalSpacing;
							break;
						case 6:
							dx = union.Y - resultBox.t + horizontalSpacing;
							// Cases 6 and 7 add a vertical offset of half the spacing; with
							// verticalSpacing 40 that is −20 for placement 0 and +20 otherwise.
							if (placeAbove) {
								dy = GetAlignmentOffsetY(bbf.U(graph), minValue, maxValue) - verticalSpacing * 0.5;
							} else {
								dy = GetAlignmentOffsetY(bbf.U(graph), minValue, maxValue) + verticalSpacing * 0.5;
							}
							break;
						case 7:
							dx = union.T - resultBox.k - horizontalSpacing;
							if (placeAbove) {
								dy = GetAlignmentOffsetY(bbf.U(graph), minValue, maxValue) - verticalSpacing * 0.5;
							} else {
								dy = GetAlignmentOffsetY(bbf.U(graph), minValue, maxValue) + verticalSpacing * 0.5;
							}
							break;
						default:
							dx = (union.Y + union.T) * 0.5 - resultBox.D;
							break;
					}
					result.P(dx, dy);
					if (routingStyle == 1) {
						index = 0;
						double maxShift = 0.0;
						// Pairs each child of result.fG() with positions by index. Both sequences
						// must have the same order and no more than graph.H entries, or the array
						// access throws.
						Dz moved = result.fG().n;
						while (moved != null) {
							double position = bbf.on(moved).bd;
							double original = positions[index];
							maxShift = Math.Max(maxShift, Math.Abs(position - original));
							moved = moved.w;
							index++;
						}
						// With no shift there is no spread, so busStart and busEnd end up equal at
						// the middle point.
						if (maxShift > 0.0) {
							busSpread = CE.VCO.e(maxShift * busSpreadRatio, minimumBusSpread, '˫', '˧');
						} else {
							busSpread = 0.0;
						}
						// Example: busSpread 10 with both minimum segments 5 gives
						// requiredDistance 20, which CE.VCO.e weighs against verticalSpacing.
						double requiredDistance = busSpread + minimumFirstSegment + minimumLastSegment;
						double busDistance = CE.VCO.e(verticalSpacing, requiredDistance, '˄', 'ˈ');
						if (placeAbove) {
							// When busDistance equals verticalSpacing this shift is zero.
							// Otherwise the parent moves by the difference, in the opposite
							// direction for placement 2.
							result.P(0.0, -busDistance + verticalSpacing);
							double first = -busDistance + xb.A(busDistance - minimumLastSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumFirstSegment, 'ƺ', 'ƶ'), 914, 1014);
							double second = -xb.A(busDistance - minimumFirstSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumLastSegment, '͉', 'ͅ'), 838, 802);
							// The two bus levels sit busSpread apart around middle. Example:
							// middle −20 with spread 10 gives busEnd −25 and busStart −15;
							// placement 2 swaps them.
							double middle = (first + second) * 0.5;
							busEnd = middle - busSpread * 0.5;
							busStart = middle + busSpread * 0.5;
						} else {
							result.P(0.0, busDistance - verticalSpacing);
							double first = busDistance - xb.A(busDistance - minimumLastSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumFirstSegment, 'W', '['), 926, 1018);
							double second = xb.A(busDistance - minimumFirstSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumLastSegment, 'w', '{'), 913, 1013);
							double middle = (second + first) * 0.5;
							busEnd = middle + busSpread * 0.5;
							busStart = middle - busSpread * 0.5;
						}
					}
					// union is merged into result only after every parent shift above.
					result.U(union);
				} else {
					// children in a column
					bool placeRight = placement == 1;
					DL baseLine = new DL(Double.MinValue, Double.MaxValue, origin);
					DL previous = null;
					double medianY = 0.0;
					int index = 0;
					int medianIndex;
					if (graph.H % 2 == 1) {
						medianIndex = (graph.H - 1) / 2;
					} else {
						medianIndex = graph.H / 2 - 1;
					}
					bool evenCount = graph.H % 2 == 0;
					if (placeRight) {
						result.P(-baseLine.fA(result.st(3)) + horizontalSpacing, 0.0);
					} else {
						result.P(result.st(1).fA(baseLine) - horizontalSpacing, 0.0);
					}
					// Seeded with the node's own P value; only alignments 6 and 7 read this range.
					double minValue = bbf.P(graph);
					double maxValue = minValue;
					double[] positions = new double[graph.H];
					Dz child = graph.n;
					while (child != null) {
						PD.VVC childLayout = f(child.H);
						DV childBox = bbf.on(child);
						if (minValue > childBox.V) {
							minValue = childBox.V;
						}
						if (maxValue < childBox.V) {
							maxValue = childBox.V;
						}
						if (placeRight) {
							childLayout.P(childLayout.st(1).fA(baseLine), 0.0);
						} else {
							childLayout.P(-baseLine.fA(childLayout.st(3)), 0.0);
						}
						childLayout.i(childLayout.d, childLayout.C, origin, childLayout.C);
						if (previous != null) {
							double gap = previous.fA(childLayout.st(0));
							childLayout.P(0.0, -gap + verticalSpacing);
							previous.k(childLayout.st(2));
						} else {
							previous = childLayout.st(2);
						}
						// Records the child's C value; the bus check below compares each moved
						// child's r value against it.
						positions[index] = childLayout.C;
						if (union != null) {
							union.U(childLayout);
						} else {
							union = childLayout;
						}
						if (evenCount) {
							if (index == medianIndex) {
								medianY = childLayout.C;
							} else if (index == medianIndex + 1) {
								medianY += childLayout.C;
								medianY *= 0.5;
							}
						} else if (index == medianIndex) {
							medianY = childLayout.C;
						}
						ResetPoints(null, childLayout, child);
						child = child.w;
						index++;
					}
					// dx stays 0 except in cases 6 and 7, which add a horizontal offset of half
					// horizontalSpacing.
					double dx = 0.0;
					double dy;
					switch (alignment) {
						case 0:
							dy = union.d_ - resultBox.e - verticalSpacing;
							break;
						case 1:
							dy = union.d_ - resultBox.O;
							break;
						case 3:
							dy = medianY - resultBox.s;
							break;
						case 4:
							dy = union.e_ - resultBox.e;
							break;
						case 5:
							dy = union.e_ - resultBox.V + verticalSpacing;
							break;
						case 6:
							dy = union.e_ - resultBox.V + verticalSpacing;
							if (placeRight) {
								dx = GetAlignmentOffsetX(bbf.P(graph), minValue, maxValue) + horizontalSpacing * 0.5;
							} else {
								dx = GetAlignmentOffsetX(bbf.P(graph), minValue, maxValue) - horizontalSpacing * 0.5;
							}
							break;
						case 7:
							dy = union.d_ - resultBox.e - verticalSpacing;
							if (placeRight) {
								dx = GetAlignmentOffsetX(bbf.P(graph), minValue, maxValue) + horizontalSpacing * 0.5;
							} else {
								dx = GetAlignmentOffsetX(bbf.P(graph), minValue, maxValue) - horizontalSpacing * 0.5;
							}
							break;
						default:
							dy = (union.e_ + union.d_) * 0.5 - resultBox.s;
							break;
					}
					result.P(dx, dy);
					if (routingStyle == 1) {
						index = 0;
						double maxShift = 0.0;
						Dz moved = result.fG().n;
						while (moved != null) {
							double position = bbf.on(moved).r;
							double original = positions[index];
							maxShift = CE.VCO.e(maxShift, Ux.Ch.Ci.s(position - original, 'ƺ', 488), '~', 'r');
							moved = moved.w;
							index++;
						}
						if (maxShift > 0.0) {
							busSpread = CE.VCO.e(maxShift * busSpreadRatio, minimumBusSpread, 'Η', 'Λ');
						} else {
							busSpread = 0.0;
						}
						double requiredDistance = busSpread + minimumFirstSegment + minimumLastSegment;
						double busDistance = CE.VCO.e(horizontalSpacing, requiredDistance, '˰', '˼');
						// For placement 1 busEnd is the larger level and busStart the smaller; for
						// any other column placement they swap.
						if (placeRight) {
							result.P(busDistance - horizontalSpacing, 0.0);
							double first = busDistance - xb.A(busDistance - minimumLastSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumFirstSegment, 'Ƀ', 'ɏ'), 640, 740);
							double second = xb.A(busDistance - minimumFirstSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumLastSegment, 'ƚ', 'Ɩ'), 898, 998);
							double middle = (second + first) * 0.5;
							busEnd = middle + busSpread * 0.5;
							busStart = middle - busSpread * 0.5;
						} else {
							result.P(-busDistance + horizontalSpacing, 0.0);
							double first = -busDistance + xb.A(busDistance - minimumLastSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumFirstSegment, 'Ĕ', 'Ę'), 411, 511);
							double second = -xb.A(busDistance - minimumFirstSegment - busSpread, CE.VCO.e((busDistance - busSpread) * 0.5, minimumLastSegment, '˹', '˵'), 270, 362);
							double middle = (first + second) * 0.5;
							busEnd = middle - busSpread * 0.5;
							busStart = middle + busSpread * 0.5;
						}
					}
					result.U(union);
				}
				// A second pass over the children, run after every position is final, so each
				// route uses the settled child layouts and bus levels.
				Dz current = graph.n;
				while (current != null) {
					PD.VVC childResult = f(current.H);
					t(context, childResult, current, busStart, busEnd);
					result.E(bbf, current);
					current = current.w;
				}
			}
			// The incoming edge is routed whether or not there are children. mode is narrowed to
			// sbyte for the direction switch.
			if (graph.S != null) {
				VL points = bbf.BT(graph.S);
				t(bbf, graph, context, result, graph.S, points, (sbyte)mode);
			}
			return result;
		}

		/// <summary>
		/// Only 0 and 2 count as a row; out-of-range codes fall into the column branch.
		/// </summary>
		private bool IsHorizontal()
		{
			return this.placement == 0 || this.placement == 2;
		}

		/// <summary>
		/// Used by alignments 6 and 7. Bus routing always returns the negated fallback; otherwise
		/// placement 0 takes the maximum and 2 the minimum. Example: fallback 10 with children at 4
		/// and 25 gives −25 for placement 0 without a bus.
		/// </summary>
		private double GetAlignmentOffsetY(double fallback, double minimum, double maximum)
		{
			if (routingStyle == 1) {
				return -fallback;
			}
			switch (placement) {
				case 0:
					return -maximum;
				case 2:
					return -minimum;
				default:
					return -fallback;
			}
		}

		/// <summary>
		/// Column counterpart: placement 1 takes the minimum and 3 the maximum, and bus routing
		/// again returns the negated fallback.
		/// </summary>
		private double GetAlignmentOffsetX(double fallback, double minimum, double maximum)
		{
			if (routingStyle == 1) {
				return -fallback;
			}
			switch (placement) {
				case 1:
					return -minimum;
				case 3:
					return -maximum;
				default:
					return -fallback;
			}
		}

		protected virtual void t(wa graph, wG layoutGraph, Uy box, PD.VVC path, Dz node, VL points, sbyte direction)
		{
			// Directions −2 and −1 return before any point is added and before path.S is called.
			if (direction == -2) {
				return;
			}
			if (direction == -1) {
				return;
			}
			// A missing side value is replaced by one built from Vt.y, so the checks below never
			// see null.
			Vy side = Vy.U(graph, node);
			if (side == null) {
				side = Vy.X(Vt.y);
			}
			// Bend offsets are half or a quarter of a spacing. Example: spacing 40 gives 20 and 10
			// beyond the box edges n + G and w + x.
			double right = box.n + box.G;
			double bottom = box.w + box.x;
			double halfVertical = verticalSpacing * 0.5;
			double halfHorizontal = horizontalSpacing * 0.5;
			double quarterVertical = verticalSpacing * 0.25;
			double quarterHorizontal = horizontalSpacing * 0.25;
			switch (placement) {
				case 0:
					switch (direction) {
						case 0:
							// Within each direction the side flags are tested in order, and the
							// first true flag decides the points.
							if (side.A) {
								path.t(right + halfHorizontal, path.C);
							} else if (side.H) {
								path.t(path.d, bottom + quarterVertical);
								path.t(box.n - halfHorizontal, path.C);
							} else if (side.k) {
								path.t(box.n - halfHorizontal, path.C);
							}
							break;
						case 1:
							if (side.e) {
								path.t(path.d, box.w - halfVertical);
							} else if (side.H) {
								path.t(path.d, bottom + quarterVertical);
							} else if (side.k) {
								path.t(box.n - halfHorizontal, path.C);
								path.t(path.d, path.d_ - halfVertical);
							}
							break;
						case 2:
						case 3:
							if (side.A) {
								path.t(right + halfHorizontal, path.C);
								path.t(path.d, path.d_ - halfVertical);
							} else if (side.e) {
								path.t(path.d, box.w - halfVertical);
							} else if (side.H) {
								path.t(path.d, bottom + quarterVertical);
							}
							// Direction 2 shares the side points with 3, then adds two more points
							// at path.T minus half the horizontal spacing.
							if (direction == 2) {
								path.t(path.T - halfHorizontal, path.C);
								path.t(path.T - halfHorizontal, path.e_);
							}
							break;
					}
					break;
				case 1:
					switch (direction) {
						case 2:
							if (side.A) {
								path.t(path.Y + halfHorizontal, path.C);
							} else if (side.e) {
								path.t(path.d, box.w - halfVertical);
								path.t(path.Y + halfHorizontal, path.C);
							} else if (side.k) {
								path.t(box.n - quarterHorizontal, path.C);
							}
							break;
						case 1:
							if (side.e) {
								path.t(path.d, box.w - halfVertical);
							} else if (side.H) {
								path.t(path.d, bottom + halfVertical);
							} else if (side.k) {
								path.t(box.n - quarterHorizontal, path.C);
								path.t(path.d, box.w - halfVertical);
							}
							break;
						case 0:
						case 3:
							if (side.A) {
								path.t(path.Y + halfHorizontal, path.C);
							} else if (side.H) {
								path.t(path.d, bottom + halfVertical);
								path.t(path.Y + halfHorizontal, path.C);
							} else if (side.k) {
								path.t(box.n - quarterHorizontal, path.C);
							}
							if (direction == 3) {
								path.t(path.d, path.d_ - halfVertical);
								path.t(path.T, path.d_ - halfVertical);
							}
							break;
					}
					break;
				case 2:
					switch (direction) {
						case 2:
							if (side.A) {
								path.t(right + halfHorizontal, path.C);
							} else if (side.e) {
								path.t(path.d, box.w - quarterVertical);
								path.t(box.n - halfHorizontal, path.C);
							} else if (side.k) {
								path.t(box.n - halfHorizontal, path.C);
							}
							break;
						case 1:
							if (side.e) {
								path.t(path.d, box.w - quarterVertical);
							} else if (side.H) {
								path.t(path.d, path.e_ + halfVertical);
							} else if (side.k) {
								path.t(box.n - halfHorizontal, path.C);
								path.t(path.d, path.e_ + halfVertical);
							}
							break;
						case 0:
						case 3:
							if (side.A) {
								path.t(right + halfHorizontal, path.C);
								path.t(path.d, path.e_ + halfVertical);
							} else if (side.e) {
								path.t(path.d, box.w - quarterVertical);
							} else if (side.H) {
								path.t(path.d, bottom + halfVertical);
							}
							if (direction == 0) {
								path.t(path.T - halfHorizontal, path.C);
								path.t(path.T - halfHorizontal, path.d_);
							}
							break;
					}
					break;
				case 3:
					switch (direction) {
						case 3:
							if (side.e) {
								path.t(path.d, box.w - halfVertical);
							} else if (side.H) {
								path.t(path.d, bottom + halfVertical);
							} else if (side.A) {
								path.t(right + quarterHorizontal, path.C);
								path.t(path.d, box.w - halfVertical);
							}
							break;
						case 2:
							if (side.A) {
								path.t(right + quarterHorizontal, path.C);
							} else if (side.e) {
								path.t(path.d, box.w - halfVertical);
								path.t(path.T - halfHorizontal, path.C);
							} else if (side.k) {
								path.t(path.T - quarterHorizontal, path.C);
							}
							break;
						case 0:
						case 1:
							if (side.A) {
								path.t(right + quarterHorizontal, path.C);
							} else if (side.H) {
								path.t(path.d, bottom + halfVertical);
								path.t(path.T - halfHorizontal, path.C);
							} else if (side.k) {
								path.t(box.n - halfHorizontal, path.C);
							}
							if (direction == 1) {
								path.t(path.d, path.d_ - halfVertical);
								path.t(path.Y, path.d_ - halfVertical);
							}
							break;
					}
					break;
			}
			// Reached for every direction except −1 and −2, including placements or directions
			// with no case, which add no points.
			path.S();
		}

		protected virtual void ResetPoints(Uy context, PD.VVC layout, Dz node)
		{
			// The context argument is not read here.
			VL points = bbf.BT(node);
			points.Ja();
		}

		protected virtual void t(Uy context, PD.VVC layout, Dz node, double busStart, double busEnd)
		{
			// For styles other than 1, Q runs first and RoutePoints then runs again with the bus
			// values.
			if (routingStyle != 1) {
				Q(context, layout, node);
			}
			RoutePoints(layout, node, busStart, busEnd);
		}

		protected virtual void Q(Uy context, PD.VVC layout, Dz node)
		{
			// Routes with both bus levels at zero; only style 1 reads those levels.
			RoutePoints(layout, node, 0.0, 0.0);
		}

		private void RoutePoints(PD.VVC layout, Dz node, double busStart, double busEnd)
		{
			// Style 3 leaves the child edge's points and layout.E uncalled.
			if (routingStyle == 3) {
				return;
			}
			VL points = bbf.BT(node);
			points.Ja();
			if (routingStyle == 1) {
				DV center = bbf.on(node);
				// Horizontal placements pair the center's bd with busEnd and then layout.d with
				// busStart, so the two points lie busSpread apart.
				if (placement == 2 || placement == 0) {
					points.BJ(center.bd, busEnd);
					points.BJ(layout.d, busStart);
				} else {
					points.BJ(busEnd, center.r);
					points.BJ(busStart, layout.C);
				}
			} else if (routingStyle == 2) {
				DV center = bbf.on(node);
				if (placement == 2 || placement == 0) {
					points.BJ(layout.d, center.r);
				} else {
					points.BJ(center.bd, layout.C);
				}
			}
			// Reached for every style except 3, even when no points were added.
			layout.E(points);
		}

		/// <summary>
		/// Placement code; the setter accepts any value. An unknown code lays children in a column
		/// and adds no bends in t.
		/// </summary>
		public virtual DHG d
		{
			get {
				return (DHG)this.placement;
			}
			set {
				this.placement = (sbyte)value;
			}
		}

		/// <summary>
		/// Alignment code; unknown values use the midpoint of the children's span.
		/// </summary>
		public virtual DHL l
		{
			get {
				return (DHL)this.alignment;
			}
			set {
				this.alignment = (sbyte)value;
			}
		}

		/// <summary>
		/// Returns −2 for style 3, a value for which the bend routine t adds nothing; otherwise
		/// returns the placement code.
		/// </summary>
		protected override sbyte sD(wG graph)
		{
			if (routingStyle == 3) {
				return -2;
			}
			return this.placement;
		}

		/// <summary>
		/// Routing code; changing it also changes sD and whether JR computes a bus.
		/// </summary>
		public virtual DHj M
		{
			get {
				return (DHj)this.routingStyle;
			}
			set {
				this.routingStyle = (sbyte)value;
			}
		}

		/// <summary>
		/// Vertical spacing, used for the row gap, bus distance and bend offsets.
		/// </summary>
		public virtual double B
		{
			get {
				return verticalSpacing;
			}
			set {
				verticalSpacing = value;
			}
		}

		/// <summary>
		/// Minimum segment length before the bus, part of requiredDistance.
		/// </summary>
		public virtual double W
		{
			get {
				return minimumFirstSegment;
			}
			set {
				minimumFirstSegment = value;
			}
		}

		/// <summary>
		/// Minimum segment length after the bus, part of requiredDistance.
		/// </summary>
		public virtual double f
		{
			get {
				return minimumLastSegment;
			}
			set {
				this.minimumLastSegment = value;
			}
		}

		/// <summary>
		/// Factor applied to the largest child shift to size the bus spread.
		/// </summary>
		public virtual double a
		{
			get {
				return busSpreadRatio;
			}
			set {
				busSpreadRatio = value;
			}
		}

		/// <summary>
		/// Minimum bus spread, weighed against the scaled shift.
		/// </summary>
		public virtual double y
		{
			get {
				return minimumBusSpread;
			}
			set {
				minimumBusSpread = value;
			}
		}

		/// <summary>
		/// Horizontal spacing, used between children in a row and for the column bus distance.
		/// </summary>
		public virtual double h
		{
			get {
				return horizontalSpacing;
			}
			set {
				horizontalSpacing = value;
			}
		}

		/// <summary>
		/// Rows get the comparer over graph.P values and columns the comparer over graph.U values.
		/// </summary>
		public virtual System.Collections.IComparer Cl()
		{
			if (IsHorizontal()) {
				return horizontalComparer;
			} else {
				return verticalComparer;
			}
		}

		public virtual System.Collections.IComparer CG()
		{
			// Same comparer as Cl.
			return Cl();
		}

		/// <summary>
		/// Static and shared, so setting a on either comparer changes the ordering for every
		/// instance of this class.
		/// </summary>
		private static readonly System.Collections.IComparer verticalComparer = new VOW(true);
		private static readonly System.Collections.IComparer horizontalComparer = new VOW(false);

		/// <summary>
		/// Multiplies each comparison result by factor (default 1), so setting a to −1 reverses the
		/// sign of every result.
		/// </summary>
		internal sealed class VOW : System.Collections.IComparer
		{
			private int factor = 1;

			private readonly bool compareByU;

			public int a
			{
				set {
					factor = value;
				}
			}

			internal VOW(bool useU)
			{
				compareByU = useU;
			}

			public int Compare(System.Object first, System.Object second)
			{
				Dz firstNode = (Dz)first;
				Dz secondNode = (Dz)second;
				// Both nodes are compared in the graph of the first node. Arguments that are not
				// Dz, or a d that is not wa, throw InvalidCastException.
				wa graph = (wa)firstNode.d;
				int res;
				if (!compareByU) {
					res = DC.k(graph.P(firstNode.H), graph.P(secondNode.H));
				} else {
					res = DC.k(graph.U(firstNode.H), graph.U(secondNode.H));
				}
				return factor * res;
			}
		}
	}
}
