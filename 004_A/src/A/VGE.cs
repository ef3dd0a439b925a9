/*
 * Spreads apart parallel edge segments that lie on roughly the same line so they stop overlapping,
 * by moving their bend points while node sides and locked segments act as obstacles. PF first
 * collects pairwise ordering votes between segments in two passes into one shared array: once
 * directly, and once through an AJE wrapper whose inner stage sets orientation 3. ComputeRanks
 * turns those votes into per-edge ranks, and PF then runs the distribution sweep twice in the same
 * way, once with the X grid origin and once with the Y one. Each sweep builds sorted events from
 * CreateSegments and CreateNodeSides, groups segments whose Position is close, splits each group
 * into clusters of overlapping extents and hands every cluster to SegmentDistributor.
 * SegmentRankComparer reads the rank arrays, so ComputeRanks has to finish before either
 * distribution pass.
 */
using System;
using System.Collections;
using TelriVan=zaldaNia.jalsaTro.Algorithms.Graph;
namespace A {
	public class VGE:JG {
		/// <summary>
		/// Tolerance for treating coordinates as equal. A segment's two ends must share T within
		/// it, and a port must match a candidate point within it. A distributor overlap above it
		/// leaves the cluster unmoved.
		/// </summary>
		private const double Epsilon=0.001;
		/// <summary>
		/// Segments whose Position differs from the first segment of the current group by less than
		/// this count as one line. E.g. positions 100, 103 and 104.9 form one group, while 106
		/// starts a new one.
		/// </summary>
		private const double SameLineTolerance=5d;
		/// <summary>
		/// Widening applied to node side extents along R in the sweeps. DistributeGroup also uses
		/// it: a moved segment's obstacle is shrunk only when the segment is longer than twice this
		/// (4).
		/// </summary>
		private const double NodeMargin=2d;
		/// <summary>
		/// Graph of the current PF call; ComputeRanks sizes its arrays from its ES, and
		/// DistributeGroup writes moved paths back through it.
		/// </summary>
		private FZE currentGraph;
		/// <summary>
		/// When set (PNE), CreateSegments locks the first and last segment of every affected edge.
		/// </summary>
		private bool fixFirstAndLastSegments;
		/// <summary>
		/// Passed to each SegmentDistributor in DistributeGroup as its key comparer.
		/// </summary>
		private IComparer segmentComparer;
		/// <summary>
		/// Rank per Edge.U for segments whose W.R is at least their BE.R, taken from the first ES
		/// slots computed by ComputeRanks.
		/// </summary>
		private int[] decreasingRanks;
		/// <summary>
		/// Rank per Edge.U for segments whose W.R is below their BE.R, taken from slots ES to
		/// 2·ES-1.
		/// </summary>
		private int[] increasingRanks;
		/// <summary>
		/// Key under which CreateSegments looks up the OBE deciding which edges may move; defaults
		/// to AT.
		/// </summary>
		private object affectedEdgesKey;
		private bool gridEnabled;
		private double gridOriginX;
		private double gridOriginY;
		private bool useOriginX;
		private bool gridRefinementEnabled;
		private bool iterationEnabled;
		/// <summary>
		/// Cast to VME in MatchesFixedPortCandidate. It is 0 for the direct passes in PF and 3
		/// inside ConstraintStage and DistributionStage.
		/// </summary>
		private sbyte orientation;
		/// <summary>
		/// Returned by LNE. It is the starting spacing between distributed segments and the
		/// per-segment reach used by ComputeLimits.
		/// </summary>
		private double minimumSegmentDistance=10d;
		/// <summary>
		/// Grid step for the distributor when gridEnabled. DistributeGroup halves a local copy of
		/// it during refinement.
		/// </summary>
		private double gridSpacing=10d;
		/// <summary>
		/// Iteration and grid refinement start enabled, while the grid itself starts disabled.
		/// </summary>
		public VGE() {
			affectedEdgesKey=AT;
			gridRefinementEnabled=true;
			iterationEnabled=true;
			segmentComparer=new SegmentRankComparer(this);
		}
		/// <summary>
		/// Default key for the affected-edges provider; it can be replaced through JN.
		/// </summary>
		public static readonly object AT="y.layout.router.OrthogonalSegmentDistributionStage.AFFECTED_EDGES";
		/// <summary>
		/// Delegates to the core stage AV, and returns true when there is no core.
		/// </summary>
		public override bool RF(FZE graph) {
			YCE core=AV;
			return core==null||core.RF(graph);
		}
		/// <summary>
		/// Order matters here. Both constraint passes must fill constraints before ComputeRanks
		/// reads it, and ComputeRanks must run before either Distribute pass because
		/// SegmentRankComparer reads its rank arrays.
		/// </summary>
		public override void PF(FZE graph) {
			currentGraph=graph;
			TK(graph);
			if(graph.SS==0) {
				return;
			}
			// Each edge gets two slots: slot U for the direction where W.R ≥ BE.R, and U+ES for
			// the other. constraints is the strict lower triangle of a count×count matrix; e.g.
			// ES=5 gives count 10 and 45 entries.
			int count=graph.ES*2;
			sbyte[] constraints=new sbyte[(count*(count-1))/2];
			// Orientation 0 is used for the direct pass; ConstraintStage switches it to 3 for the
			// pass run inside the AJE wrapper.
			orientation=0;
			CollectConstraints(graph,constraints);
			// Votes from the wrapped pass are added into the same array and do not replace those
			// of the first pass.
			AJE rotatedConstraints=new AJE(VME.AV);
			rotatedConstraints.AV=new ConstraintStage(this,constraints);
			rotatedConstraints.PF(graph);
			ComputeRanks(constraints);
			// useOriginX selects gridOriginX for the direct distribution and gridOriginY for the
			// wrapped one.
			useOriginX=true;
			orientation=0;
			Distribute(graph);
			AJE rotatedDistribution=new AJE(VME.AV);
			useOriginX=false;
			rotatedDistribution.AV=new DistributionStage(this);
			rotatedDistribution.PF(graph);
		}
		/// <summary>
		/// Builds one sorted event list of segments and node sides, then lets
		/// CollectGroupConstraints record votes between overlapping segments on the same line.
		/// </summary>
		private void CollectConstraints(FZE graph,sbyte[] constraints) {
			DBE events=CreateSegments(graph);
			events.D((DES)CreateNodeSides(graph));
			// SweepItem.CompareTo orders items by Position. On ties, East sides come before
			// segments, and segments before West sides.
			TLE.Z(events,(IComparer)null);
			CollectGroupConstraints(events,constraints);
		}
		/// <summary>
		/// Uses the same event list as CollectConstraints, but each group is moved instead of only
		/// compared.
		/// </summary>
		private void Distribute(FZE graph) {
			DBE events=CreateSegments(graph);
			events.D((DES)CreateNodeSides(graph));
			TLE.Z(events,(IComparer)null);
			DistributeSegments(events);
		}
		/// <summary>
		/// Sweeps the events in order, collecting segments into a group while each stays within
		/// SameLineTolerance of the group's first Position. A new line, or any node side, flushes
		/// the group through DistributeLine, which also clears it. boundaries collects obstacles
		/// behind the sweep: node sides, segments left in place and segments already moved.
		/// </summary>
		private void DistributeSegments(DBE events) {
			DBE group=new IES();
			double groupPosition=double.MinValue;
			// Obstacle map whose unset value is double.MinValue; it is handed to the distributor
			// as LowerBounds.
			QU boundaries=new QU(double.MinValue);
			for(int i=0;i<events.Count;i++) {
				SweepItem item=(SweepItem)events.NS(i);
				sbyte kind=item.Kind;
				if(kind==SweepItem.SegmentKind) {
					if(Math.Abs(item.Position-groupPosition)<SameLineTolerance) {
						group.M(item);
					}
					else {
						if(group.Count>0) {
							DistributeLine(group,boundaries,i,events);
						}
						// DistributeLine has cleared the group, so this segment starts the next
						// group and sets its reference position.
						group.M(item);
						groupPosition=item.Position;
					}
				}
				else if(kind==SweepItem.WestSideKind) {
					if(group.Count>0) {
						DistributeLine(group,boundaries,i,events);
					}
					NodeSideItem side=(NodeSideItem)item;
					// West sides enter with their R extent widened by NodeMargin at each end,
					// while East sides below use the plain extent.
					boundaries.I(side.Line.W.R-NodeMargin,side.Line.BE.R+NodeMargin,item.Position);
				}
				else if(kind==SweepItem.EastSideKind) {
					if(group.Count>0) {
						DistributeLine(group,boundaries,i,events);
					}
					NodeSideItem side=(NodeSideItem)item;
					boundaries.I(side.Line.W.R,side.Line.BE.R,item.Position);
				}
			}
			// Flushes the final group; index events.Count tells ComputeLimits there are no later
			// events to scan.
			DistributeLine(group,boundaries,events.Count,events);
		}
		/// <summary>
		/// Uses the same grouping as DistributeSegments, with two differences. Groups of a single
		/// segment cast no votes, and node sides only end a group instead of becoming obstacles.
		/// </summary>
		private void CollectGroupConstraints(DBE events,sbyte[] constraints) {
			DBE group=new IES();
			double groupPosition=double.MinValue;
			for(int i=0;i<events.Count;i++) {
				SweepItem item=(SweepItem)events.NS(i);
				sbyte kind=item.Kind;
				if(kind==SweepItem.SegmentKind) {
					if(Math.Abs(item.Position-groupPosition)<SameLineTolerance) {
						group.M(item);
					}
					else {
						if(group.Count>1) {
							ConstrainOverlappingSegments(group,constraints);
						}
						group.Clear();
						group.M(item);
						groupPosition=item.Position;
					}
				}
				else if(kind==SweepItem.WestSideKind||kind==SweepItem.EastSideKind) {
					if(group.Count>1) {
						ConstrainOverlappingSegments(group,constraints);
					}
					group.Clear();
				}
			}
			if(group.Count>1) {
				ConstrainOverlappingSegments(group,constraints);
			}
			group.Clear();
		}
		/// <summary>
		/// Turns the vote matrix into an order of the 2·ES direction slots. A positive entry at (i,
		/// j) adds a helper edge i→j, a negative one adds j→i, and zero adds nothing.
		/// </summary>
		private void ComputeRanks(sbyte[] constraints) {
			TelriVan graph=new TelriVan();
			KSE[] nodes=new KSE[currentGraph.ES*2];
			for(int i=0;i<currentGraph.ES*2;i++) {
				nodes[i]=graph.IE();
			}
			for(int i=1;i<currentGraph.ES*2;i++) {
				for(int j=0;j<i;j++) {
					sbyte value=constraints[(i*(i-1))/2+j];
					if(value>0) {
						graph.ZE(nodes[i],nodes[j]);
					}
					else if(value<0) {
						graph.ZE(nodes[j],nodes[i]);
					}
				}
			}
			// The code uses each helper node's U as its slot number, which matches the order in
			// which the nodes were created above.
			int[] ranks=new int[graph.XE];
			int half=graph.XE/2;
			bool changed=true;
			// Each round recomputes ranks with ISE.P. At the first edge whose source rank is below
			// its target rank, it removes that edge and the edge GE returns between the two
			// partner slots (slot ± ES), then starts over. The loop ends in a round that finds no
			// such edge.
			while(changed) {
				changed=false;
				ISE.P(graph,ranks);
				for(YBE cursor=graph.ZS();cursor.O;cursor.G()) {
					ABE edge=cursor.PE;
					int source=edge.O.U;
					int target=edge.G.U;
					if(ranks[source]<ranks[target]) {
						source=source>=half?source-half:source+half;
						target=target>=half?target-half:target+half;
						graph.ME(edge);
						graph.ME(nodes[source].GE(nodes[target]));
						changed=true;
						break;
					}
				}
			}
			// Second phase: a priority-queue walk over the remaining helper graph gives each slot
			// its final number in pop order.
			KMC queue=new ZMC(graph);
			int nextPriority=1;
			int[] inDegrees=new int[graph.XE];
			for(int i=0;i<ranks.Length;i++) {
				ranks[i]=0;
			}
			for(int i=0;i<nodes.Length;i++) {
				KSE node=nodes[i];
				// Slots with incoming edges wait until all their predecessors are numbered; FE
				// gives their starting count.
				if(node.FE!=0) {
					inDegrees[i]=node.FE;
					continue;
				}
				// The partner is the same edge's other-direction slot. If the partner already has
				// a nonzero rank, this slot enters with that rank negated, tying both directions
				// together. Otherwise it gets the next fresh priority, e.g. 1, 2, 3 in slot order.
				int partner=i<half?i+half:i-half;
				if(ranks[partner]==0) {
					ranks[i]=nextPriority;
					queue.Q(node,nextPriority++);
				}
				else {
					ranks[i]=-ranks[partner];
					queue.Q(node,ranks[i]);
				}
			}
			int rank=1;
			while(!queue.I) {
				KSE node=queue.D();
				// The rank comes from pop order, and overwrites any priority stored in ranks
				// earlier.
				ranks[node.U]=rank++;
				for(ABE edge=node.AE;edge!=null;edge=edge.SE) {
					KSE target=edge.G;
					int degree=inDegrees[target.U];
					inDegrees[target.U]--;
					// degree is read before the decrement, so a value of 1 means the last
					// predecessor was just numbered and the target is ready.
					if(degree==1) {
						KSE partner=target.U<half?nodes[target.U+half]:nodes[target.U-half];
						if(ranks[partner.U]==0) {
							ranks[target.U]=nextPriority;
							queue.Q(target,nextPriority++);
						}
						else {
							queue.Q(target,-ranks[partner.U]);
						}
					}
				}
			}
			// Negation reverses the order: the first popped slot ends at -1, the largest value,
			// and later slots get smaller values.
			for(int i=0;i<ranks.Length;i++) {
				ranks[i]=-ranks[i];
			}
			decreasingRanks=new int[currentGraph.ES];
			increasingRanks=new int[currentGraph.ES];
			// Slots 0..ES-1 belong to decreasing segments and ES..2·ES-1 to increasing ones,
			// matching the offset added in AddConstraint.
			Array.Copy(ranks,0,decreasingRanks,0,decreasingRanks.Length);
			Array.Copy(ranks,decreasingRanks.Length,increasingRanks,0,increasingRanks.Length);
		}
		/// <summary>
		/// With no provider registered under the key, every ABE is accepted, so every edge may
		/// move.
		/// </summary>
		private OBE GetAffectedEdges(FZE graph) {
			OBE affectedEdges=graph.RE(affectedEdgesKey);
			if(affectedEdges==null) {
				affectedEdges=new AllEdgesProvider();
			}
			return affectedEdges;
		}
		/// <summary>
		/// Splits a same-line group into clusters whose R extents overlap, and distributes each
		/// cluster of two or more. Whatever is not moved becomes an obstacle. index is the event
		/// that ended the group, which ComputeLimits uses to scan ahead. The group is always
		/// cleared before returning.
		/// </summary>
		private void DistributeLine(DBE group,QU boundaries,int index,DBE events) {
			if(group.Count<2) {
				if(group.Count>0) {
					SegmentItem segment=(SegmentItem)group.NS(0);
					AddObstacle(boundaries,segment);
				}
				group.Clear();
				return;
			}
			// Only unlocked segments take part. Each adds a start event at its lower R and an end
			// event at its higher R, whichever of W and BE that is.
			DBE intervalEvents=new IES(group.Count*2);
			HG cursor=group.HE();
			while(cursor.I) {
				SegmentItem segment=(SegmentItem)cursor.Z();
				if(!segment.Locked) {
					double start=segment.Line.W.R;
					double end=segment.Line.BE.R;
					if(start>end) {
						intervalEvents.M(new IntervalEvent(SweepItem.StartKind,end,segment));
						intervalEvents.M(new IntervalEvent(SweepItem.EndKind,start,segment));
					}
					else {
						intervalEvents.M(new IntervalEvent(SweepItem.StartKind,start,segment));
						intervalEvents.M(new IntervalEvent(SweepItem.EndKind,end,segment));
					}
				}
				else {
					// Locked segments stay in place and block the rest of the line as obstacles.
					AddObstacle(boundaries,segment);
				}
			}
			// IntervalEvent.CompareTo puts End before Start at equal positions. Segments that only
			// touch, like [0,10] and [10,20], therefore end up in separate clusters.
			TLE.Z(intervalEvents,(IComparer)null);
			int open=0;
			double min=0d;
			double max=0d;
			DBE overlapping=new IES();
			HG eventCursor=intervalEvents.HE();
			// open counts the active intervals, and when it returns to 0 the collected segments
			// form one connected cluster. min is reset at each cluster start; max only grows,
			// which fits the ascending event order.
			while(eventCursor.I) {
				IntervalEvent current=(IntervalEvent)eventCursor.Z();
				if(current.Kind==SweepItem.StartKind) {
					if(open==0) {
						min=current.Position;
					}
					else {
						min=Math.Min(current.Position,min);
					}
					overlapping.M(current.Segment);
					open++;
				}
				else {
					open--;
					max=Math.Max(current.Position,max);
					if(open==0) {
						if(overlapping.Count>1) {
							// The cluster's R range, widened by 10 on each side, limits which node
							// sides ComputeLimits records.
							QU limits=ComputeLimits(index,events,overlapping,min-10d,max+10d);
							DistributeGroup(overlapping,boundaries,limits);
						}
						overlapping.Clear();
					}
				}
			}
			group.Clear();
		}
		/// <summary>
		/// Records a segment's R extent at its current position W.T in boundaries, with the two
		/// ends put in order first.
		/// </summary>
		private void AddObstacle(QU boundaries,SegmentItem segment) {
			double a=segment.Line.W.R;
			double b=segment.Line.BE.R;
			double min=Math.Min(a,b);
			double max=Math.Max(a,b);
			boundaries.I(min,max,segment.Line.W.T);
		}
		/// <summary>
		/// Uses the same clustering as DistributeLine, except that locked segments are ignored and
		/// each cluster of two or more only casts votes through AddPairConstraints.
		/// </summary>
		private void ConstrainOverlappingSegments(DBE group,sbyte[] constraints) {
			DBE intervalEvents=new IES(group.Count*2);
			HG cursor=group.HE();
			while(cursor.I) {
				SegmentItem segment=(SegmentItem)cursor.Z();
				if(!segment.Locked) {
					double start=segment.Line.W.R;
					double end=segment.Line.BE.R;
					if(start>end) {
						intervalEvents.M(new IntervalEvent(SweepItem.StartKind,end,segment));
						intervalEvents.M(new IntervalEvent(SweepItem.EndKind,start,segment));
					}
					else {
						intervalEvents.M(new IntervalEvent(SweepItem.StartKind,start,segment));
						intervalEvents.M(new IntervalEvent(SweepItem.EndKind,end,segment));
					}
				}
			}
			TLE.Z(intervalEvents,(IComparer)null);
			int open=0;
			DBE overlapping=new IES();
			HG eventCursor=intervalEvents.HE();
			while(eventCursor.I) {
				IntervalEvent current=(IntervalEvent)eventCursor.Z();
				if(current.Kind==SweepItem.StartKind) {
					overlapping.M(current.Segment);
					open++;
				}
				else {
					open--;
					if(open==0) {
						if(overlapping.Count>1) {
							AddPairConstraints(overlapping,constraints);
						}
						overlapping.Clear();
					}
				}
			}
		}
		/// <summary>
		/// Builds the upper-bound map for a cluster from the events ahead of the line, starting at
		/// index. Node sides whose R extent meets [from, to] are recorded, clipped to that range. A
		/// final entry 20 wider than the range is recorded at the last position looked at.
		/// </summary>
		private QU ComputeLimits(int index,DBE events,DBE group,double from,double to) {
			int count=group.Count;
			double nodeLimit=double.MinValue;
			HG cursor=group.HE();
			while(cursor.I) {
				SegmentItem segment=(SegmentItem)cursor.Z();
				ABE edge=segment.Edge;
				// A first or last segment lets the scan reach 1 past the right edge (R + F) of the
				// box of edge.O; both branches take the box from edge.O.
				if(segment.IsFirst) {
					FQE box=((FZE)edge.H).IC(edge.O);
					double right=box.R+box.F;
					nodeLimit=Math.Max(nodeLimit,right+1d);
				}
				if(segment.IsLast) {
					FQE box=((FZE)edge.H).IC(edge.O);
					double right=box.R+box.F;
					nodeLimit=Math.Max(nodeLimit,right+1d);
				}
			}
			QU limits=new QU(double.MaxValue);
			// Without such a segment, the scan reaches one spacing per segment plus one past the
			// last event before index. E.g. last position 200, LNE 10 and 3 segments give 240.
			// index is at least 1 here, because the flushed group came from earlier events.
			double maxPosition=((SweepItem)events.NS(index-1)).Position+LNE*(count+1);
			double position=maxPosition;
			for(int i=index;i<events.Count;i++) {
				SweepItem item=(SweepItem)events.NS(i);
				position=item.Position;
				if(nodeLimit>double.MinValue) {
					if(position>nodeLimit) {
						break;
					}
				}
				else if(position>maxPosition) {
					break;
				}
				sbyte kind=item.Kind;
				if(kind==SweepItem.WestSideKind) {
					NodeSideItem side=(NodeSideItem)item;
					double start=side.Line.W.R;
					double end=side.Line.BE.R;
					if(end>from&&start<to) {
						start=Math.Max(from,start);
						end=Math.Min(end,to);
						limits.K(start,end,item.Position);
					}
				}
				else if(kind==SweepItem.EastSideKind) {
					NodeSideItem side=(NodeSideItem)item;
					// East sides get the NodeMargin widening here, the opposite of
					// DistributeSegments, where West sides get it.
					double start=side.Line.W.R-NodeMargin;
					double end=side.Line.BE.R+NodeMargin;
					if(end>from&&start<to) {
						start=Math.Max(start,from);
						end=Math.Min(end,to);
						limits.K(start,end,item.Position);
					}
				}
			}
			// position is the last event position examined, or maxPosition if no event was
			// examined.
			limits.K(from-20d,to+20d,position);
			return limits;
		}
		/// <summary>
		/// Runs the distributor on one cluster, retrying with smaller spacing and, when grid
		/// refinement is on, with finer grids until the overlap vanishes. Positions are written
		/// back only if the final overlap is at most Epsilon; otherwise the cluster stays as it
		/// was.
		/// </summary>
		private void DistributeGroup(DBE group,QU boundaries,QU limits) {
			SegmentDistributor distributor=new SegmentDistributor();
			// A NaN default lets the write-back loop skip intervals the distributor did not place,
			// such as those shorter than its MinLength.
			distributor.DefaultPosition=double.NaN;
			distributor.Comparer=segmentComparer;
			if(gridEnabled) {
				distributor.GridSpacing=gridSpacing;
				distributor.GridOrigin=useOriginX?gridOriginX:gridOriginY;
			}
			double step=gridSpacing;
			int iterations=0;
			do {
				// Spacing restarts at LNE for every grid step.
				double spacing=LNE;
				do {
					distributor.Clear();
					HG cursor=group.HE();
					while(cursor.I) {
						SegmentItem segment=(SegmentItem)cursor.Z();
						CY line=segment.Line;
						// Intervals run along R from W to BE. The flags tell whether the
						// neighbouring segment at each end lies on the lower-T side, and
						// PassesThrough sets Straight.
						distributor.Add(segment,0d,spacing,line.W.R,segment.EntersFromLeft(),line.BE.R,segment.LeavesToLeft(),segment.PassesThrough());
					}
					distributor.UpperBounds=limits;
					distributor.LowerBounds=boundaries;
					distributor.Distribute();
					double overlap=distributor.Overlap;
					// Spreads the leftover overlap over the gaps; e.g. LNE 10, three segments and
					// overlap 8 give spacing 10 - 8/4 = 8.
					spacing-=overlap/(group.Count+1);
					iterations++;
				} while(iterationEnabled&&distributor.Overlap>Epsilon&&spacing>0.1&&iterations<=20);
				step/=2d;
				distributor.GridSpacing=step;
			} while(gridEnabled&&gridRefinementEnabled&&distributor.Overlap>0d&&step>=1d);
			if(distributor.Overlap>Epsilon) {
				return;
			}
			HG segments=group.HE();
			while(segments.I) {
				SegmentItem segment=(SegmentItem)segments.Z();
				double position=distributor.GetPosition(segment);
				ABE edge=segment.Edge;
				if(segment.Locked||double.IsNaN(position)) {
					continue;
				}
				// Path points Index and Index+1 bound this segment. Both move to the new position
				// and keep their P.
				MBE points=((FZE)edge.H).IN(edge);
				QEE startCell=points.TC(segment.Index);
				RY start=(RY)startCell.K;
				QEE endCell=points.TC(segment.Index+1);
				RY end=(RY)endCell.K;
				start=new RY(position,start.P);
				end=new RY(position,end.P);
				double from=Math.Min(start.P,end.P);
				double to=Math.Max(start.P,end.P);
				// The moved segment becomes an obstacle for later lines; it is shrunk by 1 at each
				// end only when it is longer than 4.
				if(from+NodeMargin<to-NodeMargin) {
					from++;
					to--;
				}
				boundaries.F(from,to,position);
				startCell.K=start;
				endCell.K=end;
				currentGraph.ZN(edge,points);
			}
			distributor.Clear();
		}
		/// <summary>
		/// Casts one vote per pair of segments from different edges in a cluster, using the order
		/// IntervalComparer gives their intervals. Each pair yields two votes: one for the slots of
		/// the segments' actual directions, and one negated vote for the opposite-direction slots.
		/// </summary>
		private void AddPairConstraints(DBE segments,sbyte[] constraints) {
			SegmentDistributor distributor=new SegmentDistributor();
			SegmentDistributor.Interval[] intervals=new SegmentDistributor.Interval[segments.Count];
			int count=0;
			HG cursor=segments.HE();
			while(cursor.I) {
				SegmentItem segment=(SegmentItem)cursor.Z();
				CY line=segment.Line;
				// Width 0 and minimum distance 10 only serve to build the intervals; no
				// distribution runs on this distributor.
				intervals[count]=distributor.Add(segment,0d,10d,line.W.R,segment.EntersFromLeft(),line.BE.R,segment.LeavesToLeft());
				count++;
			}
			IComparer comparer=new SegmentDistributor.IntervalComparer(null);
			int offset=currentGraph.ES;
			for(int i=0;i<intervals.Length;i++) {
				SegmentDistributor.Interval first=intervals[i];
				for(int j=i+1;j<intervals.Length;j++) {
					SegmentDistributor.Interval second=intervals[j];
					int firstEdge=((SegmentItem)first.Key).Edge.U;
					int secondEdge=((SegmentItem)second.Key).Edge.U;
					// Pairs of segments from the same edge cast no vote.
					if(firstEdge==secondEdge) {
						continue;
					}
					int direction=comparer.Compare(first,second);
					CY firstLine=((SegmentItem)first.Key).Line;
					bool firstDecreasing=firstLine.W.R>=firstLine.BE.R;
					CY secondLine=((SegmentItem)second.Key).Line;
					bool secondDecreasing=secondLine.W.R>=secondLine.BE.R;
					// Neither intervals are placed on the upper profile with negated values, so
					// their order across the line is the reverse of the comparer's.
					if(first.Type==SegmentDistributor.Interval.Neither&&second.Type==SegmentDistributor.Interval.Neither) {
						direction=-direction;
					}
					AddConstraint(firstEdge,secondEdge,firstDecreasing,secondDecreasing,offset,direction,constraints);
					AddConstraint(firstEdge,secondEdge,!firstDecreasing,!secondDecreasing,offset,-direction,constraints);
				}
			}
		}
		/// <summary>
		/// Maps each edge to its slot: U when decreasing, U + offset otherwise. It orders the pair
		/// so first &gt; second to address the lower triangle, flipping direction on a swap. It
		/// then moves the entry by ±1, saturating at the sbyte limits. E.g. offset 5, edge 3
		/// decreasing and edge 1 increasing give slots 3 and 6, swapped to (6, 3) at index 6·5/2 +
		/// 3 = 18.
		/// </summary>
		private void AddConstraint(int first,int second,bool firstDecreasing,bool secondDecreasing,int offset,int direction,sbyte[] constraints) {
			if(!firstDecreasing) {
				first+=offset;
			}
			if(!secondDecreasing) {
				second+=offset;
			}
			if(first<second) {
				int swap=first;
				first=second;
				second=swap;
				direction=-direction;
			}
			// An equal order adds nothing to the array.
			if(direction==0) {
				return;
			}
			int index=(first*(first-1))/2+second;
			sbyte value=constraints[index];
			if(direction>0) {
				if(value<sbyte.MaxValue) {
					constraints[index]=(sbyte)(value+1);
				}
			}
			else if(value>sbyte.MinValue) {
				constraints[index]=(sbyte)(value-1);
			}
		}
		/// <summary>
		/// Creates one East and one West item per node, each positioned at the T of that box side.
		/// </summary>
		private DBE CreateNodeSides(FZE graph) {
			DBE sides=new IES(graph.XE*2);
			REE nodes=graph.IS();
			while(nodes.O) {
				KSE node=nodes.RE;
				sides.M(new NodeSideItem(node,NodeSideItem.East));
				sides.M(new NodeSideItem(node,NodeSideItem.West));
				nodes.G();
			}
			return sides;
		}
		/// <summary>
		/// For each edge reached through every node's JE, collects the path segments whose two ends
		/// share T within Epsilon, and decides for each whether it is locked.
		/// </summary>
		private DBE CreateSegments(FZE graph) {
			OBE affectedEdges=GetAffectedEdges(graph);
			DBE segments=new IES();
			OBE sourceConstraints=graph.RE(VHE.S);
			OBE targetConstraints=graph.RE(VHE.P);
			OBE sourceCandidates=graph.RE(EHE.V);
			OBE targetCandidates=graph.RE(EHE.I);
			REE nodes=graph.IS();
			while(nodes.O) {
				KSE node=nodes.RE;
				YBE edges=node.JE();
				while(edges.O) {
					ABE edge=edges.PE;
					int index=0;
					// When lastIndex is 0, the first segment is also the last, and the index == 0
					// branch then checks the target end too.
					int lastIndex=graph.AN(edge).Q()-2;
					DU lines=graph.AN(edge).D();
					while(lines.O) {
						CY line=lines.U;
						bool locked=false;
						// An edge outside the affected set locks all its segments. Otherwise a
						// first or last segment is locked under PNE, or when its end has a
						// constraint with D set or sits on a matching port candidate.
						if(!affectedEdges.M(edge)) {
							locked=true;
						}
						else if(fixFirstAndLastSegments&&(index==0||index+1==lines.CE)) {
							locked=true;
						}
						else if(index==0) {
							locked=HasStrongConstraint(edge,sourceConstraints)||MatchesFixedPortCandidate(graph,edge,sourceCandidates,true);
							if(!locked&&index==lastIndex) {
								locked=HasStrongConstraint(edge,targetConstraints)||MatchesFixedPortCandidate(graph,edge,targetCandidates,false);
							}
						}
						else if(index==lastIndex) {
							locked=HasStrongConstraint(edge,targetConstraints)||MatchesFixedPortCandidate(graph,edge,targetCandidates,false);
						}
						// Only segments whose ends share T are kept; the others are skipped but
						// still counted in index.
						if(Math.Abs(line.W.T-line.BE.T)<Epsilon) {
							segments.M(new SegmentItem(SweepItem.SegmentKind,line,edge,locked,index,(index==0),(index==lastIndex)));
						}
						lines.G();
						index++;
					}
					edges.G();
				}
				nodes.G();
			}
			return segments;
		}
		/// <summary>
		/// Returns true when the source port (K) or target port (F) lies within Epsilon of some
		/// candidate with H set. A candidate's point is the node box centre plus its SE and CE
		/// offsets for the current orientation.
		/// </summary>
		private bool MatchesFixedPortCandidate(FZE graph,ABE edge,OBE candidates,bool atSource) {
			if(candidates!=null) {
				DES list=PAC.S(candidates.Q(edge));
				if(list==null) {
					return false;
				}
				HG cursor=list.HE();
				while(cursor.I) {
					EHE candidate=(EHE)cursor.Z();
					if(!candidate.H) {
						continue;
					}
					FQE box;
					RY port;
					if(atSource) {
						box=graph.IC(edge.O);
						port=graph.AN(edge).K;
					}
					else {
						box=graph.IC(edge.G);
						port=graph.AN(edge).F;
					}
					double x=box.R+0.5*box.F+candidate.SE((VME)orientation);
					double y=box.K+0.5*box.V+candidate.CE((VME)orientation);
					if(Math.Abs(x-port.T)<Epsilon&&Math.Abs(y-port.R)<Epsilon) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True only when the provider holds an RHE for the edge with D set; a missing provider or
		/// value gives false.
		/// </summary>
		private bool HasStrongConstraint(ABE edge,OBE constraints) {
			if(constraints!=null) {
				RHE constraint=(RHE)constraints.Q(edge);
				if(constraint!=null&&constraint.D) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Key for the affected-edges provider; it is read again on every CreateSegments call.
		/// </summary>
		public virtual object JN {
			get {
				return affectedEdgesKey;
			}
			set {
				affectedEdgesKey=value;
			}
		}
		public virtual bool XCE {
			get {
				return iterationEnabled;
			}
			set {
				iterationEnabled=value;
			}
		}
		public virtual bool BNE {
			get {
				return gridRefinementEnabled;
			}
			set {
				gridRefinementEnabled=value;
			}
		}
		public virtual bool ENE {
			get {
				return gridEnabled;
			}
			set {
				gridEnabled=value;
			}
		}
		public virtual double HCE {
			get {
				return gridSpacing;
			}
			set {
				gridSpacing=value;
			}
		}
		/// <summary>
		/// Sets both grid origins. The direct distribution uses x and the wrapped one uses y.
		/// </summary>
		public virtual void SNE(double x,double y) {
			gridOriginX=x;
			gridOriginY=y;
		}
		public virtual double CNE {
			get {
				return gridOriginX;
			}
		}
		public virtual double NNE {
			get {
				return gridOriginY;
			}
		}
		public virtual bool PNE {
			get {
				return fixFirstAndLastSegments;
			}
			set {
				fixFirstAndLastSegments=value;
			}
		}
		/// <summary>
		/// Minimum distance between distributed segments; it also scales how far ComputeLimits
		/// scans ahead.
		/// </summary>
		public virtual double LNE {
			get {
				return minimumSegmentDistance;
			}
			set {
				minimumSegmentDistance=value;
			}
		}
		/// <summary>
		/// Orders segments by the rank of their edge's slot for the segment's direction, as set by
		/// ComputeRanks. The distributor only consults it for intervals with the same type and
		/// identical extents.
		/// </summary>
		private sealed class SegmentRankComparer:IComparer {
			private readonly VGE owner;
			public SegmentRankComparer(VGE owner) {
				this.owner=owner;
			}
			public int Compare(object o1,object o2) {
				SegmentItem first=(SegmentItem)o1;
				CY firstLine=first.Line;
				bool firstDecreasing=firstLine.W.R>=firstLine.BE.R;
				SegmentItem second=(SegmentItem)o2;
				CY secondLine=second.Line;
				bool secondDecreasing=secondLine.W.R>=secondLine.BE.R;
				int firstRank=firstDecreasing?owner.decreasingRanks[first.Edge.U]:owner.increasingRanks[first.Edge.U];
				int secondRank=secondDecreasing?owner.decreasingRanks[second.Edge.U]:owner.increasingRanks[second.Edge.U];
				return TLE.I(firstRank,secondRank);
			}
		}
		/// <summary>
		/// Inner stage of the wrapped constraint pass: sets orientation 3 and adds votes to the
		/// shared array.
		/// </summary>
		private sealed class ConstraintStage:YCE {
			private readonly sbyte[] constraints;
			private readonly VGE owner;
			public ConstraintStage(VGE owner,sbyte[] constraints) {
				this.owner=owner;
				this.constraints=constraints;
			}
			public bool RF(FZE graph) {
				return true;
			}
			public void PF(FZE graph) {
				owner.orientation=3;
				owner.CollectConstraints(graph,constraints);
			}
		}
		/// <summary>
		/// Inner stage of the wrapped distribution pass: sets orientation 3 and runs Distribute,
		/// with useOriginX already false.
		/// </summary>
		private sealed class DistributionStage:YCE {
			private readonly VGE owner;
			public DistributionStage(VGE owner) {
				this.owner=owner;
			}
			public bool RF(FZE graph) {
				return true;
			}
			public void PF(FZE graph) {
				owner.orientation=3;
				owner.Distribute(graph);
			}
		}
		/// <summary>
		/// Accepts any ABE; it is used when no affected-edges provider is registered.
		/// </summary>
		private sealed class AllEdgesProvider:PO {
			public AllEdgesProvider() {
			}
			public override bool M(object dataHolder) {
				return dataHolder is ABE;
			}
		}
		/// <summary>
		/// Base of all sweep events: a Kind plus a Position, which is T for segments and node sides
		/// and R for interval events.
		/// </summary>
		private abstract class SweepItem:IComparable,TLE.GPE {
			internal const sbyte SegmentKind=0;
			internal const sbyte EastSideKind=1;
			internal const sbyte WestSideKind=2;
			internal const sbyte StartKind=3;
			internal const sbyte EndKind=4;
			private sbyte kind;
			private double position;
			protected SweepItem(sbyte kind,double position) {
				this.kind=kind;
				this.position=position;
			}
			public virtual double Position {
				get {
					return position;
				}
				set {
					position=value;
				}
			}
			public virtual sbyte Kind {
				get {
					return kind;
				}
				set {
					kind=value;
				}
			}
			/// <summary>
			/// Orders by Position. At equal Position, East sides come first, then segments, then
			/// West sides. Start and End kinds fall through to 0 here; IntervalEvent overrides this
			/// for them.
			/// </summary>
			public virtual int CompareTo(object obj) {
				SweepItem other=(SweepItem)obj;
				int result=TLE.I(position,other.Position);
				if(result!=0) {
					return result;
				}
				switch(Kind) {
					case SegmentKind: {
						switch(other.Kind) {
							case SegmentKind: {
								return 0;
							}
							case WestSideKind: {
								return -1;
							}
							case EastSideKind: {
								return 1;
							}
						}
						return 0;
					}
					case EastSideKind: {
						switch(other.Kind) {
							case SegmentKind: {
								return -1;
							}
							case WestSideKind: {
								return -1;
							}
							case EastSideKind: {
								return 0;
							}
						}
						return 0;
					}
					case WestSideKind: {
						switch(other.Kind) {
							case SegmentKind: {
								return 1;
							}
							case WestSideKind: {
								return 0;
							}
							case EastSideKind: {
								return 1;
							}
						}
						return 0;
					}
				}
				return 0;
			}
		}
		private class NodeSideItem:SweepItem {
			internal const sbyte East=0;
			internal const sbyte West=1;
			private KSE node;
			private CY line;
			/// <summary>
			/// The values passed to base are replaced in the branch below. The box corners use (R,
			/// K) as top-left, with F and V as the extents.
			/// </summary>
			internal NodeSideItem(KSE node,sbyte side):base(EastSideKind,0d) {
				this.node=node;
				FQE box=((FZE)node.H).IC(node);
				RY topLeft=new RY(box.R,box.K);
				RY topRight=new RY(box.R+box.F,box.K);
				RY bottomLeft=new RY(box.R,box.K+box.V);
				RY bottomRight=new RY(box.R+box.F,box.K+box.V);
				if(side==East) {
					Kind=EastSideKind;
					line=new CY(topRight,bottomRight);
					Position=line.W.T;
				}
				else if(side==West) {
					Kind=WestSideKind;
					line=new CY(topLeft,bottomLeft);
					Position=line.W.T;
				}
			}
			public virtual KSE Node {
				get {
					return node;
				}
			}
			public virtual CY Line {
				get {
					return line;
				}
			}
			public override string ToString() {
				return "Node: "+Node.U+", Side: "+((Kind==EastSideKind)?"EAST":"WEST");
			}
		}
		private class IntervalEvent:SweepItem {
			private readonly SegmentItem segment;
			internal IntervalEvent(sbyte kind,double position,SegmentItem segment):base(kind,position) {
				this.segment=segment;
			}
			internal virtual SegmentItem Segment {
				get {
					return segment;
				}
			}
			/// <summary>
			/// End sorts before Start at equal Position, so intervals that only touch do not
			/// overlap.
			/// </summary>
			public override int CompareTo(object obj) {
				SweepItem other=(SweepItem)obj;
				int result=TLE.I(Position,other.Position);
				if(result!=0) {
					return result;
				}
				switch(Kind) {
					case EndKind: {
						switch(other.Kind) {
							case StartKind: {
								return -1;
							}
							case EndKind: {
								return 0;
							}
						}
						return 0;
					}
					case StartKind: {
						switch(other.Kind) {
							case StartKind: {
								return 0;
							}
							case EndKind: {
								return 1;
							}
						}
						return 0;
					}
				}
				return 0;
			}
			public override string ToString() {
				return "x = "+Position+", type = "+((Kind==StartKind)?"Start":"End");
			}
		}
		/// <summary>
		/// One segment of an edge path whose two ends share T. Index is its place in the path, so
		/// path points Index and Index+1 are its ends.
		/// </summary>
		private class SegmentItem:SweepItem {
			private CY line;
			private ABE edge;
			private bool locked;
			private int index;
			private readonly bool first;
			private readonly bool last;
			public SegmentItem(sbyte kind,CY line,ABE edge,bool locked,int index,bool first,bool last):base(kind,line.W.T) {
				this.line=line;
				this.edge=edge;
				this.locked=locked;
				this.index=index;
				this.first=first;
				this.last=last;
			}
			public virtual CY Line {
				get {
					return line;
				}
			}
			private bool HasPrevious() {
				return Index>0;
			}
			/// <summary>
			/// True when the previous path point's T is at most the T of this segment's start. A
			/// first segment with a successor copies LeavesToLeft, and a one-segment path gives
			/// true. The two methods only call each other when one side has no neighbour, so they
			/// cannot recurse without end.
			/// </summary>
			public virtual bool EntersFromLeft() {
				MBE points=((FZE)Edge.H).IN(edge);
				if(HasPrevious()) {
					RY previous=(RY)points.TC(Index-1).K;
					RY current=(RY)points.TC(Index).K;
					return previous.T<=current.T;
				}
				else if(HasNext()) {
					return LeavesToLeft();
				}
				else {
					return true;
				}
			}
			private bool HasNext() {
				MBE points=((FZE)Edge.H).IN(edge);
				// A following segment exists when point Index+2 is still in the path.
				return Index<points.Count-2;
			}
			/// <summary>
			/// True when the point after this segment's end has a lower T than the end itself.
			/// </summary>
			public virtual bool LeavesToLeft() {
				MBE points=((FZE)Edge.H).IN(edge);
				if(HasNext()) {
					RY next=(RY)points.TC(Index+1).K;
					RY afterNext=(RY)points.TC(Index+2).K;
					return next.T>afterNext.T;
				}
				else if(HasPrevious()) {
					return EntersFromLeft();
				}
				else {
					return true;
				}
			}
			/// <summary>
			/// End segments always count. Inner segments count when they enter and leave on
			/// opposite sides in T.
			/// </summary>
			public virtual bool PassesThrough() {
				if(!HasPrevious()||!HasNext()) {
					return true;
				}
				return EntersFromLeft()!=LeavesToLeft();
			}
			public virtual ABE Edge {
				get {
					return edge;
				}
			}
			public virtual bool Locked {
				get {
					return locked;
				}
			}
			public virtual int Index {
				get {
					return index;
				}
			}
			public override string ToString() {
				return "Edge: "+edge.O+" -> "+edge.G+", "+((Locked)?"locked":"unlocked")+" segment "+Index+", "+line.ToString();
			}
			public virtual bool IsFirst {
				get {
					return first;
				}
			}
			public virtual bool IsLast {
				get {
					return last;
				}
			}
		}
		/// <summary>
		/// Gives each interval a Value across the line so that intervals whose ranges overlap stay
		/// MinDistance apart, within their bounds. Neither intervals are placed on upperProfile in
		/// negated space; all others are placed on lowerProfile. Any overshoot past UpperBound, or
		/// a gap between the profiles smaller than required, builds up in Overlap. The call order
		/// is Clear, the Add methods, Distribute or DistributeSimple, then GetPosition.
		/// </summary>
		internal class SegmentDistributor {
			private IVC intervalsByKey;
			private DBE upperIntervals;
			private DBE lowerIntervals;
			private double maxPlacedValue;
			private IVC groupsByKey;
			private DBE groups;
			private IVC groupByElement;
			private QVC keys;
			private QU upperBounds;
			private QU lowerBounds;
			private double defaultPosition;
			private double overlap;
			private double boundaryDistance;
			private IComparer comparer;
			private double gridSpacing;
			private double gridOrigin;
			private IComparer sortComparer;
			private Interval[] upperSorted;
			private Interval[] lowerSorted;
			private MBE upperProfile;
			private MBE lowerProfile;
			private double minStart;
			private double maxEnd;
			/// <summary>
			/// Equals the most negative finite double; it is used wherever a bound map holds its
			/// unset value.
			/// </summary>
			private double lowerLimit=-1.7976931348623157E+308;
			private double upperLimit=1.7976931348623157E+308;
			private double defaultMinDistance=10d;
			/// <summary>
			/// With this set, intervals shorter than minLength (0.5) get a NaN Value and no profile
			/// entry.
			/// </summary>
			private bool skipShortIntervals=true;
			/// <summary>
			/// How close an adjacent profile entry must be to an interval end before Place also
			/// respects an entry with a different Attached flag.
			/// </summary>
			private double neighborTolerance=1d;
			private double minLength=.5;
			public SegmentDistributor() {
				groupsByKey=new VAC();
				groups=new IES();
				groupByElement=new VAC();
				keys=new IAC();
				intervalsByKey=new VAC(11);
				upperIntervals=new IES(62);
				lowerIntervals=new IES(62);
			}
			public virtual double GridSpacing {
				get {
					return gridSpacing;
				}
				set {
					gridSpacing=value;
				}
			}
			public virtual double GridOrigin {
				get {
					return gridOrigin;
				}
				set {
					gridOrigin=value;
				}
			}
			public virtual IComparer Comparer {
				get {
					return comparer;
				}
				set {
					comparer=value;
				}
			}
			internal virtual void SetLowerLimit(double value) {
				lowerLimit=value;
			}
			/// <summary>
			/// Resets the per-run state but keeps the bounds, grid and comparer settings;
			/// DistributeGroup calls it before each attempt.
			/// </summary>
			public virtual void Clear() {
				overlap=0d;
				keys.Clear();
				groupByElement.U();
				groups.Clear();
				groupsByKey.U();
				intervalsByKey.U();
				upperIntervals.Clear();
				lowerIntervals.Clear();
				boundaryDistance=0d;
				maxPlacedValue=-1d;
			}
			public virtual double DefaultPosition {
				get {
					return defaultPosition;
				}
				set {
					defaultPosition=value;
				}
			}
			public virtual double BoundaryDistance {
				get {
					return boundaryDistance;
				}
				set {
					boundaryDistance=value;
				}
			}
			public virtual QU UpperBounds {
				get {
					return upperBounds;
				}
				set {
					upperBounds=value;
				}
			}
			public virtual QU LowerBounds {
				get {
					return lowerBounds;
				}
				set {
					lowerBounds=value;
				}
			}
			public virtual void Add(object key,double from,bool fromFlag,double to,bool toFlag) {
				Add(key,0d,defaultMinDistance,from,fromFlag,to,toFlag);
			}
			public virtual Interval Add(object key,double width,double minDistance,double from,bool fromFlag,double to,bool toFlag,bool straight) {
				Interval interval=Add(key,width,minDistance,from,fromFlag,to,toFlag);
				interval.Straight=straight;
				return interval;
			}
			/// <summary>
			/// Registers an interval under key with its ends ordered low to high. Neither intervals
			/// go to the upper list, and all other types to the lower list.
			/// </summary>
			public virtual Interval Add(object key,double width,double minDistance,double from,bool fromFlag,double to,bool toFlag) {
				Interval interval;
				if(from>to) {
					interval=Interval.Create(key,width,minDistance,to,toFlag,from,fromFlag);
				}
				else {
					interval=Interval.Create(key,width,minDistance,from,fromFlag,to,toFlag);
				}
				intervalsByKey.D(key,interval);
				if(interval.Type==Interval.Neither) {
					upperIntervals.M(interval);
				}
				else {
					lowerIntervals.M(interval);
				}
				keys.M(key);
				return interval;
			}
			public virtual Interval AddToGroup(object element,object groupKey,double from,bool fromFlag,double to,bool toFlag) {
				return AddToGroup(element,groupKey,0d,defaultMinDistance,from,fromFlag,to,toFlag);
			}
			/// <summary>
			/// Grouped intervals stay out of the two lists until Prepare merges each group into a
			/// single interval keyed by the group.
			/// </summary>
			public virtual Interval AddToGroup(object element,object groupKey,double width,double minDistance,double from,bool fromFlag,double to,bool toFlag) {
				MBE group=(MBE)groupsByKey.M(groupKey);
				if(group==null) {
					group=new MBE();
					groupsByKey.D(groupKey,group);
					groups.M(group);
				}
				Interval interval=Interval.Create(element,width,minDistance,from,fromFlag,to,toFlag);
				group.M(interval);
				groupByElement.D(element,group);
				return interval;
			}
			public virtual HG Keys() {
				return keys.HE();
			}
			public virtual bool Contains(object key) {
				return keys.Contains(key);
			}
			public virtual bool IsGroupRegistered(object groupKey) {
				object group=groupsByKey.M(groupKey);
				return group!=null&&intervalsByKey.Q(group);
			}
			/// <summary>
			/// Merges groups, copies both lists into arrays, records the overall extent [minStart,
			/// maxEnd], sorts the arrays with IntervalComparer and rebuilds both profiles.
			/// Distribute and DistributeSimple call it first.
			/// </summary>
			public virtual void Prepare() {
				if(groupsByKey.V()>0) {
					MergeGroups();
				}
				upperSorted=new Interval[upperIntervals.Count];
				lowerSorted=new Interval[lowerIntervals.Count];
				minStart=double.MaxValue;
				maxEnd=double.MinValue;
				for(int i=upperIntervals.Count-1;i>=0;i--) {
					Interval interval=(Interval)upperIntervals.NS(i);
					maxEnd=Math.Max(maxEnd,interval.End);
					minStart=Math.Min(minStart,interval.Start);
					upperSorted[i]=interval;
				}
				for(int i=lowerIntervals.Count-1;i>=0;i--) {
					Interval interval=(Interval)lowerIntervals.NS(i);
					maxEnd=Math.Max(maxEnd,interval.End);
					minStart=Math.Min(minStart,interval.Start);
					lowerSorted[i]=interval;
				}
				sortComparer=new IntervalComparer(comparer);
				TLE.Z(upperSorted,sortComparer);
				TLE.Z(lowerSorted,sortComparer);
				BuildProfiles();
			}
			/// <summary>
			/// Turns each bound map into a step profile. Each map cell becomes an entry at its
			/// coordinate with its bound as value, negated for the upper profile, and unset cells
			/// become the limits. Padding entries make the profile cover minStart and maxEnd. With
			/// no map, the profile is just two limit entries.
			/// </summary>
			private void BuildProfiles() {
				upperProfile=new MBE();
				if(upperBounds!=null) {
					QU.ZU first=upperBounds.TE();
					if(upperBounds.CE(first)>minStart) {
						upperProfile.V(new ProfileEntry(minStart,-upperLimit,0d,boundaryDistance,false));
					}
					for(QU.ZU cell=upperBounds.TE();cell!=null;cell=upperBounds.FE(cell)) {
						double bound=upperBounds.SE(cell);
						double coordinate=upperBounds.CE(cell);
						double value=bound==double.MaxValue?-upperLimit:-bound;
						upperProfile.I(new ProfileEntry(coordinate,value,0d,boundaryDistance,false));
					}
					QU.ZU last=upperBounds.RE();
					if(upperBounds.CE(last)<maxEnd) {
						upperProfile.I(new ProfileEntry(maxEnd,-upperLimit,0d,boundaryDistance,false));
					}
				}
				else {
					upperProfile.V(new ProfileEntry(minStart,-upperLimit,0d,boundaryDistance,false));
					upperProfile.I(new ProfileEntry(maxEnd,-upperLimit,0d,boundaryDistance,false));
				}
				lowerProfile=new MBE();
				if(lowerBounds!=null) {
					QU.ZU first=lowerBounds.TE();
					if(lowerBounds.CE(first)>minStart) {
						lowerProfile.V(new ProfileEntry(minStart,lowerLimit,0d,boundaryDistance,false));
					}
					for(QU.ZU cell=lowerBounds.TE();cell!=null;cell=lowerBounds.FE(cell)) {
						double bound=lowerBounds.SE(cell);
						double coordinate=lowerBounds.CE(cell);
						double value=bound!=double.MinValue?bound:lowerLimit;
						lowerProfile.I(new ProfileEntry(coordinate,value,0d,boundaryDistance,false));
					}
					QU.ZU last=lowerBounds.RE();
					if(lowerBounds.CE(last)<maxEnd) {
						lowerProfile.I(new ProfileEntry(maxEnd,lowerLimit,0d,boundaryDistance,true));
					}
				}
				else {
					lowerProfile.V(new ProfileEntry(minStart,lowerLimit,0d,boundaryDistance,true));
					lowerProfile.I(new ProfileEntry(maxEnd,lowerLimit,0d,boundaryDistance,true));
				}
			}
			/// <summary>
			/// Walks both step profiles in coordinate order, each time advancing the one whose next
			/// entry comes first. It tracks the largest shortfall of required Distance minus the
			/// actual gap, and returns that value negated.
			/// </summary>
			private double ComputeDistance(MBE lower,MBE upper) {
				QEE lowerCell=lower.LE;
				QEE upperCell=upper.LE;
				double max=double.MinValue;
				while(lowerCell!=null&&upperCell!=null) {
					ProfileEntry lowerEntry=(ProfileEntry)lowerCell.K;
					ProfileEntry upperEntry=(ProfileEntry)upperCell.K;
					// Upper values are negated, so -(value + extent) is the real bottom edge of
					// the upper profile.
					double gap=-(upperEntry.Value+upperEntry.Extent)-(lowerEntry.Value+lowerEntry.Extent);
					max=Math.Max(max,Math.Max(lowerEntry.Distance,upperEntry.Distance)-gap);
					if(lowerCell.T()!=null&&upperCell.T()!=null) {
						if(((ProfileEntry)lowerCell.T().K).Coordinate<((ProfileEntry)upperCell.T().K).Coordinate) {
							lowerCell=lowerCell.T();
						}
						else {
							upperCell=upperCell.T();
						}
					}
					else if(upperCell.T()!=null) {
						upperCell=upperCell.T();
					}
					else if(lowerCell.T()!=null) {
						lowerCell=lowerCell.T();
					}
					else {
						break;
					}
				}
				return -max;
			}
			/// <summary>
			/// Positive when the profiles come closer than required, combined with any overlap
			/// already found during placement; it becomes 0 when nothing was compared.
			/// </summary>
			public virtual double ComputeOverlap(MBE lower,MBE upper) {
				double result=Math.Max(overlap,-ComputeDistance(lower,upper));
				if(result==double.MinValue) {
					result=0d;
				}
				return result;
			}
			/// <summary>
			/// Places one class of intervals: with both flags false the Neither intervals go onto
			/// the upper profile; otherwise only lower intervals of the matching type are placed.
			/// </summary>
			public virtual void PlaceType(bool startFlag,bool endFlag) {
				if(!startFlag&&!endFlag) {
					for(int i=0;i<upperSorted.Length;i++) {
						Interval interval=upperSorted[i];
						double lower=interval.LowerBound;
						double upper=interval.UpperBound;
						// The bounds are swapped and negated so placement in the upper profile's
						// negated space respects them. Afterwards the value is negated back and
						// the bounds are restored.
						interval.UpperBound=-lower;
						interval.LowerBound=-upper;
						Place(upperProfile,interval,0d,false);
						interval.Value=-interval.Value;
						interval.LowerBound=lower;
						interval.UpperBound=upper;
					}
					return;
				}
				sbyte type=startFlag?(endFlag?Interval.Both:Interval.StartOnly):Interval.EndOnly;
				for(int i=0;i<lowerSorted.Length;i++) {
					Interval interval=lowerSorted[i];
					if(interval.Type!=type) {
						continue;
					}
					Place(lowerProfile,interval,0d,false);
				}
			}
			public virtual void DistributeSimple() {
				Prepare();
				for(int i=0;i<upperSorted.Length;i++) {
					Interval interval=upperSorted[i];
					double lower=interval.LowerBound;
					double upper=interval.UpperBound;
					interval.UpperBound=-lower;
					interval.LowerBound=-upper;
					Place(upperProfile,interval,0d,false);
					interval.Value=-interval.Value;
					interval.LowerBound=lower;
					interval.UpperBound=upper;
				}
				for(int i=0;i<lowerSorted.Length;i++) {
					Place(lowerProfile,lowerSorted[i],0d,false);
				}
				overlap=Math.Max(overlap,ComputeOverlap(lowerProfile,upperProfile));
			}
			/// <summary>
			/// Places non-straight Neither intervals from above and non-straight Both intervals
			/// from below. The straight ones are then placed twice: first from below on a copy of
			/// the lower profile, checked against the upper profile, then from above on a copy of
			/// the upper profile, aligned to the first result. Each straight interval ends at the
			/// mean of its two values; e.g. 30 from below and 50 from above give 40.
			/// </summary>
			public virtual void Distribute() {
				Prepare();
				for(int i=0;i<upperSorted.Length;i++) {
					Interval interval=upperSorted[i];
					if(interval.Straight) {
						continue;
					}
					double lower=interval.LowerBound;
					double upper=interval.UpperBound;
					interval.UpperBound=-lower;
					interval.LowerBound=-upper;
					Place(upperProfile,interval,0d,false);
					interval.Value=-interval.Value;
					interval.LowerBound=lower;
					interval.UpperBound=upper;
				}
				// Non-straight EndOnly and StartOnly intervals are not placed here and keep a NaN
				// Value.
				for(int i=0;i<lowerSorted.Length;i++) {
					Interval interval=lowerSorted[i];
					if(interval.Type!=Interval.Both) {
						continue;
					}
					if(interval.Straight) {
						continue;
					}
					Place(lowerProfile,interval,0d,false);
				}
				MBE upperCopy=CopyProfile(upperProfile);
				MBE lowerCopy=CopyProfile(lowerProfile);
				for(int i=0;i<lowerSorted.Length;i++) {
					Interval interval=lowerSorted[i];
					if(!interval.Straight) {
						continue;
					}
					Place(lowerCopy,interval,0d,false);
				}
				// Straight upper intervals are also placed from below here, in reverse sorted
				// order.
				for(int i=upperSorted.Length-1;i>=0;i--) {
					Interval interval=upperSorted[i];
					if(!interval.Straight) {
						continue;
					}
					Place(lowerCopy,interval,0d,false);
				}
				overlap=Math.Max(overlap,ComputeOverlap(lowerCopy,upperProfile));
				for(int i=0;i<upperSorted.Length;i++) {
					Interval interval=upperSorted[i];
					if(!interval.Straight) {
						continue;
					}
					double lower=interval.LowerBound;
					double upper=interval.UpperBound;
					interval.UpperBound=-lower;
					interval.LowerBound=-upper;
					double previous=interval.Value;
					Place(upperCopy,interval,previous,true);
					interval.Value=-interval.Value;
					// previous holds the value from the placement from below, and the final value
					// is the mean of it and the negated upper result.
					interval.Value=(interval.Value+previous)*.5;
					interval.LowerBound=lower;
					interval.UpperBound=upper;
				}
				for(int i=lowerSorted.Length-1;i>=0;i--) {
					Interval interval=lowerSorted[i];
					if(!interval.Straight) {
						continue;
					}
					double lower=interval.LowerBound;
					double upper=interval.UpperBound;
					interval.UpperBound=-lower;
					interval.LowerBound=-upper;
					double previous=interval.Value;
					Place(upperCopy,interval,previous,true);
					interval.Value=-interval.Value;
					interval.Value=(interval.Value+previous)*.5;
					interval.LowerBound=lower;
					interval.UpperBound=upper;
				}
				overlap=Math.Max(overlap,ComputeOverlap(lowerProfile,upperCopy));
			}
			/// <summary>
			/// Copies the list and clones each entry, so placing intervals on the copy leaves the
			/// Value of the original entries unchanged.
			/// </summary>
			private MBE CopyProfile(MBE profile) {
				MBE copy=new MBE((DES)profile);
				QEE cell=copy.LE;
				while(cell!=null) {
					ProfileEntry entry=(ProfileEntry)cell.K;
					cell.K=entry.Clone();
					cell=cell.T();
				}
				return copy;
			}
			/// <summary>
			/// Reads the step covering coordinate; FindEntry only finds one when coordinate lies
			/// within the profile.
			/// </summary>
			public virtual double LowerValueAt(double coordinate) {
				return LowerValueAt(coordinate,0d);
			}
			public virtual double LowerValueAt(double coordinate,double distance) {
				ProfileEntry entry=FindEntry(lowerProfile,coordinate);
				return entry.Value+Math.Max(entry.Distance,distance);
			}
			public virtual double UpperValueAt(double coordinate) {
				return UpperValueAt(coordinate,0d);
			}
			public virtual double UpperValueAt(double coordinate,double distance) {
				ProfileEntry entry=FindEntry(upperProfile,coordinate);
				return -(entry.Value+Math.Max(entry.Distance,distance));
			}
			public virtual double LowerValueIn(double from,double to,double distance) {
				return MaxInRange(lowerProfile,from,to,distance);
			}
			public virtual double UpperValueIn(double from,double to,double distance) {
				return -MaxInRange(upperProfile,from,to,distance);
			}
			/// <summary>
			/// Skips entries at or before from, then takes the largest step value plus distance
			/// over the steps reaching into (from, to). Returns NaN when no entry lies past from.
			/// </summary>
			private double MaxInRange(MBE profile,double from,double to,double distance) {
				ProfileEntry previous=(ProfileEntry)profile.W;
				QEE cell=profile.LE.T();
				while(cell!=null) {
					ProfileEntry entry=(ProfileEntry)cell.K;
					if(entry.Coordinate<=from) {
						previous=entry;
						cell=cell.T();
						continue;
					}
					double result=previous.Value+Math.Max(previous.Distance,distance);
					while(cell!=null) {
						ProfileEntry current=(ProfileEntry)cell.K;
						if(current.Coordinate>=to) {
							return result;
						}
						result=Math.Max(result,current.Value+Math.Max(entry.Distance,distance));
						cell=cell.T();
					}
					return result;
				}
				return double.NaN;
			}
			/// <summary>
			/// Returns the last entry at or before coordinate, provided some later entry lies at or
			/// after it; otherwise returns null.
			/// </summary>
			private ProfileEntry FindEntry(MBE profile,double coordinate) {
				ProfileEntry previous=(ProfileEntry)profile.W;
				QEE cell=profile.LE.T();
				while(cell!=null) {
					ProfileEntry entry=(ProfileEntry)cell.K;
					if(previous.Coordinate<=coordinate&&entry.Coordinate>=coordinate) {
						return previous;
					}
					previous=entry;
					cell=cell.T();
				}
				return null;
			}
			/// <summary>
			/// Moves the whole placement by delta: the upper bound map, every placed upper interval
			/// value, and the negated upper profile with the opposite sign.
			/// </summary>
			public virtual void Shift(double delta) {
				if(delta==0d) {
					return;
				}
				if(upperBounds!=null) {
					upperBounds.Q(delta);
				}
				for(int i=upperIntervals.Count-1;i>=0;i--) {
					Interval interval=(Interval)upperIntervals.NS(i);
					if(double.IsNaN(interval.Value)) {
						continue;
					}
					interval.Value=interval.Value+delta;
				}
				for(QEE cell=upperProfile.LE;cell!=null;cell=cell.T()) {
					ProfileEntry entry=(ProfileEntry)cell.K;
					entry.Value-=delta;
				}
			}
			public virtual double Overlap {
				get {
					return overlap;
				}
			}
			/// <summary>
			/// Replaces each group with one interval spanning the group's smallest Start to its
			/// largest End, with the tightest bounds, the widest half width and the largest
			/// MinDistance. Its end flags come from the members that supply that Start and End.
			/// </summary>
			private void MergeGroups() {
				for(int i=groups.Count-1;i>=0;i--) {
					double start=double.MaxValue;
					double end=double.MinValue;
					double lower=double.MinValue;
					double upper=double.MaxValue;
					bool startFlag=true;
					bool endFlag=true;
					MBE group=(MBE)groups.NS(i);
					double minDistance=0d;
					double halfWidth=0d;
					for(QEE cell=group.LE;cell!=null;cell=cell.T()) {
						Interval interval=(Interval)cell.K;
						lower=Math.Max(lower,interval.LowerBound);
						upper=Math.Min(upper,interval.UpperBound);
						halfWidth=Math.Max(halfWidth,interval.HalfWidth);
						minDistance=Math.Max(minDistance,interval.MinDistance);
						if(interval.Start<start) {
							start=interval.Start;
							sbyte type=interval.Type;
							startFlag=type==Interval.StartOnly||type==Interval.Both;
						}
						if(interval.End>end) {
							end=interval.End;
							sbyte type=interval.Type;
							endFlag=type==Interval.EndOnly||type==Interval.Both;
						}
						keys.M(interval.Key);
					}
					// The merged interval is keyed by the group list itself, which is how Find
					// reaches it through groupByElement.
					Interval merged=Interval.Create(group,halfWidth*2d,minDistance,start,startFlag,end,endFlag);
					merged.LowerBound=lower;
					merged.UpperBound=upper;
					intervalsByKey.D(group,merged);
					if(merged.Type!=Interval.Neither) {
						lowerIntervals.M(merged);
					}
					else {
						upperIntervals.M(merged);
					}
				}
			}
			public virtual bool HasPlacedValues() {
				return maxPlacedValue>0d;
			}
			/// <summary>
			/// NaN values, e.g. from skipped short intervals, are reported as DefaultPosition.
			/// </summary>
			public virtual double GetPosition(object key) {
				double value=Find(key).Value;
				if(double.IsNaN(value)) {
					return defaultPosition;
				}
				return value;
			}
			public virtual double GetStart(object key) {
				return Find(key).Start;
			}
			public virtual double GetEnd(object key) {
				return Find(key).End;
			}
			public virtual double GetGroupPosition(object groupKey) {
				return GetPosition(groupsByKey.M(groupKey));
			}
			/// <summary>
			/// Finds the lowest value at which the interval fits above the step profile. Each entry
			/// under [Start - HalfWidth, End + HalfWidth] requires its top plus the larger of its
			/// Distance and the interval's MinDistance. The result also respects LowerBound and
			/// close neighbours with another Attached flag, and is snapped to the grid. The covered
			/// entries are then replaced by one step at the new value and a step at End. Overshoot
			/// past UpperBound raises overlap.
			/// </summary>
			private void Place(MBE profile,Interval interval,double previousValue,bool align) {
				if(skipShortIntervals&&Math.Abs(interval.End-interval.Start)<minLength) {
					interval.Value=double.NaN;
					return;
				}
				sbyte type=interval.Type;
				ProfileEntry startEntry=new ProfileEntry(interval.Start,0d,interval.HalfWidth,interval.MinDistance,type==Interval.Both||type==Interval.StartOnly);
				ProfileEntry endEntry=new ProfileEntry(interval.End,0d,interval.HalfWidth,interval.MinDistance,type==Interval.EndOnly||type==Interval.Both);
				QEE cell=profile.LE;
				ProfileEntry entry=(ProfileEntry)cell.K;
				double value=entry.Value+entry.Extent+Math.Max(entry.Distance,interval.MinDistance);
				ProfileEntry last=entry;
				// Skips entries whose step lies wholly before the widened start; value keeps the
				// requirement of the last skipped entry, whose step still reaches the start.
				while(interval.Start-interval.HalfWidth>entry.Coordinate+entry.Extent) {
					value=entry.Value+entry.Extent+Math.Max(entry.Distance,interval.MinDistance);
					last=entry;
					cell=cell.T();
					entry=(ProfileEntry)cell.K;
				}
				value=Math.Max(value,interval.LowerBound);
				for(;cell!=null&&interval.Start>entry.Coordinate;cell=cell.T(),entry=(ProfileEntry)cell.K) {
					value=Math.Max(value,entry.Value+entry.Extent+Math.Max(entry.Distance,interval.MinDistance));
					last=entry;
				}
				// The start entry is inserted now and is overwritten at the end with the computed
				// value.
				QEE inserted=profile.J(startEntry,cell);
				// Entries inside [Start, End] are removed from the profile but still raise value.
				// last ends as the final removed entry, whose value the step at End restores.
				while(interval.End>=entry.Coordinate) {
					last=entry;
					value=Math.Max(entry.Value+entry.Extent+Math.Max(entry.Distance,interval.MinDistance),value);
					profile.ME(cell);
					cell=cell.T();
					if(cell==null) {
						break;
					}
					entry=(ProfileEntry)cell.K;
				}
				// Entries within HalfWidth after End only raise value; they stay in the profile.
				while(cell!=null&&interval.End+interval.HalfWidth>entry.Coordinate-entry.Extent) {
					value=Math.Max(entry.Value+entry.Extent+Math.Max(entry.Distance,interval.MinDistance),value);
					cell=cell.T();
					if(cell==null) {
						break;
					}
					entry=(ProfileEntry)cell.K;
				}
				if(inserted.R()!=null) {
					ProfileEntry previous=(ProfileEntry)inserted.R().K;
					// When the entry just before the new start lies within neighborTolerance of
					// Start and differs in Attached, the entry before that one also raises value.
					if(previous.Coordinate+neighborTolerance>interval.Start&&previous.Attached!=startEntry.Attached&&inserted.R().R()!=null) {
						previous=(ProfileEntry)inserted.R().R().K;
						value=Math.Max(value,previous.Value+previous.Extent+Math.Max(previous.Distance,interval.MinDistance));
					}
				}
				if(inserted.T()!=null) {
					ProfileEntry next=(ProfileEntry)inserted.T().K;
					// In the same way, the entry just after the new start raises value when it
					// lies within neighborTolerance of End and its Attached flag differs from the
					// end's.
					if(next.Coordinate-neighborTolerance<interval.End&&next.Attached!=endEntry.Attached) {
						value=Math.Max(value,next.Value+next.Extent+Math.Max(next.Distance,interval.MinDistance));
					}
				}
				if(gridSpacing>0d) {
					// Rounds up to the next grid line from gridOrigin; e.g. value 23, origin 0 and
					// spacing 10 give 30.
					value=Math.Ceiling((value-gridOrigin)/gridSpacing)*gridSpacing+gridOrigin;
					// When aligning, the value moves up one more grid step if (value +
					// previousValue) / 2, measured from gridOrigin, is not a multiple of
					// gridSpacing.
					if(align&&Math.Abs(((value+previousValue)*.5-gridOrigin)%gridSpacing)>0d) {
						value+=gridSpacing;
					}
				}
				// value is the interval's centre line, so the new step stores the full width as
				// Extent.
				value+=interval.HalfWidth;
				inserted.K=new ProfileEntry(interval.Start,value,interval.HalfWidth*2d,interval.MinDistance,interval.Type==Interval.StartOnly||interval.Type==Interval.Both);
				// The step after End brings back the last covered value, so intervals placed later
				// beyond End still see the earlier profile there.
				profile.O(new ProfileEntry(interval.End,last.Value,last.Extent*2d,last.Distance,interval.Type==Interval.Both||interval.Type==Interval.EndOnly),inserted);
				interval.Value=value;
				if(value-interval.UpperBound>overlap) {
					overlap=Math.Max(overlap,value-interval.UpperBound);
				}
				maxPlacedValue=Math.Max(maxPlacedValue,value);
			}
			/// <summary>
			/// Looks up key directly, then through its group; throws ArgumentException when neither
			/// is registered.
			/// </summary>
			private Interval Find(object key) {
				Interval interval=(Interval)intervalsByKey.M(key);
				if(interval==null) {
					object group=groupByElement.M(key);
					if(group==null) {
						throw new ArgumentException("No such key registered!");
					}
					return (Interval)intervalsByKey.M(group);
				}
				return interval;
			}
			public virtual bool SkipShortIntervals {
				get {
					return skipShortIntervals;
				}
				set {
					skipShortIntervals=value;
				}
			}
			public virtual double MinLength {
				get {
					return minLength;
				}
				set {
					minLength=value;
				}
			}
			/// <summary>
			/// One step of a profile. From Coordinate up to the next entry, the profile stands at
			/// Value, with Extent as its width and Distance as the gap it demands from anything
			/// placed beside it.
			/// </summary>
			private class ProfileEntry:ICloneable {
				internal readonly bool Attached;
				internal readonly double Coordinate;
				internal double Value;
				internal readonly double Extent;
				internal readonly double Distance;
				internal ProfileEntry(double coordinate,double value):this(coordinate,value,0d,0d,true) {
				}
				internal ProfileEntry(double coordinate,double value,double extent,double distance):this(coordinate,value,extent,distance,true) {
				}
				internal ProfileEntry(double coordinate,double value,bool attached):this(coordinate,value,0d,0d,attached) {
				}
				internal ProfileEntry(double coordinate,double value,double extent,double distance,bool attached) {
					Distance=distance;
					Coordinate=coordinate;
					Extent=extent;
					Value=value;
					Attached=attached;
				}
				public virtual object Clone() {
					return MemberwiseClone();
				}
			}
			/// <summary>
			/// Sorts by Type first, using the constants Both 0, EndOnly 1, StartOnly 2, Neither 3,
			/// then within a type by containment and Start. The key comparer is used only for
			/// identical extents, and for Neither its arguments are swapped.
			/// </summary>
			internal class IntervalComparer:IComparer,TLE.GPE {
				private IComparer comparer;
				public IntervalComparer(IComparer comparer) {
					this.comparer=comparer;
				}
				public virtual int Compare(object a,object b) {
					Interval first=(Interval)a;
					Interval second=(Interval)b;
					sbyte firstType=first.Type;
					sbyte secondType=second.Type;
					if(firstType!=secondType) {
						return TLE.I(firstType,secondType);
					}
					switch(firstType) {
						// For Both, a contained interval sorts before its container, and otherwise
						// the lower Start comes first; e.g. [2,8] before [0,10], and [0,5] before
						// [3,9].
						case Interval.Both: {
							if(first.Start==second.Start&&first.End==second.End) {
								if(comparer!=null) {
									return comparer.Compare(first.Key,second.Key);
								}
								return 0;
							}
							if(first.Start>=second.Start&&first.End<=second.End) {
								return -1;
							}
							if(second.Start>=first.Start&&second.End<=first.End) {
								return 1;
							}
							if(first.Start<second.Start) {
								return -1;
							}
							if(second.Start<first.Start) {
								return 1;
							}
							return 0;
						}
						// For EndOnly, a strictly contained interval sorts after its container.
						// With a shared Start the shorter one comes first, with a shared End the
						// lower Start comes first, and otherwise the lower Start comes first.
						case Interval.EndOnly: {
							if(first.Start==second.Start&&first.End==second.End) {
								if(comparer!=null) {
									return comparer.Compare(first.Key,second.Key);
								}
								return 0;
							}
							if(first.Start>second.Start&&first.End<second.End) {
								return 1;
							}
							if(second.Start>first.Start&&second.End<first.End) {
								return -1;
							}
							if(second.Start==first.Start) {
								return first.End<second.End?-1:1;
							}
							if(second.End==first.End) {
								return first.Start<second.Start?-1:1;
							}
							if(first.Start<second.Start) {
								return -1;
							}
							if(second.Start<first.Start) {
								return 1;
							}
							return 0;
						}
						// StartOnly reverses every EndOnly rule, so a contained interval comes
						// first here.
						case Interval.StartOnly: {
							if(first.Start==second.Start&&first.End==second.End) {
								if(comparer!=null) {
									return comparer.Compare(first.Key,second.Key);
								}
								return 0;
							}
							if(first.Start>second.Start&&first.End<second.End) {
								return -1;
							}
							if(second.Start>first.Start&&second.End<first.End) {
								return 1;
							}
							if(second.Start==first.Start) {
								return first.End<second.End?1:-1;
							}
							if(second.End==first.End) {
								return first.Start<second.Start?1:-1;
							}
							if(first.Start<second.Start) {
								return 1;
							}
							if(second.Start<first.Start) {
								return -1;
							}
							return 0;
						}
						case Interval.Neither: {
							if(first.Start==second.Start&&first.End==second.End) {
								if(comparer!=null) {
									return comparer.Compare(second.Key,first.Key);
								}
								return 0;
							}
							if(first.Start>=second.Start&&first.End<=second.End) {
								return -1;
							}
							if(second.Start>=first.Start&&second.End<=first.End) {
								return 1;
							}
							if(first.Start<second.Start) {
								return -1;
							}
							if(second.Start<first.Start) {
								return 1;
							}
							return 0;
						}
						default: {
							return 0;
						}
					}
				}
			}
			/// <summary>
			/// One extent with Start ≤ End. Type records which ends carry a flag: Both, StartOnly,
			/// EndOnly or Neither. Value stays NaN until Place sets it.
			/// </summary>
			internal class Interval {
				internal const sbyte Both=0;
				internal const sbyte StartOnly=2;
				internal const sbyte EndOnly=1;
				internal const sbyte Neither=3;
				private readonly object key;
				internal readonly double Start;
				internal readonly double End;
				internal double Value;
				internal readonly double HalfWidth;
				internal readonly double MinDistance;
				private double lowerBound;
				private double upperBound;
				internal readonly sbyte Type;
				private bool straight;
				private Interval(object key,double width,double minDistance,double start,double end,sbyte type,double lowerBound,double upperBound) {
					LowerBound=lowerBound;
					UpperBound=upperBound;
					HalfWidth=width*.5;
					MinDistance=minDistance;
					this.key=key;
					Value=double.NaN;
					Type=type;
					Start=start;
					End=end;
					// One-flag types default to Straight; the Add overload with a straight
					// argument overrides this.
					switch(type) {
						case EndOnly:
						case StartOnly: {
							Straight=true;
							break;
						}
						case Both:
						case Neither: {
							Straight=false;
							break;
						}
						default: {
							Straight=true;
							break;
						}
					}
				}
				internal static Interval Create(object key,double width,double minDistance,double from,bool fromFlag,double to,bool toFlag) {
					return Create(key,width,minDistance,from,fromFlag,to,toFlag,double.MinValue,double.MaxValue);
				}
				internal static Interval Create(object key,double width,double minDistance,double from,bool fromFlag,double to,bool toFlag,double lowerBound,double upperBound) {
					if(from>to) {
						// Flags follow their coordinates when the ends are swapped. E.g. from=10
						// with fromFlag and to=2 without gives Start 2, End 10 and type EndOnly.
						return new Interval(key,width,minDistance,to,from,toFlag?(fromFlag?Both:StartOnly):(fromFlag?EndOnly:Neither),lowerBound,upperBound);
					}
					return new Interval(key,width,minDistance,from,to,fromFlag?(toFlag?Both:StartOnly):(toFlag?EndOnly:Neither),lowerBound,upperBound);
				}
				public virtual bool Straight {
					get {
						return straight;
					}
					set {
						straight=value;
					}
				}
				public virtual object Key {
					get {
						return key;
					}
				}
				public virtual double LowerBound {
					get {
						return lowerBound;
					}
					set {
						lowerBound=value;
					}
				}
				public virtual double UpperBound {
					get {
						return upperBound;
					}
					set {
						upperBound=value;
					}
				}
			}
		}
	}
}
