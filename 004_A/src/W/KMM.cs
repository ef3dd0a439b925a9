/*
 * Moves groups of graph nodes, with their edges and edge-attached items, to nearby spots where
 * they overlap nothing else or overlap least, optionally on axis-parallel segments and inside a
 * region. S and U group nodes by an id, and A builds one moving and one fixed group; each
 * non-fixed ObV group is then placed in turn through PlaceOnSegments or PlaceFree. Both rasterize
 * items into Obg tile bitmaps at the current gridSize and test rings around the group's center.
 * The map's accumulated tile shift times gridSize is applied to every item through ObV.t. All
 * searches share one time budget started by U or A, and placement rewrites the gridSize field.
 */
using System;
using System.Collections;
using System.Text;

namespace W
{
	internal sealed partial class KMM
	{
		/// <summary>
		/// Graph being arranged. U and A set it before any ObV is built, because ObV and ObX read
		/// owner.graph to collect and move items, and CreateMap reads edge paths from it.
		/// </summary>
		private sv graph;
		/// <summary>
		/// When true, a region does not veto placement: the early exits on region.t() are skipped,
		/// keepBest is forced off, PlaceFree retries without the region limits, and A skips
		/// MoveTowardsRegion.
		/// </summary>
		private bool softRegion;
		/// <summary>
		/// Created only when targetGraph.Hj(HQ.Y) is non-null, and finished with B() and cleared at
		/// the end of U and A.
		/// </summary>
		private wT graphState;
		/// <summary>
		/// Read through o(). When false, node items (kind 0) join the group's own map, and other
		/// groups' node items become obstacles.
		/// </summary>
		private bool ignoreNodes;
		/// <summary>
		/// Read through g(). When false, edge items (kind 1) are rasterized for the group itself
		/// and as obstacles.
		/// </summary>
		private bool ignoreEdges;
		/// <summary>
		/// Set from sf.F() at the start of U and A, so each call gets a fresh budget that F()
		/// measures against maxDuration.
		/// </summary>
		private long startTime;
		/// <summary>
		/// Only U reads this. Before a segment search it adds a horizontal and a vertical guide
		/// through each earlier placed center that lies within 500 units of the group.
		/// </summary>
		private bool useGuideSegments;
		/// <summary>
		/// World units per tile. PlaceOnSegments and PlaceFree overwrite it for each group and
		/// restore the old value only when adaptiveGridSize is on. Without it, a raise by
		/// MinimumGridSize carries over to later groups.
		/// </summary>
		private double gridSize = 10d;
		/// <summary>
		/// Search limit in world units. int.MaxValue means no limit; MaxSearchRadius turns any
		/// other value into tiles.
		/// </summary>
		private int maxDistance = int.MaxValue;
		/// <summary>
		/// Radius increment of the ring search in world units, turned into tiles by dividing by
		/// gridSize. With the defaults 10 and 10 the step is one tile.
		/// </summary>
		private int searchStep = 10;
		/// <summary>
		/// Padding in world units around the group's own node items in its map. The adaptive
		/// grid-size formula also adds it on each side of the box.
		/// </summary>
		private int spacing = 15;
		/// <summary>
		/// World distance, turned into tiles, within which SplitSegments keeps segments for
		/// crossing candidates, and within which a crossing may replace a found position.
		/// </summary>
		private int snapRadius = 200;
		/// <summary>
		/// Read through b(). When false, items whose a() is true (kinds 2 and 3) count as own items
		/// and as obstacles.
		/// </summary>
		private bool ignoreSegments = true;
		/// <summary>
		/// Once the elapsed time reaches this, F() turns false: U and A stop placing further groups
		/// and the radius loops end.
		/// </summary>
		private long maxDuration = 1000L;
		/// <summary>
		/// Turns on SnapToSegments after a segment placement and one extra gridSize of own margin
		/// when segments exist. In A it also turns on MoveTowardsRegion.
		/// </summary>
		private bool alignToSegments = true;
		/// <summary>
		/// Makes each placement derive gridSize from the group's padded box area and restore it
		/// afterwards. It also decides keepBest when the own map has 150 tiles or more.
		/// </summary>
		private bool adaptiveGridSize = true;
		/// <summary>
		/// When false, CreateMap calls Obg.S to fill tiles enclosed by occupied tiles in both row
		/// and column direction.
		/// </summary>
		private bool exactOccupancy = true;

		/// <summary>
		/// MinimumGridSize divides the combined drawing extent by this tile count.
		/// </summary>
		private static readonly int MaxTilesPerSide = sf.Ce(Kwe.Oge.F(KlY.W(2.147483647e+09, 17, 124), 14, 104));

