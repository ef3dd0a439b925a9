/*
 * Cuts a graph drawing along X into stripes, places each stripe by offsets after the previous one,
 * and reroutes edges that cross a cut around the stripes in separate lanes. YL drives the fixed
 * order: node events and blocks are built first, then edge events are added. CreateStripes sweeps
 * the sorted events at a fixed width, or at the width CreateStripesForAspectRatio finds by
 * bisection. The later steps fix end stripes, insert cut bends, number channels, compute offsets,
 * route edges and move nodes. State is shared through the edgeEvents array indexed by edge.Z, the
 * stripeOfNode array indexed by node.Z, the Stripe objects, and the Owner, Index, CrossingY and
 * Channel fields of the events, which each step reads from the one before.
 */
using System;
using System.Collections;
namespace zaldaNia.Layout.GenericLabeling
{
	/// <summary> Cuts a wide drawing into stripes that are stacked below each other,
	/// so that the result approaches a preferred aspect ratio or a preferred width.
	/// </summary>
	public class KOC:JQ
	{
		/// <returns> Value of property alternateStripes.
		/// 
		/// </returns>
		public virtual bool AlternateStripes
		{
			get
			{
				return alternateStripes;
			}

			set
			{
				alternateStripes = value;
			}

		}
		/// <returns> Value of property coreNodeGap.
		/// 
		/// </returns>
		public virtual double CoreNodeGap
		{
			// CoreNodeGap is the clearance added in every margin, offset and lane formula below;
			// with the defaults, three segments open at a cut take 3 * 5 - 5 + 10 = 20.
			get
			{
				return coreNodeGap;
			}

			/// <param name="coreNodeGap">New value of property coreNodeGap.
			/// 
			/// </param>
			set
			{
				coreNodeGap = value;
			}

		}
		/// <returns> Value of property orientationOptimization.
		/// 
		/// </returns>
		public virtual bool OrientationOptimization
		{
			// When set, YL calls WX on two WNC objects before cutting and TX on them afterwards,
			// and it compares against the reciprocal of PreferredAspectRatio.
			get
			{
				return orientationOptimization;
			}

			set
			{
				orientationOptimization = value;
			}

		}
		/// <returns> Value of property usePreferredWidth.
		/// 
		/// </returns>
		public virtual bool UsePreferredWidth
		{
			// When true, YL cuts even if the drawing's current ratio does not exceed the target,
			// and the bisection in CreateStripesForAspectRatio is skipped.
			get
			{
				return usePreferredWidth;
			}

			set
			{
				usePreferredWidth = value;
			}

		}
		/// <returns> Value of property minEdgeDistance.
		/// 
		/// </returns>
		public virtual double MinEdgeDistance
		{
			// MinEdgeDistance is the spacing between neighbouring channels and the per-segment
			// room at each cut.
			get
			{
				return minEdgeDistance;
			}

			/// <param name="minEdgeDistance">New value of property minEdgeDistance.
			/// 
			/// </param>
			set
			{
				minEdgeDistance = value;
			}

		}
		/// <returns> Value of property preferredAspectRatio.
		/// 
		/// </returns>
		public virtual double PreferredAspectRatio
		{
			// Target of CreateStripesForAspectRatio, which measures ratios as bounds.I over
			// bounds.P of the stacked stripes.
			get
			{
				return preferredAspectRatio;
			}

			set
			{
				preferredAspectRatio = value;
			}

		}
		/// <returns> Value of property preferredWidth.
		/// 
		/// </returns>
		public virtual double PreferredWidth
		{
			// Passed to CreateStripes as the width; each stripe loses the crossing margins from
			// it, but never drops below 100.
			get
			{
				return preferredWidth;
			}

			set
			{
				preferredWidth = value;
			}

		}
		
		/// <summary> Indicates whether a fixed stripe width is used instead of the aspect ratio.
		/// 
		/// </summary>
		private bool usePreferredWidth;
		
		/// <summary> Indicates whether the drawing is turned before it is cut into stripes.
		/// 
		/// </summary>
		private bool orientationOptimization;
		
		/// <summary> Margin between nodes and edges.
		/// 
		/// </summary>
		private double coreNodeGap = 10.0;
		
		/// <summary> Indicates whether every other stripe is mirrored.
		/// 
		/// </summary>
		private bool alternateStripes = true;
		
		/// <summary> The preferred aspect ratio.
		/// 
		/// </summary>
		private double preferredAspectRatio = 1.0;
		
		/// <summary>
		/// Stripe width of 500 used when usePreferredWidth is set.
		/// </summary>
		private double preferredWidth = 500;
		
		/// <summary> The minimum edge distance.
		/// 
		/// </summary>
		internal double minEdgeDistance = 5.0;
		
		public KOC():base()
		{
		}
		
		/// <summary>
		/// True when there is no LH; otherwise the answer is LH.PL for the same graph.
		/// </summary>
		public override bool PL(OFC graph)
		{
			return LH == null || LH.PL(graph);
		}
		
