/*
 * Chooses port candidates for the edges at each node of a hierarchic layout and turns the choices
 * into temporary port constraints and fixed port points. After layering, each node gets its own
 * min-cost flow network in which every incident edge sends one unit through a candidate; the
 * chosen candidates are kept per node in node2Candidates, or null when some edge found none. After
 * sequencing, the per-node hook sorts the node's edges and takes one of three routes: it spreads
 * the stored candidates over the edges by side, hands each edge its single candidate, or builds an
 * assignment graph. That graph is improved by simulated annealing and pairwise swaps, scored by
 * arc costs, crossings and over-used candidates. A SelfLoopPlacer takes part only when the
 * layering pass finds port labels among the restored self loops, and a time budget plus the
 * graph's abort handler shorten the after-sequencing search.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Algorithms.Geometry;
namespace zaldaNia.Layout.Hierarchic
{
	
	/// <summary>
	/// An optimizer that is aimed at modeling and minimizing crossings introduced via port candidates and related techniques.
	/// </summary>
	public class PortCandidateOptimizer:PortConstraintOptimizerBase
	{
		public PortCandidateOptimizer()
		{
			// Every run reuses this one SelfLoopPlacer; the border gap ratio accessors below read
			// and write its setting rather than a field of this class.
			this.reselectionStrategy = new SelfLoopPlacer();
		}
		
		/// <summary>
		/// Weight of one counted crossing: ComputeCosts adds crossingPenalty times the crossings
		/// found for each edge. Defaults to 10; zero makes the search ignore crossings, and a
		/// negative value throws ArgumentException before the field changes.
		/// </summary>
		public virtual double CrossingPenalty
		{
			get
			{
				return crossingPenalty;
			}
			
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Crossing penalty must be non-negative: " + value);
				}
				
				this.crossingPenalty = value;
			}
			
		}
		/// <summary>
		/// Time budget for the whole after-sequencing pass, compared in CallAbortCheck with the
		/// difference of LangSupport.GetFixedTimeMillis values since startOfAfterSequencing. The
		/// default long.MaxValue turns the time check off.
		/// </summary>
		internal virtual long GetMaximalDurationOfOptimizeAfterSequencing()
		{
			return this.maximalDurationOfOptimizeAfterSequencing;
		}
		
		internal virtual void  SetMaximalDurationOfOptimizeAfterSequencing(long maximalDurationOfOptimizeAfterSequencing)
		{
			this.maximalDurationOfOptimizeAfterSequencing = maximalDurationOfOptimizeAfterSequencing;
		}
		
		/// <summary>
		/// The value lives in the SelfLoopPlacer, not in this class.
		/// </summary>
		internal virtual double GetDefaultPortBorderGapRatio()
		{
			return this.reselectionStrategy.GetDefaultPortBorderGapRatio();
		}
		
		internal virtual void  SetDefaultPortBorderGapRatio(double defaultPortBorderGapRatio)
		{
			this.reselectionStrategy.SetDefaultPortBorderGapRatio(defaultPortBorderGapRatio);
		}
		
		/// <summary>
		/// When true, SimulatedAnnealing seeds its RandomSampler with a fixed seed, so the sequence
		/// of random moves repeats from run to run; when false each search draws from an unseeded
		/// sampler. Defaults to true.
		/// </summary>
		public virtual bool Deterministic
		{
			get
			{
				return false != deterministic;
			}
			
			set
			{
				this.deterministic = value;
			}
			
		}
		/// <summary>
		/// Extra cost for candidates that face against the flow: GetPenaltyCosts adds 6 times this
		/// value on top of 3 or 5, so with the default 1 such a candidate of an unreversed edge
		/// costs at least 11 in the flow network. Negative values throw.
		/// </summary>
		public virtual double BackLoopPenalty
		{
			get
			{
				return backLoopDistancePenalty;
			}
			
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Penalty value must be non-negative: " + value);
				}
				
				this.backLoopDistancePenalty = value;
			}
			
		}
		/// <summary>
		/// Number of cooling steps SimulatedAnnealing runs when CallAbortCheck allows the full
		/// search; each step multiplies the temperature by 0.85. Defaults to 20.
		/// </summary>
		internal virtual int GetSimulatedAnnealingCoolDownRounds()
		{
			return this.simulatedAnnealingCoolDownRounds;
		}
		
		internal virtual void  SetSimulatedAnnealingCoolDownRounds(int simulatedAnnealingCoolDownRounds)
		{
			this.simulatedAnnealingCoolDownRounds = simulatedAnnealingCoolDownRounds;
		}
		
		/// <summary>
		/// Scales the random moves per cooling step: innerRounds is this value times the assignment
		/// graph's arc count minus its edge count. Defaults to 5.
		/// </summary>
		internal virtual int GetSimulatedAnnealingInnerRoundsMultiplier()
		{
			return this.simulatedAnnealingInnerRoundsMultiplier;
		}
		
		internal virtual void  SetSimulatedAnnealingInnerRoundsMultiplier(int simulatedAnnealingInnerRoundsMultiplier)
		{
			this.simulatedAnnealingInnerRoundsMultiplier = simulatedAnnealingInnerRoundsMultiplier;
		}
		/// <summary>
		/// Charged in ComputeCosts once per edge beyond a candidate's allowed connections; with the
		/// default 100, a candidate limited to 1 but used by 3 edges adds 200. Negative values
		/// throw.
		/// </summary>
		public virtual double OverUsagePenalty
		{
			get
			{
				return overUsagePenalty;
			}
			
			set
			{
				if (value < 0)
				{
					throw new System.ArgumentException("Penalty cost must be non-negative: " + value);
				}
				
				this.overUsagePenalty = value;
			}
			
		}
		
		/// <summary>
		/// True when both ends of the edge lie in the same layer. GetPenaltyCosts then scores the
		/// candidate only by which end of the flow axis it faces, and BuildSinkFlowGraph checks
		/// such edges against the sides along that axis.
		/// </summary>
		private static bool IsInitialLongEdge(zaldaNia.Algorithms.Edge edge, ILayoutDataProvider layoutDataProvider)
		{
			return layoutDataProvider.GetNodeData(edge.Source).Layer == layoutDataProvider.GetNodeData(edge.Target).Layer;
		}
		
		/// <n>Checks if the given candidate is in a direction forbidden due to layout orientation. </n>
		private bool IsInLayoutOrientationForbiddenDirection(PortCandidate portCandidate)
		{
			// A vertical orientation reports North and South, a horizontal one West and East, so
			// the result says whether the candidate faces along the axis the layers follow; any
			// other orientation value gives false.
			switch (LayoutOrientation)
			{
				
				case LayoutOrientation.TopToBottom:
				case LayoutOrientation.BottomToTop:  {
					return portCandidate.IsInDirection(PortDirections.North) || portCandidate.IsInDirection(PortDirections.South);
				}
				
				case LayoutOrientation.LeftToRight:
				case LayoutOrientation.RightToLeft:  {
					return portCandidate.IsInDirection(PortDirections.West) || portCandidate.IsInDirection(PortDirections.East);
				}
				
				default:  {
					return false;
				}
				
			}
		}
		
		/// <n>Checks if the given candidate is in forward or reverse direction relative to the current layout orientation </n>
		private bool IsAgainstDirection(bool forward, PortCandidate portCandidate)
		{
			// The mask from InverseDirectionsInLayoutOrientation holds every direction except one
			// side and one flow flag; for an out-edge in a top-to-bottom layout those are North
			// and AgainstTheFlow. A candidate for which IsInDirection fails on that mask points
			// against the flow, and the method returns true.
			return !portCandidate.IsInDirection((PortDirections) (InverseDirectionsInLayoutOrientation(!forward)));
		}
		
		/// <summary>
		/// Forward gives the side the flow leaves through, backward the opposite one; LeftToRight
		/// gives East forward and West backward. TopToBottom and any unlisted orientation fall to
		/// the default branches, South forward and North backward.
		/// </summary>
		private static int GetDirectionInLayoutOrientation(LayoutOrientation layoutOrientation, bool forward)
		{
			if (!forward)
			{
				switch (layoutOrientation)
				{
					case LayoutOrientation.LeftToRight:
						return (int) PortDirections.West;
					case LayoutOrientation.BottomToTop:
						return (int) PortDirections.South;
					case LayoutOrientation.RightToLeft:
						return (int) PortDirections.East;
					default:
						return (int) PortDirections.North;
				}
			}
			switch (layoutOrientation)
			{
				case LayoutOrientation.LeftToRight:
					return (int) PortDirections.East;
				case LayoutOrientation.BottomToTop:
					return (int) PortDirections.North;
				case LayoutOrientation.RightToLeft:
					return (int) PortDirections.West;
				default:
					return (int) PortDirections.South;
			}
		}
		
		/// <n>Checks if the given candidate is in forward or reverse direction relative to the current layout orientation </n>
		private bool IsInDirection(bool forward, PortCandidate portCandidate)
		{
			// Tests one single side, where IsAgainstDirection tests a broad mask; GetPenaltyCosts
			// applies the against test first, so a candidate passing neither test gets the middle
			// cost of 1.
			return portCandidate.IsInDirection((PortDirections) (GetDirectionInLayoutOrientation(LayoutOrientation, forward)));
		}
		
		/// <n>Checks whether all out-edges of the given node lead to nodes whose port candidates share the same direction. </n>
		/// <param name="node">the node</param>
		/// <param name="provider">the port candidate data provider</param>
		/// <returns>
		/// <c>true</c> if no two candidates have different directions, 
		/// <c>false</c> otherwise.
		/// </returns>
		private static bool IsMixableCandidates(zaldaNia.Algorithms.Node node, IDataProvider provider)
		{
			// In BuildSinkFlowGraph the node is an edge's flow node, so this asks whether all
			// candidates the edge can still reach agree. Targets without a stored candidate, such
			// as the sink, are skipped, and zero or one candidate counts as agreeing.
			PortCandidate previous = null;
			
			for (IEdgeCursor ec = node.GetOutEdgeCursor(null); ec.Ok; ec.Next())
			{
				PortCandidate cur = (PortCandidate) provider.Get(ec.Edge.Target);
				if (cur != null)
				{
					if (previous != null && previous.Direction != cur.Direction)
					{
						return false;
					}
					previous = cur;
				}
			}
			
			return true;
		}
		
		/// <n>Checks whether more than one distinct candidate of the out-edges lies in the given direction set. </n>
		/// <param name="node"></param>
		/// <param name="provider">
		/// the port candidate data provider
		/// </param>
		/// <param name="directions">
		/// direction set
		/// </param>
		private bool IsOccupied(zaldaNia.Algorithms.Node node, IDataProvider provider, int directions)
		{
			// Each candidate's direction is first mapped into the layout orientation and tested
			// bit-wise against the given mask. Matches go into a set, so an equal candidate
			// reached twice counts once, and the scan stops as soon as two distinct ones are held;
			// zero or one match returns false.
			IObjectSet allTargets = new HashSet(8);
			
			for (IEdgeCursor outCursor = node.GetOutEdgeCursor(null); outCursor.Ok; outCursor.Next())
			{
				PortCandidate target = (PortCandidate) provider.Get(outCursor.Edge.Target);
				if (target != null)
				{
					int dir = (int) target.GetDirectionForLayoutOrientation(LayoutOrientation);
					if ((directions & dir) != 0)
					{
						allTargets.TryAdd(target);
					}
					
					if (allTargets.Count > 1)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Only the four plain sides count as final; Any, combined masks and the flow-relative
		/// values return false, which sends those candidates to the unassigned list in
		/// DetermineOrdering.
		/// </summary>
		private static bool IsDirectionFinal(PortCandidate portCandidate)
		{
			switch (portCandidate.Direction)
			{
				
				case PortDirections.North:
				case PortDirections.South:
				case PortDirections.West:
				case PortDirections.East:  {
					return true;
				}
				
				default:  {
					return false;
				}
				
			}
		}
		
		/// <summary>
		/// Scores one edge-to-candidate arc of the flow network; the caller caps the result at
		/// STD_MAX_COST. Fixed candidates start at 0.5, free ones at 0. Same-layer edges add 2 for
		/// the backward side of the flow axis when the fallback flag is set (the forward side when
		/// it is not), 4 for the other end of that axis, and nothing otherwise. Other edges add
		/// nothing in the flow direction, 1 when neither test holds, and against the flow 3 if
		/// reversed or 5 if not, plus 6 times BackLoopPenalty: 0.5 + 5 + 6 = 11.5 for a fixed
		/// unreversed candidate with the default penalty.
		/// </summary>
		private double GetPenaltyCosts(PortCandidate candidate, bool forward, bool isRevEdge, bool isLongEdge, bool isFallbackUpper)
		{
			double result = candidate.Fixed?0.5:0;
			
			if (isLongEdge)
			{
				if (IsInDirection(!isFallbackUpper, candidate))
				{
					result += 2;
				}
				else if (IsInDirection(isFallbackUpper, candidate))
				{
					result += 4;
				}
				
				return result;
			}
			
			if (IsAgainstDirection(forward, candidate))
			{
				return result + (isRevEdge?3:5) + 6 * BackLoopPenalty;
			}
			else if (IsInDirection(forward, candidate))
			{
				return result;
			}
			else
			{
				return result + 1;
			}
		}
		
		/// <summary>
		/// Collects the candidates of a candidate set that match the given port constraint.
		/// </summary>
		/// <param name="candidateSet"></param>
		/// <param name="constraint"></param>
		/// <param name="point"></param>
		/// <returns></returns>
		private ICollection<object> RejectCandidateSet(PortCandidateSet candidateSet, PortConstraint constraint, YPoint point)
		{
			// Entries are unwrapped to their candidates before the test; when nothing matches, an
			// empty list comes back, not null, and callers test for emptiness.
			ObjectArrayList result = new ObjectArrayList();
			IToggleable it = candidateSet.EntriesI;
			while (it.IsEnabled())
			{
				PortCandidate portCandidate = ((PortCandidateSet.IEntry) it.GetValue()).PortCandidate;
				if (RejectsNode(portCandidate, constraint, point))
				{
					result.Add(portCandidate);
				}
			}
			return result;
		}
		
		private static YPoint GetPort(zaldaNia.Algorithms.Edge edge, bool sourceAnchored, LayoutGraph layoutGraph)
		{
			// Reads the edge's current source or target point from its layout; RejectsNode
			// compares it with a fixed candidate's offsets, and strong-constraint fallbacks turn
			// it into a candidate.
			return sourceAnchored?layoutGraph.GetEdgeLayout(edge).SourcePoint:layoutGraph.GetEdgeLayout(edge).TargetPoint;
		}

		private bool RejectsNode(PortCandidate candidate, PortConstraint portConstraint, YPoint point)
		{
		    // Returns true when the candidate is compatible with the constraint. A strong
		    // constraint accepts only a fixed candidate whose orientation-mapped offsets equal the
		    // current port point exactly, as doubles, so an offset of (0, 15) does not match a
		    // port at (0, 15.0001). After that, an any-side constraint accepts everything;
		    // otherwise the candidate's mapped direction must be Any or have the same numeric
		    // value as the constraint side.
		    var layoutOrientation = LayoutOrientation;
			var mirrorMode = MirrorMode;
			int dir = (int) candidate.GetDirectionForLayoutOrientation(layoutOrientation);
		    // Offsets matter only for fixed candidates; free ones get 0, and the strong test never
		    // reads them because it demands Fixed first.
		    double portCandidateOffset = candidate.Fixed?candidate.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode):0;
			double candidatePortCandidateOffset = candidate.Fixed?candidate.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode): 0;
			
			if (portConstraint.Strong)
			{
				if (!(candidate.Fixed && portCandidateOffset == point.X && candidatePortCandidateOffset == point.Y))
				{
					return false;
				}
			}
			
			return portConstraint.AtAnySide || dir == (int) PortDirections.Any || dir == (int) portConstraint.Side;
		}
		
		private ICollection<object> RejectCandidateSet(ICollection<object> candidateSet, PortConstraint constraint, YPoint point)
		{
			// Same filter as the PortCandidateSet overload, for the plain candidate collections
			// stored on edge data; every element must be a PortCandidate or the cast throws.
			ObjectArrayList result = new ObjectArrayList();
			
			IToggleable it = CollectionExtensions.AsIterator<object>(candidateSet);
			while (it.IsEnabled())
			{
				PortCandidate candidate = (PortCandidate) it.GetValue();
				if (RejectsNode(candidate, constraint, point))
				{
					result.Add(candidate);
				}
			}
			
			return result;
		}
		
		private ICollection<object> GetPortCandidateSet(zaldaNia.Algorithms.Edge edge, bool sourceAnchored, ILayoutDataProvider layoutDataProvider, LayoutGraph layoutGraph)
		{
			// Chooses the candidates for one end of an edge. Without a constraint at that end, the
			// edge's own collection comes back unfiltered, and it may be null even when the node
			// has a candidate set. With a constraint, the edge's own collection is filtered when
			// present, otherwise the node's set entries are, and null comes back when neither
			// exists.
			IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
			PortConstraint constraint = sourceAnchored?edgeData.SourcePortConstraint:edgeData.TargetPortConstraint;
			YPoint point = GetPort(edge, sourceAnchored, layoutGraph);
			
			ICollection<object> edgePortCandidates = sourceAnchored ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
			// Fetched here but used only in the constrained branch, when the edge lists no
			// candidates of its own.
			PortCandidateSet nodeOccupationLevelsCandidateSet =GetPortCandidateSet((sourceAnchored? edge.Source : edge.Target), layoutGraph);
			
			if (constraint == null)
			{
				return edgePortCandidates;
			}
			else
			{
				if (edgePortCandidates != null)
				{
					return RejectCandidateSet(edgePortCandidates, constraint, point);
				}
				else if (nodeOccupationLevelsCandidateSet != null)
				{
					return RejectCandidateSet(nodeOccupationLevelsCandidateSet, constraint, point);
				}
				else
				{
					return null;
				}
			}
		}
		
		private static PortCandidateSet GetPortCandidateSet(zaldaNia.Algorithms.Node node, LayoutGraph layoutGraph)
		{
			// Returns null when the graph has no provider under NodePortCandidateSetDpKey or the
			// node has no set. This reads the key directly and so ignores any override of
			// GetPortCandidateSetDataProvider.
			IDataProvider provider = layoutGraph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			return provider != null?(PortCandidateSet) provider.Get(node):null;
		}
		
		private static zaldaNia.Algorithms.Edge GetOriginalEdge(zaldaNia.Algorithms.Edge edge, IDataProvider provider)
		{
			// In BuildSinkFlowGraph the provider is one of the PortGroupHelper master-edge
			// providers; without a provider the result is null.
			return (provider != null)?(zaldaNia.Algorithms.Edge) provider.Get(edge):null;
		}
		
		/// <summary>
		/// Builds and solves a min-cost flow for one node. Flow runs from the source to one flow
		/// node per modelled edge, on to a candidate node, and then to the sink. Each edge node
		/// receives one unit from the source and also has a direct arc to the sink costing
		/// INFINITE_CAPACITY, which it uses when no candidate is left. Entries of the node's
		/// PortCandidateSet are shared nodes whose sink arc admits the entry's Connections, while
		/// candidates listed only by an edge get private nodes with unlimited sink capacity. The
		/// chosen candidates go to node2Candidates for DetermineOrdering.
		/// </summary>
		private void  BuildSinkFlowGraph(zaldaNia.Algorithms.Node node, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory, RecursiveEdgeStage recursiveEdgeStage)
		{
			zaldaNia.Algorithms.Graph flow = new zaldaNia.Algorithms.Graph();
			zaldaNia.Algorithms.Node source = flow.CreateNode();
			zaldaNia.Algorithms.Node target = flow.CreateNode();
			
			IEdgeMap edgeCapacities = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			IEdgeMap edgeCosts = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			
			INodeMap node2PortCandidates = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			
			NodeList outs = new NodeList();
			
			// Each set entry becomes a shared flow node listed in outs, and its sink arc lets at
			// most Connections edges pick it. The arc cost is 6 times (1 plus the candidate cost),
			// capped at STD_MAX_COST: cost 0 gives 6, and cost 200 gives 1000 rather than 1206.
			PortCandidateSet candidateSet = GetPortCandidateSet(node, layoutGraph);
			
			if (candidateSet != null)
			{
				IToggleable occCandidates = candidateSet.EntriesI;
				while (occCandidates.IsEnabled())
				{
					PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry) occCandidates.GetValue();
					zaldaNia.Algorithms.Node n = flow.CreateNode();
					node2PortCandidates.Set(n, entry.PortCandidate);
					outs.Add(n);
					zaldaNia.Algorithms.Edge e = flow.CreateEdge(n, target);
					edgeCapacities.SetInt(e, entry.Connections);
					edgeCosts.SetDouble(e, System.Math.Min(STD_MAX_COST, 6 * (1 + entry.PortCandidate.Cost)));
				}
			}
			
			// Cleared whenever some edge cannot get a candidate; an incomplete node then stores
			// null in node2Candidates, so DetermineOrdering never distributes a partial list.
			bool complete = true;
			
			// Recursive dummy edges are skipped only when the graph's RecursiveEdgeStage reports
			// recursive edges.
			bool hasCustomCandidateSets = recursiveEdgeStage != null && recursiveEdgeStage.HasRecursiveEdges();
			
			IDataProvider longEdgeProvider = layoutGraph.GetDataProvider(PortGroupHelper.SourcePortGroupMasterEdgeKey);
			IDataProvider revLongEdgeProvider = layoutGraph.GetDataProvider(PortGroupHelper.TargetPortGroupMasterEdgeKey);
			// edge2Node maps each modelled edge to its flow node, and edges missing from it are
			// ignored when the flow is read. sameLayerIncoming collects the edges found through
			// the master-edge providers; it is filled in this first loop and read only in the
			// second, so the order of edges at the node does not matter.
			IEdgeMap edge2Node = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			IEdgeMap sameLayerIncoming = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			
			for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				zaldaNia.Algorithms.Edge edge = ec.Edge;
				IEdgeData edgeData = layoutDataProvider.GetEdgeData(edge);
				bool sourceAnchored = edge.Source.Equals(node);
				
				// An out-edge asks the source provider and an in-edge the target provider; an edge
				// with a mapping is not modelled itself, and only the mapped edge gets flagged.
				zaldaNia.Algorithms.Edge original = GetOriginalEdge(edge, sourceAnchored ? longEdgeProvider : revLongEdgeProvider);
				
				if (original != null)
				{
					sameLayerIncoming.SetBool(original, true);
					continue;
				}
				if (hasCustomCandidateSets)
				{
					// When an associated edge exists, it is tested against the recursive-edge
					// stage in place of the edge itself.
					zaldaNia.Algorithms.Edge realEdge = edgeData.AssociatedEdge != null ? edgeData.AssociatedEdge : edge;
					if (recursiveEdgeStage.IsRecursiveDummyEdge(realEdge))
					{
						continue;
					}
				}
				bool rev = edgeData.Reversed;
				// Together with the reversal and fallback flags, this same-layer test selects the
				// GetPenaltyCosts branch for every candidate of this edge.
				bool isLongEdge = IsInitialLongEdge(edge, layoutDataProvider);
				bool fallbackUpper = edgeData.FallbackUpperSameLayerEdge;
				
				ICollection<object> candidateSource = sourceAnchored ? edgeData.SourcePortCandidates : edgeData.TargetPortCandidates;
				
				// An edge is modelled only when the node has set entries or this end of the edge
				// lists candidates. Otherwise it gets no temporary constraint here and is missing
				// from the stored list, which then no longer matches the degree.
				if (!outs.IsEmpty() || (candidateSource != null && !CollectionExtensions.IsEmptyCollection<object>(candidateSource)))
				{
					ICollection<object> restrictedPortCandidates = GetPortCandidateSet(edge, sourceAnchored, layoutDataProvider, layoutGraph);
					
					bool hasCandidates = (restrictedPortCandidates != null) && !CollectionExtensions.IsEmptyCollection<object>(restrictedPortCandidates);
					// A constrained end whose filter left no candidate cannot be served here; the
					// edge is left out of the flow and the node is marked incomplete.
					if ((sourceAnchored ? edgeData.SourcePortConstraint != null : edgeData.TargetPortConstraint != null) && !hasCandidates)
					{
						complete = false;
					}
					else
					{
						// Capacity 1 from the source forces one choice per edge. The capacity-1
						// escape arc to the sink costs 100000, far above any capped candidate
						// route of at most 2000, so a min-cost solution uses it only when every
						// candidate route is full.
						zaldaNia.Algorithms.Node coherent = flow.CreateNode();
						edge2Node.Set(edge, coherent);
						zaldaNia.Algorithms.Edge e = flow.CreateEdge(source, coherent);
						edgeCapacities.SetInt(e, 1);
						edgeCosts.SetDouble(e, 0);
						
						zaldaNia.Algorithms.Edge e2 = flow.CreateEdge(coherent, target);
						edgeCapacities.SetInt(e2, 1);
						edgeCosts.SetDouble(e2, INFINITE_CAPACITY);
						
						// Keys are PortCandidateKey wrappers, so candidates match by object
						// identity rather than by any Equals of PortCandidate. The map is rebuilt
						// for every edge, so private candidate nodes are never shared between
						// edges.
						IDictionary<object, object> portCandidate2Node = new HashMap();
						
						// actual port candidates present?
						if (hasCandidates)
						{
							IToggleable it = CollectionExtensions.AsIterator<object>(restrictedPortCandidates);
							while (it.IsEnabled())
							{
								PortCandidate cand = (PortCandidate) it.GetValue();
								// When the same candidate object appears twice in the list, the
								// node made for its first occurrence is reused and only gains
								// another arc.
								zaldaNia.Algorithms.Node portNode = (zaldaNia.Algorithms.Node) portCandidate2Node[PortCandidateKey.Create(cand)];
								
								if (portNode == null)
								{
									portNode = flow.CreateNode();
									
									portCandidate2Node[PortCandidateKey.Create(cand)] = portNode;
									node2PortCandidates.Set(portNode, cand);
									
									// Candidate nodes made here have unlimited sink capacity; only
									// the node's set entries limit how many edges share a
									// candidate.
									e2 = flow.CreateEdge(portNode, target);
									edgeCapacities.SetInt(e2, System.Int32.MaxValue);
									double cost = System.Math.Min(STD_MAX_COST, 6 * (1 + cand.Cost));
									edgeCosts.SetDouble(e2, cost);
								}
								
								e2 = flow.CreateEdge(coherent, portNode);
								edgeCapacities.SetInt(e2, 1);
								// The arc cost is the edge-specific GetPenaltyCosts value capped
								// at STD_MAX_COST, and the path adds it to the candidate's own
								// sink arc cost.
								edgeCosts.SetDouble(e2, System.Math.Min(STD_MAX_COST, GetPenaltyCosts(cand, sourceAnchored, rev, isLongEdge, fallbackUpper)));
							}
						}
						
						// the remaining candidates: all those that are connected to the occupation level candidate set
						if (!outs.IsEmpty())
						{
							// Offers the node's set entries to this edge: all of them when the
							// edge has no candidates of its own, otherwise only entries that are
							// the same object as one of its candidates. In that case the edge's
							// private node for that candidate is removed, so the edge reaches it
							// only through the shared entry node, whose sink arc enforces
							// Connections.
							zaldaNia.Algorithms.INodeCursor it2 = outs.Nodes();
							while (it2.Ok)
							{
								zaldaNia.Algorithms.Node n = it2.Node;
								PortCandidate cand = (PortCandidate) node2PortCandidates.Get(n);
								zaldaNia.Algorithms.Node portNode = (zaldaNia.Algorithms.Node) portCandidate2Node[PortCandidateKey.Create(cand)];
								if (!hasCandidates || portNode != null)
								{
									e2 = flow.CreateEdge(coherent, n);
									edgeCapacities.SetInt(e2, 1);
									edgeCosts.SetDouble(e2, System.Math.Min(STD_MAX_COST, GetPenaltyCosts(cand, sourceAnchored, rev, isLongEdge, fallbackUpper)));
									
									// A candidate object listed twice in the set maps to a private
									// node already removed on its first occurrence, so Contains
									// guards the second removal.
									if (portNode != null && flow.Contains(portNode))
									{
										flow.RemoveNode(portNode);
									}
								}
								it2.Next();
							}
						}
					}
				}
			}
			IEdgeMap edgeFlows = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			zaldaNia.Algorithms.NetworkFlows.MinCostFlow(flow, source, target, edgeCapacities, edgeCosts, edgeFlows, null);
			LayoutOrientation layoutOrientation = LayoutOrientation;
			MirrorModes mirrorMode = MirrorMode;
			ObjectArrayList candidateNodeSetBuilder = new ObjectArrayList();
			
			// the saturated edges with flow=1 now indicate the currently selected
			// port candidates
			for (IEdgeCursor ec = node.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				zaldaNia.Algorithms.Edge edge = ec.Edge;
				zaldaNia.Algorithms.Node coherent = (zaldaNia.Algorithms.Node) edge2Node.Get(edge);
				
				// skip all edges that are not contained in the model
				if (coherent == null)
				{
					continue;
				}
				
				// determine the only outgoing saturated flow edge
				bool sourceAnchored = edge.Source.Equals(node);
				IEdgeCursor ec2;
				// Finds the first out-arc of the flow node that carries flow; with capacity 1 from
				// the source, at most one does. If none carries flow, the edge is skipped without
				// touching complete.
				for (ec2 = coherent.GetOutEdgeCursor(null); ec2.Ok; ec2.Next())
				{
					if (edgeFlows.GetInt(ec2.Edge) > 0)
						break;
				}
				if (!ec2.Ok)
				{
					continue;
				}
				
				// Any arc cheaper than INFINITE_CAPACITY leads to a candidate node, and that
				// candidate joins the list in edge-cursor order. Flow on the escape arc means no
				// candidate was available, which makes the node incomplete.
				if (edgeCosts.GetDouble(ec2.Edge) < INFINITE_CAPACITY)
				{
					PortCandidate pc = (PortCandidate) node2PortCandidates.Get(ec2.Edge.Target);
					candidateNodeSetBuilder.Add(pc);
					
					bool isSameLayerIncoming = sameLayerIncoming.GetBool(edge);
					// A temporary constraint is set only in these cases: the edge is flagged in
					// sameLayerIncoming, the candidate faces against the flow, the candidate names
					// one plain side and every candidate the edge can reach agrees, or a
					// same-layer edge's candidate faces along the layer axis. && binds tighter
					// than ||, so the last two tests are each a pair.
					if (isSameLayerIncoming || IsAgainstDirection(sourceAnchored, pc) || (IsDirectionFinal(pc) && IsMixableCandidates(coherent, node2PortCandidates) || IsInitialLongEdge(edge, layoutDataProvider) && IsInLayoutOrientationForbiddenDirection(pc)))
					{
						// dir is a category from 0 to 3, computed with arguments chosen by which
						// end of the edge is at the node, and GetPortConstraint maps it to East,
						// South, West or North. The constraint is strong for a fixed candidate on
						// a flagged edge, or when IsOccupied finds at most one distinct candidate
						// under dir; in that case the port point also moves to the candidate's
						// orientation-mapped offsets.
						int dir = GetPenaltyCategory(pc, sourceAnchored);
						bool fixes = pc.Fixed && (isSameLayerIncoming || !IsOccupied(coherent, node2PortCandidates, dir));
						bool assignFColoc = fixes;
						if (fixes)
						{
							double xOffset = pc.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode);
							double yOffset = pc.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode);
							if (sourceAnchored)
							{
								layoutGraph.SetSourcePointRel(edge, new YPoint(xOffset, yOffset));
							}
							else
							{
								layoutGraph.SetTargetPointRel(edge, new YPoint(xOffset, yOffset));
							}
						}
						
						itemFactory.SetTemporaryPortConstraint(edge, sourceAnchored, GetPortConstraint(assignFColoc, dir));
					}
				}
				else
				{
					complete = false;
				}
			}
			// DetermineOrdering uses the stored list only when its size equals the node's degree.
			if (!complete)
			{
				node2Candidates.Set(node, null);
			}
			else
			{
				node2Candidates.Set(node, candidateNodeSetBuilder);
			}
		}
		
		/// <summary> Optimization hook.</summary>
		/// <seealso cref="PortConstraintOptimizerBase.OptimizeAfterLayering(LayoutGraph, ILayers, ILayoutDataProvider, IItemFactory)">
		/// </seealso>
		public override void OptimizeAfterLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// A fresh map per run, so lists from an earlier layout never reach DetermineOrdering;
			// each node's flow is built and solved separately.
			node2Candidates = zaldaNia.Algorithms.Util.Maps.CreateHashedNodeMap();
			RecursiveEdgeStage recursiveEdgeStage = RecursiveEdgeStage.GetRecursiveEdgeStage(graph);
			for (zaldaNia.Algorithms.INodeCursor nc = graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				BuildSinkFlowGraph(nc.Node, graph, layoutDataProvider, itemFactory, recursiveEdgeStage);
			}
			// AnyHasSelfLoopMode briefly restores the loop handler's self loops to look for port
			// labels. Self-loop mode stays on only if the placer's ApplyLayout also returns true,
			// and the flag then steers InsertSameLayerStructures and both sequencing hooks.
			wasSelfLoopMode = AnyHasSelfLoopMode(graph, layoutDataProvider, itemFactory);
			if (wasSelfLoopMode)
			{
				wasSelfLoopMode = this.reselectionStrategy.ApplyLayout(graph, layoutDataProvider, itemFactory);
			}
		}
		
		private static bool AnyHasSelfLoopMode(LayoutGraph layoutGraph, ILayoutDataProvider ildp, IItemFactory itemFactory)
		{
			// Only a HierarchicItemFactory gives access to the loop handler; with any other
			// factory the port-label check runs on the graph as it stands.
			HierarchicSelfLoopRouter selfLoopRouter = null;
			if (itemFactory is HierarchicItemFactory)
			{
				selfLoopRouter = ((HierarchicItemFactory) itemFactory).GetLoopEdgeHandler();
				selfLoopRouter.RestoreSelfLoops(layoutGraph);
			}
			bool result = SelfLoopPlacer.HasPortLabels(layoutGraph, ildp);
			if (selfLoopRouter != null)
			{
				selfLoopRouter.RemoveSelfLoops(layoutGraph, false);
			}
			return result;
		}

		protected override PortConstraintOptimizerBase.SameLayerData InsertSameLayerStructures(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// The base class inserts the same-layer structures first; in self-loop mode the placer
			// then adjusts the result's same-layer edges before it is returned.
			PortConstraintOptimizerBase.SameLayerData result = base.InsertSameLayerStructures(graph, layers, layoutDataProvider, itemFactory);
			if (wasSelfLoopMode)
			{
				this.reselectionStrategy.PrepareSameLayerEdges(layoutDataProvider, result);
			}
			return result;
		}
		
		/// <summary>Returns whether or not the given PortConstraint is also known to the PortCandidateOptimizer </summary>
		internal static bool IsStandardPortConstraint(PortConstraint pc)
		{
			// Compares by reference with the eight shared instances from GetPortConstraint, so it
			// recognises constraints set by the flow stage. A constraint with the same side and
			// strength built elsewhere counts only if it is the very same object, and null gives
			// false.
			return pc != null && ((object) pc == PC_STRONG_NORTH || (object) pc == PC_NORTH || (object) pc == PC_STRONG_SOUTH || (object) pc == PC_SOUTH || (object) pc == PC_STRONG_WEST || (object) pc == PC_WEST || (object) pc == PC_STRONG_EAST || (object) pc == PC_EAST);
		}
		
		/// <summary>
		/// Returns the data provider that holds the port candidate sets of the nodes.
		/// </summary>
		/// <returns><c>graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey)</c></returns>
		protected virtual zaldaNia.Algorithms.IDataProvider GetPortCandidateSetDataProvider(LayoutGraph graph)
		{
			// Only BuildCrossingTables reads the node sets through this hook; the flow stage and
			// the edge-level candidate lookup read the key directly.
			return graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
		}
		
		private static PortCandidateSet.ICandidateMatcher GetCandidateMatcher(IDataProvider portCandidateSetDataProvider, zaldaNia.Algorithms.Node node)
		{
			// Null here, whether from a missing provider or a missing set, makes
			// BuildCrossingTables skip its matcher step.
			if (portCandidateSetDataProvider == null)
			{
				return null;
			}
			else
			{
				PortCandidateSet portCandidateSet = (PortCandidateSet) portCandidateSetDataProvider.Get(node);
				return (portCandidateSet != null) ? portCandidateSet.CreateMatcher() : null;
			}
		}
		
		/// <seealso cref="PortConstraintOptimizerBase.OptimizeAfterSequencing(LayoutGraph, ILayers, ILayoutDataProvider, IItemFactory)">
		/// </seealso>
		public override void OptimizeAfterSequencing(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// Order matters: the distributor is initialised before the base pass, the clock and
			// runAfterSequencing are reset so CallAbortCheck measures this pass alone, and
			// FinishLayout runs after the base pass returns.
			if (wasSelfLoopMode)
			{
				this.reselectionStrategy.InitializeDistributor(graph, layoutDataProvider, itemFactory);
			}
			this.startOfAfterSequencing = LangSupport.GetFixedTimeMillis();
			runAfterSequencing = true;
			base.OptimizeAfterSequencing(graph, layers, layoutDataProvider, itemFactory);
			if (wasSelfLoopMode)
			{
				this.reselectionStrategy.FinishLayout(graph, itemFactory);
			}
		}

		protected override void OptimizeAfterSequencing(zaldaNia.Algorithms.Node node, System.Collections.Generic.IComparer<object> inEdgeSeq, System.Collections.Generic.IComparer<object> outEdgeSeq, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// A new hider per node. In self-loop mode the node's self loops are hidden before the
			// ordering is decided, and the placer later receives the same hider together with the
			// orientation.
			LayoutGraphHider hider = new LayoutGraphHider(layoutGraph);

			if (wasSelfLoopMode)
			{
				this.reselectionStrategy.HideNodeSelfLoops(node, hider);
			}
			DetermineOrdering(node, inEdgeSeq, outEdgeSeq, layoutGraph, layoutDataProvider, itemFactory);

			if (wasSelfLoopMode)
			{
				this.reselectionStrategy.SetOrientation((sbyte) LayoutOrientation);
				this.reselectionStrategy.PlaceNodeEdges(node, inEdgeSeq, outEdgeSeq, layoutGraph, layoutDataProvider, itemFactory, hider);
			}
		}
		
		private void  DetermineOrdering(zaldaNia.Algorithms.Node node, System.Collections.Generic.IComparer<object> inEdgeComparer, System.Collections.Generic.IComparer<object> outEdgeComparer, LayoutGraph layoutGraph, ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory)
		{
			// A node without edges has nothing to assign.
			if (node.Degree == 0)
			{
				return ;
			}
			
			// Counts the candidates of each edge end after constraint filtering. totalCandidates
			// sums them and overfullCount adds every candidate beyond the first, so three edges
			// with 1, 2 and 0 candidates give a total of 3 and an overfull count of 1. These
			// counts choose one of the three strategies below.
			int totalCandidates = 0;
			int overfullCount = 0;
			
			for (IEdgeCursor edgeCursor = node.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
			{
				zaldaNia.Algorithms.Edge edge = edgeCursor.Edge;
				ICollection<object> cands = GetPortCandidateSet(edge, edge.Source.Equals(node), layoutDataProvider, layoutGraph);
				if (cands != null)
				{
					int count = cands.Count;
					totalCandidates += count;
					
					if (count > 1)
					{
						overfullCount += (count - 1);
					}
				}
			}
			
			// In-edges are sorted ascending by their comparer; out-edges are sorted by theirs and
			// then reversed, so they run in descending order. The assignment loops pair edges and
			// candidates by these positions.
			zaldaNia.Algorithms.Edge[] inEdges = (new EdgeList(node.GetInEdgeCursor(null))).ToEdgeArray();
			global::ArrayUtilities.SortArrayWithComparer(inEdges, inEdgeComparer);
			
			EdgeList outEdgesSet = new EdgeList(node.GetOutEdgeCursor(null));
			outEdgesSet.Sort(outEdgeComparer);
			outEdgesSet.Reverse();
			
			zaldaNia.Algorithms.Edge[] outEdges = outEdgesSet.ToEdgeArray();
			
			// First strategy: no edge end has candidates after filtering, but the flow stage
			// stored a complete list, which can only come from the node's PortCandidateSet. The
			// list is used only when it holds one candidate per incident edge.
			if (totalCandidates == 0 && node2Candidates != null && node2Candidates.Get(node) != null)
			{
				ObjectArrayList allAssignments = (ObjectArrayList) node2Candidates.Get(node);
				if (allAssignments.Count != node.Degree)
				{
					return ;
				}
				
				// bucket all port candidates according to direction
				ObjectArrayList[] assignmentBuckets = new ObjectArrayList[4];
				for (int i = 0; i < 4; i++)
				{
					assignmentBuckets[i] = new ObjectArrayList();
				}
				
				YList unassigned = new YList();
				IToggleable en3 = allAssignments.AsObjectCollection();
				while (en3.IsEnabled())
				{
					PortCandidate pc = (PortCandidate) en3.GetValue();
					if (IsDirectionFinal(pc))
					{
						int dir = GetRotationDifference(1, 2, 1, 4, 8, 2, pc);
						assignmentBuckets[dir].Add(pc);
					}
					else
					{
						unassigned.Add(pc);
					}
				}
				
				// Bucket 0 feeds the in-edges. Each in-edge it cannot cover is filled from
				// unassigned while any remain; otherwise lowestDirFixed, where bucket 3's in-edge
				// share begins, drops when bucket 3 has strictly more left than bucket 1, else
				// lowestDirAny drops. With 4 in-edges, bucket 0 holding 1, bucket 3 holding 2,
				// bucket 1 holding 1 and nothing unassigned, the three steps give lowestDirFixed
				// 1, lowestDirAny 0, then lowestDirFixed 0.
				int lowestDirFixed = assignmentBuckets[3].Count;
				int lowestDirAny = assignmentBuckets[1].Count;
				
				for (int i = inEdges.Length - assignmentBuckets[0].Count; i > 0; i--)
				{
					if (!unassigned.IsEmpty())
					{
						assignmentBuckets[0].Add(unassigned.Pop());
					}
					else if (lowestDirFixed > lowestDirAny)
					{
						lowestDirFixed--;
					}
					else
					{
						lowestDirAny--;
					}
				}
				
				// Non-side candidates left over after the in-edges are served go to bucket 2,
				// which feeds the out-edges.
				if (!unassigned.IsEmpty())
				{
					assignmentBuckets[2].AddAll(unassigned);
				}
				
				// now sort each bucket
				for (int i = 0; i < assignmentBuckets.Length; i++)
				{
					// Each bucket is ordered along the axis given by its index, with fixed
					// candidates ahead of free ones.
					ListUtilities.SortWithComparer(assignmentBuckets[i], new PortCandidateAxisComparer(this, i));
				}
				
				// In-edges are served in sorted order: bucket 3 from lowestDirFixed on, then all
				// of bucket 0, then bucket 1 from its start until every in-edge has one. count
				// records how far bucket 1 was used.
				int counter = 0;
				
				for (int i = lowestDirFixed; i < assignmentBuckets[3].Count; i++)
				{
					Assign(layoutGraph, inEdges[counter++], (PortCandidate) assignmentBuckets[3][i], false, itemFactory);
				}
				
				IToggleable en4 = assignmentBuckets[0].AsObjectCollection();
				while (en4.IsEnabled())
				{
					Assign(layoutGraph, inEdges[counter++], (PortCandidate) en4.GetValue(), false, itemFactory);
				}
				
				int count = 0;
				
				while (counter < inEdges.Length)
				{
					Assign(layoutGraph, inEdges[counter++], (PortCandidate) assignmentBuckets[1][count++], false, itemFactory);
				}
				
				// Out-edges continue in their reversed order with the rest of bucket 1, then
				// bucket 2, then bucket 3 from its start, stopping once every out-edge has a
				// candidate.
				int cnt = 0;
				for (int i = count; i < assignmentBuckets[1].Count; i++)
				{
					Assign(layoutGraph, outEdges[cnt++], (PortCandidate) assignmentBuckets[1][i], true, itemFactory);
				}
				
				IToggleable en5 = assignmentBuckets[2].AsObjectCollection();
				while (en5.IsEnabled())
				{
					Assign(layoutGraph, outEdges[cnt++], (PortCandidate) en5.GetValue(), true, itemFactory);
				}
				
				IToggleable en6 = assignmentBuckets[3].AsObjectCollection();
				while (en6.IsEnabled())
				{
					if (cnt >= outEdges.Length)
						break;
					Assign(layoutGraph, outEdges[cnt++], (PortCandidate) en6.GetValue(), true, itemFactory);
				}
			}
			else if (overfullCount <= 0 && totalCandidates == node.Degree)
			{
				// Second strategy: all counts are at most 1 and they add up to the degree, so each
				// edge end has exactly one candidate, and that candidate is assigned directly.
				if (totalCandidates > 0)
				{
					// give every edge its proper port candidate
					// but don't change the order
					for (int i = 0; i < inEdges.Length; i++)
					{
						zaldaNia.Algorithms.Edge inEdge = inEdges[i];
						ICollection<object> candidates = GetPortCandidateSet(inEdge, false, layoutDataProvider, layoutGraph);
						if (candidates != null && candidates.Count > 0)
						{
							// The first element of the filtered collection is its only element
							// here.
							PortCandidate cand = (PortCandidate) CollectionExtensions.AsIterator<object>(candidates).GetValue();
							Assign(layoutGraph, inEdge, cand, false, itemFactory);
						}
						else
						{
							PortConstraint pc = layoutDataProvider.GetEdgeData(inEdge).TargetPortConstraint;
							if (pc != null)
							{
								PortCandidate cand;
								if (pc.Strong)
								{
									var yPoint = TransformToLayoutOrientation(GetPort(inEdge, false, layoutGraph));
									cand = PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections) CorrectedPortDirection((int) pc.Side), 0);
								}
								else
								{
									cand = PortCandidate.CreateCandidate((PortDirections) CorrectedPortDirection((int) pc.Side));
								}
								Assign(layoutGraph, inEdge, cand, false, itemFactory);
							}
						}
					}
					for (int i = 0; i < outEdges.Length; i++)
					{
						zaldaNia.Algorithms.Edge outEdge = outEdges[i];
						ICollection<object> candidates = GetPortCandidateSet(outEdge, true, layoutDataProvider, layoutGraph);
						if (candidates != null && candidates.Count > 0)
						{
							PortCandidate cand = (PortCandidate) CollectionExtensions.AsIterator<object>(candidates).GetValue();
							Assign(layoutGraph, outEdge, cand, true, itemFactory);
						}
						else
						{
							PortConstraint pc = layoutDataProvider.GetEdgeData(outEdge).SourcePortConstraint;
							if (pc != null)
							{
								PortCandidate cand;
								if (pc.Strong)
								{
									var yPoint = TransformToLayoutOrientation(GetPort(outEdge, true, layoutGraph));
									cand = PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections) CorrectedPortDirection((int) pc.Side), 0);
								}
								else
								{
									cand = PortCandidate.CreateCandidate((PortDirections) CorrectedPortDirection((int) pc.Side));
								}
								Assign(layoutGraph, outEdge, cand, true, itemFactory);
							}
						}
					}
				}
			}
			else
			{
				// Third strategy: some edge end has several candidates, or the counts do not cover
				// every edge, so the assignment is searched.
				BuildCrossingTables(node, inEdges, outEdges, layoutGraph, layoutDataProvider, itemFactory);
			}
		}
		
		/// <n>The node provides more candidates than can be connected without conflicts; the assignment is optimized. </n>
		private void BuildCrossingTables(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge[] iedges, zaldaNia.Algorithms.Edge[] outedges, LayoutGraph lgraph, ILayoutDataProvider dp, IItemFactory factory)
		{
			// Fetched for every node, so CallAbortCheck consults this graph's handler.
			this.abortHandler = zaldaNia.Algorithms.AbortHandler.GetFromGraph(lgraph);
			
			// we create a crossing graph model from scratch
			zaldaNia.Algorithms.Graph g = new zaldaNia.Algorithms.Graph();
			zaldaNia.Algorithms.Edge[] edges = new zaldaNia.Algorithms.Edge[iedges.Length + outedges.Length];
			
			System.Array.Copy(iedges, 0, edges, 0, iedges.Length);
			System.Array.Copy(outedges, 0, edges, iedges.Length, outedges.Length);
			
			// assignment directions depending on layout orientation
			int incomingAssignment = InverseDirectionsInLayoutOrientation(true);
			int outgoingAssignment = InverseDirectionsInLayoutOrientation(false);
			
			IEdgeMap assignmentCosts = g.CreateEdgeMap();
			
			// (current) assignments
			zaldaNia.Algorithms.Edge[] assignment = new zaldaNia.Algorithms.Edge[edges.Length];
			
			zaldaNia.Algorithms.INodeMap node2PortCandidates = g.CreateNodeMap();
			
			// port2Node maps candidates by identity to their node in g, so a candidate reached
			// from the node set, the matcher and an edge list is represented once. entries lists
			// the set entries every edge may fall back on.
			IDictionary<object, object> port2Node = new HashMap();
			
			IList<object> entries = new ObjectArrayList();
			IList<object> nodes = new ObjectArrayList();
			
			// Each entry of the node's set becomes a candidate node that stores the entry itself,
			// so its Connections later bound how many edges may use it.
			IDataProvider teo = GetPortCandidateSetDataProvider(lgraph);
			if (teo != null)
			{
				PortCandidateSet pcs = (PortCandidateSet) teo.Get(node);
				if (pcs != null)
				{
					IToggleable it = pcs.EntriesI;
					while (it.IsEnabled())
					{
						PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry) it.GetValue();
						if (port2Node [PortCandidateKey.Create(entry.PortCandidate)] == null)
						{
							zaldaNia.Algorithms.Node n = g.CreateNode();
							port2Node [PortCandidateKey.Create(entry.PortCandidate)] = n;
							node2PortCandidates.Set(n, entry);
							nodes.Add(n);
							entries.Add(entry);
						}
					}
				}
			}
			
			PortCandidateSet.ICandidateMatcher matcher = GetCandidateMatcher(teo, node);
			
			// With a matcher, each edge that has candidates asks it for an entry in the edge's
			// direction, edges with a standard constraint first. Entries not seen before become
			// candidate nodes and join the fallback entries.
			if (matcher != null)
			{
				EdgeList edgeList = new EdgeList(edges);
				edgeList.Sort(new ConstrainedEdgeComparer(node, dp));

				for (IEdgeCursor ec = edgeList.Edges(); ec.Ok; ec.Next())
				{
					zaldaNia.Algorithms.Edge e = ec.Edge;
					bool isInEdge = e.Target.Equals(node);
					IEdgeData ed = dp.GetEdgeData(e);
					ICollection<object> candidates = GetPortCandidateSet(e, !isInEdge, dp, lgraph);

					if (candidates != null && !CollectionExtensions.IsEmptyCollection<object>(candidates))
					{
						// Same direction rule as the passes below: the side of a standard
						// constraint, corrected for the orientation, or else the default mask for
						// an in-edge or out-edge.
						int dir;
						if (isInEdge && IsStandardPortConstraint(ed.TargetPortConstraint))
						{
							dir = CorrectedPortDirection((int) ed.TargetPortConstraint.Side);
						}
						else if (!isInEdge && IsStandardPortConstraint(ed.SourcePortConstraint))
						{
							dir = CorrectedPortDirection((int) ed.SourcePortConstraint.Side);
						}
						else
						{
							dir = isInEdge ? incomingAssignment : outgoingAssignment;
						}
						
						PortCandidateSet.IEntry portCandidate = matcher.FindMatchingCandidate(e, !isInEdge, (PortDirections) dir);

						if (port2Node[PortCandidateKey.Create(portCandidate.PortCandidate)] == null)
						{
							zaldaNia.Algorithms.Node n = g.CreateNode();
							port2Node [PortCandidateKey.Create(portCandidate.PortCandidate)] = n;
							node2PortCandidates.Set(n, portCandidate);
							nodes.Add(n);
							entries.Add(portCandidate);
						}
					}
				}
			}
			
			/* strong port constraints for yet unposed edges */
			IEdgeMap edge2CorrectedCandidate = zaldaNia.Algorithms.Util.Maps.CreateHashedEdgeMap();
			
			// First pass over the edges: each edge end's candidates that lie in its direction get
			// a node. An edge with none gets a synthetic candidate and a zero-cost placeholder
			// loop as its provisional assignment.
			for (int i = 0; i < edges.Length; i++)
			{
				zaldaNia.Algorithms.Edge e = edges[i];
				bool isInEdge = e.Target.Equals(node);
				IEdgeData ed = dp.GetEdgeData(e);
				int dir;
				if (isInEdge && IsStandardPortConstraint(ed.TargetPortConstraint))
				{
					dir = CorrectedPortDirection((int) ed.TargetPortConstraint.Side);
				}
				else if (!isInEdge && IsStandardPortConstraint(ed.SourcePortConstraint))
				{
					dir = CorrectedPortDirection((int) ed.SourcePortConstraint.Side);
				}
				else
				{
					dir = isInEdge ? incomingAssignment : outgoingAssignment;
				}
				
				ICollection<object> restrictedPortCandidates = GetPortCandidateSet(e, !isInEdge, dp, lgraph);
				bool selfExcluding = false;
				// A single candidate allowing Any while the constraint names a side is ignored, so
				// the edge falls through to the candidate built from its constraint.
				if ((restrictedPortCandidates != null) && (restrictedPortCandidates.Count == 1))
				{
					PortCandidate only = (PortCandidate) CollectionExtensions.AsIterator<object>(restrictedPortCandidates).GetValue();
					PortConstraint pc = isInEdge ? ed.TargetPortConstraint : ed.SourcePortConstraint;
					if (pc != null && pc.Side != PortSide.Any && only.Direction == PortDirections.Any)
					{
						selfExcluding = true;
					}
				}
				
				int connections = 0;
				
				if (restrictedPortCandidates != null && restrictedPortCandidates.Count > 0 && !selfExcluding)
				{
					IToggleable it2 = CollectionExtensions.AsIterator<object>(restrictedPortCandidates);
					while (it2.IsEnabled())
					{
						PortCandidate candidate = (PortCandidate) it2.GetValue();
						
						if (candidate.IsInDirection((PortDirections) dir))
						{
							connections++;
							if (port2Node[PortCandidateKey.Create(candidate)] == null)
							{
								zaldaNia.Algorithms.Node n = g.CreateNode();
								port2Node[PortCandidateKey.Create(candidate)] = n;
								node2PortCandidates.Set(n, candidate);
								nodes.Add(n);
							}
						}
					}
				}
				
				/* introduce a special candidate for edges without a matching candidate */
				if (connections == 0)
				{
					// The synthetic candidate follows the constraint: a strong one gives a
					// candidate at the current port point transformed into the layout orientation,
					// with cost 0; a weak one gives a candidate on the corrected side; no
					// constraint gives one with the default mask. It is kept in
					// edge2CorrectedCandidate for the second pass.
					zaldaNia.Algorithms.Node n = g.CreateNode();
					PortConstraint pc = isInEdge ? ed.TargetPortConstraint : ed.SourcePortConstraint;
					PortCandidate target;
					if (pc != null)
					{
						if (pc.Strong)
						{
							var yPoint = TransformToLayoutOrientation(GetPort(e, !isInEdge, lgraph));
							target = PortCandidate.CreateCandidate(yPoint.X, yPoint.Y, (PortDirections) CorrectedPortDirection((int) pc.Side), 0);
						}
						else
						{
							target = PortCandidate.CreateCandidate((PortDirections) CorrectedPortDirection((int) pc.Side));
						}
					}
					else
					{
						target = PortCandidate.CreateCandidate((PortDirections) (isInEdge ? incomingAssignment : outgoingAssignment));
					}
					edge2CorrectedCandidate.Set(e, target);
					port2Node[PortCandidateKey.Create(target)] = n;
					node2PortCandidates.Set(n, target);
					nodes.Add(n);
					// The loop n→n is a placeholder: assignment[i] gets a value with cost 0, and
					// the second pass re-points the loop to the edge node when nothing else is
					// assigned.
					zaldaNia.Algorithms.Edge edge = g.CreateEdge(n, n);
					assignmentCosts.SetDouble(edge, 0);
					assignment[i] = edge;
				}
			}
			
			// node comparator sorts PortCandidate nodes in a preference manner
			ListUtilities.SortWithComparer(nodes, new SideOrderComparer(this, node2PortCandidates));
			
			zaldaNia.Algorithms.Node[] portCandidateNodes = new zaldaNia.Algorithms.Node[nodes.Count];
			CollectionExtensions.CopyToArray<object>(nodes, portCandidateNodes);
			zaldaNia.Algorithms.Node[] crossesEdges = new zaldaNia.Algorithms.Node[edges.Length];
			
			// nodeCapacity[k] counts the edges currently assigned to the node with index k. It is
			// sized before any edge node exists, which suffices because only candidate nodes are
			// counted.
			int[] nodeCapacity = new int[g.N];
			// minCrossingsTotal sums the cheapest arc cost kept for each edge and is passed to
			// SimulatedAnnealing as its stopping bound.
			double minCrossingsTotal = 0;
			
			zaldaNia.Algorithms.Edge[][] directEdgeCandidates = new zaldaNia.Algorithms.Edge[edges.Length][];
			
			// Second pass: one node per edge, plus an arc from every candidate in the edge's
			// direction, weighted by the candidate's Cost. The cheapest arc becomes assignment[i],
			// and nodeCapacity moves from the previous holder to the new one; the strict < keeps
			// the first of several equal-cost candidates.
			for (int i = 0; i < edges.Length; i++)
			{
				zaldaNia.Algorithms.Edge e = edges[i];
				bool isInEdge = e.Target.Equals(node);
				IEdgeData ed = dp.GetEdgeData(e);
				int dir;
				if (isInEdge && IsStandardPortConstraint(ed.TargetPortConstraint))
				{
					dir = CorrectedPortDirection((int) ed.TargetPortConstraint.Side);
				}
				else if (!isInEdge && IsStandardPortConstraint(ed.SourcePortConstraint))
				{
					dir = CorrectedPortDirection((int) ed.SourcePortConstraint.Side);
				}
				else
				{
					dir = isInEdge ? incomingAssignment : outgoingAssignment;
				}
				
				zaldaNia.Algorithms.Node e_node = g.CreateNode();
				crossesEdges[i] = e_node;
				
				double minCost = double.MaxValue;
				ICollection<object> restrictedPortCandidates = GetPortCandidateSet(e, !isInEdge, dp, lgraph);
				bool assigned = false;
				bool selfExcluding = false;

				if ((restrictedPortCandidates != null) && (restrictedPortCandidates.Count == 1))
				{
					PortCandidate only = (PortCandidate) CollectionExtensions.AsIterator<object>(restrictedPortCandidates).GetValue();
					PortConstraint pc = isInEdge ? ed.TargetPortConstraint : ed.SourcePortConstraint;
					if (pc != null && pc.Side != PortSide.Any && only.Direction == PortDirections.Any)
					{
						selfExcluding = true;
					}
				}

				if (restrictedPortCandidates != null && restrictedPortCandidates.Count > 0 && !selfExcluding)
				{
					IToggleable it2 = CollectionExtensions.AsIterator<object>(restrictedPortCandidates);
					while (it2.IsEnabled())
					{
						PortCandidate candidate = (PortCandidate) it2.GetValue();
						if (candidate.IsInDirection((PortDirections) dir))
						{
							assigned = true;
							// direct assignment
							zaldaNia.Algorithms.Node n = (zaldaNia.Algorithms.Node) port2Node[PortCandidateKey.Create(candidate)];
							zaldaNia.Algorithms.Edge edge = g.CreateEdge(n, e_node);
							double cost = candidate.Cost;
							assignmentCosts.SetDouble(edge, cost);
							if (cost < minCost)
							{
								if (assignment[i] != null)
								{
									zaldaNia.Algorithms.Node src = assignment[i].Source;
									nodeCapacity[src.Index]--;
								}
								assignment[i] = edge;
								minCost = cost;
								nodeCapacity[n.Index]++;
							}
						}
					}
				}
				else if ((isInEdge ? ed.TargetPortConstraint : ed.SourcePortConstraint) != null)
				{
					// An edge without a usable own candidate but with a constraint is tied to the
					// synthetic candidate from the first pass, which replaces the placeholder as
					// its assignment.
					PortCandidate target = (PortCandidate) edge2CorrectedCandidate.Get(e);
					if (target != null)
					{
						assigned = true;
						zaldaNia.Algorithms.Node n = (zaldaNia.Algorithms.Node) port2Node[PortCandidateKey.Create(target)];
						zaldaNia.Algorithms.Edge edge = g.CreateEdge(n, e_node);
						double cost = target.Cost;
						assignmentCosts.SetDouble(edge, cost);
						assignment[i] = edge;
						minCost = cost;
						nodeCapacity[n.Index]++;
					}
				}
				
				// fall back to the node's candidates if the edge has no own matching candidate
				if (!assigned)
				{
					// Set entries in the edge's direction get arcs, and the cheapest is kept, in
					// the same way as for the edge's own candidates.
					for (int j = 0; j < entries.Count; j++)
					{
						PortCandidate candidate = ((PortCandidateSet.IEntry) entries[j]).PortCandidate;
						if (candidate.IsInDirection((PortDirections) dir))
						{
							assigned = true;
							// direct assignment
							zaldaNia.Algorithms.Node n = (zaldaNia.Algorithms.Node) port2Node[PortCandidateKey.Create(candidate)];
							zaldaNia.Algorithms.Edge edge = g.CreateEdge(n, e_node);
							double cost = candidate.Cost;
							assignmentCosts.SetDouble(edge, cost);
							if (cost < minCost)
							{
								if (assignment[i] != null)
								{
									zaldaNia.Algorithms.Node src = assignment[i].Source;
									nodeCapacity[src.Index]--;
								}
								assignment[i] = edge;
								minCost = cost;
								nodeCapacity[n.Index]++;
							}
						}
					}
					
					// fallback onto usable candidate...
					if (!assigned)
					{
						// Getting here means the first pass found no candidate in this edge's
						// direction and so created the placeholder loop. The loop is re-pointed to
						// end at the edge node, given cost 0, and its synthetic candidate is
						// counted as used once.
						zaldaNia.Algorithms.Node src = assignment[i].Source;
						zaldaNia.Algorithms.Edge edge = assignment[i];
						g.ChangeEdge(edge, src, e_node);
						double cost = 0;
						assignmentCosts.SetDouble(edge, cost);
						minCost = cost;
						nodeCapacity[src.Index] = 1;
					}
				}
				
				
				// directEdgeCandidates[i] lists every arc into the edge node, that is, every
				// candidate the edge may take; annealing moves only edges with more than one.
				directEdgeCandidates[i] = new zaldaNia.Algorithms.Edge[e_node.InDegree];
				zaldaNia.Algorithms.Edge n_edge = e_node.FirstInEdge;
				
				int m = 0;
				while (m < directEdgeCandidates[i].Length)
				{
					directEdgeCandidates[i][m] = n_edge;
					m++;
					n_edge = n_edge.NextInEdge;
				}
				
				// minCost is the cheapest arc kept for this edge, or 0 for a re-pointed
				// placeholder.
				minCrossingsTotal += minCost;
			}
			
			// we now have all candidates assignment structures mapped and may start optimization
			zaldaNia.Algorithms.INodeMap nameIndex = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new object[g.NodeCount]);
			zaldaNia.Algorithms.INodeMap nodeCapacities = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[g.NodeCount]);
			zaldaNia.Algorithms.INodeMap nodeIndices = zaldaNia.Algorithms.Util.Maps.CreateIndexNodeMap(new int[g.NodeCount]);
			
			for (int i = 0; i < portCandidateNodes.Length; i++)
			{
				zaldaNia.Algorithms.Node pcn = portCandidateNodes[i];
				object entryObj = node2PortCandidates.Get(pcn);

				if (entryObj is PortCandidateSet.IEntry)
				{
					PortCandidateSet.IEntry entry = (PortCandidateSet.IEntry) entryObj;
					nameIndex.Set(pcn, entry.PortCandidate);
					nodeCapacities.SetInt(pcn, entry.Connections);
				}
				else
				{
					nameIndex.Set(pcn, entryObj);
					nodeCapacities.SetInt(pcn, System.Int32.MaxValue);
				}
				nodeIndices.SetInt(portCandidateNodes[i], i);
			}
			
			// Arc costs are copied into an index map backed by an array of g.EdgeCount doubles;
			// ComputeCosts reads costs only from this map.
			IEdgeMap costMap = zaldaNia.Algorithms.Util.Maps.CreateIndexEdgeMap(new double[g.EdgeCount]);
			
			zaldaNia.Algorithms.IEdgeCursor edgeCursor = g.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				zaldaNia.Algorithms.Edge e = edgeCursor.Edge;
				costMap.SetDouble(e, assignmentCosts.GetDouble(e));
				edgeCursor.Next();
			}
			
			// With time left, annealing runs with the configured rounds, and the pairwise swap
			// pass refines its result if the budget still holds. Once CallAbortCheck fails,
			// annealing runs one cooling step with multiplier 1. EliminatePortConstraints writes
			// the final assignment in both cases.
			if (CallAbortCheck(g))
			{
				SimulatedAnnealing(node, g, crossesEdges, portCandidateNodes, edges, assignment, costMap, nodeCapacity, nodeCapacities, nameIndex, nodeIndices, minCrossingsTotal, directEdgeCandidates, this.simulatedAnnealingCoolDownRounds, this.simulatedAnnealingInnerRoundsMultiplier); // compute first assignment
				if (CallAbortCheck(g))
				{
					CorrectFlowOptimizeBuckets(node, g, crossesEdges, portCandidateNodes, edges, assignment, costMap, nodeCapacity, nodeCapacities, nameIndex, nodeIndices);
				}
			}
			else
			{
				SimulatedAnnealing(node, g, crossesEdges, portCandidateNodes, edges, assignment, costMap, nodeCapacity, nodeCapacities, nameIndex, nodeIndices, minCrossingsTotal, directEdgeCandidates, 1, 1); // compute first assignment
			}
			// fix results
			EliminatePortConstraints(node, edges, assignment, node2PortCandidates, lgraph, factory);
		}
		
		
		
		/// <summary>
		/// Answers whether the full search may run. It gives false when the abort handler's Check
		/// returns true. Otherwise, graphs under 10 arcs and an unlimited duration always pass, and
		/// in all other cases the time elapsed since the pass began must stay below
		/// maximalDurationOfOptimizeAfterSequencing. Once the budget runs out, runAfterSequencing
		/// stays false, so every later node in the same pass gets the reduced search without
		/// reading the clock.
		/// </summary>
		private bool CallAbortCheck(zaldaNia.Algorithms.Graph graph)
		{
			if (this.abortHandler.Check())
			{
				return false;
			}
			else
			{
				if (graph.EdgeCount >= 10)
				{
					if (this.maximalDurationOfOptimizeAfterSequencing == long.MaxValue)
					{
						return true;
					}
					else if (!this.runAfterSequencing)
					{
						return false;
					}
					else
					{
						long currentTime = LangSupport.GetFixedTimeMillis();
						this.runAfterSequencing =
							this.maximalDurationOfOptimizeAfterSequencing >  currentTime - this.startOfAfterSequencing;
						return this.runAfterSequencing;
					}
				}
				else
				{
					// small things go right through without looking
					return true;
				}
			}
		}
		
		/// <summary>
		/// Tries to improve the assignment by swapping the assigned candidates of edge pairs.
		/// </summary>
		private void CorrectFlowOptimizeBuckets(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Graph pcGraph, zaldaNia.Algorithms.Node[] crossesEdges, zaldaNia.Algorithms.Node[] portCandidateNodes, zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge[] assignments, IDataProvider costs, int[] nodeCapacity, IDataProvider nodeCapacities, IDataProvider nameIndex, IDataProvider nodeIndices)
		{
			// Tries every pair i ≤ j whose current candidates differ and where each candidate node
			// also has an arc to the other edge's node. Swapping the two arcs exchanges the
			// candidates and arc costs that ComputeCosts reads for i and j, and a swap is kept
			// only if the total strictly drops. A swap leaves each candidate's usage count
			// unchanged, so nodeCapacity is not touched.
			double currentCosts = ComputeCosts(node, crossesEdges, portCandidateNodes, edges, assignments, costs, nodeCapacity, nodeCapacities, nameIndex, nodeIndices);
			
			for (int i = 0; i < crossesEdges.Length; i++)
			{
				zaldaNia.Algorithms.Node first = crossesEdges[i];
				zaldaNia.Algorithms.Node firstCandidate = assignments[i].Opposite(first);
				for (int j = i; j < crossesEdges.Length; j++)
				{
					zaldaNia.Algorithms.Node second = crossesEdges[j];
					zaldaNia.Algorithms.Node secondCandidate = assignments[j].Opposite(second);
					if (firstCandidate != secondCandidate && pcGraph.ContainsEdge(firstCandidate, second) && pcGraph.ContainsEdge(secondCandidate, first))
					{
						zaldaNia.Algorithms.Edge temp = assignments[i];
						assignments[i] = assignments[j];
						assignments[j] = temp;
						
						double newCosts = ComputeCosts(node, crossesEdges, portCandidateNodes, edges, assignments, costs, nodeCapacity, nodeCapacities, nameIndex, nodeIndices);
						
						if (newCosts < currentCosts)
						{
							// accepted an improvement
							currentCosts = newCosts;
							// After an accepted swap, edge i holds the other candidate, and later
							// pairs compare against it.
							firstCandidate = secondCandidate;
						}
						else
						{
							// rejected! reset all changes
							assignments[j] = assignments[i];
							assignments[i] = temp;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Improves the candidate assignment of the edges by simulated annealing.
		/// </summary>
		/// <param name="node">
		/// the node
		/// </param>
		/// <param name="pcGraph">
		/// the constructed assignment graph
		/// </param>
		/// <param name="crossesEdges">
		/// the nodes that represent the edges
		/// </param>
		/// <param name="portCandidateNodes">
		/// the port candidates realized as nodes
		/// </param>
		/// <param name="edges">
		/// the edges of the node
		/// </param>
		/// <param name="assignments">
		/// the current assignment
		/// </param>
		/// <param name="costs">
		/// the edge weights
		/// </param>
		/// <param name="nodeCapacity">
		/// the current count of edges assigned to a candidate node
		/// </param>
		/// <param name="nodeCapacities">
		/// the maximum of edges that should be assigned
		/// </param>
		/// <param name="nameIndex">
		/// the candidate node to port candidate mapping
		/// </param>
		/// <param name="nodeIndices">
		/// the order of the candidate nodes
		/// </param>
		/// <param name="lowerBound">
		/// the costs below which no further improvement is searched
		/// </param>
		/// <param name="directEdgeAssignments">
		/// the possible assignments of each edge
		/// </param>
		private void SimulatedAnnealing(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Graph pcGraph, zaldaNia.Algorithms.Node[] crossesEdges, zaldaNia.Algorithms.Node[] portCandidateNodes, zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge[] assignments, IDataProvider costs, int[] nodeCapacity, IDataProvider nodeCapacities, IDataProvider nameIndex, IDataProvider nodeIndices, double lowerBound, zaldaNia.Algorithms.Edge[][] directEdgeAssignments, int parameterisedCoolDownFactor, int parameterisedInnerRound)
		{
			// Records the starting cost and state as the best so far. The search then repeatedly
			// moves one random edge to another of its candidates. It always keeps a move that does
			// not raise the cost and keeps a worse one with probability exp(-increase / t). At the
			// end the best state seen is restored if the walk ended worse.
			double initialCosts = ComputeCosts(node, crossesEdges, portCandidateNodes, edges, assignments, costs, nodeCapacity, nodeCapacities, nameIndex, nodeIndices);
			double currentCosts2 = initialCosts;
			
			double theBest = currentCosts2;
			
			int[] theBestAssignment = new int[nodeCapacity.Length];
			Array.Copy(nodeCapacity, 0, theBestAssignment, 0, nodeCapacity.Length);
			zaldaNia.Algorithms.Edge[] theBestTemp = new zaldaNia.Algorithms.Edge[assignments.Length];
			Array.Copy(assignments, 0, theBestTemp, 0, assignments.Length);
			int[] savedCapacity = new int[nodeCapacity.Length];
			zaldaNia.Algorithms.Edge[] temp = new zaldaNia.Algorithms.Edge[assignments.Length];
			
			// Only edges with at least two candidate arcs can be moved; if there are none, the
			// current assignment stays and the method returns.
			int[] crossingNodes = new int[directEdgeAssignments.Length];
			
			int crossingCount = 0;
			
			// determine all relevant nodes
			for (int i = 0; i < directEdgeAssignments.Length; i++)
			{
				if (directEdgeAssignments[i].Length > 1)
				{
					crossingNodes[crossingCount++] = i;
				}
			}
			
			if (crossingCount == 0)
			{
				return ;
			}
			
			int[] usedKeys = new int[crossingCount];
			
			for (int i = 0; i < usedKeys.Length; i++)
			{
				usedKeys[i] = crossingNodes[i];
			}
			
			// In deterministic mode the fixed seed 4242 makes the move sequence repeat between
			// runs.
			RandomSampler rand = this.deterministic ? new RandomSampler(4242L) : new RandomSampler();
			
			// scheduling values
			double t = pcGraph.E - crossesEdges.Length;
			
			// The temperature starts at the arc count minus the edge count, and each cooling step
			// makes the multiplier times that many moves. Every edge node has at least one arc,
			// and with crossingCount > 0 some node has two, so t starts at 1 or more. With 6 edges
			// and 10 arcs, t starts at 4 and the default multiplier gives 20 moves per step.
			int innerRounds = parameterisedInnerRound*(pcGraph.E - crossesEdges.Length);
			
			for (int cooldowns = 0; cooldowns < parameterisedCoolDownFactor; cooldowns++)
			{
				if (currentCosts2 <= lowerBound)
				{
					break;
				}
				
				bool term = true;
				
				for (int j = innerRounds; j > 0; j--)
				{
					if (currentCosts2 <= lowerBound)
					{
						break;
					}
					
					double oldCosts = currentCosts2;
					
					// save state
					if (term)
					{
						// When the previous draw changed nothing, the last saved copy still
						// matches the current state, so copying is skipped.
						Array.Copy(nodeCapacity, 0, savedCapacity, 0, nodeCapacity.Length);
						Array.Copy(assignments, 0, temp, 0, assignments.Length);
					}
					
					// SCNeighbour returns false when it drew the edge's current arc; then no cost
					// needs recomputing, and term tells the next round to skip saving.
					if (term = SCNeighbour(usedKeys, assignments, directEdgeAssignments, nodeCapacity, rand))
					{
						currentCosts2 = ComputeCosts(node, crossesEdges, portCandidateNodes, edges, assignments, costs, nodeCapacity, nodeCapacities, nameIndex, nodeIndices);
						
						double diffCost = currentCosts2 - oldCosts;
						
						// A worse move is undone with probability 1 - exp(-diffCost / t), so it
						// survives with probability exp(-diffCost / t). At t = 10 a rise of 10
						// survives about 37% of the time; at t = 1, under 0.01%.
						if (diffCost > 0)
						{
							double delta = 1 - System.Math.Exp(-diffCost/t);
							if (rand.NextDouble() < delta)
							{
								// undo the change
								Array.Copy(savedCapacity, 0, nodeCapacity, 0, nodeCapacity.Length);
								Array.Copy(temp, 0, assignments, 0, assignments.Length);
								
								currentCosts2 = oldCosts;
							}
						}
						
						// The best state is tracked separately because a worse move can be kept,
						// so the walk may end above an earlier low.
						if (currentCosts2 < theBest)
						{
							theBest = currentCosts2;
							Array.Copy(nodeCapacity, 0, theBestAssignment, 0, nodeCapacity.Length);
							Array.Copy(assignments, 0, theBestTemp, 0, assignments.Length);
						}
					}
				}
				
				// Cooling by 0.85 per step leaves t at about 4% of its start after the default 20
				// steps, since 0.85^20 ≈ 0.039.
				t *= 0.85;
				
				
				// The abort and time check runs once per cooling step, so an inner loop always
				// completes before the search can stop.
				if (!CallAbortCheck(pcGraph))
				{
					break;
				}
			}
			
			
			// nodeCapacity is restored together with the assignments, so the usage counts match
			// the restored choice.
			if (currentCosts2 > theBest)
			{
				currentCosts2 = theBest;
				
				Array.Copy(theBestAssignment, 0, nodeCapacity, 0, nodeCapacity.Length);
				Array.Copy(theBestTemp, 0, assignments, 0, assignments.Length);
			}
		}
		
		/// <summary>
		/// Writes the final choice for every edge of the node. The source of each assignment arc is
		/// a candidate node whose stored value is either a set entry, which is unwrapped, or a
		/// plain candidate; Assign applies it to the edge end at this node.
		/// </summary>
		private void EliminatePortConstraints(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge[] assignment, zaldaNia.Algorithms.IDataProvider pcnodes, LayoutGraph lgraph, IItemFactory factory)
		{
			for (int i = 0; i < edges.Length; i++)
			{
				zaldaNia.Algorithms.Edge cur = edges[i];
				zaldaNia.Algorithms.Edge pcn = assignment[i];
				
				// either came from the port candidate set or generated
				object raw = pcnodes.Get(pcn.Source);
				PortCandidate pc;
				if (raw is PortCandidateSet.IEntry)
				{
					pc = ((PortCandidateSet.IEntry) raw).PortCandidate;
				}
				else
				{
					pc = (PortCandidate) raw;
				}
				Assign(lgraph, cur, pc, cur.Source.Equals(node), factory);
			}
		}
		
		/// <summary>
		/// Leaves the edge alone when the candidate is free and its direction is exactly the
		/// default mask for that end, and also when a free candidate allows Any. Otherwise it sets
		/// a temporary constraint on the side from the candidate's category, strong when the
		/// candidate is fixed. For a fixed candidate it also moves the port to the
		/// orientation-mapped offsets through SetSourcePointRel or SetTargetPointRel.
		/// </summary>
		private void Assign(LayoutGraph layoutGraph, zaldaNia.Algorithms.Edge edge, PortCandidate portCandidate, bool sourceAnchored, IItemFactory itemFactory)
		{
			if (IsNotFinalPortCandidate(portCandidate, InverseDirectionsInLayoutOrientation(!sourceAnchored)))
				return;

			if (portCandidate.Fixed || portCandidate.Direction != PortDirections.Any)
			{
				itemFactory.SetTemporaryPortConstraint(edge, sourceAnchored, CreatePortConstraint(portCandidate, sourceAnchored));
				if (portCandidate.Fixed)
				{
				    var point = new YPoint(portCandidate.GetXOffsetForLayoutOrientation(LayoutOrientation, MirrorMode), portCandidate.GetYOffsetForLayoutOrientation(LayoutOrientation, MirrorMode));
					if (sourceAnchored)
					{
						layoutGraph.SetSourcePointRel(edge, point);
					}
					else
					{
						layoutGraph.SetTargetPointRel(edge, point);
					}
				}
			}
		}
		
		/// <summary>
		/// Rotates a point into the frame of the layout orientation and, when that orientation is
		/// mirrored, reflects it; fallbacks use this to turn a current port point into a candidate.
		/// Without mirroring, LeftToRight maps (3, 5) to (5, -3) and BottomToTop maps it to (-3,
		/// -5), while TopToBottom returns the same instance. Unknown orientations give null.
		/// </summary>
		private YPoint TransformToLayoutOrientation(YPoint point)
		{
			LayoutOrientation layoutOrientation = LayoutOrientation;
			if (IsMirrored(layoutOrientation))
			{
				switch (layoutOrientation)
				{
					case LayoutOrientation.TopToBottom:
						return new YPoint(-point.X, point.Y);
					case LayoutOrientation.LeftToRight:
						return new YPoint(-point.Y, -point.X);
					case LayoutOrientation.BottomToTop:
						return new YPoint(point.X, -point.Y);
					case LayoutOrientation.RightToLeft:
						return new YPoint(point.Y, point.X);
					default:
						return null;
				}
			}
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					return point;
				case LayoutOrientation.LeftToRight:
					return new YPoint(point.Y, -point.X);
				case LayoutOrientation.BottomToTop:
					return new YPoint(-point.X, -point.Y);
				case LayoutOrientation.RightToLeft:
					return new YPoint(-point.Y, point.X);
				default:
					return null;
			}
		}
		
		/// <summary>
		/// Tests the MirrorModes bit that belongs to the given orientation; an orientation without
		/// a bit here is never mirrored.
		/// </summary>
		private bool IsMirrored(LayoutOrientation layoutOrientation)
		{
			int mirrorMode = (int) MirrorMode;
			switch (layoutOrientation)
			{
				case LayoutOrientation.TopToBottom:
					return ((int) MirrorModes.TopToBottom & mirrorMode) != 0;
				case LayoutOrientation.LeftToRight:
					return ((int) MirrorModes.LeftToRight & mirrorMode) != 0;
				case LayoutOrientation.BottomToTop:
					return ((int) MirrorModes.BottomToTop & mirrorMode) != 0;
				case LayoutOrientation.RightToLeft:
					return ((int) MirrorModes.RightToLeft & mirrorMode) != 0;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// Turns a PortSide value into the PortDirections value for the current orientation.
		/// TopToBottom returns the number unchanged. BottomToTop swaps North and South. LeftToRight
		/// maps North, South, West and East to West, East, South and North. RightToLeft, like any
		/// other orientation, maps them to East, West, North and South. Sides outside these four
		/// give Any, except under TopToBottom.
		/// </summary>
		private int CorrectedPortDirection(int side)
		{
			LayoutOrientation layoutOrientation = LayoutOrientation;
			if (layoutOrientation == LayoutOrientation.TopToBottom)
			{
				return side;
			}
			if (layoutOrientation == LayoutOrientation.BottomToTop)
			{
				switch (side)
				{
					case (int) PortSide.North:
						return (int) PortDirections.South;
					case (int) PortSide.South:
						return (int) PortDirections.North;
					case (int) PortSide.West:
						return (int) PortDirections.West;
					case (int) PortSide.East:
						return (int) PortDirections.East;
					default:
						return (int) PortDirections.Any;
				}
			}
			if (layoutOrientation == LayoutOrientation.LeftToRight)
			{
				switch (side)
				{
					case (int) PortSide.North:
						return (int) PortDirections.West;
					case (int) PortSide.South:
						return (int) PortDirections.East;
					case (int) PortSide.West:
						return (int) PortDirections.South;
					case (int) PortSide.East:
						return (int) PortDirections.North;
					default:
						return (int) PortDirections.Any;
				}
			}
			switch (side)
			{
				case (int) PortSide.North:
					return (int) PortDirections.East;
				case (int) PortSide.South:
					return (int) PortDirections.West;
				case (int) PortSide.West:
					return (int) PortDirections.North;
				case (int) PortSide.East:
					return (int) PortDirections.South;
				default:
					return (int) PortDirections.Any;
			}
		}
		
		/// <summary>
		/// Builds the default direction mask for an edge end: Any with one side and one flow flag
		/// cleared. An incoming end clears the side the flow leaves through plus WithTheFlow, which
		/// is South in a top-to-bottom layout. An outgoing end clears the side the flow enters plus
		/// AgainstTheFlow, which is North. IsNotFinalPortCandidate compares against these exact
		/// values.
		/// </summary>
		private int InverseDirectionsInLayoutOrientation(bool incoming)
		{
			if (incoming)
			{
				switch (LayoutOrientation)
				{
					case LayoutOrientation.LeftToRight:
						return (int) PortDirections.Any & ~((int) PortDirections.East | (int) PortDirections.WithTheFlow);
					case LayoutOrientation.BottomToTop:
						return (int) PortDirections.Any & ~((int) PortDirections.North | (int) PortDirections.WithTheFlow);
					case LayoutOrientation.RightToLeft:
						return (int) PortDirections.Any & ~((int) PortDirections.West | (int) PortDirections.WithTheFlow);
					default:
						return (int) PortDirections.Any & ~((int) PortDirections.South | (int) PortDirections.WithTheFlow);
				}
			}
			switch (LayoutOrientation)
			{
				case LayoutOrientation.LeftToRight:
					return (int) PortDirections.Any & ~((int) PortDirections.West | (int) PortDirections.AgainstTheFlow);
				case LayoutOrientation.BottomToTop:
					return (int) PortDirections.Any & ~((int) PortDirections.South | (int) PortDirections.AgainstTheFlow);
				case LayoutOrientation.RightToLeft:
					return (int) PortDirections.Any & ~((int) PortDirections.East | (int) PortDirections.AgainstTheFlow);
				default:
					return (int) PortDirections.Any & ~((int) PortDirections.North | (int) PortDirections.AgainstTheFlow);
			}
		}
		
		private PortConstraint CreatePortConstraint(PortCandidate portCandidate, bool sourceAnchored)
		{
			// Maps the candidate's category to a side: 1 gives East, 2 South, 3 West and anything
			// else North. Source and target ends pass different arguments to
			// GetRotationDifference, the same ones GetPenaltyCategory uses. The constraint is
			// strong when the candidate is fixed.
			switch (sourceAnchored?GetRotationDifference(1, 2, 1, 8, 4, 2, portCandidate):GetRotationDifference(1, 1, 2, 8, 4, 1, portCandidate))
			{
				case 1:  {
					return PortConstraint.Create(PortSide.East, portCandidate.Fixed);
				}
				case 2:  {
					return PortConstraint.Create(PortSide.South, portCandidate.Fixed);
				}
				case 3:  {
					return PortConstraint.Create(PortSide.West, portCandidate.Fixed);
				}
				
				default:  {
					return PortConstraint.Create(PortSide.North, portCandidate.Fixed);
				}
				
			}
		}
		
		private int GetPenaltyCategory(PortCandidate portCandidate, bool sourceAnchored)
		{
			return sourceAnchored ? GetRotationDifference(1, 2, 1, 8, 4, 2, portCandidate) : GetRotationDifference(1, 1, 2, 8, 4, 1, portCandidate);
		}
		
		private PortConstraint GetPortConstraint(bool fixesColocated, int cat)
		{
			// Returns the shared static instances so IsStandardPortConstraint can recognise them
			// by reference; fixesColocated selects the strong variant.
			switch (cat)
			{
				
				case 1:  {
					return fixesColocated?PC_STRONG_EAST:PC_EAST;
				}
				
				case 2:  {
					return fixesColocated?PC_STRONG_SOUTH:PC_SOUTH;
				}
				
				case 3:  {
					return fixesColocated?PC_STRONG_WEST:PC_WEST;
				}
				
				default:  {
					return fixesColocated?PC_STRONG_NORTH:PC_NORTH;
				}
				
			}
		}
		
		private static bool SCNeighbour(int[] keys, zaldaNia.Algorithms.Edge[] assignments, zaldaNia.Algorithms.Edge[][] poss, int[] nodeCapacity, RandomSampler rand)
		{
			// Draws one movable edge from keys and one of its possible arcs, each uniformly. Only
			// a different arc changes anything: the usage count moves from the old candidate node
			// to the new one and true is returned. Drawing the current arc returns false and
			// leaves everything as it was.
			int randKey = keys[rand.Next(keys.Length)];
			int n = poss[randKey].Length;
			int randIndex = rand.Next(n);
			zaldaNia.Algorithms.Edge selected = poss[randKey][randIndex];
			zaldaNia.Algorithms.Edge old = assignments[randKey];
			if (old != selected)
			{
				nodeCapacity[old.Source.Index]--;
				assignments[randKey] = selected;
				nodeCapacity[selected.Source.Index]++;
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Total cost of an assignment: the sum of the chosen arc costs, plus crossingPenalty per
		/// crossing pair, plus overUsagePenalty per edge above a candidate's capacity. Crossings
		/// are judged from candidate positions in nodeIndices. A pair is not counted when edge i
		/// holds a free candidate equal to the in-edge default mask, or edge j one equal to the
		/// out-edge default mask.
		/// </summary>
		private double ComputeCosts(zaldaNia.Algorithms.Node node, zaldaNia.Algorithms.Node[] crossesEdges, zaldaNia.Algorithms.Node[] portCandidateNodes, zaldaNia.Algorithms.Edge[] edges, zaldaNia.Algorithms.Edge[] assignments, IDataProvider costs, int[] nodeCapacity, IDataProvider nodeCapacities, IDataProvider nameIndex, IDataProvider nodeIndices)
		{
			int inFlag = InverseDirectionsInLayoutOrientation(true);
			int outFlag = InverseDirectionsInLayoutOrientation(false);
			double result = 0;
			
			for (int i = 0; i < crossesEdges.Length; i++)
			{
				zaldaNia.Algorithms.Edge asgment = assignments[i];
				result += costs.GetDouble(asgment);
				
				bool assignmentInEdge = edges[i].Target == node;
				
				PortCandidate curCandidate = (PortCandidate) nameIndex.Get(asgment.Source);
				
				if (!IsNotFinalPortCandidate(curCandidate, inFlag))
				{
					int crossings = 0;
					for (int j = i + 1; j < crossesEdges.Length; j++)
					{
						bool jIsInEdge = edges[j].Target == node;
						PortCandidate otherCandidate = (PortCandidate) nameIndex.Get(assignments[j].Source);
						if (!IsNotFinalPortCandidate(otherCandidate, outFlag))
						{
							// cmpResult is positive when edge i's candidate sits later in the
							// sorted order. Since j > i, edge j comes after i in the edge array.
							// For two out-edges, a later position of i's candidate counts as a
							// crossing. An in-edge i paired with an out-edge j crosses when i's
							// candidate is later, or earlier when IsInDirection(West) holds for
							// it. In the remaining cases a West mismatch between the two
							// candidates turns an earlier position into a crossing; otherwise a
							// later position counts.
							int cmpResult = Comparers.CompareInts(nodeIndices.GetInt(asgment.Source), nodeIndices.GetInt(assignments[j].Source));
							if (!assignmentInEdge && !jIsInEdge)
							{
								if (cmpResult > 0)
								{
									crossings++;
								}
							}
							else if (assignmentInEdge && !jIsInEdge)
							{
								if (!curCandidate.IsInDirection(PortDirections.West))
								{
									if (cmpResult > 0)
									{
										crossings++;
									}
								}
								else if (cmpResult < 0)
								{
									crossings++;
								}
							}
							else
							{
								if (curCandidate.IsInDirection(PortDirections.West) != otherCandidate.IsInDirection(PortDirections.West))
								{
									if (cmpResult < 0)
									{
										crossings++;
									}
								}
								else
								{
									if (cmpResult > 0)
									{
										crossings++;
									}
								}
							}
						}
					}
					
					result += this.crossingPenalty * crossings;
				}
			}
			
			// penalize over-used candidates
			for (int i = 0; i < portCandidateNodes.Length; i++)
			{
				zaldaNia.Algorithms.Node n = portCandidateNodes[i];
				// Set entries are limited by Connections and all other candidates by
				// Int32.MaxValue, so only nodes backed by set entries are ever penalised.
				int overuse = nodeCapacity[n.Index] - nodeCapacities.GetInt(n);
				if (overuse > 0)
				{
					result += overuse*this.overUsagePenalty;
				}
			}
			
			return result;
		}
		
		private static bool IsNotFinalPortCandidate(PortCandidate portCandidate, int directions)
		{
			// Marks a free candidate whose direction is exactly the given default mask; Assign
			// skips such candidates and ComputeCosts leaves them out of crossing counts.
			return !portCandidate.Fixed && (int) portCandidate.Direction == directions;
		}
		
		/// <summary>
		/// Returns how many quarter turns, 0 to 3, lead from a reference side to the candidate's
		/// side, counting North as 0, East 1, South 2 and West 3. The candidate direction is mapped
		/// into the layout orientation, and a flow-relative value or Any is replaced by the
		/// matching integer argument before the side lookup. The reference is resolved the same
		/// way, and values matching none of the four sides count as 0. Reference East (1) with
		/// candidate North (0) gives 0 + 4 - 1 = 3.
		/// </summary>
		internal int GetRotationDifference(int reference, int withTheFlow, int againstTheFlow, int rightInFlow, int leftInFlow, int any, PortCandidate portCandidate)
		{
			int targetCat = 0;
			int t = (int) portCandidate.GetDirectionForLayoutOrientation(LayoutOrientation);
			switch (t)
			{
				case (int) PortDirections.AgainstTheFlow:
				{
					t = againstTheFlow;
					break;
				}

				case (int) PortDirections.WithTheFlow:
				{
					t = withTheFlow;
					break;
				}

				case (int) PortDirections.RightInFlow:
				{
					t = rightInFlow;
					break;
				}

				case (int) PortDirections.LeftInFlow:
				{
					t = leftInFlow;
					break;
				}

				case (int) PortDirections.Any:
				{
					t = any;
					break;
				}
			}

			switch (t)
			{
				
				case (int) PortDirections.West:  {
					targetCat = 3;
					break;
				}
				
				case (int) PortDirections.North:  {
					targetCat = 0;
					break;
				}
				
				case (int) PortDirections.South:  {
					targetCat = 2;
					break;
				}
				
				case (int) PortDirections.East:  {
					targetCat = 1;
					break;
				}
			}

			int ic = 0;
			t = reference;
			switch (t)
			{
				
				case (int) PortDirections.AgainstTheFlow:  {
					t = againstTheFlow;
					break;
				}
				
				case (int) PortDirections.WithTheFlow:  {
					t = withTheFlow;
					break;
				}
				
				case (int) PortDirections.RightInFlow:  {
					t = rightInFlow;
					break;
				}
				
				case (int) PortDirections.LeftInFlow:  {
					t = leftInFlow;
					break;
				}
				
				case (int) PortDirections.Any:  {
					t = any;
					break;
				}
			}

			switch (t)
			{
				
				case (int) PortDirections.West:  {
					ic = 3;
					break;
				}
				
				case (int) PortDirections.North:  {
					ic = 0;
					break;
				}
				
				case (int) PortDirections.South:  {
					ic = 2;
					break;
				}
				
				case (int) PortDirections.East:  {
					ic = 1;
					break;
				}
			}

			// Adding 4 when the candidate's category is below the reference keeps the result
			// between 0 and 3.
			if (targetCat < ic)
			{
				targetCat += 4;
			}
			
			return (targetCat - ic);
		}
		
		/// <summary>
		/// Cost of the escape arc in the flow network, and also the threshold for recognising that
		/// arc when the flow is read; it has to stay above any capped candidate route.
		/// </summary>
		private const double INFINITE_CAPACITY = 100000d;
		/// <summary>
		/// Caps every candidate arc cost, so one candidate route through an edge node and a
		/// candidate node costs at most 2000.
		/// </summary>
		private const double STD_MAX_COST = 1000d;
		
		/// <summary>
		/// Shared instances returned by GetPortConstraint; IsStandardPortConstraint relies on their
		/// identity.
		/// </summary>
		private static readonly PortConstraint PC_SOUTH = PortConstraint.Create(PortSide.South, false);
		private static readonly PortConstraint PC_NORTH = PortConstraint.Create(PortSide.North, false);
		private static readonly PortConstraint PC_WEST = PortConstraint.Create(PortSide.West, false);
		private static readonly PortConstraint PC_EAST = PortConstraint.Create(PortSide.East, false);
		private static readonly PortConstraint PC_STRONG_SOUTH = PortConstraint.Create(PortSide.South, true);
		private static readonly PortConstraint PC_STRONG_NORTH = PortConstraint.Create(PortSide.North, true);
		private static readonly PortConstraint PC_STRONG_WEST = PortConstraint.Create(PortSide.West, true);
		private static readonly PortConstraint PC_STRONG_EAST = PortConstraint.Create(PortSide.East, true);
		
		/// <summary>
		/// Every layout call to the placer in this class is gated by wasSelfLoopMode or by the
		/// port-label check that sets it.
		/// </summary>
		private SelfLoopPlacer reselectionStrategy;
	
		private double crossingPenalty = 10d;
		private double backLoopDistancePenalty = 1d; // factor increase on edges which go against the flow
		
		private double overUsagePenalty = 100d;
		
		private int simulatedAnnealingCoolDownRounds = 20;
		private int simulatedAnnealingInnerRoundsMultiplier = 5;
		private long maximalDurationOfOptimizeAfterSequencing = long.MaxValue;
		private bool deterministic = true;

		/// <summary>
		/// Clock value at the start of OptimizeAfterSequencing; CallAbortCheck measures the budget
		/// from it, and runAfterSequencing turns false for the rest of the pass once the budget is
		/// spent.
		/// </summary>
		private long startOfAfterSequencing;

		private bool runAfterSequencing;

		/// <summary>
		/// Per-node candidate lists from the flow stage, or null for incomplete nodes; a new map
		/// replaces it in each OptimizeAfterLayering.
		/// </summary>
		private INodeMap node2Candidates;
		
		/// <summary>
		/// Set after layering when self loops with port labels were found and the placer's
		/// ApplyLayout returned true; it gates every placer call during sequencing.
		/// </summary>
		private bool wasSelfLoopMode;
		
		/// <summary>
		/// Taken from the graph at the start of each BuildCrossingTables call and read by
		/// CallAbortCheck.
		/// </summary>
		private AbortHandler abortHandler;
		
		/// <summary>Compares two direct port candidates depending on the given direction. </summary>
		/// <remarks>This comparator only orders fixed candidates. If either the first or the second candidate is not fixed it is considered to be greater, if both candidates are not fixed they are considered to be equal. </remarks>
		internal class PortCandidateAxisComparer : System.Collections.Generic.IComparer<object>
		{
			/// <summary>
			/// axis selects the order of two fixed candidates: 0 sorts by x offset ascending, 1 by
			/// y ascending, 3 by y descending, and any other value by x descending, with all
			/// offsets mapped through the layout orientation and mirror mode.
			/// </summary>
			private readonly int axis;
			private readonly PortCandidateOptimizer optimizer;

			internal PortCandidateAxisComparer(PortCandidateOptimizer optimizer, int axis)
			{
				this.optimizer = optimizer;
				this.axis = axis;
			}
			
			public virtual int Compare(object edge1, object edge2)
			{
				return CompareAlongAxis((PortCandidate) edge1, (PortCandidate) edge2, axis);
			}
			
			internal virtual int CompareAlongAxis(PortCandidate portCandidate1, PortCandidate portCandidate2, int direction)
			{
				if (portCandidate1 == portCandidate2)
				{
					return 0;
				}
				else if (portCandidate1.Fixed && portCandidate2.Fixed)
				{
					var layoutOrientation = optimizer.LayoutOrientation;
					var mirrorMode = optimizer.MirrorMode;
					switch (direction)
					{
						
						case 0:  {
							return Comparers.Compare(portCandidate1.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode), portCandidate2.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode));
						}
						
						case 1:  {
							return Comparers.Compare(portCandidate1.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode), portCandidate2.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode));
						}
						
						case 3:  {
							return Comparers.Compare(portCandidate2.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode), portCandidate1.GetYOffsetForLayoutOrientation(layoutOrientation, mirrorMode));
						}
						
						default:  {
							return Comparers.Compare(portCandidate2.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode), portCandidate1.GetXOffsetForLayoutOrientation(layoutOrientation, mirrorMode));
						}

					}
				}
				else if (portCandidate1.Fixed)
				{
					return -1;
				}
				else if (portCandidate2.Fixed)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
		
		/// <summary>
		/// Orders candidate nodes of the assignment graph first by the category from
		/// GetRotationDifference, using the same arguments DetermineOrdering uses for its buckets,
		/// and then along that category's axis through CompareAlongAxis. A node's value may be a
		/// set entry or a plain candidate, and GetCandidate unwraps both.
		/// </summary>
		internal class SideOrderComparer:PortCandidateAxisComparer
		{
			private readonly IDataProvider candidateProvider;
			/// <summary>
			/// The base class keeps its optimizer reference private, so this class holds its own
			/// for GetRotationDifference.
			/// </summary>
			private readonly PortCandidateOptimizer optimizer;

			private PortCandidate GetCandidate(zaldaNia.Algorithms.Node node)
			{
				object z = candidateProvider.Get(node);
				if (z is PortCandidateSet.IEntry)
				{
					return ((PortCandidateSet.IEntry) z).PortCandidate;
				}
				else
				{
					return (PortCandidate) z;
				}
			}

			internal SideOrderComparer(PortCandidateOptimizer optimizer, IDataProvider candidateProvider):base(optimizer, 0)
			{
				this.optimizer = optimizer;
				this.candidateProvider = candidateProvider;
			}

			public override int Compare(object edge1, object edge2)
			{
				PortCandidate pc1 = GetCandidate((zaldaNia.Algorithms.Node) edge1);
				PortCandidate pc2 = GetCandidate((zaldaNia.Algorithms.Node) edge2);
				if (pc1 == pc2)
					return 0;
				int o1 = optimizer.GetRotationDifference(1, 2, 1, 4, 8, 2, pc1);
				int o2 = optimizer.GetRotationDifference(1, 2, 1, 4, 8, 2, pc2);
				if (o1 != o2)
					return Comparers.CompareInts(o1, o2);
				return CompareAlongAxis(pc1, pc2, o1);
			}
		}
		
		/// <n>Orders the edges that have a standard port constraint at the node before all others. </n>
		private class ConstrainedEdgeComparer: System.Collections.Generic.IComparer<object>
		{
			/// <summary>
			/// Looks at the end of each edge that touches node, the source for out-edges and the
			/// target for in-edges, and puts edges with a standard constraint there first. All
			/// other pairs compare equal, so their relative order depends on the sort that uses
			/// this comparer.
			/// </summary>
			private readonly zaldaNia.Algorithms.Node node;

			private readonly ILayoutDataProvider layoutDataProvider;

			public virtual int Compare(object edge1, object edge2)
			{
                zaldaNia.Algorithms.Edge e1 = (zaldaNia.Algorithms.Edge)edge1;
				IEdgeData ed1 = layoutDataProvider.GetEdgeData(e1);
				bool lcp1 = IsStandardPortConstraint(e1.Source.Equals(node)?ed1.SourcePortConstraint:ed1.TargetPortConstraint);
				zaldaNia.Algorithms.Edge e2 = (zaldaNia.Algorithms.Edge) edge2;
				IEdgeData ed2 = layoutDataProvider.GetEdgeData(e2);
				bool lcp2 = IsStandardPortConstraint(e2.Source.Equals(node)?ed2.SourcePortConstraint:ed2.TargetPortConstraint);
				if (lcp1 && !lcp2)
				{
					return -1;
				}
				else if (!lcp1 && lcp2)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}

			internal ConstrainedEdgeComparer(zaldaNia.Algorithms.Node node, ILayoutDataProvider layoutDataProvider)
			{
				this.node = node;
				this.layoutDataProvider = layoutDataProvider;
			}
		}

		/// portcandidate optimizer key ///
		internal class PortCandidateKey
		{
			/// <summary>
			/// Wraps a candidate so dictionaries match by object identity: Equals compares the
			/// wrapped references, and the hash comes from the candidate. Two distinct candidates
			/// that PortCandidate itself treats as equal still get separate keys. A key for null
			/// can be created, but hashing it throws NullReferenceException.
			/// </summary>
			internal readonly PortCandidate candidate;
			private PortCandidateKey(PortCandidate candidate)
			{
				this.candidate = candidate;
			}

			public  override bool Equals(System.Object other)
			{
				if (this == other)
				{
					return true;
				}
				else if (other != null)
				{
					if (GetType() != other.GetType())
					{
						return false;
					}
					else
					{
						return candidate == ((PortCandidateKey) other).candidate;
					}
				}
				else
				{
					return false;
				}
			}
			
			public  override int GetHashCode()
			{
				return candidate.GetHashCode();
			}

			internal static PortCandidateKey Create(PortCandidate candidate)
			{
				return new PortCandidateKey(candidate);
			}
		}
	}
}