		public KMM()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return exactOccupancy;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value)
		{
			exactOccupancy = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool k()
		{
			return adaptiveGridSize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(bool value)
		{
			adaptiveGridSize = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool m()
		{
			return useGuideSegments;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void f(bool value)
		{
			useGuideSegments = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int j()
		{
			return snapRadius;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(int value)
		{
			snapRadius = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			return alignToSegments;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool value)
		{
			alignToSegments = value;
		}

		/// <summary>
		/// b() reads ignoreSegments; U, A and both item collectors call it under this name.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return ignoreSegments;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void h(bool value)
		{
			ignoreSegments = value;
		}

		/// <summary>
		/// c() reads maxDuration; F() reads the field directly.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public long c()
		{
			return maxDuration;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(long value)
		{
			maxDuration = value;
		}

		/// <summary>
		/// o() reads ignoreNodes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool o()
		{
			return ignoreNodes;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(bool value)
		{
			ignoreNodes = value;
		}

		/// <summary>
		/// g() reads ignoreEdges.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool g()
		{
			return ignoreEdges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value)
		{
			ignoreEdges = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int n()
		{
			return spacing;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			spacing = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return searchStep;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			searchStep = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool i()
		{
			return softRegion;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void g(bool value)
		{
			softRegion = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return maxDistance;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(int value)
		{
			maxDistance = value;
		}

		/// <summary>
		/// a() reads gridSize, which may hold a per-group value while a placement runs.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return gridSize;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value)
		{
			gridSize = value;
		}

		/// <summary>
		/// Converts maxDistance from world units to tiles (300 with gridSize 10 gives 30) and keeps
		/// int.MaxValue as the unlimited marker. With a region, the result is combined with
		/// region.q() through Yv.J. gridSize must already be set for the current group.
		/// </summary>
		private int MaxSearchRadius(KMn region)
		{
			int radius = maxDistance == int.MaxValue ? int.MaxValue : sf.Ce(Kwe.Oge.F(maxDistance / gridSize, 537, 639));
			if (region != null)
			{
				radius = Yv.J(radius, region.q(), 469, 405);
			}
			return radius;
		}

		/// <summary>
		/// Maps each node of components[i] to that ss list itself, so the list object serves as the
		/// group id. Nodes found in no list get the shared fixedId string, which is also passed to
		/// U as its fixedId. The map goes to OJ once U returns.
		/// </summary>
		public void S(sv targetGraph, ss[] components, sg regions, sg segments)
		{
			si componentIds = targetGraph.Jh();
			string fixedId = "fixed component";
			for (int i = 0; i < components.Length; i++)
			{
				ss component = components[i];
				sc members = component.F();
				while (members.W)
				{
					sH member = members.I;
					componentIds.V(member, component);
					members.V();
				}
			}
			sc nodes = targetGraph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (componentIds.D(node) == null)
				{
					componentIds.V(node, fixedId);
				}
				nodes.V();
			}
			U(targetGraph, componentIds, fixedId, regions, segments);
			targetGraph.OJ(componentIds);
		}

		/// <summary>
		/// Groups the nodes by id in first-seen order and builds one ObV per id. The non-fixed
		/// groups are placed one after another, and each sees the groups placed before it at their
		/// new positions as obstacles. regions and segments are looked up by id; either may be null
		/// or lack an entry.
		/// </summary>
		public void U(sv targetGraph, Kg componentIds, object fixedId, sg regions, sg segments)
		{
			// The clock and the graph must be set before any ObV is built, since ObV reads
			// owner.graph.
			startTime = sf.F();
			graph = targetGraph;
			if (targetGraph.Hj(HQ.Y) != null)
			{
				graphState = new wT(targetGraph);
			}
			KY ids = new KY();
			cK membersById = new cK();
			sc nodes = targetGraph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				object id = componentIds.D(node);
				// Every node needs an id. S supplies fixedId for unlisted nodes; direct callers of
				// U must do the same.
				if (id == null)
				{
					throw new Exception("found node without component id");
				}
				// A new id opens a member list and is added to ids. This keeps the groups in the
				// order in which their first node appears.
				if (!membersById.HR(id))
				{
					ss members = new ss();
					members.Add(node);
					membersById.D(id, members);
					ids.Add(id);
				}
				else
				{
					((ss) membersById.HG(id)).Add(node);
				}
				nodes.V();
			}
			W = new KY();
			KB idCursor = ids.h();
			while (idCursor.W)
			{
				object id = idCursor.l;
				ss members = (ss) membersById.HG(id);
				// The fourth argument becomes the group's isFixed flag, computed by Ke.v from the
				// id and fixedId. Fixed groups only act as obstacles. A null edgeFilter lets every
				// edge between members in.
				ObV component = new ObV(this, id, members, Ke.v<object, object>(id, fixedId, 629, 602), null);
				W.Add(component);
				idCursor.V();
			}
			// Placement is skipped only when all three ignore flags are set, which would leave
			// nothing to rasterize.
			if (!g() || !b() || !o())
			{
				// Centers of the groups placed so far in this call, read by AddGuideSegments.
				KY placedCenters = new KY();
				KB cursor = W.h();
				while (cursor.W)
				{
					ObV component = (ObV) cursor.l;
					// Fixed groups are skipped. Once F() reports the budget spent, the remaining
					// groups keep their positions.
					if (!component.b() && F())
					{
						KMl componentSegments = segments == null ? null : (KMl) segments.HG(component.a());
						KMn region = regions == null ? null : (KMn) regions.HG(component.a());
						if (componentSegments == null)
						{
							PlaceFree(component, region);
						}
						else
						{
							// box is read before any move, so guide distances refer to the group's
							// starting position.
							KT box = component.d();
							if (useGuideSegments)
							{
								// AddGuideSegments adds its guides to componentSegments itself, so
								// they stay in the caller's segments entry.
								AddGuideSegments(box, componentSegments, placedCenters);
							}
							// strictSegments is false here. A null result falls back to PlaceFree;
							// that includes a group that already fits at the search's start.
							Obq candidate = PlaceOnSegments(component, region, componentSegments, false);
							if (candidate == null)
							{
								PlaceFree(component, region);
							}
							else if (alignToSegments)
							{
								SnapToSegments(component, candidate);
							}
						}
						// The center is read after placement, so later groups get guides through
						// the new position.
						KT bounds = component.d();
						Ki center = new Ki(bounds.dy + 0.5 * bounds.d, bounds.S + 0.5 * bounds.f);
						placedCenters.Add(center);
					}
					cursor.V();
				}
			}
			if (graphState != null)
			{
				graphState.B();
				graphState = null;
			}
		}

		/// <summary>
		/// Places one group formed from movingNodes against a fixed group that holds every node
		/// accepted by fixedNodes.C. Nodes in neither group are not obstacles. movingNodes also
		/// serves as the moving group's id, and edgeFilter decides which edges join either group.
		/// </summary>
		public void A(sv targetGraph, Kg fixedNodes, Kg edgeFilter, ss movingNodes, KMn region, KMl segments, bool strictSegments)
		{
			startTime = sf.F();
			graph = targetGraph;
			if (targetGraph.Hj(HQ.Y) != null)
			{
				graphState = new wT(targetGraph);
			}
			W = new KY();
			// The moving group is added first, so the loop reaches it before the fixed group,
			// which it skips.
			W.Add(new ObV(this, movingNodes, movingNodes, false, edgeFilter));
			ss fixedMembers = new ss();
			sc nodes = targetGraph.S();
			while (nodes.W)
			{
				sH node = nodes.I;
				if (fixedNodes.C(node))
				{
					fixedMembers.Add(node);
				}
				nodes.V();
			}
			W.Add(new ObV(this, fixedMembers, fixedMembers, true, edgeFilter));
			if (!g() || !b() || !o())
			{
				KB cursor = W.h();
				while (cursor.W)
				{
					ObV component = (ObV) cursor.l;
					if (!component.b() && F())
					{
						// Without segments (null, or h set) the placement is free. Otherwise
						// strictSegments is passed on to the segment search.
						if (segments == null || segments.h)
						{
							PlaceFree(component, region);
						}
						else
						{
							Obq candidate = PlaceOnSegments(component, region, segments, strictSegments);
							if (candidate == null)
							{
								PlaceFree(component, region);
							}
							else if (alignToSegments)
							{
								SnapToSegments(component, candidate);
							}
						}
						// Only for a hard region is the placed group then pushed back toward the
						// region's bounds.
						if (alignToSegments && !softRegion)
						{
							MoveTowardsRegion(component, region);
						}
					}
					cursor.V();
				}
			}
			if (graphState != null)
			{
				graphState.B();
				graphState = null;
			}
		}

		/// <summary>
		/// For each earlier center whose F distance to box is below 500, adds a horizontal and a
		/// vertical ObJ through it, each 10000 units long, with the distance as priority. A center
		/// 120 units away gives two guides of priority 120, and a center inside box gives 0.
		/// PriorityComparer orders smaller values first.
		/// </summary>
		private void AddGuideSegments(KT box, KMl segments, KY centers)
		{
			KB cursor = centers.h();
			while (cursor.W)
			{
				Ki center = (Ki) cursor.l;
				double distance = F(box, center);
				if (distance < 500d)
				{
					segments.Add(new ObJ(new Ki(center.L - 5000d, center.t), new Ki(center.L + 5000d, center.t), sf.Ce(distance)));
					segments.Add(new ObJ(new Ki(center.L, center.t - 5000d), new Ki(center.L, center.t + 5000d), sf.Ce(distance)));
				}
				cursor.V();
			}
		}

		internal void b(KY candidates)
		{
			candidates.V(new CandidateComparer());
		}

		/// <summary>
		/// Returns 0 when box.O reports the point inside. Otherwise it builds corners a, b, c, d
		/// from box.J and box.R plus the KQ view's J and R extents, and returns the smallest x()
		/// distance from the point to the four sides.
		/// </summary>
		internal static double F(KT box, Ki point)
		{
			if (box.O(point.L, point.t))
			{
				return 0;
			}
			Ki a = new Ki(box.J, box.R);
			Ki b = new Ki(a.L, a.t + ((KQ) box).R);
			Ki c = new Ki(b.L + ((KQ) box).J, b.t);
			Ki d = new Ki(c.L, a.t);
			double dist = Double.MaxValue;
			Kr ab = new Kr(a, b);
			dist = ni.YK.C(dist, x(ab, point), 846, 857);
			Kr dc = new Kr(d, c);
			dist = ni.YK.C(dist, x(dc, point), 665, 654);
			Kr ad = new Kr(a, d);
			dist = ni.YK.C(dist, x(ad, point), 83, 68);
			Kr bc = new Kr(b, c);
			dist = Math.Min(dist, x(bc, point));
			return dist;
		}

		/// <summary>
		/// Aligns the group's center with each segment the candidate lies on. A vertical origin
		/// (equal w at both ends) shifts the first axis by the line's w minus the center's w;
		/// otherwise the second axis shifts by the u difference. Candidate segments come from q, so
		/// b() gives the world segment rather than the tile one.
		/// </summary>
		private void SnapToSegments(ObV component, Obq candidate)
		{
			KT box = component.d();
			// The center is read once. A crossing of a horizontal and a vertical segment gets one
			// shift per axis, and these do not affect each other.
			Ki center = new Ki(box.dy + 0.5 * box.d, box.S + 0.5 * box.f);
			if (!candidate.f.h)
			{
				KB cursor = candidate.f.h();
				while (cursor.W)
				{
					ObJ segment = (ObJ) cursor.l;
					Kr origin = segment.b();
					if (origin.y.w == origin.a.w)
					{
						component.t(origin.y.w - center.w, 0d);
					}
					else
					{
						component.t(0d, origin.y.u - center.u);
					}
					cursor.V();
				}
			}
		}

		/// <summary>
		/// Brings the group's box inside region.cle one axis at a time. It returns unmoved when
		/// there are no bounds, clf is set, or bounds.a(box) is true. If the region is narrower
		/// than the box, the box is centered on it; otherwise it shifts by the overhang. Example:
		/// bounds x 0–100 and box x 120–150 give a shift of 100 − 150 = −50, leaving the box at
		/// 70–100.
		/// </summary>
		private void MoveTowardsRegion(ObV component, KMn region)
		{
			if (region == null || region.cle == null || region.clf)
			{
				return;
			}
			KT bounds = region.cle;
			Ki boundsCenter = new Ki(bounds.dy + 0.5 * bounds.d, bounds.S + 0.5 * bounds.f);
			KT box = component.d();
			Ki boxCenter = new Ki(box.dy + 0.5 * box.d, box.S + 0.5 * box.f);
			if (bounds.a(box))
			{
				return;
			}
			// Both axes use box as read before any shift; each shift changes only its own axis.
			if (((KQ) bounds).J < ((KQ) box).J)
			{
				component.t(boundsCenter.L - boxCenter.L, 0d);
			}
			else if (bounds.dy > box.dy)
			{
				component.t(bounds.dy - box.dy, 0d);
			}
			else if (bounds.dy + bounds.d < box.dy + box.d)
			{
				component.t(bounds.dy + bounds.d - box.dy - box.d, 0d);
			}
			if (((KQ) bounds).R < ((KQ) box).R)
			{
				component.t(0d, boundsCenter.t - boxCenter.t);
			}
			else if (bounds.S > box.S)
			{
				component.t(0d, bounds.S - box.S);
			}
			else if (bounds.S + bounds.f < box.S + box.f)
			{
				component.t(0d, bounds.S + bounds.f - box.S - box.f);
			}
		}

		/// <summary>
		/// Moves the coordinates so the segment starts at the origin. A dot product of 0 or less
		/// means the point lies before the start, and lenSq is its squared distance to the start.
		/// Otherwise the vector is taken from the end: if the point lies past the end, lenSq is the
		/// squared distance to the end, else the squared projection is removed to leave the
		/// perpendicular part.
		/// </summary>
		internal static double x(Kr segment, Ki point)
		{
			double x1 = segment.y.L;
			double x2 = segment.a.L;
			double y1 = segment.y.t;
			double y2 = segment.a.t;
			double px = point.w;
			double py = point.u;
			x2 -= x1;
			y2 -= y1;
			px -= x1;
			py -= y1;
			double projlenSq = 0d;
			double dotprod = px * x2 + py * y2;
			if (dotprod > 0d)
			{
				// Example: segment (0,0)–(10,0) and point (4,3). The first dot product is 40; p
				// becomes (6,−3) with dot 60, so projlenSq = 3600 / 100 = 36 and lenSq = 36 + 9 −
				// 36 = 9, the square of the offset 3.
				px = x2 - px;
				py = y2 - py;
				dotprod = px * x2 + py * y2;
				if (dotprod <= 0d)
				{
					projlenSq = 0d;
				}
				else
				{
					projlenSq = dotprod * dotprod / (x2 * x2 + y2 * y2);
				}
			}
			double lenSq = px * px + py * py - projlenSq;
			// Rounding can push lenSq slightly below zero for points on the line; those return 0.
			if (lenSq < 0d)
			{
				return 0d;
			}
			return KlY.W(lenSq, 83, 62);
		}

		/// <summary>
		/// True while sf.F() minus startTime is below maxDuration. U, A and the Obg radius loops
		/// poll it, so work stops between steps, not inside one.
		/// </summary>
		internal bool F()
		{
			return sf.F() - startTime < maxDuration;
		}

		/// <summary>
		/// Lower bound on gridSize. The other groups' boxes give the drawing extent, which is
		/// widened by this group's width and height and divided by MaxTilesPerSide. The result is
		/// the floor of 5 * scale plus the larger per-tile extent: per-tile extents 3 and 2 with
		/// scale 3 give floor(15 + 3) = 18.
		/// </summary>
		private int MinimumGridSize(ObV component)
		{
			double minX = Double.MaxValue;
			double minY = Double.MaxValue;
			double maxX = Double.MinValue;
			double maxY = Double.MinValue;
			KB cursor = W.h();
			while (cursor.W)
			{
				ObV other = (ObV) cursor.l;
				if (other != component)
				{
					KT box = other.d();
					minX = ni.YK.C(minX, box.dy, 740, 755);
					minY = ni.YK.C(minY, box.S, 696, 687);
					maxX = Qf.aI.m(maxX, box.dy + box.d, '\u0098', 246);
					maxY = Qf.aI.m(maxY, box.S + box.f, 'ʗ', 761);
				}
				cursor.V();
			}
			KT ownBox = component.d();
			double widthInWorldSpace = maxX - minX + ownBox.d;
			double heightInWorldSpace = maxY - minY + ownBox.f;
			double scale = Qf.aI.m(widthInWorldSpace / MaxTilesPerSide, heightInWorldSpace / MaxTilesPerSide, 'ʗ', 761);
			return sf.Ce(Math.Floor(Math.Max(5d * scale + widthInWorldSpace / MaxTilesPerSide,
				5d * scale + heightInWorldSpace / MaxTilesPerSide)));
		}

		/// <summary>
		/// Searches for a tile offset that puts the group's center on a segment or on a nearby
		/// crossing. It returns the chosen Obq, with the group already moved by the map's shift
		/// times gridSize, or null. Obstacles come from all other groups with no region filter; the
		/// region only limits candidate centers through TryOffset.
		/// </summary>
		private Obq PlaceOnSegments(ObV component, KMn region, KMl segments, bool strictSegments)
		{
			KT box = component.d();
			double previousGridSize = gridSize;
			if (adaptiveGridSize)
			{
				// The adaptive size starts from the box area padded by spacing on each side,
				// divided by 150, and then goes through KlY.W and Kw.O. A 40 by 40 box with
				// spacing 15 gives 70 * 70 / 150 ≈ 32.7 before those calls.
				gridSize = sf.Ce(Kw.O(KlY.W((((KQ) box).R + 2 * spacing) * (((KQ) box).J + 2 * spacing) / 150d, 917, 1016), 362, 258));
			}
			gridSize = Qf.aI.m(gridSize, MinimumGridSize(component), '˻', 661);
			if (region != null)
			{
				// region.J receives the box and gridSize before region.t() is read. For a hard
				// region, a true t() ends the search with null.
				region.J(box, gridSize);
				if (!softRegion && !region.clf && region.t())
				{
					return null;
				}
			}
			Ki center = new Ki(box.dy + 0.5 * box.d, box.S + 0.5 * box.f);
			KY obstacles = CollectObstacles(null, component);
			Obg obstacleMap = CreateMap(obstacles, 0d);
			KY ownItems = CollectOwnItems(component);
			// margin is spacing, plus one gridSize when segments exist and alignToSegments is on.
			// CreateMap applies it only to own node items.
			double margin = spacing;
			double extra = 0d;
			if (!segments.h && alignToSegments)
			{
				extra = gridSize;
			}
			Obg ownMap = CreateMap(ownItems, margin + extra);
			// The center and step are in tiles: searchStep 10 with gridSize 10 gives a step of one
			// tile.
			int centerX = sf.Ce(Kwe.Oge.F(center.L / gridSize, 782, 872));
			int centerY = sf.Ce(Kwe.Oge.F(center.t / gridSize, 472, 446));
			int step = sf.Ce(Qf.aI.m(1d, Kw.O(searchStep / gridSize, 271, 359), '\u0011', 127));
			int radius = MaxSearchRadius(region);
			// Index 0 holds the segments within reach of the search radius. Index 1 holds those
			// within snapRadius, from which crossing candidates are built.
			KY[] segmentLists = SplitSegments(radius, segments, centerX, centerY);
			KY crossings = CollectCrossings(segmentLists[1]);
			bool keepBest;
			// keepBest lets the search fall back to the lowest-overlap offset. It is false for
			// soft or clf regions, otherwise true for own maps under 150 tiles, and else equal to
			// adaptiveGridSize. A 10 by 12 map (120 tiles) keeps the best; a 20 by 10 map (200
			// tiles) does so only with adaptive sizing.
			if (softRegion || (region != null && region.clf))
			{
				keepBest = false;
			}
			else if (ownMap.D * ownMap.E < 150)
			{
				keepBest = true;
			}
			else
			{
				keepBest = adaptiveGridSize;
			}
			Obq result = ownMap.w(obstacleMap, centerX, centerY, step, radius, keepBest, region, segmentLists[0], crossings, strictSegments);
			if (result != null)
			{
				// N() and d() give ownMap's total tile shift since it was built. This must run
				// before gridSize is restored, because the shift is in tiles of the current size.
				component.t(ownMap.N() * gridSize, ownMap.d() * gridSize);
			}
			if (adaptiveGridSize)
			{
				gridSize = previousGridSize;
			}
			return result;
		}

		/// <summary>
		/// Converts each segment to tiles with q and sorts it into two lists. Index 0 takes it when
		/// its tile bounding box meets the square of half-side radius around the center, or always
		/// when the radius is unlimited. Index 1 takes it when the box meets the square of
		/// half-side snapRadius in tiles. A segment can land in both lists, in one, or in neither.
		/// </summary>
		private KY[] SplitSegments(int radius, KMl segments, int centerX, int centerY)
		{
			KY[] result = new KY[2];
			result[0] = new KY();
			result[1] = new KY();
			int horizontalCount = 0;
			int verticalCount = 0;
			sB cursor = ((sr) segments).H();
			while (cursor.g)
			{
				Kr segment = (Kr) cursor.Y();
				bool accept;
				// Ends with different w must share u, so any segment that is neither horizontal
				// nor vertical throws. The counter rises before the test, so at most 99 of each
				// direction are used.
				if (segment.y.w != segment.a.w)
				{
					if (segment.y.u != segment.a.u)
					{
						throw new Exception("found non horizontal/vertical line segment!");
					}
					horizontalCount++;
					accept = horizontalCount < 100;
				}
				else
				{
					verticalCount++;
					accept = verticalCount < 100;
				}
				if (!accept)
				{
					continue;
				}
				ObJ tileSegment = q(segment, gridSize);
				double minX = ni.YK.C(tileSegment.y.L, ((Kr) tileSegment).a.L, 60, 43);
				double maxX = Qf.aI.m(tileSegment.y.L, ((Kr) tileSegment).a.L, '\u032F', 833);
				double minY = ni.YK.C(tileSegment.y.t, ((Kr) tileSegment).a.t, 409, 398);
				double maxY = Qf.aI.m(tileSegment.y.t, ((Kr) tileSegment).a.t, 'ņ', 296);
				if (radius >= int.MaxValue)
				{
					result[0].Add(tileSegment);
				}
				else
				{
					bool outOfReach = centerX - radius > maxX
						|| centerX + radius < minX
						|| centerY - radius > maxY
						|| centerY + radius < minY;
					if (!outOfReach)
					{
						result[0].Add(tileSegment);
					}
				}
				// Example: snapRadius 200 and gridSize 10 give 20 tiles. With centerX 50, a
				// segment spanning tile x 75–80 is out of snap reach, since 50 + 20 < 75.
				double snapTiles = Kwe.Oge.F(snapRadius / gridSize, 996, 898);
				bool outOfSnap = centerX - snapTiles > maxX
					|| centerX + snapTiles < minX
					|| centerY - snapTiles > maxY
					|| centerY + snapTiles < minY;
				if (!outOfSnap)
				{
					result[1].Add(tileSegment);
				}
			}
			return result;
		}

		/// <summary>
		/// Ku.l receives the segments and the collector. Its s method turns segment pairs into
		/// crossing candidates, which a() returns.
		/// </summary>
		private KY CollectCrossings(KY segments)
		{
			Obp collector = new Obp();
			Ku.l(segments, collector);
			return collector.a();
		}

		/// <summary>
		/// Searches rings around the group's center for an offset where its own map hits no
		/// obstacle; it moves the group there and returns true. False means no move, either because
		/// nothing was found or because the start was already free. With a region, obstacles are
		/// limited to items that touch its bounds.
		/// </summary>
		private bool PlaceFree(ObV component, KMn region)
		{
			double previousGridSize = gridSize;
			KT box = component.d();
			if (adaptiveGridSize)
			{
				gridSize = sf.Ce(Kw.O(KlY.W((((KQ) box).R + 2 * spacing) * (((KQ) box).J + 2 * spacing) / 150d, 902, 1003), 966, 942));
			}
			gridSize = Math.Max(gridSize, (double) MinimumGridSize(component));
			if (region != null)
			{
				region.J(box, gridSize);
				if (!softRegion && !region.clf && region.t())
				{
					return false;
				}
			}
			Ki center = new Ki(box.dy + 0.5 * box.d, box.S + 0.5 * box.f);
			KY obstacles = CollectObstacles(region, component);
			Obg obstacleMap = CreateMap(obstacles, 0d);
			KY ownItems = CollectOwnItems(component);
			// Only own node items get the spacing padding; obstacles get none, so the gap between
			// groups comes from the moving side.
			Obg ownMap = CreateMap(ownItems, spacing);
			int centerX = sf.Ce(Kwe.Oge.F(center.L / gridSize, 210, 180));
			int centerY = sf.Ce(Kwe.Oge.F(center.t / gridSize, 909, 1003));
			int step = sf.Ce(Qf.aI.m(1d, Kw.O(searchStep / gridSize, 238, 134), 'ƈ', 486));
			int radius = MaxSearchRadius(region);
			bool keepBest;
			if (softRegion || (region != null && region.clf))
			{
				keepBest = false;
			}
			else if (ownMap.D * ownMap.E >= 150)
			{
				keepBest = adaptiveGridSize;
			}
			else
			{
				keepBest = true;
			}
			bool placed = ownMap.w(obstacleMap, centerX, centerY, step, radius, region, keepBest);
			if (placed)
			{
				component.t(ownMap.N() * gridSize, ownMap.d() * gridSize);
			}
			else if (region != null && (softRegion || region.clf))
			{
				// ownMap was already recentered by the first search, so the second one starts at
				// the same center and its s and H still describe the whole shift.
				radius = MaxSearchRadius(null);
				obstacles = CollectObstacles(null, component);
				obstacleMap = CreateMap(obstacles, 0d);
				region.a(false);
				placed = ownMap.w(obstacleMap, centerX, centerY, step, radius, region, false);
				region.a(true);
				if (placed)
				{
					component.t(ownMap.N() * gridSize, ownMap.d() * gridSize);
				}
			}
			if (adaptiveGridSize)
			{
				gridSize = previousGridSize;
			}
			return placed;
		}

		/// <summary>
		/// Divides both endpoints by size and converts them to whole tiles. The priority is kept,
		/// or set to 100 for a plain Kr, and the world segment is stored as origin for
		/// SnapToSegments. Example: (25,40)–(95,40) with size 10 becomes a segment from 2.5, 4 to
		/// 9.5, 4 before the conversion.
		/// </summary>
		internal static ObJ q(Kr segment, double size)
		{
			int priority;
			if (segment is ObJ)
			{
				priority = ((ObJ) segment).a();
			}
			else
			{
				priority = 100;
			}
			Ki start = segment.y;
			Ki end = segment.a;
			Ki tileStart = new Ki((double) sf.Ce(Kwe.Oge.F(start.L / size, 268, 362)),
				(double) sf.Ce(Kwe.Oge.F(start.t / size, 691, 725)));
			Ki tileEnd = new Ki((double) sf.Ce(Kwe.Oge.F(end.L / size, 787, 885)),
				(double) sf.Ce(Kwe.Oge.F(end.t / size, 548, 578)));
			return new ObJ(tileStart, tileEnd, priority, segment);
		}

		/// <summary>
		/// Takes the other groups' items that the ignore flags let through: segment-like items (a()
		/// true), then edges (kind 1), then nodes (kind 0). A later test runs only when the earlier
		/// ones fail, so with ignoreSegments set a kind 3 item matches none. With a region, only
		/// items whose r(bounds) is true are kept.
		/// </summary>
		private KY CollectObstacles(KMn region, ObV component)
		{
			KY result = new KY();
			KT bounds = region == null ? null : region.cle;
			KB components = W.h();
			while (components.W)
			{
				ObV other = (ObV) components.l;
				if (other != component)
				{
					KB items = other.c().h();
					while (items.W)
					{
						ObX item = (ObX) items.l;
						if (!b() && item.a())
						{
							if (bounds == null || item.r(bounds))
							{
								result.Add(item);
							}
						}
						else if (!g() && item.cla == 1)
						{
							if (bounds == null || item.r(bounds))
							{
								result.Add(item);
							}
						}
						else if (!o() && item.cla == 0 && (bounds == null || item.r(bounds)))
						{
							result.Add(item);
						}
						items.V();
					}
				}
				components.V();
			}
			return result;
		}

		/// <summary>
		/// Same kind filter as CollectObstacles, applied to the group's own items without a region
		/// test.
		/// </summary>
		private KY CollectOwnItems(ObV component)
		{
			KY result = new KY();
			KB items = component.c().h();
			while (items.W)
			{
				ObX item = (ObX) items.l;
				if (!b() && item.a())
				{
					result.Add(item);
				}
				else if (!g() && item.cla == 1)
				{
					result.Add(item);
				}
				else if (!o() && item.cla == 0)
				{
					result.Add(item);
				}
				items.V();
			}
			return result;
		}

		/// <summary>
		/// Rasterizes items into a new Obg in two passes. The first pass finds the tile bounds of
		/// all items and adds a 2-tile border: edge line ends, node boxes padded by margin, other
		/// boxes as they are. The second pass marks edge lines through O and boxes as filled
		/// rectangles. Every marked tile lies within the first pass's bounds, so the map's u calls
		/// stay in range.
		/// </summary>
		private Obg CreateMap(KY items, double margin)
		{
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			KM.OX rect = new KM.OX();
			KB cursor = items.h();
			while (cursor.W)
			{
				ObX item = (ObX) cursor.l;
				if (item.cla == 1)
				{
					sn path = graph.y((Kz) item.L);
					Kl lines = path.x();
					while (lines.W)
					{
						Kr line = lines.E;
						minX = Yv.J(minX, sf.Ce(Kwe.Oge.F(line.y.L / gridSize, 319, 345)), 712, 648);
						maxX = Hz.Xf.f(maxX, sf.Ce(Kwe.Oge.F(line.y.L / gridSize, 841, 815)), 533, 566);
						minY = Yv.J(minY, sf.Ce(Kwe.Oge.F(line.y.t / gridSize, 489, 399)), 296, 360);
						maxY = Hz.Xf.f(maxY, sf.Ce(Kwe.Oge.F(line.y.t / gridSize, 590, 552)), 584, 619);
						minX = Yv.J(minX, sf.Ce(Kwe.Oge.F(line.a.L / gridSize, 199, 161)), 776, 840);
						maxX = Hz.Xf.f(maxX, sf.Ce(Kwe.Oge.F(line.a.L / gridSize, 637, 539)), 827, 792);
						minY = Yv.J(minY, sf.Ce(Kwe.Oge.F(line.a.t / gridSize, 801, 839)), 714, 650);
						maxY = Hz.Xf.f(maxY, sf.Ce(Kwe.Oge.F(line.a.t / gridSize, 660, 754)), 548, 519);
						lines.V();
					}
				}
				else if (margin > 0d && item.cla == 0)
				{
					KT box = item.BoundingBox;
					rect.W(box.J - margin, box.R - margin, ((KQ) box).J + 2d * margin, ((KQ) box).R + 2d * margin);
					minX = Yv.J(sf.Ce(Kwe.Oge.F(rect.A / gridSize, 610, 516)), minX, 294, 358);
					minY = Yv.J(sf.Ce(Kwe.Oge.F(rect.cx / gridSize, 840, 814)), minY, 961, 897);
					maxX = Hz.Xf.f(sf.Ce(Kwe.Oge.F((rect.A + rect.w) / gridSize, 836, 802)), maxX, 185, 154);
					maxY = Math.Max(sf.Ce(Kwe.Oge.F((rect.cx + rect.g) / gridSize, 598, 560)), maxY);
				}
				else
				{
					KT box = item.BoundingBox;
					rect.W(box.J, box.R, ((KQ) box).J, ((KQ) box).R);
					minX = Yv.J(sf.Ce(Kwe.Oge.F(rect.A / gridSize, 742, 640)), minX, 240, 176);
					minY = Yv.J(sf.Ce(Kwe.Oge.F(rect.cx / gridSize, 232, 142)), minY, 727, 663);
					maxX = Hz.Xf.f(sf.Ce(Kwe.Oge.F((rect.A + rect.w) / gridSize, 949, 979)), maxX, 711, 740);
					maxY = Hz.Xf.f(sf.Ce(Kwe.Oge.F((rect.cx + rect.g) / gridSize, 1014, 912)), maxY, 103, 68);
				}
				cursor.V();
			}
			// The border widens the map by 2 tiles per side: content on tiles 0–4 gives left −2
			// and width 8.
			minX -= 2;
			minY -= 2;
			maxX += 2;
			maxY += 2;
			Obg map = new Obg(this, minX, minY, maxX - minX, maxY - minY);
			KB fillCursor = items.h();
			while (fillCursor.W)
			{
				ObX item = (ObX) fillCursor.l;
				if (item.cla == 1)
				{
					sn path = graph.y((Kz) item.L);
					Kl lines = path.x();
					while (lines.W)
					{
						Kr line = lines.E;
						O(map, line.y.L, line.y.t, line.a.L, line.a.t, gridSize);
						lines.V();
					}
				}
				else if (margin > 0d && item.cla == 0)
				{
					KT box = item.BoundingBox;
					rect.W(box.J - margin, box.R - margin, ((KQ) box).J + 2d * margin, ((KQ) box).R + 2d * margin);
					// Example: a node box at x 23 with width 10, margin 15 and gridSize 10 spans 8
					// to 48, i.e. tiles 0 to 4. The + 1 turns the end into an exclusive bound, so
					// columns 0 through 4 are filled.
					map.w(sf.Ce(Math.Floor(rect.A / gridSize)), sf.Ce(Math.Floor(rect.cx / gridSize)),
						1 + sf.Ce(Math.Floor((rect.A + rect.w) / gridSize)), 1 + sf.Ce(Math.Floor((rect.cx + rect.g) / gridSize)));
				}
				else
				{
					KT box = item.BoundingBox;
					rect.W(box.J, box.R, ((KQ) box).J, ((KQ) box).R);
					map.w(sf.Ce(Kwe.Oge.F(rect.A / gridSize, 337, 311)), sf.Ce(Kwe.Oge.F(rect.cx / gridSize, 63, 89)),
						1 + sf.Ce(Kwe.Oge.F((rect.A + rect.w) / gridSize, 689, 727)), 1 + sf.Ce(Kwe.Oge.F((rect.cx + rect.g) / gridSize, 958, 984)));
				}
				fillCursor.V();
			}
			// The hole filling applies to every map built here, own and obstacle alike.
			if (!exactOccupancy)
			{
				map.S();
			}
			return map;
		}

		/// <summary>
		/// Marks the tiles covered by a straight line.
		/// </summary>
		internal static void O(Obg map, double x1, double y1, double x2, double y2, double size)
		{
			double dx = x2 - x1;
			double dy = y2 - y1;
			// epsX starts at 0.1 and is divided by 10 once per pass of the digits loop, then
			// combined with 1e-05 through ni.YK.C. A digits value of 25 runs two passes (25, 2),
			// giving 0.001. epsY is computed the same way.
			double epsX = 0.1;
			if (size > 1d)
			{
				for (int digits = 1 + sf.Ce(sf.t(size)); digits > 0; digits /= 10)
				{
					epsX /= 10d;
				}
			}
			epsX = ni.YK.C(epsX, 1e-05, 18, 5);
			double epsY = 0.1;
			if (size > 1d)
			{
				for (int digits = 1 + sf.Ce(sf.t(size)); digits > 0; digits /= 10)
				{
					epsY /= 10d;
				}
			}
			epsY = ni.YK.C(epsY, 1e-05, 648, 671);
			int startX = sf.Ce(Kwe.Oge.F(x1 / size, 900, 994));
			int startY = sf.Ce(Kwe.Oge.F(y1 / size, 311, 337));
			int endX = sf.Ce(Kwe.Oge.F(x2 / size, 932, 962));
			int endY = sf.Ce(Kwe.Oge.F(y2 / size, 33, 71));
			int tilesX = endX - startX;
			int tilesY = endY - startY;
			// A line within one tile column, or with KlY.W(dx) below epsX, fills that single
			// column from the lower row to the higher row, both inclusive. The next test does the
			// same for rows.
			if (tilesX == 0 || KlY.W(dx, 1023, 913) < epsX)
			{
				map.w(startX, Yv.J(startY, endY, 568, 632), startX + 1, Hz.Xf.f(startY, endY, 56, 27) + 1);
				return;
			}
			if (tilesY == 0 || KlY.W(dy, 805, 843) < epsY)
			{
				map.w(Yv.J(startX, endX, 29, 93), startY, Hz.Xf.f(startX, endX, 346, 377) + 1, startY + 1);
				return;
			}
			// Lines longer along x walk columns. current is y at the left edge of the column being
			// visited, next is y at its right edge, and increment is the change over one tile.
			// When the line crosses a row boundary inside a column, both rows are marked.
			if (KlY.W(dx, 464, 446) > KlY.W(dy, 435, 477))
			{
				if (startX <= endX)
				{
					double slope = dy / dx;
					double current = y1;
					// Example: size 10 from (5,5) to (35,20). slope is 0.5, and next starts at (10
					// − 5) * 0.5 + 5 = 7.5 and grows by 5, so columns 0–2 are crossed at y 7.5,
					// 12.5 and 17.5.
					double next = ((Kwe.Oge.F(x1 / size, 941, 971) + 1d) * size - x1) * slope + y1;
					double increment = size * slope;
					int column = startX;
					while (column < endX)
					{
						int currentRow = sf.Ce(Kwe.Oge.F(current / size, 605, 571));
						int nextRow = sf.Ce(Kwe.Oge.F(next / size, 711, 673));
						map.u(column, currentRow, true);
						if (currentRow != nextRow)
						{
							map.u(column, nextRow, true);
						}
						current = next;
						next += increment;
						column++;
					}
					// The loop stops before endX, so the last column is marked from current. The
					// end tile is marked separately in case the line changed row inside it.
					int lastRow = sf.Ce(Kwe.Oge.F(current / size, 344, 318));
					map.u(endX, lastRow, true);
					if (lastRow != endY)
					{
						map.u(endX, endY, true);
					}
				}
				else
				{
					// When the first point lies to the right, the walk starts from (x2,y2) so
					// columns are visited left to right; dy / dx is the same in both directions.
					double slope = dy / dx;
					double current = y2;
					double next = ((Kwe.Oge.F(x2 / size, 551, 577) + 1d) * size - x2) * slope + y2;
					double increment = size * slope;
					int column = endX;
					while (column < startX)
					{
						int currentRow = sf.Ce(Kwe.Oge.F(current / size, 862, 824));
						int nextRow = sf.Ce(Kwe.Oge.F(next / size, 673, 711));
						map.u(column, currentRow, true);
						if (currentRow != nextRow)
						{
							map.u(column, nextRow, true);
						}
						current = next;
						next += increment;
						column++;
					}
					int lastRow = sf.Ce(Kwe.Oge.F(current / size, 921, 1023));
					map.u(startX, lastRow, true);
					if (lastRow != startY)
					{
						map.u(startX, startY, true);
					}
				}
			}
			else
			{
				// Steep lines swap the roles: rows are walked in increasing index, and the column
				// comes from x at each row boundary.
				if (startY <= endY)
				{
					double slope = dx / dy;
					double current = x1;
					double next = ((Math.Floor(y1 / size) + 1d) * size - y1) * slope + x1;
					double increment = size * slope;
					int row = startY;
					while (row < endY)
					{
						int currentColumn = sf.Ce(Kwe.Oge.F(current / size, 157, 251));
						int nextColumn = sf.Ce(Kwe.Oge.F(next / size, 383, 281));
						map.u(currentColumn, row, true);
						if (currentColumn != nextColumn)
						{
							map.u(nextColumn, row, true);
						}
						current = next;
						next += increment;
						row++;
					}
					int lastColumn = sf.Ce(Kwe.Oge.F(current / size, 759, 657));
					map.u(lastColumn, endY, true);
					if (lastColumn != endX)
					{
						map.u(endX, endY, true);
					}
				}
				else
				{
					double slope = dx / dy;
					double current = x2;
					double next = ((Kwe.Oge.F(y2 / size, 258, 356) + 1d) * size - y2) * slope + x2;
					double increment = size * slope;
					int row = endY;
					while (row < startY)
					{
						int currentColumn = sf.Ce(Math.Floor(current / size));
						int nextColumn = sf.Ce(Math.Floor(next / size));
						map.u(currentColumn, row, true);
						if (currentColumn != nextColumn)
						{
							map.u(nextColumn, row, true);
						}
						current = next;
						next += increment;
						row++;
					}
					int lastColumn = sf.Ce(Kwe.Oge.F(current / size, 461, 427));
					map.u(lastColumn, startY, true);
					if (lastColumn != startX)
					{
						map.u(startX, startY, true);
					}
				}
			}
		}

		/// <summary>
		/// Compares the candidates' f.W values with the arguments swapped, then their priority g in
		/// argument order. Whatever Kd.y puts first for f.W therefore comes last.
		/// </summary>
		private sealed class CandidateComparer : IComparer
		{
			public int Compare(object obj0, object obj1)
			{
				int val = Kd.y(((Obq) obj1).f.W, ((Obq) obj0).f.W);
				if (val != 0)
				{
					return val;
				}
				return Kd.y(((Obq) obj0).g, ((Obq) obj1).g);
			}
		}

		internal sealed partial class Obq
		{
			/// <summary>
			/// Tile position of the candidate, from position.L and position.t through sf.Ce. y is
			/// compared with the map's column and h with its row.
			/// </summary>
			internal readonly int y;
			internal readonly int h;
			/// <summary>
			/// Priority: a single segment's priority, or for a crossing the sum of both segments'
			/// priorities.
			/// </summary>
			internal readonly int g;

			/// <summary>
			/// f starts empty and receives the one or two segments the candidate lies on;
			/// SnapToSegments shifts once per entry.
			/// </summary>
			private Obq(Ki position, int priority)
			{
				y = sf.Ce(position.L);
				h = sf.Ce(position.t);
				g = priority;
				f = new KY();
			}

			internal Obq(Ki position, int priority, ObJ segment) : this(position, priority)
			{
				f.Add(segment);
			}

			internal Obq(Ki position, int priority, ObJ first, ObJ second) : this(position, priority)
			{
				f.Add(first);
				f.Add(second);
			}
		}

		/// <summary>
		/// A segment with an int priority and an optional origin. q sets the origin to the world
		/// segment it tiled; the three-argument constructor used for guides leaves it null.
		/// </summary>
		internal sealed class ObJ : Kr
		{
			private readonly int priority;
			private readonly Kr origin;

			internal ObJ(Ki start, Ki end, int priority) : base(start, end)
			{
				this.origin = null;
				this.priority = priority;
			}

			internal ObJ(Ki start, Ki end, int priority, Kr origin) : base(start, end)
			{
				this.priority = priority;
				this.origin = origin;
			}

			/// <summary>
			/// Horizontal when both ends share t.
			/// </summary>
			public override bool IsHorizontal
			{
				get { return y.t == ((Kr) this).a.t; }
			}

			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return priority;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public Kr b()
			{
				return origin;
			}

			public override string ToString()
			{
				object[] k = new object[5];
				k[0] = y;
				k[1] = " ";
				k[2] = ((Kr) this).a;
				k[3] = " priority: ";
				k[4] = priority;
				return nu.Q(k, '\u034C', 776);
			}

			/// <summary>
			/// Equal when JH.K matches obj's runtime type and the priority and both endpoints match
			/// by Ke.v. origin is not compared, so tile segments from different world segments can
			/// be equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				if ((object) this == obj)
				{
					return true;
				}
				if (obj == null)
				{
					return false;
				}
				if ((object) JH.K<object>(this, 867, '\u0350') != (object) obj.GetType())
				{
					return false;
				}
				ObJ other = (ObJ) obj;
				if (priority != other.priority)
				{
					return false;
				}
				if (!Ke.v<object, object>(y, other.y, 110, 65))
				{
					return false;
				}
				return Ke.v<object, object>(((Kr) this).a, ((Kr) other).a, 73, 102);
			}

			/// <summary>
			/// Uses the same fields as Equals, so equal segments hash alike; each part is folded in
			/// with 31 * r.
			/// </summary>
			public override int GetHashCode()
			{
				int r = priority;
				r = 31 * r + Qf.aO.J<object>(y, 804, 798);
				r = 31 * r + Qf.aO.J<object>(((Kr) this).a, 966, 1020);
				return r;
			}

			internal static readonly IComparer t = new PriorityComparer();
		}

		/// <summary>
		/// Sorts candidates into bands of 50 world units (in tiles) of distance from reference;
		/// inside a band it uses f.W with swapped arguments, then priority. Without a reference
		/// every candidate falls into band 0, so only the later keys decide.
		/// </summary>
		internal sealed class Obf : IComparer, Kd.OK
		{
			private Ki reference;
			private readonly KMM owner;

			internal Obf(KMM owner)
			{
				this.owner = owner;
				reference = null;
			}

			internal Obf(KMM owner, double x, double y)
			{
				this.owner = owner;
				reference = new Ki(x, y);
			}

			public int Compare(object obj0, object obj1)
			{
				// Example: gridSize 10 gives len = 5 tiles, so distances 3 and 7 become 0.6 and
				// 1.4 before the int conversion that yields the band numbers.
				double len = 50d / owner.gridSize;
				Obq first = (Obq) obj0;
				Obq second = (Obq) obj1;
				double distance0 = reference != null ? Ki.k(reference.L, reference.t, first.y, first.h) : 0d;
				double distance1 = reference != null ? Ki.k(reference.L, reference.t, second.y, second.h) : 0d;
				int ii0 = sf.Ce(Kwe.Oge.F(distance0 / len, 351, 313));
				int ii1 = sf.Ce(Kwe.Oge.F(distance1 / len, 135, 225));
				if (ii0 < ii1)
				{
					return -1;
				}
				if (ii0 > ii1)
				{
					return 1;
				}
				int val = Kd.y(((Obq) obj1).f.W, ((Obq) obj0).f.W);
				if (val != 0)
				{
					return val;
				}
				return Kd.y(((Obq) obj0).g, ((Obq) obj1).g);
			}
		}

		internal sealed partial class Obp : Ku.Og
		{
			/// <summary>
			/// Turns a pair of segments into a candidate when Kr.O gives a corner. The candidate
			/// carries both segments and their summed priority: 100 and 120 give 220.
			/// </summary>
			public void s(object p, object r)
			{
				ObJ o1 = (ObJ) p;
				ObJ o2 = (ObJ) r;
				int priority = o1.a() + o2.a();
				Ki corner = Kr.O(o1, o2);
				if (corner != null)
				{
					B.Add(new Obq(corner, priority, o1, o2));
				}
			}

			[System.Runtime.CompilerServices.SpecialName]
			public KY a()
			{
				return B;
			}

			public Obp()
			{
				B = new KY();
			}
		}

		/// <summary>
		/// Puts segments whose F is true before the others, then orders by ascending priority.
		/// Priorities 40 and 100 with equal F return −1.
		/// </summary>
		private sealed class PriorityComparer : IComparer
		{
			public int Compare(object obj0, object obj1)
			{
				ObJ o1 = (ObJ) obj0;
				ObJ o2 = (ObJ) obj1;
				if (o1.F != o2.F)
				{
					return o1.F ? -1 : 1;
				}
				int p1 = o1.a();
				int p2 = o2.a();
				if (p1 < p2)
				{
					return -1;
				}
				else if (p1 > p2)
				{
					return +1;
				}
				return 0;
			}
		}

		internal sealed partial class ObV
		{
			private bool isFixed;
			private object id;
			private readonly KMM owner;

			/// <summary>
			/// Q keeps the node list and CollectItems fills H. members lets only edges with both
			/// ends inside the group through.
			/// </summary>
			internal ObV(KMM owner, object id, ss nodes, bool isFixed, Kg edgeFilter)
			{
				this.owner = owner;
				this.id = id;
				Q = nodes;
				this.isFixed = isFixed;
				si members = cJ.h();
				sc cursor = nodes.F();
				while (cursor.W)
				{
					sH node = cursor.I;
					members.i(node, true);
					cursor.V();
				}
				CollectItems(members, edgeFilter);
			}

			/// <summary>
			/// Adds one kind 0 item per node. Each distinct edge touching a member becomes one kind
			/// 1 item, plus one kind 3 item per entry of graph.HT(edge), if edgeFilter is null or
			/// accepts it and both ends are members. seen stops an edge between two members from
			/// being taken twice.
			/// </summary>
			private void CollectItems(Kg members, Kg edgeFilter)
			{
				H = new KY();
				se edges = new se();
				sp seen = cJ.g();
				sc nodes = Q.F();
				while (nodes.W)
				{
					sH node = nodes.I;
					sK adjacent = node.K();
					while (adjacent.W)
					{
						Kz edge = adjacent.D;
						if (!seen.C(edge))
						{
							edges.Add(edge);
							seen.i(edge, true);
						}
						adjacent.V();
					}
					H.Add(new ObX(owner, node, node, 0));
					nodes.V();
				}
				sK edgeCursor = edges.d();
				while (edgeCursor.W)
				{
					Kz edge = edgeCursor.D;
					if ((edgeFilter == null || edgeFilter.C(edge)) && members.C(edge.F) && members.C(edge.j))
					{
						H.Add(new ObX(owner, edge, edge, 1));
						np[] segments = owner.graph.HT(edge);
						for (int i = 0; i < segments.Length; i++)
						{
							H.Add(new ObX(owner, segments[i], edge, 3));
						}
					}
					edgeCursor.V();
				}
			}

			/// <summary>
			/// Moves every item through ObX.P. Kind 3 items are passed along, but P leaves them
			/// alone because their boxes are computed from the edge and its end nodes.
			/// </summary>
			public void t(double dx, double dy)
			{
				if (dx == 0d && dy == 0d)
				{
					return;
				}
				KB cursor = H.h();
				while (cursor.W)
				{
					ObX item = (ObX) cursor.l;
					item.P(dx, dy);
					cursor.V();
				}
			}

			/// <summary>
			/// Recomputed from the items' current boxes on every call, so it reflects moves already
			/// made.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public KT d()
			{
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				KB cursor = H.h();
				while (cursor.W)
				{
					ObX item = (ObX) cursor.l;
					KT box = item.BoundingBox;
					minX = ni.YK.C(minX, box.dy, 989, 970);
					minY = ni.YK.C(minY, box.S, 805, 818);
					maxX = Qf.aI.m(maxX, box.dy + box.d, 'ǅ', 427);
					maxY = Qf.aI.m(maxY, box.S + box.f, 'ϱ', 927);
					cursor.V();
				}
				return new KT(minX, minY, maxX - minX, maxY - minY);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public object a()
			{
				return id;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public bool b()
			{
				return isFixed;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public ss e()
			{
				return Q;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public KY c()
			{
				return H;
			}
		}

		internal sealed class ObX : KJ
		{
			/// <summary>
			/// L is the item itself and X its context: the same object for nodes and edges, the
			/// owning edge for kind 3, and the node for kind 2.
			/// </summary>
			internal object L;
			internal object X;
			/// <summary>
			/// Kind: 0 node, 1 edge, 2 element bound to the node in X, 3 entry of an edge. a() is
			/// true for kinds 2 and 3.
			/// </summary>
			internal sbyte cla;
			private readonly KMM owner;

			internal ObX(KMM owner, object item, object context, sbyte kind)
			{
				this.owner = owner;
				L = item;
				X = context;
				cla = kind;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public bool a()
			{
				return cla == 2 || cla == 3;
			}

			/// <summary>
			/// Edges get a new bend list, each point shifted by (dx, dy) and passed to graph.Q.
			/// Nodes get graph.o's position shifted and passed to graph.D. Kinds 2 and 3 are not
			/// touched.
			/// </summary>
			public void P(double dx, double dy)
			{
				if (cla == 1)
				{
					sn path = owner.graph.x((Kz) L);
					KY points = new KY();
					Ka bends = path.P();
					while (bends.W)
					{
						Ki point = bends.k;
						points.Add(new Ki(point.L + dx, point.t + dy));
						bends.V();
					}
					owner.graph.Q((Kz) L, points);
				}
				else if (cla == 0)
				{
					Ki position = owner.graph.o((sH) L);
					owner.graph.D((sH) L, new Ki(position.L + dx, position.t + dy));
				}
			}

			/// <summary>
			/// Edges use the box of the path points from graph.y. Kind 3 uses the shape built from
			/// the edge's graph.Hi value and its end nodes' layouts, and kind 2 the shape built
			/// from its node's layout. Nodes use their graph.HV layout.
			/// </summary>
			public KT BoundingBox
			{
				get
				{
					if (cla == 1)
					{
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						sn path = owner.graph.y((Kz) L);
						Ka points = path.P();
						while (points.W)
						{
							Ki point = points.k;
							minX = ni.YK.C(minX, point.L, 929, 950);
							minY = ni.YK.C(minY, point.t, 569, 558);
							maxX = Qf.aI.m(maxX, point.L, 'ı', 351);
							maxY = Qf.aI.m(maxY, point.t, '\u0332', 860);
							points.V();
						}
						return new KT(minX, minY, maxX - minX, maxY - minY);
					}
					if (cla == 3)
					{
						Kz edge = (Kz) X;
						np segment = (np) L;
						sX shape = segment.H.Y(segment.y.F, owner.graph.Hi(edge), owner.graph.HV(edge.F), owner.graph.HV(edge.j), segment.A);
						return shape.E;
					}
					if (cla == 2)
					{
						sH node = (sH) X;
						Hd element = (Hd) L;
						sX shape = element.Q.s(element.y.F, owner.graph.HV(node), element.A);
						return shape.E;
					}
					iJ layout = owner.graph.HV(L);
					return new KT(layout.d, layout.V, layout.I, layout.c);
				}
			}

			/// <summary>
			/// An edge touches bounds when O is true for any line of its path; other kinds test
			/// their box with KT.C.
			/// </summary>
			public bool r(KT bounds)
			{
				if (cla == 1)
				{
					sn path = owner.graph.y((Kz) L);
					Kl lines = path.x();
					while (lines.W)
					{
						Kr line = lines.E;
						if (line.O(bounds))
						{
							return true;
						}
						lines.V();
					}
					return false;
				}
				return KT.C(bounds, BoundingBox);
			}
		}

		internal sealed class Obg
		{
			/// <summary>
			/// D and E are the width and height in tiles, and F and R the tile coordinates of the
			/// top-left tile. s and H total the shifts of F and R kept by N and successful tries;
			/// N() and d() return them.
			/// </summary>
			internal int D;
			internal int E;
			internal int F;
			internal int R;
			internal int s;
			internal int H;
			/// <summary>
			/// One bit per tile in row-major order: tile (x, y) sits at index (y − R) * D + x − F.
			/// </summary>
			private zK bits;
			/// <summary>
			/// Lowest overlap seen by TryOffset in keepBest mode and the offset that produced it,
			/// reset at the start of each search.
			/// </summary>
			private int bestOverlap;
			private int bestOffsetX;
			private int bestOffsetY;
			private readonly KMM owner;

			internal Obg(KMM owner, int left, int top, int width, int height)
			{
				this.owner = owner;
				D = width;
				E = height;
				F = left;
				s = 0;
				R = top;
				H = 0;
				bits = new zK(width * height);
			}

			internal int N()
			{
				return s;
			}

			internal int d()
			{
				return H;
			}

			/// <summary>
			/// Fills rows top to bottom − 1 between columns left and right − 1, in world tile
			/// coordinates.
			/// </summary>
			internal void w(int left, int top, int right, int bottom)
			{
				for (int row = top; row < bottom; row++)
				{
					u(left, right, row, true);
				}
			}

			/// <summary>
			/// Fills holes. rowMin/rowMax hold each row's outermost set columns and
			/// columnMin/columnMax each column's outermost set rows. Starting from each row's first
			/// set column, a run opens at a column whose span covers the row, extends over the
			/// following columns that also cover it, and is set with the same bits.w used by u.
			/// </summary>
			internal void S()
			{
				int[] rowMin = new int[E];
				int[] rowMax = new int[E];
				int[] columnMin = new int[D];
				int[] columnMax = new int[D];
				for (int i = 0; i < rowMin.Length; i++)
				{
					rowMin[i] = D;
					rowMax[i] = -1;
				}
				for (int i = 0; i < columnMin.Length; i++)
				{
					columnMin[i] = E;
					columnMax[i] = -1;
				}
				for (int index = bits.z(0); index >= 0; index = bits.z(index + 1))
				{
					// The index splits into column index % D and row index / D, both relative to
					// the map.
					int x = index % D;
					int y = index / D;
					rowMin[y] = Yv.J(rowMin[y], x, 999, 935);
					columnMin[x] = Yv.J(columnMin[x], y, 781, 845);
					rowMax[y] = Hz.Xf.f(rowMax[y], x, 899, 928);
					columnMax[x] = Hz.Xf.f(columnMax[x], y, 264, 299);
				}
				int offset = 0;
				for (int row = 0; row < E; row++)
				{
					for (int start = rowMin[row]; start < rowMax[row]; start++)
					{
						if (columnMin[start] <= row && columnMax[start] >= row)
						{
							int end = start + 1;
							while (columnMin[end] <= row && columnMax[end] >= row)
							{
								end++;
							}
							// offset is the index of the row's first tile, advanced by D per row.
							bits.w(offset + start, offset + end);
						}
					}
					offset += D;
				}
			}

			/// <summary>
			/// Segment search: recenters the map on (centerX, centerY), then grows the radius until
			/// a circle point on an allowed segment is free. A crossing may replace that hit. The
			/// radius-0 case is handled below, and when radii or time run out, keepBest moves the
			/// map to the best offset recorded.
			/// </summary>
			internal Obq w(Obg obstacles, int centerX, int centerY, int step, int maxRadius, bool keepBest, KMn region, KY segments, KY crossings, bool strictSegments)
			{
				bestOverlap = int.MaxValue;
				bestOffsetX = 0;
				bestOffsetY = 0;
				int midX = F + D / 2;
				int midY = R + E / 2;
				// N aligns the map's middle tile with the group's center tile and adds the shift
				// to s and H. Example: F 10 and D 9 give midX 14, and centerX 16 shifts F by 2.
				N(centerX - midX, centerY - midY);
				// Re-read after the shift, these name the center tile that radii and crossing
				// offsets are measured from.
				midX = F + D / 2;
				midY = R + E / 2;
				Obq found = null;
				// Once the time limit is hit, the loop ends, so the search falls through to the
				// keepBest handling.
				for (int radius = 0; radius < maxRadius && owner.F(); radius += step)
				{
					found = w(obstacles, radius, region, segments, keepBest, strictSegments);
					if (found == null)
					{
						continue;
					}
					// distance is KlY.W of the squared tile offset between the search center and
					// found.
					double distance = KlY.W((midX - found.y) * (midX - found.y) + (midY - found.h) * (midY - found.h), 62, 83);
					if (crossings != null && !crossings.h)
					{
						// TryOffset already moved the map to found. Adding midX − found.y moves it
						// back, so crossing offsets measured from the center apply to the same
						// origin; the subtraction below restores found if no crossing is taken.
						int dx = midX - found.y;
						int dy = midY - found.h;
						F += dx;
						R += dy;
						s += dx;
						H += dy;
						IComparer comparer = new Obf(owner, midX, midY);
						crossings.V(comparer);
						KB cursor = crossings.h();
						while (cursor.W)
						{
							Obq crossing = (Obq) cursor.l;
							// A crossing replaces found when Obf ranks it first and TryOffset
							// accepts it. It must also be near: its Ki.k from the center below
							// Qf.aI.m of the snap radius in tiles and distance, or its Ki.k from
							// found below 15 world units in tiles.
							if (comparer.Compare(crossing, found) < 0
								&& (Ki.k(midX, midY, crossing.y, crossing.h) < Qf.aI.m(owner.snapRadius / owner.gridSize, distance, 'ǁ', 431)
									|| Ki.k(found.y, found.h, crossing.y, crossing.h) < 15d / owner.gridSize)
								&& TryOffset(obstacles, crossing.y - midX, crossing.h - midY, region, keepBest))
							{
								return crossing;
							}
							cursor.V();
						}
						F -= dx;
						R -= dy;
						s -= dx;
						H -= dy;
					}
					// A hit at radius 0 returns null unless a crossing was taken first;
					// PlaceOnSegments then returns null and the caller falls back to PlaceFree.
					if (radius == 0)
					{
						return null;
					}
					return found;
				}
				// Without keepBest nothing is placed. With it, the map takes the lowest-overlap
				// offset that TryOffset recorded.
				if (!keepBest)
				{
					return null;
				}
				F += bestOffsetX;
				R += bestOffsetY;
				s += bestOffsetX;
				H += bestOffsetY;
				return found;
			}

			/// <summary>
			/// Free search: recenters like the segment search, then tests the ring at each radius
			/// through u. A fit at radius 0 returns false because the group is already free. With
			/// keepBest, running out of radii or time applies the lowest-overlap offset and returns
			/// true, even if that spot overlaps.
			/// </summary>
			internal bool w(Obg obstacles, int centerX, int centerY, int step, int maxRadius, KMn region, bool keepBest)
			{
				bestOverlap = int.MaxValue;
				bestOffsetX = 0;
				bestOffsetY = 0;
				int midX = F + D / 2;
				int midY = R + E / 2;
				N(centerX - midX, centerY - midY);
				for (int radius = 0; radius < maxRadius && owner.F(); radius += step)
				{
					if (u(obstacles, 0, 0, radius, region, keepBest))
					{
						if (radius == 0)
						{
							return false;
						}
						return true;
					}
				}
				if (!keepBest)
				{
					return false;
				}
				F += bestOffsetX;
				R += bestOffsetY;
				s += bestOffsetX;
				H += bestOffsetY;
				return true;
			}

			/// <summary>
			/// At radius 0, only the center tile is tested against each allowed segment: all of
			/// them, or only those with F set under strictSegments. For a larger radius, the circle
			/// is cut with each segment's line, and points that segment.U accepts become
			/// candidates. They are tried in Obf order without a reference, i.e. by f.W and
			/// priority.
			/// </summary>
			internal Obq w(Obg obstacles, int radius, KMn region, KY segments, bool keepBest, bool strictSegments)
			{
				int midX = F + D / 2;
				int midY = R + E / 2;
				if (radius == 0)
				{
					KB cursor = segments.h();
					while (cursor.W)
					{
						ObJ segment = (ObJ) cursor.l;
						if (!strictSegments || segment.F)
						{
							Ki center = new Ki((double) midX, (double) midY);
							if (segment.U(center) && TryOffset(obstacles, 0, 0, region, keepBest))
							{
								return new Obq(center, segment.a(), segment);
							}
						}
						cursor.V();
					}
					return null;
				}
				Kcn circle = new Kcn(new Ki((double) midX, (double) midY), radius);
				KY candidates = new KY();
				KB segmentCursor = segments.h();
				while (segmentCursor.W)
				{
					ObJ segment = (ObJ) segmentCursor.l;
					if (!strictSegments || segment.F)
					{
						Ki[] points;
						// Ends with different w make the segment horizontal, so the circle is cut
						// at its u; otherwise at its w.
						if (segment.y.w != ((Kr) segment).a.w)
						{
							points = circle.bY(segment.y.u);
						}
						else
						{
							points = circle.J(segment.y.w);
						}
						if (points != null)
						{
							for (int i = 0; i < points.Length; i++)
							{
								if (segment.U(points[i]))
								{
									int priority = segment.a();
									candidates.Add(new Obq(points[i], priority, segment));
								}
							}
						}
					}
					segmentCursor.V();
				}
				IComparer comparer = new Obf(owner);
				candidates.V(comparer);
				KB candidateCursor = candidates.h();
				while (candidateCursor.W)
				{
					Obq candidate = (Obq) candidateCursor.l;
					if (TryOffset(obstacles, candidate.y - midX, candidate.h - midY, region, keepBest))
					{
						return candidate;
					}
					candidateCursor.V();
				}
				return null;
			}

			/// <summary>
			/// Tests the eight symmetric points of a circle of this radius around the offset,
			/// walking one octant with an integer error term. It stops at the first point TryOffset
			/// accepts.
			/// </summary>
			internal bool u(Obg obstacles, int offsetX, int offsetY, int radius, KMn region, bool keepBest)
			{
				if (radius == 0)
				{
					return TryOffset(obstacles, offsetX, offsetY, region, keepBest);
				}
				int major = radius;
				int minor = 0;
				int limit = radius * radius;
				int error = limit;
				while (major >= minor)
				{
					if (TryOffset(obstacles, offsetX + major, offsetY + minor, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX + major, offsetY - minor, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX - major, offsetY + minor, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX - major, offsetY - minor, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX + minor, offsetY + major, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX + minor, offsetY - major, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX - minor, offsetY + major, region, keepBest))
					{
						return true;
					}
					if (TryOffset(obstacles, offsetX - minor, offsetY - major, region, keepBest))
					{
						return true;
					}
					// Trace for radius 2: limit 4 and error 4 test (±2, 0) and (0, ±2). error >=
					// limit then gives error 2, major 1 and minor 1, testing (±1, ±1); error
					// becomes 5, minor 2, and the loop ends. At minor 0, the +minor and −minor
					// tests repeat the same point.
					if (error >= limit)
					{
						error += 2 - 2 * major + 2 * minor;
						major--;
						minor++;
					}
					else
					{
						error += 1 + 2 * minor;
						minor++;
					}
				}
				return false;
			}

			/// <summary>
			/// Tests moving the map by (dx, dy) tiles; with a region, region.a must accept the
			/// moved center. Without keepBest, the exact test x decides. With keepBest,
			/// CountOverlap runs on the moved map, the lowest count and its offset are recorded,
			/// and the move is kept only at zero. On success F, R, s and H include the offset; on
			/// failure F and R are restored.
			/// </summary>
			private bool TryOffset(Obg obstacles, int dx, int dy, KMn region, bool keepBest)
			{
				// Center in tiles: F 10, D 5 and dx 3 give 3 + 10 + 2.5 = 15.5.
				Ki center = new Ki(dx + F + D * 0.5, dy + R + E * 0.5);
				if (region != null && !region.a(center))
				{
					return false;
				}
				if (!keepBest)
				{
					return TryFreeOffset(obstacles, dx, dy);
				}
				F += dx;
				R += dy;
				int overlap = CountOverlap(obstacles);
				if (overlap < bestOverlap)
				{
					bestOverlap = overlap;
					bestOffsetX = dx;
					bestOffsetY = dy;
				}
				if (overlap == 0)
				{
					s += dx;
					H += dy;
					return true;
				}
				F -= dx;
				R -= dy;
				return false;
			}

			private bool TryFreeOffset(Obg obstacles, int dx, int dy)
			{
				F += dx;
				R += dy;
				if (!x(obstacles))
				{
					s += dx;
					H += dy;
					return true;
				}
				F -= dx;
				R -= dy;
				return false;
			}

			/// <summary>
			/// Counts the tiles set in both maps over the window from minX/minY to maxX/maxY, built
			/// from both maps' edges. g reads false outside a map, so a tile beyond either map adds
			/// nothing.
			/// </summary>
			private int CountOverlap(Obg other)
			{
				int minX = Hz.Xf.f(F, other.F, 191, 156);
				int maxX = Yv.J(F + D, other.F + other.D, 224, 160);
				int minY = Hz.Xf.f(R, other.R, 924, 959);
				int maxY = Yv.J(R + E, other.R + other.E, 624, 560);
				int count = 0;
				for (int x = minX; x < maxX; x++)
				{
					for (int y = minY; y < maxY; y++)
					{
						if (g(x, y) && other.g(x, y))
						{
							count++;
						}
					}
				}
				return count;
			}

			/// <summary>
			/// Example: F 10, R 20, D 5: tile (12, 21) maps to index 1 * 5 + 2 = 7. Tiles outside
			/// the map read as clear.
			/// </summary>
			public bool g(int x, int y)
			{
				if (x >= F && x < F + D && y >= R && y < R + E)
				{
					int index = (y - R) * D + x - F;
					return bits.y(index);
				}
				return false;
			}

			/// <summary>
			/// Unlike g, writing outside the map throws IndexOutOfRangeException, so the map must
			/// cover every tile that is marked.
			/// </summary>
			public void u(int x, int y, bool value)
			{
				if (x >= F && x < F + D && y >= R && y < R + E)
				{
					int index = (y - R) * D + x - F;
					if (value)
					{
						bits.F(index);
					}
					else
					{
						bits.J(index);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Sets or clears tiles fromX up to, but not including, toX in one row; toX may equal
			/// F + D, so the full width can be filled.
			/// </summary>
			public void u(int fromX, int toX, int y, bool value)
			{
				// A row is contiguous in bits, so the run becomes one index range starting at (y −
				// R) * D + fromX − F.
				if (fromX >= F && toX <= F + D && y >= R && y < R + E)
				{
					int from = (y - R) * D + fromX - F;
					int to = (y - R) * D + toX - F;
					if (value)
					{
						bits.w(from, to);
					}
					else
					{
						bits.M(from, to);
					}
					return;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Moves the map and adds the shift to s and H, which callers turn into the world move.
			/// </summary>
			public void N(int dx, int dy)
			{
				F += dx;
				R += dy;
				s += dx;
				H += dy;
			}

			public bool x(Obg other)
			{
				if (other.F >= F + D)
				{
					return false;
				}
				if (other.R >= R + E)
				{
					return false;
				}
				if (other.F + other.D <= F)
				{
					return false;
				}
				if (other.R + other.E <= R)
				{
					return false;
				}
				int minX = Hz.Xf.f(F, other.F, 986, 1017);
				int maxX = Yv.J(F + D, other.F + other.D, 74, 10);
				int minY = Hz.Xf.f(R, other.R, 856, 891);
				int maxY = Hz.Xf.f(R + E, other.R + other.E, 608, 579);
				if (minX >= maxX)
				{
					return false;
				}
				if (minY >= maxY)
				{
					return false;
				}
				int own = I(minX, minY, minX, minY, maxX, maxY);
				int others = other.I(minX, minY, minX, minY, maxX, maxY);
				while (own >= 0 && others >= 0)
				{
					int ownX = own % D + F;
					int otherX = others % other.D + other.F;
					int ownY = own / D + R;
					int otherY = others / other.D + other.R;
					if (ownY == otherY)
					{
						if (ownX == otherX)
						{
							return true;
						}
						if (ownX >= otherX)
						{
							others = other.I(ownX, ownY, minX, minY, maxX, maxY);
						}
						else
						{
							own = I(otherX, otherY, minX, minY, maxX, maxY);
						}
					}
					else if (ownY >= otherY)
					{
						others = other.I(ownX, ownY, minX, minY, maxX, maxY);
					}
					else
					{
						own = I(otherX, otherY, minX, minY, maxX, maxY);
					}
				}
				return false;
			}

			/// <summary>
			/// Returns the local index of the first set tile at or after world tile (x, y), in
			/// row-major order, that lies inside the window, or −1. Example: D 10, window columns
			/// 2–5 and index 17 (column 7): index jumps to 20; if bits.z then gives 21 (column 1),
			/// it moves on to 22.
			/// </summary>
			public int I(int x, int y, int minX, int minY, int maxX, int maxY)
			{
				int index = x - F + (y - R) * D;
				minX -= F;
				maxX -= F;
				minY -= R;
				maxY -= R;
				bool inside = index >= 0
					&& index % D >= minX && index % D < maxX
					&& index / D >= minY && index / D < maxY;
				while (true)
				{
					if (!inside)
					{
						if (index % D >= minX)
						{
							index += D - index % D;
						}
						else
						{
							index += minX - index % D;
						}
					}
					index = bits.z(index);
					if (index < 0)
					{
						return -1;
					}
					inside = index % D >= minX && index % D < maxX
						&& index / D >= minY && index / D < maxY;
					if (inside)
					{
						return index;
					}
				}
			}

			/// <summary>
			/// Draws the map row by row, with '#' for set and '.' for clear tiles, after a header
			/// holding F and R.
			/// </summary>
			public override string ToString()
			{
				StringBuilder bs = new StringBuilder(D * E + E + 1);
				int off = 0;
				for (int h = 0; h < E; h++)
				{
					for (int w = 0; w < D; w++)
					{
						if (bits.y(off))
						{
							KlK.Oww.V<StringBuilder>(bs, '#', 431, 471);
						}
						else
						{
							KlK.Oww.V<StringBuilder>(bs, '.', 591, 567);
						}
						off++;
					}
					KlK.Oww.V<StringBuilder>(bs, '\n', 92, 36);
				}
				return "x: " + F + " y: " + R + "\n" + bs;
			}
		}
	}
}
