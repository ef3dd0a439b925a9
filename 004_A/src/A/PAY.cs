/*
 * Gives vertical positions to horizontal spans, the Patch objects, that lie between a lower and an
 * upper frontier, and works out how far apart the frontiers must be. Callers register patches,
 * groups and pairwise constraints. computeChains then merges each group's members into one patch,
 * splits all patches into chains of overlapping spans, orders each chain through a layered graph
 * and rebuilds both frontiers from the shapes. A placement method (placeAll, compact, or
 * placeLowerChains, placeUpperChains and placeChains) then stacks each chain's front patches onto
 * the lower frontier and its back patches onto the upper one; each placement rewrites its
 * frontier, so later patches rest on earlier ones. The upper frontier keeps y negated so one set
 * of placement routines serves both sides, and positions found there are negated back, while
 * requiredHeight and maxPosition grow across placements until clear.
 */
using System;
using System.Collections;
namespace A
{
	/// <summary>
	/// Places patches between an upper and a lower frontier, orders overlapping patches and
	/// computes their positions and the height needed between the frontiers.
	/// </summary>
	internal class PAY
	{
		private const int IS_GENTLE_INBETWEEN = 0;
		private const int DIVERGENT = 2;
		private const int GENTLE = 0;
		private const int INBETWEEN = 1;
		private const int EXTREME = 2;
		private const double GENTLE_FACTOR = 0.001;
		/// <summary>
		/// Divides bendSize to get the horizontal run of a 45-degree bend, which is also its rise
		/// since the bends use slope 1; bendSize 20 gives about 14.14.
		/// </summary>
		private static readonly double SQRT2 = Math.Sqrt(2.0);

		/// <summary>
		/// Maps each element to its Patch. registerElement fills it, and createGroupPatches adds
		/// entries keyed by each group's member list; getPatch and getPatchOrFail read it back
		/// through I.
		/// </summary>
		private KNW patchesByElement;
		/// <summary>
		/// The patches computeChains splits into chains: those registerElement creates plus one
		/// patch per group, but not the group members themselves, which live only in their group's
		/// list.
		/// </summary>
		private DRX patches;
		/// <summary>
		/// Highest position placeStraight has produced. hasExtent tests it against zero, and
		/// buildFrontiers negates it for the upper frontier's closing segment; clear sets it to -1.
		/// </summary>
		private double maxPosition;
		/// <summary>
		/// Passed for both offsets by the registerElement overloads that take none.
		/// </summary>
		private double defaultOffset;
		/// <summary>
		/// Maps a group key to the group's member list. groups holds the same lists in creation
		/// order, so createGroupPatches can visit them by index.
		/// </summary>
		private KNW groupsByKey;
		private DRX groups;
		/// <summary>
		/// Maps a member element to its group's list, so getPatchOrFail can answer for a member
		/// with the group's patch.
		/// </summary>
		private KNW groupByElement;
		/// <summary>
		/// Backs isRegistered; group members are added only when createGroupPatches runs inside
		/// computeChains.
		/// </summary>
		private MNW registeredElements;
		private QD upperShape;
		private QD lowerShape;
		/// <summary>
		/// Returned by getPosition for patches whose position is NaN, that is, skipped as too small
		/// or never placed.
		/// </summary>
		private double defaultPosition;
		/// <summary>
		/// Largest amount by which a placed patch's centre (straight) or top (sloped) exceeded its
		/// upperBound, raised with Math.Max by each placement; compact resets it before every
		/// trial.
		/// </summary>
		private double requiredHeight;
		private double borderDistance;
		/// <summary>
		/// Entries are object[]{source, target, weight} as addConstraint stores them.
		/// </summary>
		private KXY constraints;
		private readonly IComparer orientationComparator;
		/// <summary>
		/// One Patch[] per chain, set by computeChains. It is null after clear, so every method
		/// reading it needs computeChains to have run first, directly or through placeAll or
		/// compact.
		/// </summary>
		private DRX chains;
		/// <summary>
		/// Kept with y negated, so stacking downward from above looks like stacking upward and the
		/// same place routines work on it. getUpperY negates results back, and shift subtracts from
		/// the stored y to move it up.
		/// </summary>
		private MRX upperFrontier;
		private MRX lowerFrontier;
		/// <summary>
		/// minX and maxX cover every patch's ends; buildFrontiers pads both frontiers out to them.
		/// </summary>
		private double minX;
		private double maxX;
		/// <summary>
		/// Height of the lower frontier wherever lowerShape gives none; the default is the most
		/// negative double, so by default there is no floor.
		/// </summary>
		private double baseY = -1.7976931348623157E+308;
		/// <summary>
		/// The same for the upper frontier. It is negated when used, so the default adds no
		/// obstacle either.
		/// </summary>
		private double topY = 1.7976931348623157E+308;
		/// <summary>
		/// Distance on both sides for the registerElement and registerGroupElement overloads that
		/// take none.
		/// </summary>
		private double defaultDistance = 10.0;
		/// <summary>
		/// When set, place gives patches shorter than patchDistance a NaN position instead of
		/// placing them.
		/// </summary>
		private bool skipSmallPatches = true;
		/// <summary>
		/// Horizontal reach in placeStraight within which a neighbouring frontier point with the
		/// other anchoring still lifts the patch.
		/// </summary>
		private double nodeDistance = 1.0;
		/// <summary>
		/// Minimum span place needs to keep a patch when skipSmallPatches is set; LOWER and UPPER
		/// patches add their full width to the span first.
		/// </summary>
		private double patchDistance = 0.5;
		/// <summary>
		/// Components with at most this many patches also get a reachability graph in
		/// orderComponent, which spreads positions inside a layer.
		/// </summary>
		private int maxNGS = 20;
		/// <summary>
		/// Passed to JYX.R as its limit when orderComponent computes the layers.
		/// </summary>
		private long timeLimit = 100;
		/// <summary>
		/// Once the reachability graph's XY exceeds this, orderComponent discards the graph and
		/// skips the spreading step.
		/// </summary>
		private int maxNPR = 100;
		/// <summary>
		/// orderComponent stops adding comparison edges once its edge count reaches this.
		/// </summary>
		private int maxNDS = 500;

		public PAY()
		{
			groupsByKey = new IFW();
			groups = new KXY();
			groupByElement = new IFW();
			registeredElements = new KFW();
			constraints = new KXY();
			orientationComparator = new OrientationComparator();
			patchesByElement = new IFW(11);
			patches = new KXY(62);
		}

		public virtual double getBaseY()
		{
			return baseY;
		}

		public virtual void setBaseY(double baseY)
		{
			this.baseY = baseY;
		}

		/// <summary>
		/// Drops all registrations, groups, constraints and chains and resets the accumulated
		/// height and maxPosition. Settings, shapes, baseY and defaultPosition are kept.
		/// </summary>
		public virtual void clear()
		{
			requiredHeight = 0.0;
			registeredElements.Clear();
			groupByElement.M();
			groups.Clear();
			groupsByKey.M();
			patchesByElement.M();
			constraints.Clear();
			patches.Clear();
			borderDistance = 0.0;
			maxPosition = -1;
			chains = null;
		}

		public virtual double getDefaultPosition()
		{
			return defaultPosition;
		}

		public virtual void setDefaultPosition(double defaultPosition)
		{
			this.defaultPosition = defaultPosition;
		}

		public virtual double getBorderDistance()
		{
			return borderDistance;
		}

		public virtual void setBorderDistance(double borderDistance)
		{
			this.borderDistance = borderDistance;
		}

		public virtual QD getUpperShape()
		{
			return upperShape;
		}

		public virtual void setUpperShape(QD upperShape)
		{
			this.upperShape = upperShape;
		}

		public virtual QD getLowerShape()
		{
			return lowerShape;
		}

		public virtual void setLowerShape(QD lowerShape)
		{
			this.lowerShape = lowerShape;
		}

		/// <summary>
		/// The shortest overloads register a zero-width patch with the default distance of 10 on
		/// both sides.
		/// </summary>
		public virtual void registerElement(object element, double position1, bool flag1, double position2, bool flag2)
		{
			registerElement(element, 0.0, defaultDistance, position1, flag1, position2, flag2);
		}

		public virtual void registerElement(object element, double position1, bool flag1, double position2, bool flag2, bool sloped, double bendSize)
		{
			registerElement(element, 0.0, defaultDistance, position1, flag1, position2, flag2, sloped, bendSize);
		}

		/// <summary>
		/// orderComponent treats a null result as an element without a patch. Group members are not
		/// keyed here; getPatchOrFail resolves them.
		/// </summary>
		public virtual Patch getPatch(object element)
		{
			return (Patch) patchesByElement.I(element);
		}

		public virtual DV getPatches()
		{
			return patchesByElement.V().MX();
		}

		public virtual Patch registerElement(object element, double width, double distance, double position1, bool flag1, double position2, bool flag2)
		{
			return registerElement(element, width, distance, distance, position1, flag1, position2, flag2);
		}

		public virtual Patch registerElement(object element, double width, double lowerDistance, double upperDistance, double position1, bool flag1, double position2, bool flag2)
		{
			return registerElement(element, width, lowerDistance, upperDistance, position1, flag1, position2, flag2, false, 0.0);
		}

		public virtual Patch registerElement(object element, double width, double distance, double position1, bool flag1, double position2, bool flag2, bool sloped, double bendSize)
		{
			return registerElement(element, width, distance, distance, position1, flag1, position2, flag2, sloped, bendSize);
		}

		public virtual Patch registerElement(object element, double width, double lowerDistance, double upperDistance, double position1, bool flag1, double position2, bool flag2, bool sloped, double bendSize)
		{
			return registerElement(element, width, lowerDistance, upperDistance, defaultOffset, defaultOffset, position1, flag1, position2, flag2, sloped, bendSize);
		}

		public virtual Patch registerElement(object element, double width, double lowerDistance, double upperDistance, double lowerOffset, double upperOffset, double position1, bool flag1, double position2, bool flag2, bool sloped, double bendSize)
		{
			Patch patch;
			// The two ends may come in either order and are swapped together with their flags.
			// Example: position1 30 with flag1 true and position2 10 with flag2 false become min
			// 10 (false) and max 30 (true), which Patch.create maps to RISING.
			if (position1 > position2)
			{
				patch = Patch.create(element, width, position2, flag2, position1, flag1, double.MinValue, double.MaxValue, lowerDistance, upperDistance, lowerOffset, upperOffset, sloped, bendSize);
			}
			else
			{
				patch = Patch.create(element, width, position1, flag1, position2, flag2, double.MinValue, double.MaxValue, lowerDistance, upperDistance, lowerOffset, upperOffset, sloped, bendSize);
			}
			// The same patch goes into the map, into the list computeChains sweeps, and into the
			// set isRegistered reads.
			patchesByElement.Q(element, patch);
			patches.I(patch);
			registeredElements.I(element);
			return patch;
		}

		public virtual Patch registerGroupElement(object element, object group, double width, bool flag1, double position2, bool flag2)
		{
			return registerGroupElement(element, group, 0.0, defaultDistance, width, flag1, position2, flag2);
		}

		public virtual Patch registerGroupElement(object element, object group, double width, double distance, double position1, bool flag1, double position2, bool flag2)
		{
			return registerGroupElement(element, group, width, distance, position1, flag1, position2, flag2, false, 0.0);
		}

		public virtual Patch registerGroupElement(object element, object group, double width, double distance, double position1, bool flag1, double position2, bool flag2, bool sloped, double bendSize)
		{
			// Member patches go only into the group's list, never into patches; computeChains
			// later covers them with one group patch, so members are not placed on their own.
			MRX members = (MRX) groupsByKey.I(group);
			if (members == null)
			{
				members = new MRX();
				groupsByKey.Q(group, members);
				groups.I(members);
			}
			// Member patches have no offsets and unbounded positions, and their one distance
			// serves both sides.
			Patch patch = Patch.create(element, width, position1, flag1, position2, flag2, distance, distance, sloped, bendSize);
			members.I(patch);
			groupByElement.Q(element, members);
			return patch;
		}

		/// <summary>
		/// The weight is converted with DFW.W when used. Only a positive result turns into an edge,
		/// and its size does not change the edge's cost.
		/// </summary>
		public virtual void addConstraint(object source, object target, int weight)
		{
			constraints.I(new object[]{source, target, weight});
		}

		/// <summary>
		/// Group members count only after createGroupPatches has run inside computeChains.
		/// </summary>
		public virtual bool isRegistered(object element)
		{
			return registeredElements.Contains(element);
		}

		public virtual bool isGroup(object group)
		{
			object members = groupsByKey.I(group);
			return members != null && patchesByElement.T(members);
		}

        public virtual long getTimeLimit()
        {
            return timeLimit;
        }

        public virtual void setTimeLimit(long timeLimit)
        {
            this.timeLimit = timeLimit;
        }

        public virtual int getMaxNPR()
        {
            return maxNPR;
        }

        public virtual void setMaxNPR(int maxNPR)
        {
            this.maxNPR = maxNPR;
        }

        public virtual int getMaxNGS()
        {
            return maxNGS;
        }

        public virtual void setMaxNGS(int maxNGS)
        {
            this.maxNGS = maxNGS;
        }

        public virtual int getMaxNDS()
        {
            return maxNDS;
        }

        public virtual void setMaxNDS(int maxNDS)
        {
            this.maxNDS = maxNDS;
        }