		public override void YL(OFC graph)
		{
			// LH runs first, so the stripes are cut from the layout it leaves behind.
			if (LH != null)
			{
				LH.YL(graph);
			}
			// Returning here comes before any WX call, so the TX calls at the end are never
			// reached without the matching WX calls.
			if (graph == null || graph.BB <= 0)
			{
				return;
			}
			double aspectRatio = preferredAspectRatio;
			WNC rotation = null;
			WNC mirror = null;
			// WX is called on rotation and then on mirror; TX is later called in the reverse
			// order. The target ratio is inverted to match, so 2.0 becomes 0.5.
			if (orientationOptimization)
			{
				rotation = new WNC((NKC) (sbyte) 2);
				mirror = new WNC((NKC) (sbyte) 1);
				rotation.WX(graph);
				mirror.WX(graph);
				aspectRatio = 1 / preferredAspectRatio;
			}
			QZ size = graph.NM();
			// The current ratio is size.P over size.I; cutting is only tried when the target is
			// below it, unless usePreferredWidth forces it.
			double currentAspectRatio = (double) size.P / size.I;
			IComparer comparer = new EventComparer();
			if (usePreferredWidth || aspectRatio < currentAspectRatio)
			{
				// Indexed by edge.Z; CreateEdgeEvents fills it, and InsertIntermediateEvents later
				// replaces single entries with longer paths.
				EdgeEvent[][] edgeEvents = new EdgeEvent[graph.MB][];
				TGC events = CreateNodeEvents(graph, edgeEvents);
				// EventComparer puts begin events before end events at equal X, so nodes that only
				// touch still count as overlapping in the scan below.
				events.CB(comparer);
				ZGC blocks = new ZCB();
				// Counts the nodes whose X range is open; each span where the count stays above
				// zero forms one block.
				int openNodes = 0;
				double blockStart = ((SweepEvent) events.V).X;
				BlockEvent block = null;
				for (WCC cell = events.UC; cell != null; cell = cell.P())
				{
					NodeEvent nodeEvent = (NodeEvent) cell.R;
					if (nodeEvent.IsBegin)
					{
						if (openNodes == 0)
						{
							// A start BlockEvent is put at this cell through events.W. Its Extent
							// is filled in when the block closes, and CreateStripes reads it
							// through MaxX.
							events.W(block = new BlockEvent(nodeEvent.X, true), cell);
							blockStart = nodeEvent.X;
						}
						openNodes++;
					}
					else
					{
						openNodes--;
						// When the last open node ends, the block gets its Extent and an end
						// BlockEvent is added through events.J. cell takes J's result so the scan
						// goes on from there, and every visited element is cast to NodeEvent.
						if (openNodes == 0)
						{
							block.Extent = nodeEvent.X;
							block = null;
							cell = events.J(new BlockEvent(nodeEvent.X, false), cell);
							// Only blocks.Count is read afterwards.
							blocks.K(new double[]{blockStart, nodeEvent.X});
						}
					}
				}
				
				// With a single block the node X ranges form one connected span; nothing is cut
				// then, and only the orientation calls run.
				if (blocks.Count > 1)
				{
					// Edge events are added only after the block scan, whose casts expect node
					// events, and the list is sorted again so all kinds interleave by X.
					CreateEdgeEvents(graph, edgeEvents, events);
					events.CB(comparer);
					// Indexed by node.Z and rewritten by NodeEvent.Handle in every CreateStripes
					// run.
					Stripe[] stripeOfNode = new Stripe[graph.CB];
					Stripe[] stripes;
					if (usePreferredWidth)
					{
						stripes = CreateStripes(events, edgeEvents, stripeOfNode, preferredWidth);
					}
					else
					{
						stripes = CreateStripesForAspectRatio(events, edgeEvents, stripeOfNode, aspectRatio);
					}
					// The order matters. End stripes are fixed before cut bends are inserted, and
					// crossings are collected on the completed paths. Channels are numbered before
					// the offsets are computed, and RouteEdges and PlaceNodes read both.
					AssignEdgeEndStripes(graph, stripeOfNode, edgeEvents);
					InsertIntermediateEvents(graph, edgeEvents, stripes);
					CollectCrossings(graph, edgeEvents);
					AssignChannels(stripes);
					CalculateOffsets(stripes);
					RouteEdges(graph, edgeEvents, stripes, stripeOfNode);
					PlaceNodes(stripes, graph);
					new TWC().YL(graph);
				}
			}
			if (orientationOptimization)
			{
				mirror.TX(graph);
				rotation.TX(graph);
			}
		}
		
		/// <summary> Searches the stripe width whose drawing comes closest to the given aspect ratio.
		/// </summary>
		private Stripe[] CreateStripesForAspectRatio(TGC events, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode, double aspectRatio)
		{
			// Narrow trial; CreateStripes still keeps each stripe at least 100 wide. If even this
			// trial's ratio is above the target, it is returned as is.
			double lowerWidth = 50;
			Stripe[] stripes = CreateStripes(events, edgeEvents, stripeOfNode, lowerWidth);
			JZ.ZZ bounds = CalculateBounds(stripes);
			double lowerRatio = bounds.I / bounds.P;
			if (aspectRatio < lowerRatio)
			{
				return stripes;
			}
			// Wide trial: the X of events.RC.R minus that of events.UC.R, plus 1000. If its ratio
			// is still below the target, it is returned.
			double upperWidth = ((SweepEvent) events.RC.R).X - ((SweepEvent) events.UC.R).X + 1000;
			stripes = CreateStripes(events, edgeEvents, stripeOfNode, upperWidth);
			bounds = CalculateBounds(stripes);
			double upperRatio = bounds.I / bounds.P;
			if (aspectRatio > upperRatio)
			{
				return stripes;
			}
			double bestWidth = upperWidth;
			double bestRatio = upperRatio;
			// Starts from whichever end trial has the smaller relative error |ratio / target - 1|.
			// With target 1, lower 0.4 and upper 3, the errors are 0.6 and 2, so width 50 wins.
			if (Math.Abs(lowerRatio / aspectRatio - 1) < Math.Abs(bestRatio / aspectRatio - 1))
			{
				bestWidth = lowerWidth;
				bestRatio = lowerRatio;
			}
			// Bisection of at most 20 steps. A ratio above the target moves the upper width down
			// to the midpoint, otherwise the lower width moves up. It stops once the gap is under
			// 10, and with 50 and 2050 the first midpoint is 1050.
			for (int i = 0; i < 20; i++)
			{
				double width = upperWidth * 0.5 + lowerWidth * 0.5;
				stripes = CreateStripes(events, edgeEvents, stripeOfNode, width);
				bounds = CalculateBounds(stripes);
				double ratio = bounds.I / bounds.P;
				if (Math.Abs(ratio / aspectRatio - 1) < Math.Abs(bestRatio / aspectRatio - 1))
				{
					bestWidth = width;
					bestRatio = ratio;
				}
				if (ratio > aspectRatio)
				{
					upperWidth = width;
				}
				else
				{
					lowerWidth = width;
				}
				if (upperWidth - lowerWidth < 10)
				{
					break;
				}
			}
			// Built once more because each CreateStripes call rewrites stripeOfNode and the Owner
			// of every event it handles. The later steps read that state, so it has to come from
			// the best width rather than from the last trial.
			return CreateStripes(events, edgeEvents, stripeOfNode, bestWidth);
		}
		
		/// <summary> Calculates the bounds of the stacked stripes.
		/// </summary>
		private JZ.ZZ CalculateBounds(Stripe[] stripes)
		{
			// Offsets are set by CalculateOffsets only for this measurement and reset to 0 at the
			// end. Stripes skipped by its first loop would otherwise keep values that its += step
			// adds to.
			CalculateOffsets(stripes);
			// Starts from the same -1 last values as a new Stripe's Bounds.
			JZ.ZZ result = new JZ.ZZ(0, 0, -1, - 1);
			for (int i = 0; i < stripes.Length; i++)
			{
				Stripe stripe = stripes[i];
				// Cloned so that adding the offsets does not move the stripe's own Bounds.
				JZ.ZZ bounds = (JZ.ZZ) stripe.Bounds.Clone();
				bounds.G += stripe.OffsetX;
				bounds.M += stripe.OffsetY;
				
				// Room for the segments open at this stripe's cut is count * minEdgeDistance +
				// coreNodeGap; four segments with the defaults add 30. In alternate mode, odd
				// stripes move G back by that amount and also add it to I.
				if (stripe.ActiveEvents != null && stripe.ActiveEvents.Count > 0)
				{
					if (alternateStripes)
					{
						if ((i & 1) != 1)
						{
							bounds.I += minEdgeDistance * stripe.ActiveEvents.Count + coreNodeGap;
						}
						else
						{
							bounds.G -= minEdgeDistance * stripe.ActiveEvents.Count + coreNodeGap;
							bounds.I += minEdgeDistance * stripe.ActiveEvents.Count + coreNodeGap;
						}
					}
					else
					{
						bounds.I += minEdgeDistance * stripe.ActiveEvents.Count + coreNodeGap;
					}
				}
				if (i > 0 && !alternateStripes)
				{
					Stripe previous = stripes[i - 1];
					if (previous.ActiveEvents != null && previous.ActiveEvents.Count > 0)
					{
						if ((i & 1) != 0)
						{
							bounds.I += minEdgeDistance * previous.ActiveEvents.Count + coreNodeGap;
						}
						else
						{
							bounds.G -= minEdgeDistance * previous.ActiveEvents.Count + coreNodeGap;
							bounds.I += minEdgeDistance * previous.ActiveEvents.Count + coreNodeGap;
						}
					}
				}
				TT.W(result, bounds, result);
			}
			
			for (int i = 0; i < stripes.Length; i++)
			{
				Stripe stripe = stripes[i];
				stripe.OffsetX = stripe.OffsetY = 0;
			}
			return result;
		}
		
