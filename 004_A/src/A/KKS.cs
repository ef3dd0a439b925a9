/*
 * Assigns a coordinate V to each registered interval region so that regions whose intervals,
 * widened by half width and spacing, overlap are stacked without colliding. CE sweeps start and
 * end events to split the regions into blocks of mutually overlapping ones, orders each block
 * through a weighted constraint graph that is made acyclic before a ranking call, and reseeds both
 * frontiers from the optional borders. The placement calls (U, F, K, SE, and H through ScaledPass)
 * push regions up against upperFrontier, or against lowerFrontier by temporarily negating and
 * swapping their bounds and spacings, and record in maxOverflow how far any position exceeded its
 * upper bound G. Queries such as R(key), P(position) and MaxInRange read the results afterwards.
 * BE clears the registrations; blocks is null until CE runs, so U, F, K and R(delta) need a CE
 * first, while SE and ScaledPass call it themselves.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Registrations persist across CE calls until BE; every CE rebuilds blocks and both frontiers
	/// from them, discarding earlier placements.
	/// </summary>
	internal class KKS
	{
		/// <summary>
		/// Tolerance used by H to decide whether a halving round still lowered maxOverflow, and by
		/// PlaceRising and PlaceFalling to ignore neighbours whose reach only just touches the
		/// region's.
		/// </summary>
		private const double Epsilon = 0.001;

		/// <summary>
		/// Maps each directly registered key, and each group's member list, to its RKS; F(key) and
		/// Lookup read it.
		/// </summary>
		private IVC regionMap;
		/// <summary>
		/// Regions swept by CE, in registration order; CreateGroupRegions swaps in each group's
		/// region, while direct registrations are only appended.
		/// </summary>
		private DBE regionList;
		/// <summary>
		/// Largest position any placement produced; BE sets it to -1, so R() reports false until a
		/// placement lands above zero.
		/// </summary>
		private double maxPosition;
		/// <summary>
		/// Passed as both extra margins by the ten-argument S overload.
		/// </summary>
		private double defaultMargin;
		/// <summary>
		/// Group key to the MBE list of that group's member regions; that list object then also
		/// serves as the regionMap key of the group's combined region.
		/// </summary>
		private IVC groupMap;
		/// <summary>
		/// The same member lists in creation order, walked by CreateGroupRegions.
		/// </summary>
		private DBE groupList;
		/// <summary>
		/// Member key to its group's member list, so Lookup can reach the group's combined region
		/// from a member key.
		/// </summary>
		private IVC itemGroups;
		/// <summary>
		/// Keys that K(key) reports; group members join only when CreateGroupRegions runs.
		/// </summary>
		private QVC registeredKeys;
		/// <summary>
		/// Optional profile that InitFrontiers turns into lowerFrontier with negated levels;
		/// AssignMissing also reads its H.
		/// </summary>
		private QU lowerBorder;
		/// <summary>
		/// Optional profile that InitFrontiers turns into upperFrontier; AssignMissing also reads
		/// its U.
		/// </summary>
		private QU upperBorder;
		/// <summary>
		/// Returned by R(key) when the region has no placed value (V is NaN).
		/// </summary>
		private double defaultValue;
		/// <summary>
		/// Largest amount by which a placed position exceeded its region's upper bound G.
		/// Placements only raise it; BE zeroes it and H restores the saved value before every
		/// scaled pass.
		/// </summary>
		private double maxOverflow;
		/// <summary>
		/// Spacing given to every segment that InitFrontiers seeds.
		/// </summary>
		private double minSpacing;
		/// <summary>
		/// Triples of first key, second key and boxed int weight, turned into weight-3 ordering
		/// edges by CE.
		/// </summary>
		private IES constraints;
		/// <summary>
		/// First of the two sorts CE applies to each block.
		/// </summary>
		private readonly IComparer regionComparer;
		/// <summary>
		/// One sorted RKS array per block of overlapping regions, rebuilt by CE; every placement
		/// pass walks it.
		/// </summary>
		private DBE blocks;
		/// <summary>
		/// Mirrored profile seeded from lowerBorder, stored with negated levels so the upward
		/// placement code can push regions against it.
		/// </summary>
		private MBE lowerFrontier;
		/// <summary>
		/// Profile seeded from upperBorder or lowerLimit; each placement on it raises the segments
		/// under the region's interval.
		/// </summary>
		private MBE upperFrontier;
		/// <summary>
		/// Smallest low end K over all regions, set by CE; with no regions it stays double.MaxValue
		/// and InitFrontiers uses it as a segment start anyway.
		/// </summary>
		private double minExtent;
		/// <summary>
		/// Largest high end F over all regions, set by CE and used as the far end of both
		/// frontiers.
		/// </summary>
		private double maxExtent;
		/// <summary>
		/// Level of upperFrontier wherever upperBorder gives none; the literal equals
		/// double.MinValue.
		/// </summary>
		private double lowerLimit = -1.7976931348623157E+308;
		/// <summary>
		/// Negated, the level of lowerFrontier wherever lowerBorder gives none.
		/// </summary>
		private double upperLimit = double.MaxValue;
		/// <summary>
		/// Before and after spacing used by the overloads that take no distance.
		/// </summary>
		private double defaultDistance = 10.0D;
		/// <summary>
		/// When true, Place skips regions shorter than minRegionSize and sets their V to NaN.
		/// </summary>
		private bool skipSmallRegions = true;
		/// <summary>
		/// Window PlaceOrthogonal uses to also count the segment before the one next to the
		/// region's low or high end.
		/// </summary>
		private double tolerance = 1.0D;
		/// <summary>
		/// Threshold for skipSmallRegions: interval length, plus full width for types 0 and 3, must
		/// reach this value.
		/// </summary>
		private double minRegionSize = 0.5D;
		/// <summary>
		/// Blocks with at most this many regions also get the transitive graph that adds layer
		/// offsets to V.
		/// </summary>
		private int maxExactSize = 20;
		/// <summary>
		/// Passed to OSE.S when ranking each block.
		/// </summary>
		private long timeLimit = 100L;
		/// <summary>
		/// Once the transitive graph holds more edges than this, CE drops it for that block.
		/// </summary>
		private int maxTransitiveEdges = 100;
		/// <summary>
		/// Budget for counted ordering edges; pairwise edges from CompareRegions are added only
		/// while edgeCount is below it.
		/// </summary>
		private int maxConstraintEdges = 500;

		//----
		//---- CONSTRUCTORS
		//----

		/// <summary>
		/// Creates a new instance of KKS.
		/// </summary>
		public KKS()
		{
			groupMap = new VAC();
			groupList = new IES();
			itemGroups = new VAC();
			registeredKeys = new IAC();
			constraints = new IES();
			regionComparer = new RegionOrderComparer();

			this.regionMap = new VAC(11);
			this.regionList = new IES(62);
		}

		/// <summary>
		/// A constant holding the sqrt of 2.
		/// </summary>
		private static readonly double Sqrt2 = System.Math.Sqrt(2.0);

		/// <summary>
		/// Getter and setter for lowerLimit; a new value takes effect at the next CE, when
		/// InitFrontiers reseeds the frontiers.
		/// </summary>
		public virtual double M()
		{
			return lowerLimit;
		}

		public virtual void V(double value)
		{
			lowerLimit = value;
		}

		/// <summary>
		/// Forgets all regions, groups and constraints and zeroes maxOverflow and minSpacing.
		/// Borders, limits and tuning values are kept; blocks becomes null, so a CE is needed
		/// before any placement call.
		/// </summary>
		public virtual void BE()
		{
			maxOverflow = 0.0D;

			registeredKeys.Clear();
			itemGroups.U();
			groupList.Clear();
			groupMap.U();
			this.regionMap.U();
			constraints.Clear();
			regionList.Clear();

			minSpacing = 0.0D;
			this.maxPosition = -1.0D;
			blocks = null;
		}

		/// <summary>
		/// Getter and setter for defaultValue, the fallback of R(key).
		/// </summary>
		public virtual double PE()
		{
			return defaultValue;
		}

		public virtual void Z(double value)
		{
			defaultValue = value;
		}

		/// <summary>
		/// Getter and setter for minSpacing, read only when InitFrontiers seeds the frontiers.
		/// </summary>
		public virtual double EE()
		{
			return minSpacing;
		}

		public virtual void T(double value)
		{
			minSpacing = value;
		}

		/// <summary>
		/// Getters and setters for the two borders; InitFrontiers reads them at the next CE, and
		/// AssignMissing reads them when a block has no finite position.
		/// </summary>
		public virtual QU J()
		{
			return lowerBorder;
		}

		public virtual void S(QU border)
		{
			lowerBorder = border;
		}

		public virtual QU Z()
		{
			return upperBorder;
		}

		public virtual void P(QU border)
		{
			upperBorder = border;
		}

		/// <summary>
		/// Registers a zero-width region with defaultDistance on both sides; from and to may be
		/// given in either order.
		/// </summary>
		public virtual void S(object key, double from, bool fromOpen, double to, bool toOpen)
		{
			S(key, 0.0D, defaultDistance, from, fromOpen, to, toOpen);
		}

		public virtual void S(object key, double from, bool fromOpen, double to, bool toOpen, bool diagonal, double diagonalSpacing)
		{
			S(key, 0.0D, defaultDistance, from, fromOpen, to, toOpen, diagonal, diagonalSpacing);
		}

		/// <summary>
		/// Direct lookup only: unlike Lookup it does not fall back to a member's group, and it
		/// returns null for unknown keys.
		/// </summary>
		public virtual RKS F(object key)
		{
			return (RKS)regionMap.M(key);
		}

		public virtual HG V()
		{
			return this.regionMap.G().HE();
		}

		/// <summary>
		/// The overloads down to the twelve-argument one fill in equal before and after spacing, no
		/// diagonal, and defaultMargin for both extra margins.
		/// </summary>
		public virtual RKS S(object key, double width, double distance, double from, bool fromOpen, double to, bool toOpen)
		{
			return S(key, width, distance, distance, from, fromOpen, to, toOpen);
		}

		public virtual RKS S(object key, double width, double before, double after, double from, bool fromOpen, double to, bool toOpen)
		{
			return S(key, width, before, after, from, fromOpen, to, toOpen, false, 0.0D);
		}

		public virtual RKS S(object key, double width, double distance, double from, bool fromOpen, double to, bool toOpen, bool diagonal, double diagonalSpacing)
		{
			return S(key, width, distance, distance, from, fromOpen, to, toOpen, diagonal, diagonalSpacing);
		}

		public virtual RKS S(object key, double width, double before, double after, double from, bool fromOpen, double to, bool toOpen, bool diagonal, double diagonalSpacing)
		{
			return S(key, width, before, after, defaultMargin, defaultMargin, from, fromOpen, to, toOpen, diagonal, diagonalSpacing);
		}

		/// <summary>
		/// Creates the region with unbounded O and G and registers it under key in regionMap,
		/// regionList and registeredKeys.
		/// </summary>
		public virtual RKS S(object key, double width, double before, double after, double extraBefore, double extraAfter, double from, bool fromOpen, double to, bool toOpen, bool diagonal, double diagonalSpacing)
		{
			RKS region;
			// Passes the ends in ascending order with their open flags, so the derived type
			// follows the low and high ends whatever order the caller used.
			if (from <= to)
			{
				region = RKS.S(key, width, from, fromOpen, to, toOpen, double.MinValue, double.MaxValue, before, after, extraBefore, extraAfter, diagonal, diagonalSpacing);
			}
			else
			{
				region = RKS.S(key, width, to, toOpen, from, fromOpen, double.MinValue, double.MaxValue, before, after, extraBefore, extraAfter, diagonal, diagonalSpacing);
			}

			// Registering a key again replaces its entry in regionMap, but regionList gains
			// another entry.
			this.regionMap.D(key, region);
			regionList.M(region);
			registeredKeys.M(key);

			return region;
		}

		/// <summary>
		/// Group overloads default to zero width and defaultDistance on both sides.
		/// </summary>
		public virtual RKS S(object key, object group, double from, bool fromOpen, double to, bool toOpen)
		{
			return S(key, group, 0.0D, defaultDistance, from, fromOpen, to, toOpen);
		}

		public virtual RKS S(object key, object group, double width, double distance, double from, bool fromOpen, double to, bool toOpen)
		{
			return S(key, group, width, distance, from, fromOpen, to, toOpen, false, 0.0D);
		}

		/// <summary>
		/// Adds a member region to the group's list, creating and registering the list on first
		/// use. The member is not put in regionList: only the combined region that
		/// CreateGroupRegions builds from the list is swept and placed.
		/// </summary>
		public virtual RKS S(object key, object group, double width, double distance, double from, bool fromOpen, double to, bool toOpen, bool diagonal, double diagonalSpacing)
		{
			MBE members = (MBE)groupMap.M(group);
			if (members == null)
			{
				members = new MBE();
				groupMap.D(group, members);
				groupList.M(members);
			}

			// Uses the ten-argument RKS.S, so before and after both equal distance and the bounds
			// are unbounded.
			RKS region = RKS.S(key, width, from, fromOpen, to, toOpen, distance, distance, diagonal, diagonalSpacing);
			members.M(region);
			itemGroups.D(key, members);

			return region;
		}

		/// <summary>
		/// Records an ordering preference from first to second; CE uses it only when both keys
		/// resolve through F to regions in the same block and MAC.P of the weight is positive.
		/// </summary>
		public virtual void S(object first, object second, int weight)
		{
			constraints.M(new object[]{ first, second, weight });
		}

		public virtual bool K(object key)
		{
			return registeredKeys.Contains(key);
		}

		/// <summary>
		/// Looks up the group's member list, which is also the regionMap key of the group's
		/// combined region, and asks regionMap about it; false for a group that was never used.
		/// </summary>
		public virtual bool L(object group)
		{
			object members = groupMap.M(group);
			return members != null && this.regionMap.Q(members);
		}

		/// <summary>
		/// Getter and setter for timeLimit, passed to OSE.S.
		/// </summary>
		public virtual long Q()
		{
			return timeLimit;
		}

		public virtual void S(long value)
		{
			timeLimit = value;
		}

		/// <summary>
		/// Getter and setter for maxTransitiveEdges.
		/// </summary>
		public virtual int W()
		{
			return maxTransitiveEdges;
		}

		public virtual void S(int value)
		{
			maxTransitiveEdges = value;
		}

		/// <summary>
		/// Getter and setter for maxExactSize.
		/// </summary>
		public virtual int D()
		{
			return maxExactSize;
		}

		public virtual void P(int value)
		{
			maxExactSize = value;
		}

		/// <summary>
		/// Getter and setter for maxConstraintEdges.
		/// </summary>
		public virtual int G()
		{
			return maxConstraintEdges;
		}

		public virtual void L(int value)
		{
			maxConstraintEdges = value;
		}

		/// <summary>
		/// Rebuilds blocks: groups get combined regions, a sweep splits regions into blocks of
		/// overlapping widened intervals, each block of two or more is ranked through a constraint
		/// graph, every block is sorted, and finally both frontiers are reseeded.
		/// </summary>
		public virtual void CE()
		{
			// Group regions must exist before the sweep so that they take part in it.
			if (groupMap.V() > 0)
			{
				CreateGroupRegions();
			}

			IComparer valueComparer = new ValueComparer();
			blocks = new IES();
			RKS[] regions = new RKS[regionList.Count];
			minExtent = double.MaxValue;
			maxExtent = double.MinValue;

			// Walks backwards but stores at the same index, so regions keeps regionList order
			// while the extents are collected.
			for (int i = regionList.Count - 1; 0 <= i; i--)
			{
				RKS region = (RKS)regionList.NS(i);
				maxExtent = System.Math.Max(maxExtent, region.F);
				minExtent = System.Math.Min(minExtent, region.K);
				regions[i] = region;
			}

			RKS[] copy = new RKS[regions.Length];
			Array.Copy(regions, 0, copy, 0, regions.Length);
			Event[] events = new Event[copy.Length * 2];
			for (int i = 0; i < copy.Length; i++)
			{
				RKS region = copy[i];
				Event start = new Event();
				start.Position = region.K - region.J - region.I;
				start.IsStart = true;
				start.Region = region;
				events[i * 2] = start;
				Event end = new Event();
				end.Position = region.F + region.J + region.I;
				end.IsStart = false;
				end.Region = region;
				events[i * 2 + 1] = end;
			}

			// EventComparer compares positions only, so the order among events at an equal
			// position is left to TLE.Z.
			TLE.Z(events, new EventComparer());
			// open counts regions whose span contains the sweep position; when it falls back to
			// zero, block holds one maximal run of overlapping spans.
			int open = 0;
			IES block = new IES(copy.Length);
			for (int e = 0; e < events.Length; e++)
			{
				Event current = events[e];
				if (current.IsStart)
				{
					open++;
					// PE records the region's index in the current block; the constraint loop uses
					// it to test membership.
					current.Region.PE = block.Count;
					block.M(current.Region);
					continue;
				}

				open--;
				if (open != 0)
				{
					continue;
				}

				int count = block.Count;
				// A single-region block needs no ordering, and its V is left as it is.
				if (count > 1)
				{
					KSE[] nodes = new KSE[count];
					zaldaNia.jalsaTro.Algorithms.Graph graph = new zaldaNia.jalsaTro.Algorithms.Graph();
					zaldaNia.jalsaTro.Algorithms.Graph transitive = new zaldaNia.jalsaTro.Algorithms.Graph();
					IEE transitiveRegions;
					KSE[] transitiveNodes;
					// Only small blocks get the transitive graph, which later spreads V values by
					// layer.
					if (count <= maxExactSize)
					{
						transitiveRegions = transitive.XS();
						transitiveNodes = new KSE[block.Count];
					}
					else
					{
						transitive = null;
						transitiveRegions = null;
						transitiveNodes = null;
					}

					// Edge maps on graph: weights hold the preference strength or the negated
					// weight of a split, and costs hold 1 for every ordering edge.
					XBE weights = graph.BC();
					XBE costs = graph.BC();
					// Maps each graph node to its region; the source and sink added later have no
					// entry.
					IEE nodeRegions = TJC.L();
					for (int k = 0; k < count; k++)
					{
						nodes[k] = graph.IE();
						nodeRegions.H(nodes[k], block.NS(k));
						if (transitive != null)
						{
							transitiveRegions.H(transitiveNodes[k] = transitive.IE(), block.NS(k));
						}
					}

					// 3 is both the weight of user constraints and the largest magnitude
					// CompareRegions returns, so it bounds cycleCounts and factors.
					int maxWeight = 3;
					int edgeCount = 0;
					for (HG it = constraints.HE(); it.I;)
					{
						object[] constraint = (object[])it.Z();
						RKS fromRegion = F(constraint[0]);
						RKS toRegion = F(constraint[1]);
						// PE may be left over from another block, so besides the range check the
						// block entry at PE must be the very same region.
						if (fromRegion == null || toRegion == null
							|| fromRegion.PE < 0 || fromRegion.PE >= count || block.NS(fromRegion.PE) != (object)fromRegion
							|| toRegion.PE < 0 || toRegion.PE >= count || block.NS(toRegion.PE) != (object)toRegion)
						{
							continue;
						}

						if (MAC.P((IConvertible)constraint[2]) <= 0)
						{
							continue;
						}

						ABE edge = graph.ZE(nodes[fromRegion.PE], nodes[toRegion.PE]);
						edgeCount++;
						weights.G(edge, maxWeight);
						costs.G(edge, 1);
						// A transitive edge is added only when transitive.LS reports neither
						// direction between the two nodes.
						if (transitive != null
							&& !transitive.LS(transitiveNodes[fromRegion.PE], transitiveNodes[toRegion.PE])
							&& !transitive.LS(transitiveNodes[toRegion.PE], transitiveNodes[fromRegion.PE]))
						{
							transitive.ZE(transitiveNodes[fromRegion.PE], transitiveNodes[toRegion.PE]);
						}
					}

					// The pairwise pass runs if either the transitive graph still exists or the
					// edge budget is not used up.
					if (transitive != null || edgeCount < maxConstraintEdges)
					{
						for (int h = 0; h < count; h++)
						{
							RKS upper = (RKS)block.NS(h);
							for (int j = h + 1; j < count; j++)
							{
								RKS lower = (RKS)block.NS(j);
								if (transitive != null
									&& upper.F + upper.J + upper.I > lower.K - lower.J - lower.I
									&& upper.K - upper.J - upper.I < lower.F + lower.J + lower.I)
								{
									bool related = true;
									// Here upper lies wholly after lower. The pair stays related
									// only when the facing ends, upper's low end and lower's high
									// end, differ in openness. Example: upper W=0 and lower W=1
									// have both facing ends open, so related becomes false.
									if (upper.K - upper.I > lower.F + lower.I)
									{
										if (upper.W == 0 || upper.W == 2)
										{
											if (lower.W == 1 || lower.W == 0)
											{
												related = false;
											}
										}
										else if (lower.W == 3 || lower.W == 2)
										{
											related = false;
										}
									}
									else if (lower.K - lower.I > upper.F + upper.I)
									{
										if (upper.W == 0 || upper.W == 1)
										{
											if (lower.W == 2 || lower.W == 0)
											{
												related = false;
											}
										}
										else if (lower.W == 3 || lower.W == 1)
										{
											related = false;
										}
									}

									if (related && transitiveNodes[h].WE(transitiveNodes[j]) == null)
									{
										transitive.ZE(transitiveNodes[h], transitiveNodes[j]);
										// Exceeding the cap discards the whole transitive graph
										// for this block, which also skips the layer offsets
										// below.
										if (transitive.ES > maxTransitiveEdges)
										{
											transitive = null;
										}
									}
								}

								if (edgeCount < maxConstraintEdges)
								{
									// A positive order means h ranks before j and gives an edge h
									// to j weighted by order; a negative order gives the reverse
									// edge weighted by -order.
									int order = CompareRegions(upper, lower);
									if (order != 0)
									{
										edgeCount++;
										if (order > 0)
										{
											ABE edge = graph.ZE(nodes[h], nodes[j]);
											weights.G(edge, order);
											costs.G(edge, 1);
										}
										else
										{
											ABE edge = graph.ZE(nodes[j], nodes[h]);
											weights.G(edge, -order);
											costs.G(edge, 1);
										}
									}
								}
							}
						}
					}

					// Zero-weight edges put type-0 regions in front of the source, type-3 regions
					// behind the sink, and every other region between the two; this matches the
					// -0.25 and +0.25 nudges applied after ranking.
					KSE sourceNode = graph.IE();
					KSE sinkNode = graph.IE();
					ABE bridge = graph.ZE(sourceNode, sinkNode);
					weights.G(bridge, 0);
					for (REE cursor = graph.IS(); cursor.O; cursor.G())
					{
						KSE node = cursor.RE;
						if ((object)node == (object)sourceNode || (object)node == (object)sinkNode)
						{
							continue;
						}

						RKS region = (RKS)nodeRegions.Q(node);
						if (region == null)
						{
							continue;
						}

						if (region.S() == 0)
						{
							ABE edge = graph.ZE(node, sourceNode);
							weights.G(edge, 0);
						}
						else if (region.S() == 3)
						{
							ABE edge = graph.ZE(sinkNode, node);
							weights.G(edge, 0);
						}
						else
						{
							ABE incoming = graph.ZE(sourceNode, node);
							weights.G(incoming, 0);
							ABE outgoing = graph.ZE(node, sinkNode);
							weights.G(outgoing, 0);
						}
					}

					// Counts how many edges of each weight were split off while the graph was made
					// acyclic.
					int[] cycleCounts = new int[maxWeight + 1];
					UBE cycle;
					// Repeats while VBE.L returns an object that does not report G. The
					// lowest-weight edge on it, the first one on ties, is redirected with graph.HE
					// to a fresh node, and that node is joined to the edge's G end by an edge
					// carrying the negated weight.
					while (!(cycle = VBE.L(graph, true)).G)
					{
						ABE cheapest = cycle.JS();
						int cheapestWeight = weights.J(cheapest);
						for (YBE cursor = cycle.DS(); cursor.O; cursor.G())
						{
							ABE edge = cursor.PE;
							int weight = weights.J(edge);
							if (weight < cheapestWeight)
							{
								cheapestWeight = weight;
								cheapest = edge;
							}
						}

						KSE split = graph.IE();
						ABE splitEdge = graph.ZE(cheapest.G, split);
						weights.G(splitEdge, -cheapestWeight);
						cycleCounts[cheapestWeight]++;
						graph.HE(cheapest, cheapest.O, split);
					}

					int[] factors = new int[maxWeight + 1];
					factors[0] = 1;
					// Each factor exceeds the total of all lighter cuts, so that keeping one
					// heavier edge outweighs keeping every lighter one. For example, counts
					// {0,2,1} give factors 1, 1, 3 and 6. Every index up to maxWeight is filled.
					for (int w = 1; w <= maxWeight; w++)
					{
						factors[w] = cycleCounts[w - 1] * factors[w - 1] + factors[w - 1];
					}

					// Only split edges, which carry negative weights, get an explicit length,
					// factors[-weight]; in the example above a split weight-2 edge gets length 3.
					IEE ranks = TJC.S(new int[graph.BS]);
					XBE lengths = TJC.P(new int[graph.SS]);
					for (YBE cursor = graph.ZS(); cursor.O; cursor.G())
					{
						ABE edge = cursor.PE;
						int weight = weights.J(edge);
						if (weight < 0)
						{
							lengths.G(edge, factors[-weight]);
						}
					}

					// OSE.S fills ranks for every node from the lengths, costs and timeLimit.
					OSE.S(graph, ranks, (OBE)lengths, (OBE)costs, timeLimit);
					for (int k = 0; k < nodes.Length; k++)
					{
						RKS region = (RKS)block.NS(k);
						region.V = ranks.J(nodes[k]);
						// The quarter nudges keep type-0 regions before, and type-3 regions after,
						// others with the same rank. Example: rank 2 gives 1.75 for type 0 and
						// 2.25 for type 3.
						if (region.W == 0)
						{
							region.V -= 0.25;
						}
						else if (region.W == 3)
						{
							region.V += 0.25;
						}
					}

					// The ES < maxTransitiveEdges test also skips a graph that reached the cap
					// exactly.
					if (transitive != null && transitive.ES < maxTransitiveEdges)
					{
						VSE[] layers = AEE.S(transitive);
						// Offsets stay below 0.2, so they never reach the 0.25 nudges. Example:
						// four layers give offsets 0, 0.05, 0.1 and 0.15.
						double step = 0.2 / layers.Length;
						for (int l = 0; l < layers.Length; l++)
						{
							for (REE cursor = layers[l].OS(); cursor.O; cursor.G())
							{
								RKS region = (RKS)transitiveRegions.Q(cursor.RE);
								region.V += step * l;
							}
						}
					}
				}

				// block is cleared for the next run, and its regions are sorted first with
				// RegionOrderComparer and then by V.
				RKS[] blockRegions = (RKS[])block.GE(new RKS[block.Count]);
				block.Clear();
				TLE.Z(blockRegions, regionComparer);
				TLE.Z(blockRegions, valueComparer);
				blocks.M(blockRegions);
			}

			// Reseeding here means every CE discards the results of earlier placements.
			InitFrontiers();
		}

		/// <summary>
		/// Returns a preference from -3 to 3: positive means first ranks before second, and the
		/// magnitude becomes the edge weight. Intervals widened by J alone that do not overlap give
		/// 0. Example: first [0,10] and second [15,20], both with J=2: 12 &lt; 13, so 0.
		/// </summary>
		private int CompareRegions(RKS first, RKS second)
		{
			if (first.F + first.J < second.K - second.J)
			{
				return 0;
			}

			if (first.K - first.J > second.F + second.J)
			{
				return 0;
			}

			// With different types, type 0 always ranks first and type 3 last with strength 3;
			// only the mixed pair of types 1 and 2 reaches the IsClose tests.
			if (second.S() != first.S())
			{
				if (second.S() == 0)
				{
					return -3;
				}

				if (first.S() == 0)
				{
					return 3;
				}

				if (second.S() == 3)
				{
					return 3;
				}

				if (first.S() == 3)
				{
					return -3;
				}

				// Ends count as close when they differ by less than the smaller J. Example: first
				// type 2 [10,30], second type 1 [12,40], both J=5: low ends differ by 2 and are
				// close, high ends by 10 and are not, so 2.
				bool closeLow = IsClose(first.K, first.J, second.K, second.J);
				bool closeHigh = IsClose(first.F, first.J, second.F, second.J);
				if (first.S() == 2)
				{
					if (!closeLow)
					{
						return closeHigh ? -2 : 0;
					}

					if (!closeHigh)
					{
						return 2;
					}

					double lowDelta = System.Math.Abs(first.K - second.K);
					double highDelta = System.Math.Abs(first.F - second.F);
					if (lowDelta == highDelta)
					{
						return 0;
					}

					return lowDelta > highDelta ? -1 : 1;
				}

				if (!closeLow)
				{
					return closeHigh ? 2 : 0;
				}

				if (!closeHigh)
				{
					return -2;
				}

				double lowDistance = System.Math.Abs(first.K - second.K);
				double highDistance = System.Math.Abs(first.F - second.F);
				if (lowDistance == highDistance)
				{
					return 0;
				}

				return lowDistance > highDistance ? 1 : -1;
			}

			// Both regions share a type. Types 0 and 3 use ±2 for nesting and 0 for staggered
			// intervals; types 1 and 2 use ±2 for staggering and ±1 or 0 for nesting; equal low or
			// high ends are settled by the other end.
			switch (second.S())
			{
				// Type 3: an interval enclosing the other ranks first. Example: [0,20] against
				// [5,15] gives 2.
				case 3:
					if (first.K == second.K)
					{
						if (first.F < second.F)
						{
							return -1;
						}

						return first.F != second.F ? 1 : 0;
					}

					if (first.F == second.F)
					{
						return first.K > second.F ? -1 : 1;
					}

					if (first.K < second.K)
					{
						return first.F > second.F ? 2 : 0;
					}

					return first.F < second.F ? -2 : 0;

				// Type 2: when one interval lies lower on both ends it ranks after (-2); when
				// nested, the closeness of ends decides.
				case 2:
					if (first.K == second.K)
					{
						if (first.F > second.F)
						{
							return 1;
						}

						return first.F < second.F ? -1 : 0;
					}

					if (first.F == second.F)
					{
						if (first.K > second.K)
						{
							return 1;
						}

						return first.K < second.K ? -1 : 0;
					}

					if (first.K < second.K && first.F > second.F)
					{
						bool sameLow = IsClose(first.K, first.J, second.K, second.J);
						bool sameHigh = IsClose(first.F, first.J, second.F, second.J);
						if (sameLow && !sameHigh)
						{
							return -1;
						}

						if (sameHigh && !sameLow)
						{
							return 1;
						}

						return 0;
					}

					if (second.K < first.K && second.F > first.F)
					{
						bool sameLow = IsClose(first.K, first.J, second.K, second.J);
						bool sameHigh = IsClose(first.F, first.J, second.F, second.J);
						if (sameLow && !sameHigh)
						{
							return 1;
						}

						if (sameHigh && !sameLow)
						{
							return -1;
						}

						return 0;
					}

					if (first.K < second.K && first.F < second.F)
					{
						return -2;
					}

					if (second.K < first.K && second.F < first.F)
					{
						return 2;
					}

					return 0;

				// Type 1 reverses every sign of the type 2 rules.
				case 1:
					if (first.K == second.K)
					{
						if (first.F > second.F)
						{
							return -1;
						}

						return first.F < second.F ? 1 : 0;
					}

					if (first.F == second.F)
					{
						if (first.K > second.K)
						{
							return -1;
						}

						return first.K < second.K ? 1 : 0;
					}

					if (first.K < second.K && first.F > second.F)
					{
						bool sameLow = IsClose(first.K, first.J, second.K, second.J);
						bool sameHigh = IsClose(first.F, first.J, second.F, second.J);
						if (sameLow && !sameHigh)
						{
							return 1;
						}

						if (sameHigh && !sameLow)
						{
							return -1;
						}

						return 0;
					}

					if (second.K < first.K && second.F > first.F)
					{
						bool sameLow = IsClose(first.K, first.J, second.K, second.J);
						bool sameHigh = IsClose(first.F, first.J, second.F, second.J);
						if (sameLow && !sameHigh)
						{
							return -1;
						}

						if (sameHigh && !sameLow)
						{
							return 1;
						}

						return 0;
					}

					if (first.K < second.K && first.F < second.F)
					{
						return 2;
					}

					if (second.K < first.K && second.F < first.F)
					{
						return -2;
					}

					return 0;

				// Type 0: an interval enclosing the other ranks last. Example: [0,20] against
				// [5,15] gives -2.
				default:
					if (first.K == second.K)
					{
						if (first.F < second.F)
						{
							return 1;
						}

						return first.F != second.F ? -1 : 0;
					}

					if (first.F == second.F)
					{
						return first.K > second.F ? 1 : -1;
					}

					if (first.K < second.K)
					{
						return first.F > second.F ? -2 : 0;
					}

					return first.F < second.F ? 2 : 0;
			}
		}

		/// <summary>
		/// True, if the |t1-t2| &lt; min(l1, l2),
		/// false otherwise.
		/// </summary>
		/// <param name="t1">the lower bound of the first interval</param>
		/// <param name="l1">the length of the first interval</param>
		/// <param name="t2">the lower bound of the second interval</param>
		/// <param name="l2">the length of the second interval</param>
		/// <returns><see langword="true" />,
		/// iff the |t1-t2| &lt; min(l1, l2)</returns>
		private bool IsClose(double t1, double l1, double t2, double l2)
		{
			return System.Math.Abs(t1 - t2) < System.Math.Min(l1, l2);
		}

		/// <summary>
		/// Seeds both frontiers: the border profile's cells bracketed by limit segments out to
		/// minExtent and maxExtent, or just two limit segments when no border is set. lowerFrontier
		/// takes negated levels and slopes so placement against it can use the same upward logic.
		/// </summary>
		private void InitFrontiers()
		{
			lowerFrontier = new MBE();
			if (lowerBorder != null)
			{
				// A limit segment from minExtent covers the gap when the border starts after the
				// leftmost region.
				QU.ZU first = lowerBorder.TE();
				if (lowerBorder.CE(first) > minExtent)
				{
					lowerFrontier.V(new Segment(minExtent, -upperLimit, 0.0D, minSpacing, false));
				}

				for (QU.ZU cell = lowerBorder.TE(); cell != null; cell = lowerBorder.FE(cell))
				{
					double start = lowerBorder.CE(cell);
					// Slope and level are negated together, so the mirrored profile keeps its
					// shape.
					double slope = -lowerBorder.NE(cell);
					double value = lowerBorder.SE(cell);
					double level = -value;
					// An unbounded border cell, marked double.MaxValue, is mapped to the limit
					// level instead.
					if (value == double.MaxValue)
					{
						level = -upperLimit;
					}

					lowerFrontier.I(new Segment(start, level, slope, 0.0D, minSpacing, false));
				}

				// When the border ends before maxExtent, a limit segment covers the rest;
				// otherwise a closing segment at the border's LE takes level -maxPosition.
				QU.ZU last = lowerBorder.RE();
				if (lowerBorder.CE(last) < maxExtent)
				{
					lowerFrontier.I(new Segment(maxExtent, -upperLimit, 0.0D, minSpacing, false));
				}
				else
				{
					lowerFrontier.I(new Segment(lowerBorder.LE(last), -maxPosition, 0.0D, minSpacing, false));
				}
			}
			else
			{
				lowerFrontier.V(new Segment(minExtent, -upperLimit, 0.0D, minSpacing, false));
				lowerFrontier.I(new Segment(maxExtent, -upperLimit, 0.0D, minSpacing, false));
			}

			upperFrontier = new MBE();
			if (upperBorder != null)
			{
				QU.ZU first = upperBorder.TE();
				if (upperBorder.CE(first) > minExtent)
				{
					upperFrontier.V(new Segment(minExtent, lowerLimit, 0.0D, minSpacing, true));
				}

				for (QU.ZU cell = upperBorder.TE(); cell != null; cell = upperBorder.FE(cell))
				{
					double start = upperBorder.CE(cell);
					double slope = upperBorder.NE(cell);
					double value = upperBorder.SE(cell);
					double level = value;
					// For the upper profile, double.MinValue marks an unbounded cell and maps to
					// lowerLimit.
					if (value == double.MinValue)
					{
						level = lowerLimit;
					}

					upperFrontier.I(new Segment(start, level, slope, 0.0D, minSpacing, true));
				}

				QU.ZU last = upperBorder.RE();
				if (upperBorder.CE(last) < maxExtent)
				{
					upperFrontier.I(new Segment(maxExtent, lowerLimit, 0.0D, minSpacing, true));
				}
				else
				{
					upperFrontier.I(new Segment(upperBorder.LE(last), lowerLimit, 0.0D, minSpacing, true));
				}
			}
			else
			{
				upperFrontier.V(new Segment(minExtent, lowerLimit, 0.0D, minSpacing, true));
				upperFrontier.I(new Segment(maxExtent, lowerLimit, 0.0D, minSpacing, true));
			}
		}

		/// <summary>
		/// Turns a frontier into flat steps. Each segment is flattened to its highest level, then
		/// every position gets the segment with the highest top among those whose reach covers it,
		/// carrying enough spacing to keep the farthest reach. The upper flag is not read.
		/// </summary>
		private static MBE NormalizeFrontier(MBE frontier, bool upper)
		{
			if (frontier == null || frontier.G)
			{
				return frontier;
			}

			IES events = new IES();
			Segment last = null;
			for (QEE cell = frontier.LE; cell != null; cell = cell.T())
			{
				Segment segment = Flatten((Segment)cell.K, cell.T());
				if (last == null)
				{
					// The first segment's reach starts HalfWidth + Spacing before it, unless it
					// starts at double.MinValue, which is kept as it is.
					double position = segment.Start == double.MinValue ? segment.Start : (segment.Start - (segment.HalfWidth + segment.Spacing));
					events.M(new FrontierEvent(position, FrontierEvent.Opening, segment));
				}
				else
				{
					// A step down keeps the previous segment's reach past the step, and a step up
					// pulls the new segment's reach before it. Example: last at level 10 with
					// HalfWidth 1 and Spacing 2, next at level 5 starting at 50: last closes at 53
					// and next opens at 50.
					bool descending = segment.Level < last.Level;
					double closing = segment.Start + (descending ? (last.HalfWidth + last.Spacing) : 0.0D);
					events.M(new FrontierEvent(closing, FrontierEvent.Closing, last));
					double opening = segment.Start - (descending ? 0.0D : (segment.HalfWidth + segment.Spacing));
					events.M(new FrontierEvent(opening, FrontierEvent.Opening, segment));
				}

				last = segment;
			}

			// FrontierEvent.CompareTo compares Position only, so openings and closings at one
			// position have no defined relative order.
			PAC.P(events);
			MBE result = new MBE();
			ActiveSet active = new ActiveSet();
			Segment added = null;
			// events cannot be empty, because an empty frontier returned early.
			double current = ((FrontierEvent)events.NS(0)).Position;
			for (HG it = events.HE(); it.I;)
			{
				FrontierEvent frontierEvent = (FrontierEvent)it.Z();
				// The combined segment for the previous position is emitted before the events at
				// the new position change the active set.
				if (current != frontierEvent.Position)
				{
					Segment combined = active.Combine(current);
					// A combined segment equal to the last emitted one in every field but Start
					// and Slope is dropped, so runs of equal steps collapse.
					if (combined != null && (added == null || added.Level != combined.Level || added.Spacing != combined.Spacing || added.HalfWidth != combined.HalfWidth || added.Open != combined.Open || added.Margin != combined.Margin))
					{
						result.M(combined);
						added = combined;
					}

					current = frontierEvent.Position;
				}

				if (frontierEvent.IsOpening())
				{
					active.Add(frontierEvent.Source);
				}
				else
				{
					active.Remove(frontierEvent.Source);
				}
			}

			// The last segment never receives a closing event, so the active set still holds it
			// here.
			Segment tail = active.Combine(current);
			if (tail != null && (added == null || added.Level != tail.Level || added.Spacing != tail.Spacing || added.HalfWidth != tail.HalfWidth || added.Open != tail.Open || added.Margin != tail.Margin))
			{
				result.M(tail);
			}

			return result;
		}

		/// <summary>
		/// A rising segment is replaced by the level it reaches where the next one starts; falling
		/// and flat segments keep their start level, which is already their highest. Example: Start
		/// 10, Level 5, Slope 0.5, next Start 30 gives 5 + 20 × 0.5 = 15.
		/// </summary>
		private static Segment Flatten(Segment segment, QEE next)
		{
			double level;
			if (!(segment.Slope > 0.0D))
			{
				level = segment.Level;
			}
			else if (next == null)
			{
				level = segment.Level;
			}
			else
			{
				Segment following = (Segment)next.K;
				// A next segment at double.MaxValue would make the level infinite, so the start
				// level is kept.
				if (following.Start == double.MaxValue)
				{
					level = segment.Level;
				}
				else if (segment.Slope == 1.0D)
				{
					level = segment.Level + following.Start - segment.Start;
				}
				else
				{
					level = segment.Level + (following.Start - segment.Start) * segment.Slope;
				}
			}

			return new Segment(segment.Start, level, 0.0D, segment.HalfWidth, segment.Spacing, segment.Margin, segment.Open);
		}

		/// <summary>
		/// Walks both normalized frontiers together in Start order and returns factor times the
		/// largest shortfall of the gap between them against the larger spacing, or 0 when there
		/// was no pair.
		/// </summary>
		private double MaxSlopedDistance(double factor)
		{
			QEE upper = NormalizeFrontier(upperFrontier, true).LE;
			QEE lower = NormalizeFrontier(lowerFrontier, false).LE;
			double result = double.MinValue;
			while (upper != null && lower != null)
			{
				Segment top = (Segment)upper.K;
				Segment bottom = (Segment)lower.K;
				double gap;
				if (top.Start < bottom.Start)
				{
					double topLevel = top.Level + (bottom.Start - top.Start) * top.Slope;
					Segment before = (Segment)(lower.R() ?? lower).K;
					double bottomLevel = System.Math.Min(bottom.Level, before.Level + (bottom.Start - before.Start) * before.Slope);
					// Lower levels are negated, so -(level + HalfWidth) is the lower profile's
					// real edge. Example: top level 10, HalfWidth 1 gives edge 11; bottom level
					// -30, HalfWidth 2 gives edge 28; the gap is 17, and with spacing 5 the
					// shortfall is -12.
					gap = -(bottomLevel + bottom.HalfWidth) - (topLevel + top.HalfWidth);
				}
				else
				{
					double bottomLevel = bottom.Level + (top.Start - bottom.Start) * bottom.Slope;
					Segment before = (Segment)(upper.R() ?? upper).K;
					double topLevel = System.Math.Max(top.Level, before.Level + (top.Start - before.Start) * before.Slope);
					gap = -(bottomLevel + bottom.HalfWidth) - (topLevel + top.HalfWidth);
				}

				result = System.Math.Max(result, factor * (System.Math.Max(top.Spacing, bottom.Spacing) - gap));
				// Advances whichever list's next segment starts first, the lower one on ties, and
				// finishes the remaining list once the other is exhausted.
				if (upper.T() != null && lower.T() != null)
				{
					if (((Segment)upper.T().K).Start < ((Segment)lower.T().K).Start)
					{
						upper = upper.T();
					}
					else
					{
						lower = lower.T();
					}
				}
				else if (lower.T() != null)
				{
					lower = lower.T();
				}
				else if (upper.T() != null)
				{
					upper = upper.T();
				}
				else
				{
					break;
				}
			}

			return result != double.MinValue ? result : 0.0D;
		}

		/// <summary>
		/// Same walk as MaxSlopedDistance, but margins count and spacing has a floor of the
		/// argument; returns the negated largest shortfall, so a negative result means the
		/// frontiers come too close.
		/// </summary>
		private double MinFrontierDistance(double spacing)
		{
			QEE upper = NormalizeFrontier(upperFrontier, true).LE;
			QEE lower = NormalizeFrontier(lowerFrontier, false).LE;
			double result = double.MinValue;
			while (upper != null && lower != null)
			{
				Segment top = (Segment)upper.K;
				Segment bottom = (Segment)lower.K;
				double gap = -(bottom.Level + bottom.HalfWidth + bottom.Margin) - (top.Level + top.HalfWidth + top.Margin);
				result = System.Math.Max(result, System.Math.Max(spacing, System.Math.Max(top.Spacing, bottom.Spacing)) - gap);
				if (upper.T() != null && lower.T() != null)
				{
					if (((Segment)upper.T().K).Start < ((Segment)lower.T().K).Start)
					{
						upper = upper.T();
					}
					else
					{
						lower = lower.T();
					}
				}
				else if (lower.T() != null)
				{
					lower = lower.T();
				}
				else if (upper.T() != null)
				{
					upper = upper.T();
				}
				else
				{
					break;
				}
			}

			return -result;
		}

		internal virtual double NE()
		{
			return maxOverflow;
		}

		/// <summary>
		/// Larger of maxOverflow and the frontiers' largest shortfall. When no pair existed,
		/// MinFrontierDistance returns -double.MinValue, which turns back into double.MinValue here
		/// and then into 0 when maxOverflow is also at that value.
		/// </summary>
		public virtual double K(double spacing)
		{
			double result = System.Math.Max(maxOverflow, -MinFrontierDistance(spacing));
			if (result == double.MinValue)
			{
				result = 0.0D;
			}

			return result;
		}

		/// <summary>
		/// Places only the run of type-0 regions at the start of each sorted block onto
		/// upperFrontier; it stops at the first other type.
		/// </summary>
		public virtual void U()
		{
			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				for (int i = 0; i < regions.Length; i++)
				{
					if (regions[i].W != 0)
					{
						break;
					}

					RKS region = regions[i];
					Place(upperFrontier, region);
				}
			}
		}

		/// <summary>
		/// Places the run of type-3 regions at the end of each block onto lowerFrontier, from the
		/// end inwards.
		/// </summary>
		public virtual void F()
		{
			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				for (int i = regions.Length - 1; i >= 0; i--)
				{
					if (regions[i].W != 3)
					{
						break;
					}

					RKS region = regions[i];
					double lower = region.O;
					double upper = region.G;
					double before = region.Z;
					double after = region.Q;
					double extraBefore = region.M;
					double extraAfter = region.D;
					// Mirroring: bounds become -G and -O and both spacing pairs swap ends, so the
					// upward code sees the region from the other side. Example: O=0, G=100 become
					// O=-100, G=0, and a mirrored placement at 30 ends as V=-30 after the negation
					// below.
					region.G = -lower;
					region.O = -upper;
					region.Q = before;
					region.Z = after;
					region.D = extraBefore;
					region.M = extraAfter;
					Place(lowerFrontier, region);
					region.V = -region.V;
					region.O = lower;
					region.G = upper;
					region.Q = after;
					region.Z = before;
					region.D = extraAfter;
					region.M = extraBefore;
				}
			}
		}

		/// <summary>
		/// Places the middle of each block, between the leading type-0 run and the trailing type-3
		/// run that U and F handle: indices up to the critical index go on upperFrontier, the rest
		/// go mirrored on lowerFrontier.
		/// </summary>
		public virtual void K()
		{
			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				int critical = CriticalIndex(regions);
				int i = 0;
				while (i <= critical && regions[i].W == 0)
				{
					i++;
				}

				for (; i <= critical; i++)
				{
					RKS region = regions[i];
					Place(upperFrontier, region);
				}

				int j = regions.Length - 1;
				while (j > critical && regions[j].W == 3)
				{
					j--;
				}

				for (; j > critical; j--)
				{
					RKS region = regions[j];
					double lower = region.O;
					double upper = region.G;
					double before = region.Z;
					double after = region.Q;
					double extraBefore = region.M;
					double extraAfter = region.D;
					region.G = -lower;
					region.O = -upper;
					region.Z = after;
					region.Q = before;
					region.M = extraAfter;
					region.D = extraBefore;
					Place(lowerFrontier, region);
					region.V = -region.V;
					region.O = lower;
					region.G = upper;
					region.Z = before;
					region.Q = after;
					region.M = extraBefore;
					region.D = extraAfter;
				}
			}
		}

		/// <summary>
		/// Returns the index of the critical node, that is, returns the last
		/// index of a node that needs to be moved to the left.
		/// </summary>
		/// <param name="regions">the sorted nodes.</param>
		/// <returns>index of the critical node.</returns>
		private int CriticalIndex(RKS[] regions)
		{
			// Example: types [0,0,1,2,3] give lastLow 1 and firstHigh 4, so the critical index is
			// 1 + 3/2 = 2. Without a type 3 every index goes up; without a type 0 everything
			// before the first type 3 does.
			int lastLow = -1;
			int firstHigh = regions.Length;
			for (int i = 0; i < regions.Length; i++)
			{
				RKS region = regions[i];
				if (region.W == 0)
				{
					lastLow = i;
				}
				else if (region.W == 3 && firstHigh == regions.Length)
				{
					firstHigh = i;
				}
			}

			if (firstHigh == regions.Length)
			{
				return firstHigh - 1;
			}

			if (lastLow < 0)
			{
				return firstHigh - 1;
			}

			int critical = System.Math.Min(regions.Length - 1, lastLow + (firstHigh - lastLow) / 2);
			return critical;
		}

		/// <summary>
		/// Repeats full placement passes with ever smaller spacing and bound scales until no
		/// overflow remains. Each row of steps holds the minimum distance and the lower and upper
		/// offsets for ScaledPass; the rows run from strict to all zero.
		/// </summary>
		internal virtual void H()
		{
			double saved = maxOverflow;
			double[][] steps = new double[5][];
			steps[0] = new double[]{ 3.0D, 10.0D, 15.0D };
			steps[1] = new double[]{ 3.0D, 2.0D, 5.0D };
			steps[2] = new double[]{ 2.0D, 1.0D, 3.0D };
			steps[3] = new double[]{ 0.0D, 1.0D, 1.0D };
			steps[4] = new double[3];
			double distanceScale = 1.0D;
			double lowerScale = 1.0D;
			double upperScale = 1.0D;
			maxOverflow = ScaledPass(distanceScale, lowerScale, upperScale, 0.0D, 0.0D, 0.0D);
			int step = 0;
			// The scales keep halving across rows and are never reset; a row ends when a halving
			// round lowers the overflow by no more than Epsilon. Example: 8 then 5 continues,
			// while 5 then 4.9995 moves on to the next row.
			while (maxOverflow > 0.0D && step < steps.Length)
			{
				double previous = double.MaxValue;
				while (maxOverflow > 0.0D && previous > maxOverflow + Epsilon)
				{
					upperScale /= 2.0D;
					lowerScale /= 2.0D;
					distanceScale /= 2.0D;
					previous = maxOverflow;
					// Placements only raise maxOverflow, so it is reset to the saved value before
					// each pass; otherwise a pass could never report less than the one before it.
					maxOverflow = saved;
					maxOverflow = ScaledPass(distanceScale, lowerScale, upperScale, steps[step][0], steps[step][1], steps[step][2]);
				}

				step++;
			}
		}

		/// <summary>
		/// Runs CE, then places every block like SE while temporarily shrinking spacings and
		/// relaxing bounds, restoring each region's fields after it is placed. Returns the larger
		/// of maxOverflow and the scaled frontier shortfall.
		/// </summary>
		private double ScaledPass(double distanceScale, double lowerScale, double upperScale, double minDistance, double lowerOffset, double upperOffset)
		{
			CE();
			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				int critical = CriticalIndex(regions);
				for (int i = 0; i <= critical; i++)
				{
					RKS region = regions[i];
					double before = region.Z;
					double after = region.Q;
					if (distanceScale != 1.0D)
					{
						// Spacing above minDistance is scaled but never below it. Example: before
						// 10, minDistance 3, scale 0.5 gives 5.
						if (before > minDistance)
						{
							region.Z = System.Math.Max(minDistance, before * distanceScale);
						}

						if (after > minDistance)
						{
							region.Q = System.Math.Max(minDistance, after * distanceScale);
						}
					}

					double upper = region.G;
					double lower = region.O;
					// Only bounds strictly inside U and H are relaxed: G becomes the larger of U
					// plus upperOffset and G times upperScale, and O the larger of H plus
					// lowerOffset and O times lowerScale.
					if (upperScale != 1.0D && upper < region.U)
					{
						region.G = System.Math.Max(region.U + upperOffset, upper * upperScale);
					}

					if (distanceScale != 1.0D && lower > region.H)
					{
						region.O = System.Math.Max(region.H + lowerOffset, lower * lowerScale);
					}

					Place(upperFrontier, region);
					region.Z = before;
					region.Q = after;
					region.G = upper;
					region.O = lower;
				}

				for (int j = regions.Length - 1; j > critical; j--)
				{
					RKS region = regions[j];
					double lower = region.O;
					double upper = region.G;
					// Lower-side regions get the same relaxation, but in mirrored form, with
					// negated bounds and before and after swapped.
					if (lowerScale != 1.0D && lower > region.H)
					{
						region.G = -System.Math.Max(region.H + lowerOffset, lower * lowerScale);
					}
					else
					{
						region.G = -lower;
					}

					if (lowerScale != 1.0D && upper < region.U)
					{
						region.O = -System.Math.Max(region.U + upperOffset, upper * upperScale);
					}
					else
					{
						region.O = -upper;
					}

					double before = region.Z;
					double after = region.Q;
					if (distanceScale != 1.0D && before > minDistance)
					{
						region.Z = after * distanceScale;
					}
					else
					{
						region.Z = after;
					}

					if (distanceScale != 1.0D && after > minDistance)
					{
						region.Q = before * distanceScale;
					}
					else
					{
						region.Q = before;
					}

					Place(lowerFrontier, region);
					region.V = -region.V;
					region.Z = before;
					region.Q = after;
					region.O = lower;
					region.G = upper;
				}

				// Regions left at ±double.MaxValue get stacked positions before the next block.
				AssignMissing(regions);
			}

			return System.Math.Max(maxOverflow, MaxSlopedDistance(distanceScale));
		}

		/// <summary>
		/// Full placement: CE, then per block the indices up to the critical one on upperFrontier
		/// and the rest mirrored on lowerFrontier. Finally maxOverflow also takes the frontier
		/// shortfall at zero spacing.
		/// </summary>
		public virtual void SE()
		{
			CE();
			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				int critical = CriticalIndex(regions);
				for (int i = 0; i <= critical; i++)
				{
					RKS region = regions[i];
					Place(upperFrontier, region);
				}

				for (int j = regions.Length - 1; j > critical; j--)
				{
					RKS region = regions[j];
					double lower = region.O;
					double upper = region.G;
					double before = region.Z;
					double after = region.Q;
					double extraBefore = region.M;
					double extraAfter = region.D;
					region.Z = after;
					region.Q = before;
					region.M = extraAfter;
					region.D = extraBefore;
					region.G = -lower;
					region.O = -upper;
					// Mirroring swaps which end is the low one, so types 1 and 2 trade places for
					// the placement and are restored afterwards. Example: type 1, high end open,
					// is placed as type 2, low end open.
					sbyte type = region.W;
					if (type == 1)
					{
						region.W = 2;
					}
					else if (type == 2)
					{
						region.W = 1;
					}

					Place(lowerFrontier, region);
					region.V = -region.V;
					region.Z = before;
					region.Q = after;
					region.M = extraBefore;
					region.D = extraAfter;
					region.O = lower;
					region.G = upper;
					region.W = type;
				}

				AssignMissing(regions);
			}

			maxOverflow = System.Math.Max(maxOverflow, K(0.0D));
		}

		/// <summary>
		/// Regions at double.MaxValue are stacked above the highest finite V in array order, and
		/// regions at double.MinValue below the lowest finite V from the end; NaN regions are
		/// ignored. When no region is finite, a zero-width dummy at upperBorder.U or lowerBorder.H
		/// is the anchor, so that border must be set.
		/// </summary>
		private void AssignMissing(RKS[] regions)
		{
			RKS lowest = null;
			RKS highest = null;
			bool unresolved = false;
			for (int i = 0; i < regions.Length; i++)
			{
				RKS region = regions[i];
				double value = region.V;
				if (double.IsNaN(value))
				{
					continue;
				}

				if (value < double.MaxValue && region.V > double.MinValue)
				{
					if (lowest == null || lowest.V > region.V)
					{
						lowest = region;
					}

					if (highest == null || highest.V < region.V)
					{
						highest = region;
					}
				}
				else
				{
					unresolved = true;
				}
			}

			if (!unresolved)
			{
				// Nothing to fill when every non-NaN value is finite.
				return;
			}

			if (highest == null)
			{
				highest = new RKS(null, 0.0D, 0.0D, 0.0D, 3, double.MinValue, double.MaxValue, 0.0D, 0.0D, 0.0D, 0.0D, false, 0.0D, 0.0D, 0.0D);
				highest.V = upperBorder.U;
			}

			for (int i = 0; i < regions.Length; i++)
			{
				RKS region = regions[i];
				if (region.V == double.MaxValue)
				{
					// Example: highest V 50, Q 5, I 1 and a region with Z 3, I 2, O 0 and zero
					// extras gives max(0, 50 + 5 + 1 + 2) = 58; the filled region then becomes the
					// anchor for the next one.
					region.V = System.Math.Max(region.O, highest.V + System.Math.Max(highest.Q, region.Z) + highest.I + region.I) + System.Math.Max(highest.D, region.M);
					highest = region;
				}
			}

			if (lowest == null)
			{
				lowest = new RKS(null, 0.0D, 0.0D, 0.0D, 3, double.MinValue, double.MaxValue, 0.0D, 0.0D, 0.0D, 0.0D, false, 0.0D, 0.0D, 0.0D);
				lowest.V = lowerBorder.H;
			}

			for (int j = regions.Length - 1; j >= 0; j--)
			{
				RKS region = regions[j];
				if (region.V == double.MinValue)
				{
					// Mirror of the upward fill: the gap and the extra margins are subtracted, and
					// the result is capped by the region's upper bound G.
					region.V = System.Math.Min(region.G, lowest.V - System.Math.Max(lowest.Z, region.Q) - (lowest.I + region.I)) - System.Math.Max(lowest.M, region.D);
					lowest = region;
				}
			}
		}

		public virtual double F(double position)
		{
			return P(position, 0.0D);
		}

		/// <summary>
		/// Height of upperFrontier at position plus the larger spacing. SegmentAt returns null
		/// beyond the last segment start, so position must lie within the frontier.
		/// </summary>
		public virtual double P(double position, double spacing)
		{
			Segment segment = SegmentAt(upperFrontier, position);
			return segment.Level + System.Math.Max(segment.Spacing, spacing);
		}

		public virtual double I(double position)
		{
			return S(position, 0.0D);
		}

		/// <summary>
		/// Same query on lowerFrontier, negated back to real coordinates.
		/// </summary>
		public virtual double S(double position, double spacing)
		{
			Segment segment = SegmentAt(lowerFrontier, position);
			return -(segment.Level + System.Math.Max(segment.Spacing, spacing));
		}

		public virtual double P(double from, double to, double spacing)
		{
			return MaxInRange(upperFrontier, from, to, spacing);
		}

		public virtual double S(double from, double to, double spacing)
		{
			return -MaxInRange(lowerFrontier, from, to, spacing);
		}

		/// <summary>
		/// Largest level + spacing + margin over the segments that cover [from, to). Returns NaN
		/// when from is at or beyond the last segment start. Example: starts 0, 10 and 20 with
		/// levels 5, 8 and 3, from 12, to 25, spacing 1: the result is max(9, 4) = 9.
		/// </summary>
		private double MaxInRange(MBE frontier, double from, double to, double spacing)
		{
			Segment segment = (Segment)frontier.W;
			QEE cell = frontier.LE.T();
			while (cell != null)
			{
				Segment next = (Segment)cell.K;
				if (next.Start > from)
				{
					break;
				}

				segment = next;
				cell = cell.T();
			}

			if (cell == null)
			{
				return double.NaN;
			}

			double result = segment.Level + System.Math.Max(segment.Spacing, spacing) + segment.Margin;
			while (cell != null)
			{
				Segment current = (Segment)cell.K;
				if (current.Start >= to)
				{
					return result;
				}

				result = System.Math.Max(result, current.Level + System.Math.Max(current.Spacing, spacing) + current.Margin);
				cell = cell.T();
			}

			return result;
		}

		/// <summary>
		/// Returns the segment starting at or before position whose successor starts at or after
		/// it; a position on a boundary matches the earlier segment.
		/// </summary>
		private Segment SegmentAt(MBE frontier, double position)
		{
			Segment segment = (Segment)frontier.W;
			QEE cell = frontier.LE.T();
			while (cell != null)
			{
				Segment next = (Segment)cell.K;
				if (segment.Start <= position && next.Start >= position)
				{
					return segment;
				}

				segment = next;
				cell = cell.T();
			}

			return null;
		}

		/// <summary>
		/// Moves every lower-side result by delta: the border, the V of regions after each block's
		/// critical index (NaN ones excluded), and the negated lowerFrontier levels in the opposite
		/// direction. A zero delta changes nothing.
		/// </summary>
		public virtual void R(double delta)
		{
			if (delta == 0.0D)
			{
				return;
			}

			if (lowerBorder != null)
			{
				lowerBorder.Q(delta);
			}

			for (HG it = blocks.HE(); it.I;)
			{
				RKS[] regions = (RKS[])it.Z();
				int critical = CriticalIndex(regions);
				for (int i = critical + 1; i < regions.Length; i++)
				{
					RKS region = regions[i];
					if (double.IsNaN(region.V))
					{
						continue;
					}

					region.V += delta;
				}
			}

			for (QEE cell = lowerFrontier.LE; cell != null; cell = cell.T())
			{
				Segment segment = (Segment)cell.K;
				segment.Level -= delta;
			}
		}

		/// <summary>
		/// Builds one region per group that spans all members from the smallest K to the largest F,
		/// with width twice the largest half width, bounds intersected and spacings maximised. It
		/// replaces the group's previous region in regionList, so repeated CE calls do not
		/// duplicate it.
		/// </summary>
		private void CreateGroupRegions()
		{
			for (int i = groupList.Count - 1; i >= 0; i--)
			{
				double min = double.MaxValue;
				double max = double.MinValue;
				double lower = double.MinValue;
				double upper = double.MaxValue;
				bool minOpen = true;
				bool maxOpen = true;
				MBE group = (MBE)groupList.NS(i);
				double before = 0.0D;
				double after = 0.0D;
				double extraBefore = 0.0D;
				double extraAfter = 0.0D;
				double halfWidth = 0.0D;
				for (QEE cell = group.LE; cell != null; cell = cell.T())
				{
					RKS region = (RKS)cell.K;
					halfWidth = System.Math.Max(halfWidth, region.I);
					if (region.EE)
					{
						// Diagonal members pull the bounds inward by SE/√2 and raise the extra
						// margins to at least that inset; SE 20 gives about 14.14.
						double inset = region.SE / Sqrt2;
						if (region.O > double.MinValue)
						{
							lower = System.Math.Max(lower, region.O + inset);
						}

						if (region.G < double.MaxValue)
						{
							upper = System.Math.Min(upper, region.G - inset);
						}

						after = System.Math.Max(after, region.Q);
						before = System.Math.Max(before, region.Z);
						extraAfter = System.Math.Max(extraAfter, System.Math.Max(region.D, inset));
						extraBefore = System.Math.Max(extraBefore, System.Math.Max(region.M, inset));
					}
					else
					{
						lower = System.Math.Max(lower, region.O);
						upper = System.Math.Min(upper, region.G);
						after = System.Math.Max(after, region.Q);
						before = System.Math.Max(before, region.Z);
						extraAfter = System.Math.Max(extraAfter, region.D);
						extraBefore = System.Math.Max(extraBefore, region.M);
					}

					// Each end's openness comes from the member that supplies that end: low open
					// for types 2 and 0, high open for types 1 and 0.
					if (region.K < min)
					{
						min = region.K;
						sbyte type = region.S();
						minOpen = type == 2 || type == 0;
					}

					if (region.F > max)
					{
						max = region.F;
						sbyte type = region.S();
						maxOpen = type == 1 || type == 0;
					}

					// Member keys become visible to K(key) only from here on.
					registeredKeys.M(region.R);
				}

				// Unbounded bounds are passed here and overwritten right after with the
				// intersected ones.
				RKS groupRegion = RKS.S(group, halfWidth * 2.0D, min, minOpen, max, maxOpen, double.MinValue, double.MaxValue, before, after, extraBefore, extraAfter, false, 0.0D);
				groupRegion.O = lower;
				groupRegion.G = upper;
				RKS previousGroupRegion = (RKS)regionMap.M(group);
				if (previousGroupRegion != null)
				{
					regionList.Remove(previousGroupRegion);
				}
				regionMap.D(group, groupRegion);
				regionList.M(groupRegion);
			}
		}

		public virtual bool R()
		{
			return maxPosition > 0.0D;
		}

		/// <summary>
		/// Resolves a member key to its group's region; Lookup throws for unknown keys, and a
		/// member key fails until CE has built its group's region.
		/// </summary>
		public virtual double R(object key)
		{
			double value = Lookup(key).V;
			if (double.IsNaN(value))
			{
				return defaultValue;
			}

			return value;
		}

		public virtual double P(object key)
		{
			return Lookup(key).K;
		}

		public virtual double V(object key)
		{
			return Lookup(key).F;
		}

		/// <summary>
		/// Passes the group's member list as the key, because that list is how CreateGroupRegions
		/// registered the group's region.
		/// </summary>
		public virtual double T(object group)
		{
			return R(groupMap.M(group));
		}

		/// <summary>
		/// Skipped regions get V = NaN, which AssignMissing, R(delta) and R(key) treat as unplaced.
		/// Example with I=0.5 and length 0.3: type 3 counts 1.3 and is placed, type 1 counts 0.3
		/// and is skipped.
		/// </summary>
		private void Place(MBE frontier, RKS region)
		{
			if (skipSmallRegions)
			{
				double margin = ((region.W == 3 || region.W == 0) ? (region.I * 2.0D) : 0.0D);
				if (System.Math.Abs(region.F - region.K) + margin < minRegionSize)
				{
					region.V = double.NaN;
					return;
				}
			}

			if (region.EE)
			{
				PlaceSloped(frontier, region);
			}
			else
			{
				PlaceOrthogonal(frontier, region);
			}
		}

		/// <summary>
		/// Lifts the region above every frontier segment within its reach and replaces the segments
		/// under [K, F] with one flat segment at the result. After F it restores the level of the
		/// last covered segment.
		/// </summary>
		private void PlaceOrthogonal(MBE frontier, RKS region)
		{
			sbyte type = region.S();
			// These two segments only carry the openness of each end for comparison; lowSegment
			// also reserves the frontier slot whose value is replaced at the end.
			Segment lowSegment = new Segment(region.K, 0.0D, 0.0D, region.I, region.Q, region.D, type == 0 || type == 2);
			Segment highSegment = new Segment(region.F, 0.0D, 0.0D, region.I, region.Q, region.D, type == 1 || type == 0);
			QEE cell = frontier.LE;
			Segment segment = (Segment)cell.K;
			Segment previous = segment;
			double spacing = System.Math.Max(region.Z, segment.Spacing);
			// Initial height comes from the first frontier segment and is never below O - I, so
			// the final position is at least O + M. Example: level 10, HalfWidth 1, spacing 4
			// gives 15, and adding I=2 gives V=17.
			double position = segment.Level + segment.HalfWidth + spacing + segment.Margin;
			position = System.Math.Max(position, region.O - region.I);
			// Skips segments that end before the region's reach begins; position is not raised by
			// them.
			while (region.K - region.I - spacing > segment.Start + segment.HalfWidth)
			{
				previous = segment;
				cell = cell.T();
				segment = (Segment)cell.K;
				spacing = System.Math.Max(region.Z, segment.Spacing);
			}

			// Before K, a segment counts only when its openness differs from the region's low end;
			// it then also brings in the segment before it.
			while (cell != null && region.K > segment.Start)
			{
				if (lowSegment.Open != segment.Open)
				{
					if (cell.R() != null)
					{
						Segment before = (Segment)cell.R().K;
						position = System.Math.Max(position, before.Level + before.HalfWidth + before.Margin + System.Math.Max(region.Z, before.Spacing));
					}

					position = System.Math.Max(position, segment.Level + segment.HalfWidth + segment.Margin + System.Math.Max(segment.Spacing, region.Z));
				}

				previous = segment;
				cell = cell.T();
				segment = (Segment)cell.K;
			}

			// The segment the low end lands on always counts.
			position = System.Math.Max(position, previous.Level + previous.HalfWidth + previous.Margin + System.Math.Max(previous.Spacing, region.Z));
			QEE inserted = frontier.J(lowSegment, cell);
			// Segments starting within [K, F] raise the position and are removed; previous ends as
			// the last one removed, whose level resumes after F.
			while (region.F >= segment.Start)
			{
				previous = segment;
				position = System.Math.Max(segment.Level + segment.HalfWidth + segment.Margin + System.Math.Max(segment.Spacing, region.Z), position);
				frontier.ME(cell);
				cell = cell.T();
				if (cell == null)
				{
					break;
				}

				segment = (Segment)cell.K;
			}

			spacing = System.Math.Max(region.Z, segment.Spacing);
			// After F, segments within reach count only when their openness differs from the
			// region's high end.
			while (cell != null && region.F + region.I + spacing > segment.Start - segment.HalfWidth)
			{
				if (highSegment.Open != segment.Open)
				{
					position = System.Math.Max(segment.Level + segment.HalfWidth + spacing + segment.Margin, position);
				}

				cell = cell.T();
				if (cell == null)
				{
					break;
				}

				segment = (Segment)cell.K;
				spacing = System.Math.Max(region.Z, segment.Spacing);
			}

			// A segment starting less than tolerance before K with differing openness also brings
			// in the one before it.
			if (inserted.R() != null)
			{
				Segment before = (Segment)inserted.R().K;
				if (before.Start + tolerance > region.K && before.Open != lowSegment.Open && inserted.R().R() != null)
				{
					before = (Segment)inserted.R().R().K;
					position = System.Math.Max(position, before.Level + before.HalfWidth + before.Margin + System.Math.Max(before.Spacing, region.Z));
				}
			}

			if (inserted.T() != null)
			{
				Segment after = (Segment)inserted.T().K;
				if (after.Start - tolerance < region.F && after.Open != highSegment.Open)
				{
					position = System.Math.Max(position, after.Level + after.HalfWidth + after.Margin + System.Math.Max(after.Spacing, region.Z));
				}
			}

			// The region's top, not its centre, becomes the frontier level, and its after spacing
			// and extra margin travel with it.
			position += region.I + region.M;
			inserted.K = new Segment(region.K, position, 0.0D, region.I, region.Q, region.D, region.W == 2 || region.W == 0);
			frontier.O(new Segment(region.F, previous.Level, 0.0D, previous.HalfWidth, previous.Spacing, previous.Margin, region.W == 0 || region.W == 1), inserted);
			region.V = position;
			maxOverflow = System.Math.Max(maxOverflow, position - region.G);
			maxPosition = System.Math.Max(maxPosition, position);
		}

		/// <summary>
		/// Sloped regions are placed as tilted shapes: type 1 by PlaceRising, type 2 by
		/// PlaceFalling, types 0 and 3 by PlaceSymmetric. Each returns the height checked against
		/// G.
		/// </summary>
		private void PlaceSloped(MBE frontier, RKS region)
		{
			double position;
			sbyte type = region.S();
			if (type == 1)
			{
				position = PlaceRising(frontier, region);
			}
			else if (type == 2)
			{
				position = PlaceFalling(frontier, region);
			}
			else
			{
				position = PlaceSymmetric(frontier, region);
			}

			maxOverflow = System.Math.Max(maxOverflow, position - region.G);
			maxPosition = System.Math.Max(maxPosition, position);
		}

		/// <summary>
		/// Height the region needs above a segment at x, following the segment's slope, floored at
		/// O, plus the extra margin M. Example: level 10, HalfWidth 1, spacing max(2, 3)=3, I 2,
		/// slope 0.5 at 4 past Start, O 0, M 1 gives 19.
		/// </summary>
		private static double DistanceAt(Segment segment, double position, RKS region)
		{
			return System.Math.Max(region.O, segment.Level + segment.HalfWidth + System.Math.Max(segment.Spacing, region.Z) + region.I + (position - segment.Start) * segment.Slope + segment.Margin) + region.M;
		}

		/// <summary>
		/// DistanceAt evaluated at the segment's own start, so the slope does not count.
		/// </summary>
		private static double Distance(Segment segment, RKS region)
		{
			return System.Math.Max(region.O, segment.Level + segment.HalfWidth + System.Math.Max(segment.Spacing, region.Z) + region.I + segment.Margin) + region.M;
		}

		/// <summary>
		/// Places a trapezoid: it rises with slope 1 over the inset, stays flat, then falls with
		/// slope -1. The three phases lift startLevel, peakLevel and endLevel as needed, each lift
		/// carrying through the connected parts. Sets V to the plateau level and CE and NE to its
		/// ends.
		/// </summary>
		private double PlaceSymmetric(MBE frontier, RKS region)
		{
			QEE cell = frontier.LE;
			Segment segment = (Segment)cell.K;
			Segment previous = segment;
			while (region.K - region.I - System.Math.Max(region.Z, segment.Spacing) > segment.Start + segment.HalfWidth)
			{
				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double bound = region.O;
			while (cell != null && region.K > segment.Start)
			{
				// Only closed segments under the low end raise the bound here.
				if (!segment.Open)
				{
					if (previous != null)
					{
						bound = System.Math.Max(bound, Distance(previous, region));
					}

					bound = System.Math.Max(bound, Distance(segment, region));
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double inset = region.SE / Sqrt2;
			double width = region.F - region.K;
			// Narrow regions get an inset of 35% of their width. Example: SE 20 gives about 14.14;
			// width 30 is at most 42.4, so the inset becomes 10.5.
			if (width <= inset * 3.0D)
			{
				inset = width * 0.35;
			}

			double start = region.K;
			double end = region.F;
			double peakStart = start + inset;
			double peakEnd = end - inset;
			double riseSlope = 1.0D;
			double fallSlope = -1.0D;
			double rise = (peakStart - start) * riseSlope;
			double startLevel = System.Math.Max(bound, DistanceAt(previous, start, region));
			while (cell != null && segment.Start < peakStart)
			{
				double position = segment.Start;
				double required = System.Math.Max(DistanceAt(previous, position, region), Distance(segment, region));
				// Compares the need at the segment's start against the rising edge there and lifts
				// the edge to pass through it when higher.
				if (required > startLevel + (segment.Start - start) * riseSlope)
				{
					startLevel = required - (position - start) * riseSlope;
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double atPeakStart = DistanceAt(previous, peakStart, region);
			if (atPeakStart > startLevel + rise)
			{
				startLevel = atPeakStart - rise;
			}

			double peakLevel = startLevel + rise;
			while (cell != null && segment.Start < peakEnd)
			{
				double position = segment.Start;
				double required = System.Math.Max(DistanceAt(previous, position, region), Distance(segment, region));
				if (required > peakLevel)
				{
					peakLevel = required;
					startLevel = peakLevel - rise;
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double atPeakEnd = DistanceAt(previous, peakEnd, region);
			if (atPeakEnd > peakLevel)
			{
				peakLevel = atPeakEnd;
				startLevel = peakLevel - rise;
			}

			double endLevel = peakLevel;
			while (cell != null && segment.Start < end)
			{
				double position = segment.Start;
				double required = System.Math.Max(DistanceAt(previous, position, region), Distance(segment, region));
				if (required > endLevel + (position - peakEnd) * fallSlope)
				{
					endLevel = required - (position - peakEnd) * fallSlope;
					peakLevel = endLevel;
					startLevel = peakLevel - rise;
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double atEnd = DistanceAt(previous, end, region);
			if (atEnd > endLevel + (end - peakEnd) * fallSlope)
			{
				endLevel = atEnd - (end - peakEnd) * fallSlope;
				peakLevel = endLevel;
				startLevel = peakLevel - rise;
			}

			// After the end, closed segments within reach can still lift the falling edge.
			while (cell != null && region.F + region.I + System.Math.Max(region.Z, segment.Spacing) > segment.Start - segment.HalfWidth)
			{
				double position = segment.Start;
				if (!segment.Open)
				{
					double required = Distance(segment, region);
					if (required > endLevel + (position - peakEnd) * fallSlope)
					{
						endLevel = required - (position - peakEnd) * fallSlope;
						peakLevel = endLevel;
						startLevel = peakLevel - rise;
					}
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			MBE shape = new MBE();
			shape.M(new Segment(start, startLevel, riseSlope, region.I, region.Q, region.D, true));
			shape.M(new Segment(peakStart, peakLevel, 0.0D, region.I, region.Q, region.D, true));
			shape.M(new Segment(peakEnd, endLevel, fallSlope, region.I, region.Q, region.D, true));
			// A terminator at the end with level double.MinValue; Merge either drops it or
			// rewrites it to the level of the frontier segment it lands on.
			shape.M(new Segment(end, double.MinValue, 0.0D, 0.0D, 0.0D, true));
			Merge(frontier, shape);
			CheckSorted(frontier);
			region.CE = peakStart;
			region.NE = peakEnd;
			region.V = peakLevel;
			return peakLevel + region.I;
		}

		/// <summary>
		/// For type 1: the shape is highest at the closed low end, falls with slope -1 to a
		/// plateau, then falls again towards F. Regions too narrow for an inset collapse to one
		/// slope-1 falling segment. Returns the start height plus I.
		/// </summary>
		private double PlaceRising(MBE frontier, RKS region)
		{
			QEE cell = frontier.LE;
			Segment segment = (Segment)cell.K;
			Segment previous = segment;
			while (region.K - region.I - System.Math.Max(region.Z, segment.Spacing) > segment.Start + segment.HalfWidth)
			{
				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double bound = region.O;
			while (cell != null && region.K > segment.Start)
			{
				// Only open segments under the low end raise the bound here.
				if (segment.Open)
				{
					if (previous.Open && previous != segment)
					{
						bound = System.Math.Max(bound, Distance(previous, region));
					}

					bound = System.Math.Max(bound, Distance(segment, region));
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double inset = region.SE / Sqrt2;
			double start = region.K;
			double level = System.Math.Max(bound, DistanceAt(previous, start, region));
			double limit = start + inset;
			bool limitReached = false;
			double end = start;
			double endLevel = level;
			double top = region.O;
			DBE ranges = new IES();
			while (cell != null && region.F >= segment.Start)
			{
				double position = segment.Start;
				double required = System.Math.Max(DistanceAt(previous, position, region), Distance(segment, region));
				// Past start + inset the start height must also clear the frontier at that point
				// by one inset.
				if (!limitReached && segment.Start >= limit)
				{
					level = System.Math.Max(level, DistanceAt(previous, limit, region) + inset);
					limitReached = true;
				}

				// A need above the falling line moves the line up; before the limit it lifts the
				// start, after it only the plateau target top.
				if (required > endLevel - (position - end))
				{
					endLevel = required + (position - end);
					if (limitReached)
					{
						top = System.Math.Max(top, required);
					}
					else
					{
						level = endLevel;
					}
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}

				// Frontier segments sloping down no steeper than -1 are recorded so that
				// MaxViolation can test the shape's corners against them.
				if (previous.Slope < 0.0D && previous.Slope >= -1.0D)
				{
					double rangeEnd = segment != null ? segment.Start : double.MaxValue;
					ranges.M(new SlopeRange(previous, rangeEnd));
				}
			}

			double frontierEnd = DistanceAt(previous, region.F, region);
			while (cell != null && region.F + region.I + System.Math.Max(region.Z, segment.Spacing) > segment.Start - segment.HalfWidth + Epsilon)
			{
				double position = segment.Start;
				if (!limitReached && position >= limit)
				{
					level = System.Math.Max(level, DistanceAt(previous, limit, region) + inset);
					limitReached = true;
				}

				if (!segment.Open)
				{
					double required = Distance(segment, region);
					if (required > endLevel - (position - end))
					{
						endLevel = required + (position - end);
						if (limitReached)
						{
							top = System.Math.Max(top, required);
						}
						else
						{
							level = endLevel;
						}
					}
				}

				previous = segment;
				cell = cell.T();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double width = region.F - region.K;
			// The foot at F is never lower than the frontier there. Example of the collapsed
			// shape: width 30, inset 14.14, baseLevel 10 gives one segment from 40 down to 10, V
			// 25 and CE = NE = K + 15.
			double baseLevel = System.Math.Max(endLevel - width, frontierEnd);
			MBE shape = new MBE();
			bool collapsed = width <= inset * 3.0D;
			if (!collapsed)
			{
				if (!limitReached)
				{
					top = System.Math.Max(baseLevel + inset, DistanceAt(previous, limit, region));
				}

				endLevel = System.Math.Max(baseLevel + inset, top);
				end = region.F - (endLevel - baseLevel);
				double peakLevel = endLevel;
				double slack = level - peakLevel;
				double plateauStart;
				// If the start already stands at least one inset above the plateau, the first
				// slope runs that long; otherwise it is widened to one inset and the start is
				// raised to match.
				if (slack >= inset)
				{
					plateauStart = start + slack;
				}
				else
				{
					plateauStart = start + inset;
					level = peakLevel + inset;
				}

				// Collapses when the plateau would be shorter than one inset.
				collapsed = end - plateauStart < inset;
				if (!collapsed)
				{
					double[] positions = new double[]{ start, plateauStart, end, region.F };
					double[] levels = new double[]{ level, peakLevel, endLevel, baseLevel };
					// Every part except baseLevel is raised by the largest shortfall of a corner
					// against a recorded segment.
					double violation = MaxViolation(ranges, positions, levels, region);
					if (violation > 0.0D)
					{
						level += violation;
						peakLevel += violation;
						endLevel += violation;
					}

					shape.M(new Segment(start, level, -1.0D, region.I, region.Q, region.D, false));
					shape.M(new Segment(plateauStart, peakLevel, 0.0D, region.I, region.Q, region.D, true));
					shape.M(new Segment(end, endLevel, -1.0D, region.I, region.Q, region.D, true));
					region.V = peakLevel;
					region.CE = plateauStart;
					region.NE = end;
				}
			}

			if (collapsed)
			{
				shape.M(new Segment(region.K, baseLevel + width, -1.0D, region.I, region.Q, region.D, false));
				region.V = baseLevel + width * 0.5;
				region.CE = region.K + width * 0.5;
				region.NE = region.CE;
			}

			shape.M(new Segment(region.F, double.MinValue, 0.0D, 0.0D, 0.0D, true));
			Merge(frontier, shape);
			CheckSorted(frontier);
			// CE - K is the length of the first slope, so this is the start height plus I.
			return region.V + region.CE - region.K + region.I;
		}

		/// <summary>
		/// Mirror of PlaceRising for type 2: it walks the frontier backwards from its last cell.
		/// The shape rises with slope 1 from K to a plateau and rises again to its highest point at
		/// the closed high end. Returns the end height plus I.
		/// </summary>
		private double PlaceFalling(MBE frontier, RKS region)
		{
			QEE cell = frontier.TE;
			Segment segment = (Segment)cell.K;
			Segment previous = segment;
			while (region.F + region.I + System.Math.Max(region.Z, segment.Spacing) < segment.Start + segment.HalfWidth)
			{
				previous = segment;
				cell = cell.R();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double bound = region.O;
			while (cell != null && region.F < segment.Start)
			{
				if (segment.Open)
				{
					if (previous.Open && previous != segment)
					{
						bound = System.Math.Max(bound, Distance(previous, region));
					}

					bound = System.Math.Max(bound, Distance(segment, region));
				}

				previous = segment;
				cell = cell.R();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double inset = region.SE / Sqrt2;
			double end = region.F;
			double level = System.Math.Max(bound, DistanceAt(segment, end, region));
			double limit = end - inset;
			bool limitReached = false;
			double start = region.K;
			double reference = end;
			double referenceLevel = level;
			double top = region.O;
			IES ranges = new IES();
			while (cell != null && region.K <= previous.Start)
			{
				double position = previous.Start;
				double required = System.Math.Max(Distance(previous, region), DistanceAt(segment, position, region));
				// Here segments sloping up less steeply than 1 are recorded for MaxViolation.
				if (segment.Slope > 0.0D && segment.Slope < 1.0D)
				{
					ranges.M(new SlopeRange(segment, previous.Start));
				}

				if (required > referenceLevel - (reference - position))
				{
					referenceLevel = required + (reference - position);
					if (limitReached)
					{
						top = System.Math.Max(top, required);
					}
					else
					{
						level = referenceLevel;
					}
				}

				if (!limitReached && segment.Start < limit)
				{
					level = System.Math.Max(level, DistanceAt(segment, limit, region) + inset);
					limitReached = true;
				}

				previous = segment;
				cell = cell.R();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double frontierStart = DistanceAt(previous, region.K, region);
			while (cell != null && region.K - region.I - System.Math.Max(region.Z, segment.Spacing) < previous.Start + previous.HalfWidth - Epsilon)
			{
				double position = previous.Start;
				if (!segment.Open)
				{
					double required = Distance(previous, region);
					if (required > referenceLevel - (reference - position))
					{
						referenceLevel = required + (reference - position);
						if (limitReached)
						{
							top = System.Math.Max(top, required);
						}
						else
						{
							level = referenceLevel;
						}
					}
				}

				if (!limitReached && segment.Start < limit)
				{
					level = System.Math.Max(level, DistanceAt(segment, limit, region) + inset);
					limitReached = true;
				}

				previous = segment;
				cell = cell.R();
				if (cell != null)
				{
					segment = (Segment)cell.K;
				}
			}

			double width = region.F - region.K;
			double baseLevel = System.Math.Max(referenceLevel - width, frontierStart);
			MBE shape = new MBE();
			bool collapsed = width <= inset * 3.0D;
			if (!collapsed)
			{
				if (!limitReached)
				{
					top = System.Math.Max(baseLevel + inset, DistanceAt(previous, limit, region));
				}

				double peakLevel = System.Math.Max(baseLevel + inset, top);
				double plateauStart = start + (peakLevel - baseLevel);
				double endLevel = peakLevel;
				double slack = level - endLevel;
				double plateauEnd;
				if (slack >= inset)
				{
					plateauEnd = end - slack;
				}
				else
				{
					plateauEnd = end - inset;
					level = endLevel + inset;
				}

				collapsed = plateauEnd - plateauStart < inset;
				if (!collapsed)
				{
					double[] positions = new double[]{ start, plateauStart, plateauEnd, end };
					double[] levels = new double[]{ baseLevel, peakLevel, endLevel, level };
					double violation = MaxViolation(ranges, positions, levels, region);
					if (violation > 0.0D)
					{
						baseLevel += violation;
						peakLevel += violation;
						endLevel += violation;
					}

					shape.M(new Segment(start, baseLevel, 1.0D, region.I, region.Q, region.D, true));
					shape.M(new Segment(plateauStart, peakLevel, 0.0D, region.I, region.Q, region.D, true));
					shape.M(new Segment(plateauEnd, endLevel, 1.0D, region.I, region.Q, region.D, true));
					region.V = peakLevel;
					region.CE = plateauStart;
					region.NE = plateauEnd;
				}
			}

			if (collapsed)
			{
				shape.M(new Segment(start, baseLevel, 1.0D, region.I, region.Q, region.D, true));
				region.V = baseLevel + width * 0.5;
				region.CE = start + width * 0.5;
				region.NE = region.CE;
			}

			// Terminator at F, handled by Merge as in PlaceSymmetric.
			shape.M(new Segment(region.F, double.MinValue, 0.0D, 0.0D, 0.0D, false));
			Merge(frontier, shape);
			CheckSorted(frontier);
			// F - NE is the length of the last slope, so this is the end height plus I.
			return region.V + region.F - region.NE + region.I;
		}

		/// <summary>
		/// Largest amount by which any shape corner inside a recorded range lies below the height
		/// that range's segment requires; 0 when no range was recorded or all corners clear.
		/// </summary>
		private double MaxViolation(DBE ranges, double[] positions, double[] levels, RKS region)
		{
			if (ranges == null || ranges.G)
			{
				return 0.0D;
			}

			double result = 0.0D;
			for (HG it = ranges.HE(); it.I;)
			{
				SlopeRange range = (SlopeRange)it.Z();
				for (int i = 0; i < positions.Length; i++)
				{
					double position = positions[i];
					if (!range.Contains(position))
					{
						continue;
					}

					double required = DistanceAt(range.GetSegment(), position, region);
					result = System.Math.Max(result, required - levels[i]);
				}
			}

			return result;
		}

		/// <summary>
		/// Splices the shape into the frontier before the first cell at or after the shape's start,
		/// removes frontier cells starting before the terminator, and resolves the terminator.
		/// Example: covered segment at 0 with level 5, slope 0.5 and terminator at 60 gives
		/// terminator level 35.
		/// </summary>
		private static void Merge(MBE frontier, MBE shape)
		{
			if (frontier.G)
			{
				// An empty frontier, or one that ends before the shape starts, simply takes the
				// shape's cells appended.
				frontier.BS(shape);
				return;
			}

			if (shape.G)
			{
				return;
			}

			QEE cell = frontier.LE;
			QEE inserted = shape.LE;
			Segment covered = null;
			while (cell != null && PositionOf(cell) < PositionOf(inserted))
			{
				covered = (Segment)cell.K;
				cell = cell.T();
			}

			if (cell == null)
			{
				frontier.BS(shape);
				return;
			}

			QEE last = shape.TE;
			while (inserted != null)
			{
				QEE next = inserted.T();
				// frontier.H moves each shape cell in front of cell.
				frontier.H(inserted, cell);
				inserted = next;
			}

			Segment lastSegment = (Segment)last.K;
			while (cell != null && PositionOf(cell) < lastSegment.Start)
			{
				covered = (Segment)frontier.ME(cell);
				cell = cell.T();
			}

			// With nothing covered, or no frontier left after the shape, the terminator keeps its
			// double.MinValue level.
			if (covered == null || cell == null)
			{
				return;
			}

			// A frontier segment already starts exactly at the terminator, so the terminator is
			// removed.
			if (PositionOf(cell) == lastSegment.Start)
			{
				frontier.ME(last);
				return;
			}

			double level = covered.Level + (lastSegment.Start - covered.Start) * covered.Slope;
			last.K = new Segment(lastSegment.Start, level, covered.Slope, covered.HalfWidth, covered.Spacing, covered.Margin, lastSegment.Open);
		}

		private static double PositionOf(QEE cell)
		{
			return ((Segment)cell.K).Start;
		}

		/// <summary>
		/// Enforces the frontier invariant that segment starts never decrease and no cell is empty;
		/// any placement that breaks it throws.
		/// </summary>
		private void CheckSorted(MBE frontier)
		{
			double last = double.MinValue;
			QEE cell = frontier.LE;
			while (cell != null)
			{
				if (cell.K == null)
				{
					throw new InvalidOperationException("Cell.getInfo = null: " + cell);
				}

				Segment segment = (Segment)cell.K;
				if (segment.Start < last)
				{
					throw new InvalidOperationException("Wrong sorting of frontier!");
				}

				last = segment.Start;
				cell = cell.T();
			}
		}

		/// <summary>
		/// Direct region first, then the region of the member's group; ArgumentException when
		/// neither applies.
		/// </summary>
		private RKS Lookup(object key)
		{
			RKS region = (RKS)regionMap.M(key);
			if (region != null)
			{
				return region;
			}

			object group = itemGroups.M(key);
			if (group == null)
			{
				throw new ArgumentException("No such key registered!");
			}

			return (RKS)regionMap.M(group);
		}

		/// <summary>
		/// Getters and setters for skipSmallRegions and minRegionSize.
		/// </summary>
		public virtual bool I()
		{
			return skipSmallRegions;
		}

		public virtual void S(bool value)
		{
			skipSmallRegions = value;
		}

		public virtual double O()
		{
			return minRegionSize;
		}

		public virtual void L(double value)
		{
			minRegionSize = value;
		}

		//----
		//---- INNER CLASSES
		//----

		private sealed class ValueComparer : IComparer
		{
			/// <summary>
			/// Orders regions by V through TLE.I; the same reference counts as equal without
			/// reading V.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				if (o1 == o2)
				{
					return 0;
				}

				RKS first = (RKS)o1;
				RKS second = (RKS)o2;
				return TLE.I(first.V, second.V);
			}
		}

		private sealed class EventComparer : IComparer
		{
			public int Compare(object o1, object o2)
			{
				return TLE.I(((Event)o1).Position, ((Event)o2).Position);
			}
		}

		/// <summary>
		/// Sweep event of CE: one start and one end per region, at the ends of its widened span.
		/// </summary>
		private sealed class Event
		{
			internal RKS Region;
			internal double Position;
			internal bool IsStart;
		}

		/// <summary>
		/// Reach boundary of a frontier segment in NormalizeFrontier; order depends on Position
		/// alone.
		/// </summary>
		private class FrontierEvent : IComparable
		{
			internal const sbyte Opening = 0;
			internal const sbyte Closing = 1;
			internal double Position;
			private sbyte kind;
			internal Segment Source;

			internal FrontierEvent(double position, sbyte kind, Segment source)
			{
				this.Position = position;
				this.kind = kind;
				Source = source;
			}

			internal virtual bool IsOpening()
			{
				return kind == Opening;
			}

			public virtual int CompareTo(object o)
			{
				FrontierEvent other = (FrontierEvent)o;
				if (Position < other.Position)
				{
					return -1;
				}

				if (Position > other.Position)
				{
					return 1;
				}

				return 0;
			}
		}

		/// <summary>
		/// Segments whose reach covers the current sweep position in NormalizeFrontier.
		/// </summary>
		private class ActiveSet
		{
			private IES segments;

			internal ActiveSet()
			{
				segments = new IES();
			}

			internal virtual void Add(Segment segment)
			{
				segments.M(segment);
			}

			internal virtual void Remove(Segment segment)
			{
				segments.Remove(segment);
			}

			/// <summary>
			/// Returns null when empty. Otherwise it takes the segment with the highest top, the
			/// first one on ties, and sets its spacing so that top plus spacing reaches the
			/// farthest reach. Example: tops 11 and 9 with reaches 13 and 15 give the first segment
			/// spacing 4.
			/// </summary>
			internal virtual Segment Combine(double position)
			{
				double maxReach = double.MinValue;
				Segment highest = null;
				double highestLevel = double.MinValue;
				for (HG it = segments.HE(); it.I;)
				{
					Segment segment = (Segment)it.Z();
					double level = segment.Level + segment.HalfWidth;
					if (highest == null || level > highestLevel)
					{
						highest = segment;
						highestLevel = level;
					}

					maxReach = System.Math.Max(maxReach, level + segment.Spacing);
				}

				if (highest == null)
				{
					return null;
				}

				double spacing = maxReach - highestLevel;
				return new Segment(position, highest.Level, highest.Slope, highest.HalfWidth, spacing, highest.Margin, highest.Open);
			}
		}

		/// <summary>
		/// Frontier segment recorded by PlaceRising or PlaceFalling with the position where it
		/// ends; Contains includes both ends.
		/// </summary>
		private class SlopeRange
		{
			private readonly Segment segment;
			private readonly double end;

			internal SlopeRange(Segment segment, double end)
			{
				this.segment = segment;
				this.end = end;
			}

			internal virtual Segment GetSegment()
			{
				return segment;
			}

			internal virtual bool Contains(double position)
			{
				return segment.Start <= position && end >= position;
			}
		}

		/// <summary>
		/// Piece of a frontier from Start to the next segment's Start. Level is mutable so that
		/// R(delta) can shift it; the shorter constructors default slope and margin to 0.
		/// </summary>
		private sealed class Segment
		{
			internal readonly bool Open;
			internal readonly double Start;
			internal double Level;
			internal readonly double HalfWidth;
			internal readonly double Spacing;
			internal readonly double Margin;
			internal readonly double Slope;

			internal Segment(double start, double level, double halfWidth, double spacing, bool open) : this(start, level, 0.0D, halfWidth, spacing, open)
			{
			}

			internal Segment(double start, double level, double slope, double halfWidth, double spacing, bool open) : this(start, level, slope, halfWidth, spacing, 0.0D, open)
			{
			}

			internal Segment(double start, double level, double slope, double halfWidth, double spacing, double margin, bool open)
			{
				this.Spacing = spacing;
				this.Start = start;
				this.HalfWidth = halfWidth;
				this.Level = level;
				this.Open = open;
				this.Slope = slope;
				this.Margin = margin;
			}
		}

		/// <summary>
		/// Orders regions by type 0, 1, 2, 3, then by type-specific placement of the intervals, and
		/// finally by K and F.
		/// </summary>
		private class RegionOrderComparer : IComparer, TLE.GPE
		{
			public virtual int Compare(object a, object b)
			{
				RKS first = (RKS)a;
				RKS second = (RKS)b;
				sbyte firstType = first.S();
				sbyte secondType = second.S();
				if (firstType != secondType)
				{
					return TLE.I((int)firstType, (int)secondType);
				}

				switch (firstType)
				{
					// Type 3: the enclosing interval comes first, and otherwise the interval lying
					// higher comes first.
					case 3:
						if (first.K < second.K && first.F > second.F)
						{
							return -1;
						}

						if (first.K > second.K && first.F < second.F)
						{
							return 1;
						}

						if (first.F < second.K)
						{
							return 1;
						}

						if (second.F < first.K)
						{
							return -1;
						}

						break;

					// Type 2: the interval higher on both ends comes first.
					case 2:
						if (first.K > second.K && first.F > second.F)
						{
							return -1;
						}

						if (first.K <= second.K && first.F <= second.F)
						{
							return 1;
						}

						if (first.K == second.K)
						{
							return first.F > second.F ? -1 : 1;
						}

						if (first.F == second.F)
						{
							return first.K > second.K ? -1 : 1;
						}

						return first.K <= second.K ? -1 : 1;

					// Type 1: the interval lower on both ends comes first.
					case 1:
						if (first.K < second.K && first.F < second.F)
						{
							return -1;
						}

						if (first.K >= second.K && first.F >= second.F)
						{
							return 1;
						}

						if (first.K == second.K)
						{
							return first.F < second.F ? -1 : 1;
						}

						if (first.F == second.F)
						{
							return first.K < second.K ? -1 : 1;
						}

						return first.K >= second.K ? -1 : 1;

					// Type 0: the enclosed interval comes first, otherwise the interval lying
					// lower comes first.
					case 0:
						if (first.K > second.K && first.F < second.F)
						{
							return -1;
						}

						if (first.K <= second.K && first.F >= second.F)
						{
							return 1;
						}

						if (first.F < second.K)
						{
							return -1;
						}

						if (first.F >= second.K)
						{
							return 1;
						}

						break;
				}

				int result = TLE.I(first.K, second.K);
				if (result != 0)
				{
					return result;
				}

				result = TLE.I(first.F, second.F);
				if (result != 0)
				{
					return result;
				}

				return -TLE.I(first.K, second.K);
			}
		}

		internal class RKS
		{
			/// <summary>
			/// Type codes as derived by the factory: 0 both ends open, 1 only the high end open, 2
			/// only the low end open, 3 both ends closed.
			/// </summary>
			public const sbyte aio = 0;

			public const sbyte P = 2;

			public const sbyte L = 1;

			public const sbyte T = 3;

			public readonly object R;
			public readonly double K;
			public readonly double F;
			public double V;
			internal readonly double I;
			internal double Z;
			internal double Q;
			internal double M;
			internal double D;
			/// <summary>
			/// Larger of Z and Q, set once by the constructor and used by CE to widen spans and by
			/// CompareRegions for overlap and closeness.
			/// </summary>
			internal double J;
			public double O;
			public double G;
			public sbyte W;
			internal HTS BE;
			public readonly bool EE;
			/// <summary>
			/// Plateau start and end of a sloped placement; before any placement they hold the
			/// ordered ends.
			/// </summary>
			public double CE;
			public double NE;
			/// <summary>
			/// Limits used by ScaledPass when relaxing O and G; both default to the extreme double
			/// values.
			/// </summary>
			internal double H = -1.7976931348623157E+308;
			internal double U = 1.7976931348623157E+308;
			public double SE = 20.0D;

			/// <summary>
			/// Index in sorted Array while coordinates are computed.
			/// </summary>
			internal int PE = -1;

			internal RKS(object key, double width, double min, double max, sbyte type, double lower, double upper, double before, double after, double extraBefore, double extraAfter, bool diagonal, double diagonalSpacing, double start, double end)
			{
				this.J = System.Math.Max(before, after);
				this.Z = before;
				this.Q = after;
				this.M = extraBefore;
				this.D = extraAfter;
				O = lower;
				G = upper;
				this.I = width * 0.5;
				this.R = key;
				this.V = double.NaN;
				W = type;
				this.K = min;
				this.F = max;
				EE = diagonal;
				SE = diagonalSpacing;
				CE = start;
				NE = end;
			}

			public virtual sbyte S()
			{
				return W;
			}

			internal static RKS S(object key, double width, double first, bool firstOpen, double second, bool secondOpen, double before, double after)
			{
				return S(key, width, first, firstOpen, second, secondOpen, double.MinValue, double.MaxValue, before, after);
			}

			internal static RKS S(object key, double width, double first, bool firstOpen, double second, bool secondOpen, double lower, double upper, double before, double after)
			{
				return S(key, width, first, firstOpen, second, secondOpen, lower, upper, before, after, false, 0.0D);
			}

			internal static RKS S(object key, double width, double first, bool firstOpen, double second, bool secondOpen, double before, double after, bool diagonal, double diagonalSpacing)
			{
				return S(key, width, first, firstOpen, second, secondOpen, double.MinValue, double.MaxValue, before, after, diagonal, diagonalSpacing);
			}

			internal static RKS S(object key, double width, double first, bool firstOpen, double second, bool secondOpen, double lower, double upper, double before, double after, bool diagonal, double diagonalSpacing)
			{
				return S(key, width, first, firstOpen, second, secondOpen, lower, upper, before, after, 0.0D, 0.0D, diagonal, diagonalSpacing);
			}

			/// <summary>
			/// Orders the ends and derives the type from their open flags. Example: first 30 open,
			/// second 10 closed gives K 10, F 30 and type 1, because the open end is the high one.
			/// </summary>
			internal static RKS S(object key, double width, double first, bool firstOpen, double second, bool secondOpen, double lower, double upper, double before, double after, double extraBefore, double extraAfter, bool diagonal, double diagonalSpacing)
			{
				if (first > second)
				{
					return new RKS(key, width, second, first, secondOpen ? (firstOpen ? ((sbyte)0) : ((sbyte)2)) : (firstOpen ? ((sbyte)1) : ((sbyte)3)), lower, upper, before, after, extraBefore, extraAfter, diagonal, diagonalSpacing, second, first);
				}

				return new RKS(key, width, first, second, firstOpen ? (secondOpen ? ((sbyte)0) : ((sbyte)2)) : (secondOpen ? ((sbyte)1) : ((sbyte)3)), lower, upper, before, after, extraBefore, extraAfter, diagonal, diagonalSpacing, first, second);
			}
		}
	}
}
