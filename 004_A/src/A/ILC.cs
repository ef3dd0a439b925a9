/*
 * Classifies how another segment runs relative to one fixed segment SG and scores the crossings.
 * The constructor labels each of four direction indices (0 to 3) as wholly on the left, wholly on
 * the right, or, for the one or two indices where the segment's own ends lie, leaves the label
 * null and stores left and right XG intervals instead. S then looks up both ends of another
 * segment, testing its intervals where the label is null, and turns the pair of sides into an ALC
 * cost. VLC records a partly resolved crossing (a side and a count) that ALC.S merges into later
 * results.
 */
using System;

namespace A
{
	internal class ILC
	{
		/// <summary>
		/// Both S and the same-index check in the constructor shrink this tolerance to zero or to
		/// the interval size, so that tiny intervals are not swallowed by it.
		/// </summary>
		private const double Epsilon = 1.0E-06;

		private SG segment;

		private bool ignore;

		/// <summary>
		/// Holds one of the three side sentinels or null for each direction index; null marks an
		/// index that S must resolve by interval tests.
		/// </summary>
		private object[] sides;

		/// <summary>
		/// Filled only at indices whose side entry stays null; S reads these only where sides is
		/// null.
		/// </summary>
		private XG[] leftIntervals;

		/// <summary>
		/// When set, S negates the result of the left interval test, so leftIntervals holds the
		/// complement of the left region.
		/// </summary>
		internal bool invertLeft;

		private XG[] rightIntervals;

		internal bool invertRight;

		/// <summary>
		/// The three sentinels are compared mostly by reference (==), so only these exact instances
		/// count as sides.
		/// </summary>
		private static readonly object LeftSide = "LEFT_SIDE";

		private static readonly object RightSide = "RIGHT_SIDE";

		private static readonly object BothSides = "BOTH_SIDES";
		
		/// <summary>
		/// Leaves ignore set when either direction is null or when both ends sit on the same index
		/// with matching intervals; S then always returns cost 0.
		/// </summary>
		public ILC(SG S)
		{
			this.sides = new object[4];
			this.leftIntervals = new XG[4];
			this.rightIntervals = new XG[4];
			this.segment = S;
			AQE startDirection = S.AE;
			AQE endDirection = S.IE;
			if (startDirection != null)
			{
				if (endDirection != null)
				{
					int startIndex = startDirection.Q();
					int endIndex = endDirection.V.Q();
					// Both ends on one index: every other index gets the same side, and this index
					// gets a spanning and a common interval, with the invert flag set on the
					// chosen side.
					if (startIndex == endIndex)
					{
						XG startInterval = this.segment.FE.I;
						XG endInterval = this.segment.VE.I;
						// The tolerance is the smaller of Epsilon and both interval sizes, so
						// short intervals are compared almost exactly.
						if (startInterval.V(endInterval, System.Math.Min(Epsilon, System.Math.Min(startInterval.F, endInterval.F))))
						{
							this.ignore = true;
							return;
						}
						bool flag;
						if (startDirection == AQE.P)
						{
							flag = true;
						}
						else
						{
							flag = (startDirection == AQE.S);
						}
						bool left;
						if (flag)
						{
							left = startInterval.L < endInterval.L;
						}
						else
						{
							left = startInterval.T > endInterval.T;
						}
						object side = left ? LeftSide : RightSide;
						for (int j = 0; j < 4; j++)
						{
							if (startIndex != j)
							{
								this.sides[j] = side;
							}
							else
							{
								// Runs from the smaller T to the larger L of the two end
								// intervals; the side it is stored on is the inverted one, so its
								// test is negated in S.
								XG spanning = new XG(System.Math.Min(startInterval.T, endInterval.T), System.Math.Max(startInterval.L, endInterval.L));
								XG common = XG.U(startInterval, endInterval);
								if (left)
								{
									this.invertLeft = true;
									this.leftIntervals[j] = spanning;
									this.rightIntervals[j] = common;
								}
								else
								{
									this.invertRight = true;
									this.rightIntervals[j] = spanning;
									this.leftIntervals[j] = common;
								}
							}
						}
						return;
					}
					// Walks indices upward with wrap-around: start 1 and end 3 mark index 2 Left
					// and index 0 Right; start 3 and end 1 mark index 0 Left and index 2 Right.
					int leftEnd = endIndex < startIndex ? endIndex + 4 : endIndex;
					for (int j = startIndex + 1; j < leftEnd; j++)
					{
						this.sides[j % 4] = LeftSide;
					}
					int rightEnd = startIndex < endIndex ? startIndex + 4 : startIndex;
					for (int j = endIndex + 1; j < rightEnd; j++)
					{
						this.sides[j % 4] = RightSide;
					}
					// At each end index, the region from the bounds edge (KS or FS) up to the
					// end's F and the region from the end's K to the far edge (KS+HE or FS+UE) are
					// split into left and right. Which region goes to which side swaps between
					// indices 0 and 1 and indices 2 and 3, and again between start and end.
					AY bounds = this.segment.KE.G;
					XG leftInterval;
					XG rightInterval;
					switch (startIndex)
					{
					case 0:
						leftInterval = new XG(bounds.KS, this.segment.FE.F);
						rightInterval = new XG(this.segment.FE.K, bounds.KS + bounds.HE);
						break;
					case 1:
						leftInterval = new XG(bounds.FS, this.segment.FE.F);
						rightInterval = new XG(this.segment.FE.K, bounds.FS + bounds.UE);
						break;
					case 2:
						leftInterval = new XG(this.segment.FE.K, bounds.KS + bounds.HE);
						rightInterval = new XG(bounds.KS, this.segment.FE.F);
						break;
					case 3:
						leftInterval = new XG(this.segment.FE.K, bounds.FS + bounds.UE);
						rightInterval = new XG(bounds.FS, this.segment.FE.F);
						break;
					default:
						leftInterval = null;
						rightInterval = null;
						break;
					}
					this.leftIntervals[startIndex] = leftInterval;
					this.rightIntervals[startIndex] = rightInterval;
					switch (endIndex)
					{
					case 0:
						rightInterval = new XG(bounds.KS, this.segment.VE.F);
						leftInterval = new XG(this.segment.VE.K, bounds.KS + bounds.HE);
						break;
					case 1:
						rightInterval = new XG(bounds.FS, this.segment.VE.F);
						leftInterval = new XG(this.segment.VE.K, bounds.FS + bounds.UE);
						break;
					case 2:
						rightInterval = new XG(this.segment.VE.K, bounds.KS + bounds.HE);
						leftInterval = new XG(bounds.KS, this.segment.VE.F);
						break;
					case 3:
						rightInterval = new XG(this.segment.VE.K, bounds.FS + bounds.UE);
						leftInterval = new XG(bounds.FS, this.segment.VE.F);
						break;
					default:
						leftInterval = null;
						rightInterval = null;
						break;
					}
					this.leftIntervals[endIndex] = leftInterval;
					this.rightIntervals[endIndex] = rightInterval;
					return;
				}
			}
			this.ignore = true;
		}