		/// <summary> Creates a begin and an end event for each node.
		/// </summary>
		private TGC CreateNodeEvents(OFC graph, EdgeEvent[][] edgeEvents)
		{
			// Each node gets a begin event at bounds.U and an end event at bounds.U + bounds.L of
			// graph.WM(node).
			TGC events = new TGC();
			for (SCC nodes = graph.AB(); nodes.J; nodes.Q())
			{
				DBC node = nodes.LC;
				OAC bounds = graph.WM(node);
				events.K(new NodeEvent(node, bounds.U, true));
				events.K(new NodeEvent(node, bounds.U + bounds.L, false));
			}
			return events;
		}
		
		/// <summary> Creates an event for the source, each bend and the target of each edge.
		/// </summary>
		private void CreateEdgeEvents(OFC graph, EdgeEvent[][] edgeEvents, TGC events)
		{
			for (VGC edges = graph.KB(); edges.J; edges.Q())
			{
				KGC edge = edges.EC;
				// One slot for the source, one per element of graph.HY(edge) and one for the
				// target; the size is taken from graph.WM(edge).P() + 2.
				EdgeEvent[] path = new EdgeEvent[graph.WM(edge).P() + 2];
				edgeEvents[edge.Z] = path;
				EdgeEvent sourceEvent;
				// Index names a segment. The source and the first bend both carry 0, bend k
				// carries k, and the target carries the bend count. With two bends this gives 0,
				// 0, 1, 2, and EdgeEvent.Handle matches the two ends of a segment by this shared
				// Index.
				path[0] = sourceEvent = new EdgeEvent(edge, graph.ZY(edge), 0, EdgeEvent.Source);
				events.K(sourceEvent);
				TGC bends = graph.HY(edge);
				int index = 0;
				for (WCC cell = bends.UC; cell != null; cell = cell.P())
				{
					SZ point = (SZ) cell.R;
					EdgeEvent bendEvent;
					path[index + 1] = bendEvent = new EdgeEvent(edge, point, index, EdgeEvent.Bend);
					events.K(bendEvent);
					index++;
				}
				events.K(path[index + 1] = new EdgeEvent(edge, graph.JY(edge), index, EdgeEvent.Target));
			}
		}
		
		/// <summary> Moves the nodes of each stripe by the offsets of the stripe.
		/// Nodes of mirrored stripes are turned around together with their ports.
		/// </summary>
		private void PlaceNodes(Stripe[] stripes, OFC graph)
		{
			// Starts at 1, so stripe 0 keeps its nodes where they are.
			for (int i = 1; i < stripes.Length; i++)
			{
				Stripe stripe = stripes[i];
				// In alternate mode odd stripes are mirrored. x becomes Bounds.G + OffsetX +
				// (Bounds.PC - (U + L)), and y is reflected in the same way. With G 0, PC 300 and
				// OffsetX 0, a node from U 50 to 80 lands at 220.
				if ((i & 1) != 0 && alternateStripes)
				{
					for (WCC cell = stripe.Nodes.UC; cell != null; cell = cell.P())
					{
						DBC node = (DBC) cell.R;
						OAC bounds = graph.WM(node);
						double x = stripe.Bounds.G + stripe.OffsetX + (stripe.Bounds.PC - (bounds.U + bounds.L));
						bounds.S(x, stripe.OffsetY + stripe.Bounds.M + (stripe.Bounds.M + stripe.Bounds.P) - (bounds.R + bounds.H));
						// The port offsets at both edge lists of the node are negated in G and M,
						// so they follow the mirrored node.
						for (KGC edge = node.AC; edge != null; edge = edge.IC)
						{
							SZ port = graph.NY(edge);
							graph.TY(edge, new SZ(-port.G, -port.M));
						}
						for (KGC edge = node.FC; edge != null; edge = edge.YC)
						{
							SZ port = graph.OY(edge);
							graph.WY(edge, new SZ(-port.G, -port.M));
						}
					}
				}
				else
				{
					// Stripes that are not mirrored only move their nodes by the stripe offsets.
					double offsetX = stripe.OffsetX;
					double offsetY = stripe.OffsetY;
					for (WCC cell = stripe.Nodes.UC; cell != null; cell = cell.P())
					{
						DBC node = (DBC) cell.R;
						OAC bounds = graph.WM(node);
						bounds.S(bounds.U + offsetX, bounds.R + offsetY);
					}
				}
			}
		}
		
		/// <summary> Calculates the new bend points of each edge.
		/// </summary>
		private void RouteEdges(OFC graph, EdgeEvent[][] edgeEvents, Stripe[] stripes, Stripe[] stripeOfNode)
		{
			for (VGC edges = graph.KB(); edges.J; edges.Q())
			{
				KGC edge = edges.EC;
				// index starts at 1 because path[0] is the source. path[index] lines up with the
				// index-th bend because InsertIntermediateEvents put each new event at path
				// position i and the bend at i - 1.
				int index = 1;
				TGC bends = graph.HY(edge);
				TGC points = new TGC();
				EdgeEvent[] path = edgeEvents[edge.Z];
				// The source's Owner, as set by AssignEdgeEndStripes.
				Stripe previousStripe = path[0].Owner;
				SZ previousPoint = graph.ZY(edge);
				for (WCC cell = bends.UC; cell != null; cell = cell.P(), index++)
				{
					SZ point = (SZ) cell.R;
					EdgeEvent bendEvent = path[index];
					Stripe stripe = bendEvent.Owner;
					// Detour points for each cut between the previous point's stripe and this
					// bend's stripe come before the bend itself.
					AddStripeCrossingBends(stripe, previousStripe, stripes, previousPoint, point, points, bendEvent.Channel);
					previousPoint = point;
					previousStripe = stripe;
					// In alternate mode, bends in odd stripes are mirrored by the same formula as
					// the nodes in PlaceNodes; all others are shifted by the stripe offsets.
					if (alternateStripes && (stripe.Index & 1) != 0)
					{
						double y = stripe.OffsetY + stripe.Bounds.M + (stripe.Bounds.M + stripe.Bounds.P - point.M);
						double x = stripe.Bounds.G + stripe.OffsetX + (stripe.Bounds.PC - point.G);
						points.K(new SZ(x, y));
					}
					else
					{
						points.K(new SZ(point.G + stripe.OffsetX, point.M + stripe.OffsetY));
					}
				}
				SZ target = graph.JY(edge);
				EdgeEvent targetEvent = path[path.Length - 1];
				// Only the detour to the target's stripe is added, never the target point itself.
				if (targetEvent.Owner != previousStripe)
				{
					AddStripeCrossingBends(targetEvent.Owner, previousStripe, stripes, previousPoint, target, points, targetEvent.Channel);
				}
				graph.AY(edge, points);
			}
		}
		