		/// <summary>
		/// Splits the patches into chains of overlapping patches, orders each chain and builds the frontiers.
		/// </summary>
		public virtual void computeChains()
		{
			// Group patches must exist before the sweep so they take part in chains;
			// createGroupPatches also replaces a group patch left by an earlier call.
			if (groupsByKey.L() > 0)
			{
				createGroupPatches();
			}
			IComparer positionComparator = new PositionComparator();
			chains = new KXY();
			Patch[] all = new Patch[patches.Count];
			minX = double.MaxValue;
			maxX = double.MinValue;
			for (int i = patches.Count - 1; i >= 0; i--)
			{
				Patch patch = (Patch) patches.UY(i);
				maxX = Math.Max(maxX, patch.max);
				minX = Math.Min(minX, patch.min);
				all[i] = patch;
			}
			Patch[] sorted = new Patch[all.Length];
			Array.Copy(all, 0, sorted, 0, all.Length);
			// Each patch yields a start and an end event widened by its largest distance and half
			// width, so two patches join a chain when their clearance zones overlap. Example: A on
			// [0,10] and B on [15,30], both with maxDistance 3 and halfWidth 1, give A's end at 14
			// and B's start at 11, so they share a chain; with B starting at 20, its start is 16
			// and A's chain closes first.
			Event[] events = new Event[sorted.Length * 2];
			for (int i = 0; i < sorted.Length; i++)
			{
				Patch patch = sorted[i];
				Event start = new Event();
				start.position = patch.min - patch.maxDistance - patch.halfWidth;
				start.isStart = true;
				start.patch = patch;
				events[i * 2] = start;
				Event end = new Event();
				end.position = patch.max + patch.maxDistance + patch.halfWidth;
				end.isStart = false;
				end.patch = patch;
				events[i * 2 + 1] = end;
			}
			// Events are sorted by position only.
			NHX.P(events, new EventComparator());
			int open = 0;
			KXY component = new KXY(sorted.Length);
			// The sweep counts open spans. When the count drops to zero, the patches collected
			// since the last close overlap, directly or through others, only each other, and they
			// form one chain.
			for (int i = 0; i < events.Length; i++)
			{
				Event current = events[i];
				if (current.isStart)
				{
					open++;
					// index is the patch's place in this component. orderComponent uses it to map
					// patches to graph nodes and to reject constraints on patches from other
					// components.
					current.patch.index = component.Count;
					component.I(current.patch);
				}
				else
				{
					open--;
					if (open == 0)
					{
						int count = component.Count;
						// A single patch needs no ordering and keeps whatever position it had.
						if (count > 1)
						{
							orderComponent(component, count);
						}
						Patch[] chain = (Patch[]) component.VX(new Patch[component.Count]);
						component.Clear();
						// Sorted first by orientation value and then by the positions
						// orderComponent assigned. The placement methods take patches from the
						// front for the lower frontier and from the back for the upper one.
						NHX.P(chain, orientationComparator);
						NHX.P(chain, positionComparator);
						chains.I(chain);
					}
				}
			}
			// The frontiers are rebuilt on every call, which discards earlier placements; this
			// lets placeAll and placeScaled start over each time.
			buildFrontiers();
		}

