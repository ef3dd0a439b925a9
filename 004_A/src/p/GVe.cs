/*
 * Computes label boxes for an owner between source and target layouts. The allowed positions are
 * kept as a bitmask of nine single-bit flags, 1 through 256, and jPs parameters wrap them. V turns
 * each enabled flag into a candidate box through an m overload. Y passes those candidates with
 * label.v to Zd.j, and falls back to the default parameter t when candidates.M is set. The static
 * w and u convert between flags and parameters. The private helpers place a box beside a segment
 * near a node: PlaceBeside picks a quadrant, ComputeLocation slides the box onto the segment line,
 * and MoveToAnchor sets it against a midpoint.
 */
using System;
namespace p
{
	public partial class GVe : Af
	{
		public GVe() : this(ZO.f)
		{
		}
		/// <summary>
		/// Both constructors end in the GVe(ZO) body, which always overwrites this 63.
		/// </summary>
		private int placementMask = 63;
		/// <summary>
		/// Gap that MoveToAnchor and ComputeLocation keep between the label and the segment line.
		/// </summary>
		private double distance = 2;
		private bool optionL = true;
		private double valueK;
		private bool optionN;
		private bool optionB;
		public GVe(ZO placement)
		{
			this.placementMask = (int)placement;
		}
		///Gets the label placement policy.
		public virtual ZO N
		{
			get
			{
				return (ZO)placementMask;
			}
		}
		/// <summary>
		/// optionB switches ComputeLocation and MoveToAnchor to side rules that ignore the segment
		/// angle.
		/// </summary>
		public virtual bool B
		{
			get
			{
				return this.optionB;
			}
			set
			{
				this.optionB = value;
			}
		}
		public virtual bool l
		{
			get
			{
				return optionL;
			}
			set
			{
				optionL = value;
			}
		}
		public virtual bool OptionN
		{
			get
			{
				return optionN;
			}
			set
			{
				optionN = value;
			}
		}
		public virtual double K
		{
			get
			{
				return valueK;
			}
			set
			{
				valueK = value;
			}
		}
		public virtual double x
		{
			get
			{
				return distance;
			}
			set
			{
				// Only the magnitude is kept, so -3 is stored as 3.
				distance = Math.Abs(value);
			}
		}
		///Gets the default parameter for this model.
		/// <value>An instance of type <see cref="T:p.GVe.jPs">LabelPlacementParameter</see>.</value>
		public virtual object t
		{
			get
			{
				// Preference order is 128, 64, 16, 8. A mask with none of them, such as 7 (1|2|4),
				// falls back to 128 whether or not 128 is enabled.
				if ((placementMask & 128) != 0)
					return new GVe.jPs(128);
				else if ((placementMask & 64) != 0)
					return new GVe.jPs(64);
				else if ((placementMask & 16) != 0)
					return new GVe.jPs(16);
				else if ((placementMask & 8) != 0)
					return new GVe.jPs(8);
				else
					return new GVe.jPs(128);
			}
		}
		/// <summary>
		/// Lists the nine flags in ascending order, so V adds candidates from position 1 up to 256.
		/// </summary>
		private object[] CreateParameters()
		{
			WX list = new WX();
			list.Add(new GVe.jPs(1));
			list.Add(new GVe.jPs(2));
			list.Add(new GVe.jPs(4));
			list.Add(new GVe.jPs(8));
			list.Add(new GVe.jPs(16));
			list.Add(new GVe.jPs(32));
			list.Add(new GVe.jPs(64));
			list.Add(new GVe.jPs(128));
			list.Add(new GVe.jPs(256));
			return list.i();
		}
		public virtual object Y(Wl label, Qf owner, uh sourceLayout, uh targetLayout)
		{
			if (Qk.Z(label))
			{
				throw new System.ArgumentException("Invalid label bounds: " + label);
			} else
			{
				ZV candidate = new ZV();
				candidate.k = label;
				Gd candidates = V(candidate, owner, sourceLayout, targetLayout);
				if (candidates.M)
				{
					return t;
				} else
				{
					// Zd.j chooses among the candidates using label.v, and the chosen candidate's
					// b is the returned parameter.
					Zd best = Zd.j(candidates, label.v);
					return best.b;
				}
			}
		}
		///Returns a parameter instance for a position.
		/// <returns>Parameter that can be passed to methods of the model.</returns>
		/// <exception cref="T:System.ArgumentException">
		///If <c>position</c> is not one of the predefined constants.
		///</exception>
		/// <remarks>
		///Use this method to conveniently obtain a parameter that encodes one
		///of the predefined positions.
		///</remarks>
		/// <seealso cref="M:p.GVe.u(System.Object)">FromParameter</seealso>
		public static object w(int position)
		{
			// Only the nine single-bit flags pass; combinations such as 3, and zero, are rejected.
			switch (position)
			{
				case 1:
				case 2:
				case 4:
				case 8:
				case 16:
				case 32:
				case 64:
				case 128:
				case 256:
					break;
				default:
					throw new System.ArgumentException("Invalid position: " + position);
			}
			return new GVe.jPs(position);
		}
		///Returns the position for a parameter instance.
		/// <returns>One of the predefined positions.</returns>
		/// <exception cref="T:System.ArgumentException">
		///If <c>parameter</c> is not a
		///<see cref="T:p.GVe.jPs">LabelPlacementParameter</see> instance.
		///</exception>
		/// <remarks>
		///Use this method to obtain the position information from a parameter
		///instance.
		///</remarks>
		/// <seealso cref="M:p.GVe.w(System.Int32)">CreateParameter</seealso>
		public static int u(object parameter)
		{
			try
			{
				// A parameter of another type fails the cast and surfaces as ArgumentException.
				return ((GVe.jPs)(parameter)).a();
			}
			catch (System.InvalidCastException)
			{
				throw new System.ArgumentException("Invalid model parameter type.");
			}
		}
		public virtual Wl m(Gj size, Qf owner, uh sourceLayout, uh targetLayout, object parameter)
		{
			// Anything that is not a jPs is replaced by the default t rather than rejected as in
			// u.
			GVe.jPs placement = (GVe.jPs)((parameter is GVe.jPs) ? (parameter) : t);
			return m(size, owner, sourceLayout, targetLayout, (Zf)placement.b);
		}
		public virtual Gd V(iZ label, Qf owner, uh sourceLayout, uh targetLayout)
		{
			Gd candidates = new Gd();
			object[] parameters = CreateParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				int position = ((GVe.jPs)parameters[i]).b;
				// Flags missing from placementMask are skipped; mask 24 (8|16) yields two
				// candidates, for 8 and then 16.
				if ((placementMask & position) != 0)
				{
					Gj size = label.k.K;
					Wl box;
					box = m(size, owner, sourceLayout, targetLayout, (Zf)position);
					bool special;
					// These are the same three positions that MoveToAnchor puts directly on its
					// anchor.
					if (position == 256)
					{
						special = true;
					}
					else if (position == 128)
					{
						special = true;
					}
					else if (position == 64)
					{
						special = true;
					}
					else
					{
						special = false;
					}
					candidates.Add(new iO(box, parameters[i], label, special));
				}
			}
			return candidates;
		}
		private static bool IsWithin(uh layout, GQ point, double margin)
		{
			// True only when point lies strictly inside the rectangle with origin (s, W) and
			// extents J and w, grown by margin on every side. A point exactly on the grown edge
			// counts as outside.
			if ((layout.s - margin < point.bo && layout.s + layout.J + margin > point.bo) && (layout.W - margin < point.Y && layout.W + layout.w + margin > point.Y))
				return true;
			return false;
		}
		private static readonly Gc XAxis = new Gc(1, 0);
		private static double NormalizeAngle(double angle)
		{
			if (angle < 0) angle += 2 * Math.PI;
			while (angle > 2 * Math.PI) angle -= 2 * Math.PI;
			return angle;
		}
		private static sbyte GetSourceQuadrant(GP segment)
		{
			// Sorts the angle between the segment direction and the x axis into sectors centred on
			// π/2, π and 3π/2, returning 0, 2 and 1. Angles below π/4 or from 7π/4 up give 3.
			double angle = Gc.n(segment.F(), XAxis);
			if (angle >= Math.PI * 0.25 && angle < Math.PI * 0.75)
				return 0;
			else if (angle >= Math.PI * 0.75 && angle < Math.PI * 1.25)
				return 2;
			else if (angle >= Math.PI * 1.25 && angle < Math.PI * 1.75)
				return 1;
			else
				return 3;
		}
		private static sbyte GetTargetQuadrant(GP segment)
		{
			// Splits each sector at its centre and returns the neighbouring quadrant on that side;
			// e.g. π/3 gives 3 and 2π/3 gives 2. Angles below π/4 give 0, and those from 7π/4 up
			// give 1.
			double angle = Gc.n(segment.F(), XAxis);
			if (angle >= Math.PI * 0.25 && angle < Math.PI * 0.75)
			{
				if (angle <= Math.PI * 0.5)
					return 3;
				return 2;
			}
			else if (angle >= Math.PI * 0.75 && angle < Math.PI * 1.25)
			{
				if (angle <= Math.PI)
					return 0;
				return 1;
			}
			else if (angle >= Math.PI * 1.25 && angle < Math.PI * 1.75)
			{
				if (angle <= Math.PI * 1.5)
					return 2;
				return 3;
			}
			if (angle <= Math.PI)
				return 0;
			return 1;
		}
		private void MoveToAnchor(Wl label, GP segment, GQ anchor, int position)
		{
			// These three positions go straight onto the anchor, with no offset or distance
			// correction.
			if (position == 128 || position == 256 || position == 64)
			{
				label.G(anchor.bo, anchor.Y);
				return;
			}
			Gc offset = Gc.O(segment.F());
			bool negate;
			// With optionB, 8, 16 and 32 always take the negated offset. Otherwise, if the
			// offset's angle from the x axis is at least π, those three flip; below π, 1, 2 and 4
			// flip.
			if (this.optionB)
			{
				negate = position == 16 || position == 8 || position == 32;
			}
			else
			{
				double angle = Gc.n(XAxis, offset);
				if (angle >= Math.PI)
				{
					negate = position == 16 || position == 32 || position == 8;
				}
				else
				{
					negate = position == 2 || position == 1 || position == 4;
				}
			}
			if (negate)
			{
				offset = new Gc(-offset.t, -offset.x);
			}
			// Pushes the label out by distance plus label.u plus label.X before measuring where it
			// actually landed.
			offset.G(distance + label.u + label.X);
			GQ location = Gc.p(anchor, offset);
			label.G(location.bo, location.Y);
			GQ[] corners = Wl.E(label);
			double closest = System.Double.MaxValue;
			for (int i = 0; i < corners.Length; i++)
			{
				closest = Math.Min(closest, DistanceToLine(segment, corners[i]));
			}
			// Steps back against offset, normalised by V, by closest minus distance. For example,
			// distance 2 and a nearest corner 9 away give a 7-unit step toward the anchor. A
			// corner nearer than distance gives a negative step outward.
			Gc back = new Gc(-offset.t, -offset.x);
			back.V();
			back.G(closest - distance);
			location = Gc.p(location, back);
			label.G(location.bo, location.Y);
		}
		private void PlaceFromEnd(Wl label, GP segment, uh nodeLayout, int position, bool checkCenter)
		{
			// Reverses the segment to run from E to T with forward false; PlaceFromStart keeps T
			// to E with forward true.
			PlaceBeside(label, segment.E, segment.T, nodeLayout, position, false, checkCenter);
		}
		private void PlaceFromStart(Wl label, GP segment, uh nodeLayout, int position, bool checkCenter)
		{
			PlaceBeside(label, segment.T, segment.E, nodeLayout, position, true, checkCenter);
		}
		private void PlaceBeside(Wl label, GQ start, GQ end, uh nodeLayout, int position, bool forward, bool checkCenter)
		{
			// Rebuilds the node rectangle from origin (s, W) and extents J and w so GVl.B can
			// measure against it.
			Gn nodeBox = new Gn(nodeLayout.s, nodeLayout.W, nodeLayout.J, nodeLayout.w);
			GP segment = new GP(start, end);
			sbyte quadrant = GetSourceQuadrant(segment);
			GQ location = ComputeLocation(quadrant, segment, label, nodeLayout, position, forward, checkCenter);
			label.e = location;
			double nodeDistance = GVl.B(nodeBox, label);
			Gn bounds = label.r;
			bool tryOther = false;
			// A second quadrant is tried only when all of these hold. The segment is diagonal,
			// with both coordinate differences above 0.0001. The first placement is under 2.5 or
			// over 6 from the node. The end lies outside the node's extent, on x for quadrants 0
			// and 1 or on y for 2 and 3, widened by 5 plus half of bounds.db or bounds.dc.
			if (Math.Abs(start.bo - end.bo) > 0.0001 && Math.Abs(start.Y - end.Y) > 0.0001 && (nodeDistance < 2.5 || nodeDistance > 6))
			{
				if (quadrant == 0 || quadrant == 1)
				{
					tryOther = end.bo < nodeBox.a_ - 5 - bounds.db * 0.5 || end.bo > nodeBox.a_ + ((Gj)nodeBox).B + 5 + bounds.db * 0.5;
				}
				else if (quadrant == 2 || quadrant == 3)
				{
					tryOther = end.Y < nodeBox.x - 5 - bounds.dc * 0.5 || end.Y > nodeBox.x + nodeBox.l + 5 + bounds.dc * 0.5;
				}
			}
			if (tryOther)
			{
				sbyte otherQuadrant = GetTargetQuadrant(segment);
				GQ otherLocation = ComputeLocation(otherQuadrant, segment, label, nodeLayout, position, forward, checkCenter);
				label.e = otherLocation;
				double otherDistance = GVl.B(nodeBox, label);
				// && binds before ||, so the first location returns when the second is under 2.5,
				// or when it is farther than a first distance above 2.5. For example, 8 then 10
				// reverts, 8 then 4 keeps the second, and 1 then 3 keeps the second.
				if (otherDistance < 2.5 || otherDistance > nodeDistance && nodeDistance > 2.5)
					label.e = location;
			}
		}
		private GQ ComputeLocation(sbyte quadrant, GP segment, Wl label, uh nodeLayout, int position, bool forward, bool checkCenter)
		{
			// All moves go to a new Wl built from label; only its location e is returned, and
			// PlaceBeside assigns it to the label.
			Wl box = new Wl(label);
			GQ start = segment.T;
			GQ end = segment.E;
			double angle = Gc.n(segment.F(), XAxis);
			Gn bounds = box.r;
			// Quadrant 0: y starts at W minus 5 minus half of bounds.l and is raised to end.Y if
			// smaller. x lies beyond the segment's x span by bounds.db, toward smaller x when
			// lowerSide holds.
			if (quadrant == 0)
			{
				bool lowerSide;
				if (optionB)
				{
					// With optionB the side follows the traversal direction: position 1 when
					// forward, 4 when reversed. Otherwise 1 and 4 take it at angles up to π/2, and
					// 8 and 32 beyond that.
					lowerSide = forward && position == 1 || !forward && position == 4;
				}
				else
				{
					lowerSide = (position == 1 || position == 4) && angle <= Math.PI * 0.5 || (position == 8 || position == 32) && angle > Math.PI * 0.5;
				}
				double centerY = nodeLayout.W - 5 - bounds.l * 0.5;
				if (centerY < end.Y) centerY = end.Y;
				double centerX = lowerSide ? Math.Min(start.bo, end.bo) - bounds.db : Math.Max(start.bo, end.bo) + bounds.db;
				box.G(centerX, centerY);
				GQ reference;
				// Positions 64 and 256 align by the box centre v; all others use the corner
				// nearest the segment line.
				switch (position)
				{
					case 64:
					case 256:
						reference = box.v;
						break;
					default:
						reference = FindClosestPoint(Wl.E(box), segment);
						break;
				}
				// Slides the box along x until reference lies on the segment line. For example,
				// reference x 10 and intersection x 14 move it by +4. Non-centre positions then
				// step off the line by distance.
				GQ projected = IntersectWithLine(segment, reference, 1.0, 0.0);
				box.D(projected.bo - reference.bo, 0.0);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = lowerSide ? -distance : distance;
						box.D(shift, 0.0);
						break;
				}
			}
			else if (quadrant == 1)
			{
				bool lowerSide;
				if (optionB)
				{
					lowerSide = forward && position == 8 || !forward && position == 32;
				}
				else
				{
					lowerSide = (position == 8 || position == 32) && angle > Math.PI * 1.5 || (position == 1 || position == 4) && angle <= Math.PI * 1.5;
				}
				double centerY = nodeLayout.W + nodeLayout.w + 5 + bounds.l * 0.5;
				if (centerY > end.Y) centerY = end.Y;
				double centerX = lowerSide ? Math.Min(start.bo, end.bo) - bounds.db : Math.Max(start.bo, end.bo) + bounds.db;
				box.G(centerX, centerY);
				GQ reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = box.v;
						break;
					default:
						reference = FindClosestPoint(Wl.E(box), segment);
						break;
				}
				GQ projected = IntersectWithLine(segment, reference, 1.0, 0.0);
				box.D(projected.bo - reference.bo, 0.0);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = lowerSide ? -distance : distance;
						box.D(shift, 0.0);
						break;
				}
			}
			else if (quadrant == 2)
			{
				bool upperSide;
				if (optionB)
				{
					upperSide = forward && position == 1 || !forward && position == 4;
				}
				else
				{
					// Without optionB only the position decides, at any angle.
					upperSide = position == 8 || position == 32;
				}
				double centerX = nodeLayout.s - 5 - (((Gj)bounds).B) * 0.5;
				if (centerX < end.bo) centerX = end.bo;
				double centerY = upperSide ? Math.Max(start.Y, end.Y) + bounds.dc : Math.Min(start.Y, end.Y) - bounds.dc;
				box.G(centerX, centerY);
				GQ reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = box.v;
						break;
					default:
						reference = FindClosestPoint(Wl.E(box), segment);
						break;
				}
				GQ projected = IntersectWithLine(segment, reference, 0.0, 1.0);
				box.D(0.0, projected.Y - reference.Y);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = upperSide ? distance : -distance;
						box.D(0.0, shift);
						break;
				}
			}
			else if (quadrant == 3)
			{
				bool upperSide;
				if (optionB)
				{
					upperSide = forward && position == 8 || !forward && position == 32;
				}
				else
				{
					upperSide = position == 8 || position == 32;
				}
				double centerX = nodeLayout.s + nodeLayout.J + 5 + (((Gj)bounds).B) * 0.5;
				if (centerX > end.bo) centerX = end.bo;
				double centerY = upperSide ? Math.Max(start.Y, end.Y) + bounds.dc : Math.Min(start.Y, end.Y) - bounds.dc;
				box.G(centerX, centerY);
				GQ reference;
				switch (position)
				{
					case 64:
					case 256:
						reference = box.v;
						break;
					default:
						reference = FindClosestPoint(Wl.E(box), segment);
						break;
				}
				GQ projected = IntersectWithLine(segment, reference, 0.0, 1.0);
				box.D(0.0, projected.Y - reference.Y);
				switch (position)
				{
					case 64:
					case 256:
						break;
					default:
						double shift = upperSide ? distance : -distance;
						box.D(0.0, shift);
						break;
				}
			}
			// If the box centre ends nearer end than start, it is reset against the segment
			// midpoint. Positions up to 4 map to 2, up to 32 map to 16, and the rest map to 128,
			// which sits exactly on the midpoint. For example, 8 becomes 16.
			if (checkCenter && GQ.g(box.v, start) > GQ.g(box.v, end))
			{
				int centerPosition = 128;
				if (position <= 4)
				{
					centerPosition = 2;
				}
				else if (position <= 32)
				{
					centerPosition = 16;
				}
				GQ middle = new GQ((start.bo + end.bo) / 2, (start.Y + end.Y) / 2);
				MoveToAnchor(box, segment, middle, centerPosition);
			}
			return box.e;
		}
		private static GQ FindClosestPoint(GQ[] points, GP segment)
		{
			// Strict < keeps the earliest point on ties; an empty array returns null.
			double best = System.Double.MaxValue;
			GQ closest = null;
			for (int i = 0; i < points.Length; i++)
			{
				double current = DistanceToLine(segment, points[i]);
				if (current < best)
				{
					closest = points[i];
					best = current;
				}
			}
			return closest;
		}
		/// <summary>
		/// Gives the perpendicular distance to the infinite line through segment, as |p|² minus
		/// (p·d)²/|d|², clamped at zero for rounding. For example, segment (0,0)-(4,0) and point
		/// (1,3) give 10 - 1 = 9, so the result is 3.
		/// </summary>
		private static double DistanceToLine(GP segment, GQ point)
		{
			GQ start = segment.T;
			GQ end = segment.E;
			double dx = end.bo - start.bo;
			double dy = end.Y - start.Y;
			double px = point.bo - start.bo;
			double py = point.Y - start.Y;
			double dot = px * dx + py * dy;
			double projectedSquare = dot * dot / (dx * dx + dy * dy);
			double square = px * px + py * py - projectedSquare;
			if (square < 0) square = 0;
			return Math.Sqrt(square);
		}
		private static GQ IntersectWithLine(GP segment, GQ point, double directionX, double directionY)
		{
			GQ end = segment.E;
			GQ start = segment.T;
			double px = point.t;
			double py = point.x;
			// Callers use the result as the point on the segment line reached from point along the
			// given direction.
			return Ge.U(end.t, end.x, start.t, start.x, px, py, px + directionX, py + directionY);
		}
		///Parameter type for the labeling model.
		/// <seealso cref="M:p.GVe.w(System.Int32)">CreateParameter</seealso>
		/// <seealso cref="M:p.GVe.u(System.Object)">FromParameter</seealso>
		internal sealed class jPs
		{
			/// <summary>
			/// V and m read b directly, while u goes through a().
			/// </summary>
			internal readonly int b;
			public jPs(int position)
			{
				this.b = position;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public int a()
			{
				return b;
			}
		}
	}
	/// <summary>
	/// Static distance helpers; the private constructor prevents instances. B uses rectangle gaps
	/// when the label's (H, T) pair is an axis unit direction, and edge-to-edge segment distances
	/// otherwise.
	/// </summary>
	internal sealed class GVl
	{
		private GVl()
		{
		}
		private static bool IsAxisAligned(Wl label)
		{
			// True only for the pairs (0,-1), (-1,0), (0,1) and (1,0).
			if (label.H == 0 && label.T == -1 || label.H == -1 && label.T == 0 || label.H == 0 && label.T == 1 || label.H == 1 && label.T == 0)
			{
				return true;
			}
			return false;
		}
		private static Gn GetAlignedBounds(Wl label)
		{
			double left, top, first, second;
			// Builds the rectangle from corner (J, k), shifted back by u, X or both depending on
			// direction. Width and height are u and X for (0,±1), but X and u for (±1,0).
			if (label.H == 0 && label.T == -1)
			{
				left = label.J;
				top = label.k - label.X;
				first = label.X;
				second = label.u;
			}
			else if (label.H == 0 && label.T == 1)
			{
				left = label.J - label.u;
				top = label.k;
				first = label.X;
				second = label.u;
			}
			else if (label.H == 1 && label.T == 0)
			{
				left = label.J;
				top = label.k;
				first = label.u;
				second = label.X;
			}
			else if (label.H == -1 && label.T == 0)
			{
				left = label.J - label.u;
				top = label.k - label.X;
				first = label.u;
				second = label.X;
			}
			else
			{
				return null;
			}
			return new Gn(left, top, second, first);
		}
		internal static double B(Gn box, Wl label)
		{
			if (IsAxisAligned(label))
			{
				return E(box, GetAlignedBounds(label));
			}
			else
			{
				// When Wl.U holds with tolerance 0.001 the distance is 0; otherwise the nearest
				// pair of label and box edges decides.
				if (Wl.U(label, box, 0.001d)) return 0;
				return DistanceToPolygon(box, Wl.E(label));
			}
		}
		internal static double E(Gn first, Gn second)
		{
			// Gives 0 when Gn.W holds; otherwise the Euclidean length of the two axis gaps, so
			// gaps 3 and 4 give 5.
			if (Gn.W(first, second))
			{
				return 0;
			}
			else
			{
				double gapX = AxisGap(first, second, false);
				double gapY = AxisGap(first, second, true);
				return Math.Sqrt(gapX * gapX + gapY * gapY);
			}
		}
		private static double AxisGap(Gn first, Gn second, bool horizontal)
		{
			double firstStart, firstEnd, secondStart, secondEnd;
			if (horizontal)
			{
				firstStart = first.a_;
			}
			else
			{
				firstStart = first.x;
			}
			if (horizontal)
			{
				firstEnd = first.a_ + ((Gj)first).B;
			}
			else
			{
				firstEnd = first.x + first.l;
			}
			if (horizontal)
			{
				secondStart = second.a_;
			}
			else
			{
				secondStart = second.x;
			}
			if (horizontal)
			{
				secondEnd = second.a_ + ((Gj)second).B;
			}
			else
			{
				secondEnd = second.x + second.l;
			}
			return IntervalGap(firstStart, firstEnd, secondStart, secondEnd);
		}
		private static double IntervalGap(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			// Returns a signed gap. It is negative when second lies wholly before first, positive
			// when after, and 0 on overlap or touching. For example, [0,10] with [13,20] gives 3,
			// and [5,8] with [0,2] gives -3. E squares the result.
			if (secondEnd < firstStart)
			{
				return secondEnd - firstStart;
			}
			else if (firstEnd < secondStart)
			{
				return secondStart - firstEnd;
			}
			else
			{
				return 0;
			}
		}
		internal static double t(GP first, GP second)
		{
			// If GP.s finds no crossing, the least endpoint-to-segment distance is exact, because
			// disjoint segments are nearest at an endpoint.
			if (GP.s(first, second) != null)
			{
				return 0;
			}
			else
			{
				double result = P(first, second.T);
				result = Math.Min(result, P(first, second.E));
				result = Math.Min(result, P(second, first.T));
				result = Math.Min(result, P(second, first.E));
				return result;
			}
		}
		/// Returns the distance of a closed polygon outline to a rectangle.
		/// <returns>The distance.</returns>
		private static double DistanceToPolygon(Gn box, GQ[] polygon)
		{
			// Takes box.B as top-left and builds sides from width B and height l. The polygon is
			// closed last-to-first, and an empty polygon leaves Double.MaxValue.
			GQ topLeft = box.B;
			GQ bottomLeft = new GQ(topLeft.bo, topLeft.Y + box.l);
			GQ bottomRight = new GQ(bottomLeft.bo + ((Gj)box).B, bottomLeft.Y);
			GQ topRight = new GQ(bottomRight.bo, topLeft.Y);
			GP[] sides = new GP[4];
			sides[0] = new GP(topLeft, bottomLeft);
			sides[1] = new GP(topRight, bottomRight);
			sides[2] = new GP(topLeft, topRight);
			sides[3] = new GP(bottomLeft, bottomRight);
			double result = System.Double.MaxValue;
			for (int i = 0; i < polygon.Length; i++)
			{
				GP edge = new GP(polygon[i], polygon[(i + 1) % polygon.Length]);
				for (int k = 0; k < sides.Length; k++)
				{
					result = Math.Min(result, t(edge, sides[k]));
				}
			}
			return result;
		}
		/// Returns the distance of a point to a segment.
		/// <returns>The distance.</returns>
		internal static double P(GP segment, GQ point)
		{
			double startX = segment.T.bo;
			double endX = segment.E.bo;
			double startY = segment.T.Y;
			double endY = segment.E.Y;
			double px = point.t;
			double py = point.x;
			endX -= startX;
			endY -= startY;
			px -= startX;
			py -= startY;
			double projectedSquare = 0;
			double dot = (px * endX) + (py * endY);
			// A non-positive dot puts the point before the start, so projectedSquare stays 0 and
			// the distance to the start results.
			if (dot > 0)
			{
				// Re-takes the vector from the point to the end. A non-positive second dot means
				// the point is past the end, so the distance to the end results; otherwise the
				// projection is removed. For example, segment (0,0)-(4,0) and point (6,2) give dot
				// -8 and √8.
				px = endX - px;
				py = endY - py;
				dot = (px * endX) + (py * endY);
				if (dot > 0)
				{
					projectedSquare = dot * dot / (endX * endX + endY * endY);
				}
				else
				{
					projectedSquare = 0;
				}
			}
			double square = (px * px) + (py * py) - projectedSquare;
			if (square < 0)
			{
				return 0;
			}
			return Math.Sqrt(square);
		}
	}
}
