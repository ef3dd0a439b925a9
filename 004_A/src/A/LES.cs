/*
 * Represents a segment between two NES points and answers whether a point lies on it, whether two
 * segments meet, and where. The constructor precomputes dx and dy from cross-differences of the
 * endpoints' K, R and S values. It also orders the endpoints into min and max with the geometry's
 * M comparer. The tests rely on the geometry's H and U results, and L computes the meeting point
 * of the two carrying lines.
 */
using System.Collections;
using System;
namespace A
{
	internal class LES
	{
		private readonly WBS geometry;
		private readonly NES source;
		private readonly NES target;
		private readonly NES min;
		private readonly NES max;
		private readonly OBS dx;
		private readonly OBS dy;
		public LES(NES S, NES P, WBS L)
		{
			this.source = S;
			this.target = P;
			// dx pairs each endpoint's K with the other endpoint's S, and dy does the same with R;
			// both being zero is what S() treats as a segment whose ends coincide.
			this.dx = this.target.K().Z(this.source.S()).I(this.source.K().Z(this.target.S()));
			this.dy = this.target.R().Z(this.source.S()).I(this.source.R().Z(this.target.S()));
			this.geometry = L;
			if (this.geometry.M().Compare(this.source, this.target) < 0)
			{
				this.min = this.source;
				this.max = this.target;
			}
			else
			{
				this.min = this.target;
				this.max = this.source;
			}
		}
		public virtual NES T()
		{
			return this.source;
		}
		public virtual NES P()
		{
			return this.target;
		}
		public virtual OBS L()
		{
			return this.dx;
		}
		public virtual OBS R()
		{
			return this.dy;
		}
		public virtual bool S()
		{
			return this.dx.Q() == 0 && this.dy.Q() == 0;
		}
		/// <summary>
		/// A degenerate segment contains only a point equal to source. Otherwise the point must
		/// give H of 0 with the endpoints and fall between min and max under M, inclusive at both
		/// ends.
		/// </summary>
		public virtual bool S(NES S)
		{
			if (this.S())
			{
				return this.source.Equals(S);
			}
			NES start = this.T();
			NES end = this.P();
			if (this.geometry.H(start, end, S) != 0)
			{
				return false;
			}
			IComparer comparer = this.geometry.M();
			return comparer.Compare(this.min, S) <= 0 && comparer.Compare(S, this.max) <= 0;
		}
		/// <summary>
		/// When an endpoint of S is off this line, the segments meet only if S's endpoints get
		/// different U results against this segment and this segment's endpoints get different
		/// results against S. When both are on the line, the segments meet if any endpoint lies on
		/// the other segment.
		/// </summary>
		public virtual bool S(LES S)
		{
			if (this.S())
			{
				return S.S(this.source);
			}
			if (S.S())
			{
				return this.S(S.T());
			}
			int side = this.geometry.U(this, S.T());
			int side2 = this.geometry.U(this, S.P());
			int side3 = this.geometry.U(S, this.T());
			int side4 = this.geometry.U(S, this.P());
			if (side != 0 || side2 != 0)
			{
				if (side == side2)
				{
					return false;
				}
				return side3 != side4;
			}
			if (S.S(this.T()))
			{
				return true;
			}
			if (S.S(this.P()))
			{
				return true;
			}
			if (this.S(S.T()))
			{
				return true;
			}
			return this.S(S.P());
		}
		/// <summary>
		/// Same case split as S(LES), but returns the meeting point or null. A proper crossing is
		/// computed by L. For collinear segments, the first endpoint found on the other segment is
		/// returned, checked as start, end, otherStart, otherEnd.
		/// </summary>
		public virtual NES P(LES S)
		{
			NES start = this.source;
			NES end = this.target;
			NES otherStart = S.T();
			NES otherEnd = S.P();
			if (this.S())
			{
				if (S.S(start))
				{
					return start;
				}
				return null;
			}
			if (S.S())
			{
				if (this.S(otherStart))
				{
					return otherStart;
				}
				return null;
			}
			int side = this.geometry.U(this, S.T());
			int side2 = this.geometry.U(this, S.P());
			int side3 = this.geometry.U(S, this.T());
			int side4 = this.geometry.U(S, this.P());
			if (side != 0 || side2 != 0)
			{
				if (side != side2 && side3 != side4)
				{
					return this.L(S);
				}
				return null;
			}
			if (S.S(start))
			{
				return start;
			}
			if (S.S(end))
			{
				return end;
			}
			if (this.S(otherStart))
			{
				return otherStart;
			}
			if (this.S(otherEnd))
			{
				return otherEnd;
			}
			return null;
		}
		/// <summary>
		/// Intersects the carrying lines with cross products; the result carries denominator as its
		/// third part, and a zero denominator, as for parallel lines, gives null.
		/// </summary>
		public virtual NES L(LES S)
		{
			NES start = this.source;
			NES end = this.target;
			NES otherStart = S.T();
			NES otherEnd = S.P();
			OBS denominator = this.dy.Z(S.L()).I(S.R().Z(this.dx));
			if (denominator.Q() == 0)
			{
				return null;
			}
			OBS cross = end.K().Z(start.R()).I(start.K().Z(end.R()));
			OBS otherCross = otherEnd.K().Z(otherStart.R()).I(otherStart.K().Z(otherEnd.R()));
			OBS x = otherCross.Z(this.dx).I(cross.Z(S.L()));
			OBS y = otherCross.Z(this.dy).I(cross.Z(S.R()));
			return new NES(x, y, denominator);
		}
		/// <summary>
		/// Compares endpoints in order, so a segment and its reverse are not equal; GetHashCode
		/// uses the same order.
		/// </summary>
		public override bool Equals(object o)
		{
			if (o == this)
			{
				return true;
			}
			if (o is LES)
			{
				LES other = (LES)o;
				return other.T().Equals(this.source) && other.P().Equals(this.target);
			}
			return false;
		}
		public override int GetHashCode()
		{
			return 31 * this.source.GetHashCode() + this.target.GetHashCode();
		}
		public override string ToString()
		{
			return "[S: " + this.source + " - T:" + this.target + ']';
		}
	}
}