		/// <summary>
		/// Sets each patch's position to its layer in a graph whose edges say which patch should
		/// lie lower. It then shifts LOWER and UPPER patches slightly apart and, for small
		/// components, spreads patches by reachability level. computeChains only sorts by these
		/// positions, and the placements overwrite them.
		/// </summary>
		private void orderComponent(KXY component, int count)
		{
			FYX[] nodes = new FYX[count];
			zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			zaldaNia.jalsaTro.Algorithms.Graph reachability = new zaldaNia.jalsaTro.Algorithms.Graph();
			QXX reachabilityMap;
			FYX[] reachabilityNodes;
			// The reachability graph mirrors the nodes one to one through reachabilityMap; for
			// larger components it and its arrays stay null.
			if (count <= maxNGS)
			{
				reachabilityMap = reachability.JY();
				reachabilityNodes = new FYX[component.Count];
			}
			else
			{
				reachability = null;
				reachabilityMap = null;
				reachabilityNodes = null;
			}
			// cost holds each edge's ordering strength for the cycle breaking below, negated on
			// split edges. capacity is 1 on every constraint and comparison edge and goes to
			// JYX.R.
			YXX cost = graph.RW();
			YXX capacity = graph.RW();
			// Maps graph nodes back to patches for the source and sink wiring.
			QXX node2patch = GZW.U();
			for (int i = 0; i < count; i++)
			{
				nodes[i] = graph.PX();
				node2patch.Z(nodes[i], component.UY(i));
				if (reachability != null)
				{
					reachabilityMap.Z(reachabilityNodes[i] = reachability.PX(), component.UY(i));
				}
			}
			// User constraints get cost 3, the strongest value comparePatches returns, and
			// costCounts and factors are sized by it.
			int maxCost = 3;
			int edgeCount = 0;
			DV constraintIterator = constraints.MX();
			while (constraintIterator.F)
			{
				object[] constraint = (object[]) constraintIterator.P();
				Patch source = getPatch(constraint[0]);
				Patch target = getPatch(constraint[1]);
				// A constraint is skipped unless both elements have patches in this very
				// component. index is valid only for the component being ordered, so it is
				// range-checked, and the patch at that index must be the same object.
				if (source == null || target == null
					|| source.index < 0 || source.index >= count || component.UY(source.index) != (object) source
					|| target.index < 0 || target.index >= count || component.UY(target.index) != (object) target)
				{
					continue;
				}
				// Any positive weight gives the same cost-3, capacity-1 edge from source to
				// target.
				int weight = DFW.W((IConvertible) constraint[2]);
				if (weight <= 0)
				{
					continue;
				}
				IRX edge = graph.TX(nodes[source.index], nodes[target.index]);
				edgeCount++;
				cost.V(edge, maxCost);
				capacity.V(edge, 1);
				// The reachability graph gets the constraint too, unless HY already holds for the
				// pair in either direction.
				if (reachability != null
					&& !reachability.HY(reachabilityNodes[source.index], reachabilityNodes[target.index])
					&& !reachability.HY(reachabilityNodes[target.index], reachabilityNodes[source.index]))
				{
					reachability.TX(reachabilityNodes[source.index], reachabilityNodes[target.index]);
				}
			}

			// Pairs are compared while a reachability graph exists or the edge budget is not used
			// up; each inner branch checks its own condition again.
			if (reachability != null || edgeCount < maxNDS)
			{
				for (int i = 0; i < count; i++)
				{
					Patch first = (Patch) component.UY(i);
					for (int j = i + 1; j < count; j++)
					{
						Patch second = (Patch) component.UY(j);
						// Reachability edges are considered only for pairs whose spans, widened by
						// maxDistance and halfWidth, overlap.
						if (reachability != null
							&& first.max + first.maxDistance + first.halfWidth > second.min - second.maxDistance - second.halfWidth
							&& first.min - first.maxDistance - first.halfWidth < second.max + second.maxDistance + second.halfWidth)
						{
							bool connect = true;
							// When the spans, widened only by halfWidth, lie strictly apart, some
							// orientation pairs stay unconnected. With first to the right, that is
							// first LOWER or FALLING against second RISING or LOWER, or first of
							// another kind against second UPPER or FALLING; the mirrored table
							// applies with first to the left.
							if (first.min - first.halfWidth > second.max + second.halfWidth)
							{
								if (first.orientation == Patch.LOWER || first.orientation == Patch.FALLING)
								{
									if (second.orientation == Patch.RISING || second.orientation == Patch.LOWER)
									{
										connect = false;
									}
								}
								else if (second.orientation == Patch.UPPER || second.orientation == Patch.FALLING)
								{
									connect = false;
								}
							}
							else if (second.min - second.halfWidth > first.max + first.halfWidth)
							{
								if (first.orientation == Patch.LOWER || first.orientation == Patch.RISING)
								{
									if (second.orientation == Patch.FALLING || second.orientation == Patch.LOWER)
									{
										connect = false;
									}
								}
								else if (second.orientation == Patch.UPPER || second.orientation == Patch.RISING)
								{
									connect = false;
								}
							}
							// An edge is added only if CX finds none between the two. As soon as
							// XY passes maxNPR, the graph is dropped and later pairs skip it.
							if (connect && reachabilityNodes[i].CX(reachabilityNodes[j]) == null)
							{
								reachability.TX(reachabilityNodes[i], reachabilityNodes[j]);
								if (reachability.XY > maxNPR)
								{
									reachability = null;
								}
							}
						}
						if (edgeCount < maxNDS)
						{
							// The sign of comparePatches picks the direction (i to j for
							// positive), and its size from 1 to 3 becomes the cost. Example: first
							// RISING and second LOWER give -3, so the edge runs from second to
							// first with cost 3.
							int order = comparePatches(first, second);
							if (order != 0)
							{
								edgeCount++;
								IRX edge;
								if (order > 0)
								{
									edge = graph.TX(nodes[i], nodes[j]);
									cost.V(edge, order);
								}
								else
								{
									edge = graph.TX(nodes[j], nodes[i]);
									cost.V(edge, -order);
								}
								capacity.V(edge, 1);
							}
						}
					}
				}
			}

			// Every LOWER patch gets an edge into the source, and every UPPER patch an edge from
			// the sink. The others sit between source and sink, and one extra edge joins the two;
			// all these edges cost 0. Under comparePatches' convention, this puts LOWER patches
			// ahead of the rest and UPPER patches after them.
			FYX sourceNode = graph.PX();
			FYX sinkNode = graph.PX();
			cost.V(graph.TX(sourceNode, sinkNode), 0);
			NXX nodeIterator = graph.PY();
			while (nodeIterator.D)
			{
				FYX node = nodeIterator.GX;
				if (node != sourceNode && node != sinkNode)
				{
					Patch patch = (Patch) node2patch.T(node);
					if (patch != null)
					{
						if (patch.getOrientation() == Patch.LOWER)
						{
							cost.V(graph.TX(node, sourceNode), 0);
						}
						else if (patch.getOrientation() == Patch.UPPER)
						{
							cost.V(graph.TX(sinkNode, node), 0);
						}
						else
						{
							cost.V(graph.TX(sourceNode, node), 0);
							cost.V(graph.TX(node, sinkNode), 0);
						}
					}
				}
				nodeIterator.V();
			}

			// break cycles at their cheapest edge
			int[] costCounts = new int[maxCost + 1];
			VRX cycle;
			// Each round asks TRX.U for a cycle until the result's V reports none. The scan starts
			// from ZY's edge and keeps the edge with the strictly smallest cost, so ties go to the
			// one found first.
			while (!(cycle = TRX.U(graph, true)).V)
			{
				IRX cheapest = cycle.ZY();
				int cheapestCost = cost.K(cheapest);
				CRX cycleEdges = cycle.KY();
				while (cycleEdges.D)
				{
					IRX edge = cycleEdges.SX;
					int edgeCost = cost.K(edge);
					if (edgeCost < cheapestCost)
					{
						cheapestCost = edgeCost;
						cheapest = edge;
					}
					cycleEdges.V();
				}
				// A new split node receives an edge from the broken edge's V end, carrying the
				// negated cost, which marks it for weighting below. The broken edge is counted
				// under its cost and handed with its D end and split to graph.MX.
				FYX split = graph.PX();
				cost.V(graph.TX(cheapest.V, split), -cheapestCost);
				costCounts[cheapestCost]++;
				graph.MX(cheapest, cheapest.D, split);
			}

			int[] factors = new int[maxCost + 1];
			factors[0] = 1;
			// Each factor is larger than the sum of all broken edges of lower cost. For example,
			// with two broken cost-1 edges, factor[2] = 2*1+1 = 3, so a single cost-2 edge
			// outweighs both. The loop runs up to maxCost, so broken user constraints are weighted too.
			for (int i = 1; i <= maxCost; i++)
			{
				factors[i] = costCounts[i - 1] * factors[i - 1] + factors[i - 1];
			}
			// layers gets one entry per node and weights one per edge. Weights are written only
			// for edges with negative cost, the split edges, as the factor of their original cost.
			QXX layers = GZW.R(new int[graph.RY]);
			YXX weights = GZW.W(new int[graph.YY]);
			CRX edges = graph.TY();
			while (edges.D)
			{
				IRX edge = edges.SX;
				int edgeCost = cost.K(edge);
				if (edgeCost < 0)
				{
					weights.V(edge, factors[-edgeCost]);
				}
				edges.V();
			}
			// JYX.R computes the layers from the graph, the split-edge weights and the capacities,
			// bounded by timeLimit.
			JYX.R(graph, layers, (JRX) weights, (JRX) capacity, timeLimit);
			// Each patch's position becomes its layer. LOWER patches move down by 0.25 and UPPER
			// ones up by 0.25, so within a layer they sort before and after the others; example:
			// layer 2 gives 1.75 for LOWER, 2 for RISING and 2.25 for UPPER.
			for (int i = 0; i < nodes.Length; i++)
			{
				Patch patch = (Patch) component.UY(i);
				patch.position = layers.K(nodes[i]);
				if (patch.orientation == Patch.LOWER)
				{
					patch.position -= 0.25;
				}
				else if (patch.orientation == Patch.UPPER)
				{
					patch.position += 0.25;
				}
			}
			// Level i adds step * i with step = 0.2 / levels. With 4 levels the additions are 0,
			// 0.05, 0.1 and 0.15; all stay below 0.2, which is less than the 0.25 shifts, so they
			// only reorder patches that share both layer and shift.
			if (reachability != null && reachability.XY < maxNPR)
			{
				TYX[] levels = IXX.R(reachability);
				double step = 0.2 / levels.Length;
				for (int i = 0; i < levels.Length; i++)
				{
					NXX levelNodes = levels[i].EY();
					while (levelNodes.D)
					{
						Patch patch = (Patch) reachabilityMap.T(levelNodes.GX);
						patch.position += step * i;
						levelNodes.V();
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 when a and b need no order, or else a signed strength from 1 to 3. A positive
		/// result makes orderComponent add an edge from a to b, a negative one from b to a, and the
		/// absolute value becomes the edge cost. Spans that stay apart even when widened by
		/// maxDistance give 0.
		/// </summary>
		private int comparePatches(Patch a, Patch b)
		{
			if (a.max + a.maxDistance < b.min - b.maxDistance)
			{
				return 0;
			}
			if (a.min - a.maxDistance > b.max + b.maxDistance)
			{
				return 0;
			}
			sbyte orientationA = a.getOrientation();
			sbyte orientationB = b.getOrientation();
			// For different orientations, LOWER and UPPER decide with strength 3; a LOWER b gives
			// -3 even against an UPPER a. A RISING and FALLING pair is ordered by which ends lie
			// within the smaller distance of each other.
			if (orientationB != orientationA)
			{
				if (orientationB == Patch.LOWER)
				{
					return -3;
				}
				if (orientationA == Patch.LOWER)
				{
					return 3;
				}
				if (orientationB == Patch.UPPER)
				{
					return 3;
				}
				if (orientationA == Patch.UPPER)
				{
					return -3;
				}
				bool minClose = isClose(a.min, a.maxDistance, b.min, b.maxDistance);
				bool maxClose = isClose(a.max, a.maxDistance, b.max, b.maxDistance);
				// Example: a FALLING and b RISING with close mins and far maxes give 2. With both
				// ends close, a min gap of 2 and a max gap of 5 give 1, and equal gaps give 0.
				if (orientationA == Patch.FALLING)
				{
					if (minClose)
					{
						if (!maxClose)
						{
							return 2;
						}
						double minGap = Math.Abs(a.min - b.min);
						double maxGap = Math.Abs(a.max - b.max);
						if (minGap == maxGap)
						{
							return 0;
						}
						return minGap > maxGap ? -1 : 1;
					}
					return maxClose ? -2 : 0;
				}
				if (minClose)
				{
					if (!maxClose)
					{
						return -2;
					}
					double minGap = Math.Abs(a.min - b.min);
					double maxGap = Math.Abs(a.max - b.max);
					if (minGap == maxGap)
					{
						return 0;
					}
					return minGap > maxGap ? 1 : -1;
				}
				return maxClose ? 2 : 0;
			}

			// Same orientation: shared ends give strength 1, and strict nesting gives 2 for UPPER
			// (positive when a contains b) and for LOWER (positive when a is inside b). For RISING
			// and FALLING, partial overlap gives 2 with opposite signs, and nesting is decided by
			// endpoint closeness with strength 1.
			switch (orientationB)
			{
				case Patch.UPPER:
					if (a.min == b.min)
					{
						if (a.max < b.max)
						{
							return -1;
						}
						return a.max != b.max ? 1 : 0;
					}
					if (a.max == b.max)
					{
						return a.min > b.max ? -1 : 1;
					}
					if (a.min < b.min)
					{
						return a.max > b.max ? 2 : 0;
					}
					return a.max < b.max ? -2 : 0;
				case Patch.FALLING:
				{
					if (a.min == b.min)
					{
						if (a.max > b.max)
						{
							return 1;
						}
						return a.max < b.max ? -1 : 0;
					}
					if (a.max == b.max)
					{
						if (a.min > b.min)
						{
							return 1;
						}
						return a.min < b.min ? -1 : 0;
					}
					if (a.min < b.min && a.max > b.max)
					{
						bool minClose = isClose(a.min, a.maxDistance, b.min, b.maxDistance);
						bool maxClose = isClose(a.max, a.maxDistance, b.max, b.maxDistance);
						if (minClose && !maxClose)
						{
							return -1;
						}
						if (maxClose && !minClose)
						{
							return 1;
						}
						return 0;
					}
					if (b.min < a.min && b.max > a.max)
					{
						bool minClose = isClose(a.min, a.maxDistance, b.min, b.maxDistance);
						bool maxClose = isClose(a.max, a.maxDistance, b.max, b.maxDistance);
						if (minClose && !maxClose)
						{
							return 1;
						}
						if (maxClose && !minClose)
						{
							return -1;
						}
						return 0;
					}
					if (a.min < b.min && a.max < b.max)
					{
						return -2;
					}
					if (b.min < a.min && b.max < a.max)
					{
						return 2;
					}
					return 0;
				}
				case Patch.RISING:
				{
					if (a.min == b.min)
					{
						if (a.max > b.max)
						{
							return -1;
						}
						return a.max < b.max ? 1 : 0;
					}
					if (a.max == b.max)
					{
						if (a.min > b.min)
						{
							return -1;
						}
						return a.min < b.min ? 1 : 0;
					}
					if (a.min < b.min && a.max > b.max)
					{
						bool minClose = isClose(a.min, a.maxDistance, b.min, b.maxDistance);
						bool maxClose = isClose(a.max, a.maxDistance, b.max, b.maxDistance);
						if (minClose && !maxClose)
						{
							return 1;
						}
						if (maxClose && !minClose)
						{
							return -1;
						}
						return 0;
					}
					if (b.min < a.min && b.max > a.max)
					{
						bool minClose = isClose(a.min, a.maxDistance, b.min, b.maxDistance);
						bool maxClose = isClose(a.max, a.maxDistance, b.max, b.maxDistance);
						if (minClose && !maxClose)
						{
							return -1;
						}
						if (maxClose && !minClose)
						{
							return 1;
						}
						return 0;
					}
					if (a.min < b.min && a.max < b.max)
					{
						return 2;
					}
					if (b.min < a.min && b.max < a.max)
					{
						return -2;
					}
					return 0;
				}
				default:
					if (a.min == b.min)
					{
						if (a.max < b.max)
						{
							return 1;
						}
						return a.max != b.max ? -1 : 0;
					}
					if (a.max == b.max)
					{
						return a.min > b.max ? 1 : -1;
					}
					if (a.min < b.min)
					{
						return a.max > b.max ? -2 : 0;
					}
					return a.max < b.max ? 2 : 0;
			}
		}

		/// <summary>
		/// Example: positions 10 and 13 with distances 5 and 4 are close, since 3 &lt; 4; with
		/// distances 5 and 3 they are not.
		/// </summary>
		private bool isClose(double position1, double distance1, double position2, double distance2)
		{
			return Math.Abs(position1 - position2) < Math.Min(distance1, distance2);
		}

		/// <summary>
		/// Rebuilds both frontiers from scratch. Each shape node becomes a segment with
		/// borderDistance as its distance: upper segments are unanchored, with y and slope negated,
		/// and lower ones are anchored. Both frontiers are padded out to minX and maxX.
		/// </summary>
		private void buildFrontiers()
		{
			upperFrontier = new MRX();
			if (upperShape != null)
			{
				QD.TD first = upperShape.OX();
				// If the shape starts right of minX, a segment at -topY covers the part before it.
				if (upperShape.WX(first) > minX)
				{
					upperFrontier.L(new Segment(minX, -topY, 0.0, borderDistance, false));
				}
				for (QD.TD node = upperShape.OX(); node != null; node = upperShape.LX(node))
				{
					double x = upperShape.WX(node);
					double slope = -upperShape.UX(node);
					double y = upperShape.YX(node);
					// A node height of double.MaxValue means no upper limit there and becomes
					// -topY.
					upperFrontier.F(new Segment(x, y == double.MaxValue ? -topY : -y, slope, 0.0, borderDistance, false));
				}
				QD.TD last = upperShape.GX();
				// If the shape ends before maxX, a segment at -topY starts at maxX; otherwise the
				// frontier closes at HX(last) with the negated maxPosition.
				if (upperShape.WX(last) < maxX)
				{
					upperFrontier.F(new Segment(maxX, -topY, 0.0, borderDistance, false));
				}
				else
				{
					upperFrontier.F(new Segment(upperShape.HX(last), -maxPosition, 0.0, borderDistance, false));
				}
			}
			else
			{
				upperFrontier.L(new Segment(minX, -topY, 0.0, borderDistance, false));
				upperFrontier.F(new Segment(maxX, -topY, 0.0, borderDistance, false));
			}

			lowerFrontier = new MRX();
			// Without a lower shape, the frontier is flat at baseY from minX to maxX.
			if (lowerShape == null)
			{
				lowerFrontier.L(new Segment(minX, baseY, 0.0, borderDistance, true));
				lowerFrontier.F(new Segment(maxX, baseY, 0.0, borderDistance, true));
				return;
			}
			QD.TD start = lowerShape.OX();
			if (lowerShape.WX(start) > minX)
			{
				lowerFrontier.L(new Segment(minX, baseY, 0.0, borderDistance, true));
			}
			for (QD.TD node = lowerShape.OX(); node != null; node = lowerShape.LX(node))
			{
				double x = lowerShape.WX(node);
				double slope = lowerShape.UX(node);
				double y = lowerShape.YX(node);
				// double.MinValue marks no floor and becomes baseY.
				lowerFrontier.F(new Segment(x, y == double.MinValue ? baseY : y, slope, 0.0, borderDistance, true));
			}
			QD.TD end = lowerShape.GX();
			// A shape ending before maxX gets a baseY segment at maxX, otherwise one at HX(end).
			if (lowerShape.WX(end) < maxX)
			{
				lowerFrontier.F(new Segment(maxX, baseY, 0.0, borderDistance, true));
				return;
			}
			lowerFrontier.F(new Segment(lowerShape.HX(end), baseY, 0.0, borderDistance, true));
		}

		/// <summary>
		/// Turns a frontier into flat steps for computeGap and computeSlopedGap. Over each x range,
		/// the step takes the segment with the highest top, with a distance stretched so its
		/// clearance reaches the highest clearance of any segment whose widened range covers that
		/// x.
		/// </summary>
		private static MRX prune(MRX list, bool upper)
		{
			if (list == null || list.V)
			{
				return list;
			}

			KXY borders = new KXY();
			Segment previousElement = null;
			for (ZXX cell = list.HX; cell != null; cell = cell.S())
			{
				// interval flattens each segment at its highest point before the next segment
				// begins.
				Segment info = interval((Segment) cell.O, cell.S());
				if (previousElement == null)
				{
					// The first segment opens its range early by its extent plus distance, unless
					// it starts at double.MinValue, which is kept as is.
					double start = info.x == double.MinValue ? info.x : info.x - (info.extent + info.distance);
					borders.I(new Border(start, Border.OPEN, info));
				}
				else
				{
					// When the new segment is lower than the previous one, the previous range
					// stays open past the new x by its own clearance; otherwise the new range
					// opens early by its clearance. Example: previous y 10, extent 2 and distance
					// 3, then a new segment at x 50 with y 8, close the previous range at 55 and
					// open the new one at 50.
					bool isGentleInbetween = info.y < previousElement.y;
					double f = info.x + (isGentleInbetween ? previousElement.extent + previousElement.distance : 0.0);
					borders.I(new Border(f, Border.CLOSE, previousElement));

					double l1 = info.x - (isGentleInbetween ? 0.0 : info.extent + info.distance);
					borders.I(new Border(l1, Border.OPEN, info));
				}
				previousElement = info;
			}
			// The sweep below reads borders as ordered by x, the order Border.CompareTo defines.
			AFW.W(borders);

			MRX newFrontier = new MRX();
			Heights heightCandidates = new Heights();
			Segment last = null;
			double x = ((Border) borders.UY(0)).x;
			DV e = borders.MX();
			while (e.F)
			{
				Border border = (Border) e.P();
				// Whenever x advances, the highest open candidate is emitted at the old x. All
				// borders sharing one x are applied before the next emission, and a step equal to
				// the last one in every field but x is not emitted again.
				if (x != border.x)
				{
					Segment res = heightCandidates.getHighest(x);
					if (res != null)
					{
						if (last == null || last.y != res.y || last.distance != res.distance || last.extent != res.extent || last.anchored != res.anchored || last.offset != res.offset)
						{
							newFrontier.I(res);
							last = res;
						}
					}
					x = border.x;
				}
				if (border.isOpen())
				{
					heightCandidates.add(border.info);
				}
				else
				{
					heightCandidates.remove(border.info);
				}
			}

			// The step for the last x is emitted after the loop, under the same duplicate check.
			Segment finalRes = heightCandidates.getHighest(x);
			if (finalRes != null)
			{
				if (last == null || last.y != finalRes.y || last.distance != finalRes.distance || last.extent != finalRes.extent || last.anchored != finalRes.anchored || last.offset != finalRes.offset)
				{
					newFrontier.I(finalRes);
				}
			}

			return newFrontier;
		}

		/// <summary>Calculates the interval covered by a segment up to the following one.</summary>
		private static Segment interval(Segment point1, ZXX b)
		{
			// For a rising segment followed by a finite next x, x2 is the height reached at that
			// x; otherwise it is the start height. The flat result thus sits at the segment's
			// highest point. Example: y 4 and slope 0.5 from x 10 to a next x of 30 give 14; slope
			// 1 takes the same value without the multiply.
			double x2;
			if (!(point1.slope > 0.0) || b == null)
			{
				x2 = point1.y;
			}
			else
			{
				Segment point2 = (Segment) b.O;
				if (point2.x == double.MaxValue)
				{
					x2 = point1.y;
				}
				else if (point1.slope != 1.0)
				{
					x2 = point1.y + (point2.x - point1.x) * point1.slope;
				}
				else
				{
					x2 = point1.y + point2.x - point1.x;
				}
			}
			return new Segment(point1.x, x2, 0.0, point1.extent, point1.distance, point1.offset, point1.anchored);
		}

		/// <summary>
		/// Steps whichever list has the nearer next x (pos2 on ties), then whichever list is left.
		/// done is set when neither has a next cell, so the callers visit every breakpoint of both
		/// pruned frontiers.
		/// </summary>
		private static void advance(ref ZXX pos1, ref ZXX pos2, out bool done)
		{
			done = false;
			if (pos1.S() != null && pos2.S() != null)
			{
				if (getX(pos1.S()) < getX(pos2.S()))
				{
					pos1 = pos1.S();
				}
				else
				{
					pos2 = pos2.S();
				}
			}
			else if (pos2.S() != null)
			{
				pos2 = pos2.S();
			}
			else if (pos1.S() != null)
			{
				pos1 = pos1.S();
			}
			else
			{
				done = true;
			}
		}

		/// <summary>
		/// Returns, scaled by factor, the largest shortfall between the pruned frontiers. At each
		/// breakpoint it measures the free space between the lower top and the upper bottom (stored
		/// negated, hence the minus) and subtracts it from the larger distance. Example: lower y 10
		/// and extent 2 against upper stored y -50 and extent 3 leave 47 - 12 = 35; with distance 5
		/// this gives -30, room to spare.
		/// </summary>
		private double computeSlopedGap(double factor)
		{
			ZXX pos1 = prune(lowerFrontier, true).HX;
			ZXX pos2 = prune(upperFrontier, false).HX;
			double result = double.MinValue;
			while (pos1 != null && pos2 != null)
			{
				Segment l1 = (Segment) pos1.O;
				Segment l2 = (Segment) pos2.O;
				double gapExtent;
				if (l1.x < l2.x)
				{
					// The lower line is extended by its slope to the upper segment's x.
					double y = l1.y + (l2.x - l1.x) * l1.slope;
					Segment before = (Segment) (pos2.H() ?? pos2).O;
					// The upper y at this x is the lesser of the segment's own y and the previous
					// segment extended by its slope. A first segment stands in for its own
					// predecessor.
					double y2 = Math.Min(l2.y, before.y + (l2.x - before.x) * before.slope);
					gapExtent = -(y2 + l2.extent) - (y + l1.extent);
				}
				else
				{
					double y = l2.y + (l1.x - l2.x) * l2.slope;
					Segment before = (Segment) (pos1.H() ?? pos1).O;
					double y2 = Math.Max(l1.y, before.y + (l1.x - before.x) * before.slope);
					gapExtent = -(y + l2.extent) - (y2 + l1.extent);
				}
				// factor scales the shortfall, so compact's halved distanceScale shrinks the
				// sloped gap it reports.
				result = Math.Max(result, factor * (Math.Max(l1.distance, l2.distance) - gapExtent));
				bool done;
				advance(ref pos1, ref pos2, out done);
				if (done)
				{
					break;
				}
			}
			// No pair compared, because a pruned frontier was empty, counts as no shortfall.
			if (result == double.MinValue)
			{
				return 0.0;
			}
			return result;
		}

		/// <summary>
		/// Works like computeSlopedGap, but counts offsets like extent, takes distance as a floor
		/// and ignores slopes. It returns the negated largest shortfall, which getHeight negates
		/// back.
		/// </summary>
		private double computeGap(double distance)
		{
			ZXX pos1 = prune(lowerFrontier, true).HX;
			ZXX pos2 = prune(upperFrontier, false).HX;
			double result = double.MinValue;
			while (pos1 != null && pos2 != null)
			{
				Segment l1 = (Segment) pos1.O;
				Segment l2 = (Segment) pos2.O;
				double gapExtent = -(l2.y + l2.extent + l2.offset) - (l1.y + l1.extent + l1.offset);
				result = Math.Max(result, Math.Max(distance, Math.Max(l1.distance, l2.distance)) - gapExtent);
				bool done;
				advance(ref pos1, ref pos2, out done);
				if (done)
				{
					break;
				}
			}
			return -result;
		}

		internal virtual double getRequiredHeight()
		{
			return requiredHeight;
		}

		/// <summary>
		/// When no segment pair exists, computeGap returns double.MaxValue, its negation is
		/// MinValue, and the result is requiredHeight; the MinValue check covers requiredHeight
		/// itself being MinValue.
		/// </summary>
		public virtual double getHeight(double distance)
		{
			double result = Math.Max(requiredHeight, -computeGap(distance));
			if (result == double.MinValue)
			{
				result = 0.0;
			}
			return result;
		}

		/// <summary>Places the leading patches of each chain that are attached to the lower frontier.</summary>
		public virtual void placeLowerChains()
		{
			// The loop stops at the first patch that is not LOWER, so LOWER patches sorted behind
			// another kind are left for placeChains.
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				for (int i = 0; i < chain.Length && chain[i].orientation == Patch.LOWER; i++)
				{
					place(lowerFrontier, chain[i]);
				}
			}
		}

		/// <summary>Places the trailing patches of each chain that are attached to the upper frontier.</summary>
		public virtual void placeUpperChains()
		{
			// Walks from the back and stops at the first patch that is not UPPER; each one goes
			// onto the upper frontier through placeFlipped.
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				for (int i = chain.Length - 1; i >= 0 && chain[i].orientation == Patch.UPPER; i--)
				{
					placeFlipped(chain[i]);
				}
			}
		}

		/// <summary>
		/// Places the middle of each chain. Patches up to the split go onto the lower frontier
		/// after leading LOWER ones are skipped; those after it go flipped onto the upper frontier
		/// after trailing UPPER ones are skipped. The skipped patches are the ones placeLowerChains
		/// and placeUpperChains place.
		/// </summary>
		public virtual void placeChains()
		{
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				int split = findSplit(chain);
				int i = 0;
				while (i <= split && chain[i].orientation == Patch.LOWER)
				{
					i++;
				}
				while (i <= split)
				{
					place(lowerFrontier, chain[i]);
					i++;
				}
				i = chain.Length - 1;
				while (i > split && chain[i].orientation == Patch.UPPER)
				{
					i--;
				}
				while (i > split)
				{
					placeFlipped(chain[i]);
					i--;
				}
			}
		}

		/// <summary>Places a patch at the upper frontier by temporarily mirroring its bounds.</summary>
		private void placeFlipped(Patch patch)
		{
			// Bounds are negated and swapped because the upper frontier keeps y negated: a
			// lowerBound of 40 becomes an upperBound of -40. Distances and offsets swap sides for
			// the same reason, and the orientation is passed unchanged.
			double lowerBound = patch.lowerBound;
			double upperBound = patch.upperBound;
			double lowerDistance = patch.lowerDistance;
			double upperDistance = patch.upperDistance;
			double lowerOffset = patch.lowerOffset;
			double upperOffset = patch.upperOffset;
			patch.upperBound = -lowerBound;
			patch.lowerBound = -upperBound;
			patch.upperDistance = lowerDistance;
			patch.lowerDistance = upperDistance;
			patch.upperOffset = lowerOffset;
			patch.lowerOffset = upperOffset;
			place(upperFrontier, patch);
			// The placed position is in negated space and is turned back before the bounds,
			// distances and offsets are restored.
			patch.position = -patch.position;
			patch.lowerBound = lowerBound;
			patch.upperBound = upperBound;
			patch.upperDistance = upperDistance;
			patch.lowerDistance = lowerDistance;
			patch.upperOffset = upperOffset;
			patch.lowerOffset = lowerOffset;
		}

		/// <summary>Returns the index of the last patch of the chain that is placed at the lower frontier.</summary>
		private int findSplit(Patch[] chain)
		{
			// Splits at the midpoint between the last LOWER patch and the first UPPER one.
			// Example: LOWER, RISING, FALLING, UPPER give lastLower 0 and firstUpper 3, so split
			// is 1 and the two middle patches go one to each side. Without UPPER patches, all go
			// below; without LOWER ones, everything before the first UPPER goes below.
			int lastLower = -1;
			int firstUpper = chain.Length;
			for (int i = 0; i < chain.Length; i++)
			{
				Patch patch = chain[i];
				if (patch.orientation == Patch.LOWER)
				{
					lastLower = i;
				}
				else if (patch.orientation == Patch.UPPER && firstUpper == chain.Length)
				{
					firstUpper = i;
				}
			}
			if (firstUpper == chain.Length)
			{
				return firstUpper - 1;
			}
			if (lastLower < 0)
			{
				return firstUpper - 1;
			}
			// When an UPPER patch comes before the last LOWER one, the halved difference is
			// negative and integer division rounds it toward zero; lastLower 3 and firstUpper 1
			// give split 2.
			return Math.Min(chain.Length - 1, lastLower + (firstUpper - lastLower) / 2);
		}

		/// <summary>Repeatedly places the patches with reduced distances and bounds as long as this reduces the required height.</summary>
		internal virtual void compact()
		{
			// Tries ever tighter placements. Each round halves all three scales and reruns
			// placeScaled with that step's minimum distance and margins, and a step ends when a
			// round improves the height by no more than 0.001. The scales keep halving across
			// steps (0.5, 0.25, ...), and everything stops once the height is no longer positive.
			double savedHeight = requiredHeight;
			double[][] steps = new double[5][];
			steps[0] = new double[]{3.0, 10.0, 15.0};
			steps[1] = new double[]{3.0, 2.0, 5.0};
			steps[2] = new double[]{2.0, 1.0, 3.0};
			steps[3] = new double[]{0.0, 1.0, 1.0};
			steps[4] = new double[3];
			double distanceScale = 1.0;
			double lowerScale = 1.0;
			double upperScale = 1.0;
			// The first trial uses full scales and zero margins, so placeScaled changes no
			// distance or bound.
			requiredHeight = placeScaled(distanceScale, lowerScale, upperScale, 0.0, 0.0, 0.0);
			for (int i = 0; requiredHeight > 0.0 && i < steps.Length; i++)
			{
				double previous = double.MaxValue;
				while (requiredHeight > 0.0 && previous > requiredHeight + 0.001)
				{
					upperScale /= 2.0;
					lowerScale /= 2.0;
					distanceScale /= 2.0;
					previous = requiredHeight;
					// requiredHeight goes back to the saved value first, because placement only
					// raises it; otherwise each trial would inherit the worst earlier height.
					requiredHeight = savedHeight;
					requiredHeight = placeScaled(distanceScale, lowerScale, upperScale, steps[i][0], steps[i][1], steps[i][2]);
				}
			}
		}

		/// <summary>
		/// Recomputes chains and frontiers, then places every chain with distances and bounds
		/// temporarily scaled, restoring each patch's values right after its placement. It returns
		/// the larger of requiredHeight and the sloped gap shortfall scaled by distanceScale.
		/// </summary>
		private double placeScaled(double distanceScale, double lowerScale, double upperScale, double minDistance, double boundMargin, double limitMargin)
		{
			computeChains();
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				int split = findSplit(chain);
				for (int i = 0; i <= split; i++)
				{
					Patch patch = chain[i];
					double lowerDistance = patch.lowerDistance;
					double upperDistance = patch.upperDistance;
					// Only distances above minDistance shrink, and never below it. With
					// minDistance 3 and scale 0.5, a distance of 10 becomes 5, one of 4 becomes 3,
					// and one of 2 stays 2.
					if (distanceScale != 1.0)
					{
						if (lowerDistance > minDistance)
						{
							patch.lowerDistance = Math.Max(minDistance, lowerDistance * distanceScale);
						}
						if (upperDistance > minDistance)
						{
							patch.upperDistance = Math.Max(minDistance, upperDistance * distanceScale);
						}
					}
					double upperBound = patch.upperBound;
					double lowerBound = patch.lowerBound;
					// A bound changes only when it is tighter than maxBound or minBound. At their
					// defaults, the extreme doubles, an unbounded side is never touched.
					if (upperScale != 1.0 && upperBound < patch.maxBound)
					{
						patch.upperBound = Math.Max(patch.maxBound + limitMargin, upperBound * upperScale);
					}
					if (distanceScale != 1.0 && lowerBound > patch.minBound)
					{
						patch.lowerBound = Math.Max(patch.minBound + boundMargin, lowerBound * lowerScale);
					}
					place(lowerFrontier, patch);
					patch.lowerDistance = lowerDistance;
					patch.upperDistance = upperDistance;
					patch.upperBound = upperBound;
					patch.lowerBound = lowerBound;
				}
				// Patches after the split go onto the upper frontier mirrored as in placeFlipped,
				// with scaling applied to the mirrored bounds and swapped distances.
				for (int i = chain.Length - 1; i > split; i--)
				{
					Patch patch = chain[i];
					double lowerBound = patch.lowerBound;
					double upperBound = patch.upperBound;
					if (lowerScale == 1.0 || !(lowerBound > patch.minBound))
					{
						patch.upperBound = -lowerBound;
					}
					else
					{
						patch.upperBound = -Math.Max(patch.minBound + boundMargin, lowerBound * lowerScale);
					}
					if (lowerScale == 1.0 || !(upperBound < patch.maxBound))
					{
						patch.lowerBound = -upperBound;
					}
					else
					{
						patch.lowerBound = -Math.Max(patch.maxBound + limitMargin, upperBound * upperScale);
					}
					double lowerDistance = patch.lowerDistance;
					double upperDistance = patch.upperDistance;
					if (distanceScale == 1.0 || !(lowerDistance > minDistance))
					{
						patch.lowerDistance = upperDistance;
					}
					else
					{
						patch.lowerDistance = upperDistance * distanceScale;
					}
					if (distanceScale == 1.0 || !(upperDistance > minDistance))
					{
						patch.upperDistance = lowerDistance;
					}
					else
					{
						patch.upperDistance = lowerDistance * distanceScale;
					}
					place(upperFrontier, patch);
					patch.position = -patch.position;
					patch.lowerDistance = lowerDistance;
					patch.upperDistance = upperDistance;
					patch.lowerBound = lowerBound;
					patch.upperBound = upperBound;
				}
				// adjustChain fills in positions left at an extreme double before the next chain
				// is placed.
				adjustChain(chain);
			}
			return Math.Max(requiredHeight, computeSlopedGap(distanceScale));
		}

