/*
 * Lays out a graph with nested group nodes hierarchically by running a base hierarchic layout once
 * per group level, innermost groups first. TK sets up per-edge and per-group records and
 * replacement data maps. CM then recurses: it lays out nested groups, replaces edges that cross a
 * group border with edges of the current level plus zero-size dummy nodes, which DelegatingStage
 * pins to the first and last layer, runs the base layout, and stores each edge's route piece as
 * relative steps. MoveGroupContents then shifts each group's contents to where the outer level
 * placed the group, and UpdateEdgePaths chains the stored steps into final bends. In memento mode,
 * a first pass through CollectGroupMementos and MementoStage records only each level's sequence
 * into a memento, which the real pass then uses.
 */
#region Using directives

using zaldaNia.jalsaTro.Algorithms.Util;

#endregion

namespace A
{
	/// <summary>
	/// A hierarchical layouter for grouped graphs that lays out the contents
	/// of each group node recursively.
	/// </summary>
	public class JPE : VPE
	{
		/// <summary>
		/// Parent and child structure of the graph; built at the start of a grouped TK and released
		/// and nulled in its finally block.
		/// </summary>
		private OIC grouping;

		/// <summary>
		/// Sits between the base layouter and the real layerer, sequencer and drawer;
		/// CollectGroupMementos swaps it for a MementoStage for a while.
		/// </summary>
		private DelegatingStage stage;

		/// <summary>
		/// Hides the nodes that do not belong to the level CM is laying out, and shows them again
		/// at the end of that level.
		/// </summary>
		private KDC hider;

		private FZE layoutGraph;

		/// <summary>
		/// Maps an original edge to its EdgeInfo and a replacement edge made in CM to its original
		/// edge, so reads must know which kind of edge they hold.
		/// </summary>
		private XBE edgeInfos;

		/// <summary>
		/// Maps every original node to a GroupInfo; only group nodes that have been laid out get
		/// Bounds.
		/// </summary>
		private IEE groupInfos;

		private IEE auxiliaryNodeMap;

		/// <summary>
		/// Component index per node, filled by PEE.S in DelegatingStage.PZ.
		/// </summary>
		internal IEE componentMap;

		/// <summary>
		/// Backing maps for the port constraint replacements; CM writes constraints for new edges
		/// into them.
		/// </summary>
		private XBE sourcePortConstraintMap;

		private XBE targetPortConstraintMap;

		private XBE sourceGroupIdMap;

		private XBE targetGroupIdMap;

		/// <summary>
		/// Providers read for the original edges' port constraints.
		/// </summary>
		private OBE sourcePortConstraints;

		private OBE targetPortConstraints;

		/// <summary>
		/// Group id providers; they are either both bound or both null, because TK throws
		/// otherwise.
		/// </summary>
		private OBE sourceGroupIds;

		private OBE targetGroupIds;

		/// <summary>
		/// Node type per node: VPE.W for original nodes and VPE.EE for the dummies CM creates.
		/// </summary>
		private IEE nodeTypeMap;

		/// <summary>
		/// Replacement id maps that give temporary nodes and edges tagged tuple ids; non-null only
		/// while TK runs with id replacement.
		/// </summary>
		private IEE nodeIdMap;

		private XBE edgeIdMap;

		private OBE nodeIds;

		private OBE edgeIds;

		/// <summary>
		/// Backing map for the port candidate replacement; it exists only when a candidate provider
		/// was bound under JDE.S.
		/// </summary>
		private XBE portCandidateMap;

		/// <summary>
		/// Computes the bounds of each laid-out group in CM.
		/// </summary>
		private XIC groupBoundsCalculator;

		/// <summary>
		/// Runs the base layout for one level: a BaseLayouter normally, or the MementoStage during
		/// the recording pass.
		/// </summary>
		private YCE coreLayouter;

		private bool mementoMode;

		/// <summary>
		/// When true, CM scales strong port offsets at nested groups to the group's laid-out size.
		/// </summary>
		private bool adjustPortOffsets = true;

		/// <summary>
		/// Initializes a new layouter instance.
		/// </summary>
		public JPE() : base()
		{
			// EF is turned off and memento mode is on by default.
			this.coreLayouter = new BaseLayouter( this );
			this.EF = false;
			this.mementoMode = true;

			// The stage takes the base's current layerer, sequencer and drawer as its delegates
			// and is installed in their place, so the overridden IQ, ZQ and QQ properties read and
			// write the delegates.
			stage = new DelegatingStage( this );
			groupBoundsCalculator = new SZC();
			stage.layerer = base.IQ;
			stage.sequencer = base.ZQ;
			stage.drawer = base.QQ;
			base.IQ = stage;
			base.ZQ = stage;
			base.QQ = stage;
		}

		/// <summary>
		/// Shared port constraints for replacement edge ends at a group border: North for ends
		/// entering a group, South for ends leaving it, both created with flag true.
		/// </summary>
		private static readonly RHE StrongNorth = RHE.PE( DME.North, true );
		private static readonly RHE StrongSouth = RHE.PE( DME.South, true );

		// tags of the ids of temporary edges and nodes
		internal static readonly string InEdgeTag = "InEdge"; //$NON-NLS-1$
		internal static readonly string OutEdgeTag = "OutEdge"; //$NON-NLS-1$
		internal static readonly string TargetInEdgeTag = "TargetInEdge"; //$NON-NLS-1$
		internal static readonly string SourceOutEdgeTag = "SourceOutEdge"; //$NON-NLS-1$

		/// <summary>
		/// Dummies shared through a group id take the group tags. A dummy that serves a single edge
		/// takes a dummy tag together with that edge's id.
		/// </summary>
		internal static readonly string UpperGroupNodeTag = "UpperGroupNode"; //$NON-NLS-1$
		internal static readonly string LowerGroupNodeTag = "LowerGroupNode"; //$NON-NLS-1$

		internal static readonly string LowerDummyNodeTag = "LowerDummyNode"; //$NON-NLS-1$
		internal static readonly string UpperDummyNodeTag = "UpperDUmmyNode"; //$NON-NLS-1$

		protected virtual OIC SM
		{
			get
			{
				return grouping;
			}
		}

		/// <summary>
		/// See <see cref="VPE.LK" />.
		/// </summary>
		public override bool LK(FZE graph)
		{
			// Accepts any graph, including flat ones, which TK hands straight to the base layout.
			return true;
		}

