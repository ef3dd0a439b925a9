/*
 * Places the routed edges into the channels between node layers. ME reorders each channel's node
 * cells and queues segment, connector and group nodes made by the factory. DE, JE and HE hand
 * those queues back to the factory and clear them, while ZE fills split lists that QE applies and
 * then drops. VE calls RouteChannels, which walks the channels in order, feeds node bounds and
 * segment variables to a KKS solver and takes a shift per channel from ComputeChannelShift, adding
 * it to an offset for later channels. The bend points it gathers per edge are written into the
 * edge paths by VE. RouteChannels reads pendingGroups, which HE empties, so call order matters.
 */
using System;

namespace A
{
	/// <summary>
	/// Distributes the segments of routed edges inside the channels between node layers
	/// and writes the resulting bend points back to the graph.
	/// </summary>
	internal class HLS : MLS
	{
		/// <summary>
		/// Works with RouteChannels on every channel: it receives solver setup and bound updates
		/// per channel, node bounds from AddNodeBounds and the minimum edge distance from
		/// P(double), and ME asks it to build join groups.
		/// </summary>
		private YKS routingHelper;
		/// <summary>
		/// Used alongside routingHelper in RouteChannels for each channel, to skip nodes through
		/// YS, to look up port entries in UpperBound and LowerBound, and to adjust the final shift
		/// in ComputeChannelShift.
		/// </summary>
		private VKE channelHelper;
		/// <summary>
		/// When true, IsPolygonal, IsFixedStart, IsMovable and GetBendCost return false or zero
		/// without reading the edge descriptor.
		/// </summary>
		private bool descriptorsIgnored;
		/// <summary>
		/// When set, edges touching source or target group nodes count as polygonal, and
		/// RouteChannels treats every channel pair as plain, with no group-start or group-end
		/// handling.
		/// </summary>
		private bool polygonalGroupRoutingEnabled;
		/// <summary>
		/// Extra distance handed unchanged to every segment entry that AddSegmentVariable creates.
		/// </summary>
		private double additionalDistance;
		/// <summary>
		/// Switches ComputeChannelShift to blended limits for polygonal segments and to the
		/// solver's NE result in place of the combined minimum shift.
		/// </summary>
		private bool fromSketchMode;
		/// <summary>
		/// When true, ME passes the node's V value to the factory as an extra argument for every
		/// connector and segment node it creates.
		/// </summary>
		private bool assignLaneToProxyNodes;
		/// <summary>
		/// When true, the shift found for each channel is not added to offset, so later channels
		/// keep their y coordinates.
		/// </summary>
		private bool enforceExactLayering;
		/// <summary>
		/// Kept from S(IVC) so RouteChannels can read the ChannelRouter solver limits; null until
		/// options are applied.
		/// </summary>
		private IVC optionMap;
		/// <summary>
		/// Built at the start of RouteChannels: maps each original edge, or the edge itself when it
		/// has none, to the last edge seen for it leaving a route, port or L node. UpdateMinimumGap
		/// reads it, and it is reset to null when routing ends.
		/// </summary>
		private XBE segmentPartners;
		/// <summary>
		/// Segment nodes queued by ME and released through DE.
		/// </summary>
		private DBE pendingSegments;
		/// <summary>
		/// Connector nodes queued by ME and released through JE.
		/// </summary>
		private DBE pendingConnectors;
		/// <summary>
		/// Group nodes queued by ME; RouteChannels reads them to build node keys and HE releases
		/// them.
		/// </summary>
		private DBE pendingGroups;
		/// <summary>
		/// Edge splits (this list) and node splits (the next one) exist only from a ZE call until
		/// QE has applied them and set both to null.
		/// </summary>
		private DBE pendingEdgeSplits;
		private DBE pendingNodeSplits;
		/// <summary>
		/// Bend points per edge, keyed by edge; it exists only while VE runs, so GetPointList works
		/// only from inside RouteChannels.
		/// </summary>
		private IVC segmentPoints;
		/// <summary>
		/// Region of the channel being placed; ComputeChannelShift uses it with previousRegion to
		/// size and place regions.
		/// </summary>
		private ACE currentRegion;
		/// <summary>
		/// Last region whose start is fixed; RegionChanges compares against it when only one of two
		/// channels has a region.
		/// </summary>
		private ACE previousRegion;
		/// <summary>
		/// Result of IsPolygonal for edges without a descriptor.
		/// </summary>
		private bool polygonalRoutingEnabled = true;
		/// <summary>
		/// Used by GetMinimumSlope for edges without a descriptor; ComputeChannelShift multiplies
		/// it by a segment's width to get a slope-based shift.
		/// </summary>
		private double minimumSlope = 0.2;
		/// <summary>
		/// Cap on the bonus that ComputeChannelShift adds on top of the minimum shift.
		/// </summary>
		private double maximumBonusDistance = 150d;
		/// <summary>
		/// Used by GetMinimumPolylineDistance for edges without a descriptor.
		/// </summary>
		private double minimumPolylineDistance = 10d;
		/// <summary>
		/// Returned by GetMinimumLayerDistance for every channel; ComputeChannelShift raises the
		/// shift until the gap between channels reaches it.
		/// </summary>
		private double minimumLayerDistance = 20d;
		/// <summary>
		/// First-segment length for edges without a descriptor, picked by GetMinimumSegmentLength.
		/// </summary>
		private double minimumFirstSegmentLength = 10d;
		/// <summary>
		/// Last-segment length for edges without a descriptor, picked by GetMinimumSegmentLength.
		/// </summary>
		private double minimumLastSegmentLength = 15d;
		/// <summary>
		/// Padding added on both sides of every node box in AddNodeBounds.
		/// </summary>
		private double minimumNodeToEdgeDistance = 10d;
		/// <summary>
		/// Returned by S(FZE, GVE, ABE) for edges without a descriptor and added to the starting
		/// minimum gap of each channel.
		/// </summary>
		private double minimumEdgeDistance = 10d;
		/// <summary>
		/// Lets AddSegmentVariable attach a label slot to free single-edge segments next to side
		/// ports.
		/// </summary>
		private bool allowLabelsOnHorizontalSegments = true;
		/// <summary>
		/// Overall time budget in the units of MAC.T; long.MaxValue means no per-channel limit in
		/// RouteChannels.
		/// </summary>
		private long maximumDuration = long.MaxValue;

		/// <summary>
		/// The three queues filled by ME are created once here and reused across runs; the split
		/// lists are created by each ZE call instead.
		/// </summary>
		internal HLS(YKS routingHelper, VKE channelHelper)
		{
			pendingSegments = new IES();
			pendingConnectors = new IES();
			pendingGroups = new IES();
			this.routingHelper = routingHelper;
			this.channelHelper = channelHelper;
		}

		/// <summary>
		/// AddNodeBounds divides a corner's W value by this to get the x and y extent of a slanted
		/// corner; W 14.14 gives about 10.
		/// </summary>
		private static readonly double SQRT2 = Math.Sqrt(2);

		#region Settings
		public virtual bool L()
		{
			return polygonalGroupRoutingEnabled;
		}

		public virtual void P(bool enabled)
		{
			polygonalGroupRoutingEnabled = enabled;
		}

		public virtual bool S()
		{
			return enforceExactLayering;
		}

		public virtual void S(bool enabled)
		{
			enforceExactLayering = enabled;
		}

		public virtual double T()
		{
			return minimumNodeToEdgeDistance;
		}

		/// <summary>
		/// Sets the padding AddNodeBounds places around node boxes.
		/// </summary>
		public virtual void S(double distance)
		{
			minimumNodeToEdgeDistance = distance;
		}

		public virtual double P()
		{
			return minimumEdgeDistance;
		}

		/// <summary>
		/// Besides storing the distance, forwards it to the routing helper so both work with the
		/// same value.
		/// </summary>
		public virtual void P(double distance)
		{
			minimumEdgeDistance = distance;
			routingHelper.S(distance);
		}

		/// <summary>
		/// Negative budgets are clamped to 0; RouteChannels then zeroes the solver limits, as it
		/// does for any budget below 10.
		/// </summary>
		public virtual void S(long duration)
		{
			maximumDuration = Math.Max(0L, duration);
		}