		/// <summary>
		/// Recomputes chains and frontiers and places each chain: the part up to the split on the
		/// lower frontier and the rest mirrored on the upper one. It then raises requiredHeight to
		/// the gap getHeight(0.0) reports.
		/// </summary>
		public virtual void placeAll()
		{
			computeChains();
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				int split = findSplit(chain);
				for (int i = 0; i <= split; i++)
				{
					place(lowerFrontier, chain[i]);
				}
				for (int i = chain.Length - 1; i > split; i--)
				{
					Patch patch = chain[i];
					double lowerBound = patch.lowerBound;
					double upperBound = patch.upperBound;
					double lowerDistance = patch.lowerDistance;
					double upperDistance = patch.upperDistance;
					double lowerOffset = patch.lowerOffset;
					double upperOffset = patch.upperOffset;
					patch.lowerDistance = upperDistance;
					patch.upperDistance = lowerDistance;
					patch.lowerOffset = upperOffset;
					patch.upperOffset = lowerOffset;
					patch.upperBound = -lowerBound;
					patch.lowerBound = -upperBound;
					// Negating y turns a rising patch into a falling one and back, so the
					// orientation is swapped for the placement and restored afterwards with
					// everything else.
					sbyte orientation = patch.orientation;
					if (orientation == Patch.RISING)
					{
						patch.orientation = Patch.FALLING;
					}
					else if (orientation == Patch.FALLING)
					{
						patch.orientation = Patch.RISING;
					}
					place(upperFrontier, patch);
					patch.position = -patch.position;
					patch.lowerDistance = lowerDistance;
					patch.upperDistance = upperDistance;
					patch.lowerOffset = lowerOffset;
					patch.upperOffset = upperOffset;
					patch.lowerBound = lowerBound;
					patch.upperBound = upperBound;
					patch.orientation = orientation;
				}
				adjustChain(chain);
			}
			requiredHeight = Math.Max(requiredHeight, getHeight(0.0));
		}