		/// <summary>
		/// See <see cref="VPE.TK" />.
		/// </summary>
		/// <seealso cref="VPE.TK" />
		public override void TK(FZE graph)
		{
			// The grouped path runs whenever OQ() is true, even for a graph that OIC.SE accepts.
			if (!OQ() && OIC.SE( graph ))
			{
				// flat graph: use the wrapped delegates directly
				try
				{
					// The stage is taken out so that base.TK talks to the delegates directly. The
					// finally block puts it back even if the layout throws.
					base.ZQ = stage.sequencer;
					base.IQ = stage.layerer;
					base.QQ = stage.drawer;

					base.TK( graph );
				}
				finally
				{
					base.IQ = stage;
					base.QQ = stage;
					base.ZQ = stage;
				}
				return;
			}

			// All maps below are created on the graph and released in the finally block, and the
			// fields are nulled there, so they are only valid during this call.
			grouping = new OIC( graph );
			edgeInfos = graph.BC();
			groupInfos = graph.XS();
			auxiliaryNodeMap = graph.XS();
			componentMap = graph.XS();
			nodeTypeMap = graph.XS();
			layoutGraph = graph;
			hider = new KDC( graph );

			// Every original node starts out typed VPE.W, and the map is published under key VPE.G
			// for the base layout.
			for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
			{
				nodeTypeMap.H( nodes.RE, VPE.W );
			}
			graph.LC( VPE.G, nodeTypeMap );

			DJC candidateReplacement = null;
			// Without a JDE.S provider, CollectPortCandidates leaves every edge's candidate arrays
			// empty, so CM never writes to portCandidateMap.
			if (graph.RE( JDE.S ) != null)
			{
				portCandidateMap = graph.BC();
				candidateReplacement = new DJC( portCandidateMap, graph, JDE.S );
			}

			// Source and target port constraints are always wrapped, so CM can set constraints on
			// replacement edges. The fields keep what the DJC exposes as RE, which is read for the
			// original edges.
			sourcePortConstraintMap = graph.BC();
			DJC sourcePortConstraintReplacement = new DJC( sourcePortConstraintMap, graph, VHE.S );
			sourcePortConstraints = sourcePortConstraintReplacement.RE;

			targetPortConstraintMap = graph.BC();
			DJC targetPortConstraintReplacement = new DJC( targetPortConstraintMap, graph, VHE.P );
			targetPortConstraints = targetPortConstraintReplacement.RE;

			DJC sourceGroupIdReplacement = null;
			DJC targetGroupIdReplacement = null;
			// Source and target group ids must be bound together; binding only one throws
			// InvalidOperationException.
			sourceGroupIds = graph.RE( VHE.L );
			if (sourceGroupIds != null)
			{
				sourceGroupIdMap = graph.BC();
				sourceGroupIdReplacement = new DJC( sourceGroupIdMap, graph, VHE.L );

				targetGroupIds = graph.RE( VHE.T );
				if (targetGroupIds == null)
					throw new System.InvalidOperationException( "No DataProvider " + VHE.T + " bound to graph!" );

				targetGroupIdMap = graph.BC();
				targetGroupIdReplacement = new DJC( targetGroupIdMap, graph, VHE.T );
			}
			else if (graph.RE( VHE.T ) != null)
			{
				throw new System.InvalidOperationException( "No DataProvider " + VHE.L + " bound to graph!" );
			}

			bool ownIds = false;
			nodeIds = graph.RE( ADE.S );
			edgeIds = graph.RE( ADE.P );
			// With memento mode on and no ids bound, each node and edge is registered as its own
			// id, so memento entries and tagged tuple ids have keys. ownIds makes the finally
			// block unbind and release them.
			if (nodeIds == null && edgeIds == null && RM)
			{
				// register the graph elements as their own ids
				nodeIds = graph.XS();
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					((IEE) nodeIds).H( nodes.RE, nodes.RE );
				}

				edgeIds = graph.BC();
				for (YBE edges = graph.ZS(); edges.O; edges.G())
				{
					((XBE) edgeIds).H( edges.PE, edges.PE );
				}

				graph.LC( ADE.S, nodeIds );
				graph.LC( ADE.P, edgeIds );
				ownIds = true;
			}

			// New elements get ids through replacement maps whenever own ids were made, OQ()
			// holds, or memento mode is on. Node and edge id replacement must then come together,
			// otherwise an exception is thrown.
			bool replaceIds = ownIds || OQ() || RM;

			DJC nodeIdReplacement = null;
			if (nodeIds != null && replaceIds)
			{
				nodeIdMap = graph.XS();
				nodeIdReplacement = new DJC( nodeIdMap, graph, ADE.S );
			}

			DJC edgeIdReplacement = null;
			if (edgeIds != null && replaceIds)
			{
				if (nodeIdReplacement == null)
					throw new System.InvalidOperationException( "No DataProvider " + ADE.S + " bound to graph!" );

				edgeIdMap = graph.BC();
				edgeIdReplacement = new DJC( edgeIdMap, graph, ADE.P );
			}
			else if (nodeIdReplacement != null)
			{
				throw new System.InvalidOperationException( "No DataProvider " + ADE.P + " bound to graph!" );
			}

			// Each edge is reached exactly once, through its source's outgoing list (AE, SE), and
			// gets a fresh EdgeInfo with its port candidates sorted.
			for (REE nodes = graph.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				groupInfos.H( node, new GroupInfo() );
				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					EdgeInfo info = new EdgeInfo();
					CollectPortCandidates( edge, info );
					edgeInfos.H( edge, info );
				}
			}

