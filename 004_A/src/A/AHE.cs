/*
 * Packs several small bit-flag settings (placement, side, side reference, angle reference,
 * rotation and offset) into sbyte fields, next to a wrapped angle and a distance. Each setting has
 * a masked or validated property and a set of boolean views over single bits. Every setter calls
 * CheckMutable, so once UE has frozen an instance, any later set throws. YE hands out frozen,
 * shared instances from a 256-slot cache, built by Create from the placement and side bits only.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
namespace A
{
	public class AHE
	{
		/// <summary>
		/// Holds bits 0-2 only, since U's setter masks with 7; zero prints as anywhere, and
		/// EffectivePlacement reads it as all three bits.
		/// </summary>
		private sbyte placement;
		/// <summary>
		/// Holds bits 3-5 only (mask 0x38); zero prints as anywhere, and EffectiveSide reads it as
		/// 8, 16 and 32 together.
		/// </summary>
		private sbyte side;
		/// <summary>
		/// The setters of this field and the three angle* flag fields reject a masked value of
		/// zero, so all four stay nonzero.
		/// </summary>
		private sbyte sideReference;
		/// <summary>
		/// Kept in [0, 2π) by NormalizeAngle.
		/// </summary>
		private double angle;
		private sbyte angleReference;
		private sbyte angleRotation;
		private sbyte angleOffset;
		private double distance;
		/// <summary>
		/// Starts false; only UE sets it, and nothing clears it.
		/// </summary>
		private bool immutable;

		/// <summary>
		/// Defaults are placement bit 4, side bit 8, each reference, rotation and offset flag set
		/// to 1, angle 0 and distance -1.
		/// </summary>
		public AHE()
		{
			placement = 4;
			side = 8;
			sideReference = 1;
			angle = 0.0;
			angleReference = 1;
			angleRotation = 1;
			angleOffset = 1;
			distance = -1.0;
		}

		/// <summary>
		/// Copies every value field but not immutable, so a copy of a frozen or cached instance
		/// starts out mutable and can be edited.
		/// </summary>
		public AHE(A.AHE other)
		{
			placement = other.placement;
			side = other.side;
			sideReference = other.sideReference;
			angle = other.angle;
			angleReference = other.angleReference;
			angleRotation = other.angleRotation;
			angleOffset = other.angleOffset;
			distance = other.distance;
		}

		/// <summary>
		/// Shared by every YE call and guarded by locking on the array itself; a filled slot is
		/// frozen and never replaced.
		/// </summary>
		private static readonly A.AHE[] cache = new A.AHE[256];

		public virtual A.FME U
		{
			get
			{
				return ((A.FME)placement);
			}
			set
			{
				CheckMutable();
				// Bits outside 0-2 are dropped without error, e.g. 13 (0b1101) is stored as 5.
				placement = (sbyte)((sbyte)value & 7);
			}
		}

		public virtual A.FME O
		{
			get
			{
				return ((A.FME)side);
			}
			set
			{
				CheckMutable();
				// Keeps only bits 3-5, so placement bits passed here are dropped, not rejected.
				side = (sbyte)((sbyte)value & 0x38);
			}
		}

		public virtual A.JME G
		{
			get
			{
				return ((A.JME)sideReference);
			}
			set
			{
				CheckMutable();
				// Only the low three bits are kept, and a value whose low three bits are all zero
				// throws; e.g. 8 is rejected rather than stored as 0.
				int index = (sbyte)value & 7;
				if (index == 0)
				{
					throw new System.ArgumentException(System.Convert.ToString((sbyte)value));
				}
				sideReference = (sbyte)index;
			}
		}

		public virtual double W
		{
			get
			{
				return angle;
			}
			set
			{
				CheckMutable();
				angle = NormalizeAngle(value);
			}
		}

		/// <summary>
		/// Wraps a finite angle into [0, 2π) by removing whole turns: -π/2 gives -π/2 -
		/// 2π·floor(-0.25) = 3π/2, and exactly 2π gives 0.
		/// </summary>
		private static double NormalizeAngle(double value)
		{
			return value - 2.0 * System.Math.PI * System.Math.Floor(value / (2.0 * System.Math.PI));
		}

		public virtual A.HME BE
		{
			get
			{
				return ((A.HME)angleReference);
			}
			set
			{
				CheckMutable();
				// Same rule as G but with two bits: 4 masks to 0 and throws, while 5 is stored as
				// 1.
				int index = (sbyte)value & 3;
				if (index == 0)
				{
					throw new System.ArgumentException(System.Convert.ToString((sbyte)value));
				}
				angleReference = (sbyte)index;
			}
		}

		public virtual A.UME EE
		{
			get
			{
				return ((A.UME)angleRotation);
			}
			set
			{
				CheckMutable();
				int index = (sbyte)value & 3;
				if (index == 0)
				{
					throw new System.ArgumentException(System.Convert.ToString((sbyte)value));
				}
				angleRotation = (sbyte)index;
			}
		}

		public virtual A.YME SE
		{
			get
			{
				return ((A.YME)angleOffset);
			}
			set
			{
				CheckMutable();
				int index = (sbyte)value & 3;
				if (index == 0)
				{
					throw new System.ArgumentException(System.Convert.ToString((sbyte)value));
				}
				angleOffset = (sbyte)index;
			}
		}

		public virtual double CE
		{
			get
			{
				return distance;
			}
			set
			{
				// Validation runs before CheckMutable, so an infinite or NaN value throws
				// ArgumentException even on a frozen instance.
				if (double.IsInfinity(value) || System.Double.IsNaN(value))
				{
					throw new System.ArgumentException(System.Convert.ToString(value));
				}
				CheckMutable();
				distance = value;
			}
		}

		/// <summary>
		/// Treats a placement of 0 as 7, so NE, PE and LE all report true when no placement bit is
		/// set.
		/// </summary>
		private sbyte EffectivePlacement()
		{
			sbyte copy = (sbyte)U;
			return ((sbyte)(copy == 0 ? 7 : copy));
		}

		public virtual bool NE
		{
			get
			{
				return ((EffectivePlacement() & 1) != 0);
			}
		}

		public virtual bool PE
		{
			get
			{
				return ((EffectivePlacement() & 4) != 0);
			}
		}

		public virtual bool LE
		{
			get
			{
				return ((EffectivePlacement() & 2) != 0);
			}
		}

		/// <summary>
		/// Treats a side of 0 as 56 (8|16|32), so TE, RE and KE all report true.
		/// </summary>
		private sbyte EffectiveSide()
		{
			sbyte copy = (sbyte)O;
			return ((sbyte)(copy == 0 ? 56 : copy));
		}

		public virtual bool TE
		{
			get
			{
				return ((EffectiveSide() & 16) != 0);
			}
		}

		public virtual bool RE
		{
			get
			{
				return ((EffectiveSide() & 8) != 0);
			}
		}

		public virtual bool KE
		{
			get
			{
				return ((EffectiveSide() & 32) != 0);
			}
		}

		/// <summary>
		/// Each of these views is true when its stored flag field shares any bit with the named
		/// enum member.
		/// </summary>
		public virtual bool FE
		{
			get
			{
				return ((BE & A.HME.S) != 0);
			}
		}

		public virtual bool VE
		{
			get
			{
				return ((BE & A.HME.P) != 0);
			}
		}

		public virtual bool AE
		{
			get
			{
				return ((EE & A.UME.S) != 0);
			}
		}

		public virtual bool IE
		{
			get
			{
				return ((EE & A.UME.P) != 0);
			}
		}

		public virtual bool ZE
		{
			get
			{
				return ((SE & A.YME.S) != 0);
			}
		}

		public virtual bool QE
		{
			get
			{
				return ((SE & A.YME.P) != 0);
			}
		}

		public virtual bool ME
		{
			get
			{
				return ((G & A.JME.S) != 0);
			}
		}

		public virtual bool DE
		{
			get
			{
				return ((G & A.JME.P) != 0);
			}
		}

		public virtual bool JE
		{
			get
			{
				return ((G & A.JME.L) != 0);
			}
		}

		/// <summary>
		/// Produces text such as placement=source|center, side=left, ...; each Append helper writes
		/// names for the set bits, and AppendFlag places the separators.
		/// </summary>
		public override System.String ToString()
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			b.Append("placement=");
			AppendPlacement(b, (sbyte)U);
			b.Append(", side=");
			AppendSide(b, (sbyte)O);
			b.Append(", sideReference=");
			AppendSideReference(b, (sbyte)G);
			b.Append(", angle=");
			b.Append(W);
			b.Append(", angleReference=");
			AppendAngleReference(b, (sbyte)BE);
			b.Append(", angleRotation=");
			AppendAngleRotation(b, (sbyte)EE);
			b.Append(", angleOffset=");
			AppendAngleOffset(b, (sbyte)SE);
			b.Append(", distance=");
			b.Append(CE);
			return (b.ToString());
		}

		/// <summary>
		/// Needs an exact runtime type match, so a subclass instance never equals a base one. The
		/// immutable flag is not compared, so a frozen cached instance equals a mutable copy of it.
		/// </summary>
		public override bool Equals(System.Object o)
		{
			if (this == o)
				return true;
			if (o == null)
				return false;
			if (GetType() != o.GetType())
				return false;
			A.AHE other = (A.AHE)o;
			// Doubles go through CompareDoubles rather than ==, so values that are neither greater
			// nor smaller are still told apart by MAC.V.
			if (CompareDoubles(other.angle, this.angle) != 0)
				return false;
			if (this.angleOffset != other.angleOffset)
				return false;
			if (this.angleReference != other.angleReference)
				return false;
			if (this.angleRotation != other.angleRotation)
				return false;
			if (CompareDoubles(other.distance, this.distance) != 0)
				return false;
			if (this.placement != other.placement)
				return false;
			if (this.side != other.side)
				return false;
			if (this.sideReference != other.sideReference)
				return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Combines the fields with a multiply-by-31 chain; each double's long is folded to an
			// int by xoring its high and low 32 bits.
			int result = placement;
			result = 31 * result + side;
			result = 31 * result + sideReference;
			long temp;
			// An angle that compares equal to 0.0, including -0.0, adds 0 without calling MAC.V.
			temp = angle != 0.0 ? A.MAC.V(angle) : 0L;
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			result = 31 * result + angleReference;
			result = 31 * result + angleRotation;
			result = 31 * result + angleOffset;
			temp = distance != 0.0 ? A.MAC.V(distance) : 0L;
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			return (result);
		}

		private void AppendPlacement(System.Text.StringBuilder sb, sbyte result)
		{
			if (result == 0)
			{
				sb.Append("anywhere");
				return;
			}
			if ((result & 1) != 0)
			{
				AppendFlag(sb, "source");
			}
			if ((result & 4) != 0)
			{
				AppendFlag(sb, "center");
			}
			if ((result & 2) != 0)
			{
				AppendFlag(sb, "target");
			}
		}

		private void AppendSide(System.Text.StringBuilder sb, sbyte result)
		{
			if (result == 0)
			{
				sb.Append("anywhere");
				return;
			}
			if ((result & 16) != 0)
			{
				AppendFlag(sb, "left");
			}
			if ((result & 8) != 0)
			{
				AppendFlag(sb, "onEdge");
			}
			if ((result & 32) != 0)
			{
				AppendFlag(sb, "right");
			}
		}

		/// <summary>
		/// Only bit 2 has a name here, so a sideReference of 1 or 4 appends nothing and leaves
		/// sideReference= empty.
		/// </summary>
		private void AppendSideReference(System.Text.StringBuilder sb, sbyte result)
		{
			if ((result & 2) != 0)
			{
				AppendFlag(sb, "absolute_left_in_north");
			}
		}

		private void AppendAngleReference(System.Text.StringBuilder sb, sbyte result)
		{
			if ((result & 1) != 0)
			{
				AppendFlag(sb, "absolute");
			}
			if ((result & 2) != 0)
			{
				AppendFlag(sb, "relative_to_edge_flow");
			}
		}

		private void AppendAngleRotation(System.Text.StringBuilder sb, sbyte result)
		{
			if ((result & 1) != 0)
			{
				AppendFlag(sb, "A.QLS");
			}
			if ((result & 2) != 0)
			{
				AppendFlag(sb, "counter");
			}
		}

		private void AppendAngleOffset(System.Text.StringBuilder sb, sbyte result)
		{
			if ((result & 1) != 0)
			{
				AppendFlag(sb, "0");
			}
			if ((result & 2) != 0)
			{
				AppendFlag(sb, "180");
			}
		}

		/// <summary>
		/// Adds a pipe only when the previous character is not the key's =, so the first flag after
		/// each key has no leading separator; placement 7 gives source|center|target.
		/// </summary>
		private void AppendFlag(System.Text.StringBuilder sb, System.String s)
		{
			if (sb.Length != 0 && sb[sb.Length - 1] != '=')
			{
				sb.Append('|');
			}
			sb.Append(s);
		}

		public virtual bool HE()
		{
			return immutable;
		}

		/// <summary>
		/// One-way switch: after it, CheckMutable makes every setter throw
		/// InvalidOperationException.
		/// </summary>
		public virtual void UE()
		{
			immutable = true;
		}

		private void CheckMutable()
		{
			if (HE())
			{
				throw new System.InvalidOperationException("Immutable instance!");
			}
		}

		/// <summary>
		/// Orders by &lt; and &gt; first. When neither holds (equal values, or a NaN on either
		/// side), it compares the longs from MAC.V and returns 0 only when they match.
		/// </summary>
		internal static int CompareDoubles(double first, double second)
		{
			if (first > second)
			{
				return 1;
			}
			if (first < second)
			{
				return -1;
			}
			long firstBits = A.MAC.V(first);
			long secondBits = A.MAC.V(second);
			if (firstBits == secondBits)
			{
				return 0;
			}
			return (firstBits > secondBits ? 1 : -1);
		}

		/// <summary>
		/// Returns a shared frozen instance, so callers that want to change it must copy it with
		/// the copy constructor. Negative flags map to slots 128-255 through the &amp; 255. Bits 6
		/// and 7 select separate slots that Create ignores, so 0x45 and 0x05 give equal but
		/// distinct instances.
		/// </summary>
		public static A.AHE YE(FME flags)
		{
			lock (cache)
			{
				int cacheIndex = ((sbyte)flags) & 255;
				A.AHE result = cache[cacheIndex];
				if (null == result)
				{
					result = Create((sbyte)flags);
					cache[cacheIndex] = result;
				}
				return (result);
			}
		}

		/// <summary>
		/// Only placement and side come from flags, and the rest keep the constructor defaults. UE
		/// must run last, because the setters throw on a frozen instance.
		/// </summary>
		private static A.AHE Create(sbyte flags)
		{
			A.AHE result = new A.AHE();
			result.U = (A.FME)((sbyte)(flags & 7));
			result.O = (A.FME)((sbyte)(flags & 0x38));
			result.UE();
			return (result);
		}
	}

}
