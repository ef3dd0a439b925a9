/*
 * Growable set of bit flags packed into an int array, where bit i lives in word i / 32 at position
 * i % 32. The length field is one past the highest set bit. Set, SetRange and Or raise it, while
 * Clear and ClearRange lower it by rescanning downward for the highest remaining set bit. Get,
 * NextSetBit, Cardinality and Equals only look at words below it. Storage grows in whole 64-bit
 * steps through EnsureCapacity.
 */
using System;
using System.Text;

internal class BitVector : ICloneable {
    private int[] words;

    private const int BitsPerWord = 32;

    private const int AllBitsSet = -1;

    /// <summary>
    /// One past the highest set bit, and zero when no bit is set. It is not the allocated capacity.
    /// </summary>
    private int length;

    public BitVector() {
        // 64 bits rounds to two words.
        words = new int[RoundUpToWordPairs(64) / 32];
        length = 0;
    }

    public BitVector(int nbits) {
        if (nbits < 0) {
            throw new ArgumentOutOfRangeException("nbits", nbits, "Argument must be positive.");
        }
        nbits = RoundUpToWordPairs(nbits) / 32;
        words = new int[nbits];
        length = 0;
    }

    /// <summary>
    /// Rounds a bit count up to a multiple of 64, so 65 becomes 128, which is four words.
    /// int.MaxValue is passed through unchanged.
    /// </summary>
    private static int RoundUpToWordPairs(int bits) {
        return (bits != int.MaxValue) ? ((bits + 63) >> 6 << 6) : int.MaxValue;
    }

