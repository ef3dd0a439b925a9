using System;
using System.Text;
namespace A
{
	
	/// <summary> <code>BitVector</code> optimized for speed and memory usage.
	/// 
	/// The api is designed to match
	/// <code><A HREF = "./java.util.BitSet.html">BitSet</A></code>, but should only
	/// be used as a replacement for <code><A HREF =
	/// "./java.util.BitSet.html">BitSet</A></code>. This class operates on int
	/// values.
	/// 
	/// </summary>
	internal class HVC : System.ICloneable
	{

		// number of bits in one element of field
		private const int BitsPerElement = 32;

		/// <summary>
		/// Shifting this left by n clears the low n bits and keeps the rest, which gives "this bit
		/// and above" masks.
		/// </summary>
		private const int AllOnes = -1; // equals 0xFF...FF

		public HVC()
		{
			// The default storage holds 64 bits, two words, so the first flags can be set without
			// growing.
			bits = new int[RoundUp(64) / BitsPerElement];
			length = 0;
		}

		public HVC(int capacity)
		{
			if (capacity < 0)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			// The capacity is rounded up to whole 64-bit blocks, so 100 becomes 128 bits, which is
			// 4 words.
			capacity = RoundUp(capacity) / BitsPerElement;
			bits = new int[capacity];
			length = 0;
		}

		/// <summary> Rounds a number of bits up to a multiple of 64.
		/// 
		/// 
		/// </summary>
		/// <param name="count">the int number of bits to round
		/// 
		/// </param>
		/// <returns> an int number of bits which is sure to be enough to contain
		/// the given number of bits.
		/// </returns>
		private static int RoundUp(int count)
		{
			// The maximum is returned unchanged because adding 63 to it would overflow.
			if (count == int.MaxValue)
				return count;
			// Rounds up to a multiple of 64, so 1 becomes 64, 64 stays 64 and 65 becomes 128.
			return ((count + 63) >> 6) << 6;
		}

		/// <summary> Calculates the number of 1-bits that are set.
		/// 
		/// 
		/// </summary>
		/// <returns> an int number &lt;= this.length() stating how many bits have been
		/// set.
		/// </returns>
		public virtual int P()
		{
			int count = 0;
			// Only the words that cover the logical length are counted; the words beyond it are
			// ignored.
			int used = (length + BitsPerElement - 1) / BitsPerElement;
			for (int i = 0; i < used; i++)
			{
				int word = bits[i];
				if (word == 0)
				{
					continue;
				}
				// A full word, which is -1, adds 32 at once without calling BitCount.
				if (word == -1)
				{
					count += BitsPerElement;
					continue;
				}
				count += BitCount(word);
			}
			return count;
		}

		// optimized bit counting function for ints
		private static int BitCount(int value)
		{
			// The sign bit is masked off first so the arithmetic right shifts below never pull in
			// ones; that bit is added back on the last line.
			int count = value & int.MaxValue;
			// Each step adds neighbouring bit groups of twice the previous width: pairs, then
			// nibbles, bytes, halves and finally the whole word.
			count = (count & 1431655765) + (count >> 1 & 1431655765);
			count = (count & 858993459) + (count >> 2 & 858993459);
			count = (count & 252645135) + (count >> 4 & 252645135);
			count = (count & 16711935) + (count >> 8 & 16711935);
			count = (count & 65535) + (count >> 16 & 65535);
			return count + (int) ((uint) value >> 31);
		}

		/// <summary> Clears the bit at the given index.
		/// 
		/// 
		/// </summary>
		/// <param name="index">an int index to clear the bit.
		/// </param>
		/// <exception cref="System.IndexOutOfRangeException">if <code>index &lt; 0</code>
		/// </exception>
		public virtual void R(int index)
		{
			int word, i;
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException();
			}
			// Bits at or past the length are already zero, so clearing them changes nothing.
			if (index >= length)
				return;

			word = index / BitsPerElement;
			bits[word] &= ~(1 << (index % BitsPerElement)); // only 0 at (index % 32) position

			// If the highest set bit was cleared, the length is recomputed from the highest
			// nonzero word at or below it. For example, clearing bit 40 with length 41, when word
			// 0 has bit 5 as its highest bit, leaves a length of 6.
			if (length == index + 1)
			{ // perhaps we cleared the last 1-bit
				for (i = word; i >= 0; i--)
				{
					int value = bits[i];
					if (value == 0)
					{
						continue;
					}
					length = i * BitsPerElement + BitsPerElement - LeadingZeros(value);
					return;
				}
				length = 0;
			}
		}

