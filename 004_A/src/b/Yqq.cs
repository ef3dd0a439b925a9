/*
 * Computes positions for items attached along a polyline between two boxes (h as source, i as
 * target). f walks each segment and emits candidates at the start, at the end and at evenly spaced
 * points between them, plus mirrored ones when mode is 1, tagging each with a CandidateParameter
 * (segment index, ratio, side). T builds those candidates for a given object and returns the
 * parameter of the one hV.F picks. P turns such a parameter back into a position by placing copies
 * at both segment ends and blending them by the ratio. Placement near an end box goes through
 * PlaceNearNode and ComputeSideLocation; elsewhere it goes through PlaceAtPoint.
 */
namespace b {
	public class Yqq: GY {
		/// <summary>
		/// When set, P passes its result to Lp.FP before each of its returns.
		/// </summary>
		private bool postProcessing;
		/// <summary>
		/// Subtracted from the segment angle when autoRotation is on; otherwise the result angle is
		/// 2π minus this value.
		/// </summary>
		private double rotationAngle;
		/// <summary>
		/// Holds the zk passed to the constructor as an sbyte. 0 means no offset from the line, and
		/// 1 also adds opposite-side candidates in f.
		/// </summary>
		private sbyte mode;
		/// <summary>
		/// Gap between the line and the placed box; the sign picks the side.
		/// </summary>
		private double distance=5d;
		/// <summary>
		/// When true, the side follows the segment's own normal; when false, PlaceAtPoint picks the
		/// side from the normal's angle to the x axis.
		/// </summary>
		private bool sideRelativeToEdge=true;
		private bool autoRotation=true;
		/// <summary>
		/// The zk value is cast to sbyte, so q returns it by casting back and every mode test
		/// compares this byte.
		/// </summary>
		public Yqq(zk c) {
			mode=(sbyte)c;
		}
		public virtual zk q {
			get {
				return (zk)mode;
			}
		}
		public virtual bool r {
			get {
				return sideRelativeToEdge;
			}
			set {
				sideRelativeToEdge=value;
			}
		}
		public virtual double g {
			get {
				return distance;
			}
			set {
				distance=value;
			}
		}
		public virtual bool n {
			get {
				return autoRotation;
			}
			set {
				autoRotation=value;
			}
		}
		public virtual bool d {
			get {
				return postProcessing;
			}
			set {
				postProcessing=value;
			}
		}
		public virtual double a {
			get {
				return rotationAngle;
			}
			set {
				rotationAngle=value;
			}
		}
		/// <summary>
		/// Reference direction for every angle measured in this class.
		/// </summary>
		private static readonly YL xAxis=new YL(1d, 0d);
		/// <summary>
		/// Default parameter: segment 0, ratio 0, same side. It is also the fallback used by P and
		/// T, and a new instance is created on each read.
		/// </summary>
		public virtual object v {
			get {
				return new Yqq.CandidateParameter(0, 0d, false);
			}
		}
		/// <summary>
		/// Reverses f: j (or the default when j is null) must be a CandidateParameter, since any
		/// other type makes the cast throw. The code places copies at both ends of the chosen
		/// segment, then interpolates between them.
		/// </summary>
		public virtual RC P(Yp c, LV e, LU h, LU i, object j) {
			Yqq.CandidateParameter parameter;
			if (j!=null) {
				parameter=(Yqq.CandidateParameter)j;
			} else {
				parameter=(Yqq.CandidateParameter)v;
			}
			int segmentIndex=parameter.Segment;
			double ratio=parameter.Ratio;
			bool oppositeSide=parameter.OppositeSide;
			RC result=new RC(new Yb(0d, 0d), c);
			result.f=6.283185307179586-rotationAngle;
			Rj path=Lp.E(e, h, i, 0d);
			// Fewer than two points, or two points closer than 0.0001, leave no usable segment.
			// The result goes to the first point if there is one, or else to h's corner shifted by
			// half of result.t.
			if (path.vd()<2||(path.vd()==2&&Yb.e(path.q, path.y)<0.0001)) {
				if (path.vd()>=2) {
					Yb first=path.q;
					result.N(first.bt, first.Y);
				} else {
					Yd bounds=result.t;
					result.N(h.D+bounds.q*0.5, h.i+((Yp)bounds).Y*0.5);
				}
				if (d) {
					Lp.FP(result);
				}
				return result;
			}
			int index;
			// Non-negative indices count from the first segment and negative ones from the last.
			// With 5 points, -1 gives 5-1-1 = 3, the last of segments 0..3, matching how f encodes
			// them.
			if (segmentIndex>=0) {
				index=Yjd.t(path.vd()-2, segmentIndex, 234, 'æ');
			} else {
				index=YCa.U(0, path.vd()-1+segmentIndex, '͗', 886);
			}
			YE segment=path.Y(index);
			if (segment==null) {
				Yd bounds=result.t;
				result.N(h.D+bounds.q*0.5, h.i+((Yp)bounds).Y*0.5);
				if (d) {
					Lp.FP(result);
				}
				return result;
			}
			Yb start=segment.E;
			Yb end=segment.u;
			// A zero-length segment has no direction, so its end is moved 1E-06 toward the
			// difference of the two boxes' centre expressions (shifted by e.H and e.D). If that
			// difference is zero too, the end moves along +x.
			if (segment.YR()==0d) {
				double dx=h.D+h.G*0.5+e.H.bt-(i.D+i.G*0.5+e.D.bt);
				double dy=h.i+h.x*0.5+e.H.Y-(i.i+i.x*0.5+e.D.Y);
				if (dx!=0d||dy!=0d) {
					double length=YkR.FDY.h(dx*dx+dy*dy, 386, 401);
					end=new Yb(start.bt+1E-06*dx/length, start.Y+1E-06*dy/length);
				} else {
					end=new Yb(start.bt+1E-06, start.Y);
				}
				segment=new YE(start, end);
			}
			if (autoRotation) {
				result.f=NormalizeAngle(YL.Y(segment.Yb(), xAxis)-rotationAngle);
			}
			// Mode 0 keeps offset at 0 and ignores oppositeSide.
			double offset=0d;
			if (mode!=0) {
				if (oppositeSide) {
					offset=-distance;
				} else {
					offset=distance;
				}
			}
			RC startLabel=new RC(result);
			// The near-box placement applies only on the first segment when its start lies within
			// 5 of h; the same holds for the last segment and i.
			if (index==0&&IsNearNode(h, start, 5d)) {
				PlaceNearSource(startLabel, segment, h, offset);
			} else {
				PlaceAtPoint(startLabel, segment, start, offset);
			}
			RC endLabel=new RC(result);
			if (index>=path.vd()-2&&IsNearNode(i, end, 5d)) {
				PlaceNearTarget(endLabel, segment, i, offset);
			} else {
				PlaceAtPoint(endLabel, segment, end, offset);
			}
			// Linear blend of the two end placements, e.g. ratio 0.25 gives 75% of startLabel plus
			// 25% of endLabel on each axis.
			Yb location=new Yb(startLabel.E*(1d-ratio)+endLabel.E*ratio, startLabel.H*(1d-ratio)+endLabel.H*ratio);
			result.A=location;
			if (d) {
				Lp.FP(result);
			}
			return result;
		}
		/// <summary>
		/// Builds all candidates for c along the path from h to i. Each segment yields a start
		/// candidate, an end candidate and intermediate ones, and doubles all of these for the
		/// opposite side when mode is 1.
		/// </summary>
		public virtual Yf f(jG c, LV e, LU h, LU i) {
			Yf candidates=new Yf();
			Yb[] points=Lp.E(e, h, i, 0d).vT();
			// This degenerate case yields exactly one candidate, tagged with the default parameter
			// v.
			if (points.Length<2||(points.Length==2&&Yb.e(points[0], points[1])<0.0001)) {
				RC single=new RC(c.y);
				if (points.Length>=2) {
					single.N(points[0].bt, points[0].Y);
				} else {
					single.N(h.D+single.D*0.5, h.i-single.n*0.5);
				}
				candidates.Add(new jC(single, v, c, false));
				return candidates;
			}
			for (int index=0; index<points.Length-1; index++) {
				Yb start=points[index];
				Yb end=points[index+1];
				// When UW.YS.l holds for the pair, the end is nudged 0.0001 from start, using the
				// same direction rule as P (which uses 1E-06).
				if (UW.YS.l<object, object>(start, end, 28, 'f')) {
					double dx=h.D+h.G*0.5+e.H.bt-(i.D+i.G*0.5+e.D.bt);
					double dy=h.i+h.x*0.5+e.H.Y-(i.i+i.x*0.5+e.D.Y);
					if (dx!=0d||dy!=0d) {
						double length=YkR.FDY.h(dx*dx+dy*dy, 737, 754);
						end=new Yb(start.bt+0.0001*dx/length, start.Y+0.0001*dy/length);
					} else {
						end=new Yb(start.bt+0.0001, start.Y);
					}
				}
				YE segment=new YE(start, end);
				double angle=6.283185307179586-rotationAngle;
				if (autoRotation) {
					angle=NormalizeAngle(YL.Y(segment.Yb(), xAxis)-rotationAngle);
				}
				int segmentIndex;
				// The first half of the segments keep their index and the rest get a negative one
				// counting from the end. With 5 points, (5-2)/2 = 1, so index 2 becomes -2 and
				// index 3 becomes -1.
				if (index>(points.Length-2)/2) {
					segmentIndex=index+1-points.Length;
				} else {
					segmentIndex=index;
				}
				double offset;
				if (mode==0) {
					offset=0d;
				} else {
					offset=distance;
				}
				RC startLabel=new RC(c.y);
				startLabel.f=angle;
				if (index==0&&IsNearNode(h, start, 5d)) {
					PlaceNearSource(startLabel, segment, h, offset);
				} else {
					PlaceAtPoint(startLabel, segment, start, offset);
				}
				Yqq.CandidateParameter startParameter=new Yqq.CandidateParameter(segmentIndex, 0d, false);
				candidates.Add(new jC(startLabel, (object)startParameter, c));
				RC endLabel=new RC(c.y);
				endLabel.f=angle;
				if (index==points.Length-2&&IsNearNode(i, end, 5d)) {
					PlaceNearTarget(endLabel, segment, i, offset);
				} else {
					PlaceAtPoint(endLabel, segment, end, offset);
				}
				Yqq.CandidateParameter endParameter=new Yqq.CandidateParameter(segmentIndex, 1d, false);
				candidates.Add(new jC(endLabel, (object)endParameter, c));
				// The end candidates are built before this call because the intermediate spacing
				// is measured between startLabel and endLabel.
				AddIntermediateCandidates(candidates, c, startLabel, endLabel, segment, index, false);
				if (mode==1) {
					RC oppositeStart=new RC(c.y);
					oppositeStart.f=angle;
					if (index==0&&IsNearNode(h, start, 5d)) {
						PlaceNearSource(oppositeStart, segment, h, -distance);
					} else {
						PlaceAtPoint(oppositeStart, segment, start, -distance);
					}
					Yqq.CandidateParameter oppositeStartParameter=new Yqq.CandidateParameter(segmentIndex, 0d, true);
					candidates.Add(new jC(oppositeStart, (object)oppositeStartParameter, c));
					RC oppositeEnd=new RC(c.y);
					oppositeEnd.f=angle;
					if (index==points.Length-2&&IsNearNode(i, end, 5d)) {
						PlaceNearTarget(oppositeEnd, segment, i, -distance);
					} else {
						PlaceAtPoint(oppositeEnd, segment, end, -distance);
					}
					Yqq.CandidateParameter oppositeEndParameter=new Yqq.CandidateParameter(segmentIndex, 1d, true);
					candidates.Add(new jC(oppositeEnd, (object)oppositeEndParameter, c));
					AddIntermediateCandidates(candidates, c, oppositeStart, oppositeEnd, segment, segmentIndex, true);
				}
			}
			return candidates;
		}
		/// <summary>
		/// Fills the space between two end placements. It picks the startLabel corner nearest the
		/// segment line and that corner's two adjacent sides, measures how far endLabel's matching
		/// corner lies along each side, and chooses the side that fits more box lengths as the
		/// count.
		/// </summary>
		private void AddIntermediateCandidates(Yf candidates, jG owner, RC startLabel, RC endLabel, YE segment, int segmentIndex, bool oppositeSide) {
			Yb[] corners=RC.iD(startLabel);
			int closest=IndexOfClosest(corners, segment);
			Yb previous;
			// The corner array is treated as a ring of four, so corner 0's previous is corner 3
			// and corner 3's next is corner 0.
			if (closest>0) {
				previous=corners[closest-1];
			} else {
				previous=corners[3];
			}
			YE previousSide=new YE(corners[closest], previous);
			Yb next;
			if (closest<3) {
				next=corners[closest+1];
			} else {
				next=corners[0];
			}
			YE nextSide=new YE(corners[closest], next);
			Yb[] endCorners=RC.iD(endLabel);
			Yb previousProjection=ProjectOnPerpendicular(endCorners[closest], previousSide, corners[closest]);
			double previousDistance=Yb.e(corners[closest], previousProjection);
			// Gives the count along previousSide, e.g. distance 45 with a side of 10 passes
			// (45-10)/10 = 3.5 to YCL.I and then RO.HC.
			int previousCount=RO.HC(YCL.I((previousDistance-nextSide.YR())/nextSide.YR(), 'ǯ', 452));
			Yb nextProjection=ProjectOnPerpendicular(endCorners[closest], nextSide, corners[closest]);
			double nextDistance=Yb.e(corners[closest], nextProjection);
			int nextCount=RO.HC(YCL.I((nextDistance-previousSide.YR())/previousSide.YR(), 'Ϙ', 1011));
			bool usePrevious=previousCount>=nextCount;
			double available;
			YE direction;
			YE step;
			int count;
			if (usePrevious) {
				available=previousDistance;
				direction=previousSide;
				step=nextSide;
				count=previousCount;
			} else {
				available=nextDistance;
				direction=nextSide;
				step=previousSide;
				count=nextCount;
			}
			// A positive even count is raised to the next odd one, e.g. 2 becomes 3.
			if (count>0&&count%2==0) {
				count++;
			}
			// Spreads the leftover length over count+1 gaps. For example, available 100, a step of
			// 10 and count 3 give (100-40)/4 = 15, so each step vector has length 25.
			double gap=(available-(count+1)*step.YR())/(count+1);
			YL segmentDirection=segment.Yb();
			segmentDirection.A();
			YL stepDirection=step.Yb();
			stepDirection.A();
			stepDirection.O(gap+step.YR());
			Yb shifted=YL.h(startLabel.A, stepDirection);
			// When no intersection comes back, the shifted point itself is used.
			Yb intersection=IntersectLines(shifted, direction, startLabel.A, segment);
			if (intersection==null) {
				intersection=shifted;
			}
			// segmentDirection then spans from startLabel.A to that intersection and serves as the
			// per-candidate advance along the segment.
			segmentDirection.O(Yb.e(startLabel.A, intersection));
			Yb position=startLabel.A;
			double totalDistance=Yb.e(startLabel.A, endLabel.A);
			// With no room for steps, a single candidate is added at the midpoint of the two
			// centres with ratio 0.5.
			if (count<=0) {
				RC middle=new RC(startLabel);
				Yb center=Yb.B(endLabel.p, startLabel.p);
				middle.p=center;
				Yqq.CandidateParameter middleParameter=new Yqq.CandidateParameter(segmentIndex, 0.5, oppositeSide);
				candidates.Add(new jC(middle, (object)middleParameter, owner));
				return;
			}
			// Each candidate advances from the previous one, and its ratio is the straight
			// distance from startLabel.A divided by the start-to-end distance.
			for (int number=0; number<count; number++) {
				RC candidate=new RC(startLabel);
				Yb location=YL.h(position, segmentDirection);
				double travelled=Yb.e(startLabel.A, location);
				candidate.A=location;
				Yqq.CandidateParameter parameter=new Yqq.CandidateParameter(segmentIndex, travelled/totalDistance, oppositeSide);
				candidates.Add(new jC(candidate, (object)parameter, owner));
				position=location;
			}
		}
		/// <summary>
		/// True only when the point lies strictly inside the box widened by tolerance on every
		/// side, e.g. D=0 and G=10 with tolerance 5 accept x in (-5, 15).
		/// </summary>
		private static bool IsNearNode(LU box, Yb point, double tolerance) {
			if (box.D-tolerance<point.bt&&box.D+box.G+tolerance>point.bt&&box.i-tolerance<point.Y) {
				return box.i+box.x+tolerance>point.Y;
			}
			return false;
		}
		/// <summary>
		/// Throws ArgumentException when Lp.FS(c) holds. It returns v when f yields no candidates
		/// or hV.F returns null.
		/// </summary>
		public virtual object T(RC c, LV e, LU h, LU i) {
			if (Lp.FS(c)) {
				throw new System.ArgumentException(jO.G<object, object>("Invalid label bounds: ", c, 'ľ', 319));
			}
			hY owner=new hY();
			owner.y=c;
			Yf candidates=f((jG)owner, e, h, i);
			if (candidates.l) {
				return v;
			}
			jU best=hV.F(candidates, c.p);
			if (best!=null) {
				return best.P;
			}
			return v;
		}
		/// <summary>
		/// Adds 2π once if the angle is negative, then subtracts 2π while it exceeds 2π. So -0.5
		/// becomes about 5.783, and 2π itself is kept.
		/// </summary>
		private static double NormalizeAngle(double angle) {
			if (angle<0d) {
				angle+=6.283185307179586;
			}
			while (angle>6.283185307179586) {
				angle-=6.283185307179586;
			}
			return angle;
		}
		/// <summary>
		/// Maps the segment angle to four 90° sectors: [π/4,3π/4) gives 0, [3π/4,5π/4) gives 2,
		/// [5π/4,7π/4) gives 1, and anything else gives 3.
		/// </summary>
		private static sbyte GetSide(YE segment) {
			double angle=YL.Y(segment.Yb(), xAxis);
			if (angle>=0.7853981633974483&&angle<2.356194490192345) {
				return 0;
			}
			if (angle>=2.356194490192345&&angle<3.9269908169872414) {
				return 2;
			}
			if (angle>=3.9269908169872414&&angle<5.497787143782138) {
				return 1;
			}
			return 3;
		}
		/// <summary>
		/// Returns the sector adjacent to GetSide's choice on whichever half the angle lies in,
		/// e.g. angle 0.2 has side 3 and alternative 0, and angle 1.0 has side 0 and alternative 3.
		/// </summary>
		private static sbyte GetAlternativeSide(YE segment) {
			double angle=YL.Y(segment.Yb(), xAxis);
			if (angle>=0.7853981633974483&&angle<2.356194490192345) {
				if (angle<=1.5707963267948966) {
					return 3;
				}
				return 2;
			}
			if (angle>=2.356194490192345&&angle<3.9269908169872414) {
				if (angle<=3.141592653589793) {
					return 0;
				}
				return 1;
			}
			if (angle>=3.9269908169872414&&angle<5.497787143782138) {
				if (angle<=4.71238898038469) {
					return 2;
				}
				return 3;
			}
			if (angle<=3.141592653589793) {
				return 0;
			}
			return 1;
		}
		/// <summary>
		/// In mode 0 the position is the point itself. Otherwise the box is first pushed out along
		/// the chosen normal by the offset term plus label.D and label.n, and then pulled back by
		/// the nearest corner's distance to the line minus the offset term.
		/// </summary>
		private void PlaceAtPoint(RC label, YE segment, Yb point, double offset) {
			if ((sbyte)this.q==0) {
				label.N(point.bt, point.Y);
				return;
			}
			YL normal=YL.v(segment.Yb());
			if (sideRelativeToEdge) {
				if (IsNegative(offset)) {
					normal=new YL(-normal.G, -normal.m);
				}
			} else {
				// An angle of exactly 2π is treated as 0, so it falls in the group below π.
				double angle=YL.Y(xAxis, normal);
				if (angle==6.283185307179586) {
					angle=0d;
				}
				if ((angle>=3.141592653589793&&IsNegative(offset))||(angle<3.141592653589793&&IsPositive(offset))) {
					normal=new YL(-normal.G, -normal.m);
				}
			}
			normal.O(RV.C(offset, 'ɂ', 622)+label.D+label.n);
			Yb location=YL.h(point, normal);
			label.N(location.bt, location.Y);
			// The pull-back is measured from the box's corners after the first push, so this step
			// must run after the first N call.
			Yb[] corners=RC.iD(label);
			double nearest=double.MaxValue;
			for (int index=0; index<corners.Length; index++) {
				nearest=Eq.U(nearest, DistanceToLine(segment, corners[index]), 850, '͔');
			}
			YL back=new YL(-normal.G, -normal.m);
			back.A();
			back.O(nearest-RV.C(offset, 'ɯ', 579));
			location=YL.h(location, back);
			label.N(location.bt, location.Y);
		}
		/// <summary>
		/// Passes the endpoints reversed so that "from" is always the end touching the node.
		/// </summary>
		private void PlaceNearTarget(RC label, YE segment, LU node, double offset) {
			PlaceNearNode(label, segment.u, segment.E, node, false, offset);
		}
		private void PlaceNearSource(RC label, YE segment, LU node, double offset) {
			PlaceNearNode(label, segment.E, segment.u, node, true, offset);
		}
		/// <summary>
		/// Places the box on the side of the node given by GetSide. When the segment is sloped on
		/// both axes, the node distance lies outside [2.5, 6] and the far point lies past the
		/// node's extent plus 5 and half the box, it tries GetAlternativeSide.
		/// </summary>
		private void PlaceNearNode(RC label, Yb from, Yb to, LU node, bool atSource, double offset) {
			Yd nodeBounds=new Yd(node.D, node.i, node.G, node.x);
			YE segment=new YE(from, to);
			sbyte side=GetSide(segment);
			Yb location=this.ComputeSideLocation(side, segment, label, node, atSource, offset);
			label.A=location;
			double nodeDistance=zz.F(nodeBounds, label);
			Yd labelBounds=label.t;
			bool tryAlternative=false;
			if (RV.C(from.bt-to.bt, 'æ', 202)>0.0001&&RV.C(from.Y-to.Y, 'c', 79)>0.0001&&(nodeDistance<2.5||nodeDistance>6d)) {
				if ((side==0||side==1)&&(to.bt<nodeBounds.a_-5d-labelBounds.q*0.5||to.bt>nodeBounds.a_+nodeBounds.U+5d+labelBounds.q*0.5)) {
					tryAlternative=true;
				} else if (side==2||side==3) {
					tryAlternative=to.Y<nodeBounds.y-5d-((Yp)labelBounds).Y*0.5||to.Y>nodeBounds.y+nodeBounds.T+5d+((Yp)labelBounds).Y*0.5;
				}
			}
			if (!tryAlternative) {
				return;
			}
			sbyte alternativeSide=GetAlternativeSide(segment);
			Yb alternativeLocation=this.ComputeSideLocation(alternativeSide, segment, label, node, atSource, offset);
			label.A=alternativeLocation;
			double alternativeDistance=zz.F(nodeBounds, label);
			// The first location is kept when the alternative comes closer than 2.5, or when it is
			// farther while the first was already above 2.5.
			if (alternativeDistance<2.5||(alternativeDistance>nodeDistance&&nodeDistance>2.5)) {
				label.A=location;
			}
		}
		/// <summary>
		/// Works on moved, built by new RC(label), and returns its A. The caller assigns that
		/// value. Sides 0 and 1 fix y near the node's top or bottom and slide along x until the
		/// anchor meets the segment line; sides 2 and 3 do the same with the axes swapped.
		/// </summary>
		private Yb ComputeSideLocation(sbyte side, YE segment, RC label, LU node, bool atSource, double offset) {
			bool centered=zk.p==this.q;
			RC moved=new RC(label);
			Yb start=segment.E;
			Yb end=segment.u;
			double angle=YL.Y(segment.Yb(), xAxis);
			Yd bounds=moved.t;
			if (side==0) {
				bool flip;
				if (sideRelativeToEdge) {
					flip=atSource ? IsNegative(offset) : IsPositive(offset);
				} else {
					flip=(IsPositive(offset)&&angle<=1.5707963267948966)||(IsNegative(offset)&&angle>1.5707963267948966);
				}
				// y sits 5 plus half the height beyond the node edge, but never past end.Y.
				double y=node.i-5d-bounds.T*0.5;
				if (y<end.Y) {
					y=end.Y;
				}
				double x;
				if (flip) {
					x=Eq.U(start.bt, end.bt, 174, '¨')-bounds.q;
				} else {
					x=Ybi.FSm.h(start.bt, end.bt, 942, 988)+bounds.q;
				}
				moved.N(x, y);
				Yb anchor;
				// In centred mode (zk.p) the anchor is the box's p point. Otherwise it is the
				// corner nearest the line, and the extra shift by the scaled offset is applied.
				if (centered) {
					anchor=moved.p;
				} else {
					anchor=ClosestPoint(RC.iD(moved), segment);
				}
				Yb hit=IntersectWithDirection(segment, anchor, 1d, 0d);
				moved.Y(hit.bt-anchor.bt, 0d);
				if (!centered) {
					double shift=ScaleByAngle(segment, new YL(1d, 0d), RV.C(offset, 'Ϳ', 851));
					if (flip) {
						shift=-shift;
					}
					moved.Y(shift, 0d);
				}
			} else if (side==1) {
				bool flip;
				if (sideRelativeToEdge) {
					flip=atSource ? IsPositive(offset) : IsNegative(offset);
				} else {
					flip=(IsPositive(offset)&&angle<=4.71238898038469)||(IsNegative(offset)&&angle>4.71238898038469);
				}
				double y=node.i+node.x+5d+bounds.T*0.5;
				if (y>end.Y) {
					y=end.Y;
				}
				double x;
				if (flip) {
					x=Eq.U(start.bt, end.bt, 568, 'Ⱦ')-bounds.q;
				} else {
					x=Ybi.FSm.h(start.bt, end.bt, 620, 542)+bounds.q;
				}
				moved.N(x, y);
				Yb anchor;
				if (centered) {
					anchor=moved.p;
				} else {
					anchor=ClosestPoint(RC.iD(moved), segment);
				}
				Yb hit=IntersectWithDirection(segment, anchor, 1d, 0d);
				moved.Y(hit.bt-anchor.bt, 0d);
				if (!centered) {
					double shift=ScaleByAngle(segment, new YL(1d, 0d), RV.C(offset, '̀', 812));
					if (!flip) {
						shift=-shift;
					}
					moved.Y(shift, 0d);
				}
			} else if (side==2) {
				bool flip;
				if (sideRelativeToEdge) {
					flip=atSource ? IsNegative(offset) : IsPositive(offset);
				} else {
					flip=IsNegative(offset);
				}
				double x=node.D-5d-bounds.U*0.5;
				if (x<end.bt) {
					x=end.bt;
				}
				double y;
				if (flip) {
					y=Ybi.FSm.h(start.Y, end.Y, 182, 196)+((Yp)bounds).Y;
				} else {
					y=Eq.U(start.Y, end.Y, 443, 'ƽ')-((Yp)bounds).Y;
				}
				moved.N(x, y);
				Yb anchor;
				if (centered) {
					anchor=moved.p;
				} else {
					anchor=ClosestPoint(RC.iD(moved), segment);
				}
				Yb hit=IntersectWithDirection(segment, anchor, 0d, 1d);
				moved.Y(0d, hit.Y-anchor.Y);
				if (!centered) {
					double shift=ScaleByAngle(segment, new YL(0d, 1d), RV.C(offset, 'Ï', 227));
					if (flip) {
						shift=-shift;
					}
					moved.Y(0d, shift);
				}
			} else if (side==3) {
				bool flip;
				if (sideRelativeToEdge) {
					flip=atSource ? IsPositive(offset) : IsNegative(offset);
				} else {
					flip=IsNegative(offset);
				}
				double x=node.D+node.G+5d+bounds.U*0.5;
				if (x>end.bt) {
					x=end.bt;
				}
				double y;
				if (flip) {
					y=Ybi.FSm.h(start.Y, end.Y, 592, 546)+((Yp)bounds).Y;
				} else {
					y=Eq.U(start.Y, end.Y, 258, 'Ą')-((Yp)bounds).Y;
				}
				moved.N(x, y);
				Yb anchor;
				if (centered) {
					anchor=moved.p;
				} else {
					anchor=ClosestPoint(RC.iD(moved), segment);
				}
				Yb hit=IntersectWithDirection(segment, anchor, 0d, 1d);
				moved.Y(0d, hit.Y-anchor.Y);
				if (!centered) {
					double shift=ScaleByAngle(segment, new YL(0d, 1d), RV.C(offset, 'Ƃ', 430));
					if (!flip) {
						shift=-shift;
					}
					moved.Y(0d, shift);
				}
			}
			// When the result ends up nearer the segment's far end than its start, the code falls
			// back to PlaceAtPoint at the segment midpoint, reversing the segment for target
			// placement.
			if (Yb.e(moved.p, start)>Yb.e(moved.p, end)) {
				Yb middle=new Yb((start.bt+end.bt)/2d, (start.Y+end.Y)/2d);
				if (atSource) {
					PlaceAtPoint(moved, segment, middle, offset);
				} else {
					YE reversed=new YE(segment.u, segment.E);
					PlaceAtPoint(moved, reversed, middle, offset);
				}
			}
			return moved.A;
		}
		/// <summary>
		/// Non-zero values are decided by comparison and zero is decided through RO.Hm. The two
		/// tests never both return true, and NaN makes both return false.
		/// </summary>
		private static bool IsPositive(double value) {
			if (value>0d) {
				return true;
			}
			if (value!=0d) {
				return false;
			}
			return RO.Hm(value)==0L;
		}
		private static bool IsNegative(double value) {
			if (value<0d) {
				return true;
			}
			if (value!=0d) {
				return false;
			}
			return RO.Hm(value)<0L;
		}
		/// <summary>
		/// Folds the angle between segment and axis into [0, π/2]. Exactly π/2 returns the value
		/// unchanged; any other angle divides the value by RV.C of that folded angle.
		/// </summary>
		private static double ScaleByAngle(YE segment, YL axis, double value) {
			double angle=YL.Y(segment.Yb(), axis);
			if (angle==1.5707963267948966) {
				return value;
			}
			if (angle>1.5707963267948966) {
				angle=3.141592653589793-angle;
			}
			return value/RV.C(angle, '\u0011', 60);
		}
		private static Yb ClosestPoint(Yb[] points, YE segment) {
			return points[IndexOfClosest(points, segment)];
		}
		/// <summary>
		/// Returns -1 for an empty array, and on ties the earlier index wins because the test is
		/// strict.
		/// </summary>
		private static int IndexOfClosest(Yb[] points, YE segment) {
			double smallest=double.MaxValue;
			int result=-1;
			for (int index=0; index<points.Length; index++) {
				double current=DistanceToLine(segment, points[index]);
				if (current<smallest) {
					result=index;
					smallest=current;
				}
			}
			return result;
		}
		/// <summary>
		/// Uses Pythagoras on the infinite line: |p|² - (p·d)²/|d|². Rounding below zero is clamped
		/// to 0. For example, segment (0,0)-(2,0) and point (1,3) give 10-1 = 9 before YkR.FDY.h.
		/// </summary>
		private static double DistanceToLine(YE segment, Yb point) {
			Yb start=segment.E;
			Yb end=segment.u;
			double dx=end.bt-start.bt;
			double dy=end.Y-start.Y;
			double px=point.bt-start.bt;
			double py=point.Y-start.Y;
			double dot=px*dx+py*dy;
			double projected=dot*dot/(dx*dx+dy*dy);
			double squared=px*px+py*py-projected;
			if (squared<0d) {
				squared=0d;
			}
			return YkR.FDY.h(squared, 391, 404);
		}
		/// <summary>
		/// Passes YO.D one line through point with the segment's direction and one through origin
		/// with the perpendicular (-dy, dx).
		/// </summary>
		private static Yb ProjectOnPerpendicular(Yb point, YE segment, Yb origin) {
			double px=point.D;
			double py=point.i;
			Yb start=segment.E;
			Yb end=segment.u;
			double dx=end.D-start.D;
			double dy=end.i-start.i;
			double ox=origin.D;
			double oy=origin.i;
			double nx=-dy;
			double ny=dx;
			return YO.D(px, py, px+dx, py+dy, ox, oy, ox+nx, oy+ny);
		}
		private static Yb IntersectLines(Yb point, YE direction, Yb origin, YE other) {
			double px=point.D;
			double py=point.i;
			Yb start=direction.E;
			Yb end=direction.u;
			double dx=end.D-start.D;
			double dy=end.i-start.i;
			double ox=origin.D;
			double oy=origin.i;
			Yb otherStart=other.E;
			Yb otherEnd=other.u;
			double odx=otherEnd.D-otherStart.D;
			double ody=otherEnd.i-otherStart.i;
			return YO.D(px, py, px+dx, py+dy, ox, oy, ox+odx, oy+ody);
		}
		/// <summary>
		/// Passes YO.D the segment's end and start, plus the line through point along (dx, dy).
		/// </summary>
		private static Yb IntersectWithDirection(YE segment, Yb point, double dx, double dy) {
			Yb end=segment.u;
			Yb start=segment.E;
			double px=point.D;
			double py=point.i;
			return YO.D(end.D, end.i, start.D, start.i, px, py, px+dx, py+dy);
		}
		/// <summary>
		/// Immutable record of one candidate. Segment is an index, negative when counted from the
		/// end; Ratio is the position from 0 at the start to 1 at the end; OppositeSide selects the
		/// mirrored offset.
		/// </summary>
		internal sealed class CandidateParameter {
			private readonly int segment;
			private readonly double ratio;
			private readonly bool oppositeSide;
			public CandidateParameter(int segment, double ratio, bool oppositeSide) {
				this.segment=segment;
				this.ratio=ratio;
				this.oppositeSide=oppositeSide;
			}
			public int Segment {
				get {
					return segment;
				}
			}
			public double Ratio {
				get {
					return ratio;
				}
			}
			public bool OppositeSide {
				get {
					return oppositeSide;
				}
			}
		}
	}
}