		/// <summary>Assigns positions to the patches of a chain whose placement ran into an unbounded value.</summary>
		private void adjustChain(Patch[] chain)
		{
			// Looks for patches whose placement ended at an extreme double and stacks them on the
			// finite ones. Those at MaxValue go above the highest, in chain order; those at
			// MinValue go below the lowest, from the back. NaN positions are ignored, and nothing
			// changes unless some position is unbounded.
			Patch lowest = null;
			Patch highest = null;
			bool unbounded = false;
			for (int i = 0; i < chain.Length; i++)
			{
				Patch patch = chain[i];
				double position = patch.position;
				if (double.IsNaN(position))
				{
					continue;
				}
				// Positions not strictly between MinValue and MaxValue count as unbounded and are
				// kept out of lowest and highest.
				if (!(position < double.MaxValue) || !(patch.position > double.MinValue))
				{
					unbounded = true;
					continue;
				}
				if (lowest == null || lowest.position > patch.position)
				{
					lowest = patch;
				}
				if (highest == null || highest.position < patch.position)
				{
					highest = patch;
				}
			}
			if (!unbounded)
			{
				return;
			}
			// Without any finite position, a zero-width UPPER patch at lowerShape.M serves as the
			// highest.
			if (highest == null)
			{
				highest = new Patch(null, 0.0, 0.0, 0.0, Patch.UPPER, double.MinValue, double.MaxValue, 0.0, 0.0, 0.0, 0.0, false, 0.0, 0.0, 0.0);
				highest.position = lowerShape.M;
			}
			for (int i = 0; i < chain.Length; i++)
			{
				Patch patch = chain[i];
				if (patch.position == double.MaxValue)
				{
					// Example: with highest at 40, upperDistance 5 and halfWidth 2, a patch with
					// lowerDistance 3, halfWidth 1, no offsets and lowerBound MinValue lands at 40
					// + 5 + 2 + 1 = 48, and the next unbounded patch stacks on it.
					patch.position = Math.Max(patch.lowerBound, highest.position + Math.Max(highest.upperDistance, patch.lowerDistance) + highest.halfWidth + patch.halfWidth) + Math.Max(highest.upperOffset, patch.lowerOffset);
					highest = patch;
				}
			}
			if (lowest == null)
			{
				lowest = new Patch(null, 0.0, 0.0, 0.0, Patch.UPPER, double.MinValue, double.MaxValue, 0.0, 0.0, 0.0, 0.0, false, 0.0, 0.0, 0.0);
				lowest.position = upperShape.Z;
			}
			// The downward pass mirrors the upward one and starts from upperShape.Z when no finite
			// position exists.
			for (int i = chain.Length - 1; i >= 0; i--)
			{
				Patch patch = chain[i];
				if (patch.position == double.MinValue)
				{
					patch.position = Math.Min(patch.upperBound, lowest.position - Math.Max(lowest.lowerDistance, patch.upperDistance) - (lowest.halfWidth + patch.halfWidth)) - Math.Max(lowest.lowerOffset, patch.upperOffset);
					lowest = patch;
				}
			}
		}

		public virtual double getLowerY(double x)
		{
			return getLowerY(x, 0.0);
		}

		/// <summary>
		/// Returns the y of the segment findAt gives for x on the lower frontier, plus the larger
		/// of its distance and the given one.
		/// </summary>
		public virtual double getLowerY(double x, double distance)
		{
			Segment segment = findAt(lowerFrontier, x);
			return segment.y + Math.Max(segment.distance, distance);
		}

		public virtual double getUpperY(double x)
		{
			return getUpperY(x, 0.0);
		}

		/// <summary>
		/// Same on the upper frontier, negated back to real coordinates.
		/// </summary>
		public virtual double getUpperY(double x, double distance)
		{
			Segment segment = findAt(upperFrontier, x);
			return -(segment.y + Math.Max(segment.distance, distance));
		}

		public virtual double getLowerY(double from, double to, double distance)
		{
			return getMaxY(lowerFrontier, from, to, distance);
		}

		public virtual double getUpperY(double from, double to, double distance)
		{
			return -getMaxY(upperFrontier, from, to, distance);
		}

		/// <summary>
		/// Finds the segment covering from, the last one starting at or before it. It then takes
		/// the maximum of y plus distance plus offset over that segment and every following one
		/// that starts before to. Returns NaN when no segment starts after from.
		/// </summary>
		private double getMaxY(MRX frontier, double from, double to, double distance)
		{
			Segment previous = (Segment) frontier.J;
			ZXX cell = frontier.HX.S();
			while (cell != null)
			{
				Segment current = (Segment) cell.O;
				if (current.x > from)
				{
					double result = previous.y + Math.Max(previous.distance, distance) + previous.offset;
					while (cell != null)
					{
						Segment segment = (Segment) cell.O;
						if (segment.x >= to)
						{
							return result;
						}
						// Each segment's offset is added inside the Max, so it counts only for
						// that segment.
						result = Math.Max(result, segment.y + Math.Max(segment.distance, distance) + segment.offset);
						cell = cell.S();
					}
					return result;
				}
				previous = current;
				cell = cell.S();
			}
			return double.NaN;
		}

		/// <summary>
		/// Returns the segment whose range from its x to the next x contains x; at a shared x the
		/// earlier segment wins. Returns null when x lies past the last segment start. The walk
		/// starts from frontier.J and the cell after HX.
		/// </summary>
		private Segment findAt(MRX frontier, double x)
		{
			Segment previous = (Segment) frontier.J;
			ZXX cell = frontier.HX.S();
			while (cell != null)
			{
				Segment current = (Segment) cell.O;
				if (previous.x <= x && current.x >= x)
				{
					return previous;
				}
				previous = current;
				cell = cell.S();
			}
			return null;
		}

		/// <summary>
		/// Moves everything placed from above up by offset: upperShape through T, the positions of
		/// the patches after each split that have one, and the upper frontier, whose stored negated
		/// y drops by offset. It recomputes the split with findSplit, so it relies on the chains
		/// that were placed.
		/// </summary>
		public virtual void shift(double offset)
		{
			if (offset == 0.0)
			{
				return;
			}
			if (upperShape != null)
			{
				upperShape.T(offset);
			}
			DV iterator = chains.MX();
			while (iterator.F)
			{
				Patch[] chain = (Patch[]) iterator.P();
				int split = findSplit(chain);
				for (int i = split + 1; i < chain.Length; i++)
				{
					Patch patch = chain[i];
					if (!double.IsNaN(patch.position))
					{
						patch.position += offset;
					}
				}
			}
			for (ZXX cell = upperFrontier.HX; cell != null; cell = cell.S())
			{
				((Segment) cell.O).y -= offset;
			}
		}

		/// <summary>Creates one patch for each group that covers all patches of the group.</summary>
		private void createGroupPatches()
		{
			// Builds one patch per group covering all its members: the widest half width, the
			// tightest bounds and the largest distances and offsets. Sloped members shrink their
			// bounds by their bend and raise both offsets to at least the bend.
			for (int g = groups.Count - 1; g >= 0; g--)
			{
				double min = double.MaxValue;
				double max = double.MinValue;
				double lowerBound = double.MinValue;
				double upperBound = double.MaxValue;
				bool minFlag = true;
				bool maxFlag = true;
				MRX members = (MRX) groups.UY(g);
				double lowerDistance = 0.0;
				double upperDistance = 0.0;
				double lowerOffset = 0.0;
				double upperOffset = 0.0;
				double halfWidth = 0.0;
				double bendSize = 0.0;
				for (ZXX cell = members.HX; cell != null; cell = cell.S())
				{
					Patch member = (Patch) cell.O;
					halfWidth = Math.Max(halfWidth, member.halfWidth);
					bendSize = Math.Max(bendSize, member.bendSize);
					if (!member.sloped)
					{
						lowerBound = Math.Max(lowerBound, member.lowerBound);
						upperBound = Math.Min(upperBound, member.upperBound);
						upperDistance = Math.Max(upperDistance, member.upperDistance);
						lowerDistance = Math.Max(lowerDistance, member.lowerDistance);
						upperOffset = Math.Max(upperOffset, member.upperOffset);
						lowerOffset = Math.Max(lowerOffset, member.lowerOffset);
					}
					else
					{
						// Example: bendSize 20 gives a bend of about 14.14, so a member lowerBound
						// of 0 becomes 14.14 and both offsets become at least 14.14. Unbounded
						// sides stay unbounded.
						double bend = member.bendSize / SQRT2;
						if (member.lowerBound > double.MinValue)
						{
							lowerBound = Math.Max(lowerBound, member.lowerBound + bend);
						}
						if (member.upperBound < double.MaxValue)
						{
							upperBound = Math.Min(upperBound, member.upperBound - bend);
						}
						upperDistance = Math.Max(upperDistance, member.upperDistance);
						lowerDistance = Math.Max(lowerDistance, member.lowerDistance);
						upperOffset = Math.Max(upperOffset, Math.Max(member.upperOffset, bend));
						lowerOffset = Math.Max(lowerOffset, Math.Max(member.lowerOffset, bend));
					}
					// The group's end flags come from the members reaching furthest. The left flag
					// is true when the member with the smallest min is FALLING or LOWER, the
					// orientations Patch.create gives a true first flag; the right flag is true
					// when the member with the largest max is RISING or LOWER.
					if (member.min < min)
					{
						min = member.min;
						sbyte orientation = member.getOrientation();
						minFlag = orientation == Patch.FALLING || orientation == Patch.LOWER;
					}
					if (member.max > max)
					{
						max = member.max;
						sbyte orientation = member.getOrientation();
						maxFlag = orientation == Patch.RISING || orientation == Patch.LOWER;
					}
					registeredElements.I(member.element);
				}
				// The group patch is keyed by the member list itself, which getGroupPosition and
				// getPatchOrFail rely on.
				Patch groupPatch = Patch.create(members, halfWidth * 2.0, min, minFlag, max, maxFlag, double.MinValue, double.MaxValue, lowerDistance, upperDistance, lowerOffset, upperOffset, false, 0.0);
				groupPatch.lowerBound = lowerBound;
				groupPatch.upperBound = upperBound;
				// A group patch from an earlier call is removed from patches first, so repeated
				// computeChains calls don't add a second one.
				Patch previousGroupPatch = (Patch) patchesByElement.I(members);
				if (previousGroupPatch != null)
				{
					((KXY) patches).Remove(previousGroupPatch);
				}
				patchesByElement.Q(members, groupPatch);
				patches.I(groupPatch);
			}
		}

		/// <summary>
		/// True once placeStraight has placed a patch above zero; sloped placements don't update
		/// maxPosition.
		/// </summary>
		public virtual bool hasExtent()
		{
			return maxPosition > 0.0;
		}

		public virtual double getPosition(object element)
		{
			double position = getPatchOrFail(element).position;
			if (double.IsNaN(position))
			{
				return defaultPosition;
			}
			return position;
		}

		public virtual double getMin(object element)
		{
			return getPatchOrFail(element).min;
		}

		public virtual double getMax(object element)
		{
			return getPatchOrFail(element).max;
		}

		/// <summary>
		/// A group is looked up through its member list, which is the key of its group patch.
		/// </summary>
		public virtual double getGroupPosition(object group)
		{
			return getPosition(groupsByKey.I(group));
		}

