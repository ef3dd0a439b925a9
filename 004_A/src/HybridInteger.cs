/*
 * Holds an integer either as a long or as a LargeInteger. Arithmetic runs on longs when the signs
 * or magnitudes show the result cannot overflow, and on LargeInteger otherwise; a LargeInteger
 * result that fits in an int is marked small again. Combine adds, Intersect subtracts, Subtract
 * multiplies and IndexOfItem compares. ToLarge builds and caches a LargeInteger on first use, and
 * after that GetSign reads its signum.
 */
using System;

internal class HybridInteger : IChainable {
    private const long MaxSafeValue = 4611686018427387903L;
    private const long MinSafeValue = -4611686018427387903L;
    internal readonly bool IsSmall;
    internal readonly long SmallValue;
    private readonly int sign;
    internal LargeInteger BigValue;
    /// <summary>
    /// Caches the leading-zero count of SmallValue's magnitude; -1 means it has not been computed
    /// yet.
    /// </summary>
    internal int BitLength = -1;

    internal HybridInteger(long value) {
        BigValue = null;
        IsSmall = true;
        SmallValue = value;
        sign = ((value != 0L) ? ((value > 0L) ? 1 : -1) : 0);
    }

    /// <summary>
    /// A value outside int range is marked not small, with SmallValue set to 1 and sign set to 0,
    /// so its sign and magnitude must come from BigValue.
    /// </summary>
    internal HybridInteger(LargeInteger value) {
        BigValue = value;
        if (value.FitsInInt32()) {
            IsSmall = true;
            SmallValue = value.ToLong();
            sign = ((SmallValue != 0L) ? ((SmallValue > 0L) ? 1 : -1) : 0);
        } else {
            IsSmall = false;
            SmallValue = 1L;
            sign = 0;
        }
    }

    private LargeInteger ToLarge() {
        if (BigValue == null) {
            BigValue = LargeInteger.FromLong(SmallValue);
        }
        return BigValue;
    }

    internal virtual int GetSign() {
        if (BigValue != null) {
            return BigValue.Signum();
        }
        return sign;
    }

    public virtual IChainable Combine(IChainable value) {
        HybridInteger other = (HybridInteger)value;
        if (IsSmall && other.IsSmall) {
            // Adding operands of differing sign, or a zero and a nonzero, cannot overflow.
            // Same-sign operands are added as longs only while both stay within the safe bounds,
            // which keeps the sum inside long. Two zeros fall through to the LargeInteger path.
            if (sign != other.sign) {
                return new HybridInteger(SmallValue + other.SmallValue);
            }
            if (sign > 0 && SmallValue < MaxSafeValue && other.SmallValue < MaxSafeValue) {
                return new HybridInteger(SmallValue + other.SmallValue);
            }
            if (sign < 0 && SmallValue > MinSafeValue && other.SmallValue > MinSafeValue) {
                return new HybridInteger(SmallValue + other.SmallValue);
            }
        }
        return new HybridInteger(ToLarge().Add(other.ToLarge()));
    }

    public virtual IChainable Intersect(IChainable value) {
        HybridInteger other = (HybridInteger)value;
        if (IsSmall && other.IsSmall) {
            // A difference of same-sign values cannot overflow. For differing signs, both values
            // must lie within the safe bounds before they are subtracted as longs.
            if (sign == other.sign) {
                return new HybridInteger(SmallValue - other.SmallValue);
            }
            if (sign > 0 && SmallValue < MaxSafeValue && other.SmallValue > MinSafeValue) {
                return new HybridInteger(SmallValue - other.SmallValue);
            }
            if (sign < 0 && SmallValue > MinSafeValue && other.SmallValue < MaxSafeValue) {
                return new HybridInteger(SmallValue - other.SmallValue);
            }
        }
        return new HybridInteger(ToLarge().Subtract(other.ToLarge()));
    }