			// Everything set up above is undone in finally, so a failed layout still leaves the
			// graph without the temporary maps.
			try
			{
				APE mementoSupport = null;
				bool callGq = false;
				bool useMemento = false;
				object previousMemento = null;
				bool keepLayers = false;
				bool keepSequence = false;
				if (mementoMode)
				{
					// GQ runs after the layout only in memento mode and only when OQ() is false.
					callGq = !OQ();
					mementoSupport = YQ;
					previousMemento = mementoSupport.XQ;
					keepLayers = mementoSupport.BM( TPE.S );
					keepSequence = mementoSupport.BM( TPE.P );
					// A new sequence memento is built only when the caller does not ask to keep
					// the sequence; keepLayers alone does not stop it.
					useMemento = !keepSequence;
				}

				if (useMemento)
				{
					// The new memento replaces the caller's while both keep flags are cleared, so
					// the recording pass computes every level from scratch into it.
					object newMemento = mementoSupport.WQ();
					mementoSupport.XQ = newMemento;
					mementoSupport.EM( TPE.S, false );
					mementoSupport.EM( TPE.P, false );

					IVC groupMementos = CollectGroupMementos();
					OFS.b sequencerMemento = new OFS.b();
					sequencerMemento.a = groupMementos;
					((IVC) newMemento).D( "y.layout.hierarchic.MementoSequencer.SequencerMemento", sequencerMemento );

					if (previousMemento != null)
					{
						// merge the new results into the memento of the caller
						if (!keepSequence)
						{
							// keepSequence is always false here because useMemento requires it, so
							// this merge runs whenever a previous memento exists. The new
							// sequencer memento is stored whole if the caller had none; otherwise
							// its group entries are added to the caller's.
							OFS.b previousSequencerMemento = (OFS.b) ((IVC) previousMemento).M( "y.layout.hierarchic.MementoSequencer.SequencerMemento" );
							if (previousSequencerMemento == null)
								((IVC) previousMemento).D( "y.layout.hierarchic.MementoSequencer.SequencerMemento", sequencerMemento );
							else
								previousSequencerMemento.a.H( sequencerMemento.a );
						}

						if (!keepLayers)
						{
							UFS.a previousLayerMemento = (UFS.a) ((IVC) previousMemento).M( "y.layout.hierarchic.MementoLayerer.LayerMemento" );
							UFS.a layerMemento = (UFS.a) ((IVC) newMemento).M( "y.layout.hierarchic.MementoLayerer.LayerMemento" );
							if (previousLayerMemento == null)
							{
								((IVC) previousMemento).D( "y.layout.hierarchic.MementoLayerer.LayerMemento", layerMemento );
							}
							else
							{
								// The layer memento is merged by keeping the larger ajv and adding
								// the new b entries to the caller's.
								previousLayerMemento.ajv = System.Math.Max( previousLayerMemento.ajv, layerMemento.ajv );
								previousLayerMemento.b.H( layerMemento.b );
							}
						}
					}

					// Both flags are set for the real pass so that it runs against the memento
					// just filled. The flags and the caller's memento are put back right after
					// that pass.
					mementoSupport.EM( TPE.S, true );
					mementoSupport.EM( TPE.P, true );
				}

				// Lays out the whole hierarchy from the root grouping.Z; nested levels are handled
				// recursively inside CM.
				CM( grouping.Z, grouping.Q( grouping.Z ), false );

				if (useMemento)
				{
					mementoSupport.EM( TPE.S, keepLayers );
					mementoSupport.EM( TPE.P, keepSequence );
					mementoSupport.XQ = previousMemento;
				}

				if (callGq)
				{
					GQ();
				}

				// The root's contents are already in their final frame, so they move by zero;
				// nested groups get their own deltas inside the recursion.
				MoveGroupContents( grouping.Z, 0d, 0d );
				UpdateEdgePaths();
			}
			finally
			{
				// Each replacement is undone with TE before the map behind it is released.
				if (nodeIdReplacement != null)
				{
					nodeIdReplacement.TE();
					graph.EC( nodeIdMap );
					nodeIdMap = null;
				}

				if (edgeIdReplacement != null)
				{
					edgeIdReplacement.TE();
					graph.SC( edgeIdMap );
					edgeIdMap = null;
				}

				graph.SC( edgeInfos );
				graph.EC( groupInfos );
				graph.EC( auxiliaryNodeMap );
				graph.EC( componentMap );

				if (ownIds)
				{
					graph.TC( ADE.S );
					graph.TC( ADE.P );

					graph.EC( (IEE) nodeIds );
					graph.SC( (XBE) edgeIds );
				}

				graph.TC( VPE.G );
				graph.EC( nodeTypeMap );
				nodeTypeMap = null;

				if (candidateReplacement != null)
				{
					candidateReplacement.TE();
					graph.SC( portCandidateMap );
					portCandidateMap = null;
				}

				sourcePortConstraintReplacement.TE();
				layoutGraph.SC( sourcePortConstraintMap );
				sourcePortConstraintMap = null;

				targetPortConstraintReplacement.TE();
				layoutGraph.SC( targetPortConstraintMap );
				targetPortConstraintMap = null;

				if (sourceGroupIdReplacement != null)
				{
					sourceGroupIdReplacement.TE();
					layoutGraph.SC( sourceGroupIdMap );
					sourceGroupIdMap = null;
				}

				if (targetGroupIdReplacement != null)
				{
					targetGroupIdReplacement.TE();
					layoutGraph.SC( targetGroupIdMap );
					targetGroupIdMap = null;
				}

				sourceGroupIds = null;
				targetGroupIds = null;
				sourcePortConstraints = null;
				targetPortConstraints = null;
				auxiliaryNodeMap = null;
				componentMap = null;
				hider = null;
				layoutGraph = null;
				edgeInfos = null;
				groupInfos = null;
				if (grouping != null)
				{
					grouping.W();
				}
				grouping = null;
			}
		}

		// sorts the port candidates of the edge by the end they belong to
		private void CollectPortCandidates( ABE edge, EdgeInfo info )
		{
			// Edges for which grouping.H holds keep the shared empty candidate arrays.
			if (grouping.H( edge ))
				return;

			OBE candidateProvider = layoutGraph.RE( JDE.S );
			if (candidateProvider == null)
				return;

			ZDE[] candidates = (ZDE[]) candidateProvider.Q( edge );
			if (candidates == null)
				return;

			DBE sourceCandidates = new IES( 4 );
			DBE targetCandidates = new IES( 4 );
			DBE anyCandidates = new IES( 4 );
			for (int i = 0; i < candidates.Length; i++)
			{
				ZDE candidate = candidates[i];
				AHE direction = candidate.Q;
				// NE is tested first, so a candidate with both NE and LE set counts as a source
				// candidate. One with neither set is usable at either end, and LE alone marks a
				// target candidate.
				if (direction.NE)
					sourceCandidates.M( candidate );
				else if (!direction.LE)
					anyCandidates.M( candidate );
				else
					targetCandidates.M( candidate );
			}

			// An array is only replaced when it has items, so an empty class keeps the shared
			// empty default from EdgeInfo.
			if (sourceCandidates.Count > 0)
				info.SourceCandidates = (ZDE[]) ((DES) sourceCandidates).GE( new ZDE[sourceCandidates.Count] );
			if (targetCandidates.Count > 0)
				info.TargetCandidates = (ZDE[]) ((DES) targetCandidates).GE( new ZDE[targetCandidates.Count] );
			if (anyCandidates.Count > 0)
				info.AnyCandidates = (ZDE[]) ((DES) anyCandidates).GE( new ZDE[anyCandidates.Count] );
		}

		private ZDE[] Concat( ZDE[] first, ZDE[] second )
		{
			// Returns one argument unchanged when the other is null or empty, so the result may be
			// the same array object as an input. Only when both have items is a new array made,
			// with first's items ahead of second's.
			if (first == null || first.Length == 0)
				return second;
			if (second == null || second.Length == 0)
				return first;

			ZDE[] result = new ZDE[first.Length + second.Length];
			System.Array.Copy( first, 0, result, 0, first.Length );
			System.Array.Copy( second, 0, result, first.Length, second.Length );
			return result;
		}

		// moves the contents of a group node, its inner edges and its port candidates
		private void MoveGroupContents( KSE group, double deltaX, double deltaY )
		{
			// Walks the direct children of group, moving each by the delta; nested group contents
			// follow recursively.
			QEE cell = grouping.Q( group ).LE;
			while (cell != null)
			{
				KSE child = (KSE) cell.K;
				layoutGraph.KN( child, deltaX, deltaY );
				GroupInfo info = (GroupInfo) groupInfos.Q( child );
				if (grouping.D( child ))
				{
					FQE childLayout = layoutGraph.IC( child );
					// A nested group without stored bounds passes on the same delta. Otherwise its
					// delta is its position after the move minus where its bounds were when it was
					// laid out. For example, bounds at x 10 with the node now at x 110 give 100.
					if (info.Bounds == null)
					{
						MoveGroupContents( child, deltaX, deltaY );
					}
					else
					{
						double childDeltaX = childLayout.R - info.Bounds.O;
						double childDeltaY = childLayout.K - info.Bounds.G;
						MoveGroupContents( child, childDeltaX, childDeltaY );
					}
				}

				// Only edges whose target's parent is this group are shifted, because their bends
				// lie in this group's frame.
				for (ABE edge = child.AE; edge != null; edge = edge.SE)
				{
					KSE target = edge.G;
					if (grouping.I( target ) == group)
					{
						NQE path = layoutGraph.ZC( edge );
						for (int i = path.T() - 1; i >= 0; i--)
						{
							RY point = path.R( i );
							path.K( i, point.S + deltaX, point.P + deltaY );
						}
					}
				}

				cell = cell.T();
			}

			// A null group has no GroupInfo, so the walk ends here for it; other groups also shift
			// the port candidates CM collected for them.
			if (group == null)
				return;

			GroupInfo groupInfo = (GroupInfo) groupInfos.Q( group );
			DBE candidates = groupInfo.PortCandidates;
			if (candidates == null)
				return;

			for (int i = candidates.Count - 1; i >= 0; i--)
			{
				ZDE candidate = (ZDE) candidates.NS( i );
				candidate.F( candidate.V + deltaX, candidate.I + deltaY );
			}
		}

		// builds the final edge paths from the paths collected on all levels
		private void UpdateEdgePaths()
		{
			MBE points = new MBE();

			REE nodes = layoutGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				FQE sourceLayout = layoutGraph.IC( node );

				for (ABE edge = node.AE; edge != null; edge = edge.SE)
				{
					EdgeInfo info = (EdgeInfo) edgeInfos.Q( edge );
					DBE sourcePath = info.SourcePath;
					DBE targetPath = info.TargetPath;
					// Edges with neither path were routed inside a single level and keep those
					// bends, as shifted by MoveGroupContents.
					if ((sourcePath == null || sourcePath.Count < 1) && (targetPath == null || targetPath.Count < 1))
						continue;

					FQE targetLayout = layoutGraph.IC( edge.G );
					NQE path = layoutGraph.ZC( edge );
					// The old bends are cleared; the port offsets are taken from the first entry
					// of each path.
					path.V();
					points.Clear();

					if (sourcePath != null && sourcePath.Count > 0)
					{
						// The first entry holds the source port offset and becomes the running
						// position once the source center (R plus half F, K plus half V) is added.
						// Each later entry is a step from the previous point and is made absolute
						// in place. Example: a node at (100,50), size 40x20, with offset (0,10)
						// starts at (120,70), and steps (0,30) then (50,0) give (120,100) and
						// (170,100).
						QY.ZY current = (QY.ZY) sourcePath.NS( 0 );
						path.I = new RY( current.S, current.P );
						current.S += sourceLayout.R + sourceLayout.F * 0.5;
						current.P += sourceLayout.K + sourceLayout.V * 0.5;
						for (int i = 1; i < sourcePath.Count; i++)
						{
							QY.ZY point = (QY.ZY) sourcePath.NS( i );
							point.S = current.S = current.S + point.S;
							point.P = current.P = current.P + point.P;
							points.M( point );
						}
					}

					// Target points are inserted relative to the last source point captured here
					// rather than appended, because the target path was recorded from the target
					// end backward.
					QEE insertionPoint = points.TE;
					if (targetPath != null && targetPath.Count > 0)
					{
						QY.ZY current = (QY.ZY) targetPath.NS( 0 );
						path.Z = new RY( current.S, current.P );
						current.S += targetLayout.R + targetLayout.F * 0.5;
						current.P += targetLayout.K + targetLayout.V * 0.5;
						for (int i = 1; i < targetPath.Count; i++)
						{
							QY.ZY point = (QY.ZY) targetPath.NS( i );
							point.S = current.S = current.S + point.S;
							point.P = current.P = current.P + point.P;
							points.O( point, insertionPoint );
						}
					}

					// remove duplicate and collinear points
					RY start = layoutGraph.YN( edge );
					// Checking starts from the source port location. The end port location is
					// appended as a sentinel so the last bend is compared against it, and the
					// sentinel is removed after the loop.
					double lastX = start.S;
					double lastY = start.P;
					bool sameY = false;
					bool sameX = false;
					double epsilon = 0.001;
					RY end = layoutGraph.ON( edge );
					points.M( new QY.ZY( end.S, end.P ) );

					// A point within 0.001 of the previous one is dropped (its predecessor, when
					// it has one), and a point that continues a horizontal or vertical run removes
					// the middle point. Example: start (0,0), points (0,10),(0,20),(5,20), end
					// (5,20). (0,10) is dropped as collinear, (5,20) is dropped as a duplicate of
					// the end, and after the sentinel goes only the bend (0,20) remains.
					for (QEE cell = points.LE; cell != null; cell = cell.T())
					{
						QY.ZY point = (QY.ZY) cell.K;
						if (System.Math.Abs( point.S - lastX ) < epsilon && System.Math.Abs( point.P - lastY ) < epsilon)
						{
							if (cell.R() == null)
								points.ME( cell );
							else
								points.ME( cell.R() );
						}
						else
						{
							if (sameY && System.Math.Abs( lastY - point.P ) < epsilon)
								points.ME( cell.R() );
							else if (sameX && System.Math.Abs( lastX - point.S ) < epsilon)
								points.ME( cell.R() );

							sameY = System.Math.Abs( lastY - point.P ) < epsilon;
							sameX = System.Math.Abs( lastX - point.S ) < epsilon;
							lastX = point.S;
							lastY = point.P;
						}
					}

					// Drops the sentinel end point; the remaining points become bends in list
					// order.
					points.ME( points.TE );
					for (QEE cell = points.LE; cell != null; cell = cell.T())
					{
						QY.ZY point = (QY.ZY) cell.K;
						path.F( point.S, point.P );
					}
				}

				nodes.G();
			}
		}

		/// <summary>
		/// Lays out the given level of the group hierarchy after laying out its
		/// nested group nodes.
		/// </summary>
		/// <param name="group">the group node of the level, or null for the top level.</param>
		/// <param name="children">the nodes of the level.</param>
		/// <param name="mementoOnly">whether the level is only laid out to collect mementos.</param>
		protected virtual JY CM( KSE group, VSE children, bool mementoOnly )
		{
			// An empty level returns null, which the recursion treats as a group with nothing laid
			// out.
			if (children.G)
				return null;

			// groupId goes into the tuple ids of this level. sourceOutTag and targetInTag wrap a
			// provider's group id value together with the side of the group border it crosses.
			object groupId = (group != null && nodeIds != null) ? nodeIds.Q( group ) : null;
			object sourceOutTag = Tuple.S( SourceOutEdgeTag, groupId );
			object targetInTag = Tuple.S( TargetInEdgeTag, groupId );

			// lay out the nested group nodes first
			QVC levelNodes = new IAC();
			for (QEE cell = children.LE; cell != null; cell = cell.T())
			{
				KSE child = (KSE) cell.K;
				levelNodes.M( child );
				// In memento-only mode nested groups are not laid out, so each one acts here as a
				// plain node.
				if (!grouping.D( child ) || mementoOnly)
					continue;

				JY childBounds = CM( child, grouping.Q( child ), false );
				if (childBounds == null)
					continue;

				// Offsets of edges at the nested group whose constraint has D set are scaled by
				// the ratio of laid-out bounds to current node size. For example, node width 40,
				// bounds width 80 and source offset x 10 give 20.
				if (adjustPortOffsets)
				{
					FQE childLayout = layoutGraph.IC( child );
					double scaleX = childBounds.W / childLayout.F;
					double scaleY = childBounds.BE / childLayout.V;

					if (targetPortConstraints != null)
					{
						for (ABE edge = child.IE; edge != null; edge = edge.CE)
						{
							RHE constraint = (RHE) targetPortConstraints.Q( edge );
							if (constraint != null && constraint.D)
							{
								RY offset = layoutGraph.JN( edge );
								layoutGraph.UN( edge, new RY( offset.S * scaleX, offset.P * scaleY ) );
							}
						}
					}

					if (sourcePortConstraints != null)
					{
						for (ABE edge = child.AE; edge != null; edge = edge.SE)
						{
							RHE constraint = (RHE) sourcePortConstraints.Q( edge );
							if (constraint != null && constraint.D)
							{
								RY offset = layoutGraph.DN( edge );
								layoutGraph.HN( edge, new RY( offset.S * scaleX, offset.P * scaleY ) );
							}
						}
					}
				}

				LY childSize = layoutGraph.NN( child );
				// A node whose P size is at most 1 is resized to 1.01 by 1.01.
				if (childSize.P <= 1d)
				{
					layoutGraph.TN( child, 1.01, 1.01 );
				}
			}

			// replace edges into and out of nested group nodes by edges of this level
			QVC handledEdges = new IAC();
			UBE levelEdges = new UBE();
			for (QEE cell = children.LE; cell != null; cell = cell.T())
			{
				KSE child = (KSE) cell.K;
				if (!grouping.D( child ))
					continue;

				// Edges entering the child are redirected from the source's representative on this
				// level, found with grouping.G. Edges whose representative is not a child of this
				// group are skipped here.
				for (QEE edgeCell = grouping.U( child ).LE; edgeCell != null; edgeCell = edgeCell.T())
				{
					ABE original = (ABE) edgeCell.K;
					if (handledEdges.Contains( original ))
						continue;

					EdgeInfo info = (EdgeInfo) edgeInfos.Q( original );
					KSE originalSource = original.O;
					KSE source = grouping.G( originalSource, group );
					if (source == null || grouping.I( source ) != group)
						continue;

					// The replacement edge ends at the point stored when the child was laid out,
					// which is relative to the child's center, and gets a strong North constraint.
					ABE edge = layoutGraph.ZE( source, child );
					if (edgeIdMap != null)
						edgeIdMap.H( edge, Tuple.S( InEdgeTag, edgeIds.Q( original ), nodeIds.Q( source ), nodeIds.Q( child ) ) );

					NQE path = layoutGraph.ZC( edge );
					path.Z = new RY( info.TargetPoint.S, info.TargetPoint.P );
					targetPortConstraintMap.H( edge, StrongNorth );
					StoreTuple( targetGroupIdMap, edge, targetInTag, targetGroupIds, original );

					// When the original source is on this level, the edge keeps its real source
					// end: group id, source and either-end candidates, port offset and constraint.
					// A weak South constraint is added only when source is the child itself and no
					// constraint was given.
					if (source == originalSource)
					{
						CopyValue( sourceGroupIdMap, edge, sourceGroupIds, original );
						if ((info.SourceCandidates != null && info.SourceCandidates.Length > 0)
							|| (info.AnyCandidates != null && info.AnyCandidates.Length > 0))
						{
							if (info.SourceCandidates == null)
								portCandidateMap.H( edge, info.AnyCandidates );
							else if (info.AnyCandidates == null)
								portCandidateMap.H( edge, info.SourceCandidates );
							else
								portCandidateMap.H( edge, Concat( info.SourceCandidates, info.AnyCandidates ) );
						}

						object constraint = null;
						if (sourcePortConstraints != null)
						{
							layoutGraph.HN( edge, layoutGraph.DN( original ) );
							constraint = sourcePortConstraints.Q( original );
						}
						if (source == child && constraint == null)
							constraint = RHE.PE( DME.South, false );
						sourcePortConstraintMap.H( edge, constraint );
					}
					else
					{
						StoreTuple( sourceGroupIdMap, edge, sourceOutTag, sourceGroupIds, original );
						sourcePortConstraintMap.H( edge, StrongSouth );
						path.I = new RY( info.SourcePoint.S, info.SourcePoint.P );
						if (info.AnyCandidates != null && info.AnyCandidates.Length > 0)
							portCandidateMap.H( edge, info.AnyCandidates );
					}

					levelEdges.M( edge );
					handledEdges.M( original );
					// The replacement edge is mapped to its original so that its route piece can
					// be stored on the original after layout.
					edgeInfos.H( edge, original );
				}

				// Out-edges of the nested group mirror the loop above with source and target
				// swapped; combined candidates list either-end ones first here.
				for (QEE edgeCell = grouping.O( child ).LE; edgeCell != null; edgeCell = edgeCell.T())
				{
					ABE original = (ABE) edgeCell.K;
					if (handledEdges.Contains( original ))
						continue;

					EdgeInfo info = (EdgeInfo) edgeInfos.Q( original );
					KSE originalTarget = original.G;
					KSE target = grouping.G( originalTarget, group );
					if (target == null || grouping.I( target ) != group)
						continue;

					ABE edge = layoutGraph.ZE( child, target );
					if (edgeIdMap != null)
						edgeIdMap.H( edge, Tuple.S( OutEdgeTag, edgeIds.Q( original ), nodeIds.Q( child ), nodeIds.Q( target ) ) );

					NQE path = layoutGraph.ZC( edge );
					path.I = new RY( info.SourcePoint.S, info.SourcePoint.P );
					sourcePortConstraintMap.H( edge, StrongSouth );
					StoreTuple( sourceGroupIdMap, edge, sourceOutTag, sourceGroupIds, original );

					if (target == originalTarget)
					{
						CopyValue( targetGroupIdMap, edge, targetGroupIds, original );
						if ((info.TargetCandidates != null && info.TargetCandidates.Length > 0)
							|| (info.AnyCandidates != null && info.AnyCandidates.Length > 0))
						{
							if (info.TargetCandidates == null)
								portCandidateMap.H( edge, info.AnyCandidates );
							else if (info.AnyCandidates == null)
								portCandidateMap.H( edge, info.TargetCandidates );
							else
								portCandidateMap.H( edge, Concat( info.AnyCandidates, info.TargetCandidates ) );
						}

						object constraint = null;
						if (targetPortConstraints != null)
						{
							layoutGraph.UN( edge, layoutGraph.JN( original ) );
							constraint = targetPortConstraints.Q( original );
						}
						if (target == child && constraint == null)
							constraint = RHE.PE( DME.North, false );
						targetPortConstraintMap.H( edge, constraint );
					}
					else
					{
						StoreTuple( targetGroupIdMap, edge, targetInTag, targetGroupIds, original );
						targetPortConstraintMap.H( edge, StrongNorth );
						path.Z = new RY( info.TargetPoint.S, info.TargetPoint.P );
						if (info.AnyCandidates != null && info.AnyCandidates.Length > 0)
							portCandidateMap.H( edge, info.AnyCandidates );
					}

					levelEdges.M( edge );
					handledEdges.M( original );
					edgeInfos.H( edge, original );
				}
			}

			// hide everything that does not belong to this level
			for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
			{
				// Nodes and edges created after this pass are not hidden; replacement edges join
				// level nodes, so they stay visible.
				KSE node = nodes.RE;
				if (!levelNodes.Contains( node ))
					hider.J( node );
			}

			// dummy nodes at the top for edges entering the group node
			IVC dummyByGroupId = new VAC();
			VSE upperDummies = new VSE();
			for (QEE cell = grouping.U( group ).LE; cell != null; cell = cell.T())
			{
				ABE original = (ABE) cell.K;
				EdgeInfo info = (EdgeInfo) edgeInfos.Q( original );
				KSE originalTarget = original.G;
				KSE target = grouping.G( originalTarget, group );
				KSE dummy = null;
				object portGroupId = targetGroupIds != null ? targetGroupIds.Q( original ) : null;
				if (portGroupId != null)
					dummy = (KSE) dummyByGroupId.M( portGroupId );

				if (dummy == null)
				{
					dummy = layoutGraph.IE();
					nodeTypeMap.H( dummy, VPE.EE );
					layoutGraph.TN( dummy, 0d, 0d );
					upperDummies.M( dummy );
					if (portGroupId == null)
					{
						if (nodeIdMap != null)
							nodeIdMap.H( dummy, Tuple.S( UpperDummyNodeTag, edgeIds.Q( original ), nodeIds.Q( group ) ) );
					}
					else
					{
						dummyByGroupId.D( portGroupId, dummy );
						if (nodeIdMap != null)
							nodeIdMap.H( dummy, Tuple.S( UpperGroupNodeTag, portGroupId, nodeIds.Q( group ) ) );
					}
				}

				ABE edge = layoutGraph.ZE( dummy, target );
				if (edgeIdMap != null)
					edgeIdMap.H( edge, Tuple.S( InEdgeTag, edgeIds.Q( original ), nodeIds.Q( group ), nodeIds.Q( target ) ) );

				if (sourceGroupIdMap != null)
				{
					// targetGroupIds is non-null here because sourceGroupIdMap exists only when
					// both group id providers are bound. The id becomes the dummy edge's source
					// group id and, tagged or plain, its target group id.
					object targetGroupId = targetGroupIds.Q( original );
					if (targetGroupId != null)
					{
						sourceGroupIdMap.H( edge, targetGroupId );
						if (target != originalTarget)
							StoreTuple( targetGroupIdMap, edge, targetInTag, targetGroupIds, original );
						else
							targetGroupIdMap.H( edge, targetGroupId );
					}
				}

				// An edge that ends inside a nested group targets that group's stored entry point
				// with a strong North constraint; an edge to its real target keeps the original
				// constraint, offset and target candidates.
				if (target != originalTarget)
				{
					NQE path = layoutGraph.ZC( edge );
					path.Z = new RY( info.TargetPoint.S, info.TargetPoint.P );
					targetPortConstraintMap.H( edge, StrongNorth );
				}
				else
				{
					if (targetPortConstraints != null)
					{
						targetPortConstraintMap.H( edge, targetPortConstraints.Q( original ) );
						layoutGraph.UN( edge, layoutGraph.JN( original ) );
					}
					if (info.TargetCandidates != null && info.TargetCandidates.Length > 0)
						portCandidateMap.H( edge, info.TargetCandidates );
				}

				edgeInfos.H( edge, original );
			}

			// DelegatingStage puts these dummies into the first layer during the base layout.
			stage.SetTopNodes( upperDummies );
			// The lookup is cleared so that lower dummies never merge with upper ones of the same
			// id.
			dummyByGroupId.U();

			// dummy nodes at the bottom for edges leaving the group node
			VSE lowerDummies = new VSE();
			// Edges leaving the group mirror the upper dummies, ending at bottom dummies that
			// DelegatingStage puts into the last layer.
			for (QEE cell = grouping.O( group ).LE; cell != null; cell = cell.T())
			{
				ABE original = (ABE) cell.K;
				EdgeInfo info = (EdgeInfo) edgeInfos.Q( original );
				KSE originalSource = original.O;
				KSE source = grouping.G( originalSource, group );
				KSE dummy = null;
				object portGroupId = sourceGroupIds != null ? sourceGroupIds.Q( original ) : null;
				if (portGroupId != null)
					dummy = (KSE) dummyByGroupId.M( portGroupId );

				if (dummy == null)
				{
					dummy = layoutGraph.IE();
					nodeTypeMap.H( dummy, VPE.EE );
					layoutGraph.TN( dummy, 0d, 0d );
					lowerDummies.M( dummy );
					if (portGroupId == null)
					{
						if (nodeIdMap != null)
							nodeIdMap.H( dummy, Tuple.S( LowerDummyNodeTag, edgeIds.Q( original ), nodeIds.Q( group ) ) );
					}
					else
					{
						dummyByGroupId.D( portGroupId, dummy );
						if (nodeIdMap != null)
							nodeIdMap.H( dummy, Tuple.S( LowerGroupNodeTag, portGroupId, nodeIds.Q( group ) ) );
					}
				}

				ABE edge = layoutGraph.ZE( source, dummy );
				if (edgeIdMap != null)
					edgeIdMap.H( edge, Tuple.S( OutEdgeTag, edgeIds.Q( original ), nodeIds.Q( source ), nodeIds.Q( group ) ) );

				if (sourceGroupIdMap != null)
				{
					object sourceGroupId = sourceGroupIds.Q( original );
					if (sourceGroupId != null)
					{
						if (source != originalSource)
							StoreTuple( sourceGroupIdMap, edge, sourceOutTag, sourceGroupIds, original );
						else
							sourceGroupIdMap.H( edge, sourceGroupId );
						targetGroupIdMap.H( edge, sourceGroupId );
					}
				}

				if (source == originalSource)
				{
					if (sourcePortConstraints != null)
					{
						sourcePortConstraintMap.H( edge, sourcePortConstraints.Q( original ) );
						layoutGraph.HN( edge, layoutGraph.DN( original ) );
					}
					if (info.SourceCandidates != null && info.SourceCandidates.Length > 0)
						portCandidateMap.H( edge, info.SourceCandidates );
				}
				else
				{
					NQE path = layoutGraph.ZC( edge );
					path.I = new RY( info.SourcePoint.S, info.SourcePoint.P );
					sourcePortConstraintMap.H( edge, StrongSouth );
				}

				edgeInfos.H( edge, original );
			}

			stage.SetBottomNodes( lowerDummies );

			try
			{
				// The group's replacement id is passed to YQ only while this level is laid out,
				// and is reset in finally even if the layout throws.
				if (nodeIdMap != null && group != null)
				{
					((VPE.FPE) this.YQ).S( nodeIdMap.Q( group ) );
				}

				// Lays out only the visible level graph; coreLayouter is BaseLayouter or, in the
				// recording pass, the MementoStage.
				coreLayouter.PF( layoutGraph );
			}
			finally
			{
				if (nodeIdMap != null && group != null)
				{
					((VPE.FPE) this.YQ).S( null );
				}
			}

			JY bounds;
			// Memento-only runs keep no routes: the temporary edges and dummies are removed and
			// null is returned.
			if (mementoOnly)
			{
				bounds = null;
				for (QEE cell = levelEdges.LE; cell != null; cell = cell.T())
				{
					layoutGraph.ME( (ABE) cell.K );
				}
				for (QEE cell = lowerDummies.LE; cell != null; cell = cell.T())
				{
					layoutGraph.QE( (KSE) cell.K );
				}
				for (QEE cell = upperDummies.LE; cell != null; cell = cell.T())
				{
					layoutGraph.QE( (KSE) cell.K );
				}
			}
			else
			{
				OBE portCandidates = layoutGraph.RE( JDE.S );
				if (group == null)
				{
					// The root level uses a default JY.DY as its bounds.
					bounds = new JY.DY();
				}
				else
				{
					bounds = groupBoundsCalculator.I( layoutGraph, group, children );
					GroupInfo groupInfo = (GroupInfo) groupInfos.Q( group );
					groupInfo.Bounds = bounds;
					// Every port candidate on the level's visible edges is gathered for the group,
					// so MoveGroupContents can shift them when the group moves.
					if (portCandidates != null)
					{
						DBE candidates = new IES( 10 );
						for (REE nodes = layoutGraph.IS(); nodes.O; nodes.G())
						{
							for (ABE edge = nodes.RE.AE; edge != null; edge = edge.SE)
							{
								ZDE[] edgeCandidates = (ZDE[]) portCandidates.Q( edge );
								if (edgeCandidates != null)
								{
									for (int i = edgeCandidates.Length - 1; i >= 0; i--)
									{
										candidates.M( edgeCandidates[i] );
									}
								}
							}
						}
						groupInfo.PortCandidates = candidates;
					}
				}

				// Border offsets are stored relative to the center of the group bounds, so they
				// stay valid after MoveGroupContents shifts the group.
				double originX = bounds.LE + bounds.W * 0.5;
				double originY = bounds.TE + bounds.BE * 0.5;

				// store the path pieces of the replacement edges relative to their ends
				for (QEE cell = levelEdges.LE; cell != null; cell = cell.T())
				{
					// Steps are measured from the edge's source port location, so chaining them
					// later from the previous piece's end rebuilds the route. The port offset
					// leads the path only when this level holds the original source.
					ABE edge = (ABE) cell.K;
					ABE original = (ABE) edgeInfos.Q( edge );
					DBE sourcePath = SourcePath( original );
					NQE path = layoutGraph.ZC( edge );
					RY sourcePoint = path.I;
					if (edge.O == original.O)
						sourcePath.M( new QY.ZY( sourcePoint.S, sourcePoint.P ) );

					RY last = layoutGraph.YN( edge );
					for (int i = 0; i < path.T(); i++)
					{
						RY bend = path.R( i );
						sourcePath.M( new QY.ZY( bend.S - last.S, bend.P - last.P ) );
						last = bend;
					}

					// An edge that stops at a nested group stores a last step to its end. An edge
					// that reaches the original target starts the target path with its port offset
					// instead.
					if (edge.G != original.G)
					{
						RY end = layoutGraph.ON( edge );
						sourcePath.M( new QY.ZY( end.S - last.S, end.P - last.P ) );
					}
					else
					{
						DBE targetPath = TargetPath( original );
						RY targetPoint = path.Z;
						targetPath.M( new QY.ZY( targetPoint.S, targetPoint.P ) );
					}

					layoutGraph.ME( edge );
				}

				// Upper dummy edges are stored into the original's target path walking backward:
				// the target offset if this level holds the real target, then bends from the end
				// back, then the step to the dummy. The dummy's position relative to the bounds
				// center becomes the point where the edge enters the group one level up.
				for (QEE cell = upperDummies.LE; cell != null; cell = cell.T())
				{
					KSE dummy = (KSE) cell.K;
					for (ABE edge = dummy.AE; edge != null; edge = edge.SE)
					{
						ABE original = (ABE) edgeInfos.Q( edge );
						DBE targetPath = TargetPath( original );
						NQE path = layoutGraph.ZC( edge );
						if (edge.G == original.G)
						{
							RY targetPoint = path.Z;
							targetPath.M( new QY.ZY( targetPoint.S, targetPoint.P ) );
						}

						RY last = layoutGraph.ON( edge );
						for (int i = path.T() - 1; i >= 0; i--)
						{
							RY bend = path.R( i );
							targetPath.M( new QY.ZY( bend.S - last.S, bend.P - last.P ) );
							last = bend;
						}

						RY start = layoutGraph.YN( edge );
						targetPath.M( new QY.ZY( start.S - last.S, start.P - last.P ) );
						SetTargetOffset( original, start.S - originX, start.P - originY );
					}
					layoutGraph.QE( dummy );
				}

				for (QEE cell = lowerDummies.LE; cell != null; cell = cell.T())
				{
					KSE dummy = (KSE) cell.K;
					for (ABE edge = dummy.IE; edge != null; edge = edge.CE)
					{
						ABE original = (ABE) edgeInfos.Q( edge );
						DBE sourcePath = SourcePath( original );
						NQE path = layoutGraph.ZC( edge );
						if (edge.O == original.O)
						{
							RY sourcePoint = path.I;
							sourcePath.M( new QY.ZY( sourcePoint.S, sourcePoint.P ) );
						}

						RY last = layoutGraph.YN( edge );
						for (int i = 0; i < path.T(); i++)
						{
							RY bend = path.R( i );
							sourcePath.M( new QY.ZY( bend.S - last.S, bend.P - last.P ) );
							last = bend;
						}

						RY end = layoutGraph.ON( edge );
						sourcePath.M( new QY.ZY( end.S - last.S, end.P - last.P ) );
						// The dummy's position becomes where the original edge leaves the group,
						// relative to the group's center.
						SetSourceOffset( original, end.S - originX, end.P - originY );
					}
					layoutGraph.QE( dummy );
				}
			}

			// All nodes hidden for this level are shown again before returning.
			this.hider.Q();
			return bounds;
		}

		// lays out all levels once to collect the sequencer mementos of the groups
		private IVC CollectGroupMementos()
		{
			// KLS is built over the current sequencer. The core layouter, stage and drawer are
			// saved so the finally block can restore them even if a level fails.
			KLS memento = new KLS( ZQ );
			YCE previousCoreLayouter = coreLayouter;
			DelegatingStage previousStage = stage;
			WCE previousDrawer = QQ;

			try
			{
				// MementoStage takes over as stage, as the base's layerer, sequencer and drawer,
				// and as core layouter, wrapping the same delegates.
				MementoStage mementoStage = new MementoStage( this, memento );
				mementoStage.drawer = previousStage.drawer;
				mementoStage.sequencer = previousStage.sequencer;
				mementoStage.layerer = previousStage.layerer;
				stage = mementoStage;

				base.QQ = stage;
				base.ZQ = stage;
				base.IQ = stage;

				coreLayouter = mementoStage;

				VSE groups = grouping.M( grouping.Z );
				// Groups are visited from the tail of grouping.M's list backward, skipping
				// non-groups and groups without children. Each group is laid out flat in
				// memento-only mode under its node id, and the root follows with a null id.
				for (QEE cell = groups.TE; cell != null; cell = cell.R())
				{
					KSE group = (KSE) cell.K;
					if (!grouping.D( group ))
						continue;

					VSE children = grouping.Q( group );
					if (children.Count <= 0)
						continue;

					mementoStage.currentGroupId = nodeIds.Q( group );
					CM( group, children, true );
				}

				mementoStage.currentGroupId = null;
				CM( grouping.Z, grouping.Q( grouping.Z ), true );
				// After the root level, S(null) is called on the memento, and the IVC returned by
				// S() is the result.
				memento.S( null );
				return memento.S();
			}
			finally
			{
				coreLayouter = previousCoreLayouter;
				stage = previousStage;
				base.QQ = stage;
				base.ZQ = stage;
				base.IQ = stage;
				// Restores the saved drawer through the QQ setter, which also puts the stage back
				// into base.QQ.
				QQ = previousDrawer;
			}
		}

		// stores the value of the provider as a tagged tuple
		private static void StoreTuple(
			XBE map,
			object key,
			object tag,
			OBE provider,
			object dataKey )
		{
			// Writes nothing when the map or provider is missing or the provider has no value for
			// dataKey; otherwise the value is stored wrapped in a tuple with tag.
			if (map != null && provider != null)
			{
				object value = provider.Q( dataKey );
				if (value != null)
					map.H( key, Tuple.S( tag, value ) );
			}
		}

		// copies the value of the provider
		private static void CopyValue(
			XBE map,
			object key,
			OBE provider,
			object dataKey )
		{
			// Like StoreTuple but stores the provider's value as it is, untagged.
			if (map != null && provider != null)
			{
				object value = provider.Q( dataKey );
				if (value != null)
					map.H( key, value );
			}
		}

		/// <summary>
		/// See <see cref="VPE.PF" />.
		/// </summary>
		/// <seealso cref="VPE.PF" />
		public override void PF( FZE graph)
		{
			base.PF(graph);
		}

		private void SetSourceOffset( ABE edge, double x, double y)
		{
			// edge must be an original edge, whose edgeInfos entry is an EdgeInfo; the existing
			// point object is overwritten in place.
			EdgeInfo info = (EdgeInfo) edgeInfos.Q( edge );
			info.SourcePoint.S = x;
			info.SourcePoint.P = y;
		}

		private void SetTargetOffset( ABE edge, double x, double y)
		{
			EdgeInfo info = (EdgeInfo) edgeInfos.Q( edge );
			info.TargetPoint.S = x;
			info.TargetPoint.P = y;
		}

		private DBE SourcePath( ABE edge)
		{
			// Created lazily; an edge that never crosses a level keeps null, which UpdateEdgePaths
			// treats as nothing to rebuild.
			EdgeInfo info = (EdgeInfo) edgeInfos.Q( edge );
			if (info.SourcePath == null)
				info.SourcePath = new IES();

			return info.SourcePath;
		}

		private DBE TargetPath( ABE edge)
		{
			EdgeInfo info = (EdgeInfo) edgeInfos.Q( edge );
			if (info.TargetPath == null)
				info.TargetPath = new IES();

			return info.TargetPath;
		}

		/// <summary>
		/// See <see cref="VPE.ZQ" />.
		/// </summary>
		public override FNE ZQ
		{
			get
			{
				// Reads and writes go to the wrapped sequencer while base.ZQ stays pointed at the
				// stage; IQ and QQ below do the same for the layerer and the drawer.
				return stage.sequencer;
			}
			set
			{
				stage.sequencer = value;
				base.ZQ = stage;
			}
		}

		/// <summary>
		/// See <see cref="VPE.IQ" />.
		/// </summary>
		public override PNE IQ
		{
			get
			{
				return stage.layerer;
			}
			set
			{
				stage.layerer = value;
				base.IQ = stage;
			}
		}

		public virtual XIC NM
		{
			get
			{
				// The calculator that gives each laid-out group its bounds in CM; SZC by default.
				return groupBoundsCalculator;
			}
			set
			{
				groupBoundsCalculator = value;
			}
		}

		/// <summary>
		/// See <see cref="VPE.QQ" />.
		/// </summary>
		public override WCE QQ
		{
			get
			{
				return stage.drawer;
			}
			set
			{
				stage.drawer = value;
				base.QQ = stage;
			}
		}

		/// <summary>
		/// See <see cref="VPE.AQ" />.
		/// </summary>
		public override EPE AQ
		{
			set
			{
				// stage is null until the constructor body has run, so re-wrapping is skipped if
				// this setter runs earlier. Afterwards the drawer the base now holds is moved into
				// the stage.
				base.AQ = value;
				if (stage != null)
					QQ = base.QQ;
			}
		}

		/// <summary>
		/// See <see cref="VPE.SK" />.
		/// </summary>
		public override CPE SK
		{
			set
			{
				base.SK = value;
				if (stage != null)
					IQ = base.IQ;
			}
		}

		/// <summary>
		/// See <see cref="VPE.LK" />.
		/// </summary>
		internal virtual bool PM( FZE graph)
		{
			// Give the inner classes access to VPE's own LK and TK; calling this class's TK
			// instead would start the grouped layout again.
			return base.LK( graph);
		}

		/// <summary>
		/// See <see cref="VPE.TK" />.
		/// </summary>
		internal virtual void LM( FZE graph)
		{
			base.TK( graph);
		}

		public virtual bool TM
		{
			get
			{
				// Turns on scaling of strong port offsets at nested groups in CM.
				return this.adjustPortOffsets;
			}
			set
			{
				this.adjustPortOffsets = value;
			}
		}

		/// <summary>
		/// See <see cref="VPE.UQ" />.
		/// </summary>
		/// <seealso cref="VPE.UQ" />
		protected override VSE[] UQ( FZE graph,
			IEE partition, int cardinality)
		{
			// During a grouped layout each node with stored bounds is resized to them first, so
			// nested groups occupy their laid-out size at the outer level. groupInfos is null
			// outside TK, so nothing is resized then.
			if (this.groupInfos != null)
			{
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					GroupInfo info = (GroupInfo) groupInfos.Q( node );
					if (info != null && info.Bounds != null)
					{
						layoutGraph.TN( node, info.Bounds.W, info.Bounds.BE );
					}
				}
			}

			return base.UQ( graph, partition, cardinality);
		}

		public virtual bool RM
		{
			get
			{
				// Memento mode turns on the recording pass in TK and, when no ids are bound,
				// registers elements as their own ids.
				return mementoMode;
			}
			set
			{
				mementoMode = value;
			}
		}

		/// <summary>
		/// Path and port data of an edge collected on all levels.
		/// </summary>
		internal sealed class EdgeInfo
		{
			/// <summary>
			/// Relative route steps on the source side, added level by level from the innermost
			/// one; UpdateEdgePaths turns them into absolute bends.
			/// </summary>
			public DBE SourcePath;

			/// <summary>
			/// Route steps on the target side, recorded from the target end backward.
			/// </summary>
			public DBE TargetPath;

			/// <summary>
			/// Point where the edge leaves its enclosing group, relative to the center of that
			/// group's bounds; used as the source end of the replacement edge one level up.
			/// </summary>
			public QY.ZY SourcePoint;

			/// <summary>
			/// Point where the edge enters its enclosing group, relative to the bounds center.
			/// </summary>
			public QY.ZY TargetPoint;

			public int FirstCount;

			public int SecondCount;

			public double FirstValue;

			public double SecondValue;

			public ZDE[] SourceCandidates;

			public ZDE[] TargetCandidates;

			public ZDE[] AnyCandidates;

			internal EdgeInfo()
			{
				FirstValue = 0d;
				SecondValue = 0d;
				SourcePoint = new QY.ZY();
				TargetPoint = new QY.ZY();
				// All three candidate arrays start as one shared empty array, so Length can be
				// read without a null check.
				SourceCandidates = TargetCandidates = AnyCandidates = NoCandidates;
			}

			private static readonly ZDE[] NoCandidates = new ZDE[0];
		}

		/// <summary>
		/// Bounds and port candidates of a laid out group node.
		/// </summary>
		internal sealed class GroupInfo
		{
			/// <summary>
			/// Bounds from the group's own level, read by MoveGroupContents and UQ; null until the
			/// group is laid out and in memento-only runs.
			/// </summary>
			public JY Bounds;

			public DBE PortCandidates;

			internal GroupInfo()
			{
			}
		}

		/// <summary>
		/// Wraps the layerer, sequencer and drawer of the layouter.
		/// </summary>
		internal class DelegatingStage : PNE, FNE, WCE
		{
			internal PNE layerer;
			internal FNE sequencer;
			internal WCE drawer;
			/// <summary>
			/// Dummies set by CM for the current level; PZ puts them into the first and last layer.
			/// </summary>
			internal VSE topNodes;
			internal VSE bottomNodes;
			private readonly JPE owner;

			internal DelegatingStage(JPE owner)
			{
				this.owner = owner;
			}

			internal virtual void SetTopNodes( VSE nodes)
			{
				this.topNodes = nodes;
			}

			internal virtual void SetBottomNodes( VSE nodes)
			{
				this.bottomNodes = nodes;
			}

			/// <summary>
			/// Assigns the layers per connected component and puts the top and
			/// bottom nodes into the first and last layer.
			/// </summary>
			public virtual int PZ( FZE graph, IEE layers, UBE reversedEdges)
			{
				// Top and bottom dummies are hidden while the rest is layered, so they cannot land
				// in inner layers; top nodes found by PS get layer 0 first.
				KDC topBottomHider = new KDC( graph );
				bool hasTop = false;
				bool hasBottom = false;

				if (topNodes != null && topNodes.Count > 0)
				{
					for (QEE cell = topNodes.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						if (graph.PS( node ))
						{
							layers.G( node, 0 );
							topBottomHider.J( node );
							hasTop = true;
						}
					}
				}

				if (bottomNodes != null && bottomNodes.Count > 0)
				{
					for (QEE cell = bottomNodes.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						if (graph.PS( node ))
						{
							topBottomHider.J( node );
							hasBottom = true;
						}
					}
				}

				int extraLayers = (hasTop ? 1 : 0) + (hasBottom ? 1 : 0);

				int componentCount;
				// A TNE layerer gets the whole graph at once. Otherwise the components from PEE.S
				// are layered one at a time with the others hidden, and the largest layer count is
				// kept.
				if (layerer is TNE)
					componentCount = 1;
				else
					componentCount = PEE.S( graph, owner.componentMap );

				int layerCount;
				if (componentCount <= 1)
				{
					layerCount = layerer.PZ( graph, layers, reversedEdges );
				}
				else
				{
					layerCount = 0;
					KDC componentHider = new KDC( graph );
					for (int component = componentCount - 1; component >= 0; component--)
					{
						for (REE nodes = graph.IS(); nodes.O; nodes.G())
						{
							KSE node = nodes.RE;
							if (owner.componentMap.J( node ) != component)
								componentHider.J( node );
						}
						layerCount = System.Math.Max( layerCount, layerer.PZ( graph, layers, reversedEdges ) );
						componentHider.Q();
					}
				}

				// With top nodes present, every other visible node moves down one layer to free
				// layer 0.
				if (hasTop)
				{
					for (REE nodes = graph.IS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						layers.G( node, layers.J( node ) + 1 );
					}
				}

				topBottomHider.Q();

				if (hasTop)
				{
					for (QEE cell = topNodes.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						if (graph.PS( node ))
							layers.G( node, 0 );
					}
				}

				if (hasBottom)
				{
					for (QEE cell = bottomNodes.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						// Example: 3 inner layers with top and bottom dummies give inner nodes
						// layers 1 to 3, top nodes 0 and bottom nodes 4, and 5 is returned.
						if (graph.PS( node ))
							layers.G( node, layerCount + extraLayers - 1 );
					}
				}

				return layerCount + extraLayers;
			}

			public virtual VSE[] IZ( FZE graph, IEE layers, int layerCount)
			{
				VSE[] result = sequencer.IZ( graph, layers, layerCount);

				return result;
			}

			public virtual void LI( FZE graph, VSE[] layers, OBE portType)
			{
				OBE types = portType;
				this.drawer.LI(graph, layers, types);
			}

			public virtual IEE TI
			{
				// These setters only forward to the wrapped drawer; there are no getters.
				set {this.drawer.TI =value;}
			}

			public virtual double KI
			{
				set {drawer.KI =value;}
			}

			public virtual double GR
			{
				set {drawer.GR =value;}
			}

			public virtual double FI
			{
				set {drawer.FI =value;}
			}

			public virtual double RI
			{
				set {drawer.RI =value;}
			}
		}

		/// <summary>
		/// Stage that records the sequence of each level into a memento.
		/// </summary>
		internal sealed class MementoStage : DelegatingStage, YCE
		{
			internal KLS memento;
			internal object currentGroupId;
			private readonly JPE layouter;

			public MementoStage( JPE layouter, KLS memento) : base( layouter)
			{
				this.layouter = layouter;
				this.memento = memento;
			}

			public override VSE[] IZ( FZE graph, IEE layers, int layerCount)
			{
				// Records the level's graph, layer assignment, current top and bottom dummies, and
				// the id, port constraint and group id providers into the memento under
				// currentGroupId.
				this.memento.S( this.currentGroupId, graph, layers, layerCount, topNodes, bottomNodes,
					this.layouter.layoutGraph.RE(ADE.S), this.layouter.layoutGraph.RE(ADE.P),
					this.layouter.layoutGraph.RE(VHE.S), this.layouter.layoutGraph.RE(VHE.P),
					this.layouter.layoutGraph.RE(VHE.L), this.layouter.layoutGraph.RE(VHE.T));

				// Then returns a plain order, one list per layer with nodes in the graph's
				// iteration order; the wrapped sequencer is not called.
				VSE[] result = new VSE[layerCount];
				for (int i = 0; i < result.Length; i++)
					result[i] = new VSE();

				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					result[layers.J( nodes.RE )].M( nodes.RE );
				}
				return result;
			}

			/// <summary>
			/// The recording pass draws no coordinates.
			/// </summary>
			public override void LI( FZE graph, VSE[] layers, OBE portType)
			{
			}

			public bool RF(FZE graph) {
				return true;
			}

			/// <summary>
			/// As core layouter it runs VPE's own layout through LM, with this stage installed as
			/// layerer, sequencer and drawer.
			/// </summary>
			public void PF(FZE graph) {
				layouter.LM(graph);
			}
		}

		/// <summary>
		/// Runs the layout of the base class.
		/// </summary>
		internal class BaseLayouter : YCE
		{
			private readonly JPE owner;

			internal BaseLayouter( JPE owner)
			{
				this.owner = owner;
			}

			public virtual bool RF( FZE graph)
			{
				// Forwards to PM and LM, so each level in CM runs VPE's own LK and TK rather than
				// this class's overrides.
				return this.owner.PM( graph);
			}

			public virtual void PF( FZE graph)
			{
				this.owner.LM( graph);
			}
		}
	}
}