		private void place(MRX frontier, Patch patch)
		{
			if (skipSmallPatches)
			{
				// Example with patchDistance 0.5: a RISING patch from 10 to 10.3 gets position
				// NaN, while a LOWER patch of width 1 over the same span counts as 1.3 and is
				// placed.
				double extra = patch.orientation == Patch.UPPER || patch.orientation == Patch.LOWER ? patch.halfWidth * 2.0 : 0.0;
				if (Math.Abs(patch.max - patch.min) + extra < patchDistance)
				{
					patch.position = double.NaN;
					return;
				}
			}
			// Sloped patches get an outline of up to three segments; other patches get a single
			// flat segment.
			if (patch.sloped)
			{
				placeSloped(frontier, patch);
			}
			else
			{
				placeStraight(frontier, patch);
			}
		}

		/// <summary>
		/// Finds the lowest y at which a flat patch over [min, max] clears, by the larger distance,
		/// every frontier segment under its span and those near its ends whose anchoring differs
		/// from that end's. It then replaces the covered part of the frontier with the patch,
		/// followed by the old level.
		/// </summary>
		private void placeStraight(MRX frontier, Patch patch)
		{
			sbyte orientation = patch.getOrientation();
			// start and end only carry the anchoring of the two ends: the left end for LOWER or
			// FALLING, the right end for RISING or LOWER.
			Segment start = new Segment(patch.min, 0.0, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, orientation == Patch.LOWER || orientation == Patch.FALLING);
			Segment end = new Segment(patch.max, 0.0, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, orientation == Patch.RISING || orientation == Patch.LOWER);
			ZXX cell = frontier.HX;
			Segment current = (Segment) cell.O;
			Segment previous = current;
			double distance = Math.Max(patch.lowerDistance, current.distance);
			double y = current.y + current.extent + distance + current.offset;
			// The bound applies to the centre, since halfWidth is added back at the end:
			// lowerBound 20 with halfWidth 2 keeps y at least 18 here and gives a position of at
			// least 20.
			y = Math.Max(y, patch.lowerBound - patch.halfWidth);
			// Segments whose clearance ends before the patch's widened left edge cannot touch it
			// and are passed over.
			while (patch.min - patch.halfWidth - distance > current.x + current.extent)
			{
				previous = current;
				cell = cell.S();
				current = (Segment) cell.O;
				distance = Math.Max(patch.lowerDistance, current.distance);
			}
			// Segments starting in the left margin lift y only when their anchoring differs from
			// the left end's, and in that case their predecessor lifts it too.
			while (cell != null && patch.min > current.x)
			{
				if (start.anchored != current.anchored)
				{
					if (cell.H() != null)
					{
						Segment before = (Segment) cell.H().O;
						y = Math.Max(y, before.y + before.extent + before.offset + Math.Max(patch.lowerDistance, before.distance));
					}
					y = Math.Max(y, current.y + current.extent + current.offset + Math.Max(current.distance, patch.lowerDistance));
				}
				previous = current;
				cell = cell.S();
				current = (Segment) cell.O;
			}
			// The segment covering patch.min always counts.
			y = Math.Max(y, previous.y + previous.extent + previous.offset + Math.Max(previous.distance, patch.lowerDistance));
			// A cell for the left end is created through frontier.K now; it receives the patch's
			// segment once y is final.
			ZXX inserted = frontier.K(start, cell);
			// Every segment starting inside the span lifts y, whatever its anchoring, and is
			// handed to frontier.QX. previous ends as the last of them, and its level resumes
			// after the patch.
			while (patch.max >= current.x)
			{
				previous = current;
				y = Math.Max(current.y + current.extent + current.offset + Math.Max(current.distance, patch.lowerDistance), y);
				frontier.QX(cell);
				cell = cell.S();
				if (cell == null)
				{
					break;
				}
				current = (Segment) cell.O;
			}
			distance = Math.Max(patch.lowerDistance, current.distance);
			// Segments starting in the right margin lift y when their anchoring differs from the
			// right end's.
			while (cell != null && patch.max + patch.halfWidth + distance > current.x - current.extent)
			{
				if (end.anchored != current.anchored)
				{
					y = Math.Max(current.y + current.extent + distance + current.offset, y);
				}
				cell = cell.S();
				if (cell == null)
				{
					break;
				}
				current = (Segment) cell.O;
				distance = Math.Max(patch.lowerDistance, current.distance);
			}
			// A frontier point closer than nodeDistance to patch.min with the other anchoring also
			// brings in the segment before it; with nodeDistance 1, a point at 9.5 does so for a
			// patch starting at 10.
			if (inserted.H() != null)
			{
				Segment before = (Segment) inserted.H().O;
				if (before.x + nodeDistance > patch.min && before.anchored != start.anchored && inserted.H().H() != null)
				{
					before = (Segment) inserted.H().H().O;
					y = Math.Max(y, before.y + before.extent + before.offset + Math.Max(before.distance, patch.lowerDistance));
				}
			}
			// The same check on the right uses the segment after the new cell.
			if (inserted.S() != null)
			{
				Segment after = (Segment) inserted.S().O;
				if (after.x - nodeDistance < patch.max && after.anchored != end.anchored)
				{
					y = Math.Max(y, after.y + after.extent + after.offset + Math.Max(after.distance, patch.lowerDistance));
				}
			}
			// y turns from the clearance height into the centre. Example: a segment with y 8,
			// extent 2 and distance 1, under a patch with lowerDistance 3, halfWidth 2 and no
			// offsets, gives 8 + 2 + 3 = 13, then position 15, and the new segment's top is 17.
			y += patch.halfWidth + patch.lowerOffset;
			inserted.O = new Segment(patch.min, y, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, patch.orientation == Patch.FALLING || patch.orientation == Patch.LOWER);
			// After patch.max the frontier continues at the last covered segment's level, so the
			// patch raises the frontier only over its own span.
			frontier.D(new Segment(patch.max, previous.y, 0.0, previous.extent, previous.distance, previous.offset, patch.orientation == Patch.LOWER || patch.orientation == Patch.RISING), inserted);
			patch.position = y;
			// With upperBound 12 and y 15, requiredHeight becomes at least 3.
			requiredHeight = Math.Max(requiredHeight, y - patch.upperBound);
			maxPosition = Math.Max(maxPosition, y);
		}

		private void placeSloped(MRX frontier, Patch patch)
		{
			double extent;
			sbyte orientation = patch.getOrientation();
			if (orientation == Patch.RISING)
			{
				extent = placeRising(frontier, patch);
			}
			else if (orientation == Patch.FALLING)
			{
				extent = placeFalling(frontier, patch);
			}
			else
			{
				extent = placeBent(frontier, patch);
			}
			// extent is the top of the placed outline, so its excess over upperBound feeds
			// requiredHeight.
			requiredHeight = Math.Max(requiredHeight, extent - patch.upperBound);
		}

		/// <summary>Calculates the lowest position of a patch above a segment at the given x.</summary>
		private static double limit(Segment segment, double x, Patch patch)
		{
			// Lowest centre for the patch above the segment's line at x: the line's height there
			// plus extent, the larger distance, halfWidth and offset, at least lowerBound, then
			// plus lowerOffset. Example: y 10, extent 2, distance 3, lowerDistance 5, halfWidth 1,
			// slope 0.5 and x four past the start give 10 + 2 + 5 + 1 + 2 = 20.
			return Math.Max(patch.lowerBound, segment.y + segment.extent + Math.Max(segment.distance, patch.lowerDistance) + patch.halfWidth + (x - segment.x) * segment.slope + segment.offset) + patch.lowerOffset;
		}

		/// <summary>Calculates the lowest position of a patch above a segment.</summary>
		private static double limit(Segment segment, Patch patch)
		{
			// Same, measured at the segment's start without slope.
			return Math.Max(patch.lowerBound, segment.y + segment.extent + Math.Max(segment.distance, patch.lowerDistance) + patch.halfWidth + segment.offset) + patch.lowerOffset;
		}

