/*
 * Assigns port positions along node sides and sets the vertical spacing between layers of a
 * layered graph drawing. In the constructor, the graph's port-constraint data under VHE.S and
 * VHE.P is copied into working maps; Dispose puts the originals back. The public stage methods
 * take and return a layer count or layer array so they can be chained, and they share work with
 * the SVS in sameLayerRouter, the NVS in loopRouter and the BLS in groupHandler. PreparePlacement
 * builds PortSides for each node and the layerInfos list, and inserts dummy nodes for edges sorted
 * into corner slots. AssignCoordinates shifts layers by an accumulated offset, gathers bends per
 * edge and writes them at the end. PlaceLayers reads state that AssignPortSlots leaves behind, so
 * PreparePlacement must run first.
 */
using System;
using System.Collections;

namespace A
{
	internal class LLS
	{
		private FZE graph;
		private IEE layerMap;
		private IEE dummyEdgeMap;
		/// <summary>
		/// Read with M in CreateGroupLayers to decide whether an edge's source and target group
		/// values are swapped.
		/// </summary>
		private XBE reversedEdgeMap;
		private IEE auxNodeMap;
		private OBE auxNodeProvider;
		private XBE auxEdgeMap;
		private OBE auxEdgeProvider;
		/// <summary>
		/// Set in the constructor when the graph holds data under VHE.S or VHE.P; when false,
		/// ResetPorts, ReverseEdges and InheritDummyPortConstraints take their short paths.
		/// </summary>
		private bool hasPortConstraints;
		/// <summary>
		/// Set when the graph holds data under VHE.L or VHE.T; only then are groupHandler and the
		/// two group maps created.
		/// </summary>
		private bool hasEdgeGroups;
		/// <summary>
		/// One LayerInfo per layer, in layer order, built by AssignPortSlots and read by
		/// PlaceLayers, which removes group layers from it as it consumes them.
		/// </summary>
		private MBE layerInfos;
		private bool channelRouting;
		private SVS sameLayerRouter;
		private NVS loopRouter;
		private BLS groupHandler;
		/// <summary>
		/// The four extension maps exist only between CreateExtensionMaps and DisposeExtensionMaps,
		/// and SetNodeExtensions skips any that are null. Left and right are also registered on the
		/// graph under HPE.S and HPE.P; top and bottom are read back only by PlaceLayers.
		/// </summary>
		private IEE leftExtensionMap;
		private IEE rightExtensionMap;
		private IEE topExtensionMap;
		private IEE bottomExtensionMap;
		/// <summary>
		/// Keys are the dummy nodes AssignPortSlots inserts into a layer and values are the node
		/// each belongs to. A node with an entry is skipped both when slots are built and when
		/// PlaceLayers routes.
		/// </summary>
		private IEE dummyOwnerMap;
		/// <summary>
		/// Whatever the graph held under VHE.S and VHE.P before CopyPortConstraints replaced it;
		/// RestorePortConstraints registers these again.
		/// </summary>
		private OBE originalSourcePorts;
		private OBE originalTargetPorts;
		/// <summary>
		/// Working copies of the constraints, registered on the graph in place of the originals.
		/// They stay null when the graph has neither constraints nor groups, and the constraint
		/// getters then fall back to the static defaults.
		/// </summary>
		private XBE sourcePortMap;
		private XBE targetPortMap;
		/// <summary>
		/// Created at the start of PlaceLayers and cleared at its end; holds one bend list per
		/// edge, filled through GetBends.
		/// </summary>
		private IVC bendMap;
		private XBE sourceGroupMap;
		private XBE targetGroupMap;
		private IEE nodeTypeMap;
		/// <summary>
		/// Holds the PortSides built for each node without a dummyEdgeMap entry; PlaceLayers tells
		/// the two kinds of node apart by whether an entry exists.
		/// </summary>
		private IEE sidesMap;
		/// <summary>
		/// End points saved when AssignPortSlots moves an edge end onto a dummy; the Route methods
		/// put them back for ends whose constraint has D set.
		/// </summary>
		private XBE savedSourcePoints;
		private XBE savedTargetPoints;
		private MBE items;
		private bool assignFreePortSides;
		/// <summary>
		/// Drives the slot extent limits, the clearance next to VPE.W layers and the space added
		/// below the last layer.
		/// </summary>
		private double minimumFirstSegmentLength;
		private double minimumLayerDistance;
		/// <summary>
		/// When true, the out-edges of one group node go into the channel under a shared key; when
		/// false each is added alone.
		/// </summary>
		private bool joinGroupedSegments = true;
		private double edgeDistance = 20d;
		/// <summary>
		/// Fraction of one spacing left free at each end of a node side; see GetSpacing.
		/// </summary>
		private double portBorderRatio = 0.5;
		private bool portRouterOption = true;

		/// <summary>
		/// Shared by all instances as the loop and same-layer sides of nodes that have none; its
		/// slots hold no edges, so they add zero to the port counts.
		/// </summary>
		private static PortSides noSides = new PortSides(0d, 0d, 0d, 0d);
		/// <summary>
		/// Returned by the getters when the working maps were never created, so every edge then has
		/// a DME.South source constraint and a DME.North target constraint.
		/// </summary>
		private static readonly RHE DefaultSourceConstraint = RHE.PE(DME.South);
		private static readonly RHE DefaultTargetConstraint = RHE.PE(DME.North);

		public LLS(FZE graph, IEE layerMap, IEE dummyEdgeMap, XBE reversedEdgeMap, MBE items)
		{
			this.graph = graph;
			this.items = items;
			this.layerMap = layerMap;
			this.dummyEdgeMap = dummyEdgeMap;
			this.reversedEdgeMap = reversedEdgeMap;
			nodeTypeMap = VPE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			hasPortConstraints = graph.RE(VHE.S) != null || graph.RE(VHE.P) != null;
			hasEdgeGroups = graph.RE(VHE.L) != null || graph.RE(VHE.T) != null;
			// Must come before the BLS and SVS constructors below, because both receive
			// sourcePortMap and targetPortMap, which stay null until CopyPortConstraints runs.
			if (hasPortConstraints || hasEdgeGroups)
			{
				CopyPortConstraints();
			}
			if (hasEdgeGroups)
			{
				sourceGroupMap = graph.BC();
				targetGroupMap = graph.BC();
				groupHandler = new BLS(graph, layerMap, items, dummyEdgeMap, sourceGroupMap, targetGroupMap, sourcePortMap, targetPortMap);
			}
			sameLayerRouter = new SVS(graph, nodeTypeMap, layerMap, items, dummyEdgeMap, reversedEdgeMap, sourcePortMap, targetPortMap);
			// Pushes the field's default of true; the PortRouterOption setter keeps the router in
			// step after that.
			sameLayerRouter.S(portRouterOption);
			loopRouter = new NVS(graph, this);
		}

		public virtual bool AssignFreePortSides
		{
			set
			{
				assignFreePortSides = value;
			}
		}

		/// <summary>
		/// Forwarded so sameLayerRouter always holds the same value as this field.
		/// </summary>
		public virtual bool PortRouterOption
		{
			set
			{
				portRouterOption = value;
				sameLayerRouter.S(value);
			}
		}

		/// <summary>
		/// Keeps the four auxiliary maps and providers and forwards them to groupHandler and
		/// sameLayerRouter when those exist; without edge groups only the router receives them.
		/// </summary>
		public virtual void SetAuxiliaryData(IEE nodeMap, OBE nodeProvider, XBE edgeMap, OBE edgeProvider)
		{
			auxNodeMap = nodeMap;
			auxEdgeMap = edgeMap;
			auxNodeProvider = nodeProvider;
			auxEdgeProvider = edgeProvider;
			if (groupHandler != null)
			{
				groupHandler.S(nodeMap, nodeProvider, edgeMap, edgeProvider);
			}
			if (sameLayerRouter != null)
			{
				sameLayerRouter.S(nodeMap, nodeProvider, edgeMap, edgeProvider);
			}
		}

		public virtual double PortBorderRatio
		{
			set
			{
				portBorderRatio = value;
			}
		}

		/// <summary>
		/// The setter forwards to both routers; the same value serves as the track distance in
		/// PlaceLayers and as the extent step of port slots.
		/// </summary>
		public virtual double EdgeDistance
		{
			get
			{
				return edgeDistance;
			}
			set
			{
				edgeDistance = value;
				sameLayerRouter.P(value);
				loopRouter.P(value);
			}
		}

		public virtual bool ChannelRouting
		{
			get
			{
				return channelRouting;
			}
			set
			{
				channelRouting = value;
			}
		}

		/// <summary>
		/// Without constraints the whole graph goes to EJE.TE. Otherwise RY.L is passed to HN or UN
		/// only for ends whose constraint is missing or has D unset, so ends with a D-set
		/// constraint keep their points.
		/// </summary>
		public virtual void ResetPorts()
		{
			if (!hasPortConstraints)
			{
				EJE.TE(graph);
			}
			else
			{
				for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
				{
					ABE edge = cursor.PE;
					RHE sourceConstraint = GetSourcePortConstraint(edge);
					if (sourceConstraint == null || !sourceConstraint.D)
					{
						graph.HN(edge, RY.L);
					}
					RHE targetConstraint = GetTargetPortConstraint(edge);
					if (targetConstraint == null || !targetConstraint.D)
					{
						graph.UN(edge, RY.L);
					}
				}
			}
			loopRouter.P();
		}

		/// <summary>
		/// Only with port constraints: for each edge in reversedEdges the two end points are
		/// exchanged, and each working constraint is refilled from the opposite original map. An
		/// edge whose original source constraint was South thus carries South as its target
		/// constraint. The layer count is returned unchanged.
		/// </summary>
		public virtual int ReverseEdges(int layerCount, UBE reversedEdges)
		{
			if (hasPortConstraints)
			{
				for (QEE cell = reversedEdges.LE; cell != null; cell = cell.T())
				{
					ABE edge = (ABE)cell.K;
					// The DN value is held in a local because HN runs before UN needs it.
					RY sourcePoint = graph.DN(edge);
					graph.HN(edge, graph.JN(edge));
					graph.UN(edge, sourcePoint);
					if (sourcePortMap != null && targetPortMap != null)
					{
						// Values come from the original maps, not the working ones, so a second
						// call gives the same result instead of swapping them back.
						sourcePortMap.H(edge, originalTargetPorts != null ? originalTargetPorts.Q(edge) : null);
						targetPortMap.H(edge, originalSourcePorts != null ? originalSourcePorts.Q(edge) : null);
					}
				}
			}
			sameLayerRouter.S();
			return layerCount;
		}

		/// <summary>
		/// Returns the count unchanged without edge groups; otherwise returns the length
		/// CreateGroupLayers reports after groupHandler.S has worked on the layer list.
		/// </summary>
		public virtual int AssignGroupLayers(int layerCount)
		{
			if (groupHandler != null)
			{
				layerCount = CreateGroupLayers(layerCount);
			}
			return layerCount;
		}

		/// <summary>
		/// Fills in constraints on edges next to dummy nodes; see InheritDummyPortConstraints.
		/// </summary>
		public virtual int PropagatePortConstraints(int layerCount)
		{
			InheritDummyPortConstraints();
			return layerCount;
		}

		/// <summary>
		/// The count comes back from sameLayerRouter.S and may differ from the input.
		/// </summary>
		public virtual int UpdateLayerCount(int layerCount)
		{
			layerCount = sameLayerRouter.S(layerCount);
			return layerCount;
		}

		/// <summary>
		/// The array is wrapped in an MBE so the routers work on a list; the result is sized from
		/// list.Count, so its length can differ from the input.
		/// </summary>
		public virtual VSE[] ProcessSequencedLayers(VSE[] layers)
		{
			MBE list = new MBE((object[])layers);
			sameLayerRouter.L(list);
			loopRouter.L();
			loopRouter.T();
			loopRouter.P();
			return (VSE[])list.GE((System.Array)new VSE[list.Count]);
		}

		/// <summary>
		/// Order matters here. Constraints are inherited first so edges at dummies present by now
		/// carry them. The routers and groupHandler see the list next. The extension maps must
		/// exist before AssignPortSlots, because SetNodeExtensions writes only into non-null maps.
		/// </summary>
		public virtual VSE[] PreparePlacement(VSE[] layers)
		{
			MBE list = new MBE((object[])layers);
			InheritDummyPortConstraints();
			sameLayerRouter.P(list);
			if (groupHandler != null)
			{
				groupHandler.P(list);
			}
			CreateExtensionMaps();
			AssignPortSlots(list);
			return (VSE[])list.GE((System.Array)new VSE[list.Count]);
		}

		public virtual VSE[] ProcessPlacedLayers(VSE[] layers)
		{
			return layers;
		}

		/// <summary>
		/// Works from layerInfos and the maps AssignPortSlots filled, so PreparePlacement must have
		/// run; the extension maps are released only after PlaceLayers has read them.
		/// </summary>
		public virtual void AssignCoordinates(VSE[] layers)
		{
			PlaceLayers();
			DisposeExtensionMaps();
		}