		/// <summary> Answers the bit at the given index.
		/// 
		/// 
		/// </summary>
		/// <param name="index">an int index
		/// 
		/// </param>
		/// <returns> true if the bit at that index is 1, false if it is 0 or
		/// <code>index&gt;=this.length</code>
		/// 
		/// </returns>
		/// <exception cref="System.IndexOutOfRangeException">if <code>index &lt; 0 &amp;&amp;
		/// index &lt; this.length()</code>
		/// </exception>
		public virtual bool K(int index)
		{
			// The length test comes before the sign test, so a negative index with length 0
			// returns false instead of throwing.
			if (index >= length)
			{
				return false;
			}

			if (index < 0)
			{
				throw new System.IndexOutOfRangeException();
			}

			int word = index / BitsPerElement;
			return !((bits[word] & (1 << (index % BitsPerElement))) == 0);
		}

		/// <summary> Sets the bit at the given index.
		/// 
		/// 
		/// </summary>
		/// <param name="index">an int index.
		/// </param>
		/// <exception cref="System.IndexOutOfRangeException">if <code>index &lt; 0</code>
		/// </exception>
		public virtual void F(int index)
		{
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException();
			}
			int word = index / BitsPerElement;
			// Storage grows only when the target word lies past the array; the length is tracked
			// separately.
			if (word > (bits.Length - 1))
			{
				Grow(index);
			}
			bits[word] |= 1 << (index % BitsPerElement);
			if (index >= length)
			{
				length = index + 1;
			}
		}

		private void Grow(int index)
		{
			// The new size is enough to hold the index, rounded up to a multiple of 64 bits.
			int size = RoundUp(index + 1) / BitsPerElement;
			int[] grown = new int[size];
			if (length > 0)
			{
				// Only the words covering the current length are copied; the new array starts out
				// zeroed.
				Array.Copy(bits, 0, grown, 0, (length + BitsPerElement - 1) / BitsPerElement);
			}
			bits = grown;
		}

		/// <summary> Calculates the number of bits this bit vector can hold before needing
		/// to allocate internal storage.
		/// 
		/// 
		/// </summary>
		/// <returns> an int number &lt;= Integer.MAX_VALUE
		/// </returns>
		public virtual int L()
		{
			return bits.Length * BitsPerElement;
		}

		/// <summary> Calculates the logical length, that is the index of the highest set
		/// bit plus one.
		/// 
		/// 
		/// </summary>
		/// <returns> int a non-negative number
		/// </returns>
		public virtual int S()
		{
			return length;
		}

		public override System.String ToString()
		{
			// The initial capacity is only a size hint for the builder.
			StringBuilder builder = new StringBuilder(this.S() + 2);
			builder.Append('{');
			bool separate = false;
			for (int i = 0; i < length; i++)
			{
				if (!K(i))
				{
					continue;
				}
				if (separate)
				{
					builder.Append(", ");
				}
				builder.Append(i);
				separate = true;
			}
			builder.Append('}');
			return builder.ToString();
		}

		/// <summary> Creates a copy that is independent of the receiver.
		/// 
		/// </summary>
		/// <returns> the cloned instance
		/// </returns>
		public virtual System.Object Clone()
		{
			HVC copy = (HVC) MemberwiseClone();
			// The copy keeps just the words covering the length, rounded up to 64 bits, so its
			// capacity can be smaller than the source's.
			int size = RoundUp(length) / BitsPerElement;
			copy.bits = new int[size];
			Array.Copy(bits, 0, copy.bits, 0, size);
			copy.length = length;
			return copy;
		}

		/// <summary> Compares the contents of the receiver with the given object.
		/// 
		/// 
		/// </summary>
		/// <param name="obj">the instance to compare
		/// </param>
		/// <returns> true if both objects are bitwise equal, false otherwise
		/// </returns>
		public override bool Equals(System.Object obj)
		{
			if (this == obj)
			{
				return true;
			}
			if (!(obj is HVC))
			{
				return false;
			}

			HVC other = (HVC) obj;
			// Because the lengths match, both arrays hold at least the used words, and only those
			// words are compared.
			if (length == other.length)
			{
				int used = (length + BitsPerElement - 1) / BitsPerElement;
				for (int i = 0; i < used; i++)
				{
					if (bits[i] != other.bits[i])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary> Returns the index of the next bit which is set. If there is no such bit -1
		/// will be returned.
		/// 
		/// 
		/// </summary>
		/// <param name="index">int index from where to look (inclusive)
		/// </param>
		/// <returns> int an index
		/// </returns>
		/// <exception cref="System.IndexOutOfRangeException">if <code>index &lt; 0</code>
		/// </exception>
		public virtual int V(int index)
		{
			int word;
			if (index < 0)
			{
				throw new System.IndexOutOfRangeException("Index out of range: " + index);
			}
			if (index >= length)
				return -1;
			word = index / BitsPerElement;

			int offset = index % BitsPerElement;
			
			// When the offset is zero, whole words can be scanned directly.
			if (offset == 0)
			{
				for (int i = word, last = (length - 1) / BitsPerElement; i <= last; i++)
				{
					if (bits[i] == 0)
					{
						continue;
					}
					return
						i * BitsPerElement + TrailingZeros(bits[i]);
				}
				return -1;
			}
			int value = bits[word];
			// This clears the bits below the offset in the first word. For example, with an offset
			// of 5 the bits 0 to 4 are masked out.
			value &= AllOnes << offset;
			if (value != 0)
			{
				return BitsPerElement * word + TrailingZeros(value);
			}
			for (int i = word + 1, last = (length - 1) / BitsPerElement; i <= last;
				i++)
			{
				if (bits[i] == 0)
				{
					continue;
				}
				return
					i * BitsPerElement + TrailingZeros(bits[i]);
			}
			return -1;
		}

		/// <summary> Sets all bits from the first index (inclusive) to the second index
		/// (exclusive) to 'true' and increases the length if needed.
		/// 
		/// </summary>
		/// <param name="start">the int bit to start
		/// </param>
		/// <param name="end">the int bit to end
		/// </param>
		/// <exception cref="System.IndexOutOfRangeException">if <code>start &gt; end</code>,
		/// <code>start &lt; 0</code> or <code>end &lt; 0</code>
		/// </exception>
		public virtual void S(int start, int end)
		{
			int startWord, endWord, endBit, startBit;
			int mask;
			if (start < 0)
				throw new System.IndexOutOfRangeException();

			if (end < 0)
				throw new System.IndexOutOfRangeException();

			if (end < start)
				throw new System.IndexOutOfRangeException();

			if (end == start)
				return;

			startWord = start / BitsPerElement;
			endWord = end / BitsPerElement;
			// The storage must hold index end-1, the last bit set; end itself is exclusive.
			if ((end - 1) / BitsPerElement >= bits.Length)
				Grow(end - 1);

			endBit = end % BitsPerElement; // end index
			startBit = start % BitsPerElement;

			if (startWord < endWord)
			{
				bits[startWord] |= AllOnes << startBit;

				// If endBit is 0, endWord lies past the range and may lie past the array, so it
				// must not be touched.
				if (endBit > 0)
				{
					// These are the low endBit ones. For example, start 30 and end 70 set bits 30
					// and 31 of word 0, all of word 1, and bits 0 to 5 of word 2.
					bits[endWord] |= (int) (uint.MaxValue >> (BitsPerElement - endBit));

				}
				for (int i = startWord + 1; i < endWord; i++)
				{
					bits[i] = AllOnes;
				}
			}
			else
			{
				if (endBit > 0)
					mask = (int) (uint.MaxValue >> (BitsPerElement - endBit)) & AllOnes << startBit;
				else
					mask = AllOnes << startBit;
				bits[startWord] |= mask;
			}
			if (length < end)
				length = end;
		}

		/// <summary> Clears all bits from the first index (inclusive) to the second index
		/// (exclusive). The length shrinks if the cleared range reaches its end.
		/// 
		/// </summary>
		/// <param name="start">index
		/// </param>
		/// <param name="end">index
		/// </param>
		/// <exception cref="System.IndexOutOfRangeException">if <code>start &gt; end</code>,
		/// <code>start &lt; 0</code> or <code>end &lt; 0</code>
		/// </exception>
		public virtual void P(int start, int end)
		{
			int startWord, endWord, startBit, endBit, i;
			if (start < 0)
				throw new System.IndexOutOfRangeException();
			if (end < 0)
				throw new System.IndexOutOfRangeException();
			if (end < start)
				throw new System.IndexOutOfRangeException();
			// Bits at or past the length are already clear, so the range is clamped to the length.
			if (start >= length)
				return;
			if (end > length)
				end = length;
			if (end <= start)
				return;

			startWord = start / BitsPerElement;
			endWord = end / BitsPerElement;

			startBit = start % BitsPerElement;
			if (startWord < endWord)
			{
				if (startBit > 0)
				{
					// This keeps the low startBit bits and clears everything above them in the
					// first word.
					bits[startWord] &= (int) (uint.MaxValue >> (BitsPerElement - startBit));
				}
				else
				{
					bits[startWord] = 0;
				}
				endBit = end % BitsPerElement;
				if (endBit > 0)
				{
					// This keeps the bits at and above endBit in the last word.
					bits[endWord] &= AllOnes << endBit;
				}
				i = startWord + 1;
				while (i < endWord)
				{
					bits[i++] = 0;
				}
			}
			else
			{
				int mask;
				if (startBit > 0)
				{
					// The mask keeps the bits below start and the bits at or above end. When end
					// is a word boundary, end % 32 is 0 and the upper part keeps the whole word;
					// this can happen only when end equals the clamped length, where those bits
					// are already zero.
					mask = (int) (uint.MaxValue >> (BitsPerElement - startBit)) | AllOnes << end % BitsPerElement;
				}
				else
				{
					mask = AllOnes << end % BitsPerElement;
				}
				bits[startWord] &= mask;
			}

			// The length shrinks only when the cleared range reached the old end; the new length
			// comes from the highest remaining set bit.
			if (length > end)
				return;
			for (i = startWord; i >= 0; i--)
			{
				int value = bits[i];
				if (value == 0)
				{
					continue;
				}
				length = i * BitsPerElement + BitsPerElement - LeadingZeros(value);
				return;
			}
			length = 0;
		}

		/// <summary> Calculates the number of leading zeros in the binary representation of
		/// the given int. This is a method from 'Hacker's Delight'.
		/// </summary>
		private static int LeadingZeros(int value)
		{
			// The value must be nonzero here; every caller passes a word already tested against
			// zero.
			int x = value;
			int y = -(int) ((uint) x >> 16);
			int m = (int) ((uint) y >> 16) & 16;
			int n = 16 - m;
			x = (int) ((uint) x >> (m & 31));
			y = x - 256;
			m = (int) ((uint) y >> 16) & 8;
			n += m;
			x <<= m;
			y = x - 4096;
			m = (int) ((uint) y >> 16) & 4;
			n += m;
			x <<= m;
			y = x - 16384;
			m = (int) ((uint) y >> 16) & 2;
			n += m;
			x <<= m;
			y = (int) ((uint) x >> 14);
			m = y & ~(int) ((uint) y >> 1);
			return n + 2 - m;
		}

		/// <summary> Calculates the amount of trailing zeros in the binary representation of
		/// the given number. This is a method from 'Hacker's Delight'.
		/// </summary>
		private static int TrailingZeros(int value)
		{
			int x;
			int y;
			int count = 31; // 32 - 1
			if (value == 0)
			{
				return 32;
			}
			x = value;
			// Shifting left keeps only the low bits, so a nonzero result means a set bit lies in
			// the lower part and the count drops by that width.
			y = x << 16;
			if (y != 0)
			{
				count -= 16;
				x = y;
			}
			y = x << 8;
			if (y != 0)
			{
				count -= 8;
				x = y;
			}
			y = x << 4;
			if (y != 0)
			{
				count -= 4;
				x = y;
			}
			y = x << 2;
			if (y != 0)
			{
				count -= 2;
				x = y;
			}
			y = x << 1;
			if (y != 0)
			{
				count -= 1;
			}
			return count;
		}

		private int[] bits;

		/// <summary>
		/// This holds the index of the highest set bit plus one, and it is 0 when no bit is set.
		/// </summary>
		private int length; // number of actually interpreted bits

		public override int GetHashCode()
		{
			if (bits.Length > 0)
			{
				// The hash uses only word 0 and the length.
				return bits[0] ^ length;
			}
			return length;
		}
	}
}
