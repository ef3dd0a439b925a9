using System;

/// <summary>
/// Subclass of pseudo-random number generator <see cref="LcgRandom"/> that
/// guarantees reproducable sequences of pseudo-random numbers.
/// </summary>
/// <seealso cref="LcgRandom"/>
class RandomSampler : LcgRandom {

    /// <summary>
    /// Creates a new pseudo random generator instance ensuring reproducable
    /// random numbers.
    /// </summary>
    public RandomSampler() {
    }

    /// <summary>
    /// Creates a new pseudo random generator instance with the
    /// provided initial state.
    /// </summary>
    /// <param name="seed">the initial state of this pseudo random generator</param>
    public RandomSampler(long seed)
        : base(seed) {
    }

    /// <summary>
    /// Returns a pseudo-random, uniformly distributed <c>int</c>
    /// value between 0 (inclusive) and the specified value (exclusive). 
    /// </summary>
    /// <exception cref="ArgumentException">
    /// if the supplied <paramref name="n"/> is smaller than <c>1</c>.
    /// </exception>
    /// <param name="n">the upper bound of the pseudo-random value</param>
    /// <returns>the next pseudo-random value</returns>
    public override int Next(int n) {
        // Zero or a negative bound would make the modulo below fail or return a negative value.
        if (n <= 0) {
            throw new ArgumentException("n must be positive");
        }

        int bits, val;

        // Unlike the base class, powers of two take this path too, so a sequence can differ from
        // LcgRandom's for the same seed.
        do {
            bits = this.NextBits(31);
            val = bits % n;
        } while (bits - val + (n - 1) < 0);
        return val;
    }

    /// <summary>
    /// Draws <paramref name="n"/> distinct random integers from an interval.
    /// </summary>
    /// <param name="n">the number of random integers to draw</param>
    /// <param name="l">the lower bound of the interval (inclusive)</param>
    /// <param name="m">the upper bound of the interval (exclusive)</param>
    /// <returns>an array of draws, or <c>null</c> if the interval is too small or <paramref name="n"/> is not positive</returns>
    public virtual int[] SampleWithoutReplacement(int n, int l, int m) {
        // The exclusive upper bound becomes inclusive, so size is the count of values in [l, m).
        m--;

        int[] ret;
        int[] sample = null;

        int size = m - l + 1;
        // Returns null when n is zero or negative or the interval holds fewer than n values;
        // callers must check.
        if (size >= n && n > 0) {
            ret = new int[size];
            sample = new int[n];

            int i, j;

            for (i = 0, j = l; i < size; i++, j++) {
                ret[i] = j;
            }

            // Partial Fisher-Yates: each draw takes from the first j + 1 slots, then the last live
            // slot is moved into the gap so no value is drawn twice.
            for (i = 0, j = size - 1; i < n; i++, j--) {
                int pos = Next(j + 1);
                sample[i] = ret[pos];
                // When pos equals j the slot simply falls out of the live range, so nothing needs
                // to move.
                if (pos < j) {
                    ret[pos] = ret[j];
                }
            }
        }

        return sample;
    }

    /// <summary>
    /// Draws a <see cref="Boolean"/> array with the specified number of <c>true</c> values in it. 
    /// </summary>
    /// <param name="length">the size of the boolean array</param>
    /// <param name="trues">the number of values in the returned array that will be <c>true</c></param>
    /// <returns>a boolean array</returns>
    /// <exception cref="Exception">
    /// if there are more trues requested than the boolean array is long.
    /// </exception>
    public virtual bool[] CreateRandomFlags(int length, int trues) {
        if (trues > length) {
            throw new Exception("YRandom.getBoolArray( " +
                length + ", " + trues + " )");
        }

        // With trues at zero the sampler returns null and the array stays all false.
        int[] m = SampleWithoutReplacement(trues, 0, length);
        bool[] ret = new bool[length];
        if (m != null) {
            for (int i = 0; i < m.Length; i++) {
                ret[m[i]] = true;
            }
        }
        return ret;
    }

    /// <summary>
    /// Draws <paramref name="draws"/> random integers into <paramref name="n"/> buckets.
    /// (Multinomial distribution). 
    /// </summary>
    /// <param name="n">the number of buckets to split into</param>
    /// <param name="draws">the number of random integers to generate</param>
    /// <returns>the numbers of picks in the buckets</returns>
    public virtual int[] DistributeRandomly(int n, int draws) {
        // Each of the draws adds one to a random bucket, so the entries always sum to draws; n
        // must be positive once draws is above zero.
        int[] ret = new int[n];
        for (int i = 0; i < draws; ++i) {
            ret[Next(ret.Length)]++;
        }
        return ret;
    }

    /// <summary>Draws a double according to the specified range.</summary>
    /// <param name="l">the lower bound (inclusive)</param>
    /// <param name="h">the upper bound (exclusive)</param>
    /// <returns>a double between <paramref name="l"/> and <paramref name="h"/></returns>
    public virtual double NextDoubleInRange(double l, double h) {
        // With l at 2 and h at 6, a unit draw of 0.5 gives 0.5 * 4 + 2 = 4.
        return NextDouble()*(h - l) + l;
    }

    /// <summary>
    /// Draws an <c>int</c> according to the specified range.
    /// </summary>
    /// <param name="l">the lower bound (inclusive)</param>
    /// <param name="h">the upper bound (exclusive)</param>
    /// <returns>a int between <paramref name="l"/> and <paramref name="h"/></returns>
    public virtual int NextIntInRange(int l, int h) {
        // h must be greater than l, since Next rejects a bound of zero or below.
        return Next(h-l) + l;
    }

    /// <summary>Shuffles the given array in place.</summary>
    public virtual void Shuffle(Object[] array) {
        // Each element is swapped with a position drawn from the whole array, in a forward pass
        // and then a backward pass.
        for (int i = 0; i < array.Length; ++i) {
            int randomPosition = Next(array.Length);
            Object temp = array[i];
            array[i] = array[randomPosition];
            array[randomPosition] = temp;
        }

        for (int i = array.Length - 1; i >= 0; --i) {
            int randomPosition = Next(array.Length);
            Object temp = array[i];
            array[i] = array[randomPosition];
            array[randomPosition] = temp;
        }
    }
}