		/// <summary> Calculates the offsets by which each stripe is moved below its predecessor.
		/// </summary>
		private void CalculateOffsets(Stripe[] stripes)
		{
			// Also writes each stripe's Index. Stripe 0 gets no offsets written and stays where it
			// is.
			for (int i = 1; i < stripes.Length; i++)
			{
				Stripe previous = stripes[i - 1];
				Stripe stripe = stripes[i];
				stripe.Index = i;
				// Stripes whose Bounds.I is still negative are skipped and keep whatever offsets
				// they had.
				if (stripe.Bounds.I < 0)
				{
					continue;
				}
				// Lines the stripe's G up with the placed G of the previous stripe.
				double offsetX = previous.Bounds.G + previous.OffsetX - stripe.Bounds.G;
				double offsetY;
				if (alternateStripes)
				{
					offsetY = previous.Bounds.EC + previous.OffsetY - stripe.Bounds.M + coreNodeGap;
				}
				else
				{
					// Without alternation, room for the previous cut's segments is added. Four
					// segments with the defaults give 4 * 5 - 5 + 2 * 10 = 35 instead of 10.
					int count = previous.ActiveEvents.Count;
					if (count > 0)
					{
						offsetY = previous.OffsetY + previous.Bounds.EC - stripe.Bounds.M + count * minEdgeDistance - minEdgeDistance + coreNodeGap * 2;
					}
					else
					{
						offsetY = previous.OffsetY + previous.Bounds.EC - stripe.Bounds.M + coreNodeGap;
					}
				}
				stripe.OffsetX = offsetX;
				stripe.OffsetY = offsetY;
			}
			
			// This pass runs after all first-loop offsets are set. previous.OffsetX was read
			// before any room was added, so the room does not pile up from stripe to stripe.
			if (alternateStripes)
			{
				for (int i = 1; i < stripes.Length; i++)
				{
					// Stripes 1 and 2 use stripe 1's cut, stripes 3 and 4 use stripe 3's, and so
					// on.
					Stripe cutStripe = stripes[(i & 1) == 1 ? i : i - 1];
					Stripe stripe = stripes[i];
					// CreateStripes does not assign ActiveEvents to the last stripe, and that
					// stripe is read here when its index is odd.
					if (cutStripe.ActiveEvents != null && cutStripe.ActiveEvents.Count > 0)
					{
						stripe.OffsetX += cutStripe.ActiveEvents.Count * minEdgeDistance - minEdgeDistance + coreNodeGap;
					}
				}
			}
			else
			{
				for (int i = 1; i < stripes.Length; i++)
				{
					Stripe previous = stripes[i - 1];
					Stripe stripe = stripes[i];
					// previous is never the last stripe here, so its ActiveEvents was assigned at
					// its cut.
					if (previous.ActiveEvents.Count > 0)
					{
						stripe.OffsetX += previous.ActiveEvents.Count * minEdgeDistance - minEdgeDistance + coreNodeGap;
					}
				}
			}
		}
		
		/// <summary> Assigns a channel to each edge that leaves a stripe and widens the
		/// bounds of the stripes by the crossing area.
		/// </summary>
		private void AssignChannels(Stripe[] stripes)
		{
			for (int i = 0; i < stripes.Length; i++)
			{
				Stripe stripe = stripes[i];
				// A new channel number starts at each new CrossingY in sorted order, so y values
				// 10, 10, 25 give channels 0, 0, 1.
				stripe.Crossings.CB(new CrossingComparer());
				int channel = -1;
				double maxY = double.MinValue;
				double minY = double.MaxValue;
				double lastY = double.MaxValue;
				for (WCC cell = stripe.Crossings.UC; cell != null; cell = cell.P())
				{
					EdgeEvent crossing = (EdgeEvent) cell.R;
					if (lastY != crossing.CrossingY)
					{
						channel++;
						lastY = crossing.CrossingY;
					}
					crossing.Channel = channel;
					maxY = Math.Max(maxY, crossing.CrossingY);
					minY = Math.Min(minY, crossing.CrossingY);
				}
				// minY and maxY only hold real values once at least one crossing was seen.
				if (stripe.Crossings.Count <= 0)
				{
					continue;
				}
				if (i > 0)
				{
					// The y range of the crossings, with width 0, is fed through TT.W at the
					// previous stripe's CutX and at this stripe's CutX, and also into the next
					// stripe's Bounds.
					TT.W(stripe.Bounds, new JZ.ZZ(stripes[i - 1].CutX, minY, 0, maxY - minY), stripe.Bounds);
					TT.W(stripe.Bounds, new JZ.ZZ(stripe.CutX, minY, 0, maxY - minY), stripe.Bounds);
				}
				else
				{
					TT.W(stripe.Bounds, new JZ.ZZ(stripe.CutX, minY, 0, maxY - minY), stripe.Bounds);
				}
				if (i < stripes.Length - 1)
				{
					TT.W(stripes[i + 1].Bounds, new JZ.ZZ(stripe.CutX, minY, 0, maxY - minY), stripes[i + 1].Bounds);
				}
			}
		}
		
		/// <summary> Registers each edge segment that crosses the cut between two stripes
		/// at the stripe that it leaves.
		/// </summary>
		private void CollectCrossings(OFC graph, EdgeEvent[][] edgeEvents)
		{
			for (VGC edges = graph.KB(); edges.J; edges.Q())
			{
				KGC edge = edges.EC;
				EdgeEvent[] path = edgeEvents[edge.Z];
				// After InsertIntermediateEvents, consecutive events differ by at most one stripe,
				// so each change is one cut. It is recorded at the lower-index stripe, whose CutX
				// is that cut, on the later event of the pair.
				EdgeEvent previous = path[0];
				for (int i = 1; i < path.Length; i++)
				{
					EdgeEvent current = path[i];
					int delta = current.Owner.Index - previous.Owner.Index;
					if (delta != 0)
					{
						Stripe stripe = delta > 0 ? previous.Owner : current.Owner;
						current.CrossingY = InterpolateY(current.Point, previous.Point, stripe);
						stripe.Crossings.K(current);
					}
					previous = current;
				}
			}
		}
		