		/// <summary>
		/// The backward case adds two modulo 4, for example index 3 becomes 1.
		/// </summary>
		private int DirectionIndex(AQE direction, bool forward)
		{
			if (forward)
			{
				return direction.Q();
			}
			return (direction.Q() + 2) % 4;
		}

		/// <summary>
		/// Returns a cost of 0 with no pending entry when this instance is ignored or the other
		/// segment lacks a direction.
		/// </summary>
		public virtual ILC.ALC S(SG other, ILC.VLC pending, XG first, XG second)
		{
			if (this.ignore)
			{
				return new ILC.ALC(0);
			}
			if (other.AE == null || other.IE == null)
			{
				return new ILC.ALC(0);
			}
			XG combined = null;
			int startIndex = this.DirectionIndex(other.AE, true);
			object startSide = this.sides[startIndex];
			if (startSide == null)
			{
				XG interval;
				// With SE at its default, both ends are tested against one merged interval built
				// once from first and second and reused at the end index. Otherwise the start uses
				// first and the end uses second.
				if (other.SE == default(YG))
				{
					combined = XG.H(first, second);
					interval = combined;
				}
				else
				{
					interval = first;
				}
				// A zero-size or tiny interval is tested with no tolerance.
				double tolerance = interval.F > Epsilon ? Epsilon : 0.0;
				bool inLeft = this.leftIntervals[startIndex].V(interval, tolerance);
				if (this.invertLeft)
				{
					inLeft = !inLeft;
				}
				bool inRight = this.rightIntervals[startIndex].V(interval, tolerance);
				if (this.invertRight)
				{
					inRight = !inRight;
				}
				if (inLeft)
				{
					startSide = inRight ? BothSides : LeftSide;
				}
				else
				{
					startSide = inRight ? RightSide : null;
				}
			}
			int endIndex = this.DirectionIndex(other.IE, false);
			object endSide = this.sides[endIndex];
			if (endSide == null)
			{
				XG interval;
				if (other.SE == default(YG))
				{
					interval = combined != null ? combined : XG.H(first, second);
				}
				else
				{
					interval = second;
				}
				double tolerance = interval.F > Epsilon ? Epsilon : 0.0;
				bool inLeft = this.leftIntervals[endIndex].V(interval, tolerance);
				if (this.invertLeft)
				{
					inLeft = !inLeft;
				}
				bool inRight = this.rightIntervals[endIndex].V(interval, tolerance);
				if (this.invertRight)
				{
					inRight = !inRight;
				}
				if (inLeft)
				{
					endSide = inRight ? BothSides : LeftSide;
				}
				else
				{
					endSide = inRight ? RightSide : null;
				}
			}
			// An end that lies in neither region gives no crossing.
			if (startSide == null || endSide == null)
			{
				return new ILC.ALC(0);
			}
			// Both ends ambiguous: the cost is 0 and the incoming pending entry is passed on
			// unchanged.
			if (startSide == BothSides && endSide == BothSides)
			{
				return new ILC.ALC(0, pending);
			}
			// One ambiguous end creates a pending entry of count 1 on the known side, then merges
			// the incoming pending entry, which may settle part of it into cost.
			if (startSide == BothSides || endSide == BothSides)
			{
				object side = startSide != BothSides ? startSide : endSide;
				ILC.VLC change = new ILC.VLC(other.RE, this.segment.RE, side, 1);
				ILC.ALC result = new ILC.ALC(0, change);
				result.S(pending);
				return result;
			}
			if (startSide != endSide)
			{
				// The ends are on opposite sides, which costs 1, plus the pending count when the
				// pending side differs from the start side.
				int carried = (pending == null || pending.side.Equals(startSide)) ? 0 : pending.S();
				return new ILC.ALC(1 + carried);
			}
			int cost = (pending == null || pending.side.Equals(startSide)) ? 0 : pending.S();
			// The extra check below runs only when both segments have SE equal to YG.L and both
			// end indices were fixed sides in the constructor.
			if (this.segment.SE != YG.L)
			{
				return new ILC.ALC(cost);
			}
			if (other.SE != YG.L)
			{
				return new ILC.ALC(cost);
			}
			if (this.sides[startIndex] == null || this.sides[endIndex] == null)
			{
				return new ILC.ALC(cost);
			}
			double firstOffset;
			double secondOffset;
			int firstDirection;
			int secondDirection;
			// Which offset is paired with which direction index depends on other.AE.I; the offsets
			// come from the other segment's VE and FE via first and second.
			if (!other.AE.I)
			{
				firstOffset = first.Q(other.VE.Z);
				secondOffset = second.Q(other.FE.Z);
				firstDirection = other.AE.V.Q();
				secondDirection = other.IE.Q();
			}
			else
			{
				firstOffset = second.Q(other.FE.Z);
				secondOffset = first.Q(other.VE.Z);
				secondDirection = other.AE.V.Q();
				firstDirection = other.IE.Q();
			}
			if (startSide == LeftSide)
			{
				// Adds 2 only when neither offset falls in the interval stored for that side at
				// its direction index.
				if (!this.leftIntervals[secondDirection].K(secondOffset) && !this.leftIntervals[firstDirection].K(firstOffset))
				{
					cost += 2;
				}
			}
			else if (startSide == RightSide)
			{
				if (!this.rightIntervals[secondDirection].K(secondOffset) && !this.rightIntervals[firstDirection].K(firstOffset))
				{
					cost += 2;
				}
			}
			return new ILC.ALC(cost);
		}