		/// <summary>
		/// Places a sloped LOWER or UPPER patch as a trapezoid: up at slope 1 from min over the
		/// bend, flat at peakY, then down at slope -1 to max. Any frontier vertex under it may
		/// raise the whole shape, which moves startY, peakY and endY together, so the rise keeps
		/// its height.
		/// </summary>
		private double placeBent(MRX frontier, Patch patch)
		{
			ZXX cell = frontier.HX;
			Segment current = (Segment) cell.O;
			Segment previous = current;
			while (patch.min - patch.halfWidth - Math.Max(patch.lowerDistance, current.distance) > current.x + current.extent)
			{
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double lowerLimit = patch.lowerBound;
			// Within the left margin, only unanchored segments and their predecessors raise
			// lowerLimit.
			while (cell != null && patch.min > current.x)
			{
				if (!current.anchored)
				{
					if (previous != null)
					{
						lowerLimit = Math.Max(lowerLimit, limit(previous, patch));
					}
					lowerLimit = Math.Max(lowerLimit, limit(current, patch));
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			// A bend that doesn't fit three times into the span is cut to 0.35 of it: span 30 with
			// bendSize 20 (bend about 14.14) gives 10.5.
			double bend = patch.bendSize / SQRT2;
			double span = patch.max - patch.min;
			if (span <= bend * 3.0)
			{
				bend = span * 0.35;
			}
			double startX = patch.min;
			double endX = patch.max;
			double peakStartX = startX + bend;
			double peakEndX = endX - bend;
			double rise = 1.0;
			double fall = -1.0;
			double riseHeight = (peakStartX - startX) * rise;
			// startY must clear the segment covering min at min itself.
			double startY = Math.Max(lowerLimit, limit(previous, startX, patch));
			// Rise phase: the line startY + (x - startX) must clear both segments meeting at each
			// frontier vertex before the peak.
			while (cell != null && current.x < peakStartX)
			{
				double x = current.x;
				double height = Math.Max(limit(previous, x, patch), limit(current, patch));
				if (height > startY + (current.x - startX) * rise)
				{
					startY = height - (x - startX) * rise;
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			// At peakStartX, the line's height, riseHeight above startY, must clear the covering
			// segment.
			double peakLimit = limit(previous, peakStartX, patch);
			if (peakLimit > startY + riseHeight)
			{
				startY = peakLimit - riseHeight;
			}
			double peakY = startY + riseHeight;
			// Flat phase: any vertex that lifts peakY drags startY along.
			while (cell != null && current.x < peakEndX)
			{
				double x = current.x;
				double height = Math.Max(limit(previous, x, patch), limit(current, patch));
				if (height > peakY)
				{
					peakY = height;
					startY = peakY - riseHeight;
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double endLimit = limit(previous, peakEndX, patch);
			if (endLimit > peakY)
			{
				peakY = endLimit;
				startY = peakY - riseHeight;
			}
			double endY = peakY;
			// Fall phase: the line endY - (x - peakEndX) must clear each vertex. Raising it raises
			// peakY and startY too, since endY and peakY stay equal.
			while (cell != null && current.x < endX)
			{
				double x = current.x;
				double height = Math.Max(limit(previous, x, patch), limit(current, patch));
				if (height > endY + (x - peakEndX) * fall)
				{
					endY = height - (x - peakEndX) * fall;
					peakY = endY;
					startY = peakY - riseHeight;
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double lastLimit = limit(previous, endX, patch);
			if (lastLimit > endY + (endX - peakEndX) * fall)
			{
				endY = lastLimit - (endX - peakEndX) * fall;
				peakY = endY;
				startY = peakY - riseHeight;
			}
			// Right margin: unanchored segments within reach lift the falling end.
			while (cell != null && patch.max + patch.halfWidth + Math.Max(patch.lowerDistance, current.distance) > current.x - current.extent)
			{
				double x = current.x;
				if (!current.anchored)
				{
					double height = limit(current, patch);
					if (height > endY + (x - peakEndX) * fall)
					{
						endY = height - (x - peakEndX) * fall;
						peakY = endY;
						startY = peakY - riseHeight;
					}
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			// The outline goes into the frontier through merge: the rising, flat and falling
			// segments, then a closing point at endX whose y merge recomputes from the old
			// frontier or which merge drops.
			MRX segments = new MRX();
			segments.I(new Segment(startX, startY, rise, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
			segments.I(new Segment(peakStartX, peakY, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
			segments.I(new Segment(peakEndX, endY, fall, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
			segments.I(new Segment(endX, double.MinValue, 0.0, 0.0, 0.0, true));
			merge(frontier, segments);
			checkSorted(frontier);
			patch.bendStart = peakStartX;
			patch.bendEnd = peakEndX;
			patch.position = peakY;
			// The top of the patch at the peak, which placeSloped compares with upperBound.
			return peakY + patch.halfWidth;
		}

		/// <summary>
		/// Places a sloped RISING patch as an outline falling left to right in frontier terms. It
		/// runs at slope -1 from startY at min down to a flat part at peakY between peakX and
		/// cornerX, then at slope -1 again to baseY at max. When the span or the flat part is too
		/// short for the bend, it becomes one slope -1 segment.
		/// </summary>
		private double placeRising(MRX frontier, Patch patch)
		{
			ZXX cell = frontier.HX;
			Segment current = (Segment) cell.O;
			Segment previous = current;
			while (patch.min - patch.halfWidth - Math.Max(patch.lowerDistance, current.distance) > current.x + current.extent)
			{
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double lowerLimit = patch.lowerBound;
			// In the left margin, only anchored segments raise lowerLimit, together with an
			// anchored predecessor that is a different segment; the check on previous keeps the
			// first segment from counting twice.
			while (cell != null && patch.min > current.x)
			{
				if (current.anchored)
				{
					if (previous.anchored && previous != current)
					{
						lowerLimit = Math.Max(lowerLimit, limit(previous, patch));
					}
					lowerLimit = Math.Max(lowerLimit, limit(current, patch));
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double bend = patch.bendSize / SQRT2;
			double startX = patch.min;
			double startY = Math.Max(lowerLimit, limit(previous, startX, patch));
			double bendX = startX + bend;
			bool bent = false;
			// cornerX stays at startX during the sweeps, so cornerY is the height at min of a
			// slope -1 line clearing every vertex seen so far. startY follows cornerY until the
			// bend is reached, and level follows it after that.
			double cornerX = startX;
			double cornerY = startY;
			double level = patch.lowerBound;
			DRX gaps = new KXY();
			// The first vertex at or past bendX adds the demand that the outline clear the
			// frontier at bendX by bend.
			while (cell != null && patch.max >= current.x)
			{
				double x = current.x;
				double height = Math.Max(limit(previous, x, patch), limit(current, patch));
				if (!bent && current.x >= bendX)
				{
					startY = Math.Max(startY, limit(previous, bendX, patch) + bend);
					bent = true;
				}
				if (height > cornerY - (x - cornerX))
				{
					cornerY = height + (x - cornerX);
					if (bent)
					{
						level = Math.Max(level, height);
					}
					else
					{
						startY = cornerY;
					}
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
				// Frontier segments with slopes from -1 up to but excluding 0 are recorded as gaps
				// reaching to the next x. Corner points can fall between vertices, where only
				// gapCorrection checks them.
				if (previous.slope < 0.0 && previous.slope >= -1.0)
				{
					gaps.I(new Gap(previous, current != null ? current.x : double.MaxValue));
				}
			}
			double endLimit = limit(previous, patch.max, patch);
			// The right margin counts only unanchored segments, with 0.001 of slack at its edge.
			while (cell != null && patch.max + patch.halfWidth + Math.Max(patch.lowerDistance, current.distance) > current.x - current.extent + 0.001)
			{
				double x = current.x;
				if (!bent && x >= bendX)
				{
					startY = Math.Max(startY, limit(previous, bendX, patch) + bend);
					bent = true;
				}
				if (!current.anchored)
				{
					double height = limit(current, patch);
					if (height > cornerY - (x - cornerX))
					{
						cornerY = height + (x - cornerX);
						if (bent)
						{
							level = Math.Max(level, height);
						}
						else
						{
							startY = cornerY;
						}
					}
				}
				previous = current;
				cell = cell.S();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double span = patch.max - patch.min;
			// baseY is where the clearing line ends at max, but not below the covering segment's
			// limit there. Example: min 0, max 100 and a vertex at 30 needing 50 give cornerY 80
			// and baseY equal to the larger of -20 and endLimit.
			double baseY = Math.Max(cornerY - span, endLimit);
			MRX segments = new MRX();
			bool straight = span <= bend * 3.0;
			if (!straight)
			{
				if (!bent)
				{
					level = Math.Max(baseY + bend, limit(previous, bendX, patch));
				}
				// The flat part sits at least bend above baseY, and cornerX is where a slope -1
				// line from it reaches baseY at max.
				cornerY = Math.Max(baseY + bend, level);
				cornerX = patch.max - (cornerY - baseY);
				double peakY = cornerY;
				double peakX;
				double drop = startY - peakY;
				// If startY is less than bend above the flat part, the first slope is stretched to
				// a full bend and startY raised to match, so both slopes are at least bend long.
				if (drop >= bend)
				{
					peakX = startX + drop;
				}
				else
				{
					peakX = startX + bend;
					startY = peakY + bend;
				}
				// A flat part shorter than bend turns the whole patch into a single slope.
				straight = cornerX - peakX < bend;
				if (!straight)
				{
					double[] xs = new double[]{startX, peakX, cornerX, patch.max};
					double[] ys = new double[]{startY, peakY, cornerY, baseY};
					// gapCorrection lifts the three upper corners together; baseY at max is left
					// as it is.
					double correction = gapCorrection(gaps, xs, ys, patch);
					if (correction > 0.0)
					{
						startY += correction;
						peakY += correction;
						cornerY += correction;
					}
					segments.I(new Segment(startX, startY, -1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, false));
					segments.I(new Segment(peakX, peakY, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
					segments.I(new Segment(cornerX, cornerY, -1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
					patch.position = peakY;
					patch.bendStart = peakX;
					patch.bendEnd = cornerX;
				}
			}
			if (straight)
			{
				segments.I(new Segment(patch.min, baseY + span, -1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, false));
				patch.position = baseY + span * 0.5;
				patch.bendStart = patch.min + span * 0.5;
				patch.bendEnd = patch.bendStart;
			}
			segments.I(new Segment(patch.max, double.MinValue, 0.0, 0.0, 0.0, true));
			merge(frontier, segments);
			checkSorted(frontier);
			// Returns the top at min: in the bent case, position plus (peakX - startX) equals
			// startY; in the straight case, the result is baseY + span.
			return patch.position + patch.bendStart - patch.min + patch.halfWidth;
		}

		/// <summary>
		/// Mirrors placeRising, walking the frontier backwards from OX through H. The outline rises
		/// at slope 1 from baseY at min to a flat part and again at slope 1 to endY at max, and the
		/// top at max is returned.
		/// </summary>
		private double placeFalling(MRX frontier, Patch patch)
		{
			ZXX cell = frontier.OX;
			Segment current = (Segment) cell.O;
			Segment previous = current;
			while (patch.max + patch.halfWidth + Math.Max(patch.lowerDistance, current.distance) < current.x + current.extent)
			{
				previous = current;
				cell = cell.H();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double lowerLimit = patch.lowerBound;
			while (cell != null && patch.max < current.x)
			{
				if (current.anchored)
				{
					if (previous.anchored && previous != current)
					{
						lowerLimit = Math.Max(lowerLimit, limit(previous, patch));
					}
					lowerLimit = Math.Max(lowerLimit, limit(current, patch));
				}
				previous = current;
				cell = cell.H();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double bend = patch.bendSize / SQRT2;
			double endX = patch.max;
			// endY must clear the segment covering max at max itself.
			double endY = Math.Max(lowerLimit, limit(current, endX, patch));
			double bendX = endX - bend;
			bool bent = false;
			double startX = patch.min;
			double cornerX = endX;
			double cornerY = endY;
			double level = patch.lowerBound;
			KXY gaps = new KXY();
			while (cell != null && patch.min <= previous.x)
			{
				double x = previous.x;
				double height = Math.Max(limit(previous, patch), limit(current, x, patch));
				// Here gaps are frontier segments rising with slopes strictly between 0 and 1,
				// recorded up to the x of the vertex to their right.
				if (current.slope > 0.0 && current.slope < 1.0)
				{
					gaps.I(new Gap(current, previous.x));
				}
				if (height > cornerY - (cornerX - x))
				{
					cornerY = height + (cornerX - x);
					if (bent)
					{
						level = Math.Max(level, height);
					}
					else
					{
						endY = cornerY;
					}
				}
				if (!bent && current.x < bendX)
				{
					endY = Math.Max(endY, limit(current, bendX, patch) + bend);
					bent = true;
				}
				previous = current;
				cell = cell.H();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double startLimit = limit(previous, patch.min, patch);
			while (cell != null && patch.min - patch.halfWidth - Math.Max(patch.lowerDistance, current.distance) < previous.x + previous.extent - 0.001)
			{
				double x = previous.x;
				if (!current.anchored)
				{
					double height = limit(previous, patch);
					if (height > cornerY - (cornerX - x))
					{
						cornerY = height + (cornerX - x);
						if (bent)
						{
							level = Math.Max(level, height);
						}
						else
						{
							endY = cornerY;
						}
					}
				}
				if (!bent && current.x < bendX)
				{
					endY = Math.Max(endY, limit(current, bendX, patch) + bend);
					bent = true;
				}
				previous = current;
				cell = cell.H();
				if (cell != null)
				{
					current = (Segment) cell.O;
				}
			}
			double span = patch.max - patch.min;
			// baseY is the clearing line's height at min, but not below the covering segment's
			// limit there.
			double baseY = Math.Max(cornerY - span, startLimit);
			MRX segments = new MRX();
			bool straight = span <= bend * 3.0;
			if (!straight)
			{
				if (!bent)
				{
					level = Math.Max(baseY + bend, limit(previous, bendX, patch));
				}
				double peakY = Math.Max(baseY + bend, level);
				// peakX is where a slope 1 line from baseY at min reaches the flat part.
				double peakX = startX + (peakY - baseY);
				cornerY = peakY;
				double drop = endY - cornerY;
				if (drop >= bend)
				{
					cornerX = endX - drop;
				}
				else
				{
					cornerX = endX - bend;
					endY = cornerY + bend;
				}
				straight = cornerX - peakX < bend;
				if (!straight)
				{
					double[] xs = new double[]{startX, peakX, cornerX, endX};
					double[] ys = new double[]{baseY, peakY, cornerY, endY};
					double correction = gapCorrection(gaps, xs, ys, patch);
					if (correction > 0.0)
					{
						baseY += correction;
						peakY += correction;
						cornerY += correction;
					}
					segments.I(new Segment(startX, baseY, 1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
					segments.I(new Segment(peakX, peakY, 0.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
					segments.I(new Segment(cornerX, cornerY, 1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
					patch.position = peakY;
					patch.bendStart = peakX;
					patch.bendEnd = cornerX;
				}
			}
			if (straight)
			{
				segments.I(new Segment(startX, baseY, 1.0, patch.halfWidth, patch.upperDistance, patch.upperOffset, true));
				patch.position = baseY + span * 0.5;
				patch.bendStart = startX + span * 0.5;
				patch.bendEnd = patch.bendStart;
			}
			// This closing point is unanchored, whereas placeRising and placeBent anchor theirs;
			// merge passes the flag on to the continuing segment.
			segments.I(new Segment(patch.max, double.MinValue, 0.0, 0.0, 0.0, false));
			merge(frontier, segments);
			checkSorted(frontier);
			return patch.position + patch.max - patch.bendEnd + patch.halfWidth;
		}

		/// <summary>Calculates how far the given corner points have to be raised to clear the gaps.</summary>
		private double gapCorrection(DRX gaps, double[] xs, double[] ys, Patch patch)
		{
			// For each recorded gap and each corner whose x lies in it, compares the limit on the
			// gap's segment at that x with the corner's y, and returns the largest shortfall or 0.
			// Example: a gap segment starting at x 30 with y 10, slope -0.5, extent 0 and distance
			// 2, with a patch of lowerDistance 1 and halfWidth 1, gives a limit of 8 at x 40; a
			// corner there at 6 asks for 2.
			if (gaps == null || gaps.V)
			{
				return 0.0;
			}
			double correction = 0.0;
			DV iterator = gaps.MX();
			while (iterator.F)
			{
				Gap gap = (Gap) iterator.P();
				for (int i = 0; i < xs.Length; i++)
				{
					double x = xs[i];
					if (gap.contains(x))
					{
						double height = limit(gap.getSegment(), x, patch);
						correction = Math.Max(correction, height - ys[i]);
					}
				}
			}
			return correction;
		}

		/// <summary>Inserts the given segments into the frontier, replacing the segments they cover.</summary>
		private static void merge(MRX frontier, MRX segments)
		{
			// Splices a run of new segments into an x-sorted frontier, takes out the old cells the
			// run covers, and sets the run's closing point from the old line that continues past
			// it.
			if (frontier.V)
			{
				frontier.RY(segments);
				return;
			}
			if (segments.V)
			{
				return;
			}
			ZXX cell = frontier.HX;
			ZXX insert = segments.HX;
			Segment previous = null;
			// previous ends as the last old segment starting before the run.
			while (cell != null && getX(cell) < getX(insert))
			{
				previous = (Segment) cell.O;
				cell = cell.S();
			}
			// A run starting past every old segment is appended through RY.
			if (cell == null)
			{
				frontier.RY(segments);
				return;
			}
			ZXX last = segments.OX;
			// Each new cell goes through frontier.Z before cell, the first old cell at or after
			// the run's start.
			while (insert != null)
			{
				ZXX next = insert.S();
				frontier.Z(insert, cell);
				insert = next;
			}
			Segment lastSegment = (Segment) last.O;
			// Old cells starting before the closing point's x are handed to frontier.QX; the
			// segment it returns for the last one is the line that continues under the closing
			// point.
			while (cell != null && getX(cell) < lastSegment.x)
			{
				previous = (Segment) frontier.QX(cell);
				cell = cell.S();
			}
			// With no such line, or nothing after the run, the closing point keeps its own y.
			if (previous == null || cell == null)
			{
				return;
			}
			// An old point at exactly that x already carries the level, so the closing point is
			// dropped.
			if (getX(cell) == lastSegment.x)
			{
				frontier.QX(last);
				return;
			}
			// Otherwise the closing point takes previous's line at its x: previous at x 80, y 10
			// and slope 0.5 with a closing x of 100 give y 20, along with previous's slope,
			// extent, distance and offset.
			double y = previous.y + (lastSegment.x - previous.x) * previous.slope;
			last.O = new Segment(lastSegment.x, y, previous.slope, previous.extent, previous.distance, previous.offset, lastSegment.anchored);
		}

		private static double getX(ZXX cell)
		{
			return ((Segment) cell.O).x;
		}

		/// <summary>
		/// Throws InvalidOperationException if any cell has no segment or if x ever decreases; the
		/// sloped placements call it after each merge.
		/// </summary>
		private void checkSorted(MRX frontier)
		{
			double x = double.MinValue;
			for (ZXX cell = frontier.HX; cell != null; cell = cell.S())
			{
				if (cell.O == null)
				{
					throw new InvalidOperationException("Cell.getInfo = null: " + cell);
				}
				Segment segment = (Segment) cell.O;
				if (segment.x < x)
				{
					throw new InvalidOperationException("Wrong sorting of frontier!");
				}
				x = segment.x;
			}
		}

		/// <summary>
		/// Falls back from the element's own patch to the patch keyed by the group list it belongs
		/// to, and throws ArgumentException when the element is neither registered nor a group
		/// member.
		/// </summary>
		private Patch getPatchOrFail(object element)
		{
			Patch patch = (Patch) patchesByElement.I(element);
			if (patch != null)
			{
				return patch;
			}
			object group = groupByElement.I(element);
			if (group == null)
			{
				throw new ArgumentException("No such key registered!");
			}
			return (Patch) patchesByElement.I(group);
		}

		public virtual bool isSkipSmallPatches()
		{
			return skipSmallPatches;
		}

		public virtual void setSkipSmallPatches(bool skipSmallPatches)
		{
			this.skipSmallPatches = skipSmallPatches;
		}

		public virtual double getPatchDistance()
		{
			return patchDistance;
		}

		public virtual void setPatchDistance(double patchDistance)
		{
			this.patchDistance = patchDistance;
		}

		/// <summary>
		/// Orders patches by position through NHX.F; computeChains applies it after the orientation
		/// sort.
		/// </summary>
		private sealed class PositionComparator : IComparer
		{
			public PositionComparator()
			{
			}

			public int Compare(object o1, object o2)
			{
				if (o1 == o2)
				{
					return 0;
				}
				Patch a = (Patch) o1;
				Patch b = (Patch) o2;
				return NHX.F(a.position, b.position);
			}
		}

		/// <summary>
		/// Orders sweep events by position only, with no tie-break between a start and an end at
		/// the same position, so spans that exactly touch may or may not join a chain.
		/// </summary>
		private sealed class EventComparator : IComparer
		{
			public EventComparator()
			{
			}

			public int Compare(object o1, object o2)
			{
				return NHX.F(((Event) o1).position, ((Event) o2).position);
			}
		}

		/// <summary>
		/// One end of a patch's widened span in the computeChains sweep; isStart tells which end.
		/// </summary>
		private sealed class Event
		{
			internal Patch patch;
			internal double position;
			internal bool isStart;
			internal int level;

			public Event()
			{
			}
		}

		/// <summary>
		/// A point where a pruned segment's range opens or closes; borders compare by x alone.
		/// </summary>
		private class Border : IComparable
		{
			internal const sbyte OPEN = 0;
			internal const sbyte CLOSE = 1;
			internal double x;
			private sbyte kind;
			internal Segment info;

			internal Border(double x, sbyte kind, Segment info)
			{
				this.x = x;
				this.kind = kind;
				this.info = info;
			}

			internal virtual bool isOpen()
			{
				return kind == OPEN;
			}

			public virtual int CompareTo(object o)
			{
				Border other = (Border) o;
				if (x < other.x)
				{
					return -1;
				}
				if (x > other.x)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// The segments whose ranges are open at the current x of prune's sweep.
		/// </summary>
		private class Heights
		{
			private KXY elements;

			internal Heights()
			{
				elements = new KXY();
			}

			internal virtual void add(Segment segment)
			{
				elements.I(segment);
			}

			internal virtual void remove(Segment segment)
			{
				elements.Remove(segment);
			}

			/// <summary>
			/// Picks the segment with the highest y + extent and gives the result a distance
			/// reaching the largest y + extent + distance among all open segments. Example: A at y
			/// 10, extent 2, distance 3 and B at y 11, extent 0, distance 5 give A's y and extent
			/// with distance 16 - 12 = 4.
			/// </summary>
			internal virtual Segment getHighest(double x)
			{
				double top = double.MinValue;
				Segment highest = null;
				double highestY = double.MinValue;
				DV iterator = elements.MX();
				while (iterator.F)
				{
					Segment segment = (Segment) iterator.P();
					double y = segment.y + segment.extent;
					if (highest == null || y > highestY)
					{
						highest = segment;
						highestY = y;
					}
					top = Math.Max(top, y + segment.distance);
				}
				if (highest == null)
				{
					return null;
				}
				return new Segment(x, highest.y, highest.slope, highest.extent, top - highestY, highest.offset, highest.anchored);
			}
		}

		/// <summary>
		/// A sloped frontier segment together with the x where it ends; contains includes both
		/// ends.
		/// </summary>
		private class Gap
		{
			private readonly Segment segment;
			private readonly double end;

			internal Gap(Segment segment, double end)
			{
				this.segment = segment;
				this.end = end;
			}

			public virtual Segment getSegment()
			{
				return segment;
			}

			public virtual double getEnd()
			{
				return end;
			}

			public virtual bool contains(double x)
			{
				return segment.x <= x && end >= x;
			}
		}

		/// <summary>
		/// A frontier piece running from x to the next segment's x. y is the centre at x, extent
		/// the half thickness, slope the change of y per unit of x, distance and offset the
		/// clearance later patches keep, and anchored the flag the placement margins compare. Only
		/// y is mutable, which shift relies on.
		/// </summary>
		private sealed class Segment
		{
			internal readonly bool anchored;
			internal readonly double x;
			internal double y;
			internal readonly double extent;
			internal readonly double distance;
			internal readonly double offset;
			internal readonly double slope;

			internal Segment(double x, double y) : this(x, y, 0.0, 0.0, true)
			{
			}

			internal Segment(double x, double y, double extent, double distance) : this(x, y, extent, distance, true)
			{
			}

			internal Segment(double x, double y, bool anchored) : this(x, y, 0.0, 0.0, anchored)
			{
			}

			internal Segment(double x, double y, double extent, double distance, bool anchored) : this(x, y, 0.0, extent, distance, anchored)
			{
			}

			internal Segment(double x, double y, double slope, double extent, double distance, bool anchored) : this(x, y, slope, extent, distance, 0.0, anchored)
			{
			}

			internal Segment(double x, double y, double slope, double extent, double distance, double offset, bool anchored)
			{
				this.distance = distance;
				this.x = x;
				this.extent = extent;
				this.y = y;
				this.anchored = anchored;
				this.slope = slope;
				this.offset = offset;
			}
		}

		/// <summary>
		/// Orders by orientation value (LOWER 0, RISING 1, FALLING 2, UPPER 3), then within a kind
		/// by how the spans nest or follow each other, falling back to min and then max.
		/// </summary>
		private class OrientationComparator : IComparer, NHX.XHX
		{
			public OrientationComparator()
			{
			}

			public virtual int Compare(object a, object b)
			{
				Patch c = (Patch) a;
				Patch o = (Patch) b;
				sbyte orientationC = c.getOrientation();
				sbyte orientationO = o.getOrientation();
				if (orientationC != orientationO)
				{
					return NHX.F((int) orientationC, (int) orientationO);
				}
				switch (orientationC)
				{
					case Patch.UPPER:
						// For UPPER, a span containing the other comes first, and of two disjoint
						// spans the right one comes first.
						if (c.min < o.min && c.max > o.max)
						{
							return -1;
						}
						if (c.min > o.min && c.max < o.max)
						{
							return 1;
						}
						if (c.max < o.min)
						{
							return 1;
						}
						if (o.max < c.min)
						{
							return -1;
						}
						break;
					case Patch.FALLING:
						if (c.min > o.min && c.max > o.max)
						{
							return -1;
						}
						if (c.min <= o.min && c.max <= o.max)
						{
							return 1;
						}
						if (c.min == o.min)
						{
							return c.max > o.max ? -1 : 1;
						}
						if (c.max == o.max)
						{
							return c.min > o.min ? -1 : 1;
						}
						return c.min <= o.min ? -1 : 1;
					case Patch.RISING:
						if (c.min < o.min && c.max < o.max)
						{
							return -1;
						}
						if (c.min >= o.min && c.max >= o.max)
						{
							return 1;
						}
						if (c.min == o.min)
						{
							return c.max < o.max ? -1 : 1;
						}
						if (c.max == o.max)
						{
							return c.min < o.min ? -1 : 1;
						}
						return c.min >= o.min ? -1 : 1;
					// For LOWER, a span nested in the other comes first, as does a span ending
					// before the other starts; otherwise it sorts after.
					case Patch.LOWER:
						if (c.min > o.min && c.max < o.max)
						{
							return -1;
						}
						if (c.min <= o.min && c.max >= o.max)
						{
							return 1;
						}
						if (c.max < o.min)
						{
							return -1;
						}
						if (c.max >= o.min)
						{
							return 1;
						}
						break;
				}
				int result = NHX.F(c.min, o.min);
				if (result != 0)
				{
					return result;
				}
				result = NHX.F(c.max, o.max);
				if (result != 0)
				{
					return result;
				}
				return -NHX.F(c.min, o.min);
			}
		}

		/// <summary>
		/// A registered span from min to max with its placement settings; position stays NaN until
		/// a placement sets it.
		/// </summary>
		internal class Patch
		{
			public const sbyte LOWER = 0;
			public const sbyte FALLING = 2;
			public const sbyte RISING = 1;
			public const sbyte UPPER = 3;
			public readonly object element;
			public readonly double min;
			public readonly double max;
			public double position;
			internal readonly double halfWidth;
			/// <summary>
			/// Clearance kept below and above; the placement methods temporarily rewrite these and
			/// the bounds, then restore them.
			/// </summary>
			internal double lowerDistance;
			internal double upperDistance;
			internal double lowerOffset;
			internal double upperOffset;
			/// <summary>
			/// Fixed at construction from the two distances; computeChains, orderComponent and
			/// comparePatches use it to widen spans.
			/// </summary>
			internal double maxDistance;
			public double lowerBound;
			public double upperBound;
			public sbyte orientation;
			internal VOY data;
			public readonly bool sloped;
			public double bendStart;
			public double bendEnd;
			internal double minBound = -1.7976931348623157E+308;
			internal double maxBound = 1.7976931348623157E+308;
			/// <summary>
			/// The constructor overwrites this default with its argument.
			/// </summary>
			public double bendSize = 20.0;
			/// <summary>
			/// Place in the component being ordered, set by computeChains; -1 until then.
			/// </summary>
			internal int index = -1;

			internal Patch(object element, double width, double min, double max, sbyte orientation, double lowerBound, double upperBound, double lowerDistance, double upperDistance, double lowerOffset, double upperOffset, bool sloped, double bendSize, double bendStart, double bendEnd)
			{
				maxDistance = Math.Max(lowerDistance, upperDistance);
				this.lowerDistance = lowerDistance;
				this.upperDistance = upperDistance;
				this.lowerOffset = lowerOffset;
				this.upperOffset = upperOffset;
				this.lowerBound = lowerBound;
				this.upperBound = upperBound;
				halfWidth = width * 0.5;
				this.element = element;
				position = double.NaN;
				this.orientation = orientation;
				this.min = min;
				this.max = max;
				this.sloped = sloped;
				this.bendSize = bendSize;
				this.bendStart = bendStart;
				this.bendEnd = bendEnd;
			}

			public virtual sbyte getOrientation()
			{
				return orientation;
			}

			internal static Patch create(object element, double width, double position1, bool flag1, double position2, bool flag2, double lowerDistance, double upperDistance)
			{
				return create(element, width, position1, flag1, position2, flag2, double.MinValue, double.MaxValue, lowerDistance, upperDistance);
			}

			internal static Patch create(object element, double width, double position1, bool flag1, double position2, bool flag2, double lowerBound, double upperBound, double lowerDistance, double upperDistance)
			{
				return create(element, width, position1, flag1, position2, flag2, lowerBound, upperBound, lowerDistance, upperDistance, false, 0.0);
			}

			internal static Patch create(object element, double width, double position1, bool flag1, double position2, bool flag2, double lowerDistance, double upperDistance, bool sloped, double bendSize)
			{
				return create(element, width, position1, flag1, position2, flag2, double.MinValue, double.MaxValue, lowerDistance, upperDistance, sloped, bendSize);
			}

			internal static Patch create(object element, double width, double position1, bool flag1, double position2, bool flag2, double lowerBound, double upperBound, double lowerDistance, double upperDistance, bool sloped, double bendSize)
			{
				return create(element, width, position1, flag1, position2, flag2, lowerBound, upperBound, lowerDistance, upperDistance, 0.0, 0.0, sloped, bendSize);
			}

			/// <summary>
			/// Puts the smaller position first and maps the flags of the min end and the max end to
			/// an orientation: both true gives LOWER, only the min end's FALLING, only the max
			/// end's RISING, neither UPPER. bendStart and bendEnd start at the two ends.
			/// </summary>
			internal static Patch create(object element, double width, double position1, bool flag1, double position2, bool flag2, double lowerBound, double upperBound, double lowerDistance, double upperDistance, double lowerOffset, double upperOffset, bool sloped, double bendSize)
			{
				if (position1 > position2)
				{
					return new Patch(element, width, position2, position1, flag2 ? (flag1 ? LOWER : FALLING) : (flag1 ? RISING : UPPER), lowerBound, upperBound, lowerDistance, upperDistance, lowerOffset, upperOffset, sloped, bendSize, position2, position1);
				}
				return new Patch(element, width, position1, position2, flag1 ? (flag2 ? LOWER : FALLING) : (flag2 ? RISING : UPPER), lowerBound, upperBound, lowerDistance, upperDistance, lowerOffset, upperOffset, sloped, bendSize, position1, position2);
			}
		}
	}
}