    public virtual int Cardinality() {
        int count = 0;
        // Only words holding bits below length are counted. An all-ones word adds 32 without
        // counting its bits.
        int wordCount = (length + 32 - 1) / 32;
        for (int i = 0; i < wordCount; i++) {
            int word = words[i];
            if (word != 0) {
                if (word == -1) {
                    count += 32;
                } else {
                    count += CountBits(word);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Masks off the sign bit and sums the remaining 31 bits by adding neighbouring fields of 1, 2,
    /// 4, 8 and 16 bits. The final unsigned shift adds the sign bit back.
    /// </summary>
    private static int CountBits(int value) {
        int count = value & int.MaxValue;
        count = ((count & 1431655765) + ((count >> 1) & 1431655765));
        count = ((count & 858993459) + ((count >> 2) & 858993459));
        count = ((count & 252645135) + ((count >> 4) & 252645135));
        count = ((count & 16711935) + ((count >> 8) & 16711935));
        count = ((count & 65535) + ((count >> 16) & 65535));
        return count + (int)((uint)value >> 31);
    }

    public virtual void Or(BitVector other) {
        // OR-ing a vector with itself changes nothing, and an empty other has nothing to add.
        if (this != other && other.length != 0) {
            int lastIndex = other.length - 1;
            int lastWord = lastIndex / 32;
            if (lastWord >= words.Length) {
                EnsureCapacity(lastIndex);
            }

            // other.words reaches at least lastWord, because its length extends into that word.
            for (int i = 0; i <= lastWord; i++) {
                words[i] |= other.words[i];
            }

            length = Math.Max(length, other.length);
        }
    }

    public virtual void Clear(int index) {
        if (index < 0) {
            throw new IndexOutOfRangeException();
        }
        if (index >= length) {
            return;
        }

        int wordIndex = index / 32;
        words[wordIndex] &= ~(1 << index % 32);
        // Clearing the top bit lowers length. The scan finds the highest nonzero word and counts
        // up to its top set bit, so a word 1 holding only bit 5 gives 32 + 32 - 26 = 38.
        if (length == index + 1) {
            int i;
            for (i = wordIndex; i >= 0; i--) {
                int word = words[i];
                if (word != 0) {
                    length = i * 32 + 32 - NumberOfLeadingZeros(word);
                    return;
                }
            }

            length = 0;
        }
    }

    /// <summary>
    /// Indices at or past length read as false without touching the array, and negative indices
    /// throw.
    /// </summary>
    public virtual bool Get(int index) {
        if (index >= length) {
            return false;
        }
        if (index < 0) {
            throw new IndexOutOfRangeException();
        }

        int wordIndex = index / 32;
        return (words[wordIndex] & (1 << index % 32)) != 0;
    }

    public virtual void Set(int index) {
        if (index < 0) {
            throw new IndexOutOfRangeException();
        }

        int wordIndex = index / 32;
        // Grows storage before writing, so any non-negative index can be set.
        if (wordIndex > words.Length - 1) {
            EnsureCapacity(index);
        }

        words[wordIndex] |= 1 << index % 32;
        if (index >= length) {
            length = index + 1;
        }
    }

    private void EnsureCapacity(int index) {
        // The new array fits index + 1 bits rounded up to 64. Only the words below length are
        // copied.
        int[] array = new int[RoundUpToWordPairs(index + 1) / 32];
        if (length > 0) {
            Array.Copy(words, 0, array, 0, (length + 32 - 1) / 32);
        }
        words = array;
    }

    public virtual int Capacity() {
        return words.Length * 32;
    }

    public virtual int Length() {
        return length;
    }

    public override string ToString() {
        StringBuilder stringBuilder = new StringBuilder(Length() + 2);
        stringBuilder.Append('{');
        bool flag = false;
        for (int i = 0; i < length; i++) {
            if (Get(i)) {
                if (flag) {
                    stringBuilder.Append(", ");
                }
                stringBuilder.Append(i);
                if (!flag) {
                    flag = true;
                }
            }
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// The copy gets its own word array, sized to length rounded up to 64 bits, so its capacity may
    /// be smaller than the original's.
    /// </summary>
    public virtual object Clone() {
        BitVector obj = (BitVector)MemberwiseClone();
        int wordCount = RoundUpToWordPairs(length) / 32;
        obj.words = new int[wordCount];
        Array.Copy(words, 0, obj.words, 0, wordCount);
        obj.length = length;
        return obj;
    }

    /// <summary>
    /// Two vectors are equal when their lengths match and the words covering that length match,
    /// whatever their capacities.
    /// </summary>
    public override bool Equals(object other) {
        if (this != other) {
            if (other is BitVector) {
                BitVector obj = (BitVector)other;
                if (length == obj.length) {
                    for (int i = (length + 32 - 1) / 32 - 1; i >= 0; i--) {
                        if (words[i] != obj.words[i]) {
                            return false;
                        }
                    }

                    return true;
                }
            }
            return false;
        }
        return true;
    }

    public virtual int NextSetBit(int fromIndex) {
        if (fromIndex < 0) {
            throw new IndexOutOfRangeException("Index out of range: " + fromIndex);
        }
        if (fromIndex >= length) {
            return -1;
        }

        // The first word has the bits below fromIndex masked off; fromIndex 35 keeps bits 3 and up
        // of word 1. Later words, up to the one holding bit length - 1, are checked whole.
        int wordIndex = fromIndex / 32;
        int bitIndex = fromIndex % 32;
        int word;
        if (bitIndex != 0) {
            word = words[wordIndex];
            word &= -1 << bitIndex;
            if (word != 0) {
                return 32 * wordIndex + NumberOfTrailingZeros(word);
            }
            wordIndex++;
        }

        int lastWord = (length - 1) / 32;
        for (int i = wordIndex; i <= lastWord; i++) {
            if (words[i] != 0) {
                return i * 32 + NumberOfTrailingZeros(words[i]);
            }
        }

        return -1;
    }

    /// <summary>
    /// Sets bits from fromIndex inclusive to toIndex exclusive and throws on negative or reversed
    /// bounds. An empty range changes nothing.
    /// </summary>
    public virtual void SetRange(int fromIndex, int toIndex) {
        if (fromIndex >= 0 && toIndex >= 0 && toIndex >= fromIndex) {
            if (toIndex <= fromIndex) {
                return;
            }

            int firstWord = fromIndex / 32;
            int lastWord = toIndex / 32;
            if ((toIndex - 1) / 32 >= words.Length) {
                EnsureCapacity(toIndex - 1);
            }
            int endBit = toIndex % 32;
            int startBit = fromIndex % 32;
            if (firstWord < lastWord) {
                // -1 << startBit sets bits startBit through 31, and uint.MaxValue shifted right by
                // 32 - endBit sets bits 0 through endBit - 1. For 5 to 40, word 0 gets bits 5 to
                // 31 and word 1 gets bits 0 to 7. When endBit is 0 the range stops before
                // lastWord, which is left alone.
                words[firstWord] |= -1 << startBit;
                if (endBit > 0) {
                    words[lastWord] |= (int)(uint.MaxValue >> (32 - endBit & 31));
                }

                for (int i = firstWord + 1; i < lastWord; i++) {
                    words[i] = -1;
                }
            } else {
                int mask;
                if (endBit > 0) {
                    // Within one word the two masks are intersected, so 3 to 10 sets bits 3 to 9.
                    mask = ((int)(uint.MaxValue >> (32 - endBit & 31)) & (-1 << startBit));
                } else {
                    mask = -1 << startBit;
                }

                words[firstWord] |= mask;
            }
            if (length < toIndex) {
                length = toIndex;
            }
        } else {
            throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Clears bits from fromIndex inclusive to toIndex exclusive, with toIndex clamped to length.
    /// </summary>
    public virtual void ClearRange(int fromIndex, int toIndex) {
        if (fromIndex >= 0 && toIndex >= 0 && toIndex >= fromIndex) {
            if (fromIndex >= length) {
                return;
            }

            if (toIndex > length) {
                toIndex = length;
            }

            if (toIndex <= fromIndex) {
                return;
            }

            int firstWord = fromIndex / 32;
            int lastWord = toIndex / 32;
            int startBit = fromIndex % 32;
            if (firstWord < lastWord) {
                if (startBit > 0) {
                    // The first word keeps only its bits below startBit, and the last word keeps
                    // only its bits at and above endBit.
                    words[firstWord] &= (int)(uint.MaxValue >> (32 - startBit & 31));
                } else {
                    words[firstWord] = 0;
                }

                int endBit = toIndex % 32;
                if (endBit > 0) {
                    words[lastWord] &= -1 << endBit;
                }

                for (int i = firstWord + 1; i < lastWord; i++) {
                    words[i] = 0;
                }
            } else {
                int mask;
                if (startBit > 0) {
                    // In a single word, the kept bits are those below startBit together with those
                    // at and above toIndex % 32.
                    mask = ((int)(uint.MaxValue >> (32 - startBit & 31)) | (-1 << toIndex % 32));
                } else {
                    mask = -1 << toIndex % 32;
                }

                words[firstWord] &= mask;
            }

            // When the cleared range reached the top, everything from fromIndex up is zero, so the
            // scan for the new highest set bit starts at firstWord.
            if (length <= toIndex) {
                for (int i = firstWord; i >= 0; i--) {
                    int word = words[i];
                    if (word != 0) {
                        length = i * 32 + 32 - NumberOfLeadingZeros(word);
                        return;
                    }
                }

                length = 0;
            }
        } else {
            throw new IndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Counts leading zero bits by narrowing the search over 16, 8, 4 and 2 bits, then settling the
    /// last two. An input of 1 gives 31, and 0 gives 32.
    /// </summary>
    private static int NumberOfLeadingZeros(int value) {
        int bits = value;
        int shift = -(int)((uint)bits >> 16) >> 16 & 16;
        int count = 16 - shift;
        bits = (int)((uint)bits >> (shift & 31));
        shift = (bits - 256 >> 16 & 8);
        count += shift;
        bits <<= shift;
        shift = (bits - 4096 >> 16 & 4);
        count += shift;
        bits <<= shift;
        shift = (bits - 16384 >> 16 & 2);
        count += shift;
        bits <<= shift;
        shift = (int)((uint)bits >> 14);
        shift &= ~(int)((uint)shift >> 1);
        return count + 2 - shift;
    }

    /// <summary>
    /// Narrows by 16, 8, 4, 2 and 1 bits, each time shifting the low part left to see whether it
    /// holds a set bit. An input of 8 gives 3.
    /// </summary>
    private static int NumberOfTrailingZeros(int value) {
        if (value == 0) {
            return 32;
        }
        int bits = value;
        int count = 31;
        int shifted = bits << 16;
        if (shifted != 0) {
            count -= 16;
            bits = shifted;
        }
        shifted = bits << 8;
        if (shifted != 0) {
            count -= 8;
            bits = shifted;
        }
        shifted = bits << 4;
        if (shifted != 0) {
            count -= 4;
            bits = shifted;
        }
        shifted = bits << 2;
        if (shifted != 0) {
            count -= 2;
            bits = shifted;
        }
        shifted = bits << 1;
        if (shifted != 0) {
            count--;
        }
        return count;
    }

    /// <summary>
    /// Combines the first word with length, or returns length alone when no words are allocated.
    /// </summary>
    public override int GetHashCode() {
        return (words.Length == 0) ? length : (words[0] ^ length);
    }
}
