using System;

/// <summary>
/// Pseudo-random number generator that outputs a deterministic sequence
/// of pseudo-random numbers.
/// </summary>
class LcgRandom
{
	
	private long seed;
	
	/// <summary>
	/// Creates a new <see cref="LcgRandom"/> with a seed
	/// taken from the current time in milliseconds.
	/// </summary>
	public LcgRandom()
	{
		// Seeding from a clock makes this constructor unrepeatable; use the seed constructor to
		// get the same sequence again.
		seed = LangSupport.GetFixedTimeMillis();
	}

	/// <summary>
	/// Creates a new <see cref="LcgRandom"/> with user-specified seed.
	/// </summary>
	/// <param name="seed">initial state of the pseudo random generator</param>
	public LcgRandom(long seed)
	{
	    Seed = seed;
	}

	/// <summary>
	/// Generates next (pseudo) random, <c>int</c>.
	/// </summary>
	/// <param name="bits">must be less than or equal <c>32</c></param>
	/// <returns>the next random number</returns>
	protected virtual int NextBits(int bits)
	{
		lock (this)
		{
            // The 48-bit linear congruential step; the mask keeps only the low 48 bits after
            // overflow.
            seed = (seed * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
			// The unsigned shift keeps the top bits of the state, so NextBits(31) is never
			// negative and NextBits(32) can be.
			return (int) ((long) ((ulong) seed >> (48 - bits)));
		}
	}

	/// <summary>
	/// Generates next (pseudo) random float between 0.0f and 1.0f.
	/// </summary>
	/// <returns>the next random number</returns>
	/// <seealso cref="NextDouble()"/>
	public virtual float NextFloat()
	{
		return NextBits(24) / ((float) (1 << 24));
	}

	/// <summary>
	/// Generates next (pseudo) random double between 0.0 and 1.0.
	/// </summary>
	/// <returns>the next random number</returns>
	public virtual double NextDouble()
	{
		// 26 + 27 bits make one 53-bit integer, the full double mantissa, so the result lies in
		// [0, 1).
		return (((long) NextBits(26) << 27) + NextBits(27)) / (double) (1L << 53);
	}

	/// <summary>
	/// Generates next (pseudo) random, <c>int</c>.
	/// </summary>
	/// <returns>the next random number</returns>
	public virtual int NextInt()
	{
		return NextBits(32);
	}

	
	/// <summary>
	/// Generates next (pseudo) random, boolean.
	/// </summary>
	/// <returns>the next random number</returns>
	public virtual bool NextBoolean()
	{
		return NextBits(1) != 0;
	}

	
	/// <summary>
	/// Generates next (pseudo) random <c>int</c> from 0 (inclusive) to <paramref name="n"/> (exclusive).
	/// </summary>
	/// <param name="n">the upper bound, must be positive</param>
	/// <returns>the next pseudo random number</returns>
	public virtual int Next(int n)
	{
		if (n <= 0)
			throw new ArgumentException("n must be greater than 0");

		// For a power of two, n scaled by 31 random bits and shifted down takes the high bits,
		// which are more random than the low ones.
		if ((n & -n) == n)
			return (int) ((n * (long) NextBits(31)) >> 31);

		int bits, val;
		do
		{
			bits = NextBits(31);
			val = bits % n;
		} while (bits - val + (n - 1) < 0);
		return val;
	}

	
	/// <summary>
	/// Resets the seed in the pseud-random number generator.
	/// </summary>
	public virtual long Seed
	{
		set
		{
			lock (this)
			{
				// The seed is scrambled with the multiplier, so the same value always gives the
				// same sequence.
				seed = (value ^ 0x5DEECE66DL) & ((1L << 48) - 1);
			}
		}
	}
}
