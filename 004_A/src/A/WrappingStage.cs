/*
 * Cuts a drawing at chosen x positions into strips and stacks the strips vertically, rerouting
 * each edge that leaves its strip through channels beside the rows. WK drives the whole pass: node
 * begin and end events are swept to find blocks of x-overlapping nodes, and only with two or more
 * blocks are edge events added and strips built, at a fixed width or a searched one. The later
 * steps share the per-edge EdgeEvent arrays indexed by edge.I, the node-to-strip array indexed by
 * node.I and the Strip objects, whose offsets ComputeOffsets writes and RouteEdges and MoveNodes
 * read, so they must run in the order WK calls them. In column mode the graph is transformed
 * before and restored after, so the same row logic yields columns.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary> Layout stage that cuts a wide drawing into vertical strips and stacks these strips as rows.
	/// Edges that connect different strips are rerouted through channels beside or between the rows.
	/// The strip width is either fixed or searched so that the result is close to a desired aspect ratio.
	/// </summary>
	public class WrappingStage : ZF
	{
		private bool useFixedWidth;
		private bool columnMode;
		/// <summary>
		/// Gap kept between a strip's bounds and the channel beside it, and between stacked strips;
		/// it is also added once to each channel width.
		/// </summary>
		private double spacing = 10d;
		private bool alternatingRows = true;
		private double aspectRatio = 1d;
		private double fixedWidth = 500d;
		/// <summary>
		/// Distance between neighboring lanes in a channel; a channel holding n edges is n times
		/// this, minus one step, plus Spacing wide, so 3 edges with 5 and 10 give 20.
		/// </summary>
		internal double edgeSpacing = 5d;

		public WrappingStage()
		{
		}

		/// <summary> Specifies the distance between parallel edge segments routed in the channels between rows.</summary>
		virtual public double EdgeSpacing
		{
			get
			{
				return edgeSpacing;
			}

			set
			{
				this.edgeSpacing = value;
			}

		}
		/// <summary> Specifies whether the graph is transformed before wrapping so that columns are created instead of rows.</summary>
		virtual public bool ColumnMode
		{
			get
			{
				return columnMode;
			}

			set
			{
				this.columnMode = value;
			}

		}
		/// <summary> Specifies the distance between the rows and the edges routed around them.</summary>
		virtual public double Spacing
		{
			get
			{
				return spacing;
			}

			set
			{
				this.spacing = value;
			}

		}
		/// <summary> Specifies whether every second row is rotated so that connecting edges run around the sides of the rows.</summary>
		virtual public bool AlternatingRows
		{
			get
			{
				return alternatingRows;
			}

			set
			{
				this.alternatingRows = value;
			}

		}
		/// <summary> Specifies whether the strips are cut at a fixed width instead of searching for the desired aspect ratio.</summary>
		virtual public bool UseFixedWidth
		{
			get
			{
				return useFixedWidth;
			}

			set
			{
				this.useFixedWidth = value;
			}

		}
		/// <summary> Specifies the desired ratio of width to height of the result.</summary>
		virtual public double AspectRatio
		{
			get
			{
				return aspectRatio;
			}

			set
			{
				this.aspectRatio = value;
			}

		}
		/// <summary> Specifies the width of the strips if a fixed width is used.</summary>
		virtual public double FixedWidth
		{
			get
			{
				return fixedWidth;
			}

			set
			{
				this.fixedWidth = value;
			}

		}

		/// <summary>
		/// Accepts the graph when no SS is set, otherwise returns the answer of SS.CK.
		/// </summary>
		public override bool CK(NCU graph)
		{
			return SS == null || SS.CK(graph);
		}

		public override void WK(NCU graph)
		{
			// SS runs before the wrapping, so the strips are cut from the drawing it leaves.
			if (SS != null)
			{
				SS.WK(graph);
			}
			// A null graph, or one whose TE is zero or less, is left unchanged, and no transform
			// has been applied yet at this point.
			if (graph == null || graph.TE <= 0)
			{
				return;
			}
			double ratio = aspectRatio;
			HSU firstTransformer = null;
			HSU secondTransformer = null;
			// The graph is rotated and then mirrored so that the row logic below yields columns,
			// and the target ratio is inverted to match, e.g. AspectRatio 2 becomes 0.5; the two
			// transforms are undone in reverse order at the end.
			if (columnMode)
			{
				firstTransformer = new HSU(XAU.Rotate);
				secondTransformer = new HSU(XAU.Mirror);
				firstTransformer.HL(graph);
				secondTransformer.HL(graph);
				ratio = 1d / aspectRatio;
			}
			ZR box = graph.FO();
			// The current ratio is width to height of the drawing's bounds, compared against the
			// desired ratio. Wrapping only happens when a fixed width is requested or the desired
			// ratio is below it.
			double currentRatio = (double) box.O / box.Q;
			IComparer comparer = new EventComparer();
			// Example: bounds with O 2000 and Q 500 give 4, so a desired ratio of 1 triggers
			// wrapping, while a desired ratio of 5 leaves the graph alone unless UseFixedWidth is
			// set.
			if (useFixedWidth || ratio < currentRatio)
			{
				// One EdgeEvent array per edge, indexed by edge.I and sized by graph.UE;
				// AddEdgeEvents fills it.
				EdgeEvent[][] edgeEvents = new EdgeEvent[graph.UE][];
				MH events = CreateNodeEvents(graph, edgeEvents);
				events.ZU(comparer);
				LH blocks = new BBU();
				int depth = 0;
				// Starting value only; it is overwritten at the first begin event met at depth
				// zero.
				double blockStart = ((NodeEvent) events.Z).X;
				BlockEvent openBlock = null;
				// Depth counts nodes whose x intervals are open; a block starts when depth leaves
				// zero and ends when it returns to zero. Because the comparer puts begin events
				// before end events at equal X, touching nodes join one block, e.g. nodes spanning
				// 0 to 10, 10 to 20 and 30 to 40 give the blocks 0 to 20 and 30 to 40.
				for (IB cell = events.DU; cell != null; cell = cell.Q())
				{
					NodeEvent nodeEvent = (NodeEvent) cell.D;
					if (nodeEvent.IsBegin)
					{
						if (depth == 0)
						{
							// The begin BlockEvent is kept in openBlock so its Extent can be set
							// when the block closes.
							events.H(openBlock = new BlockEvent(nodeEvent.X, true), cell);
							blockStart = nodeEvent.X;
						}
						depth++;
					}
					else
					{
						depth--;
						if (depth == 0)
						{
							// Setting Extent makes the begin event's End reach the block's end, so
							// CreateStrips, which cuts only past the largest End seen, never cuts
							// inside a block.
							openBlock.Extent = nodeEvent.X;
							openBlock = null;
							cell = events.M(new BlockEvent(nodeEvent.X, false), cell);
							blocks.G(new double[] {blockStart, nodeEvent.X});
						}
					}
				}
				// With a single block no cut could separate nodes, so the graph keeps its layout.
				if (blocks.Count > 1)
				{
					AddEdgeEvents(graph, edgeEvents, events);
					// Sorting again merges the new edge events with the node and block events by
					// X.
					events.ZU(comparer);
					// Filled by NodeEvent.Handle during each CreateStrips call and indexed by
					// node.I.
					Strip[] nodeStrips = new Strip[graph.ZU];
					Strip[] strips;
					if (useFixedWidth)
					{
						strips = CreateStrips(events, edgeEvents, nodeStrips, fixedWidth);
					}
					else
					{
						strips = CreateStripsForRatio(events, edgeEvents, nodeStrips, ratio);
					}
					// Order matters: end events need the strip of their node before SplitSegments
					// compares strip indices, crossings must exist before lanes are assigned and
					// bounds grown, and offsets must be final before edges are routed and nodes
					// moved.
					AssignEndStrips(graph, nodeStrips, edgeEvents);
					SplitSegments(graph, edgeEvents, strips);
					ComputeCrossings(graph, edgeEvents);
					ArrangeCrossings(strips);
					ComputeOffsets(strips);
					RouteEdges(graph, edgeEvents, strips, nodeStrips);
					MoveNodes(strips, graph);
					new BYU().WK(graph);
				}
			}
			// Undone in the reverse order of application: mirror first, then rotation.
			if (columnMode)
			{
				secondTransformer.BL(graph);
				firstTransformer.BL(graph);
			}
		}

		/// <summary>
		/// Searches by bisection for the strip width whose stacked bounds have a ratio closest to
		/// the target, measuring each trial with ComputeBounds. The bracket starts at widths 50 and
		/// the event spread plus 1000, ends after 20 halvings or when it is narrower than 10, and
		/// the width with the smallest relative error, the absolute value of r / ratio − 1, is
		/// built once more at the end.
		/// </summary>
		private Strip[] CreateStripsForRatio(MH events, EdgeEvent[][] edgeEvents, Strip[] nodeStrips, double ratio)
		{
			double lowWidth = 50d;
			Strip[] strips = CreateStrips(events, edgeEvents, nodeStrips, lowWidth);
			LR.MR bounds = ComputeBounds(strips);
			double lowRatio = bounds.O / bounds.Q;
			// Even the narrowest strips give a ratio above the target, so they are the best
			// available.
			if (ratio < lowRatio)
			{
				return strips;
			}
			// Width spanning the X values of the CU and DU events plus a margin of 1000; if even
			// this ratio is below the target, these strips are returned.
			double highWidth = ((SweepEvent) events.CU.D).X - ((SweepEvent) events.DU.D).X + 1000d;
			strips = CreateStrips(events, edgeEvents, nodeStrips, highWidth);
			bounds = ComputeBounds(strips);
			double highRatio = bounds.O / bounds.Q;
			if (ratio > highRatio)
			{
				return strips;
			}
			double bestWidth = highWidth;
			double bestRatio = highRatio;
			// Picks the closer bracket end as the first best, e.g. target 1 with lowRatio 0.7 and
			// highRatio 1.5 compares 0.3 with 0.5 and keeps width 50.
			if (Math.Abs(lowRatio / ratio - 1d) < Math.Abs(bestRatio / ratio - 1d))
			{
				bestWidth = lowWidth;
				bestRatio = lowRatio;
			}
			for (int iteration = 0; iteration < 20; iteration++)
			{
				// Midpoint of the bracket, e.g. 50 and 2050 give 1050.
				double width = highWidth * 0.5 + lowWidth * 0.5;
				strips = CreateStrips(events, edgeEvents, nodeStrips, width);
				bounds = ComputeBounds(strips);
				double currentRatio = bounds.O / bounds.Q;
				if (Math.Abs(currentRatio / ratio - 1d) < Math.Abs(bestRatio / ratio - 1d))
				{
					bestWidth = width;
					bestRatio = currentRatio;
				}
				// A ratio above the target lowers the upper bound to this width; otherwise the
				// lower bound rises to it.
				if (currentRatio > ratio)
				{
					highRatio = currentRatio;
					highWidth = width;
				}
				else
				{
					lowRatio = currentRatio;
					lowWidth = width;
				}
				// Stops early once the bracket is narrower than 10.
				if (highWidth - lowWidth < 10d)
				{
					break;
				}
			}
			// Each CreateStrips call overwrites owner strips and node strips, so the best width is
			// built again to leave those matching the returned strips.
			return CreateStrips(events, edgeEvents, nodeStrips, bestWidth);
		}

		/// <summary>
		/// Measures the stacked result of trial strips: it places them with ComputeOffsets, unions
		/// each strip's shifted bounds widened by its channels, then resets all offsets to zero so
		/// the next trial, or the final ComputeOffsets in WK, starts from unshifted strips.
		/// </summary>
		private LR.MR ComputeBounds(Strip[] strips)
		{
			ComputeOffsets(strips);
			LR.MR result = new LR.MR(0d, 0d, -1d, -1d);
			for (int i = 0; i < strips.Length; i++)
			{
				Strip strip = strips[i];
				LR.MR rect = (LR.MR) strip.Bounds.Clone();
				rect.T += strip.OffsetX;
				rect.U += strip.OffsetY;
				// A strip with edges crossing its cut gets room for its channel added to O; in
				// alternating mode odd strips also extend T to the left by the same amount.
				if (strip.ActiveEdges != null && strip.ActiveEdges.Count > 0)
				{
					if (alternatingRows && (i & 1) == 1)
					{
						rect.T -= edgeSpacing * strip.ActiveEdges.Count + spacing;
					}
					rect.O += edgeSpacing * strip.ActiveEdges.Count + spacing;
				}
				// Without alternating rows the channel of the previous strip also runs beside this
				// row, so it widens this rectangle too, shifting T on even indices.
				if (i > 0 && !alternatingRows)
				{
					Strip previous = strips[i - 1];
					if (previous.ActiveEdges != null && previous.ActiveEdges.Count > 0)
					{
						if ((i & 1) == 0)
						{
							rect.T -= edgeSpacing * previous.ActiveEdges.Count + spacing;
						}
						rect.O += edgeSpacing * previous.ActiveEdges.Count + spacing;
					}
				}
				PV.H(result, rect, result);
			}
			for (int i = 0; i < strips.Length; i++)
			{
				Strip strip = strips[i];
				strip.OffsetX = strip.OffsetY = 0d;
			}
			return result;
		}

		/// <summary>
		/// Adds one begin event at W and one end event at W + J for each node; the events are
		/// unsorted here.
		/// </summary>
		private MH CreateNodeEvents(NCU graph, EdgeEvent[][] edgeEvents)
		{
			MH events = new MH();
			for (GB nodes = graph.VE(); nodes.M; nodes.L())
			{
				FP node = nodes.JU;
				NJU layout = graph.NO(node);
				events.G(new NodeEvent(node, layout.W, true));
				events.G(new NodeEvent(node, layout.W + layout.J, false));
			}
			return events;
		}

		/// <summary>
		/// Adds one event per edge point: the point from HQ as source, each bend, and the point
		/// from BQ as target, storing them in the shared event list and in the edge's array in path
		/// order.
		/// </summary>
		private void AddEdgeEvents(NCU graph, EdgeEvent[][] edgeEvents, MH events)
		{
			for (EB edges = graph.RE(); edges.M; edges.L())
			{
				HH edge = edges.WU;
				EdgeEvent[] eventsOfEdge = new EdgeEvent[graph.NO(edge).Q() + 2];
				edgeEvents[edge.I] = eventsOfEdge;
				EdgeEvent sourceEvent = new EdgeEvent(edge, graph.HQ(edge), 0, EdgeEvent.SourceType);
				eventsOfEdge[0] = sourceEvent;
				events.G(sourceEvent);
				MH bends = graph.AQ(edge);
				// Index numbers segments: the source starts segment 0, bend k ends segment k and
				// starts segment k + 1, and the target ends the last one; bends and target sit at
				// array slot Index + 1.
				int index = 0;
				for (IB cell = bends.DU; cell != null; cell = cell.Q())
				{
					RR bend = (RR) cell.D;
					EdgeEvent bendEvent = new EdgeEvent(edge, bend, index, EdgeEvent.BendType);
					eventsOfEdge[index + 1] = bendEvent;
					events.G(bendEvent);
					index++;
				}
				EdgeEvent targetEvent = new EdgeEvent(edge, graph.BQ(edge), index, EdgeEvent.TargetType);
				eventsOfEdge[index + 1] = targetEvent;
				events.G(targetEvent);
			}
		}

		/// <summary>
		/// Applies the final strip offsets to nodes; strip 0 keeps its place. In alternating mode
		/// odd strips are given a half turn inside their bounds: each node's far corner is mirrored
		/// in both axes, and the offsets read with FQ and GQ are negated so the edge ends turn with
		/// the node.
		/// </summary>
		private void MoveNodes(Strip[] strips, NCU graph)
		{
			for (int i = 1; i < strips.Length; i++)
			{
				Strip strip = strips[i];
				if ((i & 1) != 0 && alternatingRows)
				{
					for (IB cell = strip.Nodes.DU; cell != null; cell = cell.Q())
					{
						FP node = (FP) cell.D;
						NJU layout = graph.NO(node);
						// x is T + OffsetX + QU − (W + J); the y value mirrors D + K the same way
						// using U and U + Q.
						double x = strip.Bounds.T + strip.OffsetX + (strip.Bounds.QU - (layout.W + layout.J));
						layout.S(x, strip.OffsetY + strip.Bounds.U + (strip.Bounds.U + strip.Bounds.Q) - (layout.D + layout.K));
						for (HH inEdge = node.VU; inEdge != null; inEdge = inEdge.OU)
						{
							RR targetOffset = graph.FQ(inEdge);
							graph.XQ(inEdge, new RR(-targetOffset.T, -targetOffset.U));
						}
						for (HH outEdge = node.YU; outEdge != null; outEdge = outEdge.EU)
						{
							RR sourceOffset = graph.GQ(outEdge);
							graph.NQ(outEdge, new RR(-sourceOffset.T, -sourceOffset.U));
						}
					}
				}
				else
				{
					// Other strips are only translated by their offsets.
					double dx = strip.OffsetX;
					double dy = strip.OffsetY;
					for (IB cell = strip.Nodes.DU; cell != null; cell = cell.Q())
					{
						FP node = (FP) cell.D;
						NJU layout = graph.NO(node);
						layout.S(layout.W + dx, layout.D + dy);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds each edge's point list from its bends, which by now include the cut points
		/// added by SplitSegments. When a bend lies in another strip than the previous point,
		/// RouteBetweenStrips first appends the detour through the channels; each bend is then
		/// moved with its strip, mirrored in both axes on odd strips in alternating mode to match
		/// MoveNodes.
		/// </summary>
		private void RouteEdges(NCU graph, EdgeEvent[][] edgeEvents, Strip[] strips, Strip[] nodeStrips)
		{
			for (EB edges = graph.RE(); edges.M; edges.L())
			{
				HH edge = edges.WU;
				// Starts at 1 because slot 0 of the event array is the source, so bend k is at
				// slot k + 1.
				int index = 1;
				MH bends = graph.AQ(edge);
				MH points = new MH();
				EdgeEvent[] eventsOfEdge = edgeEvents[edge.I];
				Strip lastStrip = eventsOfEdge[0].OwnerStrip;
				RR lastPoint = graph.HQ(edge);
				for (IB cell = bends.DU; cell != null; cell = cell.Q())
				{
					RR bend = (RR) cell.D;
					EdgeEvent bendEvent = eventsOfEdge[index];
					Strip strip = bendEvent.OwnerStrip;
					RouteBetweenStrips(strip, lastStrip, strips, lastPoint, bend, points, bendEvent.Lane);
					lastPoint = bend;
					lastStrip = strip;
					if (alternatingRows && (strip.Index & 1) != 0)
					{
						double y = strip.OffsetY + strip.Bounds.U + (strip.Bounds.U + strip.Bounds.Q - bend.U);
						double x = strip.Bounds.T + strip.OffsetX + (strip.Bounds.QU - bend.T);
						points.G(new RR(x, y));
					}
					else
					{
						points.G(new RR(bend.T + strip.OffsetX, bend.U + strip.OffsetY));
					}
					index++;
				}
				RR targetPoint = graph.BQ(edge);
				EdgeEvent targetEvent = eventsOfEdge[eventsOfEdge.Length - 1];
				// The target gets a detour only when it lies in a different strip than the last
				// bend or the source.
				if (targetEvent.OwnerStrip != lastStrip)
				{
					RouteBetweenStrips(targetEvent.OwnerStrip, lastStrip, strips, lastPoint, targetPoint, points, targetEvent.Lane);
				}
				graph.VQ(edge, points);
			}
		}

		/// <summary>
		/// Places strip i below strip i − 1 and records i as its Index; strip 0 stays put. The
		/// first pass aligns each strip's T with strip 0's and stacks rows below the previous
		/// strip's WU plus Spacing, with room for a channel when rows do not alternate; the second
		/// pass shifts each strip right by the width of a channel.
		/// </summary>
		private void ComputeOffsets(Strip[] strips)
		{
			for (int i = 1; i < strips.Length; i++)
			{
				Strip previous = strips[i - 1];
				Strip strip = strips[i];
				strip.Index = i;
				// A strip with negative Bounds.O keeps its offsets and is not stacked.
				if (strip.Bounds.O < 0d)
				{
					continue;
				}
				// Uses the previous strip's first-pass offset, so each strip is aligned with strip
				// 0 and the channel shifts of the second pass do not add up.
				double offsetX = previous.Bounds.T + previous.OffsetX - strip.Bounds.T;
				double offsetY;
				if (alternatingRows)
				{
					offsetY = previous.Bounds.WU + previous.OffsetY - strip.Bounds.U + spacing;
				}
				else
				{
					int count = previous.ActiveEdges.Count;
					if (count > 0)
					{
						// Example: previous WU 100 with OffsetY 0, U 0, 3 active edges,
						// edgeSpacing 5 and spacing 10 give 100 + 15 − 5 + 20 = 130.
						offsetY = previous.OffsetY + previous.Bounds.WU - strip.Bounds.U + count * edgeSpacing - edgeSpacing + spacing * 2d;
					}
					else
					{
						offsetY = previous.OffsetY + previous.Bounds.WU - strip.Bounds.U + spacing;
					}
				}
				strip.OffsetX = offsetX;
				strip.OffsetY = offsetY;
			}
			if (alternatingRows)
			{
				for (int i = 1; i < strips.Length; i++)
				{
					// In alternating mode strips pair up around the channel of the odd strip:
					// indices 1 and 2 use strip 1's channel, 3 and 4 use strip 3's.
					int channelIndex = (i & 1) == 1 ? i : i - 1;
					Strip channelStrip = strips[channelIndex];
					Strip strip = strips[i];
					if (channelStrip.ActiveEdges != null && channelStrip.ActiveEdges.Count > 0)
					{
						strip.OffsetX += channelStrip.ActiveEdges.Count * edgeSpacing - edgeSpacing + spacing;
					}
				}
			}
			else
			{
				// Without alternation each strip moves right by the channel of the strip stacked
				// above it.
				for (int i = 1; i < strips.Length; i++)
				{
					Strip previous = strips[i - 1];
					Strip strip = strips[i];
					if (previous.ActiveEdges.Count > 0)
					{
						strip.OffsetX += previous.ActiveEdges.Count * edgeSpacing - edgeSpacing + spacing;
					}
				}
			}
		}

		/// <summary>
		/// Gives each strip's crossings lanes and widens bounds to cover the crossing range.
		/// Crossings are sorted by CrossingY and each new height starts a lane, so heights 5, 5 and
		/// 8 get lanes 0, 0 and 1; the range from minY to maxY is then added as a zero-width
		/// rectangle at this strip's cut and the previous strip's cut for this strip, and at this
		/// strip's cut for the next strip.
		/// </summary>
		private void ArrangeCrossings(Strip[] strips)
		{
			for (int i = 0; i < strips.Length; i++)
			{
				Strip strip = strips[i];
				strip.Crossings.ZU(new CrossingComparer());
				int lane = -1;
				double maxY = double.MinValue;
				double minY = double.MaxValue;
				double lastY = double.MaxValue;
				for (IB cell = strip.Crossings.DU; cell != null; cell = cell.Q())
				{
					EdgeEvent crossing = (EdgeEvent) cell.D;
					if (lastY != crossing.CrossingY)
					{
						lane++;
						lastY = crossing.CrossingY;
					}
					crossing.Lane = lane;
					maxY = Math.Max(maxY, crossing.CrossingY);
					minY = Math.Min(minY, crossing.CrossingY);
				}
				// No crossings means no range to add.
				if (strip.Crossings.Count <= 0)
				{
					continue;
				}
				if (i > 0)
				{
					PV.H(strip.Bounds, new LR.MR(strips[i - 1].CutX, minY, 0d, maxY - minY), strip.Bounds);
					PV.H(strip.Bounds, new LR.MR(strip.CutX, minY, 0d, maxY - minY), strip.Bounds);
				}
				else
				{
					PV.H(strip.Bounds, new LR.MR(strip.CutX, minY, 0d, maxY - minY), strip.Bounds);
				}
				if (i < strips.Length - 1)
				{
					PV.H(strips[i + 1].Bounds, new LR.MR(strip.CutX, minY, 0d, maxY - minY), strips[i + 1].Bounds);
				}
			}
		}

		/// <summary>
		/// Records where each edge crosses a cut. For consecutive events in different strips the
		/// crossing belongs to the lower-index strip of the pair, whose CutX is the boundary
		/// between them; its height goes into the later event's CrossingY and the event into that
		/// strip's Crossings. SplitSegments has already limited each gap to one strip.
		/// </summary>
		private void ComputeCrossings(NCU graph, EdgeEvent[][] edgeEvents)
		{
			for (EB edges = graph.RE(); edges.M; edges.L())
			{
				HH edge = edges.WU;
				EdgeEvent[] eventsOfEdge = edgeEvents[edge.I];
				EdgeEvent last = eventsOfEdge[0];
				for (int i = 1; i < eventsOfEdge.Length; i++)
				{
					EdgeEvent current = eventsOfEdge[i];
					int difference = current.OwnerStrip.Index - last.OwnerStrip.Index;
					if (difference != 0)
					{
						RR lastPoint = last.Point;
						RR currentPoint = current.Point;
						Strip strip = difference > 0 ? last.OwnerStrip : current.OwnerStrip;
						current.CrossingY = ComputeY(currentPoint, lastPoint, strip);
						strip.Crossings.G(current);
					}
					last = current;
				}
			}
		}

		/// <summary>
		/// Breaks each segment that skips strips into pieces that cross one cut each. For every
		/// skipped cut a bend is inserted at that cut's CutX, with y from ComputeY, owned by the
		/// strip entered next; it goes into both the event array and the graph's bend list, and
		/// later events are renumbered. E.g. a segment from strip 0 to strip 3 gets bends at the
		/// cuts of strips 0 and 1, owned by strips 1 and 2.
		/// </summary>
		private void SplitSegments(NCU graph, EdgeEvent[][] edgeEvents, Strip[] strips)
		{
			for (EB edges = graph.RE(); edges.M; edges.L())
			{
				HH edge = edges.WU;
				EdgeEvent[] eventsOfEdge = edgeEvents[edge.I];
				EdgeEvent last = eventsOfEdge[0];
				int index = 1;
				while (index < eventsOfEdge.Length)
				{
					EdgeEvent current = eventsOfEdge[index];
					int difference = current.OwnerStrip.Index - last.OwnerStrip.Index;
					while (difference > 1 || difference < -1)
					{
						LH splitEvents = new BBU((LBU) TWO.T((System.Array) eventsOfEdge));
						Strip strip;
						Strip cutStrip;
						if (difference > 0)
						{
							// Moving forward the cut is the end of the current strip; moving back
							// it is the end of the strip being entered, the one with the lower
							// index.
							strip = strips[last.OwnerStrip.Index + 1];
							cutStrip = last.OwnerStrip;
						}
						else
						{
							strip = strips[last.OwnerStrip.Index - 1];
							cutStrip = strip;
						}
						double y = ComputeY(current.Point, last.Point, cutStrip);
						RR point = new RR(cutStrip.CutX, y);
						EdgeEvent inserted = new EdgeEvent(edge, point, index, EdgeEvent.BendType);
						last = inserted;
						inserted.OwnerStrip = strip;
						splitEvents.G(index, inserted);
						MH bends = graph.AQ(edge);
						// The bend list has no source entry, so array slot index is bend position
						// index − 1.
						bends.G(index - 1, point);
						graph.VQ(edge, bends);
						for (int i = index + 1; i < splitEvents.Count; i++)
						{
							((EdgeEvent) splitEvents.QE(i)).Index = i;
						}
						// The array is replaced and stored back in edgeEvents, so later steps see
						// the inserted events.
						eventsOfEdge = (EdgeEvent[]) ((LBU) splitEvents).MU(new EdgeEvent[splitEvents.Count]);
						edgeEvents[edge.I] = eventsOfEdge;
						index++;
						if (difference > 0)
						{
							difference--;
						}
						else
						{
							difference++;
						}
					}
					// Reloads the event that was at this position before the insertions, now
					// shifted by their count.
					last = eventsOfEdge[index];
					index++;
				}
			}
		}

		/// <summary>
		/// Makes each edge's source and target events belong to the strip recorded for their node
		/// in nodeStrips, replacing the strip set when the sweep handled the event.
		/// </summary>
		private void AssignEndStrips(NCU graph, Strip[] nodeStrips, EdgeEvent[][] edgeEvents)
		{
			for (GB nodes = graph.VE(); nodes.M; nodes.L())
			{
				FP node = nodes.JU;
				Strip strip = nodeStrips[node.I];
				for (HH inEdge = node.VU; inEdge != null; inEdge = inEdge.OU)
				{
					EdgeEvent[] eventsOfEdge = edgeEvents[inEdge.I];
					eventsOfEdge[eventsOfEdge.Length - 1].OwnerStrip = strip;
				}
				for (HH outEdge = node.YU; outEdge != null; outEdge = outEdge.EU)
				{
					edgeEvents[outEdge.I][0].OwnerStrip = strip;
				}
			}
		}

		/// <summary>
		/// Sweeps the sorted events once, cutting a new strip when an event passes the current
		/// strip's end. A cut is allowed only where the event's X is past every End seen so far, so
		/// nodes, blocks and edge ends are not split. A strip's usable width is the requested width
		/// minus the channels at its two cuts, at least 100, and a finished strip keeps the
		/// segments crossing its cut in ActiveEdges.
		/// </summary>
		private Strip[] CreateStrips(MH events, EdgeEvent[][] edgeEvents, Strip[] nodeStrips, double width)
		{
			BBU strips = new BBU();
			MH activeNodes = new MH();
			MH activeEdges = new MH();
			double lastX = double.MinValue;
			SweepEvent first = (SweepEvent) events.Z;
			double stripStart = first.X;
			double usedChannel = 0d;
			// CutX stays double.MaxValue until the strip is cut.
			Strip strip = new Strip(double.MaxValue);
			strips.G(strip);
			double maxEnd = stripStart;
			for (IB cell = events.DU; cell != null; cell = cell.Q())
			{
				SweepEvent sweepEvent = (SweepEvent) cell.D;
				if (lastX < sweepEvent.X && sweepEvent.X > maxEnd)
				{
					int activeCount = activeEdges.Count;
					double channel = 0d;
					if (activeCount > 0)
					{
						// Example: 3 open segments with edgeSpacing 5 and spacing 10 give a
						// channel of 20, so a width of 500 with no earlier channel leaves 480.
						channel = activeCount * edgeSpacing - edgeSpacing + spacing;
					}
					double stripWidth = Math.Max(width - usedChannel - channel, 100d);
					while (sweepEvent.X >= stripStart + stripWidth)
					{
						MH stripEdges = activeEdges;
						// The finished strip keeps the current list while the sweep continues on a
						// copy, so later events do not change what the strip recorded at its cut.
						activeEdges = new MH((LBU) activeEdges);
						lastX = Math.Max(lastX, stripStart + stripWidth);
						usedChannel = channel;
						stripStart = lastX;
						stripWidth = Math.Max(width - usedChannel - channel, 100d);
						// This makes the new strip reach past the event's End, which is at least
						// X, so the loop body runs at most once per event.
						stripWidth = Math.Max(stripWidth, sweepEvent.End - stripStart + 1d);
						strip.ActiveEdges = stripEdges;
						strip.CutX = lastX;
						strip = StartNextStrip(strip, strips, activeEdges, lastX);
					}
					// The event starts inside the strip but its End reaches beyond it, so the cut
					// is placed at its X and the whole item starts the next strip; no strip is
					// made while the current one has negative Bounds.Q.
					if (sweepEvent.X > stripStart && sweepEvent.End > stripStart + stripWidth)
					{
						MH stripEdges = activeEdges;
						activeEdges = new MH((LBU) activeEdges);
						lastX = sweepEvent.X;
						usedChannel = channel;
						stripStart = lastX;
						if (strip.Bounds.Q >= 0d)
						{
							strip.ActiveEdges = stripEdges;
							strip.CutX = lastX;
							strip = StartNextStrip(strip, strips, activeEdges, lastX);
						}
					}
				}
				maxEnd = Math.Max(maxEnd, sweepEvent.End);
				lastX = sweepEvent.X;
				// Handled after any cut, so the event is recorded in the strip it starts.
				sweepEvent.Handle(activeNodes, activeEdges, strip, edgeEvents, nodeStrips);
			}
			// The last strip ends at the X of the last event.
			strip.CutX = lastX;
			return (Strip[]) strips.MU(new Strip[((LH) strips).Count]);
		}

		/// <summary>
		/// Appends a new strip and, when segments cross the cut, gives both strips the range of
		/// heights at which they cross. Each height comes from ComputeY at previous.CutX, which the
		/// caller has already set to this cut, between the event point and the segment's other path
		/// point; the previous strip's bounds grow by that range and the new strip's bounds start
		/// as a box 1 wide at cutX.
		/// </summary>
		private Strip StartNextStrip(Strip previous, BBU strips, MH activeEdges, double cutX)
		{
			Strip next = new Strip(double.MaxValue);
			next.Index = ((LH) strips).Count;
			strips.G(next);
			if (activeEdges.Count > 0)
			{
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				for (IB cell = activeEdges.DU; cell != null; cell = cell.Q())
				{
					EdgeEvent edgeEvent = (EdgeEvent) cell.D;
					HH edge = edgeEvent.Edge;
					NCU graph = (NCU) edge.P;
					MH path = graph.SQ(edge);
					RR point = edgeEvent.Point;
					object other;
					// A source-type event is the segment's first point, so the other point is the
					// next path element; otherwise the element at the event's own Index is used.
					if (edgeEvent.Type == EdgeEvent.SourceType)
					{
						other = path.QE(edgeEvent.Index + 1);
					}
					else
					{
						other = path.QE(edgeEvent.Index);
					}
					double y = ComputeY(point, (RR) other, previous);
					minY = Math.Min(minY, y);
					maxY = Math.Max(maxY, y);
				}
				LR.MR bounds = previous.Bounds;
				PV.H(bounds, new LR.MR(previous.CutX, minY, 1d, maxY - minY), bounds);
				next.Bounds.K(cutX, minY, 1d, maxY - minY);
			}
			return next;
		}

		/// <summary>
		/// Linear interpolation of the segment's height at strip.CutX; a vertical segment yields
		/// the mean of both heights. Example: second (0, 0), first (10, 20) and CutX 5 give 0 + 20
		/// · 5 / 10 = 10.
		/// </summary>
		private double ComputeY(RR first, RR second, Strip strip)
		{
			if (first.T == second.T)
			{
				return (second.U + first.U) * 0.5;
			}
			return second.U + (first.U - second.U) * (strip.CutX - second.T) / (first.T - second.T);
		}

		/// <summary>
		/// Appends the detour for a segment that moves from strip source to strip target, one
		/// boundary at a time. At each boundary the edge leaves at the cut height, runs out past
		/// the strip bounds plus spacing and the channel, moves to the next row and returns to the
		/// same cut height there. In alternating mode the odd strip of each pair is drawn turned,
		/// so its points use the mirrored formulas of MoveNodes, and the edge runs along the Min
		/// column when the target index is even and the Max column when it is odd.
		/// </summary>
		private void RouteBetweenStrips(Strip target, Strip source, Strip[] strips, RR from, RR to, MH points, int lane)
		{
			int difference = target.Index - source.Index;
			if (difference == 0)
			{
				return;
			}
			// Separates parallel edges in one channel, e.g. lane 2 with edgeSpacing 5 shifts the
			// channel parts by 10 against lane 0.
			double laneOffset = lane * edgeSpacing;
			if (difference > 0)
			{
				for (int i = source.Index; i < target.Index; i++)
				{
					Strip current = strips[i];
					// Channel width beyond the first track, e.g. 3 crossings with edgeSpacing 5
					// give 10, so lanes 0, 1 and 2 run at right + 10, + 5 and + 0.
					double channel = current.Crossings.Count * edgeSpacing - edgeSpacing;
					double y = ComputeY(from, to, current);
					Strip next = strips[i + 1];
					LR.MR bounds = current.Bounds;
					// Without alternation the edge goes out to the right column of this row, down
					// to the below level, across to the next row's left side and in at the cut
					// height.
					if (!alternatingRows)
					{
						points.G(new RR(current.CutX + current.OffsetX, y + current.OffsetY));
						double right = bounds.QU + current.OffsetX + spacing;
						points.G(new RR(right + channel - laneOffset, y + current.OffsetY));
						double below = current.OffsetY + bounds.WU + spacing + channel - laneOffset;
						points.G(new RR(right + channel - laneOffset, below));
						points.G(new RR(next.Bounds.T + next.OffsetX - spacing - laneOffset, below));
						points.G(new RR(next.Bounds.T + next.OffsetX - spacing - laneOffset, y + next.OffsetY));
						points.G(new RR(current.CutX + next.OffsetX, y + next.OffsetY));
					}
					else if ((target.Index & 1) != 1)
					{
						double mirroredY = bounds.U + current.OffsetY + (bounds.U + bounds.Q - y);
						points.G(new RR(current.Bounds.T + current.OffsetX + (bounds.QU - current.CutX), mirroredY));
						double left = Math.Min(current.Bounds.T + current.OffsetX - spacing, next.Bounds.T + next.OffsetX - spacing);
						points.G(new RR(left - laneOffset, mirroredY));
						double nextY = y + next.OffsetY;
						points.G(new RR(left - laneOffset, nextY));
						points.G(new RR(current.CutX + next.OffsetX, nextY));
					}
					else
					{
						points.G(new RR(current.CutX + current.OffsetX, y + current.OffsetY));
						double right = Math.Max(current.Bounds.QU + current.OffsetX + spacing, next.Bounds.QU + next.OffsetX + spacing);
						points.G(new RR(right + channel - laneOffset, y + current.OffsetY));
						double mirroredY = next.OffsetY + next.Bounds.U + (next.Bounds.U + next.Bounds.Q - y);
						points.G(new RR(right + channel - laneOffset, mirroredY));
						points.G(new RR(next.OffsetX + next.Bounds.T + (next.Bounds.QU - current.CutX), mirroredY));
					}
				}
			}
			else
			{
				// Moving back reverses the same paths, using the previous strip's cut and channel
				// since that cut is the one crossed.
				for (int i = source.Index; i > target.Index; i--)
				{
					Strip current = strips[i];
					Strip previous = strips[i - 1];
					double channel = previous.Crossings.Count * edgeSpacing - edgeSpacing;
					double y = ComputeY(to, from, previous);
					if (!alternatingRows)
					{
						points.G(new RR(previous.CutX + current.OffsetX, y + current.OffsetY));
						points.G(new RR(current.Bounds.T + current.OffsetX - spacing - laneOffset, y + current.OffsetY));
						double below = previous.OffsetY + previous.Bounds.WU + spacing + channel - laneOffset;
						points.G(new RR(current.Bounds.T + current.OffsetX - spacing - laneOffset, below));
						points.G(new RR(previous.Bounds.QU + previous.OffsetX + spacing + channel - laneOffset, below));
						points.G(new RR(previous.Bounds.QU + previous.OffsetX + spacing + channel - laneOffset, y + previous.OffsetY));
						points.G(new RR(previous.CutX + previous.OffsetX, y + previous.OffsetY));
					}
					else if ((target.Index & 1) != 1)
					{
						double previousY = y + previous.OffsetY;
						double mirroredY = current.OffsetY + current.Bounds.U + (current.Bounds.U + current.Bounds.Q - y);
						double right = Math.Max(current.Bounds.QU + current.OffsetX, previous.Bounds.QU + previous.OffsetX);
						points.G(new RR(current.OffsetX + current.CutX + current.Bounds.QU - current.CutX, mirroredY));
						points.G(new RR(right + spacing + channel - laneOffset, mirroredY));
						points.G(new RR(right + spacing + channel - laneOffset, previousY));
						points.G(new RR(previous.CutX + previous.OffsetX, previousY));
					}
					else
					{
						LR.MR previousBounds = previous.Bounds;
						double mirroredY = previousBounds.U + previous.OffsetY + (previousBounds.U + previousBounds.Q - y);
						points.G(new RR(previous.CutX + current.OffsetX, y + current.OffsetY));
						double left = Math.Min(previous.Bounds.T + previous.OffsetX, current.Bounds.T + current.OffsetX);
						points.G(new RR(left - spacing - laneOffset, y + current.OffsetY));
						points.G(new RR(left - spacing - laneOffset, mirroredY));
						points.G(new RR(previous.OffsetX + previous.Bounds.T + (previous.Bounds.QU - previous.CutX), mirroredY));
					}
				}
			}
		}

		/// <summary>
		/// Orders crossings by CrossingY with RZ.S, which lets ArrangeCrossings find equal heights
		/// next to each other.
		/// </summary>
		private sealed class CrossingComparer : IComparer
		{
			public CrossingComparer()
			{
			}

			public int Compare(object o1, object o2)
			{
				EdgeEvent first = (EdgeEvent) o1;
				EdgeEvent second = (EdgeEvent) o2;
				return RZ.S(first.CrossingY, second.CrossingY);
			}
		}

		/// <summary>
		/// Orders sweep events by X and breaks ties by kind: a block begin comes before any other
		/// event at that X and a block end after, edge events come before node events, and node
		/// begin events before node end events. Edge events are then ordered by edge I, Index and
		/// Type, and node events of one kind by node I, with the arguments passed to RZ.S in
		/// swapped order.
		/// </summary>
		private class EventComparer : IComparer
		{
			public EventComparer()
			{
			}

			public virtual int Compare(object o1, object o2)
			{
				SweepEvent first = (SweepEvent) o1;
				SweepEvent second = (SweepEvent) o2;
				int result = RZ.S(first.X, second.X);
				if (result != 0)
				{
					return result;
				}
				if (first is NodeEvent)
				{
					return CompareNodeEvent((NodeEvent) first, second);
				}
				if (first is EdgeEvent)
				{
					return CompareEdgeEvent((EdgeEvent) first, second);
				}
				if (first is BlockEvent)
				{
					return CompareBlockEvent((BlockEvent) first, second);
				}
				throw new ArgumentException("Unknown event type: " + first.GetType().FullName);
			}

			private static int CompareEdgeEvent(EdgeEvent edgeEvent, SweepEvent other)
			{
				if (other is EdgeEvent)
				{
					EdgeEvent otherEdgeEvent = (EdgeEvent) other;
					int result = RZ.S(otherEdgeEvent.Edge.I, edgeEvent.Edge.I);
					if (result != 0)
					{
						return result;
					}
					result = RZ.S(otherEdgeEvent.Index, edgeEvent.Index);
					if (result != 0)
					{
						return result;
					}
					return RZ.S(otherEdgeEvent.Type, edgeEvent.Type);
				}
				if (other is BlockEvent)
				{
					return ((BlockEvent) other).IsBegin ? 1 : -1;
				}
				return -1;
			}

			private static int CompareNodeEvent(NodeEvent nodeEvent, SweepEvent other)
			{
				if (other is NodeEvent)
				{
					NodeEvent otherNodeEvent = (NodeEvent) other;
					if (otherNodeEvent.IsBegin == nodeEvent.IsBegin)
					{
						return RZ.S(otherNodeEvent.Node.I, nodeEvent.Node.I);
					}
					return nodeEvent.IsBegin ? -1 : 1;
				}
				if (other is BlockEvent)
				{
					return ((BlockEvent) other).IsBegin ? 1 : -1;
				}
				return 1;
			}

			private static int CompareBlockEvent(BlockEvent blockEvent, SweepEvent other)
			{
				if (other is BlockEvent && ((BlockEvent) other).IsBegin == blockEvent.IsBegin)
				{
					return 0;
				}
				return blockEvent.IsBegin ? -1 : 1;
			}
		}

		/// <summary>
		/// Base of the three event kinds; X places the event in the sweep, End is the largest X its
		/// item covers, which CreateStrips uses to avoid cuts, and Handle updates the open lists
		/// and the current strip.
		/// </summary>
		private abstract class SweepEvent
		{
			internal double X;
			internal Strip OwnerStrip;

			public abstract double End
			{
				get;
			}

			public abstract void Handle(MH activeNodes, MH activeEdges, Strip strip, EdgeEvent[][] edgeEvents, Strip[] nodeStrips);

			protected SweepEvent(double x)
			{
				this.X = x;
			}
		}

		/// <summary>
		/// One wrapped row: CutX is where it ends, OffsetX and OffsetY move it into its stacked
		/// place, Crossings holds edge events whose segment crosses its cut, and ActiveEdges the
		/// open segments captured at the cut.
		/// </summary>
		private sealed class Strip
		{
			internal double CutX;
			internal double OffsetX;
			internal double OffsetY;
			internal int Index;
			internal readonly MH Nodes;
			internal readonly MH EdgeEnds;
			internal readonly MH Crossings;
			internal readonly LR.MR Bounds;
			internal MH ActiveEdges;

			public Strip(double cutX)
			{
				Nodes = new MH();
				EdgeEnds = new MH();
				Crossings = new MH();
				Bounds = new LR.MR(0d, 0d, -1d, -1d);
				this.CutX = cutX;
			}
		}

		/// <summary>
		/// One point of an edge in the sweep, with X taken from Point.T; Index numbers the segment
		/// as set up in AddEdgeEvents, and CrossingY and Lane are filled by ComputeCrossings and
		/// ArrangeCrossings.
		/// </summary>
		private class EdgeEvent : SweepEvent
		{
			internal const sbyte SourceType = 0;
			internal const sbyte BendType = 1;
			internal const sbyte TargetType = 2;
			internal readonly HH Edge;
			internal readonly RR Point;
			internal int Index;
			internal readonly sbyte Type;
			internal double CrossingY;
			internal int Lane;

			public EdgeEvent(HH edge, RR point, int index, sbyte type) : base(point.T)
			{
				this.Edge = edge;
				Point = point;
				Index = index;
				Type = type;
			}

			/// <summary>
			/// Source and target events reach at least to W + J of their node from YO, so no cut
			/// falls between an edge end and the far side of that node.
			/// </summary>
			public override double End
			{
				get
				{
					if (Type == BendType)
					{
						return X;
					}
					if (Type == SourceType)
					{
						FP source = Edge.M;
						NCU graph = (NCU) source.P;
						NJU layout = graph.YO(source);
						return Math.Max(X, layout.W + layout.J);
					}
					if (Type == TargetType)
					{
						FP target = Edge.L;
						NCU graph = (NCU) target.P;
						NJU layout = graph.YO(target);
						return Math.Max(X, layout.W + layout.J);
					}
					return X;
				}
			}

			/// <summary>
			/// Adds a 1 by 1 box at Point to the strip bounds, then matches open segments by edge
			/// and Index: a source or target closes its segment if already open, recording itself
			/// in EdgeEnds, and opens it otherwise.
			/// </summary>
			public override void Handle(MH activeNodes, MH activeEdges, Strip strip, EdgeEvent[][] edgeEvents, Strip[] nodeStrips)
			{
				OwnerStrip = strip;
				LR.MR bounds = OwnerStrip.Bounds;
				PV.H(bounds, new LR.MR(Point.T, Point.U, 1d, 1d), bounds);
				if (Type == SourceType || Type == TargetType)
				{
					for (IB cell = activeEdges.DU; cell != null; cell = cell.Q())
					{
						EdgeEvent other = (EdgeEvent) cell.D;
						if (other.Edge == Edge && other.Index == Index)
						{
							activeEdges.FU(cell);
							strip.EdgeEnds.G(this);
							return;
						}
					}
					activeEdges.G(this);
				}
				else if (Type == BendType)
				{
					// Slot Index + 1 is this bend's own entry in the edge's array.
					edgeEvents[Edge.I][Index + 1].OwnerStrip = strip;
					// A bend ends segment Index and starts Index + 1: if the previous point was
					// swept earlier, segment Index is closed, otherwise opened; if the next point
					// has not been swept yet, a new source-type event opens segment Index + 1 at
					// this point.
					bool previousFound = false;
					bool nextFound = false;
					for (IB cell = activeEdges.DU; cell != null; cell = cell.Q())
					{
						EdgeEvent other = (EdgeEvent) cell.D;
						if (other.Edge != Edge)
						{
							continue;
						}
						if (other.Index == Index)
						{
							activeEdges.FU(cell);
							strip.EdgeEnds.G(this);
							previousFound = true;
							if (nextFound)
							{
								break;
							}
						}
						else if (other.Index == Index + 1)
						{
							activeEdges.FU(cell);
							strip.EdgeEnds.G(other);
							nextFound = true;
							if (previousFound)
							{
								break;
							}
						}
					}
					if (!previousFound)
					{
						activeEdges.G(this);
					}
					if (!nextFound)
					{
						activeEdges.G(new EdgeEvent(Edge, Point, Index + 1, SourceType));
					}
				}
			}

			public override string ToString()
			{
				return string.Concat(new object[] {"EdgeEvent{edge=", Edge, ", point=", Point, ", index=", Index, ", type=", Type, ", x=", X, '}'});
			}
		}

		/// <summary>
		/// Marks where a block of overlapping nodes starts or ends; Handle does nothing, and the
		/// begin event's Extent, set when the block closes, is its End.
		/// </summary>
		private class BlockEvent : SweepEvent
		{
			internal bool IsBegin;
			/// <summary>
			/// Starts at x; only the begin event's Extent is moved to the block end.
			/// </summary>
			internal double Extent;

			protected internal BlockEvent(double x, bool isBegin) : base(x)
			{
				this.IsBegin = isBegin;
				this.Extent = x;
			}

			public override double End
			{
				get
				{
					return Extent;
				}
			}

			public override void Handle(MH activeNodes, MH activeEdges, Strip strip, EdgeEvent[][] edgeEvents, Strip[] nodeStrips)
			{
			}

			public override string ToString()
			{
				return string.Concat(new object[] {"BlockEvent{x = ", X, ", begin=", IsBegin, ", extent=", Extent, '}'});
			}
		}

		/// <summary>
		/// Begin or end of one node's x interval; a begin event's End reaches X + J from YO.
		/// </summary>
		private class NodeEvent : SweepEvent
		{
			internal readonly FP Node;
			internal bool IsBegin;

			public NodeEvent(FP node, double x, bool isBegin) : base(x)
			{
				this.Node = node;
				this.IsBegin = isBegin;
			}

			public override double End
			{
				get
				{
					if (IsBegin)
					{
						NCU graph = (NCU) Node.P;
						return graph.YO(Node).J + X;
					}
					return X;
				}
			}

			public override string ToString()
			{
				return string.Concat(new object[] {"NodeEvent{node=", Node, ", begin=", IsBegin, ", x=", X, '}'});
			}

			/// <summary>
			/// Stores the current strip for the node on both visits, so nodeStrips keeps the strip
			/// of the second one. The first visit adds the node to activeNodes; the second removes
			/// it and adds the node and its box from W, D, J and K to the strip.
			/// </summary>
			public override void Handle(MH activeNodes, MH activeEdges, Strip strip, EdgeEvent[][] edgeEvents, Strip[] nodeStrips)
			{
				nodeStrips[Node.I] = strip;
				OwnerStrip = strip;
				for (IB cell = activeNodes.DU; cell != null; cell = cell.Q())
				{
					FP node = (FP) cell.D;
					if (node == Node)
					{
						activeNodes.FU(cell);
						strip.Nodes.G(node);
						NJU layout = ((NCU) node.P).NO(node);
						PV.H(strip.Bounds, new LR.MR(layout.W, layout.D, layout.J, layout.K), strip.Bounds);
						return;
					}
				}
				activeNodes.G(Node);
			}
		}
	}
}