		/// <summary> Inserts a bend at each cut for edge segments that skip stripes, so that
		/// consecutive events of an edge lie in the same or in neighboring stripes.
		/// </summary>
		private void InsertIntermediateEvents(OFC graph, EdgeEvent[][] edgeEvents, Stripe[] stripes)
		{
			for (VGC edges = graph.KB(); edges.J; edges.Q())
			{
				KGC edge = edges.EC;
				EdgeEvent[] path = edgeEvents[edge.Z];
				EdgeEvent previous = path[0];
				int i = 1;
				while (i < path.Length)
				{
					EdgeEvent current = path[i];
					// For example, previous in stripe 1 and current in stripe 4 give delta 3.
					// Bends then go at stripe 1's cut, owned by 2, and at stripe 2's cut, owned by
					// 3, and the loop stops at delta 1.
					int delta = current.Owner.Index - previous.Owner.Index;
					while (delta > 1 || delta < -1)
					{
						Stripe cutStripe;
						Stripe newStripe;
						if (delta > 0)
						{
							cutStripe = previous.Owner;
							newStripe = stripes[previous.Owner.Index + 1];
						}
						else
						{
							cutStripe = stripes[previous.Owner.Index - 1];
							newStripe = cutStripe;
						}
						// The path is copied into a list so the new event can go in at position i.
						ZGC list = new ZCB((VCB) CSM.G(path));
						// Interpolates on the line from previous, which may be an inserted point,
						// to current; that line stays on the original segment.
						double y = InterpolateY(current.Point, previous.Point, cutStripe);
						SZ point = new SZ(cutStripe.CutX, y);
						EdgeEvent inserted = previous = new EdgeEvent(edge, point, i, EdgeEvent.Bend);
						inserted.Owner = newStripe;
						list.K(i, inserted);
						TGC bends = graph.HY(edge);
						// The same point goes into the edge's bends at i - 1, because path[0] is
						// the source and has no bend.
						bends.K(i - 1, point);
						graph.AY(edge, bends);
						// Later events take their new list position as Index.
						for (int j = i + 1; j < list.Count; j++)
						{
							((EdgeEvent) list.PB(j)).Index = j;
						}
						path = (EdgeEvent[]) ((VCB) list).VC(new EdgeEvent[list.Count]);
						edgeEvents[edge.Z] = path;
						// Moves past the inserted event, so path[i] is current again.
						i++;
						if (delta > 0)
						{
							delta--;
						}
						else
						{
							delta++;
						}
					}
					previous = path[i];
					i++;
				}
			}
		}
		
		/// <summary> Assigns the stripe of the source node and the target node to the end events of each edge.
		/// </summary>
		private void AssignEdgeEndStripes(OFC graph, Stripe[] stripeOfNode, EdgeEvent[][] edgeEvents)
		{
			// Replaces the Owner that Handle gave the first and last path events with the stripe
			// of the node. NodeEvent.Handle recorded that stripe at the node's second event.
			for (SCC nodes = graph.AB(); nodes.J; nodes.Q())
			{
				DBC node = nodes.LC;
				Stripe stripe = stripeOfNode[node.Z];
				for (KGC edge = node.AC; edge != null; edge = edge.IC)
				{
					EdgeEvent[] path = edgeEvents[edge.Z];
					path[path.Length - 1].Owner = stripe;
				}
				for (KGC edge = node.FC; edge != null; edge = edge.YC)
				{
					edgeEvents[edge.Z][0].Owner = stripe;
				}
			}
		}
		
		/// <summary> Sweeps over the sorted events and cuts the drawing into stripes of the given width.
		/// </summary>
		private Stripe[] CreateStripes(TGC events, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode, double width)
		{
			ZCB stripes = new ZCB();
			TGC openNodes = new TGC();
			TGC activeEvents = new TGC();
			double lastX = double.MinValue;
			SweepEvent first = (SweepEvent) events.V;
			double stripeStart = first.X;
			double previousMargin = 0;
			Stripe stripe = new Stripe(double.MaxValue);
			stripes.K(stripe);
			double maxX = stripeStart;
			for (WCC cell = events.UC; cell != null; cell = cell.P())
			{
				SweepEvent sweepEvent = (SweepEvent) cell.R;
				// A cut is only considered when the event lies past the previous event and past
				// maxX, the largest MaxX so far. So no earlier item reaches over this X.
				if (lastX < sweepEvent.X && sweepEvent.X > maxX)
				{
					int activeCount = activeEvents.Count;
					// The margin for open segments is count * minEdgeDistance - minEdgeDistance +
					// coreNodeGap, so three segments with the defaults give 20. The usable width
					// is width minus both margins, at least 100, e.g. 500 - 0 - 20 = 480.
					double margin = activeCount > 0 ? activeCount * minEdgeDistance - minEdgeDistance + coreNodeGap : 0;
					double stripeWidth = Math.Max(width - previousMargin - margin, 100);
					// After one pass the width covers sweepEvent.MaxX - stripeStart + 1, so the
					// test fails and the body runs at most once per event. The cut lies at the
					// later of the previous event's X and the stripe end.
					while (sweepEvent.X >= stripeStart + stripeWidth)
					{
						TGC cutEvents = activeEvents;
						// The old list stays with the finished stripe, and a copy goes on as the
						// open set of the new stripe.
						activeEvents = new TGC((VCB) activeEvents);
						lastX = Math.Max(lastX, stripeStart + stripeWidth);
						previousMargin = margin;
						stripeStart = lastX;
						stripeWidth = Math.Max(width - previousMargin - margin, 100);
						stripeWidth = Math.Max(stripeWidth, sweepEvent.MaxX - stripeStart + 1);
						stripe.ActiveEvents = cutEvents;
						stripe.CutX = lastX;
						stripe = StartStripe(stripe, stripes, activeEvents, lastX);
					}
					// An item that starts inside the stripe but reaches past its end starts a new
					// stripe at its own X. If the stripe's Bounds.P is still negative, only the
					// start moves.
					if (sweepEvent.X > stripeStart && sweepEvent.MaxX > stripeStart + stripeWidth)
					{
						TGC cutEvents = activeEvents;
						activeEvents = new TGC((VCB) activeEvents);
						lastX = sweepEvent.X;
						previousMargin = margin;
						stripeStart = lastX;
						if (stripe.Bounds.P >= 0)
						{
							stripe.ActiveEvents = cutEvents;
							stripe.CutX = lastX;
							stripe = StartStripe(stripe, stripes, activeEvents, lastX);
						}
					}
				}
				maxX = Math.Max(maxX, sweepEvent.MaxX);
				lastX = sweepEvent.X;
				// Handle runs after the cut decision, so the event belongs to the stripe that is
				// current after any cut.
				sweepEvent.Handle(openNodes, activeEvents, stripe, edgeEvents, stripeOfNode);
			}
			stripe.CutX = lastX;
			return (Stripe[]) stripes.VC(new Stripe[stripes.Count]);
		}
		