		/// <summary>
		/// Reads each known option by key and only applies values of the right kind: booleans must
		/// be boxed bool, numbers may be any IConvertible; null or other types leave the setting
		/// unchanged. Settings with a setter go through it, so minimumEdgeDistance also reaches the
		/// routing helper.
		/// </summary>
		internal virtual void S(IVC options)
		{
			optionMap = options;
			object o = options.M("DefaultEdgeRouter.minimumNodeToEdgeDistance");
			if (o is IConvertible)
			{
				this.S(MAC.V((IConvertible)o));
			}
			o = options.M("DefaultEdgeRouter.enforceExactLayering");
			if (o is bool)
			{
				this.S(MAC.R((IConvertible)o));
			}
			o = options.M("DefaultEdgeRouter.minimumEdgeDistance");
			if (o is IConvertible)
			{
				this.P(MAC.V((IConvertible)o));
			}
			o = options.M("DefaultEdgeRouter.polygonalGroupRoutingEnabled");
			if (o is bool)
			{
				this.P(MAC.R((IConvertible)o));
			}
			// polygonalRoutingEnabled has no setter and can only change through this option.
			o = options.M("DefaultEdgeRouter.polygonalRoutingEnabled");
			if (o is bool)
			{
				polygonalRoutingEnabled = MAC.R((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMaxBonusDist");
			if (o is IConvertible)
			{
				maximumBonusDistance = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinPolyDistance");
			if (o is IConvertible)
			{
				minimumPolylineDistance = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinLayerDistance");
			if (o is IConvertible)
			{
				minimumLayerDistance = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinPolyDistance");
			if (o is IConvertible)
			{
				minimumPolylineDistance = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinimumSlope");
			if (o is IConvertible)
			{
				minimumSlope = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinimumFirstSegmentLength");
			if (o is IConvertible)
			{
				minimumFirstSegmentLength = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.defaultMinimumLastSegmentLength");
			if (o is IConvertible)
			{
				minimumLastSegmentLength = MAC.V((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.fromSketchMode");
			if (o is bool)
			{
				fromSketchMode = MAC.R((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.assignLaneToProxyNodes");
			if (o is bool)
			{
				assignLaneToProxyNodes = MAC.R((IConvertible)o);
			}
			o = options.M("DefaultEdgeRouter.allowToPlaceEdgeLabelsOnHorizontalSegments");
			if (o is bool)
			{
				allowLabelsOnHorizontalSegments = MAC.R((IConvertible)o);
			}
		}
		#endregion

		#region Routing steps
		/// <summary>
		/// Gathers bend points in segmentPoints during RouteChannels, then rewrites each touched
		/// edge's path: the path is passed to V and then receives the points in the order they were
		/// appended. Edges that got no points keep their paths.
		/// </summary>
		public virtual void VE(FZE graph, WVE channels, GVE infos)
		{
			segmentPoints = new VAC();
			RouteChannels(graph, channels, infos);
			HG entries = segmentPoints.W().HE();
			while (entries.I)
			{
				AAC entry = (AAC)entries.Z();
				ABE edge = (ABE)entry.F;
				MBE points = (MBE)entry.V;
				NQE path = graph.ZC(edge);
				path.V();
				// Points carry x in S and y in P, as GetPointList callers store them.
				for (QEE cell = points.LE; cell != null; cell = cell.T())
				{
					QY.ZY point = (QY.ZY)cell.K;
					path.F(point.S, point.P);
				}
			}
			// Dropping the map means GetPointList cannot be used outside this method.
			segmentPoints = null;
		}

		/// <summary>
		/// For each channel, walks its node cells once; at each regular node it sorts the node's
		/// edges into buckets, queues the connector, segment and group nodes built by the factory
		/// and moves their new cells next to the node, so the channel order keeps each node's
		/// attachments beside it.
		/// </summary>
		public virtual void ME(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			EJE.O(graph, false);
			// Earlier queue contents are dropped, so DE, JE and HE only release nodes from this
			// run.
			pendingSegments.Clear();
			pendingConnectors.Clear();
			pendingGroups.Clear();
			// Scratch buckets reused for every node; the capacity 32 is only an initial size.
			DBE incomingCrossing = new IES(32);
			DBE incomingSide = new IES(32);
			DBE outgoingCrossing = new IES(32);
			DBE outgoingSide = new IES(32);
			// Forward buckets take edges whose end at the node has O false, backward ones those
			// with O true. Above buckets take edges whose other node has a larger J (or an equal J
			// for backward ones), below buckets the rest. Marked versions hold edges whose info
			// has SE set. A forward edge to a node of equal J with SE unset lands in forwardBelow.
			DBE forwardAboveMarked = new IES(32);
			DBE backwardBelowMarked = new IES(32);
			DBE forwardBelowMarked = new IES(32);
			DBE backwardAboveMarked = new IES(32);
			DBE forwardAbove = new IES(32);
			DBE backwardBelow = new IES(32);
			DBE forwardBelow = new IES(32);
			DBE backwardAbove = new IES(32);
			DBE joinCandidates = new IES(32);
			System.Collections.IComparer sideComparer = new ZTS.FTS(graph, channels, infos);
			System.Collections.IComparer crossingComparer = new ZTS.ATS(graph, channels, infos);
			// Its Node field is set for each node before sorting, since comparisons read the edge
			// end at that node.
			LevelComparer levelComparer = new LevelComparer(graph);
			for (int i = 0; i < channels.V(); i++)
			{
				XVE channel = channels.R(i);
				MBE cells = channel.Q;
				// The last regular node seen, the first partner when join candidates become a
				// group.
				KSE previous = null;
				QEE current = cells.LE;
				while (current != null)
				{
					KSE node = (KSE)current.K;
					HVE nodeInfo = infos.T(node);
					// Only nodes of default type, D, J or U are processed; cells of other types,
					// including ones inserted below, are passed over.
					if (nodeInfo.SE == default(GRE) || nodeInfo.SE == GRE.D || nodeInfo.SE == GRE.J || nodeInfo.SE == GRE.U)
					{
						// Join candidates gathered at the previous regular node become a group
						// only when the next regular node is reached; routingHelper.S may return
						// null, and then no group node is queued.
						if (joinCandidates.Count != 0)
						{
							JY.DY group = routingHelper.S(graph, infos, previous, node, joinCandidates);
							if (group != null)
							{
								// The candidate edges are copied into an array for the factory;
								// then the TE cell is taken out and reinserted anchored at
								// current, the same pattern every factory call below follows.
								pendingGroups.M(factory.JS(channel, group, (ABE[])((DES)joinCandidates).GE(new ABE[joinCandidates.Count])));
								QEE groupCell = cells.TE;
								cells.ME(groupCell);
								cells.H(groupCell, current);
							}
						}
						// All per-node buckets are reset before this node's edges are classified.
						levelComparer.Node = node;
						previous = node;
						joinCandidates.Clear();
						forwardAboveMarked.Clear();
						forwardBelowMarked.Clear();
						backwardBelowMarked.Clear();
						backwardAboveMarked.Clear();
						forwardAbove.Clear();
						forwardBelow.Clear();
						backwardBelow.Clear();
						backwardAbove.Clear();
						for (QEE edgeCell = nodeInfo.G; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE)edgeCell.K;
							// levelDelta compares the other node's J with this node's J; end is
							// the edge's own end record at this node: J when the node is the
							// source, O otherwise.
							KSE other = edge.W(node);
							UVE edgeInfo = infos.L(edge);
							NQE path = graph.ZC(edge);
							int levelDelta = infos.T(other).J - nodeInfo.J;
							RHE end = (object)edge.O == (object)node ? edgeInfo.J : edgeInfo.O;
							// Edges with BE equal to URE.R stay out of the buckets; only those
							// going to a larger J become join candidates, and their paths are left
							// untouched.
							if (infos.L(edge).BE == URE.R)
							{
								if (levelDelta > 0)
								{
									joinCandidates.M(edge);
								}
								continue;
							}
							// Every other edge's path goes through V before any skip below.
							path.V();
							// Ends that are missing or have H, U or W set get no connector.
							if (end == null || end.H || end.U || end.W)
							{
								continue;
							}
							if (!end.O)
							{
								if (levelDelta > 0)
								{
									if (edgeInfo.SE) forwardAboveMarked.M(edge); else forwardAbove.M(edge);
								}
								else
								{
									if (edgeInfo.SE) forwardBelowMarked.M(edge); else forwardBelow.M(edge);
								}
							}
							else
							{
								if (levelDelta >= 0)
								{
									if (edgeInfo.SE) backwardAboveMarked.M(edge); else backwardAbove.M(edge);
								}
								else
								{
									if (edgeInfo.SE) backwardBelowMarked.M(edge); else backwardBelow.M(edge);
								}
							}
						}
						// Incoming edges are split by their target end: G set gives a crossing
						// segment, otherwise O set gives a side segment; ends with H set are
						// skipped.
						incomingCrossing.Clear();
						incomingSide.Clear();
						// Anchor for the chained inserts of the second half; it starts at the
						// node's own cell.
						QEE last = current;
						for (ABE edge = node.IE; edge != null; edge = edge.CE)
						{
							UVE edgeInfo = infos.L(edge);
							if (edgeInfo.O == null || edgeInfo.O.H)
							{
								continue;
							}
							if (edgeInfo.O.G)
							{
								incomingCrossing.M(edge);
							}
							else if (edgeInfo.O.O)
							{
								incomingSide.M(edge);
							}
						}
						// Outgoing edges are split the same way by their source end, skipping ends
						// with U set.
						outgoingCrossing.Clear();
						outgoingSide.Clear();
						for (ABE edge = node.AE; edge != null; edge = edge.SE)
						{
							UVE edgeInfo = infos.L(edge);
							if (edgeInfo.J == null || edgeInfo.J.U)
							{
								continue;
							}
							if (edgeInfo.J.G)
							{
								outgoingCrossing.M(edge);
							}
							else if (edgeInfo.J.O)
							{
								outgoingSide.M(edge);
							}
						}

						// First half: forwardBelow, outgoingCrossing, forwardAbove,
						// forwardBelowMarked, incomingCrossing and forwardAboveMarked, each
						// inserted with H anchored at current. forwardBelow and forwardAbove are
						// walked from the end of their sorted order, the others from the start;
						// changing a direction or the bucket order changes the cell order in the
						// channel.
						TLE.Z(forwardBelow, levelComparer);
						for (int k = forwardBelow.Count - 1; k >= 0; k--)
						{
							ABE edge = (ABE)forwardBelow.NS(k);
							// With assignLaneToProxyNodes the node's V value goes to the factory
							// as an extra argument; either overload's result is queued.
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}
						TLE.Z(outgoingCrossing, crossingComparer);
						for (int k = 0; k < outgoingCrossing.Count; k++)
						{
							ABE edge = (ABE)outgoingCrossing.NS(k);
							// The factory gets true for segments from the outgoing buckets and
							// false for those from the incoming ones.
							pendingSegments.M(assignLaneToProxyNodes ? (object)factory.ZE(edge, true, infos.T(node).V) : factory.ZE(edge, true));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}
						TLE.Z(forwardAbove, levelComparer);
						for (int k = forwardAbove.Count - 1; k >= 0; k--)
						{
							ABE edge = (ABE)forwardAbove.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}
						TLE.Z(forwardBelowMarked, levelComparer);
						for (int k = 0; k < forwardBelowMarked.Count; k++)
						{
							ABE edge = (ABE)forwardBelowMarked.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}
						TLE.Z(incomingCrossing, sideComparer);
						for (int k = 0; k < incomingCrossing.Count; k++)
						{
							ABE edge = (ABE)incomingCrossing.NS(k);
							pendingSegments.M(assignLaneToProxyNodes ? (object)factory.ZE(edge, false, infos.T(node).V) : factory.ZE(edge, false));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}
						TLE.Z(forwardAboveMarked, levelComparer);
						for (int k = 0; k < forwardAboveMarked.Count; k++)
						{
							ABE edge = (ABE)forwardAboveMarked.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.H(moved, current);
						}

						// Second half: backwardBelowMarked, incomingSide, backwardAboveMarked,
						// backwardBelow, outgoingSide and backwardAbove, inserted with U and
						// chained, each moved cell becoming the anchor of the next.
						TLE.Z(backwardBelowMarked, levelComparer);
						for (int k = backwardBelowMarked.Count - 1; k >= 0; k--)
						{
							ABE edge = (ABE)backwardBelowMarked.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						TLE.Z(incomingSide, sideComparer);
						for (int k = 0; k < incomingSide.Count; k++)
						{
							ABE edge = (ABE)incomingSide.NS(k);
							pendingSegments.M(assignLaneToProxyNodes ? (object)factory.ZE(edge, false, infos.T(node).V) : factory.ZE(edge, false));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						TLE.Z(backwardAboveMarked, levelComparer);
						for (int k = backwardAboveMarked.Count - 1; k >= 0; k--)
						{
							ABE edge = (ABE)backwardAboveMarked.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						TLE.Z(backwardBelow, levelComparer);
						for (int k = 0; k < backwardBelow.Count; k++)
						{
							ABE edge = (ABE)backwardBelow.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						TLE.Z(outgoingSide, crossingComparer);
						for (int k = 0; k < outgoingSide.Count; k++)
						{
							ABE edge = (ABE)outgoingSide.NS(k);
							pendingSegments.M(assignLaneToProxyNodes ? (object)factory.ZE(edge, true, infos.T(node).V) : factory.ZE(edge, true));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						TLE.Z(backwardAbove, levelComparer);
						for (int k = 0; k < backwardAbove.Count; k++)
						{
							ABE edge = (ABE)backwardAbove.NS(k);
							pendingConnectors.M(assignLaneToProxyNodes ? (object)factory.AE(channel, node, edge, infos.T(node).V) : factory.AE(channel, node, edge));
							QEE moved = cells.TE;
							cells.ME(moved);
							cells.U(moved, last);
							last = moved;
						}
						// Resuming from last makes the outer walk continue after the cells chained
						// in the second half instead of visiting them.
						current = last;
					}
					current = current.T();
				}
			}
		}

		/// <summary>
		/// Releases queued segment nodes to the factory in queue order; the graph and channel
		/// arguments are not read.
		/// </summary>
		public virtual void DE(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			for (int i = 0; i < pendingSegments.Count; i++)
			{
				KSE segment = (KSE)pendingSegments.NS(i);
				factory.QE(segment);
			}
			pendingSegments.Clear();
		}

		/// <summary>
		/// For each queued connector, adjusts the node's side outlines before releasing it to the
		/// factory, then clears the queue.
		/// </summary>
		public virtual void JE(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			// Tolerance below which a connector offset counts as zero.
			double epsilon = 0.0001;
			for (int i = 0; i < pendingConnectors.Count; i++)
			{
				KSE connector = (KSE)pendingConnectors.NS(i);
				HVE connectorInfo = infos.T(connector);
				KSE node = connectorInfo.Q;
				ABE edge = connectorInfo.Z;
				HVE nodeInfo = infos.T(node);
				FQE box = graph.IC(node);
				RHE end = (object)node == (object)edge.O ? infos.L(edge).J : infos.L(edge).O;
				// Outlines change only when the edge end has O or G set and the connector's node
				// has the default type; every connector is still released at the end.
				if (end != null && (end.O || end.G) && infos.T(node).SE == default(GRE))
				{
					RY location = graph.EN(connector);
					QU before = nodeInfo.EE(0, box);
					QU after = nodeInfo.EE(2, box);
					// The connector x measured from the box's left x.
					double offset = location.S - box.R;
					// Connector at or left of the box: the shift is the offset, zeroed when within
					// epsilon. For box x 100 and connector x 99.99995 the offset is -0.00005 and
					// the shift 0.
					if (!(location.S > box.R))
					{
						double shift = Math.Abs(offset) > epsilon ? offset : 0d;
						if (before != null)
						{
							// Both outline calls receive the connector y measured from the box
							// top.
							before.K(shift, 0d, location.P - box.K);
						}
						if (after != null)
						{
							after.F(shift, 0d, location.P - box.K);
						}
					}
					else
					{
						// Connector right of the box: outlines change only when it lies past the
						// box width, with extent equal to the offset unless that exceeds the width
						// by epsilon or less. Width 40 and offset 55 give extent 55; offset
						// 40.00005 gives 40. Offsets between 0 and the width change nothing.
						double width = box.F;
						if (width < offset)
						{
							double extent = offset - width > epsilon ? offset : width;
							if (before != null)
							{
								before.K(width, extent, location.P - box.K);
							}
							if (after != null)
							{
								after.F(width, extent, location.P - box.K);
							}
						}
					}
				}
				factory.IE(connector);
			}
			pendingConnectors.Clear();
		}

		/// <summary>
		/// Releases queued group nodes to the factory and clears the queue.
		/// </summary>
		public virtual void HE(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			for (int i = 0; i < pendingGroups.Count; i++)
			{
				KSE group = (KSE)pendingGroups.NS(i);
				factory.HS(group);
			}
			pendingGroups.Clear();
		}

		/// <summary>
		/// Scans every default or Connector node in each channel and queues splits for edges
		/// reaching into another channel. On the QE/PE chain, an edge whose source lies in another
		/// channel goes to IE and one whose source lies in this channel to AE; on the ZE/NE chain
		/// only edges whose target lies elsewhere go to IE.
		/// </summary>
		public virtual void ZE(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			pendingEdgeSplits = new IES(62);
			pendingNodeSplits = new IES(62);
			for (int i = 0; i < channels.V(); i++)
			{
				XVE channel = channels.R(i);
				for (QEE cell = channel.Q.LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					GRE type = infos.T(node).SE;
					if (type != default(GRE) && type != GRE.Connector)
					{
						continue;
					}
					ABE edge = node.QE;
					while (edge != null)
					{
						// The next edge is read before the call, so the walk does not depend on
						// the edge's links afterwards.
						ABE next = edge.PE;
						UVE edgeInfo = infos.L(edge);
						HVE sourceInfo = infos.T(edge.O);
						// A node's channel is its info's M, compared with the channel index i.
						if (sourceInfo.M != i)
						{
							IE(graph, channel, edgeInfo, factory, node, edge);
						}
						else
						{
							AE(graph, channel, edgeInfo, factory, node, edge);
						}
						edge = next;
					}
					edge = node.ZE;
					while (edge != null)
					{
						ABE next = edge.NE;
						UVE edgeInfo = infos.L(edge);
						HVE targetInfo = infos.T(edge.G);
						if (targetInfo.M != i)
						{
							IE(graph, channel, edgeInfo, factory, node, edge);
						}
						edge = next;
					}
				}
			}
		}

		/// <summary>
		/// Queues a node split for an edge whose ends disagree: source U with target H, or source H
		/// with target U; both ends must exist.
		/// </summary>
		public virtual void AE(FZE graph, XVE channel, UVE info, YVE factory, KSE node, ABE edge)
		{
			RHE sourceEnd = info.J;
			RHE targetEnd = info.O;
			if (sourceEnd != null && targetEnd != null
				&& ((sourceEnd.U && targetEnd.H) || (sourceEnd.H && targetEnd.U)))
			{
				pendingNodeSplits.M(factory.ZS(channel, edge));
			}
		}

		/// <summary>
		/// Queues an edge split when the node is the edge's target and the target end has U set, or
		/// when it is not the target and the source end has H set.
		/// </summary>
		public virtual void IE(FZE graph, XVE channel, UVE info, YVE factory, KSE node, ABE edge)
		{
			if ((object)node == (object)edge.G)
			{
				if (info.O != null && info.O.U)
				{
					ABE split = factory.AS(channel, edge, node);
					pendingEdgeSplits.M(split);
				}
			}
			else if (info.J != null && info.J.H)
			{
				ABE split = factory.AS(channel, edge, node);
				pendingEdgeSplits.M(split);
			}
		}

		/// <summary>
		/// Applies all queued edge splits before any node split, then drops both lists; each call
		/// must be preceded by ZE since both lists are set to null here.
		/// </summary>
		public virtual void QE(FZE graph, WVE channels, GVE infos, YVE factory)
		{
			for (int i = 0; i < pendingEdgeSplits.Count; i++)
			{
				ABE edge = (ABE)pendingEdgeSplits.NS(i);
				factory.IS(edge);
			}
			for (int i = 0; i < pendingNodeSplits.Count; i++)
			{
				KSE node = (KSE)pendingNodeSplits.NS(i);
				factory.QS(node);
			}
			pendingNodeSplits.Clear();
			pendingNodeSplits = null;
			pendingEdgeSplits.Clear();
			pendingEdgeSplits = null;
		}
		#endregion

		#region Regions
		/// <summary>
		/// Decides whether the next channel starts a new region. With both regions set, a change
		/// means they differ; with only one set, it is compared with previousRegion; with neither,
		/// there is no change.
		/// </summary>
		private bool RegionChanges(XVE first, XVE second)
		{
			ACE firstRegion = first.V;
			ACE secondRegion = second.V;
			if (firstRegion != null && secondRegion != null)
			{
				return firstRegion != secondRegion;
			}
			if (firstRegion != null)
			{
				return firstRegion != previousRegion;
			}
			if (secondRegion != null)
			{
				return secondRegion != previousRegion;
			}
			return false;
		}

		/// <summary>
		/// Lists the grid regions strictly between two regions by M index, or all after first, or
		/// all before second when the other is null. For first.M 2 and second.M 5 the result holds
		/// regions 3 and 4, in either argument order. Without a grid the list is empty.
		/// </summary>
		private MBE RegionsBetween(ACE first, ACE second, FZE graph)
		{
			VCE grid = VCE.CE(graph);
			MBE result = new MBE();
			if (grid != null)
			{
				if (first != null && second != null)
				{
					int lower = Math.Min(first.M, second.M);
					int upper = Math.Max(first.M, second.M);
					for (int i = lower + 1; i < upper; i++)
					{
						result.I(grid.J(i));
					}
				}
				else if (first != null)
				{
					for (int i = first.M + 1; i < grid.U.Count; i++)
					{
						result.I(grid.J(i));
					}
				}
				else if (second != null)
				{
					for (int i = 0; i < second.M; i++)
					{
						result.I(grid.J(i));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Lays out the regions before region, starting from its start: each visited region gets O
		/// equal to its J, and its start is the running position moved back by that J.
		/// </summary>
		private void PlaceRegionsBefore(ACE region, FZE graph)
		{
			MBE regions = RegionsBetween(null, region, graph);
			if (!regions.G)
			{
				regions.WE();
				double position = region.BE;
				JU cursor = regions.JE();
				while (cursor.O)
				{
					ACE current = (ACE)cursor.SE;
					position -= current.J;
					current.BE = position;
					current.O = current.J;
					cursor.G();
				}
			}
		}

		/// <summary>
		/// Lays out every region after region, starting at its end; each gets O equal to its J and
		/// the next starts where it ends. For BE 100, O 50 and a following region with J 30, that
		/// region gets BE 150 and O 30.
		/// </summary>
		private void PlaceRegionsAfter(ACE region, FZE graph)
		{
			MBE regions = RegionsBetween(region, null, graph);
			if (!regions.G)
			{
				double position = region.BE + region.O;
				JU cursor = regions.JE();
				while (cursor.O)
				{
					ACE current = (ACE)cursor.SE;
					current.BE = position;
					current.O = current.J;
					position += current.O;
					cursor.G();
				}
			}
		}

		/// <summary>
		/// Same packing as PlaceRegionsAfter but only up to second, returning the position reached.
		/// </summary>
		private double PlaceRegionsBetween(ACE first, ACE second, FZE graph)
		{
			double position = first.BE + first.O;
			MBE regions = RegionsBetween(first, second, graph);
			JU cursor = regions.JE();
			while (cursor.O)
			{
				ACE current = (ACE)cursor.SE;
				current.BE = position;
				current.O = current.J;
				position += current.O;
				cursor.G();
			}
			return position;
		}

		/// <summary>
		/// Sums the J values of the regions strictly between two regions; 0 when none lie between.
		/// </summary>
		private double WidthOfRegionsBetween(ACE first, ACE second, FZE graph)
		{
			double width = 0d;
			MBE regions = RegionsBetween(first, second, graph);
			if (!regions.G)
			{
				JU cursor = regions.JE();
				while (cursor.O)
				{
					ACE current = (ACE)cursor.SE;
					width += current.J;
					cursor.G();
				}
			}
			return width;
		}
		#endregion

		/// <summary>
		/// True only when infos exists and every edge has an info with a descriptor whose style F
		/// is XRE.L; a graph with no edges gives true. RouteChannels then skips group handling.
		/// </summary>
		private bool AllEdgesPolygonal(FZE graph, GVE infos)
		{
			if (infos == null)
			{
				return false;
			}
			for (YBE edges = graph.ZS(); edges.O; edges.G())
			{
				UVE edgeInfo = infos.L(edges.PE);
				if (edgeInfo == null || edgeInfo.Z == null || edgeInfo.Z.G.F != XRE.L)
				{
					return false;
				}
			}
			return true;
		}

		#region Channel routing
		/// <summary>
		/// Processes the channels in index order. For each it adds the channel's node bounds to one
		/// running bounds object, builds solver entries for the segments leading to the next
		/// channel, gets the shift from ComputeChannelShift, writes bend points and node positions,
		/// and adds the shift to offset so the next channel's nodes move by it. Group channels are
		/// handled with the channel before them and skipped by the loop.
		/// </summary>
		private void RouteChannels(FZE graph, WVE channels, GVE infos)
		{
			// Polygonal segments with differing end x found in the current channel; cleared per
			// channel and laid out by ComputeChannelShift.
			DBE overlappingEdges = new IES(120);
			double offset = 0d;
			KKS solver = new KKS();
			long startTime = MAC.T();
			// The budget is split evenly: 1000 over 4 channels gives 250 per channel.
			long channelDuration = maximumDuration == long.MaxValue ? long.MaxValue : maximumDuration / channels.V();
			solver.S(channelDuration);
			// A budget below 10 zeroes the three solver limits; otherwise they are unbounded until
			// options or the time check change them.
			if (maximumDuration >= 10L)
			{
				solver.S(int.MaxValue);
				solver.P(int.MaxValue);
				solver.L(int.MaxValue);
			}
			else
			{
				solver.S(0);
				solver.P(0);
				solver.L(0);
			}
			// Options override the limits set above when present.
			if (optionMap != null)
			{
				object value = optionMap.M("ChannelRouter.maximalConstraintSimplexDuration");
				if (value is IConvertible)
				{
					solver.S(MAC.S((IConvertible)value));
				}
				value = optionMap.M("ChannelRouter.segmentMisgraphEdgeLimit");
				if (value is IConvertible)
				{
					solver.S(MAC.P((IConvertible)value));
				}
				value = optionMap.M("ChannelRouter.maxConstraintsCount");
				if (value is IConvertible)
				{
					solver.L(MAC.P((IConvertible)value));
				}
				value = optionMap.M("ChannelRouter.segmentMisGraphLimit");
				if (value is IConvertible)
				{
					solver.P(MAC.P((IConvertible)value));
				}
			}
			// Maps every member edge of each pending group to its group node; routingHelper.S
			// receives this map for every channel.
			IVC nodeKeys = new VAC();
			HG groups = pendingGroups.HE();
			while (groups.I)
			{
				KSE groupNode = (KSE)groups.Z();
				DVE.YFE groupInfo = (DVE.YFE)infos.T(groupNode);
				for (int i = 0; i < groupInfo.S.Length; i++)
				{
					ABE member = groupInfo.S[i];
					nodeKeys.D(member, groupNode);
				}
			}
			// For each edge leaving a route, port or L node, registers it under its original edge
			// (or itself), skipping edges whose target is of type F or V.
			segmentPartners = TJC.R();
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				HVE nodeInfo = infos.T(node);
				if (IsRelevantNode(nodeInfo) || nodeInfo.SE == GRE.L)
				{
					for (YBE edges = node.JE(); edges.O; edges.G())
					{
						ABE edge = edges.PE;
						HVE targetInfo = infos.T(edge.G);
						if (targetInfo.SE == GRE.F || targetInfo.SE == GRE.V)
						{
							continue;
						}
						ABE original = infos.L(edge).Q;
						if (original == null)
						{
							segmentPartners.H(edge, edge);
						}
						else
						{
							segmentPartners.H(original, edge);
						}
					}
				}
			}
			solver.T(0d);
			// One bounds object serves the whole run: each channel's nodes and written segments
			// are added to it, so later channels see everything placed before them.
			QU bounds = new QU(double.MinValue, double.MaxValue, double.MinValue);
			bool allPolygonal = AllEdgesPolygonal(graph, infos);
			// index can also advance by one or two inside the loop when group channels are
			// consumed with the channel before them.
			int index = 0;
			while (index < channels.V())
			{
				XVE channel = channels.R(index);
				VSE channelNodes = channel.Q;
				// Filled only for the first channel.
				QU firstBounds = new QU(double.MinValue, double.MaxValue, double.MaxValue);
				double channelExtent = double.MinValue;
				for (QEE cell = channelNodes.TE; cell != null; cell = cell.R())
				{
					KSE node = (KSE)cell.K;
					FQE box = graph.IC(node);
					// Each node box is given its y plus the offset accumulated from earlier
					// channels before its bounds are added.
					box.I(box.R, box.K + offset);
					if (index == 0)
					{
						AddNodeBounds(graph, infos, firstBounds, node, box, 0d, true);
					}
					AddNodeBounds(graph, infos, bounds, node, box, 0d, false);
					// Ends as the largest y plus height over the channel's nodes.
					channelExtent = Math.Max(channelExtent, box.K + box.V);
				}
				solver.P(bounds);
				// The first channel has no channel before it, so its own bounds, its region start
				// and the regions before it are set up here once.
				if (index == 0)
				{
					solver.S(firstBounds);
					routingHelper.S(graph, solver, channel, infos, true, offset);
					channelHelper.BS(solver, channel, true, offset);
					currentRegion = channel.V;
					if (currentRegion != null)
					{
						solver.S(currentRegion, 0d, 0d, currentRegion.H, double.MinValue, false, double.MaxValue, false);
					}
					solver.SE();
					routingHelper.P(graph, solver, channel, infos, true, 0d);
					routingHelper.S(graph, bounds, channel, infos, 0d, nodeKeys);
					channelHelper.ES(solver, channel, true, 0d);
					if (currentRegion != null)
					{
						// The solver's value for the region becomes its start, and the regions
						// before it are packed from there.
						double regionStart = solver.R(currentRegion);
						currentRegion.BE = regionStart;
						PlaceRegionsBefore(currentRegion, graph);
						previousRegion = currentRegion;
					}
				}
				solver.BE();
				// x positions that must stay fixed; ComputeChannelShift checks label slots against
				// them.
				MBE fixedPoints = new MBE();
				// Once total elapsed time exceeds the budget, the remaining channels run with
				// fixed solver limits of 100, 20 and 500.
				if (MAC.T() - startTime > maximumDuration)
				{
					solver.S(100);
					solver.P(20);
					solver.L(500);
				}
				routingHelper.S(graph, solver, channel, infos, false, offset);
				channelHelper.BS(solver, channel, false, offset);
				// Nodes of the channels handled below are first placed at this coordinate taken
				// from the running bounds.
				double channelCoordinate = bounds.U;
				solver.Z(channelCoordinate);
				overlappingEdges.Clear();
				// Last channel: closes its region with its end fixed at BE plus J, then packs the
				// regions after it.
				if (index >= channels.V() - 1)
				{
					currentRegion = channel.V;
					if (currentRegion != null)
					{
						KKS.RKS regionBound = solver.S(currentRegion, 0d, currentRegion.U, 0d, double.MinValue, true, double.MaxValue, true);
						regionBound.O = currentRegion.BE + currentRegion.J;
						regionBound.H = regionBound.O;
					}
					solver.SE();
					routingHelper.S(graph, bounds, channel, infos, offset, nodeKeys);
					if (currentRegion != null)
					{
						double regionEnd = solver.R(currentRegion);
						// The region's O is the solver's end minus its start.
						currentRegion.O = regionEnd - currentRegion.BE;
						PlaceRegionsAfter(currentRegion, graph);
					}
				}
				else
				{
					// afterNextChannel is null when nextChannel is the last one.
					XVE nextChannel = channels.R(index + 1);
					double shift = 0d;
					XVE afterNextChannel = index >= channels.V() - 2 ? null : channels.R(index + 2);
					bool opensGroup;
					bool closesGroup;
					// Group handling applies only when neither polygonal group routing nor
					// all-polygonal edges hold. A GroupStart next channel opens a group and also
					// closes it when the channel after it is of kind T; a GroupEnd next channel
					// only closes. Both together skip two channels, one of them skips one.
					if (polygonalGroupRoutingEnabled || allPolygonal)
					{
						opensGroup = closesGroup = false;
					}
					else if (nextChannel.M == ORE.GroupStart)
					{
						opensGroup = true;
						closesGroup = afterNextChannel != null && afterNextChannel.M == ORE.T;
					}
					else if (nextChannel.M == ORE.GroupEnd)
					{
						opensGroup = false;
						closesGroup = true;
					}
					else
					{
						opensGroup = false;
						closesGroup = false;
					}
					// Skipping moves followingChannel past the consumed group channels: with both
					// set it becomes the channel three after the current one.
					if (opensGroup && closesGroup)
					{
						index += 2;
					}
					else if (opensGroup || closesGroup)
					{
						index++;
					}
					XVE followingChannel = channels.R(index + 1);
					currentRegion = null;
					// On a region change, a solver entry is made for the new region with O and H
					// halfway through the gap: previous BE 0, J 100 and gap 20 give 110.
					if (RegionChanges(channel, followingChannel))
					{
						currentRegion = followingChannel.V;
						double gapWidth = WidthOfRegionsBetween(previousRegion, currentRegion, graph);
						KKS.RKS regionVariable = solver.S(currentRegion, gapWidth, previousRegion.U, currentRegion.H, double.MinValue, false, double.MaxValue, true);
						regionVariable.O = previousRegion.BE + previousRegion.J + gapWidth * 0.5;
						regionVariable.H = regionVariable.O;
					}
					// followingTop becomes the smallest shifted top y in the following channel;
					// followingBounds gathers its node bounds.
					double followingTop = double.MaxValue;
					QU followingBounds = new QU(double.MinValue, double.MaxValue, double.MaxValue);
					for (QEE cell = followingChannel.Q.TE; cell != null; cell = cell.R())
					{
						KSE node = (KSE)cell.K;
						FQE box = graph.IC(node);
						followingTop = Math.Min(followingTop, box.K + offset);
						AddNodeBounds(graph, infos, followingBounds, node, box, offset, true);
					}
					solver.S(followingBounds);
					// UpdateMinimumGap can only raise this starting value: with IE giving 4 and
					// minimum edge distance 10 it starts at 6.
					double minimumGap = -bounds.IE(followingBounds) + this.P();
					routingHelper.S(graph, solver, followingChannel, infos, true, offset);
					channelHelper.BS(solver, followingChannel, true, offset);
					// Set when a polygonal edge runs straight or needs overlap handling;
					// ComputeChannelShift then passes every active label slot to T().
					bool hasOverlaps = false;

					// Group opened and closed: nodes in the group-start channel and in the one
					// after it are both set up before a single shift is computed.
					if (opensGroup && closesGroup)
					{
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							// Keyed nodes take part as a group under their key; nodes without a
							// key are plain bend nodes linking one incoming and one outgoing edge.
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								double upperLimit = double.MinValue;
								double upperBound = double.MinValue;
								double lowerLimit = double.MaxValue;
								double lowerBound = double.MaxValue;
								// lowerLimit gathers, over edges leaving this node's targets whose
								// end x equals the target center's T, the end limit minus the
								// last-segment length and target inset; the entries of edges into
								// this node are capped by it.
								for (ABE outEdge = node.AE; outEdge != null; outEdge = outEdge.SE)
								{
									KSE target = outEdge.G;
									RY targetCenter = graph.WC(target);
									for (ABE edge = target.AE; edge != null; edge = edge.SE)
									{
										RY end = graph.ON(edge);
										HVE endInfo = infos.T(edge.G);
										if (targetCenter.T == end.S && IsRelevantNode(endInfo))
										{
											double limit = LowerBound(solver, endInfo, end.P + offset);
											lowerLimit = Math.Min(lowerLimit, limit - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L);
											lowerBound = Math.Min(lowerLimit, limit);
										}
									}
								}
								RY nodeCenter = graph.WC(node);
								// Edges starting at the node center's T x from a relevant node
								// raise upperLimit to the source limit plus first-segment length
								// and inset: limit 100, length 10, inset 0 give 110. Other edges
								// get an entry under the node key.
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									fixedPoints.M(start);
									if (start.S == nodeCenter.T)
									{
										HVE startInfo = infos.T(edge.O);
										if (IsRelevantNode(startInfo))
										{
											double limit = UpperBound(solver, startInfo, start.P);
											upperLimit = Math.Max(upperLimit, limit + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R);
											upperBound = Math.Max(upperLimit, limit);
										}
									}
									else
									{
										KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, key, true, edge, edge, offset, start, nodeCenter, true, true);
										fixedPoints.M(nodeCenter);
										variable.G = Math.Min(variable.G, lowerLimit);
										variable.U = Math.Min(variable.U, lowerBound);
									}
								}
								// A fresh object binds the entries of this node's outgoing edges
								// together in the solver.
								object groupKey = new object();
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									KSE target = edge.G;
									object targetKey = GetNodeKey(target, infos);
									if (targetKey != null)
									{
										// Edges to a node with the same key stay inside the group
										// and need no segment.
										if (targetKey.Equals(key))
										{
											continue;
										}
										RY targetCenter = graph.WC(target);
										fixedPoints.M(targetCenter);
										if (nodeCenter.T != targetCenter.T)
										{
											AddSegmentVariable(graph, infos, solver, edge, null, true, edge, edge, offset, nodeCenter, targetCenter, true, false);
											fixedPoints.M(nodeCenter);
										}
									}
									else
									{
										// Edge to an unkeyed node: the segment runs to the end of
										// that node's outgoing edge, and its O and H take
										// upperLimit and upperBound.
										ABE next = target.AE;
										RY end = graph.ON(next);
										fixedPoints.M(end);
										if (end.S != nodeCenter.T)
										{
											KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, groupKey, true, edge, next, offset, nodeCenter, end, true, false);
											fixedPoints.M(nodeCenter);
											variable.O = upperLimit;
											variable.H = upperBound;
										}
									}
								}
							}
							else
							{
								// Unkeyed node: its outgoing edge leads to target, whose outgoing
								// edge ends the segment; targets with a key are handled from the
								// keyed side.
								KSE target = node.AE.G;
								if (GetNodeKey(target, infos) != null)
								{
									continue;
								}
								ABE incoming = node.IE;
								ABE outgoing = target.AE;
								RY start = graph.YN(incoming);
								RY end = graph.ON(outgoing);
								// Same end x: polygonal edges mark overlaps, others only add a
								// fixed point. Different x: polygonal edges go to the overlap
								// sweep, others get a movable segment entry keyed by the incoming
								// edge.
								if (start.S == end.S)
								{
									if (IsPolygonal(infos, incoming))
									{
										hasOverlaps = true;
									}
									else
									{
										fixedPoints.M(start);
									}
								}
								else if (IsPolygonal(infos, incoming))
								{
									overlappingEdges.M(incoming);
									hasOverlaps = true;
								}
								else
								{
									AddSegmentVariable(graph, infos, solver, incoming, null, false, incoming, outgoing, offset, start, end, true, false);
									fixedPoints.M(start);
									fixedPoints.M(end);
								}
								// Every unkeyed path, straight or not, may raise the minimum gap.
								minimumGap = UpdateMinimumGap(infos, solver, incoming, outgoing, start, end, graph, offset, minimumGap);
							}
						}
						// afterNextChannel is non-null here because closing the group required it.
						// Its keyed nodes get the mirror setup: upper limits from edges two steps
						// back, entries on outgoing edges under the node key, and a shared group
						// for edges arriving from unkeyed nodes.
						for (QEE cell = afterNextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key == null)
							{
								continue;
							}
							double upperLimit = double.MinValue;
							double upperBound = double.MinValue;
							for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE)
							{
								KSE source = inEdge.O;
								RY sourceCenter = graph.WC(source);
								for (ABE edge = source.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									HVE startInfo = infos.T(edge.O);
									if (start.S == sourceCenter.T && IsRelevantNode(startInfo))
									{
										double limit = UpperBound(solver, startInfo, start.P);
										upperLimit = Math.Max(upperLimit, limit + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R);
										upperBound = Math.Max(upperLimit, limit);
									}
								}
							}
							double lowerLimit = double.MaxValue;
							double lowerBound = double.MaxValue;
							RY nodeCenter = graph.WC(node);
							for (ABE edge = node.AE; edge != null; edge = edge.SE)
							{
								RY end = graph.ON(edge);
								fixedPoints.M(end);
								if (nodeCenter.T == end.S)
								{
									HVE endInfo = infos.T(edge.G);
									if (IsRelevantNode(endInfo))
									{
										double limit = LowerBound(solver, endInfo, end.P + offset);
										lowerLimit = Math.Min(lowerLimit, limit - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L);
										lowerBound = Math.Min(lowerLimit, limit);
									}
								}
								else
								{
									KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, key, true, edge, edge, offset, nodeCenter, end, false, false);
									fixedPoints.M(nodeCenter);
									variable.O = Math.Max(variable.O, upperLimit);
									variable.H = Math.Max(variable.H, upperBound);
								}
							}
							object groupKey = new object();
							for (ABE inEdge = node.IE; inEdge != null; inEdge = inEdge.CE)
							{
								KSE source = inEdge.O;
								if (GetNodeKey(source, infos) != null)
								{
									continue;
								}
								ABE previousEdge = source.IE;
								RY start = graph.YN(previousEdge);
								fixedPoints.M(start);
								if (start.S != nodeCenter.T)
								{
									KKS.RKS variable = AddSegmentVariable(graph, infos, solver, previousEdge, groupKey, true, previousEdge, inEdge, offset, start, nodeCenter, true, false);
									fixedPoints.M(nodeCenter);
									variable.G = lowerLimit;
									variable.U = lowerBound;
								}
							}
						}
						// With all entries in place, the shift for the following channel is
						// computed before any bend point is written.
						shift += ComputeChannelShift(graph, infos, channel, channelExtent, followingChannel, followingTop, solver, overlappingEdges, offset, minimumGap, fixedPoints, hasOverlaps);
						// Write-back for the group-start channel: keyed nodes are first put at
						// channelCoordinate, then moved to their key's solver y when it has one,
						// and their incoming edge starts follow that y or the edge's own solver
						// value.
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							double x = graph.YC(node);
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								graph.LN(node, x, channelCoordinate);
								if (solver.L(key))
								{
									double y = solver.T(key);
									graph.LN(node, x, y);
									for (ABE edge = node.IE; edge != null; edge = edge.CE)
									{
										RY start = graph.YN(edge);
										if (start.S == x)
										{
											graph.WN(edge, new RY(start.S, y));
										}
										else
										{
											double edgeY = solver.R(edge);
											// A NaN solver value means the edge had no entry, so
											// the node y is used.
											graph.WN(edge, new RY(start.S, double.IsNaN(edgeY) ? y : edgeY));
										}
									}
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									KSE target = edge.G;
									object targetKey = GetNodeKey(target, infos);
									if (targetKey != null)
									{
										double targetX = graph.YC(target);
										graph.LN(target, targetX, channelCoordinate);
										// Edges within the same key or with equal x need no bend
										// points.
										if (targetKey.Equals(key) || x == targetX)
										{
											continue;
										}
										double y = solver.R(edge);
										if (double.IsNaN(y))
										{
											continue;
										}
										// The bend points run at the edge's solver y from the node
										// x to the target x, and the segment joins the running
										// bounds.
										MBE points = GetPointList(edge);
										points.M(new QY.ZY(x, y));
										points.M(new QY.ZY(targetX, y));
										bounds.BE(new QU(Math.Min(targetX, x), Math.Max(targetX, x), y));
									}
									else
									{
										// Edge to an unkeyed node: that node is moved to this x,
										// and the edge and the next one meet at the solver y.
										RY end = graph.ON(target.AE);
										graph.LN(target, x, channelCoordinate);
										if (end.S == x)
										{
											continue;
										}
										double y = solver.R(edge);
										if (double.IsNaN(y))
										{
											continue;
										}
										graph.WN(edge, new RY(x, y));
										graph.GN(target.AE, new RY(end.S, y));
										bounds.BE(new QU(Math.Min(end.S, x), Math.Max(end.S, x), y));
									}
								}
							}
							else
							{
								ABE outgoing = node.AE;
								KSE target = outgoing.G;
								if (GetNodeKey(target, infos) != null)
								{
									graph.LN(node, x, channelCoordinate);
									continue;
								}
								ABE incoming = node.IE;
								ABE next = target.AE;
								RY start = graph.YN(incoming);
								RY end = graph.ON(next);
								// Polygonal unkeyed paths with differing x were laid out in
								// ComputeChannelShift and are left alone here.
								if (IsPolygonal(infos, incoming) && start.S != end.S)
								{
									continue;
								}
								graph.LN(node, start.S, channelCoordinate);
								graph.LN(target, end.S, channelCoordinate);
								if (start.S != end.S)
								{
									// EE selects the sloped layout. For y 50, K 30, CE 40, NE 60,
									// F 70 and start x below end x, the points are (start x, 40),
									// (40, 50), (60, 50), and the edges meet at y 60; when CE
									// equals NE the two middle points are left out.
									KKS.RKS variable = solver.F(incoming);
									double y = variable.V;
									if (!double.IsNaN(y))
									{
										if (!variable.EE)
										{
											graph.WN(incoming, new RY(start.S, y));
											graph.GN(next, new RY(end.S, y));
											bounds.BE(new QU(Math.Min(start.S, end.S), Math.Max(start.S, end.S), y));
										}
										else
										{
											MBE points = GetPointList(incoming);
											double newY;
											if (start.S < end.S)
											{
												points.M(new QY.ZY(start.S, y - (variable.CE - variable.K)));
												if (variable.CE != variable.NE)
												{
													points.M(new QY.ZY(variable.CE, y));
													points.M(new QY.ZY(variable.NE, y));
												}
												newY = y + (variable.F - variable.NE);
											}
											else
											{
												points.M(new QY.ZY(start.S, y - (variable.F - variable.NE)));
												if (variable.CE != variable.NE)
												{
													points.M(new QY.ZY(variable.NE, y));
													points.M(new QY.ZY(variable.CE, y));
												}
												newY = y + (variable.CE - variable.K);
											}
											// The incoming edge's end and the next edge's start
											// both move to the end x at newY.
											graph.WN(incoming, new RY(end.S, newY));
											graph.GN(next, new RY(end.S, newY));
											AddSegmentBounds(incoming, bounds);
										}
									}
								}
								// The middle edge's ends are copied from its neighbouring edges so
								// the three form one path.
								graph.GN(outgoing, graph.ON(incoming));
								graph.WN(outgoing, graph.YN(target.AE));
							}
						}
						// Write-back for the closing channel: keyed nodes take their key's solver
						// y and their outgoing edge ends follow it; unkeyed sources two steps back
						// are moved or joined at the solver y of their incoming edge.
						for (QEE cell = afterNextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key == null)
							{
								continue;
							}
							double x = graph.YC(node);
							if (!solver.L(key))
							{
								graph.LN(node, x, channelCoordinate);
							}
							else
							{
								double y = solver.T(key);
								graph.LN(node, x, y);
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY end = graph.ON(edge);
									if (end.S == x)
									{
										graph.GN(edge, new RY(end.S, y));
									}
									else
									{
										double edgeY = solver.R(edge);
										graph.GN(edge, new RY(end.S, double.IsNaN(edgeY) ? y : edgeY));
										if (!double.IsNaN(edgeY))
										{
											bounds.BE(new QU(Math.Min(end.S, x), Math.Max(end.S, x), edgeY));
										}
									}
								}
							}
							for (ABE edge = node.IE; edge != null; edge = edge.CE)
							{
								KSE source = edge.O;
								if (GetNodeKey(source, infos) != null)
								{
									continue;
								}
								ABE previousEdge = source.IE;
								RY start = graph.YN(previousEdge);
								if (start.S == x)
								{
									// A straight edge only moves the source node to this x at
									// channelCoordinate.
									graph.LN(source, new RY(x, channelCoordinate));
								}
								else
								{
									double y = solver.R(previousEdge);
									if (!double.IsNaN(y))
									{
										graph.WN(previousEdge, new RY(start.S, y));
										graph.GN(edge, new RY(x, y));
										bounds.BE(new QU(Math.Min(start.S, x), Math.Max(start.S, x), y));
									}
								}
							}
						}
					}
					else if (opensGroup)
					{
						// Group opened only: just the group-start channel is set up. Keyed nodes
						// cap their incoming entries by lowerLimit and group their outgoing ones;
						// unkeyed nodes use an entry keyed by the incoming edge.
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								double upperLimit = double.MinValue;
								double upperBound = double.MinValue;
								double lowerLimit = double.MaxValue;
								double lowerBound = double.MaxValue;
								RY nodeCenter = graph.WC(node);
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY end = graph.ON(edge);
									HVE endInfo = infos.T(edge.G);
									if (nodeCenter.T == end.S && IsRelevantNode(endInfo))
									{
										double limit = LowerBound(solver, endInfo, end.P + offset);
										lowerLimit = Math.Min(lowerLimit, limit - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L);
										lowerBound = Math.Min(lowerLimit, limit);
									}
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									fixedPoints.M(start);
									if (start.S == nodeCenter.T)
									{
										HVE startInfo = infos.T(edge.O);
										if (IsRelevantNode(startInfo))
										{
											double limit = UpperBound(solver, startInfo, start.P);
											upperLimit = Math.Max(upperLimit, limit + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R);
											upperBound = Math.Max(upperLimit, limit);
										}
									}
									else
									{
										KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, key, true, edge, edge, offset, start, nodeCenter, true, false);
										fixedPoints.M(nodeCenter);
										variable.G = Math.Min(variable.G, lowerLimit);
										variable.U = Math.Min(variable.U, lowerBound);
									}
								}
								object groupKey = new object();
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY end = graph.ON(edge);
									fixedPoints.M(end);
									if (end.S != nodeCenter.T)
									{
										KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, groupKey, true, edge, edge, offset, nodeCenter, end, false, false);
										fixedPoints.M(nodeCenter);
										variable.O = upperLimit;
										variable.H = upperBound;
									}
								}
							}
							else
							{
								ABE incoming = node.IE;
								RY start = graph.YN(incoming);
								ABE outgoing = node.AE;
								RY end = graph.ON(outgoing);
								if (start.S == end.S)
								{
									if (IsPolygonal(infos, incoming))
									{
										hasOverlaps = true;
									}
									else
									{
										fixedPoints.M(start);
									}
								}
								else if (IsPolygonal(infos, incoming))
								{
									overlappingEdges.M(incoming);
									hasOverlaps = true;
								}
								else
								{
									AddSegmentVariable(graph, infos, solver, incoming, null, false, incoming, outgoing, offset, start, end, true, false);
									fixedPoints.M(start);
									fixedPoints.M(end);
								}
								minimumGap = UpdateMinimumGap(infos, solver, incoming, outgoing, start, end, graph, offset, minimumGap);
							}
						}
						shift += ComputeChannelShift(graph, infos, channel, channelExtent, followingChannel, followingTop, solver, overlappingEdges, offset, minimumGap, fixedPoints, hasOverlaps);
						// Write-back follows the both-case pattern for nextChannel, with outgoing
						// bend points running from the node x to the edge end x.
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								double x = graph.YC(node);
								if (!solver.L(key))
								{
									graph.LN(node, x, channelCoordinate);
								}
								else
								{
									double y = solver.T(key);
									graph.LN(node, x, y);
									for (ABE edge = node.IE; edge != null; edge = edge.CE)
									{
										RY start = graph.YN(edge);
										if (start.S == x)
										{
											graph.WN(edge, new RY(start.S, y));
										}
										else
										{
											double edgeY = solver.R(edge);
											graph.WN(edge, new RY(start.S, double.IsNaN(edgeY) ? y : edgeY));
										}
									}
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY end = graph.ON(edge);
									if (end.S == x)
									{
										continue;
									}
									double edgeY = solver.R(edge);
									if (double.IsNaN(edgeY))
									{
										continue;
									}
									MBE points = GetPointList(edge);
									points.M(new QY.ZY(x, edgeY));
									points.M(new QY.ZY(end.S, edgeY));
									bounds.BE(new QU(Math.Min(end.S, x), Math.Max(end.S, x), edgeY));
								}
							}
							else
							{
								ABE incoming = node.IE;
								RY start = graph.YN(incoming);
								ABE outgoing = node.AE;
								RY end = graph.ON(outgoing);
								if (IsPolygonal(infos, incoming) && start.S != end.S)
								{
									continue;
								}
								graph.LN(node, start.S, channelCoordinate);
								if (start.S == end.S)
								{
									continue;
								}
								KKS.RKS variable = solver.F(incoming);
								double y = variable.V;
								if (double.IsNaN(y))
								{
									continue;
								}
								if (!variable.EE)
								{
									graph.WN(incoming, new RY(start.S, y));
									graph.GN(outgoing, new RY(end.S, y));
									bounds.BE(new QU(Math.Min(start.S, end.S), Math.Max(start.S, end.S), y));
								}
								else
								{
									MBE points = GetPointList(incoming);
									double newY;
									if (start.S < end.S)
									{
										points.M(new QY.ZY(start.S, y - (variable.CE - variable.K)));
										if (variable.CE != variable.NE)
										{
											points.M(new QY.ZY(variable.CE, y));
											points.M(new QY.ZY(variable.NE, y));
										}
										newY = y + (variable.F - variable.NE);
									}
									else
									{
										points.M(new QY.ZY(start.S, y - (variable.F - variable.NE)));
										if (variable.CE != variable.NE)
										{
											points.M(new QY.ZY(variable.NE, y));
											points.M(new QY.ZY(variable.CE, y));
										}
										newY = y + (variable.CE - variable.K);
									}
									graph.WN(incoming, new RY(end.S, newY));
									graph.GN(outgoing, new RY(end.S, newY));
									AddSegmentBounds(incoming, bounds);
								}
							}
						}
					}
					else if (closesGroup)
					{
						// Group closed only: keyed nodes gather upperLimit from edges entering at
						// the center x, bind outgoing entries to their key and group their
						// incoming ones; unkeyed nodes key their entry and polygonal check by the
						// outgoing edge.
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								RY nodeCenter = graph.WC(node);
								double upperLimit = double.MinValue;
								double upperBound = double.MinValue;
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									HVE startInfo = infos.T(edge.O);
									if (start.S == nodeCenter.T && IsRelevantNode(startInfo))
									{
										double limit = UpperBound(solver, startInfo, start.P);
										upperLimit = Math.Max(upperLimit, limit + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R);
										upperBound = Math.Max(upperLimit, limit);
									}
								}
								double lowerLimit = double.MaxValue;
								double lowerBound = double.MaxValue;
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY end = graph.ON(edge);
									fixedPoints.M(end);
									if (nodeCenter.T == end.S)
									{
										HVE endInfo = infos.T(edge.G);
										if (IsRelevantNode(endInfo))
										{
											double limit = LowerBound(solver, endInfo, end.P + offset);
											lowerLimit = Math.Min(lowerLimit, limit - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L);
											lowerBound = Math.Min(lowerBound, limit);
										}
									}
									else
									{
										KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, key, true, edge, edge, offset, nodeCenter, end, false, false);
										fixedPoints.M(nodeCenter);
										variable.O = Math.Max(variable.O, upperLimit);
										variable.H = Math.Max(variable.H, upperBound);
									}
								}
								object groupKey = new object();
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									fixedPoints.M(start);
									if (start.S != nodeCenter.T)
									{
										KKS.RKS variable = AddSegmentVariable(graph, infos, solver, edge, groupKey, true, edge, edge, offset, start, nodeCenter, true, false);
										fixedPoints.M(nodeCenter);
										variable.G = lowerLimit;
										variable.U = lowerBound;
									}
								}
							}
							else
							{
								ABE incoming = node.IE;
								RY start = graph.YN(incoming);
								ABE outgoing = node.AE;
								RY end = graph.ON(outgoing);
								if (start.S == end.S)
								{
									if (IsPolygonal(infos, incoming))
									{
										hasOverlaps = true;
									}
									else
									{
										fixedPoints.M(start);
									}
								}
								else if (IsPolygonal(infos, incoming))
								{
									overlappingEdges.M(incoming);
									hasOverlaps = true;
								}
								else
								{
									// Keyed by the outgoing edge, which the write-back below reads
									// through solver.F(outgoing).
									AddSegmentVariable(graph, infos, solver, outgoing, null, false, incoming, outgoing, offset, start, end, true, false);
									fixedPoints.M(start);
									fixedPoints.M(end);
								}
								minimumGap = UpdateMinimumGap(infos, solver, incoming, outgoing, start, end, graph, offset, minimumGap);
							}
						}
						shift += ComputeChannelShift(graph, infos, channel, channelExtent, followingChannel, followingTop, solver, overlappingEdges, offset, minimumGap, fixedPoints, hasOverlaps);
						// Write-back: keyed nodes put their key's y on outgoing edge ends;
						// incoming edges get bend points from the start x to the node x.
						for (QEE cell = nextChannel.Q.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (channelHelper.YS(node))
							{
								continue;
							}
							object key = GetNodeKey(node, infos);
							if (key != null)
							{
								double x = graph.YC(node);
								if (!solver.L(key))
								{
									graph.LN(node, x, channelCoordinate);
								}
								else
								{
									double y = solver.T(key);
									graph.LN(node, x, y);
									for (ABE edge = node.AE; edge != null; edge = edge.SE)
									{
										RY end = graph.ON(edge);
										if (end.S == x)
										{
											graph.GN(edge, new RY(end.S, y));
										}
										else
										{
											double edgeY = solver.R(edge);
											graph.GN(edge, new RY(end.S, double.IsNaN(edgeY) ? y : edgeY));
										}
									}
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY start = graph.YN(edge);
									if (start.S == x)
									{
										continue;
									}
									double edgeY = solver.R(edge);
									if (double.IsNaN(edgeY))
									{
										continue;
									}
									MBE points = GetPointList(edge);
									points.M(new QY.ZY(start.S, edgeY));
									points.M(new QY.ZY(x, edgeY));
									bounds.BE(new QU(Math.Min(start.S, x), Math.Max(start.S, x), edgeY));
								}
							}
							else
							{
								ABE outgoing = node.AE;
								RY end = graph.ON(outgoing);
								ABE incoming = node.IE;
								RY start = graph.YN(incoming);
								if (IsPolygonal(infos, outgoing) && start.S != end.S)
								{
									continue;
								}
								graph.LN(node, start.S, channelCoordinate);
								if (start.S == end.S)
								{
									continue;
								}
								KKS.RKS variable = solver.F(outgoing);
								double y = variable.V;
								if (double.IsNaN(y))
								{
									continue;
								}
								if (!variable.EE)
								{
									graph.WN(incoming, new RY(start.S, y));
									graph.GN(outgoing, new RY(end.S, y));
									bounds.BE(new QU(Math.Min(start.S, end.S), Math.Max(start.S, end.S), y));
								}
								else
								{
									MBE points = GetPointList(incoming);
									double newY;
									if (start.S < end.S)
									{
										points.M(new QY.ZY(start.S, y - (variable.CE - variable.K)));
										if (variable.CE != variable.NE)
										{
											points.M(new QY.ZY(variable.CE, y));
											points.M(new QY.ZY(variable.NE, y));
										}
										newY = y + (variable.F - variable.NE);
									}
									else
									{
										points.M(new QY.ZY(start.S, y - (variable.F - variable.NE)));
										if (variable.CE != variable.NE)
										{
											points.M(new QY.ZY(variable.NE, y));
											points.M(new QY.ZY(variable.CE, y));
										}
										newY = y + (variable.CE - variable.K);
									}
									graph.WN(incoming, new RY(end.S, newY));
									graph.GN(outgoing, new RY(end.S, newY));
									AddSegmentBounds(incoming, bounds);
								}
							}
						}
					}
					else
					{
						// No group channel: each edge leaving a node of this channel is one
						// segment, except at nodes without outgoing edges and at label start or
						// end nodes.
						for (QEE cell = channelNodes.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (node.AE == null)
							{
								continue;
							}
							GRE type = infos.T(node).SE;
							if (type == GRE.LabelStart || type == GRE.LabelEnd)
							{
								continue;
							}
							for (ABE edge = node.AE; edge != null; edge = edge.SE)
							{
								RY start = graph.YN(edge);
								RY end = graph.ON(edge);
								// Straight non-polygonal edges add a fixed point; polygonal ones
								// with differing x go to the overlap sweep; the rest get a segment
								// entry keyed by the edge.
								if (start.S == end.S)
								{
									if (IsPolygonal(infos, edge))
									{
										hasOverlaps = true;
									}
									else
									{
										fixedPoints.M(start);
									}
								}
								else if (IsPolygonal(infos, edge))
								{
									overlappingEdges.M(edge);
									hasOverlaps = true;
								}
								else
								{
									AddSegmentVariable(graph, infos, solver, edge, null, false, edge, edge, offset, start, end, true, false);
									fixedPoints.M(start);
									fixedPoints.M(end);
								}
								minimumGap = UpdateMinimumGap(infos, solver, edge, edge, start, end, graph, offset, minimumGap);
							}
						}
						shift += ComputeChannelShift(graph, infos, channel, channelExtent, followingChannel, followingTop, solver, overlappingEdges, offset, minimumGap, fixedPoints, hasOverlaps);
						for (QEE cell = channelNodes.LE; cell != null; cell = cell.T())
						{
							KSE node = (KSE)cell.K;
							if (node.AE == null)
							{
								continue;
							}
							GRE type = infos.T(node).SE;
							if (type == GRE.LabelStart || type == GRE.LabelEnd)
							{
								continue;
							}
							for (ABE edge = node.AE; edge != null; edge = edge.SE)
							{
								RY start = graph.YN(edge);
								RY end = graph.ON(edge);
								if (start.S == end.S)
								{
									continue;
								}
								// Polygonal edges got their points in ComputeChannelShift and only
								// add their segment bounds.
								if (!IsPolygonal(infos, edge))
								{
									MBE points = GetPointList(edge);
									// Without a fixed start the segment runs flat at the solver y;
									// a NaN y leaves the list empty.
									if (!IsFixedStart(infos, edge))
									{
										double y = solver.R(edge);
										if (!double.IsNaN(y))
										{
											points.M(new QY.ZY(start.S, y));
											points.M(new QY.ZY(end.S, y));
										}
									}
									else
									{
										KKS.RKS variable = solver.F(edge);
										if (!double.IsNaN(variable.V))
										{
											// With a fixed start the ends slope into the flat
											// part. When S() is not 1, start x 0, end x 100, V 50,
											// CE 30 and NE 70 give (0, 20), (30, 50), (70, 50),
											// (100, 80).
											if (variable.S() != 1)
											{
												points.M(new QY.ZY(start.S, variable.V - (variable.CE - start.S)));
												if (variable.CE != variable.NE)
												{
													points.M(new QY.ZY(variable.CE, variable.V));
													points.M(new QY.ZY(variable.NE, variable.V));
												}
												points.M(new QY.ZY(end.S, variable.V + (end.S - variable.NE)));
											}
											else
											{
												// Mirror for S() equal to 1, with NE and CE swapped
												// and the slopes measured the other way.
												points.M(new QY.ZY(start.S, variable.V - (start.S - variable.NE)));
												if (variable.CE != variable.NE)
												{
													points.M(new QY.ZY(variable.NE, variable.V));
													points.M(new QY.ZY(variable.CE, variable.V));
												}
												points.M(new QY.ZY(end.S, variable.V + (variable.CE - end.S)));
											}
										}
									}
								}
								// Every non-straight edge adds its points to the running bounds.
								AddSegmentBounds(edge, bounds);
							}
						}
					}

					// Active label slots are placed at their entry's solver value, or at
					// solver.PE() when that value is NaN.
					HG variables = solver.V();
					while (variables.I)
					{
						KKS.RKS variable = (KKS.RKS)variables.Z();
						HTS labelSlot = variable.BE;
						if (IsActive(labelSlot))
						{
							double position = double.IsNaN(variable.V) ? solver.PE() : variable.V;
							labelSlot.S(position);
						}
					}
					// Later channels move by the shift only when exact layering is off.
					if (!enforceExactLayering)
					{
						offset += shift;
					}
					// The following channel is finished with the new offset; the current channel
					// is finished next with offset 0.
					routingHelper.P(graph, solver, followingChannel, infos, true, offset);
					routingHelper.S(graph, bounds, followingChannel, infos, offset, nodeKeys);
					channelHelper.ES(solver, followingChannel, true, offset);
				}
				routingHelper.P(graph, solver, channel, infos, false, 0d);
				routingHelper.S(graph, bounds, channel, infos, 0d, nodeKeys);
				channelHelper.ES(solver, channel, false, 0d);
				index++;
			}
			// The partner map only lives for one routing run.
			segmentPartners = null;
		}

		/// <summary>
		/// Returns the larger of gap and the room one path from first to last needs, in the form
		/// required minus the x distance minus (lower minus upper). For required 30, x distance 10,
		/// lower 100 and upper 85 that gives 5. Paths whose target is not relevant, L or Z leave
		/// the gap unchanged.
		/// </summary>
		private double UpdateMinimumGap(GVE infos, KKS solver, ABE first, ABE last, RY start, RY end, FZE graph, double offset, double gap)
		{
			HVE sourceInfo = infos.T(first.O);
			HVE targetInfo = infos.T(last.G);
			if (!IsRelevantNode(targetInfo) && targetInfo.SE != GRE.L && targetInfo.SE != GRE.Z)
			{
				return gap;
			}
			// Without a descriptor the required amounts stay 0 and the polyline check at the end
			// is skipped.
			JRE descriptor = infos.L(first).Z;
			double endX = end.S;
			double lower = LowerBound(solver, targetInfo, end.P + offset);
			double firstLength = GetMinimumSegmentLength(infos, first, true);
			double lastLength = GetMinimumSegmentLength(infos, last, false);
			CJE targetInsets = CJE.Z(graph, last.G);
			CJE sourceInsets = CJE.Z(graph, first.O);
			double startX;
			double upper;
			// Relevant source: between two relevant nodes the larger segment length plus both
			// insets is required; toward a non-L target, the first length minus the last and minus
			// the distance from end y to BN plus CN of the target's node; toward an L target, the
			// first length plus the source inset.
			if (IsRelevantNode(sourceInfo))
			{
				startX = start.S;
				upper = UpperBound(solver, sourceInfo, start.P);
				double required = 0d;
				if (descriptor != null)
				{
					if (IsRelevantNode(targetInfo))
					{
						required = Math.Max(descriptor.Z, descriptor.Q);
						required += sourceInsets.R + targetInsets.L;
					}
					else if (targetInfo.SE != GRE.L)
					{
						KSE targetNode = targetInfo.Q;
						required = firstLength - lastLength - (graph.BN(targetNode) + graph.CN(targetNode) - end.P) + sourceInsets.R;
					}
					else
					{
						required = firstLength + sourceInsets.R;
					}
				}
				gap = Math.Max(gap, required - Math.Abs(startX - endX) - (lower - upper));
			}
			else if (sourceInfo.SE == GRE.L)
			{
				// L source: only the last length plus the target inset is required, and only
				// toward a relevant target with a descriptor.
				startX = start.S;
				upper = UpperBound(solver, sourceInfo, start.P);
				double required = 0d;
				if (IsRelevantNode(targetInfo) && descriptor != null)
				{
					required = lastLength + targetInsets.L;
				}
				gap = Math.Max(gap, required - Math.Abs(startX - endX) - (lower - upper));
			}
			else if (sourceInfo.SE == GRE.I)
			{
				startX = start.S;
				upper = UpperBound(solver, sourceInfo, start.P);
				double required = 0d;
				if (IsRelevantNode(targetInfo) && descriptor != null)
				{
					required = lastLength - firstLength - (start.P - graph.BN(sourceInfo.Q)) + targetInsets.L;
				}
				gap = Math.Max(gap, required - Math.Abs(startX - endX) - (lower - upper));
			}
			else
			{
				// Any other source: the partner edge registered for the original edge supplies
				// start x and the upper limit, provided both ends of the original are route nodes;
				// otherwise the gap is returned unchanged.
				ABE original = infos.L(first).Q;
				if (original == null || !AreRouteNodes(infos.T(original.O), infos.T(original.G)))
				{
					return gap;
				}
				ABE partner = (ABE)segmentPartners.Q(original);
				if (partner == null)
				{
					return gap;
				}
				RY partnerStart = ((FZE)partner.H).YN(partner);
				startX = partnerStart.S;
				upper = UpperBound(solver, infos.T(original.O), partnerStart.P);
			}
			// A positive polyline distance M, less what the ends already contribute, must also
			// fit.
			if (descriptor != null && descriptor.M > 0d)
			{
				double sourceExtension = SourceExtension(descriptor, sourceInfo, graph, first, infos, start);
				double targetExtension = TargetExtension(descriptor, targetInfo, graph, last, infos, end);
				double remaining = descriptor.M - sourceExtension - targetExtension;
				gap = Math.Max(gap, remaining - Math.Abs(startX - endX) - (lower - upper));
			}
			return gap;
		}

		private double SourceExtension(JRE descriptor, HVE info, FZE graph, ABE edge, GVE infos, RY point)
		{
			if (descriptor == null)
			{
				return 0d;
			}
			CJE insets = CJE.Z(graph, edge.O);
			double length = GetMinimumSegmentLength(infos, edge, true);
			if (info.SE == GRE.L)
			{
				KSE node = info.Q;
				// The L node's inset is chosen by whether that node's own J is below the info's J.
				double inset = infos.T(node).J < info.J ? insets.K : insets.T;
				return length + inset;
			}
			if (info.SE == GRE.I)
			{
				KSE node = info.Q;
				double distance = point.P - graph.BN(node);
				ABE nodeEdge = (ABE)info.G.K;
				double width = Math.Abs(graph.YN(nodeEdge).T - graph.ON(nodeEdge).T);
				return length * 2d + distance + insets.L * 2d + width;
			}
			return 0d;
		}

		/// <summary>
		/// Mirror of SourceExtension for L and Z targets, measuring from end y to BN plus CN of the
		/// node and using inset R.
		/// </summary>
		private double TargetExtension(JRE descriptor, HVE info, FZE graph, ABE edge, GVE infos, RY point)
		{
			if (descriptor == null)
			{
				return 0d;
			}
			CJE insets = CJE.Z(graph, edge.G);
			double length = GetMinimumSegmentLength(infos, edge, false);
			if (info.SE == GRE.L)
			{
				KSE node = info.Q;
				double inset = infos.T(node).J < info.J ? insets.K : insets.T;
				return length + inset;
			}
			if (info.SE == GRE.Z)
			{
				KSE node = info.Q;
				double distance = graph.BN(node) + graph.CN(node) - point.P;
				ABE nodeEdge = (ABE)info.G.K;
				double width = Math.Abs(graph.YN(nodeEdge).T - graph.ON(nodeEdge).T);
				return length * 2d + distance + insets.R * 2d + width;
			}
			return 0d;
		}

		/// <summary>
		/// For port nodes the value is raised to the O of the solver entry for the node's port,
		/// when one exists: value 50 and O 60 give 60. Other nodes return the value.
		/// </summary>
		private double UpperBound(KKS solver, HVE info, double value)
		{
			double result = value;
			if (IsPortNode(info))
			{
				IRS port = channelHelper.XS(info.O);
				KKS.RKS variable = solver.F(port);
				result = variable == null ? result : Math.Max(result, variable.O);
			}
			return result;
		}

		/// <summary>
		/// Mirror for lower limits: for port nodes the value is lowered to the port entry's G, so
		/// 50 and G 40 give 40.
		/// </summary>
		private double LowerBound(KKS solver, HVE info, double value)
		{
			double result = value;
			if (IsPortNode(info))
			{
				IRS port = channelHelper.XS(info.O);
				KKS.RKS variable = solver.F(port);
				result = variable == null ? value : Math.Min(value, variable.G);
			}
			return result;
		}

		/// <summary>
		/// Creates the solver entry for one segment spanning first to last between start x and end
		/// x. movable picks which descriptor test sets fixedSegment: IsMovable when true,
		/// IsFixedStart otherwise. A relevant source sets O to its limit plus first length and
		/// inset and H to the limit; a relevant target sets G and U the same way from the other
		/// side. Callers often adjust these afterwards.
		/// </summary>
		private KKS.RKS AddSegmentVariable(FZE graph, GVE infos, KKS solver, object key, object groupKey, bool movable, ABE first, ABE last, double offset, RY start, RY end, bool includeStart, bool includeEnd)
		{
			double distance = S(graph, infos, first);
			bool fixedSegment = movable ? IsMovable(infos, first) : IsFixedStart(infos, first);
			double cost = GetBendCost(infos, first);
			KKS.RKS variable;
			// A null group key uses the overload without one; callers pass a shared object to bind
			// several segments.
			if (groupKey == null)
			{
				variable = solver.S(key, additionalDistance, distance, start.S, includeStart, end.S, includeEnd, fixedSegment, cost);
			}
			else
			{
				variable = solver.S(key, groupKey, additionalDistance, distance, start.S, includeStart, end.S, includeEnd, fixedSegment, cost);
			}
			HVE sourceInfo = infos.T(first.O);
			if (IsRelevantNode(sourceInfo))
			{
				double limit = UpperBound(solver, sourceInfo, start.P);
				variable.O = limit + GetMinimumSegmentLength(infos, first, true) + CJE.Z(graph, first.O).R;
				variable.H = limit;
			}
			HVE targetInfo = infos.T(last.G);
			if (IsRelevantNode(targetInfo))
			{
				double limit = LowerBound(solver, targetInfo, end.P + offset);
				variable.G = limit - GetMinimumSegmentLength(infos, last, false) - CJE.Z(graph, last.G).L;
				variable.U = limit;
			}
			// A label slot is attached only to free single-edge segments where one end is a side
			// port and WTS.P holds for either end; the label node is the end opposite the side
			// port, the target when the source is one.
			if (allowLabelsOnHorizontalSegments && !fixedSegment && first == last)
			{
				KSE source = first.O;
				KSE target = first.G;
				if ((IsSidePort(source, infos) || IsSidePort(target, infos)) && (WTS.P(source) || WTS.P(target)))
				{
					bool sourceIsSide = IsSidePort(source, infos);
					KSE labelNode = sourceIsSide ? target : source;
					variable.BE = new HTS(labelNode, infos, start, end, sourceIsSide);
				}
			}
			return variable;
		}
		#endregion

		#region Edge descriptor values
		/// <summary>
		/// Side ports are nodes of type GRE.S.
		/// </summary>
		private static bool IsSidePort(KSE node, GVE infos)
		{
			return infos.T(node).SE == GRE.S;
		}

		/// <summary>
		/// The descriptor's W, or 0 without a descriptor or when descriptors are ignored.
		/// </summary>
		private double GetBendCost(GVE infos, ABE edge)
		{
			if (!descriptorsIgnored && infos.L(edge).Z != null)
			{
				return infos.L(edge).Z.W;
			}
			return 0d;
		}

		/// <summary>
		/// True only for edges whose descriptor style has V equal to XRE.P.
		/// </summary>
		private bool IsFixedStart(GVE infos, ABE edge)
		{
			if (descriptorsIgnored || infos == null || infos.L(edge).Z == null)
			{
				return false;
			}
			JAE style = infos.L(edge).Z.G;
			return style.V == XRE.P;
		}

		/// <summary>
		/// True for edges with a descriptor whose style F is not XRE.S; edges without one count as
		/// not movable.
		/// </summary>
		private bool IsMovable(GVE infos, ABE edge)
		{
			if (descriptorsIgnored || infos == null || infos.L(edge).Z == null)
			{
				return false;
			}
			JAE style = infos.L(edge).Z.G;
			return style.F != XRE.S;
		}

		/// <summary>
		/// The descriptor's D or, without one, minimumEdgeDistance; derived classes can override
		/// it.
		/// </summary>
		protected virtual double S(FZE graph, GVE infos, ABE edge)
		{
			JRE descriptor = infos.L(edge).Z;
			if (descriptor == null)
			{
				return minimumEdgeDistance;
			}
			return descriptor.D;
		}

		/// <summary>
		/// Checks in order: ignored descriptors give false; an edge touching a source or target
		/// group node is polygonal when group routing is polygonal or its style F is XRE.L; an edge
		/// without descriptor follows polygonalRoutingEnabled; otherwise its style V must be XRE.L.
		/// </summary>
		private bool IsPolygonal(GVE infos, ABE edge)
		{
			if (descriptorsIgnored)
			{
				return false;
			}
			JRE descriptor = infos.L(edge).Z;
			GRE sourceType = infos.T(edge.O).SE;
			if (sourceType == GRE.SourceGroup || sourceType == GRE.TargetGroup)
			{
				if (polygonalGroupRoutingEnabled)
				{
					return true;
				}
				return descriptor != null && descriptor.G.F == XRE.L;
			}
			GRE targetType = infos.T(edge.G).SE;
			if (targetType == GRE.SourceGroup || targetType == GRE.TargetGroup)
			{
				if (polygonalGroupRoutingEnabled)
				{
					return true;
				}
				return descriptor != null && descriptor.G.F == XRE.L;
			}
			if (descriptor == null)
			{
				return polygonalRoutingEnabled;
			}
			return descriptor.G.V == XRE.L;
		}

		/// <summary>
		/// atSource picks the first segment unless the edge info's EE flag is set, which swaps
		/// them: atSource true with EE true returns the last-segment length. Descriptor values Z
		/// and Q replace the defaults.
		/// </summary>
		private double GetMinimumSegmentLength(GVE infos, ABE edge, bool atSource)
		{
			UVE edgeInfo = infos.L(edge);
			JRE descriptor = edgeInfo.Z;
			bool firstSegment = atSource != edgeInfo.EE;
			if (descriptor == null)
			{
				return firstSegment ? minimumFirstSegmentLength : minimumLastSegmentLength;
			}
			return firstSegment ? descriptor.Z : descriptor.Q;
		}

		private double GetMinimumSlope(GVE infos, ABE edge)
		{
			JRE descriptor = infos.L(edge).Z;
			if (descriptor == null)
			{
				return minimumSlope;
			}
			return descriptor.J;
		}

		private double GetMinimumPolylineDistance(GVE infos, ABE edge)
		{
			JRE descriptor = infos.L(edge).Z;
			if (descriptor == null)
			{
				return minimumPolylineDistance;
			}
			return descriptor.M;
		}

		/// <summary>
		/// Returns the field for every channel pair; the parameters are not read.
		/// </summary>
		private double GetMaximumBonusDistance(FZE graph, GVE infos, XVE channel, XVE nextChannel)
		{
			return maximumBonusDistance;
		}

		private double GetMinimumLayerDistance(FZE graph, GVE infos, XVE channel, XVE nextChannel)
		{
			return minimumLayerDistance;
		}
		#endregion

		#region Channel shift
		/// <summary>
		/// Copies the S value of each point into an array in list order, keeping duplicates, and
		/// passes it to JVC.S before returning it.
		/// </summary>
		private static double[] SortedXCoordinates(MBE points)
		{
			double[] coordinates = new double[points.Count];
			int i = 0;
			JU cursor = points.JE();
			while (cursor.O)
			{
				coordinates[i++] = ((RY)cursor.SE).S;
				cursor.G();
			}
			JVC.S(coordinates);
			return coordinates;
		}

		/// <summary>
		/// A slot counts only when present and its V() holds.
		/// </summary>
		private static bool IsActive(HTS labelSlot)
		{
			return labelSlot != null && labelSlot.V();
		}

		/// <summary>
		/// Computes how far the following channel must move. Label slots are resolved first, then
		/// overlapping polygonal edges are laid out in clusters, then the solver result and the
		/// minimum gap, layer distance and slope demands are combined. The shift is applied to bend
		/// points, handed to the solver and channel helper, and used to place the current region.
		/// </summary>
		private double ComputeChannelShift(FZE graph, GVE infos, XVE channel, double channelExtent, XVE nextChannel, double nextTop, KKS solver, DBE overlappingEdges, double offset, double minimumGap, MBE fixedPoints, bool hasOverlaps)
		{
			double[] fixedCoordinates = SortedXCoordinates(fixedPoints);
			HG variables = solver.V();
			while (variables.I)
			{
				KKS.RKS variable = (KKS.RKS)variables.Z();
				HTS labelSlot = variable.BE;
				if (!IsActive(labelSlot))
				{
					continue;
				}
				if (hasOverlaps || !labelSlot.S(fixedCoordinates))
				{
					labelSlot.T();
				}
				else
				{
					variable.M = labelSlot.K();
					variable.D = labelSlot.I();
					WTS.P(labelSlot.R(), graph);
				}
			}
			// Counts the group channels skipped between the two channels: Z values 3 and 5 give 1,
			// adjacent channels 0. FollowSegment uses it to reach a segment's last edge.
			int segmentSpan = nextChannel.Z - channel.Z - 1;
			double minimumShift = 0d;
			double slopeShift = 0d;
			if (overlappingEdges.Count > 0)
			{
				solver.CE();
				solver.U();
				solver.F();
				// Each overlapping edge appears twice, keyed by its start x and by the end x of
				// its last segment.
				KeyedItem[] entries = new KeyedItem[overlappingEdges.Count * 2];
				for (int i = 0; i < overlappingEdges.Count; i++)
				{
					ABE edge = (ABE)overlappingEdges.NS(i);
					double startX = graph.YN(edge).S;
					double endX = graph.ON(FollowSegment(edge, segmentSpan)).S;
					entries[i * 2] = new KeyedItem(startX, edge);
					entries[i * 2 + 1] = new KeyedItem(endX, edge);
				}
				int count = overlappingEdges.Count * 2;
				int open = 0;
				DBE group = new IES(overlappingEdges.Count);
				// Entries are ordered by key. The sweep opens an edge at its first entry and
				// closes it at its second; when none stays open a cluster ends. For A over 0 to
				// 50, B 30 to 80 and C 100 to 120, the order 0A 30B 50A 80B 100C 120C gives
				// clusters A with B, then C.
				TLE.Z(entries, 0, count, (System.Collections.IComparer)null);
				// Tracks open edges by their U index, sized by graph.SS.
				HVC active = new HVC(graph.SS);
				int groupStart = 0;
				double startMinimum = double.MinValue;
				double endMaximum = double.MaxValue;
				for (int i = 0; i < count; i++)
				{
					ABE edge = (ABE)entries[i].P;
					if (!active.K(edge.U))
					{
						active.F(edge.U);
						open++;
						group.M(edge);
						ABE lastSegment = FollowSegment(edge, segmentSpan);
						// Per cluster, startMinimum is the highest required start y: start y for
						// non-route sources, start y plus first length and inset for route
						// sources, and in sketch mode the smaller of that and 0.4 times start y
						// plus nextTop.
						if (!IsRouteNode(infos.T(edge.O)))
						{
							startMinimum = Math.Max(startMinimum, graph.YN(edge).P);
						}
						else if (!fromSketchMode)
						{
							startMinimum = Math.Max(startMinimum, graph.YN(edge).P + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R);
						}
						else
						{
							double required = graph.YN(edge).P + GetMinimumSegmentLength(infos, edge, true) + CJE.Z(graph, edge.O).R;
							double share = (graph.YN(edge).P + nextTop) * 0.4;
							startMinimum = Math.Max(startMinimum, Math.Min(required, share));
						}
						// endMaximum mirrors this with the lowest allowed end y, shifted by
						// offset, using last length and target inset, and 0.6 times end y plus
						// channelExtent in sketch mode.
						if (!IsRouteNode(infos.T(lastSegment.G)))
						{
							endMaximum = Math.Min(endMaximum, graph.ON(lastSegment).P + offset);
						}
						else if (!fromSketchMode)
						{
							endMaximum = Math.Min(endMaximum, graph.ON(lastSegment).P + offset - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L);
						}
						else
						{
							double required = graph.ON(lastSegment).P + offset - GetMinimumSegmentLength(infos, edge, false) - CJE.Z(graph, edge.G).L;
							double share = (graph.ON(lastSegment).P + channelExtent) * 0.6;
							endMaximum = Math.Min(endMaximum, Math.Max(required, share));
						}
					}
					else
					{
						open--;
						if (open == 0)
						{
							double startKey = entries[groupStart].S;
							double endKey = entries[i].S;
							// The solver's limits for the cluster's x range fall back to
							// channelExtent and nextTop when NaN, then are clipped by the
							// cluster's end maximum and start minimum.
							double endLimit = solver.S(startKey, endKey, 0d);
							if (double.IsNaN(endLimit))
							{
								endLimit = channelExtent;
							}
							endLimit = Math.Min(endMaximum, endLimit);
							double startLimit = solver.P(startKey, endKey, 0d);
							if (double.IsNaN(startLimit))
							{
								startLimit = nextTop;
							}
							startLimit = Math.Max(startMinimum, startLimit);
							for (int k = 0; k < group.Count; k++)
							{
								ABE member = (ABE)group.NS(k);
								RY start = graph.YN(member);
								RY end = graph.ON(FollowSegment(member, segmentSpan));
								MBE points = GetPointList(member);
								// Each member gets a start point at least at its start y and an
								// end point at most at its shifted end y. Its height feeds the
								// shifts: width 100, slope 0.2 and height 12 ask for 8 by slope,
								// and polyline distance 10 asks for -2.
								double startY = startLimit > start.P ? startLimit : start.P;
								points.M(new QY.ZY(start.S, startY));
								double endY = endLimit < end.P + offset ? endLimit : end.P + offset;
								points.M(new QY.ZY(end.S, endY));
								double width = Math.Abs(start.S - end.S);
								double height = endY - startY;
								minimumShift = Math.Max(minimumShift, GetMinimumPolylineDistance(infos, member) - height);
								slopeShift = Math.Max(slopeShift, width * GetMinimumSlope(infos, member) - height);
							}
							// Cluster state is reset so the next cluster starts fresh.
							startMinimum = double.MinValue;
							endMaximum = double.MaxValue;
							group.Clear();
							groupStart = i + 1;
						}
						active.R(edge.U);
					}
				}
				solver.K();
			}
			else if (!fromSketchMode)
			{
				solver.SE();
			}
			else
			{
				solver.H();
			}
			// missing is what the gap between the channels lacks of the layer distance: layer
			// distance 20 and gap 12 give 8.
			double channelGap = nextTop - channelExtent;
			double layerDistance = GetMinimumLayerDistance(graph, infos, channel, nextChannel);
			double missing = layerDistance - channelGap;
			double shift = fromSketchMode ? solver.NE() : solver.K(layerDistance);
			if (!fromSketchMode)
			{
				// Outside sketch mode the shift is the largest of minimum gap, solver result,
				// missing, and minimum shift plus a bonus capped by maximumBonusDistance.
				// minimumShift 5 and slopeShift 40 give bonus 35 and 40 in all; slopeShift 200
				// gives a bonus capped at 150 and 155.
				double bonus = slopeShift - minimumShift;
				bonus = Math.Min(GetMaximumBonusDistance(graph, infos, channel, nextChannel), bonus);
				shift = Math.Max(Math.Max(Math.Max(minimumGap, shift), missing), Math.Max(minimumShift, minimumShift + bonus));
			}
			// With no group channel between, only each overlapping edge's last point moves by the
			// shift.
			if (segmentSpan == 0)
			{
				if (shift != 0d)
				{
					for (int i = 0; i < overlappingEdges.Count; i++)
					{
						((QY.ZY)GetPointList((ABE)overlappingEdges.NS(i)).CE).P += shift;
					}
				}
			}
			else if (segmentSpan == 2)
			{
				// With two group channels between, the edge's points are dropped and its two bend
				// nodes are placed at the first point and at the last point moved by the shift;
				// the joined edge ends are passed RY.L.
				for (int i = 0; i < overlappingEdges.Count; i++)
				{
					ABE edge = (ABE)overlappingEdges.NS(i);
					MBE points = GetPointList(edge);
					QY.ZY firstPoint = (QY.ZY)points.W;
					QY.ZY lastPoint = (QY.ZY)points.CE;
					points.Clear();
					KSE firstBend = edge.G;
					ABE middle = firstBend.AE;
					KSE secondBend = middle.G;
					ABE lastEdge = secondBend.AE;
					graph.UN(edge, RY.L);
					graph.HN(middle, RY.L);
					graph.UN(middle, RY.L);
					graph.HN(lastEdge, RY.L);
					graph.LN(firstBend, firstPoint.S, firstPoint.P);
					graph.LN(secondBend, lastPoint.S, lastPoint.P + shift);
				}
			}
			else if (segmentSpan == 1)
			{
				// With one group channel between, the last point moves by the shift and the single
				// bend node is placed there.
				for (int i = 0; i < overlappingEdges.Count; i++)
				{
					ABE edge = (ABE)overlappingEdges.NS(i);
					MBE points = GetPointList(edge);
					QY.ZY lastPoint = (QY.ZY)points.CE;
					lastPoint.P += shift;
					KSE bend = edge.G;
					ABE next = bend.AE;
					graph.UN(edge, RY.L);
					graph.HN(next, RY.L);
					graph.LN(bend, lastPoint.S, lastPoint.P);
				}
			}
			if (shift != 0d)
			{
				solver.R(shift);
			}
			// The channel helper may change the shift before it is returned.
			shift = channelHelper.GS(solver, layerDistance, shift);
			// With a new region, the previous one ends half the gap before the solver's region
			// value and the new one starts half the gap after it, with regions between packed into
			// the gap. Previous BE 0, value 120 and gap 20 give previous O 110 and new BE 130.
			if (currentRegion != null)
			{
				double position = solver.R(currentRegion);
				double gapWidth = WidthOfRegionsBetween(previousRegion, currentRegion, graph);
				previousRegion.O = position - gapWidth * 0.5 - previousRegion.BE;
				PlaceRegionsBetween(previousRegion, currentRegion, graph);
				currentRegion.BE = position + gapWidth * 0.5;
				previousRegion = currentRegion;
			}
			return shift;
		}

		/// <summary>
		/// Walks from edge to the last edge of its segment by taking the target's AE once or twice;
		/// any other step count returns the edge itself.
		/// </summary>
		private static ABE FollowSegment(ABE edge, int steps)
		{
			switch (steps)
			{
				case 1:
					return edge.G.AE;
				case 2:
					return edge.G.AE.G.AE;
				default:
					return edge;
			}
		}
		#endregion

		#region Node types
		/// <summary>
		/// Route nodes have the default type or K; port nodes have type U; relevant nodes are
		/// either.
		/// </summary>
		private static bool IsRouteNode(HVE info)
		{
			return info.SE == default(GRE) || info.SE == GRE.K;
		}

		private static bool AreRouteNodes(HVE first, HVE second)
		{
			return IsRouteNode(first) && IsRouteNode(second);
		}

		private static bool IsPortNode(HVE info)
		{
			return info.SE == GRE.U;
		}

		private static bool IsRelevantNode(HVE info)
		{
			return IsRouteNode(info) || IsPortNode(info);
		}

		/// <summary>
		/// Nodes with KE equal to 2 never have a key; others return their info's U, which may be
		/// null.
		/// </summary>
		private static object GetNodeKey(KSE node, GVE infos)
		{
			if (node.KE != 2)
			{
				return infos.T(node).U;
			}
			return null;
		}
		#endregion

		#region Segment points
		/// <summary>
		/// Creates an edge's point list on first use; segmentPoints must exist, which holds only
		/// during VE.
		/// </summary>
		private MBE GetPointList(ABE edge)
		{
			MBE points = (MBE)segmentPoints.M(edge);
			if (points == null)
			{
				points = new MBE();
				segmentPoints.D(edge, points);
			}
			return points;
		}

		/// <summary>
		/// Adds each pair of consecutive points with differing F to bounds, the smaller F first: F
		/// 80 then 20 is passed as 20, 80 with the V values in the same order.
		/// </summary>
		private void AddSegmentBounds(ABE edge, QU bounds)
		{
			MBE points = GetPointList(edge);
			if (points == null)
			{
				return;
			}
			QY previous = null;
			HG cursor = points.HE();
			while (cursor.I)
			{
				QY current = (QY)cursor.Z();
				if (previous != null && previous.F != current.F)
				{
					if (previous.F < current.F)
					{
						bounds.BE(new QU(previous.F, current.F, previous.V, current.V));
					}
					else
					{
						bounds.BE(new QU(current.F, previous.F, current.V, previous.V));
					}
				}
				previous = current;
			}
		}

		/// <summary>
		/// Adds one node to the bounds: upper selects the top side with EE and K calls, otherwise
		/// the bottom side with BE and F calls. Corner nodes add the span toward their partner
		/// node; other nodes add their padded box edge, their outline and bands for edges meeting
		/// them outside the box.
		/// </summary>
		private void AddNodeBounds(FZE graph, GVE infos, QU bounds, KSE node, FQE box, double offset, bool upper)
		{
			HVE info = infos.T(node);
			GRE type = info.SE;
			if (type == GRE.SourceCorner || type == GRE.TargetCorner)
			{
				JRE descriptor = infos.L(info.Z).Z;
				KSE other = info.Q;
				RY center = graph.WC(node);
				double otherX = graph.YC(other);
				JAE style = descriptor.G;
				bool slanted;
				if (type == GRE.TargetCorner && style.I == XRE.P)
				{
					slanted = true;
				}
				else if (type == GRE.SourceCorner)
				{
					slanted = style.V == XRE.P;
				}
				else
				{
					slanted = false;
				}
				if (slanted)
				{
					// The slanted span also gets a Z call over diagonal in x and y from the
					// center, with sign 1 or -1 chosen by side and by where the partner lies.
					double diagonal = descriptor.W / SQRT2;
					if (upper)
					{
						if (otherX > center.S)
						{
							QU segment = new QU(center.S, otherX, center.P + offset);
							segment.Z(center.S, center.S + diagonal, center.P + offset - diagonal, 1d);
							bounds.EE(segment);
						}
						else
						{
							QU segment = new QU(otherX, center.S, center.P + offset);
							segment.Z(center.S - diagonal, center.S, center.P + offset, -1d);
							bounds.EE(segment);
						}
					}
					else
					{
						if (otherX > center.S)
						{
							QU segment = new QU(center.S, otherX, center.P + offset);
							segment.Z(center.S, center.S + diagonal, center.P + offset + diagonal, -1d);
							bounds.BE(segment);
						}
						else
						{
							QU segment = new QU(otherX, center.S, center.P + offset);
							segment.Z(center.S - diagonal, center.S, center.P + offset, 1d);
							bounds.BE(segment);
						}
					}
				}
				else if (upper)
				{
					// Straight corners cover center x to partner x with the right end widened by
					// 1: center 50 and partner 20 give 20 to 51.
					if (otherX > center.S)
					{
						bounds.K(center.S, otherX + 1d, center.P + offset);
					}
					else
					{
						bounds.K(otherX, center.S + 1d, center.P + offset);
					}
				}
				else
				{
					if (otherX > center.S)
					{
						bounds.F(center.S, otherX + 1d, center.P + offset);
					}
					else
					{
						bounds.F(otherX, center.S + 1d, center.P + offset);
					}
				}
				return;
			}
			double distance = this.T();
			// The routing helper adds its own bounds before the box.
			routingHelper.S(graph, infos, bounds, node, box, info, offset, upper);
			CJE insets = CJE.Z(graph, node);
			if (upper)
			{
				// Top span: box x minus padding and inset T to box right plus padding and inset K,
				// at the shifted top less inset L. Box x 100, width 40, padding 10 and no insets
				// give 90 to 150.
				bounds.K(box.R - distance - insets.T, box.R + box.F + distance + insets.K, offset + box.K - insets.L);
				// The outline at index 0 is passed the box x and shifted top before merging and
				// the negated values in reverse order after it.
				QU outline = info.BE(0);
				if (outline != null)
				{
					outline.M(box.R);
					outline.Q(box.K + offset);
					bounds.EE(outline);
					outline.Q(-(box.K + offset));
					outline.M(-box.R);
				}
				// Incoming edges whose end x lies outside the padded span add a band of twice the
				// padding around that x.
				for (ABE edge = node.IE; edge != null; edge = edge.CE)
				{
					RY end = graph.ON(edge);
					if (end.S < box.R - distance - insets.T || end.S > box.R + box.F + distance + insets.K)
					{
						bounds.K(end.S - distance, end.S + distance, offset + box.K);
					}
				}
			}
			else
			{
				// Bottom side mirrors the top with index 2, inset R below the box and outgoing
				// edge starts.
				bounds.F(box.R - distance - insets.T, box.R + box.F + distance + insets.K, offset + box.K + box.V + insets.R);
				QU outline = info.BE(2);
				if (outline != null)
				{
					outline.M(box.R);
					outline.Q(box.K + offset);
					bounds.BE(outline);
					outline.Q(-(box.K + offset));
					outline.M(-box.R);
				}
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					RY start = graph.YN(edge);
					if (start.S < box.R - distance - insets.T || start.S > box.R + box.F + distance + insets.K)
					{
						bounds.F(start.S - distance, start.S + distance, offset + box.K + box.V);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Maps side values 4, 1, 2 and 8 to 1, 0, 2 and 3; any other value, such as 3, returns
		/// defaultValue.
		/// </summary>
		internal static int S(sbyte side, int defaultValue)
		{
			switch (side)
			{
				case 4:
					return 1;
				case 1:
					return 0;
				case 2:
					return 2;
				case 8:
					return 3;
				default:
					return defaultValue;
			}
		}

		/// <summary>
		/// Null ends give defaultValue; otherwise end.J is cast to sbyte and mapped as above.
		/// </summary>
		internal static int S(RHE end, int defaultValue)
		{
			if (end == null)
			{
				return defaultValue;
			}
			return HLS.S((sbyte)end.J, defaultValue);
		}

		#region Inner classes
		/// <summary>
		/// A small helper class for pairing values with a numerical key.
		/// </summary>
		internal sealed class KeyedItem : System.IComparable
		{
			/// <summary>
			/// Key compared by CompareTo.
			/// </summary>
			internal double S;
			/// <summary>
			/// Payload; ComputeChannelShift stores edges here.
			/// </summary>
			internal object P;

			internal KeyedItem(double key, object value)
			{
				this.S = key;
				this.P = value;
			}

			/// <summary>
			/// Orders by key through TLE.I, so ComputeChannelShift can sort its entries without
			/// passing a comparer.
			/// </summary>
			public int CompareTo(object obj)
			{
				return TLE.I(S, ((KeyedItem)obj).S);
			}
		}

		/// <summary>
		/// Orders the edges at a node by the coordinate of their end at that node, in descending order.
		/// </summary>
		private class LevelComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Must be an end node of every edge compared; ME sets it for each node before sorting.
			/// </summary>
			internal KSE Node;
			private readonly FZE graph;

			public LevelComparer(FZE graph)
			{
				this.graph = graph;
			}

			/// <summary>
			/// Reads the P value of the edge end at Node, through DN for the source end and JN for
			/// the target end; an edge not touching Node throws InvalidOperationException. Equal
			/// values compare as 0.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				ABE first = (ABE)o1;
				ABE second = (ABE)o2;
				double firstValue;
				double secondValue;
				if ((object)first.O == (object)Node)
				{
					firstValue = graph.DN(first).P;
				}
				else if ((object)first.G == (object)Node)
				{
					firstValue = graph.JN(first).P;
				}
				else
				{
					throw new InvalidOperationException();
				}
				if ((object)second.O == (object)Node)
				{
					secondValue = graph.DN(second).P;
				}
				else if ((object)second.G == (object)Node)
				{
					secondValue = graph.JN(second).P;
				}
				else
				{
					throw new InvalidOperationException();
				}
				if (firstValue > secondValue)
				{
					return -1;
				}
				if (firstValue < secondValue)
				{
					return 1;
				}
				return 0;
			}
		}
		#endregion
	}
}