		/// <summary>
		/// A pending crossing: the bounds of the two segments involved, the side it leans to, and
		/// how many crossings remain unresolved.
		/// </summary>
		internal class VLC
		{
			private int count;

			internal readonly ABE firstBounds;

			internal readonly ABE secondBounds;

			internal object side;

			internal VLC(ABE first, ABE second, object side, int count)
			{
				this.firstBounds = first;
				this.secondBounds = second;
				this.side = side;
				this.count = count;
			}

			public virtual ABE P()
			{
				return this.secondBounds;
			}

			public virtual ABE L()
			{
				return this.firstBounds;
			}

			public virtual int S()
			{
				return this.count;
			}

			public virtual void S(int value)
			{
				this.count = value;
			}

			/// <summary>
			/// True when the two pending entries lean to different sides, which is the only case
			/// where ALC.S cancels them against each other.
			/// </summary>
			public virtual bool S(ILC.VLC other)
			{
				return !this.side.Equals(other.side);
			}
		}

		/// <summary>
		/// The result of one S call: an integer cost plus an optional pending entry still to be
		/// settled.
		/// </summary>
		internal class ALC
		{
			private int cost;

			private ILC.VLC pending;

			public ALC(int cost) : this(cost, null)
			{
			}

			public ALC(int cost, ILC.VLC pending)
			{
				this.cost = cost;
				this.pending = pending;
			}

			public virtual int S()
			{
				return this.cost;
			}

			public virtual ILC.VLC P()
			{
				return this.pending;
			}

			public virtual bool L()
			{
				return this.pending != null;
			}

			/// <summary>
			/// Opposite-side entries cancel by the smaller count, and that amount is added to cost.
			/// For example, current 3 and incoming 1 add 1 and leave 2 on the current side; current
			/// 1 and incoming 3 add 1 and leave a new entry of 2 on the incoming side; equal counts
			/// of 2 add 2 and clear the pending entry.
			/// </summary>
			public virtual void S(ILC.VLC other)
			{
				if (this.pending == null)
				{
					this.pending = other;
					return;
				}
				if (other == null || !this.pending.S(other))
				{
					return;
				}
				int current = this.pending.S();
				int incoming = other.S();
				int matched = System.Math.Min(current, incoming);
				this.cost += matched;
				if (incoming > matched)
				{
					this.pending = new ILC.VLC(other.firstBounds, other.secondBounds, other.side, incoming - matched);
					return;
				}
				if (current <= matched)
				{
					this.pending = null;
				}
				else
				{
					this.pending.S(current - matched);
				}
			}
		}
	}
}