		/// <summary> Starts a new stripe and widens the bounds of both stripes by the edges that cross the cut.
		/// </summary>
		private Stripe StartStripe(Stripe previous, ZCB stripes, TGC activeEvents, double cutX)
		{
			Stripe stripe = new Stripe(double.MaxValue);
			// Index is the count before adding, that is, the new stripe's array position.
			stripe.Index = stripes.Count;
			stripes.K(stripe);
			// For each open segment, finds the y where it meets previous.CutX. The min to max
			// range goes through TT.W into the previous stripe's Bounds and is set with H as the
			// new stripe's Bounds; with no open segments those Bounds keep their -1 values.
			if (activeEvents.Count > 0)
			{
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				for (WCC cell = activeEvents.UC; cell != null; cell = cell.P())
				{
					EdgeEvent edgeEvent = (EdgeEvent) cell.R;
					KGC edge = edgeEvent.Edge;
					OFC graph = (OFC) edge.T;
					TGC path = graph.DY(edge);
					object next;
					// A Source event's next point is path entry Index + 1. For any other open event the
					// point is read at its own Index, which is the point after it once the path
					// also holds the source point.
					if (edgeEvent.Type == EdgeEvent.Source)
					{
						next = path.PB(edgeEvent.Index + 1);
					}
					else
					{
						next = path.PB(edgeEvent.Index);
					}
					double y = InterpolateY(edgeEvent.Point, (SZ) next, previous);
					minY = Math.Min(minY, y);
					maxY = Math.Max(maxY, y);
				}
				TT.W(previous.Bounds, new JZ.ZZ(previous.CutX, minY, 1, maxY - minY), previous.Bounds);
				stripe.Bounds.H(cutX, minY, 1, maxY - minY);
			}
			return stripe;
		}
		
		/// <summary> Returns the y-coordinate at which the line through both points meets the cut of the stripe.
		/// </summary>
		private double InterpolateY(SZ p, SZ q, Stripe stripe)
		{
			// For a vertical segment the midpoint of both M values is used.
			if (p.G == q.G)
			{
				return (q.M + p.M) * 0.5;
			}
			// q (0, 0), p (100, 50) and CutX 40 give 0 + 50 * 40 / 100 = 20. The result is not
			// limited to the segment's own range.
			return q.M + (p.M - q.M) * (stripe.CutX - q.G) / (p.G - q.G);
		}
		
		/// <summary> Adds the bends that lead an edge segment around the stripes from one stripe to another.
		/// </summary>
		private void AddStripeCrossingBends(Stripe target, Stripe source, Stripe[] stripes, SZ from, SZ to, TGC points, int channel)
		{
			int delta = target.Index - source.Index;
			if (delta == 0)
			{
				return;
			}
			// Each channel gets its own lane. With 3 crossings and minEdgeDistance 5, gap is 10,
			// so channel 0 runs 10 past the base line and channel 2 runs on it.
			double channelOffset = channel * minEdgeDistance;
			if (delta > 0)
			{
				// One detour per cut from the source stripe up to the target stripe; y is where
				// the segment meets that cut.
				for (int i = source.Index; i < target.Index; i++)
				{
					Stripe stripe = stripes[i];
					double gap = stripe.Crossings.Count * minEdgeDistance - minEdgeDistance;
					double y = InterpolateY(from, to, stripe);
					Stripe next = stripes[i + 1];
					JZ.ZZ bounds = stripe.Bounds;
					// Six points lead from the cut out past PC + coreNodeGap, over to the level EC
					// + coreNodeGap, back to next's G minus coreNodeGap, and to the cut in the
					// next stripe's offsets.
					if (!alternateStripes)
					{
						points.K(new SZ(stripe.CutX + stripe.OffsetX, y + stripe.OffsetY));
						double right = bounds.PC + stripe.OffsetX + coreNodeGap;
						points.K(new SZ(right + gap - channelOffset, y + stripe.OffsetY));
						double below = stripe.OffsetY + bounds.EC + coreNodeGap + gap - channelOffset;
						points.K(new SZ(right + gap - channelOffset, below));
						points.K(new SZ(next.Bounds.G + next.OffsetX - coreNodeGap - channelOffset, below));
						points.K(new SZ(next.Bounds.G + next.OffsetX - coreNodeGap - channelOffset, y + next.OffsetY));
						points.K(new SZ(stripe.CutX + next.OffsetX, y + next.OffsetY));
					}
					else if ((target.Index & 1) != 1)
					{
						double mirroredY = bounds.M + stripe.OffsetY + (bounds.M + bounds.P - y);
						points.K(new SZ(stripe.Bounds.G + stripe.OffsetX + (bounds.PC - stripe.CutX), mirroredY));
						double left = Math.Min(stripe.Bounds.G + stripe.OffsetX - coreNodeGap, next.Bounds.G + next.OffsetX - coreNodeGap);
						points.K(new SZ(left - channelOffset, mirroredY));
						double nextY = y + next.OffsetY;
						points.K(new SZ(left - channelOffset, nextY));
						points.K(new SZ(stripe.CutX + next.OffsetX, nextY));
					}
					else
					{
						points.K(new SZ(stripe.CutX + stripe.OffsetX, y + stripe.OffsetY));
						double right = Math.Max(stripe.Bounds.PC + stripe.OffsetX + coreNodeGap, next.Bounds.PC + next.OffsetX + coreNodeGap);
						points.K(new SZ(right + gap - channelOffset, y + stripe.OffsetY));
						double mirroredY = next.OffsetY + next.Bounds.M + (next.Bounds.M + next.Bounds.P - y);
						points.K(new SZ(right + gap - channelOffset, mirroredY));
						points.K(new SZ(next.OffsetX + next.Bounds.G + (next.Bounds.PC - stripe.CutX), mirroredY));
					}
				}
			}
			else
			{
				// Walks the cuts downward; each cut belongs to the previous stripe, whose
				// crossings set gap and whose CutX is used.
				for (int i = source.Index; i > target.Index; i--)
				{
					Stripe stripe = stripes[i];
					Stripe previous = stripes[i - 1];
					double gap = previous.Crossings.Count * minEdgeDistance - minEdgeDistance;
					double y = InterpolateY(to, from, previous);
					if (!alternateStripes)
					{
						points.K(new SZ(previous.CutX + stripe.OffsetX, y + stripe.OffsetY));
						points.K(new SZ(stripe.Bounds.G + stripe.OffsetX - coreNodeGap - channelOffset, y + stripe.OffsetY));
						double above = previous.OffsetY + previous.Bounds.EC + coreNodeGap + gap - channelOffset;
						points.K(new SZ(stripe.Bounds.G + stripe.OffsetX - coreNodeGap - channelOffset, above));
						points.K(new SZ(previous.Bounds.PC + previous.OffsetX + coreNodeGap + gap - channelOffset, above));
						points.K(new SZ(previous.Bounds.PC + previous.OffsetX + coreNodeGap + gap - channelOffset, y + previous.OffsetY));
						points.K(new SZ(previous.CutX + previous.OffsetX, y + previous.OffsetY));
					}
					else if ((target.Index & 1) != 1)
					{
						double previousY = y + previous.OffsetY;
						double mirroredY = stripe.OffsetY + stripe.Bounds.M + (stripe.Bounds.M + stripe.Bounds.P - y);
						double right = Math.Max(stripe.Bounds.PC + stripe.OffsetX, previous.Bounds.PC + previous.OffsetX);
						points.K(new SZ(stripe.OffsetX + stripe.CutX + stripe.Bounds.PC - stripe.CutX, mirroredY));
						points.K(new SZ(right + coreNodeGap + gap - channelOffset, mirroredY));
						points.K(new SZ(right + coreNodeGap + gap - channelOffset, previousY));
						points.K(new SZ(previous.CutX + previous.OffsetX, previousY));
					}
					else
					{
						JZ.ZZ bounds = previous.Bounds;
						double mirroredY = bounds.M + previous.OffsetY + (bounds.M + bounds.P - y);
						points.K(new SZ(previous.CutX + stripe.OffsetX, y + stripe.OffsetY));
						double left = Math.Min(previous.Bounds.G + previous.OffsetX, stripe.Bounds.G + stripe.OffsetX);
						points.K(new SZ(left - coreNodeGap - channelOffset, y + stripe.OffsetY));
						points.K(new SZ(left - coreNodeGap - channelOffset, mirroredY));
						points.K(new SZ(previous.OffsetX + previous.Bounds.G + (previous.Bounds.PC - previous.CutX), mirroredY));
					}
				}
			}
		}
		