		public virtual void Cleanup()
		{
		}

		/// <summary>
		/// Runs groupHandler.R only when groupHandler exists and its T() reports true.
		/// </summary>
		public virtual void RestoreGroups()
		{
			if (groupHandler != null && groupHandler.T())
			{
				groupHandler.R();
			}
		}

		/// <summary>
		/// Releases helpers and maps while graph is still set, so RestorePortConstraints can put
		/// the original VHE.S and VHE.P data back; graph is cleared near the end.
		/// </summary>
		public virtual void Dispose()
		{
			if (sameLayerRouter != null)
			{
				sameLayerRouter.L();
				sameLayerRouter = null;
			}
			if (loopRouter != null)
			{
				loopRouter.S();
				loopRouter = null;
			}
			if (groupHandler != null)
			{
				groupHandler.S();
				graph.SC(sourceGroupMap);
				graph.SC(targetGroupMap);
				sourceGroupMap = targetGroupMap = null;
				groupHandler = null;
			}
			if (dummyOwnerMap != null)
			{
				graph.EC(dummyOwnerMap);
				dummyOwnerMap = null;
			}
			RestorePortConstraints();
			layerMap = null;
			items = null;
			sidesMap = null;
			dummyOwnerMap = null;
			savedSourcePoints = null;
			savedTargetPoints = null;
			layerInfos = null;
			graph = null;
			nodeTypeMap = null;
			auxEdgeMap = null;
			auxEdgeProvider = null;
			auxNodeMap = null;
			auxNodeProvider = null;
		}