    public virtual IChainable Subtract(IChainable value) {
        HybridInteger other = (HybridInteger)value;
        // The product fits in a long when the two leading-zero counts sum above 64, that is, when
        // the magnitudes' bit lengths sum below 64. For example, 3 (62 zeros) times 5 (61 zeros)
        // gives 123, so the two are multiplied directly.
        if (IsSmall && other.IsSmall && GetLeadingZeros() + other.GetLeadingZeros() > 64) {
            return new HybridInteger(SmallValue * other.SmallValue);
        }
        return new HybridInteger(ToLarge().Multiply(other.ToLarge()));
    }

    private int GetLeadingZeros() {
        if (BitLength >= 0) {
            return BitLength;
        }
        long magnitude = Math.Abs(SmallValue);
        if (magnitude == 0L) {
            BitLength = 64;
            return BitLength;
        }
        // Binary search: each shift that leaves a nonzero value removes that many bits from the
        // count, and the last step settles the final two bits. For example, magnitude 1 yields 63
        // and magnitude 3 yields 62.
        long shifted;
        int zeros = 64;
        shifted = magnitude >> 32;
        if (shifted != 0L) {
            zeros -= 32;
            magnitude = shifted;
        }
        shifted = magnitude >> 16;
        if (shifted != 0L) {
            zeros -= 16;
            magnitude = shifted;
        }
        shifted = magnitude >> 8;
        if (shifted != 0L) {
            zeros -= 8;
            magnitude = shifted;
        }
        shifted = magnitude >> 4;
        if (shifted != 0L) {
            zeros -= 4;
            magnitude = shifted;
        }
        shifted = magnitude >> 2;
        if (shifted != 0L) {
            zeros -= 2;
            magnitude = shifted;
        }
        shifted = magnitude >> 1;
        if (shifted != 0L) {
            BitLength = zeros - 2;
        } else {
            BitLength = (int)(zeros - magnitude);
        }
        return BitLength;
    }

    public virtual int GetCount() {
        if (!IsSmall) {
            return ToLarge().Signum();
        }
        return sign;
    }

    public virtual IChainable Negate() {
        // The negation of long.MinValue has no long counterpart, so it goes through LargeInteger.
        if (!IsSmall || SmallValue == long.MinValue) {
            return new HybridInteger(ToLarge().Negate());
        }
        return new HybridInteger(-SmallValue);
    }

    public virtual int IndexOfItem(object item) {
        HybridInteger other = (HybridInteger)item;
        if (IsSmall && other.IsSmall) {
            return zaldaNia.Algorithms.Util.Comparers.Compare(SmallValue, other.SmallValue);
        }
        return ToLarge().CompareValue(other.ToLarge());
    }

    public virtual double GetWeight() {
        if (IsSmall) {
            return (double)SmallValue;
        }
        // A conversion that throws is clamped to the extreme double of matching sign.
        try {
            return ToLarge().ToDouble();
        } catch (Exception) {
            if (ToLarge().Signum() == -1) {
                return double.MinValue;
            }
            return double.MaxValue;
        }
    }

    public override bool Equals(object other) {
        if (other == this) {
            return true;
        }
        if (other is HybridInteger) {
            HybridInteger that = (HybridInteger)other;
            // Equality requires the same representation, so a small instance and a large instance
            // are never equal.
            if (IsSmall != that.IsSmall) {
                return false;
            }
            if (IsSmall) {
                return SmallValue == that.SmallValue;
            }
            return ToLarge().Equals(that.ToLarge());
        }
        return false;
    }

    public override int GetHashCode() {
        // Hashes through LargeInteger, which also caches BigValue on small instances.
        return ToLarge().GetHashCode();
    }

    public override string ToString() {
        if (!IsSmall) {
            return ToLarge().ToString();
        }
        // Small values print in base 16, and negatives print as a minus sign before the hex of the
        // magnitude.
        if (sign < 0) {
            return "-" + Convert.ToString(-SmallValue, 16);
        }
        return Convert.ToString(SmallValue, 16);
    }
}