		/// <summary> Sorts crossing edge events by the y-coordinate of the crossing.
		/// </summary>
		private sealed class CrossingComparer:IComparer
		{
			/// <summary>
			/// Order is HPC.S of the two CrossingY values. AssignChannels gives equal values one
			/// channel, so their mutual order does not change any channel.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				EdgeEvent e1 = (EdgeEvent) o1;
				EdgeEvent e2 = (EdgeEvent) o2;
				return HPC.S(e1.CrossingY, e2.CrossingY);
			}
		}

		/// <summary> Sorts an array of events according to the following rules:<p>
		/// If two events h1, h2 have different coordinates h1 &lt; h2, iff x(h1) &lt;
		/// x(h2)
		/// </summary>
		private class EventComparer : IComparer
		{

			/// <summary>
			/// At equal X the order is: start BlockEvent, EdgeEvents, node begins, node ends, end
			/// BlockEvent.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				SweepEvent h1 = (SweepEvent) o1;
				SweepEvent h2 = (SweepEvent) o2;
				int retVal = HPC.S(h1.X, h2.X);
				if (retVal != 0)
				{
					return retVal;
				}
				if (h1 is NodeEvent)
				{
					return Compare((NodeEvent) h1, h2);
				}
				else if (h1 is EdgeEvent)
				{
					return Compare((EdgeEvent) h1, h2);
				}
				else if (h1 is BlockEvent)
				{
					return Compare((BlockEvent) h1, h2);
				}
				else
				{
					throw new System.ArgumentException("Unknown event type: " + h1.GetType().FullName);
				}
			}
			
