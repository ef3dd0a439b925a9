using System;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// A random number generator with additional methods for creating
  /// random arrays, distributions and permutations.
  /// </summary>
  public class YRandom : RandomGenerator
  {
    /// <summary>
    /// Constructs a new generator.
    /// </summary>
    public YRandom()
    {
    }

    /// <summary>
    /// Constructs a new generator.
    /// </summary>
    /// <param name="seed">the seed for the random number generation
    /// </param>
    public YRandom(long seed) : base(seed)
    {
    }

    /// <summary> Returns the next random integer value.
    /// 
    /// </summary>
    /// <returns>the next random value in <code>[0..</code><em>n</em><code>[</code>.
    /// </returns>
    public override int NextInt(int n)
    {
      // Zero or negative bounds are rejected before the modulo, which would otherwise divide by
      // zero or give negative results.
      if (n <= 0)
      {
        throw new ArgumentException("n must be positive");
      }
      int bits;
      int value;
      do
      {
        bits = Next(31);
        value = bits % n;
      } while (bits - value + (n - 1) < 0);
      return value;
    }

    /// <summary>
    /// Returns <paramref name="count"/> distinct random values in
    /// <code>[min..max[</code>, or <code>null</code> if there are not
    /// enough values in this range or <paramref name="count"/> is not positive.
    /// </summary>
    public virtual int[] GetUniqueArray(int count, int min, int max)
    {
      // Makes max inclusive; range is then the count of values in [min..max[, e.g. min 2, max 5
      // gives range 3.
      max--;
      int[] result = null;
      int range = max - min + 1;
      if (range >= count && count > 0)
      {
        int[] values = new int[range];
        result = new int[count];
        for (int i = 0, v = min; i < range; i++, v++)
        {
          values[i] = v;
        }
        // Partial Fisher-Yates: each picked value is replaced by the last unpicked one, so no
        // value is drawn twice.
        for (int i = 0, last = range - 1; i < count; i++, last--)
        {
          int index = NextInt(last + 1);
          result[i] = values[index];
          if (index < last)
          {
            values[index] = values[last];
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns an array of the given length in which exactly
    /// <paramref name="trueCount"/> randomly chosen entries are <code>true</code>.
    /// </summary>
    public virtual bool[] GetBoolArray(int length, int trueCount)
    {
      if (trueCount > length)
      {
        throw new Exception("YRandom.getBoolArray( " + length + ", " + trueCount + " )");
      }
      // When trueCount is 0 or negative this returns null and the result stays all false.
      int[] indices = GetUniqueArray(trueCount, 0, length);
      bool[] result = new bool[length];
      if (indices != null)
      {
        for (int i = 0; i < indices.Length; i++)
        {
          result[indices[i]] = true;
        }
      }
      return result;
    }

    /// <summary>
    /// Distributes <paramref name="count"/> items randomly over
    /// <paramref name="size"/> slots and returns the number of items per slot.
    /// </summary>
    public virtual int[] GetDistribution(int size, int count)
    {
      int[] result = new int[size];
      for (int i = 0; i < count; i++)
      {
        // Each item is placed independently, so slot counts follow a multinomial, not an even,
        // spread. A size of 0 with a positive count throws.
        result[NextInt(result.Length)]++;
      }
      return result;
    }

    /// <summary>
    /// Returns a random value in <code>[min..max[</code>.
    /// </summary>
    public virtual double NextDouble(double min, double max)
    {
      return NextDouble() * (max - min) + min;
    }

    /// <summary>
    /// Returns a random value in <code>[min..max[</code>.
    /// </summary>
    public virtual int NextInt(int min, int max)
    {
      // max must be greater than min; otherwise NextInt(int) throws.
      return NextInt(max - min) + min;
    }

    /// <summary>
    /// Randomly permutes the elements of the given array in place.
    /// </summary>
    public virtual void Permutate(object[] a)
    {
      // Both passes swap each slot with a random position in the whole array, so the permutation
      // is not uniformly distributed.
      for (int i = 0; i < a.Length; i++)
      {
        int j = NextInt(a.Length);
        object tmp = a[i];
        a[i] = a[j];
        a[j] = tmp;
      }
      for (int i = a.Length - 1; i >= 0; i--)
      {
        int j = NextInt(a.Length);
        object tmp = a[i];
        a[i] = a[j];
        a[j] = tmp;
      }
    }
  }
}