		/// <summary>
		/// Fills sourceGroupMap and targetGroupMap from the graph's VHE.L and VHE.T data, then
		/// builds one VSE per layer from layerMap and hands the list to groupHandler.S. The
		/// returned count is the list length afterwards.
		/// </summary>
		private int CreateGroupLayers(int layerCount)
		{
			OBE sourceGroups = graph.RE(VHE.L);
			OBE targetGroups = graph.RE(VHE.T);
			for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				// For an edge in reversedEdgeMap the original source group is stored as its target
				// group and vice versa, matching how ReverseEdges swaps port constraints.
				if (reversedEdgeMap.M(edge))
				{
					if (sourceGroups != null)
					{
						targetGroupMap.H(edge, sourceGroups.Q(edge));
					}
					if (targetGroups != null)
					{
						sourceGroupMap.H(edge, targetGroups.Q(edge));
					}
				}
				else
				{
					if (sourceGroups != null)
					{
						sourceGroupMap.H(edge, sourceGroups.Q(edge));
					}
					if (targetGroups != null)
					{
						targetGroupMap.H(edge, targetGroups.Q(edge));
					}
				}
			}
			VSE[] layers = new VSE[layerCount];
			for (int i = layers.Length - 1; i >= 0; i--)
			{
				layers[i] = new VSE();
			}
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				// layerMap.J must give an index from 0 to layerCount - 1 for every node, or the
				// array access throws.
				layers[layerMap.J(node)].M(node);
			}
			if (groupHandler == null)
			{
				return layers.Length;
			}
			MBE list = new MBE((object[])layers);
			groupHandler.S(list);
			return list.Count;
		}

		/// <summary>
		/// Creates the working maps if absent, keeps what the graph held under VHE.S and VHE.P,
		/// registers the working maps under those keys and copies each edge's values across. With
		/// edge groups but no constraints the originals are null and no values are copied, so the
		/// getters no longer return the defaults.
		/// </summary>
		private void CopyPortConstraints()
		{
			if (sourcePortMap == null)
			{
				sourcePortMap = graph.BC();
			}
			if (targetPortMap == null)
			{
				targetPortMap = graph.BC();
			}
			originalSourcePorts = graph.RE(VHE.S);
			originalTargetPorts = graph.RE(VHE.P);
			graph.LC(VHE.S, sourcePortMap);
			graph.LC(VHE.P, targetPortMap);
			if (originalSourcePorts != null || originalTargetPorts != null)
			{
				for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
				{
					ABE edge = cursor.PE;
					if (originalSourcePorts != null)
					{
						sourcePortMap.H(edge, originalSourcePorts.Q(edge));
					}
					if (originalTargetPorts != null)
					{
						targetPortMap.H(edge, originalTargetPorts.Q(edge));
					}
				}
			}
		}

		internal virtual XBE GetSourcePortMap()
		{
			return sourcePortMap;
		}

		internal virtual XBE GetTargetPortMap()
		{
			return targetPortMap;
		}

		/// <summary>
		/// Undoes CopyPortConstraints: TC is called for each key, the original data is registered
		/// again if there was any, and the working maps go back to the graph through SC.
		/// </summary>
		private void RestorePortConstraints()
		{
			graph.TC(VHE.S);
			if (originalSourcePorts != null)
			{
				graph.LC(VHE.S, originalSourcePorts);
				originalSourcePorts = null;
			}
			graph.TC(VHE.P);
			if (originalTargetPorts != null)
			{
				graph.LC(VHE.P, originalTargetPorts);
				originalTargetPorts = null;
			}
			if (sourcePortMap != null)
			{
				graph.SC(sourcePortMap);
				sourcePortMap = null;
			}
			if (targetPortMap != null)
			{
				graph.SC(targetPortMap);
				targetPortMap = null;
			}
		}

		/// <summary>
		/// For every edge with exactly one end in dummyEdgeMap, the constraint at the other end is
		/// copied from the edge that dummyEdgeMap gives for the dummy, unless that end already has
		/// one. For example, an edge with a dummy source and a real target takes the target
		/// constraint of the dummy's mapped edge. Edges with two dummy ends or none are left alone,
		/// and a second run changes nothing already set.
		/// </summary>
		private void InheritDummyPortConstraints()
		{
			if (!hasPortConstraints)
			{
				return;
			}
			for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
			{
				ABE edge = cursor.PE;
				bool sourceIsDummy = dummyEdgeMap.Q(edge.O) != null;
				bool targetIsDummy = dummyEdgeMap.Q(edge.G) != null;
				if (sourceIsDummy && !targetIsDummy)
				{
					ABE original = (ABE)dummyEdgeMap.Q(edge.O);
					if (targetPortMap.Q(edge) == null)
					{
						targetPortMap.H(edge, targetPortMap.Q(original));
					}
				}
				else if (!sourceIsDummy && targetIsDummy)
				{
					ABE original = (ABE)dummyEdgeMap.Q(edge.G);
					if (sourcePortMap.Q(edge) == null)
					{
						sourcePortMap.H(edge, sourcePortMap.Q(original));
					}
				}
			}
		}

		/// <summary>
		/// Builds port slots for each node and leaves behind the state PlaceLayers needs:
		/// layerInfos, sidesMap, dummyOwnerMap and the saved end points. For each node without a
		/// dummyEdgeMap entry it reorders the edges, sorts each edge end into one of twelve slots
		/// by its constraint, and spaces the slots along each side. It also records extents in the
		/// extension maps and inserts a dummy into the layer for each edge in beforeEdges or
		/// afterEdges.
		/// </summary>
		private void AssignPortSlots(MBE layers)
		{
			dummyOwnerMap = graph.XS();
			sidesMap = graph.XS();
			savedSourcePoints = graph.BC();
			savedTargetPoints = graph.BC();
			UBE beforeEdges = new UBE();
			UBE afterEdges = new UBE();
			layerInfos = new MBE();
			IEE positionMap = graph.XS();
			// positionMap.O receives each node's index within its layer (0, 1, 2, ...); dummies
			// added later get fractional values between these indexes.
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				VSE layer = (VSE)layerCell.K;
				int position = 0;
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					positionMap.O(nodeCell.K, position);
					position++;
				}
			}
			// All four WPS comparers read positionMap; the two wrapping comparers put D-set
			// constraints first and leave other ties to the inner ones.
			System.Collections.IComparer outComparer = new WPS(positionMap, 0);
			System.Collections.IComparer inComparer = new WPS(positionMap, 1);
			System.Collections.IComparer outEdgeOrder = new SourcePortComparer(this, outComparer, new WPS(positionMap, 3));
			System.Collections.IComparer inEdgeOrder = new TargetPortComparer(this, inComparer, new WPS(positionMap, 4));
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				VSE layer = (VSE)layerCell.K;
				LayerInfo info = new LayerInfo(layer);
				layerInfos.M(info);
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					// Dummies inserted by this method carry a dummyOwnerMap entry and are passed
					// over.
					if (dummyOwnerMap.Q(node) != null)
					{
						continue;
					}
					FQE nodeLayout = graph.IC(node);
					// MaxHeight takes the V of every node, including nodes with a dummyEdgeMap
					// entry, although those get no PortSides below.
					info.MaxHeight = Math.Max(info.MaxHeight, nodeLayout.V);
					if (dummyEdgeMap.Q(node) != null)
					{
						continue;
					}
					PortSides sides = new PortSides(nodeLayout);
					sidesMap.H(node, sides);
					// The node receives outEdgeOrder through BS and inEdgeOrder through XE; the
					// block below relies on D-set constraints heading the edge order, as both
					// comparers rank them.
					node.BS(outEdgeOrder);
					node.XE(inEdgeOrder);

					if (node.FE > 1)
					{
						ABE lastInEdge = node.QE;
						RHE lastConstraint = GetTargetPortConstraint(lastInEdge);
						ABE firstInEdge = node.IE;
						RHE firstConstraint = GetTargetPortConstraint(firstInEdge);
						// Runs only when the last in-edge has no D-set constraint and the first
						// has one. The backward walk finds the first edge of the trailing run
						// without D, and each edge of that run is then given to graph.HE with an
						// insertion point chosen among the edges before it.
						if ((lastConstraint == null || !lastConstraint.D) && firstConstraint != null && firstConstraint.D)
						{
							ABE movable = lastInEdge;
							for (ABE before = movable.PE; before != null; before = before.PE)
							{
								RHE beforeConstraint = GetTargetPortConstraint(before);
								if (beforeConstraint != null && beforeConstraint.D)
								{
									break;
								}
								movable = before;
							}
							while (movable != null)
							{
								int balance = 0;
								int minimumBalance = 0;
								ABE insertionPoint = firstInEdge;
								// balance drops by one for each earlier edge that inComparer ranks
								// below the moving edge and rises for each ranked above. At each
								// cut it therefore equals greater-before minus less-before, and
								// the lowest balance marks the cut with the fewest inversions.
								// Example: earlier edges A less than and B greater than the moving
								// edge give -1 after A and 0 after B, so insertionPoint is B.
								for (ABE edge = firstInEdge; edge != movable; edge = edge.CE)
								{
									int comparison = inComparer.Compare(edge, movable);
									if (comparison < 0)
									{
										balance--;
										if (balance < minimumBalance)
										{
											minimumBalance = balance;
											insertionPoint = edge.CE;
										}
									}
									else if (comparison > 0)
									{
										balance++;
									}
								}
								ABE moved = movable;
								// The successor is read before graph.HE runs, so the walk
								// continues through the run's original order after the edge is
								// relocated.
								movable = movable.CE;
								// When insertionPoint is the moving edge itself, the lowest
								// balance lies at its current place and nothing is done.
								if (insertionPoint != moved)
								{
									graph.HE(moved, moved.O, moved.NE, EEE.P, node, insertionPoint, EEE.S);
								}
							}
						}
					}

					// Same procedure for out-edges, using outComparer and the AE/ZE and NE/SE
					// links.
					if (node.VE > 1)
					{
						ABE lastOutEdge = node.ZE;
						RHE lastConstraint = GetSourcePortConstraint(lastOutEdge);
						ABE firstOutEdge = node.AE;
						RHE firstConstraint = GetSourcePortConstraint(firstOutEdge);
						if ((lastConstraint == null || !lastConstraint.D) && firstConstraint != null && firstConstraint.D)
						{
							ABE movable = lastOutEdge;
							for (ABE before = movable.NE; before != null; before = before.NE)
							{
								RHE beforeConstraint = GetSourcePortConstraint(before);
								if (beforeConstraint != null && beforeConstraint.D)
								{
									break;
								}
								movable = before;
							}
							while (movable != null)
							{
								int balance = 0;
								int minimumBalance = 0;
								ABE insertionPoint = firstOutEdge;
								for (ABE edge = firstOutEdge; edge != movable; edge = edge.SE)
								{
									int comparison = outComparer.Compare(edge, movable);
									if (comparison < 0)
									{
										balance--;
										if (balance < minimumBalance)
										{
											minimumBalance = balance;
											insertionPoint = edge.SE;
										}
									}
									else if (comparison > 0)
									{
										balance++;
									}
								}
								ABE moved = movable;
								movable = movable.SE;
								if (insertionPoint != moved)
								{
									graph.HE(moved, node, insertionPoint, EEE.S, moved.G, moved.PE, EEE.P);
								}
							}
						}
					}

					beforeEdges.Clear();
					afterEdges.Clear();
					// nodePosition is positionMap.D for this node; the dummies for this node are
					// numbered around it below.
					double nodePosition = positionMap.D(node);

					RHE previousConstraint = null;
					for (ABE edge = node.AE; edge != null; edge = edge.SE)
					{
						RHE constraint = GetSourcePortConstraint(edge);
						// With free side assignment on, an edge with no constraint or with W set
						// gets a side from its neighbours: the previous edge's constraint, which
						// may itself be assigned, and the next edge with any constraint. With
						// neither neighbour, previousSide 2 gives lowerSide 1 and nextSide 1 gives
						// upperSide 0, so the first test holds and the edge gets DME.South. With a
						// previous DME.East and no next edge, both sides are 0 and the last branch
						// keeps DME.East.
						if (assignFreePortSides && (constraint == null || constraint.W))
						{
							int previousSide = previousConstraint != null ? SideIndex(previousConstraint.J, 2) : 2;
							int lowerSide = (previousSide + 3) % 4;
							RHE nextConstraint = null;
							for (ABE next = edge.SE; next != null && nextConstraint == null; next = next.SE)
							{
								nextConstraint = GetSourcePortConstraint(next);
							}
							int nextSide = nextConstraint != null ? SideIndex(nextConstraint.J, 1) : 1;
							int upperSide = (nextSide + 3) % 4;
							int side;
							if (lowerSide >= 1 && upperSide <= 1)
							{
								side = 1;
							}
							else if (lowerSide > 1 && upperSide > 1)
							{
								side = Math.Min(lowerSide, upperSide);
							}
							else
							{
								side = Math.Max(lowerSide, upperSide);
							}
							switch (side)
							{
								case 0:
									constraint = RHE.PE(DME.East);
									break;
								case 1:
									constraint = RHE.PE(DME.South);
									break;
								case 3:
									constraint = RHE.PE(DME.North);
									break;
								default:
									constraint = RHE.PE(DME.West);
									break;
							}
						}
						// The chosen constraint becomes previousConstraint for the next edge but
						// is never written to sourcePortMap, so later placement still treats the
						// edge as unconstrained.
						previousConstraint = constraint;
						// Out-edges go to the side 2 middle slot when unconstrained or flagged W
						// or U, to Last(1) on O, to First(3) on G and to First(0) on H. A
						// constraint with none of these flags joins no slot. Edges in corner slots
						// are also listed in afterEdges or beforeEdges for dummy insertion.
						if (constraint == null || constraint.W || constraint.U)
						{
							sides.Middle(2).Edges.V(edge);
						}
						else if (constraint.O)
						{
							sides.Last(1).Edges.M(edge);
							afterEdges.V(edge);
						}
						else if (constraint.G)
						{
							sides.First(3).Edges.V(edge);
							beforeEdges.M(edge);
						}
						else if (constraint.H)
						{
							sides.First(0).Edges.V(edge);
							beforeEdges.M(edge);
						}
					}

					previousConstraint = null;
					for (ABE edge = node.IE; edge != null; edge = edge.CE)
					{
						RHE constraint = GetTargetPortConstraint(edge);
						// Same scheme for in-edges, shifted by two instead of three: with no
						// neighbours, previousSide 2 gives lowerSide 0 and nextSide 1 gives
						// upperSide 3, so the first test holds and the edge gets DME.North.
						if (assignFreePortSides && (constraint == null || constraint.W))
						{
							int previousSide = previousConstraint != null ? SideIndex(previousConstraint.J, 2) : 2;
							int lowerSide = (previousSide + 2) % 4;
							RHE nextConstraint = null;
							for (ABE next = edge.CE; next != null && nextConstraint == null; next = next.CE)
							{
								nextConstraint = GetTargetPortConstraint(next);
							}
							int nextSide = nextConstraint != null ? SideIndex(nextConstraint.J, 1) : 1;
							int upperSide = (nextSide + 2) % 4;
							int side;
							if (lowerSide <= 2 && upperSide >= 2)
							{
								side = 2;
							}
							else if (lowerSide > 2 && upperSide > 2)
							{
								side = Math.Min(lowerSide, upperSide);
							}
							else
							{
								side = Math.Max(lowerSide, upperSide);
							}
							switch (side)
							{
								case 0:
									constraint = RHE.PE(DME.South);
									break;
								case 1:
									constraint = RHE.PE(DME.West);
									break;
								case 3:
									constraint = RHE.PE(DME.East);
									break;
								default:
									constraint = RHE.PE(DME.North);
									break;
							}
						}
						previousConstraint = constraint;
						// In-edges go to the side 0 middle slot when unconstrained or flagged H or
						// W, to First(1) on O, to Last(3) on G and to Last(2) on U.
						if (constraint == null || constraint.H || constraint.W)
						{
							sides.Middle(0).Edges.M(edge);
						}
						else if (constraint.O)
						{
							sides.First(1).Edges.M(edge);
							afterEdges.V(edge);
						}
						else if (constraint.G)
						{
							sides.Last(3).Edges.V(edge);
							beforeEdges.M(edge);
						}
						else if (constraint.U)
						{
							sides.Last(2).Edges.V(edge);
							beforeEdges.M(edge);
						}
					}

					// Nodes for which loopRouter.P or sameLayerRouter.P is false keep the shared
					// noSides, whose empty slots add nothing to the counts below.
					PortSides sameSides = noSides;
					PortSides loopSides = noSides;
					bool hasLoops;
					if (loopRouter.P(node))
					{
						loopSides = loopRouter.S(node);
						hasLoops = true;
					}
					else
					{
						hasLoops = false;
					}
					bool hasSameLayerEdges;
					if (sameLayerRouter.P(node))
					{
						sameSides = sameLayerRouter.S(node);
						// The same-layer sides are read as SVS.XFS here and below, where its P and
						// S arrays supply counts.
						sameLayerRouter.S(node, (SVS.XFS)(object)sameSides);
						hasSameLayerEdges = true;
					}
					else
					{
						hasSameLayerEdges = false;
					}
					double edgeSpacing = EdgeDistance;
					// All nine slots on a side share one spacing computed from their total edge
					// count. First, middle and the matching loop and same-layer slots form one
					// chain from startOffset; the last slots form a second chain from startOffset
					// measured from the side's other corner, because Last slots are reversed.
					// Example: length 100, one edge each in first, middle and last, ratio 0.5:
					// spacing 33.3 and start 16.7, so first sits at 16.7, middle at 50 and last at
					// 83.3.
					for (int side = 3; side >= 0; side--)
					{
						PortSlot loopFirst = loopSides.First(side);
						PortSlot loopMiddle = loopSides.Middle(side);
						PortSlot sameFirst = sameSides.First(side);
						PortSlot first = sides.First(side);
						PortSlot middle = sides.Middle(side);
						PortSlot sameMiddle = sameSides.Middle(side);
						PortSlot sameLast = sameSides.Last(side);
						PortSlot last = sides.Last(side);
						PortSlot loopLast = loopSides.Last(side);
						int count = loopFirst.Edges.Count + loopMiddle.Edges.Count + first.Edges.Count + sameFirst.Edges.Count + middle.Edges.Count + sameMiddle.Edges.Count + sameLast.Edges.Count + last.Edges.Count + loopLast.Edges.Count;
						double length = sides.GetSideLength(side);
						double spacing = GetSpacing(length, count);
						double startOffset = GetStartOffset(length, count, spacing);
						// Spacing must be set before Initialize, because SetStart derives the
						// first position from the current spacing.
						first.spacing = middle.spacing = last.spacing = spacing;
						if (hasLoops)
						{
							loopFirst.spacing = loopMiddle.spacing = loopLast.spacing = spacing;
						}
						if (hasSameLayerEdges)
						{
							sameFirst.spacing = sameMiddle.spacing = sameLast.spacing = spacing;
						}
						// Odd sides (1 and 3, which run along the height) lower the minimum extent
						// of first and last by one edge distance. Example:
						// minimumFirstSegmentLength 30 and EdgeDistance 20 give 30 on sides 0 and
						// 2 and 10 on sides 1 and 3.
						bool odd = (side & 1) == 1;
						if (!odd)
						{
							first.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);
							middle.SetExtentLimits(0d, 0d);
							last.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);
						}
						else
						{
							first.SetExtentLimits(Math.Max(minimumFirstSegmentLength - edgeSpacing, 0d), edgeSpacing);
							middle.SetExtentLimits(0d, 0d);
							last.SetExtentLimits(Math.Max(minimumFirstSegmentLength - edgeSpacing, 0d), edgeSpacing);
						}
						loopFirst.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);
						loopMiddle.SetExtentLimits(minimumFirstSegmentLength, 0d);
						loopLast.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);
						sameFirst.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);
						if (!odd)
						{
							sameMiddle.SetExtentLimits(minimumFirstSegmentLength, 0d);
						}
						else
						{
							sameMiddle.SetExtentLimits(Math.Max(minimumFirstSegmentLength - edgeSpacing, 0d), 0d);
						}
						sameLast.SetExtentLimits(minimumFirstSegmentLength, edgeSpacing);

						double position = startOffset;
						if (hasLoops)
						{
							loopFirst.Initialize(position, 0d);
							position = loopFirst.GetEndPosition();
						}
						// On even sides the regular ports come before the same-layer ones in the
						// chain; on odd sides this order is reversed.
						if (!odd)
						{
							first.Initialize(position, 0d);
							position = first.GetEndPosition();
							if (hasSameLayerEdges)
							{
								sameFirst.Initialize(position, 0d);
								position = sameFirst.GetEndPosition();
							}
						}
						else
						{
							if (hasSameLayerEdges)
							{
								sameFirst.Initialize(position, 0d);
								position = sameFirst.GetEndPosition();
							}
							// On odd sides first, and last below, get a step of zero here,
							// replacing the step set above.
							first.SetExtentLimits(Math.Max(minimumFirstSegmentLength - edgeSpacing, 0d), 0d);
							first.Initialize(position, 0d);
							position = first.GetEndPosition();
						}
						if (hasLoops)
						{
							loopMiddle.Initialize(position, 0d);
							position = loopMiddle.GetEndPosition();
						}
						middle.Initialize(position, 0d);
						position = middle.GetEndPosition();
						if (hasSameLayerEdges)
						{
							sameMiddle.Initialize(position, 0d);
						}

						position = startOffset;
						if (hasLoops)
						{
							loopLast.Initialize(position, 0d);
							position = loopLast.GetEndPosition();
						}
						if (!odd)
						{
							last.Initialize(position, 0d);
							position = last.GetEndPosition();
							if (hasSameLayerEdges)
							{
								sameLast.Initialize(position, 0d);
								position = sameLast.GetEndPosition();
							}
						}
						else
						{
							if (hasSameLayerEdges)
							{
								sameLast.Initialize(position, 0d);
								position = sameLast.GetEndPosition();
							}
							last.SetExtentLimits(Math.Max(minimumFirstSegmentLength - edgeSpacing, 0d), 0d);
							last.Initialize(position, 0d);
							position = last.GetEndPosition();
						}
						// Same-layer ports are placed one after another; the middle slot goes
						// through DistributePorts so its free ports fit around any fixed ones.
						if (hasSameLayerEdges)
						{
							PlacePortsDirectly(sameFirst, node);
							PlacePortsDirectly(sameMiddle, node);
							PlacePortsDirectly(sameLast, node);
						}
						DistributePorts(middle, node);
					}

					// extents[side] becomes the base extent of the middle slots once loops and
					// same-layer edges have taken their room; it stays zero when there are
					// neither.
					double[] extents = new double[4];
					if (hasLoops || hasSameLayerEdges)
					{
						if (hasLoops)
						{
							loopRouter.L(node);
						}
						for (int side = 3; side >= 0; side--)
						{
							PortSlot loopFirst = loopSides.First(side);
							PortSlot first = sides.First(side);
							PortSlot sameFirst = sameSides.First(side);
							PortSlot middle = sides.Middle(side);
							PortSlot loopMiddle = loopSides.Middle(side);
							PortSlot sameMiddle = sameSides.Middle(side);
							PortSlot sameLast = sameSides.Last(side);
							PortSlot last = sides.Last(side);
							PortSlot loopLast = loopSides.Last(side);
							// On even sides the regular corner slots start at the loop slots'
							// extent. Without same-layer edges, the side's extent is the larger
							// occupied corner, widened to loopMiddle.extent when there are loops.
							if ((side & 1) != 1)
							{
								first.SetBaseExtent(loopFirst.extent);
								last.SetBaseExtent(loopLast.extent);
								if (!hasSameLayerEdges)
								{
									extents[side] = Math.Max(first.OccupiedExtent(), last.OccupiedExtent());
									if (hasLoops)
									{
										extents[side] = Math.Max(extents[side], loopMiddle.extent);
									}
								}
								else
								{
									// Same-layer corner slots stack outside the regular ones;
									// their extent uses the SVS.XFS P counts, entries 0 and 1 for
									// side 0 and entries 2 and 3 for side 2.
									sameFirst.SetBaseExtent(first.OccupiedExtent());
									sameLast.SetBaseExtent(last.OccupiedExtent());
									SVS.XFS sameLayerInfo = (SVS.XFS)(object)sameSides;
									if (side != 0)
									{
										extents[side] = Math.Max(sameFirst.GetExtent(sameLayerInfo.P[2]), sameLast.GetExtent(sameLayerInfo.P[3]));
									}
									else
									{
										extents[side] = Math.Max(sameFirst.GetExtent(sameLayerInfo.P[0]), sameLast.GetExtent(sameLayerInfo.P[1]));
									}
									// Same-layer corner edges push the extent to at least
									// minimumFirstSegmentLength minus EdgeDistance.
									if (sameFirst.Edges.Count > 0 || sameLast.Edges.Count > 0)
									{
										extents[side] = Math.Max(minimumFirstSegmentLength - EdgeDistance, extents[side]);
									}
								}
							}
							else
							{
								// On odd sides the stacking order is loop, then same-layer, then
								// regular, each slot starting at the previous one's extent.
								if (!hasSameLayerEdges)
								{
									first.SetBaseExtent(loopFirst.extent);
									last.SetBaseExtent(loopLast.extent);
								}
								else
								{
									sameFirst.SetBaseExtent(loopFirst.extent);
									sameLast.SetBaseExtent(loopLast.extent);
									first.SetBaseExtent(sameFirst.OccupiedExtent());
									last.SetBaseExtent(sameLast.OccupiedExtent());
								}
								extents[side] = Math.Max(first.OccupiedExtent(), last.OccupiedExtent());
							}
							// Loop middle edges need one more edge distance beyond their occupied
							// extent.
							if (loopMiddle.Edges.Count > 0)
							{
								extents[side] = Math.Max(extents[side], loopMiddle.OccupiedExtent() + EdgeDistance);
							}
							middle.SetBaseExtent(extents[side]);
							if (hasSameLayerEdges)
							{
								sameMiddle.SetBaseExtent(extents[side]);
							}
						}
					}

					// Without same-layer edges the extensions come from the slots: required extent
					// for sides 0 and 2 (top, bottom) and occupied extent for sides 3 and 1 (left,
					// right). Otherwise top and bottom take the extents above, and left and right
					// add S[1] and S[0] edge distances to the same-layer sides' occupied extent.
					if (!hasSameLayerEdges)
					{
						SetNodeExtensions(node, sides.GetRequiredExtent(0), sides.GetRequiredExtent(2), sides.GetOccupiedExtent(3), sides.GetOccupiedExtent(1));
					}
					else
					{
						SVS.XFS sameLayerInfo = (SVS.XFS)(object)sameSides;
						double leftShift = sameLayerInfo.S[1] * EdgeDistance;
						double rightShift = sameLayerInfo.S[0] * EdgeDistance;
						SetNodeExtensions(node, extents[0], extents[2], sameSides.GetOccupiedExtent(3) + leftShift, sameSides.GetOccupiedExtent(1) + rightShift);
					}

					object layerId = layerMap.Q(node);
					// Each before-edge gets a dummy numbered from nodePosition - 0.4 in steps of
					// 0.1 / count, so all lie between the previous node's index and this one.
					// Example: a node at 3 with two before-edges gives 2.6 and 2.65.
					if (!beforeEdges.G)
					{
						double step = 0.1 / beforeEdges.Count;
						double dummyPosition = nodePosition - 0.4;
						for (QEE edgeCell = beforeEdges.LE; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE)edgeCell.K;
							KSE dummy = graph.IE();
							nodeTypeMap.H(dummy, VPE.BE);
							graph.TN(dummy, 1d, 0.5);
							layerMap.H(dummy, layerId);
							// The point at this node's end is saved and RY.L is passed for it,
							// then graph.HE receives the dummy in place of this node at that end;
							// the Route methods later undo this.
							if (edge.O != node)
							{
								dummyOwnerMap.H(dummy, edge.G);
								savedTargetPoints.H(edge, graph.JN(edge));
								graph.UN(edge, RY.L);
								graph.HE(edge, edge.O, dummy);
							}
							else
							{
								dummyOwnerMap.H(dummy, edge.O);
								savedSourcePoints.H(edge, graph.DN(edge));
								graph.HN(edge, RY.L);
								graph.HE(edge, dummy, edge.G);
							}
							positionMap.O(dummy, dummyPosition);
							layer.J(dummy, nodeCell);
							dummyPosition += step;
						}
					}
					// After-edges are walked from afterEdges.TE through R(), numbered from
					// nodePosition + 0.1 in steps of 0.1 / count, so all lie below the next node's
					// index. Example: a node at 3 with two after-edges gives 3.1 and 3.15.
					if (!afterEdges.G)
					{
						double step = 0.1 / afterEdges.Count;
						double dummyPosition = nodePosition + 0.1;
						for (QEE edgeCell = afterEdges.TE; edgeCell != null; edgeCell = edgeCell.R())
						{
							ABE edge = (ABE)edgeCell.K;
							KSE dummy = graph.IE();
							nodeTypeMap.H(dummy, VPE.BE);
							graph.TN(dummy, 1d, 0.5);
							layerMap.H(dummy, layerId);
							if (edge.O != node)
							{
								dummyOwnerMap.H(dummy, edge.G);
								savedTargetPoints.H(edge, graph.JN(edge));
								graph.UN(edge, RY.L);
								graph.HE(edge, edge.O, dummy);
							}
							else
							{
								dummyOwnerMap.H(dummy, edge.O);
								savedSourcePoints.H(edge, graph.DN(edge));
								graph.HN(edge, RY.L);
								graph.HE(edge, dummy, edge.G);
							}
							positionMap.O(dummy, dummyPosition);
							// nodeCell takes the cell layer.O returns, and the outer loop
							// continues from there.
							nodeCell = layer.O(dummy, nodeCell);
							dummyPosition += step;
						}
					}
				}
			}
			// positionMap is needed only while slots are built; it goes back through EC, as
			// dummyOwnerMap does in Dispose.
			graph.EC(positionMap);
		}

		private void SetNodeExtensions(KSE node, double top, double bottom, double left, double right)
		{
			if (topExtensionMap != null)
			{
				topExtensionMap.O(node, top);
			}
			if (bottomExtensionMap != null)
			{
				bottomExtensionMap.O(node, bottom);
			}
			if (leftExtensionMap != null)
			{
				leftExtensionMap.O(node, left);
			}
			if (rightExtensionMap != null)
			{
				rightExtensionMap.O(node, right);
			}
		}

		private void CreateExtensionMaps()
		{
			leftExtensionMap = graph.XS();
			rightExtensionMap = graph.XS();
			graph.LC(HPE.S, leftExtensionMap);
			graph.LC(HPE.P, rightExtensionMap);
			topExtensionMap = graph.XS();
			bottomExtensionMap = graph.XS();
		}

		private void DisposeExtensionMaps()
		{
			if (leftExtensionMap != null)
			{
				graph.TC(HPE.S);
				graph.EC(leftExtensionMap);
				leftExtensionMap = null;
			}
			if (rightExtensionMap != null)
			{
				graph.TC(HPE.P);
				graph.EC(rightExtensionMap);
				rightExtensionMap = null;
			}
			if (topExtensionMap != null)
			{
				graph.EC(topExtensionMap);
				topExtensionMap = null;
			}
			if (bottomExtensionMap != null)
			{
				graph.EC(bottomExtensionMap);
				bottomExtensionMap = null;
			}
		}

		/// <summary>
		/// Splits the side into count - 1 gaps between ports plus portBorderRatio of a gap free at
		/// each end. Example: length 100, 3 ports, ratio 0.5 gives 100 / 3 = 33.3. One port or none
		/// gives 0.
		/// </summary>
		public virtual double GetSpacing(double length, int count)
		{
			if (count <= 1)
			{
				return 0d;
			}
			return length / (count - 1 + 2d * portBorderRatio);
		}

		/// <summary>
		/// Centres the run of ports: the side length minus count - 1 spacings, halved. Example:
		/// length 100, 3 ports, spacing 33.3 gives 16.7; one port or none gives the midpoint, 50.
		/// </summary>
		public virtual double GetStartOffset(double length, int count, double spacing)
		{
			if (count <= 1)
			{
				return length * 0.5;
			}
			return (length - spacing * (count - 1)) * 0.5;
		}

		/// <summary>
		/// Walks layerInfos in order, passing each node's K plus the accumulated offset to its
		/// layout, and works out the height of the channel to the following layer from clearance
		/// needs and track counts. Group layers between two layers are handled with that channel
		/// and removed from layerInfos. Afterwards it routes corner-slot edges around or beside
		/// their nodes, lets the routers finish, and writes every collected bend into the edge
		/// layouts.
		/// </summary>
		private void PlaceLayers()
		{
			bendMap = new VAC();
			sameLayerRouter.S(layerInfos);
			double offset = 0d;
			// One UYE serves every channel; J is called on it at the start of each layer pair.
			UYE channels = new UYE(-1000d, 1000d);
			int layerIndex = 0;
			double nextTopSpace = 0d;
			double trackDistance = EdgeDistance;
			QEE cell = layerInfos.LE;
			while (cell != null)
			{
				LayerInfo info = (LayerInfo)cell.K;
				VSE layer = info.Layer;
				double top = double.MaxValue;
				double bottom = double.MinValue;
				double maxBottom = double.MinValue;
				// maxBottom is taken from K + V before nodeLayout.I is called; top and bottom are
				// read afterwards and include the node's extensions.
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					FQE nodeLayout = graph.IC(node);
					maxBottom = Math.Max(maxBottom, nodeLayout.K + nodeLayout.V);
					nodeLayout.I(nodeLayout.R, nodeLayout.K + offset);
					top = Math.Min(top, nodeLayout.K - topExtensionMap.D(node));
					bottom = Math.Max(bottom, nodeLayout.K + nodeLayout.V + bottomExtensionMap.D(node));
				}
				object layerType = VPE.S(layer, (OBE)nodeTypeMap);
				// bottomSpace is how far the extensions reach below maxBottom + offset, plus the
				// layer's BottomMargin; channelHeight starts from it.
				double bottomSpace = bottom - (maxBottom + offset) + info.BottomMargin;
				double channelHeight = bottomSpace;
				info.Top = top;
				info.Bottom = bottom;
				// Every layer but the last opens a channel. When the next one or two layers are
				// group layers they are handled inside this channel, and the target is the layer
				// after them.
				if (cell.T() != null)
				{
					LayerInfo next = (LayerInfo)cell.T().K;
					LayerInfo afterNext;
					if (cell.T().T() != null)
					{
						afterNext = (LayerInfo)cell.T().T().K;
					}
					else
					{
						afterNext = null;
					}
					int nextIndex = layerIndex + 1;
					bool sourceGroups;
					bool targetGroups;
					// The next layer's index is looked up in groupHandler.L() and P(); a hit in
					// L() with the layer after it also in P() means two group layers, and
					// layerIndex is advanced past both.
					if (groupHandler != null && groupHandler.L().Contains(nextIndex))
					{
						sourceGroups = true;
						targetGroups = afterNext != null && groupHandler.P().Contains(layerIndex + 2);
					}
					else if (groupHandler != null && groupHandler.P().Contains(nextIndex))
					{
						sourceGroups = false;
						targetGroups = true;
					}
					else
					{
						sourceGroups = targetGroups = false;
					}
					LayerInfo target;
					if (sourceGroups && targetGroups)
					{
						target = (LayerInfo)cell.T().T().T().K;
						layerIndex += 2;
					}
					else if (sourceGroups || targetGroups)
					{
						target = (LayerInfo)cell.T().T().K;
						layerIndex++;
					}
					else
					{
						target = next;
					}
					object targetType = VPE.S(target.Layer, (OBE)nodeTypeMap);
					double requiredHeight = 0d;
					double targetClearance = 0d;
					double sourceClearance = 0d;
					bool separateLayers = true;
					// requiredHeight sums the needs of VPE.W ends unless either type is VPE.EE.
					// Example with minimumFirstSegmentLength 30 and minimumLayerDistance 40: one W
					// layer needs 30, and two W layers need max(30, 40) = 40 instead of 60, which
					// also sets separateLayers to false.
					if (layerType != VPE.EE && targetType != VPE.EE)
					{
						if (layerType == VPE.W)
						{
							requiredHeight = Math.Max(minimumFirstSegmentLength, 0.5 * minimumLayerDistance);
						}
						if (targetType == VPE.W)
						{
							requiredHeight += Math.Max(minimumFirstSegmentLength, 0.5 * minimumLayerDistance);
							if (layerType == targetType)
							{
								requiredHeight = Math.Max(minimumFirstSegmentLength, minimumLayerDistance);
								separateLayers = false;
							}
						}
					}
					bool sourceNeedsClearance;
					if (layerType == VPE.W)
					{
						sourceClearance = minimumFirstSegmentLength;
						sourceNeedsClearance = true;
					}
					else
					{
						sourceNeedsClearance = false;
					}
					bool targetNeedsClearance;
					if (targetType == VPE.W)
					{
						targetClearance = minimumFirstSegmentLength;
						targetNeedsClearance = true;
					}
					else
					{
						targetNeedsClearance = false;
					}
					// targetTop is the smallest K in the target layer and targetOuterTop the
					// smallest after subtracting top extensions; their difference plus TopMargin
					// is the space the target needs above its nodes.
					double targetTop = double.MaxValue;
					double targetOuterTop = double.MaxValue;
					for (QEE nodeCell = target.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
					{
						KSE node = (KSE)nodeCell.K;
						FQE nodeLayout = graph.IC(node);
						targetTop = Math.Min(targetTop, nodeLayout.K);
						targetOuterTop = Math.Min(targetOuterTop, nodeLayout.K - topExtensionMap.D(node));
					}
					nextTopSpace = targetTop - targetOuterTop + target.TopMargin;
					channelHeight += nextTopSpace;
					// lowerGap and upperGap are how far each space falls short of its W clearance,
					// or zero.
					double lowerGap = bottomSpace < sourceClearance ? sourceClearance - bottomSpace : 0d;
					double upperGap = nextTopSpace < targetClearance ? targetClearance - nextTopSpace : 0d;
					double channelStart = 0d;
					channels.J(-1000d, 1000d, COE.P);
					if (!sourceGroups && !targetGroups)
					{
						// With channel routing, every out-edge whose end x values differ is added
						// to channels with y values of -2000 and 2000.
						if (channelRouting)
						{
							for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
							{
								KSE node = (KSE)nodeCell.K;
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY sourcePoint = graph.YN(edge);
									RY targetPoint = graph.ON(edge);
									if (sourcePoint.S != targetPoint.S)
									{
										sourcePoint = new RY(sourcePoint.S, -2000d);
										targetPoint = new RY(targetPoint.S, 2000d);
										channels.H(edge, sourcePoint, targetPoint);
									}
								}
							}
							channels.BE();
							int trackCount = channels.SE;
							// With tracks, each gap is at least one track distance, or
							// minimumFirstSegmentLength when that end is a W layer. Example: 3
							// tracks, trackDistance 20, bottomSpace 5, nextTopSpace 5 and gaps of
							// 20 give channelHeight = 10 + 2 * 20 + 20 + 20 = 90.
							if (trackCount > 0)
							{
								lowerGap = Math.Max(lowerGap, sourceNeedsClearance ? Math.Max(minimumFirstSegmentLength, trackDistance) : trackDistance);
								upperGap = Math.Max(upperGap, targetNeedsClearance ? Math.Max(minimumFirstSegmentLength, trackDistance) : trackDistance);
								channelHeight += (trackCount - 1) * trackDistance + lowerGap + upperGap;
							}
							else
							{
								// Without tracks the gaps are dropped, and one track distance is
								// added only if either layer has space beyond its nodes.
								upperGap = lowerGap = 0d;
								if (nextTopSpace > 0d || bottomSpace > 0d)
								{
									channelHeight += trackDistance;
								}
							}
							// A channel shorter than requiredHeight is centred in it: channelStart
							// moves by half the shortfall and offset grows by the whole shortfall.
							if (channelHeight < requiredHeight)
							{
								channelStart = targetTop + offset + bottomSpace + lowerGap + (requiredHeight - channelHeight) * 0.5;
								offset += requiredHeight - channelHeight;
							}
							else
							{
								channelStart = targetTop + offset + bottomSpace + lowerGap;
							}
							HG iterator = channels.O();
							while (iterator.I)
							{
								ABE edge = (ABE)iterator.Z();
								RY sourcePoint = graph.YN(edge);
								RY targetPoint = graph.ON(edge);
								// Each edge gets two bends at its track's y, one at its source x
								// and one at its target x.
								double y = channelStart + channels.CE(edge) * trackDistance;
								MBE bends = GetBends(edge);
								bends.M(new RY(sourcePoint.S, y));
								bends.M(new RY(targetPoint.S, y));
							}
						}
						else
						{
							// Without channel routing the channel simply adds requiredHeight. It
							// becomes minimumLayerDistance if any out-edge's end x values differ
							// by more than 2, and keeps the value computed above otherwise.
							bool straight = true;
							if (separateLayers)
							{
								for (QEE nodeCell = layer.LE; nodeCell != null && straight; nodeCell = nodeCell.T())
								{
									KSE node = (KSE)nodeCell.K;
									for (ABE edge = node.AE; edge != null; edge = edge.SE)
									{
										RY sourcePoint = graph.YN(edge);
										RY targetPoint = graph.ON(edge);
										if (Math.Abs(sourcePoint.S - targetPoint.S) > 2d)
										{
											straight = false;
											break;
										}
									}
								}
								if (!straight)
								{
									requiredHeight = minimumLayerDistance;
								}
							}
							else
							{
								requiredHeight = Math.Max(minimumFirstSegmentLength, minimumLayerDistance);
							}
							channelHeight += requiredHeight;
						}
					}
					else if (sourceGroups && targetGroups)
					{
						// Both group layers are removed from layerInfos, so after this branch
						// cell.T() is the target layer.
						layerInfos.ME(cell.T().T());
						layerInfos.ME(cell.T());
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							// Nodes whose KE equals 2 count as ungrouped without asking
							// groupHandler.
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								KSE successor = node.AE.G;
								object successorGroup = successor.KE == 2 ? null : groupHandler.S(successor);
								if (successorGroup == null)
								{
									RY sourcePoint = graph.YN(node.IE);
									RY targetPoint = graph.ON(successor.AE);
									if (sourcePoint.S != targetPoint.S)
									{
										sourcePoint = new RY(sourcePoint.S, -2000d);
										targetPoint = new RY(targetPoint.S, 2000d);
										channels.H(node.IE, sourcePoint, targetPoint);
									}
								}
							}
							else
							{
								double x = graph.YC(node);
								RY groupPoint = new RY(x, -2000d);
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY sourcePoint = graph.YN(edge);
									if (sourcePoint.S != groupPoint.S)
									{
										sourcePoint = new RY(sourcePoint.S, -2000d);
										channels.U(edge, group, sourcePoint, groupPoint);
									}
								}
								// With joinGroupedSegments, a group node's out-edges go to
								// channels.U under one fresh key object; otherwise each goes alone
								// to channels.H.
								object segmentKey = null;
								if (joinGroupedSegments)
								{
									segmentKey = new object();
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									KSE targetNode = edge.G;
									RY start = new RY(x, -2000d);
									// An out-edge to another grouped node gets a segment only when
									// the groups differ and the x values differ; edges inside one
									// group add nothing.
									object targetGroup = targetNode.KE == 2 ? null : groupHandler.S(targetNode);
									if (targetGroup == null)
									{
										RY end = graph.ON(targetNode.AE);
										if (end.S != start.S)
										{
											end = new RY(end.S, 2000d);
											if (joinGroupedSegments)
											{
												channels.U(edge, segmentKey, start, end);
											}
											else
											{
												channels.H(edge, start, end);
											}
										}
									}
									else if (!targetGroup.Equals(group))
									{
										RY end = new RY(graph.YC(targetNode), 2000d);
										if (start.S != end.S)
										{
											channels.H(edge, start, end);
										}
									}
								}
							}
						}
						// For each grouped node, the second group layer adds segments from its
						// group point to each out-edge's target and from ungrouped sources to its
						// group point.
						for (QEE nodeCell = afterNext.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group != null)
							{
								double x = graph.YC(node);
								RY groupPoint = new RY(x, 2000d);
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY targetPoint = graph.ON(edge);
									if (groupPoint.S != targetPoint.S)
									{
										targetPoint = new RY(targetPoint.S, 2000d);
										channels.U(edge, group, groupPoint, targetPoint);
									}
								}
								RY end = new RY(x, 2000d);
								object segmentKey = null;
								if (joinGroupedSegments)
								{
									segmentKey = new object();
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									KSE sourceNode = edge.O;
									object sourceGroup = sourceNode.KE == 2 ? null : groupHandler.S(sourceNode);
									if (sourceGroup == null)
									{
										ABE inEdge = sourceNode.IE;
										RY start = graph.YN(inEdge);
										if (start.S != end.S)
										{
											start = new RY(start.S, -2000d);
											if (joinGroupedSegments)
											{
												channels.U(inEdge, segmentKey, start, end);
											}
											else
											{
												channels.H(inEdge, start, end);
											}
										}
									}
								}
							}
						}
						// Track counting and centring repeat the non-group case, except that each
						// gap is at least trackDistance whatever the layer types.
						channels.BE();
						int trackCount = channels.SE;
						if (trackCount > 0)
						{
							lowerGap = Math.Max(lowerGap, trackDistance);
							upperGap = Math.Max(upperGap, trackDistance);
							channelHeight += (trackCount - 1) * trackDistance + lowerGap + upperGap;
						}
						else
						{
							upperGap = lowerGap = 0d;
							if (nextTopSpace > 0d || bottomSpace > 0d)
							{
								channelHeight += trackDistance;
							}
						}
						if (channelHeight < requiredHeight)
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap + (requiredHeight - channelHeight) * 0.5;
							offset += requiredHeight - channelHeight;
						}
						else
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap;
						}
						// With the tracks fixed, the group layers' nodes and edges receive y
						// values: LN gets channelStart for ungrouped nodes, and segments between
						// different x values get points at their track's y.
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							double x = graph.YC(node);
							graph.LN(node, x, channelStart);
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								KSE successor = node.AE.G;
								object successorGroup = successor.KE == 2 ? null : groupHandler.S(successor);
								if (successorGroup == null)
								{
									ABE inEdge = node.IE;
									RY sourcePoint = graph.YN(inEdge);
									RY targetPoint = graph.ON(successor.AE);
									graph.LN(node, sourcePoint.S, channelStart);
									graph.LN(successor, targetPoint.S, channelStart);
									if (sourcePoint.S != targetPoint.S)
									{
										double y = channelStart + channels.CE(inEdge) * trackDistance;
										graph.WN(inEdge, new RY(sourcePoint.S, y));
										graph.GN(successor.AE, new RY(targetPoint.S, y));
									}
									graph.GN(node.AE, graph.ON(inEdge));
									graph.WN(node.AE, graph.YN(successor.AE));
								}
							}
							else
							{
								// When channels.W(group) holds, groupY is channelStart plus
								// NE(group) track distances, and edges whose source x equals the
								// node's x get groupY directly.
								if (channels.W(group))
								{
									double groupY = channelStart + channels.NE(group) * trackDistance;
									graph.LN(node, x, groupY);
									for (ABE edge = node.IE; edge != null; edge = edge.CE)
									{
										RY sourcePoint = graph.YN(edge);
										if (sourcePoint.S != x)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											graph.WN(edge, new RY(sourcePoint.S, y));
										}
										else
										{
											graph.WN(edge, new RY(sourcePoint.S, groupY));
										}
									}
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									KSE targetNode = edge.G;
									object targetGroup = targetNode.KE == 2 ? null : groupHandler.S(targetNode);
									if (targetGroup == null)
									{
										RY end = graph.ON(targetNode.AE);
										graph.LN(targetNode, x, channelStart);
										if (end.S != x)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											graph.WN(edge, new RY(x, y));
											graph.GN(targetNode.AE, new RY(end.S, y));
										}
									}
									else
									{
										double targetX = graph.YC(targetNode);
										graph.LN(targetNode, targetX, channelStart);
										if (!targetGroup.Equals(group) && x != targetX)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											MBE bends = GetBends(edge);
											bends.M(new RY(x, y));
											bends.M(new RY(targetX, y));
										}
									}
								}
							}
						}
						for (QEE nodeCell = afterNext.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group != null)
							{
								double x = graph.YC(node);
								if (channels.W(group))
								{
									double groupY = channelStart + channels.NE(group) * trackDistance;
									graph.LN(node, x, groupY);
									for (ABE edge = node.AE; edge != null; edge = edge.SE)
									{
										RY targetPoint = graph.ON(edge);
										if (targetPoint.S != x)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											graph.GN(edge, new RY(targetPoint.S, y));
										}
										else
										{
											graph.GN(edge, new RY(targetPoint.S, groupY));
										}
									}
								}
								else
								{
									graph.LN(node, x, channelStart);
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									KSE sourceNode = edge.O;
									object sourceGroup = sourceNode.KE == 2 ? null : groupHandler.S(sourceNode);
									if (sourceGroup == null)
									{
										ABE inEdge = sourceNode.IE;
										RY sourcePoint = graph.YN(inEdge);
										if (sourcePoint.S != x)
										{
											double y = channelStart + channels.CE(inEdge) * trackDistance;
											graph.WN(inEdge, new RY(sourcePoint.S, y));
											graph.GN(edge, new RY(x, y));
										}
									}
								}
							}
						}
					}
					else if (sourceGroups)
					{
						// Only a source group layer: it is removed from layerInfos, its ungrouped
						// nodes give one segment per through-edge, and grouped nodes give segments
						// into and out of their group point.
						layerInfos.ME(cell.T());
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								RY sourcePoint = graph.YN(node.IE);
								RY targetPoint = graph.ON(node.AE);
								if (sourcePoint.S != targetPoint.S)
								{
									sourcePoint = new RY(sourcePoint.S, -2000d);
									targetPoint = new RY(targetPoint.S, 2000d);
									channels.H(node.IE, sourcePoint, targetPoint);
								}
							}
							else
							{
								double x = graph.YC(node);
								RY groupPoint = new RY(x, -2000d);
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY sourcePoint = graph.YN(edge);
									if (sourcePoint.S != groupPoint.S)
									{
										sourcePoint = new RY(sourcePoint.S, -2000d);
										channels.U(edge, group, sourcePoint, groupPoint);
									}
								}
								object segmentKey = null;
								if (joinGroupedSegments)
								{
									segmentKey = new object();
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY start = new RY(x, -2000d);
									RY end = graph.ON(edge);
									if (end.S != start.S)
									{
										end = new RY(end.S, 2000d);
										if (joinGroupedSegments)
										{
											channels.U(edge, segmentKey, start, end);
										}
										else
										{
											channels.H(edge, start, end);
										}
									}
								}
							}
						}
						channels.BE();
						int trackCount = channels.SE;
						if (trackCount > 0)
						{
							lowerGap = Math.Max(lowerGap, trackDistance);
							upperGap = Math.Max(upperGap, trackDistance);
							channelHeight += (trackCount - 1) * trackDistance + lowerGap + upperGap;
						}
						else
						{
							upperGap = lowerGap = 0d;
							if (nextTopSpace > 0d || bottomSpace > 0d)
							{
								channelHeight += trackDistance;
							}
						}
						if (channelHeight < requiredHeight)
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap + (requiredHeight - channelHeight) * 0.5;
							offset += requiredHeight - channelHeight;
						}
						else
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap;
						}
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								ABE inEdge = node.IE;
								RY sourcePoint = graph.YN(inEdge);
								RY targetPoint = graph.ON(node.AE);
								graph.LN(node, sourcePoint.S, channelStart);
								if (sourcePoint.S != targetPoint.S)
								{
									double y = channelStart + channels.CE(inEdge) * trackDistance;
									graph.WN(inEdge, new RY(sourcePoint.S, y));
									graph.GN(node.AE, new RY(targetPoint.S, y));
								}
							}
							else
							{
								double x = graph.YC(node);
								if (channels.W(group))
								{
									double groupY = channelStart + channels.NE(group) * trackDistance;
									graph.LN(node, x, groupY);
									for (ABE edge = node.IE; edge != null; edge = edge.CE)
									{
										RY sourcePoint = graph.YN(edge);
										if (sourcePoint.S != x)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											graph.WN(edge, new RY(sourcePoint.S, y));
										}
										else
										{
											graph.WN(edge, new RY(sourcePoint.S, groupY));
										}
									}
								}
								else
								{
									graph.LN(node, x, channelStart);
								}
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY targetPoint = graph.ON(edge);
									if (targetPoint.S != x)
									{
										double y = channelStart + channels.CE(edge) * trackDistance;
										MBE bends = GetBends(edge);
										bends.M(new RY(x, y));
										bends.M(new RY(targetPoint.S, y));
									}
								}
							}
						}
					}
					else
					{
						// Only a target group layer: the mirror of the source-group case, with
						// group points at y 2000 and key-sharing segments from incoming edges.
						layerInfos.ME(cell.T());
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								RY sourcePoint = graph.YN(node.IE);
								RY targetPoint = graph.ON(node.AE);
								if (sourcePoint.S != targetPoint.S)
								{
									sourcePoint = new RY(sourcePoint.S, -2000d);
									targetPoint = new RY(targetPoint.S, 2000d);
									channels.H(node.AE, sourcePoint, targetPoint);
								}
							}
							else
							{
								double x = graph.YC(node);
								RY groupPoint = new RY(x, 2000d);
								for (ABE edge = node.AE; edge != null; edge = edge.SE)
								{
									RY targetPoint = graph.ON(edge);
									if (groupPoint.S != targetPoint.S)
									{
										targetPoint = new RY(targetPoint.S, 2000d);
										channels.U(edge, group, groupPoint, targetPoint);
									}
								}
								object segmentKey = null;
								if (joinGroupedSegments)
								{
									segmentKey = new object();
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY end = new RY(x, 2000d);
									RY start = graph.YN(edge);
									if (start.S != end.S)
									{
										start = new RY(start.S, -2000d);
										if (joinGroupedSegments)
										{
											channels.U(edge, segmentKey, start, end);
										}
										else
										{
											channels.H(edge, start, end);
										}
									}
								}
							}
						}
						channels.BE();
						int trackCount = channels.SE;
						if (trackCount > 0)
						{
							lowerGap = Math.Max(lowerGap, trackDistance);
							upperGap = Math.Max(upperGap, trackDistance);
							channelHeight += (trackCount - 1) * trackDistance + lowerGap + upperGap;
						}
						else
						{
							upperGap = lowerGap = 0d;
							if (nextTopSpace > 0d || bottomSpace > 0d)
							{
								channelHeight += trackDistance;
							}
						}
						if (channelHeight < requiredHeight)
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap + (requiredHeight - channelHeight) * 0.5;
							offset += requiredHeight - channelHeight;
						}
						else
						{
							channelStart = targetTop + offset + bottomSpace + lowerGap;
						}
						for (QEE nodeCell = next.Layer.LE; nodeCell != null; nodeCell = nodeCell.T())
						{
							KSE node = (KSE)nodeCell.K;
							object group = node.KE == 2 ? null : groupHandler.S(node);
							if (group == null)
							{
								ABE outEdge = node.AE;
								RY targetPoint = graph.ON(outEdge);
								RY sourcePoint = graph.YN(node.IE);
								graph.LN(node, sourcePoint.S, channelStart);
								if (sourcePoint.S != targetPoint.S)
								{
									double y = channelStart + channels.CE(outEdge) * trackDistance;
									graph.WN(node.IE, new RY(sourcePoint.S, y));
									graph.GN(outEdge, new RY(targetPoint.S, y));
								}
							}
							else
							{
								double x = graph.YC(node);
								if (channels.W(group))
								{
									double groupY = channelStart + channels.NE(group) * trackDistance;
									graph.LN(node, x, groupY);
									for (ABE edge = node.AE; edge != null; edge = edge.SE)
									{
										RY targetPoint = graph.ON(edge);
										if (targetPoint.S != x)
										{
											double y = channelStart + channels.CE(edge) * trackDistance;
											graph.GN(edge, new RY(targetPoint.S, y));
										}
										else
										{
											graph.GN(edge, new RY(targetPoint.S, groupY));
										}
									}
								}
								else
								{
									graph.LN(node, x, channelStart);
								}
								for (ABE edge = node.IE; edge != null; edge = edge.CE)
								{
									RY sourcePoint = graph.YN(edge);
									if (sourcePoint.S != x)
									{
										double y = channelStart + channels.CE(edge) * trackDistance;
										MBE bends = GetBends(edge);
										bends.M(new RY(sourcePoint.S, y));
										bends.M(new RY(x, y));
									}
								}
							}
						}
					}
					// offset grows by channelHeight - (targetTop - maxBottom), so a target node
					// with K equal to targetTop ends up channelHeight below a source node whose K
					// + V is maxBottom, plus any shortfall added earlier. Example: maxBottom 50,
					// targetTop 80 and channelHeight 90 grow offset by 60, so that target K
					// becomes 140 plus the old offset.
					offset += channelHeight - (targetTop - maxBottom);
				}
				else
				{
					// The last layer only has its Bottom raised until bottomSpace reaches
					// minimumFirstSegmentLength. Example: bottomSpace 10 with a minimum of 30 adds
					// 20.
					double missing = bottomSpace < minimumFirstSegmentLength ? minimumFirstSegmentLength - bottomSpace : 0d;
					info.Bottom += missing;
				}
				cell = cell.T();
				layerIndex++;
			}
			// loopRouter.L and R run once every layer has its offset, and the routing below uses
			// each layer's final Top and Bottom.
			loopRouter.L();
			loopRouter.R();
			for (QEE infoCell = layerInfos.LE; infoCell != null; infoCell = infoCell.T())
			{
				LayerInfo info = (LayerInfo)infoCell.K;
				VSE layer = info.Layer;
				// lowerLine and upperLine lie beyond the layer's extents by its margins; long
				// vertical end segments are bent on these lines.
				double lowerLine = info.Bottom + info.BottomMargin;
				double upperLine = info.Top - info.TopMargin;
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					if (dummyOwnerMap.Q(node) == null)
					{
						PortSides sides = (PortSides)sidesMap.Q(node);
						if (sides != null)
						{
							// Slots are re-anchored to the node's current box before any port
							// point is computed from them.
							sides.Update(graph.IC(node));
							if (!channelRouting)
							{
								for (QEE edgeCell = sides.Middle(0).Edges.LE; edgeCell != null; edgeCell = edgeCell.T())
								{
									ABE edge = (ABE)edgeCell.K;
									RY targetPoint = graph.ON(edge);
									// A bend on upperLine is added only when the end point's y
									// exceeds upperLine by more than 12, so short end segments
									// stay unbent.
									if (upperLine + 12d < targetPoint.P)
									{
										GetBends(edge).I(new RY(targetPoint.S, upperLine));
									}
								}
								for (QEE edgeCell = sides.Middle(2).Edges.LE; edgeCell != null; edgeCell = edgeCell.T())
								{
									ABE edge = (ABE)edgeCell.K;
									RY sourcePoint = graph.YN(edge);
									if (lowerLine - 12d > sourcePoint.P)
									{
										GetBends(edge).V(new RY(sourcePoint.S, lowerLine));
									}
								}
							}
							// Corner slots on sides 0 and 2 use the Around variants with three
							// bends per edge; those on sides 1 and 3 use the plain ones with two.
							RouteSourceEdgesAround(node, sides.First(0), lowerLine);
							RouteSourceEdgesAround(node, sides.Last(0), lowerLine);
							RouteTargetEdgesAround(node, sides.First(2), upperLine);
							RouteTargetEdgesAround(node, sides.Last(2), upperLine);
							RouteSourceEdges(node, sides.Last(1), lowerLine);
							RouteTargetEdges(node, sides.First(1), upperLine);
							RouteSourceEdges(node, sides.First(3), lowerLine);
							RouteTargetEdges(node, sides.Last(3), upperLine);
						}
						else if (!channelRouting)
						{
							// Nodes without PortSides, such as those with a dummyEdgeMap entry,
							// get the same line bends on all their edges.
							for (ABE edge = node.IE; edge != null; edge = edge.CE)
							{
								RY targetPoint = graph.ON(edge);
								if (upperLine + 12d < targetPoint.P)
								{
									GetBends(edge).I(new RY(targetPoint.S, upperLine));
								}
							}
							for (ABE edge = node.AE; edge != null; edge = edge.SE)
							{
								RY sourcePoint = graph.YN(edge);
								if (lowerLine - 12d > sourcePoint.P)
								{
									GetBends(edge).V(new RY(sourcePoint.S, lowerLine));
								}
							}
						}
					}
				}
			}
			sameLayerRouter.R();
			sameLayerRouter.T(layerInfos);
			// Bends reach the edge layouts only here, through edgeLayout.F, in the order each list
			// holds them.
			HG entries = bendMap.W().HE();
			while (entries.I)
			{
				AAC entry = (AAC)entries.Z();
				ABE edge = (ABE)entry.F;
				MBE bends = (MBE)entry.V;
				NQE edgeLayout = graph.ZC(edge);
				for (QEE bendCell = bends.LE; bendCell != null; bendCell = bendCell.T())
				{
					RY bend = (RY)bendCell.K;
					edgeLayout.F(bend.S, bend.P);
				}
			}
			bendMap = null;
			// sidesMap and the saved points are released here, so the Route methods cannot run
			// after PlaceLayers.
			graph.EC(sidesMap);
			graph.SC(savedSourcePoints);
			graph.SC(savedTargetPoints);
		}

		/// <summary>
		/// For each edge in a side slot, graph.HE receives node and edge.G as ends and the dummy
		/// goes to graph.QE. The end point comes from the slot's next position, or from
		/// savedSourcePoints when the constraint has D set. Two bends are added at the dummy's x:
		/// one at y and one at the port's y.
		/// </summary>
		private void RouteSourceEdges(KSE node, PortSlot slot, double y)
		{
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				MBE bends = GetBends(edge);
				// The dummy and its x are read before graph.HE changes the edge's ends.
				KSE dummy = edge.O;
				double x = graph.YN(edge).S;
				graph.HE(edge, node, edge.G);
				double portY;
				if (!HasStrongSourcePort(edge))
				{
					RY port = slot.GetPoint(slot.NextPosition(), 0d);
					graph.GN(edge, port);
					portY = port.P;
				}
				else
				{
					graph.HN(edge, (RY)savedSourcePoints.Q(edge));
					portY = graph.YN(edge).P;
				}
				bends.V(new RY(x, y));
				bends.V(new RY(x, portY));
				graph.QE(dummy);
			}
		}

		private void RouteTargetEdges(KSE node, PortSlot slot, double y)
		{
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				MBE bends = GetBends(edge);
				KSE dummy = edge.G;
				double x = graph.ON(edge).S;
				graph.HE(edge, edge.O, node);
				double portY;
				if (!HasStrongTargetPort(edge))
				{
					RY port = slot.GetPoint(slot.NextPosition(), 0d);
					graph.WN(edge, port);
					portY = port.P;
				}
				else
				{
					graph.UN(edge, (RY)savedTargetPoints.Q(edge));
					portY = graph.ON(edge).P;
				}
				bends.I(new RY(x, y));
				bends.I(new RY(x, portY));
				graph.QE(dummy);
			}
		}

		/// <summary>
		/// Like RouteSourceEdges, but each edge first steps away from the node: bendY comes from
		/// the slot's next extent, so each further edge bends farther out. Example: minimumExtent
		/// 30, step 20, starting extent 0 give 30, then 50.
		/// </summary>
		private void RouteSourceEdgesAround(KSE node, PortSlot slot, double y)
		{
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				MBE bends = GetBends(edge);
				double bendY = slot.GetY(0d, slot.NextExtent());
				KSE dummy = edge.O;
				double x = graph.YN(edge).S;
				graph.HE(edge, node, edge.G);
				double portX;
				if (!HasStrongSourcePort(edge))
				{
					RY port = slot.GetPoint(slot.NextPosition(), 0d);
					graph.GN(edge, port);
					portX = port.S;
				}
				else
				{
					graph.HN(edge, (RY)savedSourcePoints.Q(edge));
					portX = graph.YN(edge).S;
				}
				bends.V(new RY(x, y));
				bends.V(new RY(x, bendY));
				bends.V(new RY(portX, bendY));
				graph.QE(dummy);
			}
		}

		private void RouteTargetEdgesAround(KSE node, PortSlot slot, double y)
		{
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				MBE bends = GetBends(edge);
				double bendY = slot.GetY(0d, slot.NextExtent());
				KSE dummy = edge.G;
				double x = graph.ON(edge).S;
				graph.HE(edge, edge.O, node);
				double portX;
				if (!HasStrongTargetPort(edge))
				{
					RY port = slot.GetPoint(slot.NextPosition(), 0d);
					graph.WN(edge, port);
					portX = port.S;
				}
				else
				{
					graph.UN(edge, (RY)savedTargetPoints.Q(edge));
					portX = graph.ON(edge).S;
				}
				bends.I(new RY(x, y));
				bends.I(new RY(x, bendY));
				bends.I(new RY(portX, bendY));
				graph.QE(dummy);
			}
		}

		/// <summary>
		/// Creates the list on first use, so callers can add bends without a check.
		/// </summary>
		private MBE GetBends(ABE edge)
		{
			MBE bends = (MBE)bendMap.M(edge);
			if (bends == null)
			{
				bends = new MBE();
				bendMap.D(edge, bends);
			}
			return bends;
		}

		/// <summary>
		/// Gives every end at node without a D-set constraint the next slot position; D-set ends
		/// keep their points and take no position. OE and YE bracket the update only for edges for
		/// which PS is false.
		/// </summary>
		private void PlacePortsDirectly(PortSlot slot, KSE node)
		{
			bool reinserted = false;
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				if (!graph.PS(edge))
				{
					graph.OE(edge);
					reinserted = true;
				}
				if (edge.O == node)
				{
					if (!HasStrongSourcePort(edge))
					{
						graph.GN(edge, slot.GetPoint(slot.NextPosition(), 0d));
					}
				}
				else if (!HasStrongTargetPort(edge))
				{
					graph.WN(edge, slot.GetPoint(slot.NextPosition(), 0d));
				}
				if (reinserted)
				{
					reinserted = false;
					graph.YE(edge);
				}
			}
		}

		/// <summary>
		/// Spreads free ports evenly between fixed ones. The range from start to the slot's last
		/// position is cut at every end whose constraint has D set, measured with GetOffset, and
		/// each run of free ends gets its own spacing. Example: fixed ends at offsets 20 and 80
		/// with two free ends between give three gaps of 20, with the free ends at 40 and 60.
		/// </summary>
		private void DistributePorts(PortSlot slot, KSE node)
		{
			if (slot.Edges.Count < 1)
			{
				return;
			}
			int[] skipped = new int[1];
			double[] range = new double[2];
			double start = slot.start;
			double end = slot.GetLastPosition();
			QEE fixedBefore = null;
			QEE fixedAfter = FindNextFixed(slot.Edges.LE, node, skipped);
			// Before the first fixed end, n free ends share n gaps up to it; with no fixed end at
			// all the n - 1 gaps reproduce the original spacing. Example: start 0, fixed end at 60
			// and two free ends before it give spacing 30, with the ports at 0 and 30.
			int gaps = skipped[0] - (fixedAfter != null ? 0 : 1);
			range[0] = start;
			range[1] = end;
			ComputeFreeRange(fixedBefore, fixedAfter, slot, node, range);
			if (gaps > 0)
			{
				// Zero gaps, as with one free end and nothing fixed, keep the current spacing.
				slot.spacing = (range[1] - range[0]) / gaps;
			}
			// SetStart sees the new spacing, so the first free end lands on range[0].
			slot.SetStart(range[0]);
			bool reinserted = false;
			for (QEE cell = slot.Edges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				if (!graph.PS(edge))
				{
					graph.OE(edge);
					reinserted = true;
				}
				bool isSource = edge.O == node;
				if (isSource ? HasStrongSourcePort(edge) : HasStrongTargetPort(edge))
				{
					fixedBefore = cell;
					fixedAfter = FindNextFixed(cell.T(), node, skipped);
					// After a fixed end the run has one gap more than its free ends if another
					// fixed end follows, otherwise exactly as many, ending at the last position.
					gaps = skipped[0] + (fixedAfter != null ? 1 : 0);
					range[0] = start;
					range[1] = end;
					ComputeFreeRange(fixedBefore, fixedAfter, slot, node, range);
					if (gaps > 0)
					{
						slot.spacing = (range[1] - range[0]) / gaps;
						// SetStart with range[0] + spacing makes the next NextPosition return
						// exactly one spacing past the fixed end.
						slot.SetStart(range[0] + slot.spacing);
					}
				}
				else if (isSource)
				{
					graph.GN(edge, slot.GetPoint(slot.NextPosition(), 0d));
				}
				else
				{
					graph.WN(edge, slot.GetPoint(slot.NextPosition(), 0d));
				}
				if (reinserted)
				{
					reinserted = false;
					graph.YE(edge);
				}
			}
		}

		/// <summary>
		/// Narrows range to the offsets of the fixed ends' points along the slot; a null neighbour
		/// leaves its bound as given.
		/// </summary>
		private void ComputeFreeRange(QEE before, QEE after, PortSlot slot, KSE node, double[] range)
		{
			if (after != null)
			{
				ABE edge = (ABE)after.K;
				RY point = node == edge.O ? graph.YN(edge) : graph.ON(edge);
				range[1] = slot.GetOffset(point.S, point.P);
			}
			if (before != null)
			{
				ABE edge = (ABE)before.K;
				RY point = node == edge.O ? graph.YN(edge) : graph.ON(edge);
				range[0] = slot.GetOffset(point.S, point.P);
			}
		}

		/// <summary>
		/// Returns the first cell from the given one whose end at node has a D-set constraint, or
		/// null. skipped[0] gets the number of cells passed over, which is all remaining cells when
		/// none is found.
		/// </summary>
		private QEE FindNextFixed(QEE cell, KSE node, int[] skipped)
		{
			int count = 0;
			for (; cell != null; cell = cell.T(), count++)
			{
				ABE edge = (ABE)cell.K;
				bool strong = edge.O == node ? HasStrongSourcePort(edge) : HasStrongTargetPort(edge);
				if (strong)
				{
					skipped[0] = count;
					return cell;
				}
			}
			skipped[0] = count;
			return null;
		}

		public virtual UBE PendingEdges
		{
			get
			{
				return sameLayerRouter.P();
			}
		}

		/// <summary>
		/// Null maps make the default apply; otherwise the working map decides, and no default is
		/// substituted for edges it has no value for.
		/// </summary>
		internal virtual RHE GetSourcePortConstraint(ABE edge)
		{
			if (sourcePortMap == null)
			{
				return DefaultSourceConstraint;
			}
			return (RHE)sourcePortMap.Q(edge);
		}

		internal virtual RHE GetTargetPortConstraint(ABE edge)
		{
			if (targetPortMap == null)
			{
				return DefaultTargetConstraint;
			}
			return (RHE)targetPortMap.Q(edge);
		}

		/// <summary>
		/// True only for a non-null edge whose constraint exists and has D set; every port
		/// placement step uses this test to leave such ends where they are.
		/// </summary>
		private bool HasStrongSourcePort(ABE edge)
		{
			if (edge == null)
			{
				return false;
			}
			RHE constraint = GetSourcePortConstraint(edge);
			return constraint != null && constraint.D;
		}

		private bool HasStrongTargetPort(ABE edge)
		{
			if (edge == null)
			{
				return false;
			}
			RHE constraint = GetTargetPortConstraint(edge);
			return constraint != null && constraint.D;
		}

		/// <summary>
		/// Maps North to 0, East to 1, South to 2 and West to 3, the same indexes the slots use;
		/// any other value gives defaultIndex.
		/// </summary>
		internal static int SideIndex(DME side, int defaultIndex)
		{
			switch (side)
			{
				case DME.East:
					return 1;
				case DME.North:
					return 0;
				case DME.South:
					return 2;
				case DME.West:
					return 3;
				default:
					return defaultIndex;
			}
		}

		/// <summary>
		/// The setter forwards to both routers.
		/// </summary>
		public virtual double MinimumFirstSegmentLength
		{
			get
			{
				return minimumFirstSegmentLength;
			}
			set
			{
				minimumFirstSegmentLength = value;
				sameLayerRouter.S(value);
				loopRouter.S(value);
			}
		}

		public virtual double MinimumLayerDistance
		{
			set
			{
				minimumLayerDistance = value;
			}
		}

		public virtual bool JoinGroupedSegments
		{
			get
			{
				return joinGroupedSegments;
			}
			set
			{
				joinGroupedSegments = value;
			}
		}

		/// <summary>
		/// Twelve slots, three per side: index side * 3 is first, side * 3 + 1 is middle and side *
		/// 3 + 2 is last. For sides 0 to 3, first and middle start at the corners (x, y), (x +
		/// width, y), (x + width, y + height) and (x, y + height). Last is reversed and starts at
		/// the side's other corner, so first and last fill a side from opposite ends.
		/// </summary>
		public class PortSides
		{
			public PortSlot[] Slots;
			public MBE Items;
			private double height;
			private double width;

			public PortSides(FQE nodeLayout) : this(nodeLayout.R, nodeLayout.K, nodeLayout.F, nodeLayout.V)
			{
			}

			public PortSides(double x, double y, double width, double height)
			{
				Slots = new PortSlot[12];
				Items = new MBE();
				Slots[0] = new PortSlot(x, y, 0, false);
				Slots[1] = new PortSlot(x, y, 0, false);
				Slots[2] = new PortSlot(x + width, y, 0, true);
				Slots[3] = new PortSlot(x + width, y, 1, false);
				Slots[4] = new PortSlot(x + width, y, 1, false);
				Slots[5] = new PortSlot(x + width, y + height, 1, true);
				Slots[6] = new PortSlot(x + width, y + height, 2, false);
				Slots[7] = new PortSlot(x + width, y + height, 2, false);
				Slots[8] = new PortSlot(x, y + height, 2, true);
				Slots[9] = new PortSlot(x, y + height, 3, false);
				Slots[10] = new PortSlot(x, y + height, 3, false);
				Slots[11] = new PortSlot(x, y, 3, true);
				this.width = width;
				this.height = height;
			}

			public virtual void Reset()
			{
				for (int i = 11; i >= 0; i--)
				{
					Slots[i].Reset();
				}
			}

			/// <summary>
			/// Re-anchors the slots to a node box with the same corners the constructor uses,
			/// leaving positions, extents and edges untouched.
			/// </summary>
			public virtual void Update(FQE nodeLayout)
			{
				double left = nodeLayout.R;
				double top = nodeLayout.K;
				double right = left + nodeLayout.F;
				double bottom = top + nodeLayout.V;
				Slots[0].anchorX = left;
				Slots[0].anchorY = top;
				Slots[1].anchorX = left;
				Slots[1].anchorY = top;
				Slots[2].anchorX = right;
				Slots[2].anchorY = top;
				Slots[3].anchorX = right;
				Slots[3].anchorY = top;
				Slots[4].anchorX = right;
				Slots[4].anchorY = top;
				Slots[5].anchorX = right;
				Slots[5].anchorY = bottom;
				Slots[6].anchorX = right;
				Slots[6].anchorY = bottom;
				Slots[7].anchorX = right;
				Slots[7].anchorY = bottom;
				Slots[8].anchorX = left;
				Slots[8].anchorY = bottom;
				Slots[9].anchorX = left;
				Slots[9].anchorY = bottom;
				Slots[10].anchorX = left;
				Slots[10].anchorY = bottom;
				Slots[11].anchorX = left;
				Slots[11].anchorY = top;
			}

			/// <summary>
			/// ((4 + side) &amp; 3) folds -4 to -1 onto 0 to 3 (for example -1 becomes 3) before
			/// the side is multiplied by three.
			/// </summary>
			public virtual PortSlot First(int side)
			{
				return Slots[((4 + side) & 3) * 3];
			}

			public virtual PortSlot Last(int side)
			{
				return Slots[2 + ((4 + side) & 3) * 3];
			}

			public virtual PortSlot Middle(int side)
			{
				return Slots[1 + ((4 + side) & 3) * 3];
			}

			/// <summary>
			/// Even sides run along the width, odd sides along the height.
			/// </summary>
			public virtual double GetSideLength(int side)
			{
				side = (4 + side) & 3;
				if ((side & 1) != 1)
				{
					return width;
				}
				return height;
			}

			public virtual double GetMaxExtent(int side)
			{
				int index = ((4 + side) & 3) * 3;
				return Math.Max(Slots[index].extent, Math.Max(Slots[index + 1].extent, Slots[index + 2].extent));
			}

			/// <summary>
			/// Largest required extent among the side's three slots; GetOccupiedExtent below uses
			/// the same per-slot formula.
			/// </summary>
			public virtual double GetRequiredExtent(int side)
			{
				int index = ((4 + side) & 3) * 3;
				return Math.Max(Slots[index].RequiredExtent(), Math.Max(Slots[index + 1].RequiredExtent(), Slots[index + 2].RequiredExtent()));
			}

			public virtual double GetOccupiedExtent(int side)
			{
				int index = ((4 + side) & 3) * 3;
				return Math.Max(Slots[index].OccupiedExtent(), Math.Max(Slots[index + 1].OccupiedExtent(), Slots[index + 2].OccupiedExtent()));
			}

			/// <summary>
			/// Sets all three slots to the largest extent plus the largest step and returns that
			/// value. Example: extents 10, 30 and 0 with a step of 20 all become 50.
			/// </summary>
			public virtual double AlignExtents(int side)
			{
				int index = ((4 + side) & 3) * 3;
				double step = Math.Max(Slots[index].step, Math.Max(Slots[index + 1].step, Slots[index + 2].step));
				double extent = Math.Max(Slots[index].extent + step, Math.Max(Slots[index + 1].extent + step, Slots[index + 2].extent + step));
				Slots[index].Extent = extent;
				Slots[index + 1].Extent = extent;
				Slots[index + 2].Extent = extent;
				return extent;
			}

			public virtual int GetEdgeCount(int side)
			{
				int index = ((4 + side) & 3) * 3;
				return Slots[index].Edges.Count + Slots[index + 1].Edges.Count + Slots[index + 2].Edges.Count;
			}
		}

		/// <summary>
		/// Positions run along the side from the anchor, backwards for reversed slots, and extents
		/// run outward from the node; NextPosition and NextExtent hand these out one edge at a
		/// time.
		/// </summary>
		public class PortSlot
		{
			internal int side;
			internal bool reversed;
			internal double anchorY;
			internal double anchorX;
			public double position;
			public double extent;
			internal double start;
			internal double baseExtent;
			public UBE Edges;
			/// <summary>
			/// These defaults of 20 apply until SetExtentLimits or the spacing setters replace
			/// them.
			/// </summary>
			internal double minimumExtent = 20d;
			internal double spacing = 20d;
			internal double step = 20d;

			internal PortSlot(double x, double y, int side, bool reversed)
			{
				Edges = new UBE();
				this.side = side;
				this.reversed = reversed;
				anchorX = x;
				anchorY = y;
			}

			public virtual double Position
			{
				set
				{
					position = value;
				}
			}

			public virtual double MinimumExtent
			{
				set
				{
					minimumExtent = value;
				}
			}

			public virtual double Spacing
			{
				set
				{
					spacing = value;
				}
			}

			public virtual double ExtentLimit
			{
				set
				{
					SetExtentLimits(value, value);
				}
			}

			public virtual void SetExtentLimits(double minimum, double step)
			{
				this.step = step;
				MinimumExtent = minimum;
			}

			public virtual double NextPosition()
			{
				position += spacing;
				return position;
			}

			/// <summary>
			/// Below minimumExtent the first call jumps at least to minimumExtent, and each later
			/// call adds step. Example: minimum 30 and step 20 from 0 give 30, 50, 70.
			/// </summary>
			public virtual double NextExtent()
			{
				if (extent < minimumExtent)
				{
					extent = Math.Max(extent + step, minimumExtent);
				}
				else
				{
					extent += step;
				}
				return extent;
			}

			public virtual double Extent
			{
				set
				{
					extent = value;
				}
			}

			public virtual void Initialize(double start, double extent)
			{
				SetStart(start);
				SetBaseExtent(extent);
			}

			public virtual void SetBaseExtent(double extent)
			{
				baseExtent = extent;
				this.extent = extent;
			}

			/// <summary>
			/// position starts one spacing before start so the first NextPosition returns start;
			/// spacing must be set before this call.
			/// </summary>
			public virtual void SetStart(double start)
			{
				this.start = start;
				position = start - spacing;
			}

			/// <summary>
			/// Rewinds to the base extent and start from the last Initialize, SetBaseExtent or
			/// SetStart calls.
			/// </summary>
			public virtual void Reset()
			{
				SetBaseExtent(baseExtent);
				SetStart(start);
			}

			/// <summary>
			/// The larger of the base plus one step per edge and the minimum plus one step per edge
			/// after the first. Example: base 0, step 20, minimum 30 and three edges give max(60,
			/// 70) = 70. With no edges the result is the base.
			/// </summary>
			public virtual double RequiredExtent()
			{
				if (Edges.Count < 1)
				{
					return baseExtent;
				}
				return Math.Max(baseExtent + step * Edges.Count, minimumExtent + step * (Edges.Count - 1));
			}

			/// <summary>
			/// Same formula for a given count instead of the slot's own edges; used with the
			/// SVS.XFS counts.
			/// </summary>
			public virtual double GetExtent(int count)
			{
				if (count == 0)
				{
					return baseExtent;
				}
				return Math.Max(baseExtent + step * count, minimumExtent + step * (count - 1));
			}

			public virtual double OccupiedExtent()
			{
				if (Edges.Count == 0)
				{
					return baseExtent;
				}
				return Math.Max(baseExtent + step * Edges.Count, minimumExtent + step * (Edges.Count - 1));
			}

			/// <summary>
			/// Position of the last port, one spacing short of GetEndPosition; both return start
			/// for an empty slot.
			/// </summary>
			public virtual double GetLastPosition()
			{
				if (Edges.Count < 1)
				{
					return start;
				}
				return start + spacing * (Edges.Count - 1);
			}

			public virtual double GetEndPosition()
			{
				if (Edges.Count < 1)
				{
					return start;
				}
				return start + spacing * Edges.Count;
			}

			/// <summary>
			/// along moves from the anchor in the side's direction and across moves away from the
			/// node: on side 0 across lowers y, and on side 2 it raises y. Reversed slots flip only
			/// the along direction.
			/// </summary>
			public virtual RY GetPoint(double along, double across)
			{
				if (!reversed)
				{
					switch (side)
					{
						case 0:
							return new RY(anchorX + along, anchorY - across);
						case 1:
							return new RY(anchorX + across, anchorY + along);
						case 2:
							return new RY(anchorX - along, anchorY + across);
						case 3:
							return new RY(anchorX - across, anchorY - along);
					}
				}
				else
				{
					switch (side)
					{
						case 0:
							return new RY(anchorX - along, anchorY - across);
						case 3:
							return new RY(anchorX - across, anchorY + along);
						case 1:
							return new RY(anchorX + across, anchorY - along);
						case 2:
							return new RY(anchorX + along, anchorY + across);
					}
				}
				// Only sides 0 to 3 have a case.
				throw new System.Exception("Cannot be!");
			}

			/// <summary>
			/// Inverse of GetPoint's along part: returns the along value GetPoint would need to
			/// reach the given point's x or y.
			/// </summary>
			public virtual double GetOffset(double x, double y)
			{
				if (!reversed)
				{
					switch (side)
					{
						case 0:
							return x - anchorX;
						case 1:
							return y - anchorY;
						case 2:
							return anchorX - x;
						case 3:
							return anchorY - y;
					}
				}
				else
				{
					switch (side)
					{
						case 0:
							return anchorX - x;
						case 3:
							return y - anchorY;
						case 1:
							return anchorY - y;
						case 2:
							return x - anchorX;
					}
				}
				throw new System.Exception("Cannot be!");
			}

			/// <summary>
			/// Inverse of GetPoint's across part, independent of reversed: how far the point lies
			/// outward from the side.
			/// </summary>
			public virtual double GetDistance(double x, double y)
			{
				switch (side)
				{
					case 2:
						return y - anchorY;
					case 1:
						return x - anchorX;
					case 3:
						return anchorX - x;
					case 0:
						return anchorY - y;
				}
				throw new System.Exception("Cannot be!");
			}

			/// <summary>
			/// Equals the y component of GetPoint for the same arguments; GetX below gives the x
			/// component.
			/// </summary>
			public virtual double GetY(double along, double across)
			{
				if (!reversed)
				{
					switch (side)
					{
						case 0:
							return anchorY - across;
						case 1:
							return anchorY + along;
						case 2:
							return anchorY + across;
						case 3:
							return anchorY - along;
					}
				}
				else
				{
					switch (side)
					{
						case 0:
							return anchorY - across;
						case 3:
							return anchorY + along;
						case 1:
							return anchorY - along;
						case 2:
							return anchorY + across;
					}
				}
				throw new System.Exception("Cannot be!");
			}

			public virtual double GetX(double along, double across)
			{
				if (!reversed)
				{
					switch (side)
					{
						case 0:
							return anchorX + along;
						case 1:
							return anchorX + across;
						case 2:
							return anchorX - along;
						case 3:
							return anchorX - across;
					}
				}
				else
				{
					switch (side)
					{
						case 0:
							return anchorX - along;
						case 3:
							return anchorX - across;
						case 1:
							return anchorX + across;
						case 2:
							return anchorX + along;
					}
				}
				throw new System.Exception("Cannot be!");
			}
		}

		/// <summary>
		/// Per-layer values: MaxHeight comes from AssignPortSlots, Top and Bottom from PlaceLayers,
		/// and both margins are read by PlaceLayers.
		/// </summary>
		internal sealed class LayerInfo
		{
			public VSE Layer;
			public double Top;
			public double Bottom;
			public double TopMargin;
			public double BottomMargin;
			public double MaxHeight;

			public LayerInfo(VSE layer)
			{
				Layer = layer;
			}
		}

		/// <summary>
		/// Orders edges by their source constraints: D-set constraints come before all others, two
		/// D-set ones are compared by strongOrder, and the rest by fallback. A missing constraint
		/// counts as not D-set.
		/// </summary>
		internal class SourcePortComparer : System.Collections.IComparer, TLE.GPE
		{
			internal System.Collections.IComparer fallback;
			internal System.Collections.IComparer strongOrder;
			private readonly LLS owner;

			internal SourcePortComparer(LLS owner, System.Collections.IComparer fallback, System.Collections.IComparer strongOrder)
			{
				this.owner = owner;
				this.fallback = fallback;
				this.strongOrder = strongOrder;
			}

			public virtual int Compare(object o1, object o2)
			{
				RHE first = owner.GetSourcePortConstraint((ABE)o1);
				RHE second = owner.GetSourcePortConstraint((ABE)o2);
				if (first != null && first.D)
				{
					if (second == null || !second.D)
					{
						return -1;
					}
					return strongOrder.Compare(o1, o2);
				}
				if (second != null && second.D)
				{
					return 1;
				}
				return fallback.Compare(o1, o2);
			}
		}

		/// <summary>
		/// Mirror of SourcePortComparer, using target constraints.
		/// </summary>
		internal class TargetPortComparer : System.Collections.IComparer, TLE.GPE
		{
			internal System.Collections.IComparer fallback;
			internal System.Collections.IComparer strongOrder;
			private readonly LLS owner;

			internal TargetPortComparer(LLS owner, System.Collections.IComparer fallback, System.Collections.IComparer strongOrder)
			{
				this.owner = owner;
				this.fallback = fallback;
				this.strongOrder = strongOrder;
			}

			public virtual int Compare(object o1, object o2)
			{
				RHE first = owner.GetTargetPortConstraint((ABE)o1);
				RHE second = owner.GetTargetPortConstraint((ABE)o2);
				if (first != null && first.D)
				{
					if (second == null || !second.D)
					{
						return -1;
					}
					return strongOrder.Compare(o1, o2);
				}
				if (second != null && second.D)
				{
					return 1;
				}
				return fallback.Compare(o1, o2);
			}
		}
	}
}