			/// <summary>
			/// other is passed first to HPC.S for edge Z, then Index, then Type, which reverses the
			/// order HPC.S gives.
			/// </summary>
			private static int Compare(EdgeEvent e1, SweepEvent e2)
			{
				if (!(e2 is EdgeEvent))
				{
					if (e2 is BlockEvent)
					{
						if (((BlockEvent) e2).IsStart)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
				}
				else
				{
					EdgeEvent other = (EdgeEvent) e2;
					int retVal = HPC.S(other.Edge.Z, e1.Edge.Z);
					if (retVal != 0)
					{
						return retVal;
					}
					retVal = HPC.S(other.Index, e1.Index);
					if (retVal != 0)
					{
						return retVal;
					}
					return HPC.S((int) other.Type, (int) e1.Type);
				}
				return -1;
			}
			
			/// <summary>
			/// At equal X, begins come before ends. For two events of the same kind, node Z goes to
			/// HPC.S with the arguments swapped.
			/// </summary>
			private static int Compare(NodeEvent e1, SweepEvent e2)
			{
				if (!(e2 is NodeEvent))
				{
					if (e2 is BlockEvent)
					{
						if (((BlockEvent) e2).IsStart)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
				}
				else
				{
					NodeEvent other = (NodeEvent) e2;
					if (other.IsBegin == e1.IsBegin)
					{
						return HPC.S(other.Node.Z, e1.Node.Z);
					}
					else if (e1.IsBegin)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
				return 1;
			}
			
			/// <summary>
			/// Two blocks of the same kind compare equal; a start block comes before, and an end
			/// block after, any other event.
			/// </summary>
			private static int Compare(BlockEvent e1, SweepEvent e2)
			{
				if (e2 is BlockEvent && ((BlockEvent) e2).IsStart == e1.IsStart)
				{
					return 0;
				}
				if (e1.IsStart)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
		}
		
		/// <summary>
		/// X is the sort key, and MaxX is the farthest X the event's item reaches. CreateStripes
		/// takes the largest MaxX so far as maxX and starts a new stripe at items that would pass
		/// the stripe end.
		/// </summary>
		private abstract class SweepEvent
		{
			// x-value of this event
			internal double X;
			/// <summary>
			/// The stripe that was current when Handle ran; AssignEdgeEndStripes and
			/// InsertIntermediateEvents may set it afterwards.
			/// </summary>
			internal Stripe Owner;
			
			public abstract double MaxX
			{
				get;
			}
			
			public abstract void Handle(TGC openNodes, TGC activeEvents, Stripe stripe, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode);
			
			protected SweepEvent(double x)
			{
				this.X = x;
			}
		}
		
		private sealed class Stripe
		{
			/// <summary>
			/// double.MaxValue until the stripe is cut; the final stripe gets the last event's X.
			/// </summary>
			internal double CutX;
			internal double OffsetX;
			internal double OffsetY;
			/// <summary>
			/// Array position, set by StartStripe and again by CalculateOffsets.
			/// </summary>
			internal int Index;
			/// <summary>
			/// Nodes whose second event was handled while this stripe was current.
			/// </summary>
			internal readonly TGC Nodes;
			internal readonly TGC EdgeEvents;
			/// <summary>
			/// Events whose segment crosses this stripe's cut, filled by CollectCrossings.
			/// </summary>
			internal readonly TGC Crossings;
			internal readonly JZ.ZZ Bounds;
			/// <summary>
			/// Segments open at this stripe's cut; not assigned for the last stripe.
			/// </summary>
			internal TGC ActiveEvents;
			
			public Stripe(double cutX)
			{
				Nodes = new TGC();
				EdgeEvents = new TGC();
				Crossings = new TGC();
				Bounds = new JZ.ZZ(0, 0, -1, - 1);
				this.CutX = cutX;
			}
		}
		
		private class EdgeEvent:SweepEvent
		{
			internal const sbyte Source = 0;
			internal const sbyte Bend = 1;
			internal const sbyte Target = 2;
			
			internal readonly KGC Edge;
			internal readonly SZ Point;
			internal int Index;
			internal readonly sbyte Type;
			internal double CrossingY;
			internal int Channel;
			
			public EdgeEvent(KGC edge, SZ point, int index, sbyte type):base(point.G)
			{
				Edge = edge;
				Point = point;
				Index = index;
				Type = type;
			}
			
			public override double MaxX
			{
				get
				{
					// Source and Target events reach to U + L of the node that graph.FM gives for
					// Edge.J or Edge.Q, if that is larger than X.
					if (Type == Source)
					{
						DBC node = Edge.J;
						OFC graph = (OFC) node.T;
						OAC bounds = graph.FM(node);
						return Math.Max(X, bounds.U + bounds.L);
					}
					if (Type == Target)
					{
						DBC node = Edge.Q;
						OFC graph = (OFC) node.T;
						OAC bounds = graph.FM(node);
						return Math.Max(X, bounds.U + bounds.L);
					}
					return X;
				}
			}

			public override void Handle(TGC openNodes, TGC activeEvents, Stripe stripe, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode)
			{
				// The point goes as a 1 by 1 box through TT.W into the owner's Bounds.
				Owner = stripe;
				JZ.ZZ bounds = Owner.Bounds;
				TT.W(bounds, new JZ.ZZ(Point.G, Point.M, 1, 1), bounds);
				
				// Whichever end of a segment the sweep meets first is added to activeEvents. The
				// other end finds it by edge and Index, removes it and is listed in the stripe's
				// EdgeEvents, so activeEvents holds the segments with only one end met so far.
				if (Type == Source || Type == Target)
				{
					for (WCC cell = activeEvents.UC; cell != null; cell = cell.P())
					{
						EdgeEvent other = (EdgeEvent) cell.R;
						if (other.Edge != Edge || other.Index != Index)
						{
							continue;
						}
						activeEvents.NC(cell);
						stripe.EdgeEvents.K(this);
						return;
					}
					activeEvents.K(this);
				}
				else if (Type == Bend)
				{
					// path[Index + 1] is this bend's own slot in the path built by
					// CreateEdgeEvents.
					edgeEvents[Edge.Z][Index + 1].Owner = stripe;
					// A bend ends segment Index and starts segment Index + 1. Each partner already
					// met is closed, and each missing one is opened; the next segment is opened by
					// a new Source event at this point.
					bool foundCurrent = false;
					bool foundNext = false;
					for (WCC cell = activeEvents.UC; cell != null; cell = cell.P())
					{
						EdgeEvent other = (EdgeEvent) cell.R;
						if (other.Edge != Edge)
						{
							continue;
						}
						if (other.Index == Index)
						{
							activeEvents.NC(cell);
							stripe.EdgeEvents.K(this);
							foundCurrent = true;
							if (foundNext)
							{
								break;
							}
						}
						else if (other.Index == Index + 1)
						{
							activeEvents.NC(cell);
							stripe.EdgeEvents.K(other);
							foundNext = true;
							if (foundCurrent)
							{
								break;
							}
						}
					}
					if (!foundCurrent)
					{
						activeEvents.K(this);
					}
					if (!foundNext)
					{
						activeEvents.K(new EdgeEvent(Edge, Point, Index + 1, Source));
					}
				}
			}
			
			public override System.String ToString()
			{
				return "EdgeEvent{edge=" + Edge + ", point=" + Point + ", index=" + Index + ", type=" + Type + ", x=" + X + '}';
			}
		}
		
		private class BlockEvent:SweepEvent
		{
			internal bool IsStart;
			/// <summary>
			/// For a start block YL sets this to the block's end X; for an end block it stays equal
			/// to X.
			/// </summary>
			internal double Extent;
			
			protected internal BlockEvent(double x, bool start):base(x)
			{
				this.IsStart = start;
				this.Extent = x;
			}
			
			public override double MaxX
			{
				get
				{
					return Extent;
				}
			}

			/// <summary>
			/// Empty, so blocks affect the sweep only through X and MaxX.
			/// </summary>
			public override void Handle(TGC openNodes, TGC activeEvents, Stripe stripe, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode)
			{
			}
			
			public override System.String ToString()
			{
				return "BlockEvent{x = " + X + ", begin=" + IsStart + ", extent=" + Extent + '}';
			}
		}
		
		private class NodeEvent:SweepEvent
		{
			internal readonly DBC Node;
			
			internal bool IsBegin;
			
			public NodeEvent(DBC node, double x, bool begin):base(x)
			{
				this.Node = node;
				this.IsBegin = begin;
			}
			
			public override double MaxX
			{
				get
				{
					// A begin event reaches FM(Node).L beyond X; an end event reaches only its own
					// X.
					if (IsBegin)
					{
						OFC graph = (OFC) Node.T;
						return graph.FM(Node).L + X;
					}
					return X;
				}
			}
			
			public override System.String ToString()
			{
				return "NodeEvent{node=" + Node + ", begin=" + IsBegin + ", x=" + X + '}';
			}

			public override void Handle(TGC openNodes, TGC activeEvents, Stripe stripe, EdgeEvent[][] edgeEvents, Stripe[] stripeOfNode)
			{
				// The first event met for a node puts it in openNodes. The second removes it, adds
				// it to Nodes and feeds its WM box into the stripe's Bounds, so stripeOfNode ends
				// with the stripe of the later event.
				stripeOfNode[Node.Z] = stripe;
				Owner = stripe;
				for (WCC cell = openNodes.UC; cell != null; cell = cell.P())
				{
					DBC node = (DBC) cell.R;
					if (node == Node)
					{
						openNodes.NC(cell);
						stripe.Nodes.K(node);
						OAC bounds = ((OFC) node.T).WM(node);
						TT.W(stripe.Bounds, new JZ.ZZ(bounds.U, bounds.R, bounds.L, bounds.H), stripe.Bounds);
						return;
					}
				}
				
				// queues this node in the list of open nodes
				openNodes.K(Node);
			}
		}
	}
}
