/*
 * Sorts, searches, fills and compares arrays, and wraps an array as a list. Object and general
 * arrays are sorted by a stable merge sort, which shares one scratch buffer across the recursion
 * and switches to insertion sort for runs of up to eight elements. Double and float arrays are
 * sorted in place by a three-way quicksort. That quicksort, and the double and float equality and
 * search helpers, order values through CompareDoubles or CompareFloats, so NaN and signed zero get
 * a fixed place. A null comparer falls back to the elements' own IComparable order.
 */
using System;
using System.Collections.Generic;

internal static class ArrayUtilities {
    /// <summary>
    /// Takes the general Array path even for an object[], and orders elements with the shared
    /// default comparer.
    /// </summary>
    public static void SortArray(Array array) {
        MergeSortArray(array, 0, array.Length, defaultComparer);
    }

    public static void SortArrayWithComparer(Array array, IComparer<object> comparer) {
        // A reference-type array such as string[] also passes this test through array covariance.
        // It then gets the direct-indexing merge sort instead of the GetValue and SetValue path
        // used for value-type arrays.
        if (array is object[]) {
            MergeSortObjects((object[])(object)array, 0, array.Length, comparer ?? defaultComparer);
            return;
        }
        MergeSortArray(array, 0, array.Length, comparer ?? defaultComparer);
    }

    /// <summary>
    /// fromIndex is inclusive and toIndex exclusive. A reversed range throws ArgumentException, and
    /// a range of zero or one element is returned unchanged.
    /// </summary>
    public static void SortArrayRange(Array array, int fromIndex, int toIndex, IComparer<object> comparer) {
        if (array is object[]) {
            MergeSortObjects((object[])(object)array, fromIndex, toIndex, comparer ?? defaultComparer);
            return;
        }
        MergeSortArray(array, fromIndex, toIndex, comparer ?? defaultComparer);
    }

    private static void MergeSortArray(Array array, int fromIndex, int toIndex, IComparer<object> comparer) {
        int length = toIndex - fromIndex;
        if (length < 0) {
            throw new System.ArgumentException();
        }
        if (length < 2) {
            return;
        }
        // The scratch buffer holds only the sorted range, so offset -fromIndex maps array index i
        // to buffer index i - fromIndex. Ranges of up to seven elements get no buffer, because the
        // insertion sort path never reads it. high is passed as an inclusive bound.
        MergeSortArrayRange(array, length > 7 ? new object[length] : null, fromIndex, toIndex - 1, -fromIndex, comparer);
    }

    /// <summary>
    /// Same contract as MergeSortArray, but indexes the object[] directly.
    /// </summary>
    private static void MergeSortObjects(object[] array, int fromIndex, int toIndex, IComparer<object> comparer) {
        int length = toIndex - fromIndex;
        if (length < 0) {
            throw new System.ArgumentException();
        }
        if (length < 2) {
            return;
        }
        MergeSortObjectRange(array, length > 7 ? new object[length] : null, fromIndex, toIndex - 1, -fromIndex, comparer);
    }

    /// <summary>
    /// Recursively sorts the inclusive range low..high. Runs of at most eight elements use
    /// insertion sort, which shifts an element only while the earlier one compares strictly
    /// greater, so equal elements keep their order.
    /// </summary>
    private static void MergeSortArrayRange(Array array, object[] buffer, int low, int high, int offset, IComparer<object> comparer) {
        if (high - low < 8) {
            for (int end = high + 1, i = low + 1; i < end; i++) {
                object value = array.GetValue(i);
                int j = i;
                while (j > low) {
                    if (comparer.Compare(array.GetValue(j - 1), value) <= 0)
                        break;
                    array.SetValue(array.GetValue(j - 1), j);
                    j--;
                }
                array.SetValue(value, j);
            }
            return;
        }
        int middle = (low + high) / 2;
        MergeSortArrayRange(array, buffer, low, middle, offset, comparer);
        MergeSortArrayRange(array, buffer, middle + 1, high, offset, comparer);
        // When the last element of the left half is not greater than the first of the right half,
        // the two sorted halves are already in order and the merge is skipped.
        if (comparer.Compare(array.GetValue(middle), array.GetValue(middle + 1)) > 0) {
            // The left half is copied in order and the right half in reverse, so the buffer holds
            // an ascending run followed by a descending one. Reading the right half from its far
            // end with right-- yields it ascending.
            Array.Copy(array, low, buffer, offset + low, middle - low + 1);
            int source = middle;
            int target = offset + high + middle - source;
            while (source < high) {
                buffer[target] = array.GetValue(source + 1);
                source++;
                target--;
            }
            int left = offset + low;
            int right = offset + high;
            int leftEnd = offset + middle;
            // Ties take the left element, which keeps the sort stable. Once the right run is used
            // up, right points at leftEnd, the largest left element, which no remaining left
            // element exceeds, so left keeps being taken without a separate bound check. For
            // halves 2,5 and 1,4 the buffer becomes 2,5,4,1 and the loop writes 1,2,4,5.
            for (int i = low, end = high + 1; i < end; i++) {
                array.SetValue(left > leftEnd || comparer.Compare(buffer[left], buffer[right]) > 0 ? buffer[right--] : buffer[left++], i);
            }
        }
    }

    /// <summary>
    /// Same algorithm as MergeSortArrayRange, with indexers in place of GetValue and SetValue.
    /// </summary>
    private static void MergeSortObjectRange(object[] array, object[] buffer, int low, int high, int offset, IComparer<object> comparer) {
        if (high - low < 8) {
            for (int end = high + 1, i = low + 1; i < end; i++) {
                object value = array[i];
                int j = i;
                while (j > low) {
                    if (comparer.Compare(array[j - 1], value) <= 0)
                        break;
                    array[j] = array[j - 1];
                    j--;
                }
                array[j] = value;
            }
            return;
        }
        int middle = (low + high) / 2;
        MergeSortObjectRange(array, buffer, low, middle, offset, comparer);
        MergeSortObjectRange(array, buffer, middle + 1, high, offset, comparer);
        if (comparer.Compare(array[middle], array[middle + 1]) > 0) {
            Array.Copy(array, low, buffer, offset + low, middle - low + 1);
            int source = middle;
            int target = offset + high + middle - source;
            while (source < high) {
                buffer[target] = array[source + 1];
                source++;
                target--;
            }
            int left = offset + low;
            int right = offset + high;
            int leftEnd = offset + middle;
            for (int i = low, end = high + 1; i < end; i++) {
                array[i] = left > leftEnd || comparer.Compare(buffer[left], buffer[right]) > 0 ? buffer[right--] : buffer[left++];
            }
        }
    }

    public static void SortDoubles(double[] array) {
        SortDoubleRange(array, 0, array.Length);
    }

    public static void SortFloats(float[] array) {
        SortFloatRange(array, 0, array.Length);
    }

    /// <summary>
    /// Three-way quicksort from fromIndex inclusive to toIndex exclusive, ordered by
    /// CompareDoubles, so NaN values end up after every number and -0.0 before 0.0. During
    /// partitioning, elements equal to the pivot are gathered at both ends and then swapped into
    /// the middle. Only the strictly smaller and strictly larger parts recurse.
    /// </summary>
    public static void SortDoubleRange(double[] array, int fromIndex, int toIndex) {
        int pivotIndex;
        if (fromIndex > toIndex) {
            throw new System.ArgumentException();
        }
        int length = toIndex - fromIndex;
        // Ranges under seven elements are insertion sorted, and DoubleLessThan keeps equal values
        // from moving past each other.
        if (length < 7) {
            for (int i = fromIndex + 1; i < toIndex; i++) {
                double value = array[i];
                int j = i;
                while (j > fromIndex) {
                    if (!DoubleLessThan(value, array[j - 1]))
                        break;
                    array[j] = array[j - 1];
                    j--;
                }
                array[j] = value;
            }
            return;
        }
        // For length seven the pivot is the middle element. Above seven it is the median of first,
        // middle and last. Above forty each of those three is itself the median of three samples
        // taken step apart; for length 48, step is 6.
        pivotIndex = fromIndex + length / 2;
        if (length > 7) {
            int first = fromIndex;
            int last = toIndex - 1;
            if (length > 40) {
                int step = length / 8;
                first = MedianOfThreeDoubles(array, first, first + step, first + 2 * step);
                pivotIndex = MedianOfThreeDoubles(array, pivotIndex - step, pivotIndex, pivotIndex + step);
                last = MedianOfThreeDoubles(array, last - 2 * step, last - step, last);
            }
            pivotIndex = MedianOfThreeDoubles(array, first, pivotIndex, last);
        }
        double pivot = array[pivotIndex];
        // During the loop, [fromIndex, equalLow) holds pivot-equal values, [equalLow, low) smaller
        // ones, (high, equalHigh] larger ones, and (equalHigh, toIndex) pivot-equal values again.
        int equalLow = fromIndex;
        int low = fromIndex;
        int high = toIndex - 1;
        int equalHigh = toIndex - 1;
        while (true) {
            int comparison;
            // The left scan swaps equal values down to equalLow and stops at the first value
            // greater than the pivot. The right scan mirrors this from the other end.
            while (low <= high && (comparison = CompareDoubles(pivot, array[low])) >= 0) {
                if (comparison == 0) {
                    double temp = array[equalLow];
                    array[equalLow++] = array[low];
                    array[low] = temp;
                }
                low++;
            }
            while (low <= high && (comparison = CompareDoubles(array[high], pivot)) >= 0) {
                if (comparison == 0) {
                    double temp = array[high];
                    array[high] = array[equalHigh];
                    array[equalHigh--] = temp;
                }
                high--;
            }
            if (low > high) {
                break;
            }
            // low now holds a value above the pivot and high one below it, so exchanging them lets
            // both scans continue.
            double swap = array[low];
            array[low++] = array[high];
            array[high--] = swap;
        }

        // Moves the left equal block next to the middle by swapping it with the tail of the
        // smaller block. Swapping only the smaller of the two block sizes is enough because the
        // blocks just trade places. The right equal block is handled the same way.
        int count = Math.Min(equalLow - fromIndex, low - equalLow);
        SwapDoubleRanges(array, fromIndex, low - count, count);
        count = Math.Min(equalHigh - high, toIndex - equalHigh - 1);
        SwapDoubleRanges(array, low, toIndex - count, count);
        // After the swaps, the smaller values sit in the first low - equalLow slots and the larger
        // values in the last equalHigh - high slots.
        if ((count = low - equalLow) > 1) {
            SortDoubleRange(array, fromIndex, fromIndex + count);
        }
        if ((count = equalHigh - high) > 1) {
            SortDoubleRange(array, toIndex - count, toIndex);
        }
    }

    /// <summary>
    /// Float twin of SortDoubleRange, using CompareFloats, FloatLessThan and the float helpers.
    /// </summary>
    public static void SortFloatRange(float[] array, int fromIndex, int toIndex) {
        int pivotIndex;
        if (fromIndex > toIndex) {
            throw new System.ArgumentException();
        }
        int length = toIndex - fromIndex;
        if (length < 7) {
            for (int i = fromIndex + 1; i < toIndex; i++) {
                float value = array[i];
                int j = i;
                while (j > fromIndex) {
                    if (!FloatLessThan(value, array[j - 1]))
                        break;
                    array[j] = array[j - 1];
                    j--;
                }
                array[j] = value;
            }
            return;
        }
        pivotIndex = fromIndex + length / 2;
        if (length > 7) {
            int first = fromIndex;
            int last = toIndex - 1;
            if (length > 40) {
                int step = length / 8;
                first = MedianOfThreeFloats(array, first, first + step, first + 2 * step);
                pivotIndex = MedianOfThreeFloats(array, pivotIndex - step, pivotIndex, pivotIndex + step);
                last = MedianOfThreeFloats(array, last - 2 * step, last - step, last);
            }
            pivotIndex = MedianOfThreeFloats(array, first, pivotIndex, last);
        }
        float pivot = array[pivotIndex];
        int equalLow = fromIndex;
        int low = fromIndex;
        int high = toIndex - 1;
        int equalHigh = toIndex - 1;
        while (true) {
            int comparison;
            while (low <= high && (comparison = CompareFloats(pivot, array[low])) >= 0) {
                if (comparison == 0) {
                    float temp = array[equalLow];
                    array[equalLow++] = array[low];
                    array[low] = temp;
                }
                low++;
            }
            while (low <= high && (comparison = CompareFloats(array[high], pivot)) >= 0) {
                if (comparison == 0) {
                    float temp = array[high];
                    array[high] = array[equalHigh];
                    array[equalHigh--] = temp;
                }
                high--;
            }
            if (low > high) {
                break;
            }
            float swap = array[low];
            array[low++] = array[high];
            array[high--] = swap;
        }

        int count = Math.Min(equalLow - fromIndex, low - equalLow);
        SwapFloatRanges(array, fromIndex, low - count, count);
        count = Math.Min(equalHigh - high, toIndex - equalHigh - 1);
        SwapFloatRanges(array, low, toIndex - count, count);
        if ((count = low - equalLow) > 1) {
            SortFloatRange(array, fromIndex, fromIndex + count);
        }
        if ((count = equalHigh - high) > 1) {
            SortFloatRange(array, toIndex - count, toIndex);
        }
    }

    /// <summary>
    /// Exchanges count elements starting at first with count elements starting at second, pair by
    /// pair. A count of zero does nothing.
    /// </summary>
    private static void SwapFloatRanges(float[] array, int first, int second, int count) {
        while (count-- > 0) {
            float value = array[first];
            array[first++] = array[second];
            array[second++] = value;
        }
    }

    private static void SwapDoubleRanges(double[] array, int first, int second, int count) {
        while (count-- > 0) {
            double value = array[first];
            array[first++] = array[second];
            array[second++] = value;
        }
    }

    /// <summary>
    /// Returns the index, not the value, of the median of the three samples under the CompareFloats
    /// order.
    /// </summary>
    private static int MedianOfThreeFloats(float[] array, int a, int b, int c) {
        float valueA = array[a];
        float valueB = array[b];
        float valueC = array[c];
        if (!FloatLessThan(valueA, valueB)) {
            if (!FloatLessThan(valueC, valueB)) {
                return !FloatLessThan(valueC, valueA) ? a : c;
            }
            return b;
        }
        if (!FloatLessThan(valueB, valueC)) {
            return !FloatLessThan(valueA, valueC) ? a : c;
        }
        return b;
    }

    /// <summary>
    /// Double twin of MedianOfThreeFloats, using the CompareDoubles order.
    /// </summary>
    private static int MedianOfThreeDoubles(double[] array, int a, int b, int c) {
        double valueA = array[a];
        double valueB = array[b];
        double valueC = array[c];
        if (!DoubleLessThan(valueA, valueB)) {
            if (!DoubleLessThan(valueC, valueB)) {
                return !DoubleLessThan(valueC, valueA) ? a : c;
            }
            return b;
        }
        if (!DoubleLessThan(valueB, valueC)) {
            return !DoubleLessThan(valueA, valueC) ? a : c;
        }
        return b;
    }

    internal static bool FloatLessThan(float first, float second) {
        return CompareFloats(first, second) < 0;
    }

    internal static bool DoubleLessThan(double first, double second) {
        return CompareDoubles(first, second) < 0;
    }

    /// <summary>
    /// Total order used by the double sort, search and equality helpers. Ordinary values compare
    /// numerically, NaN equals NaN and is greater than every other value, and -0.0 sorts below 0.0.
    /// </summary>
    internal static int CompareDoubles(double first, double second) {
        if (first > second) {
            return 1;
        }
        if (second > first) {
            return -1;
        }
        // Reached only when neither value is greater, which for non-NaN values means they are
        // numerically equal.
        if (double.IsNaN(first)) {
            return !double.IsNaN(second) ? 1 : 0;
        }
        if (double.IsNaN(second)) {
            return -1;
        }
        // Dividing 1.0 by -0.0 gives negative infinity, which is how negative zero is told apart
        // from 0.0, since the two compare equal with ==.
        bool firstNegativeZero = first == 0.0 && double.IsNegativeInfinity(1.0 / first);
        bool secondNegativeZero = second == 0.0 && double.IsNegativeInfinity(1.0 / second);
        if (first == 0.0 && second == 0.0) {
            if (firstNegativeZero && !secondNegativeZero) {
                return -1;
            }
            if (!firstNegativeZero & secondNegativeZero) {
                return 1;
            }
            return 0;
        }
        return first < second ? -1 : first == second ? 0 : 1;
    }

    /// <summary>
    /// Same order as CompareDoubles for ordinary values and for NaN.
    /// </summary>
    internal static int CompareFloats(float first, float second) {
        if (first > second) {
            return 1;
        }
        if (second > first) {
            return -1;
        }
        if (float.IsNaN(first)) {
            return !float.IsNaN(second) ? 1 : 0;
        }
        if (float.IsNaN(second)) {
            return -1;
        }
        // Only numerically equal values reach here. Ties, such as the two signed zeros, are
        // settled by comparing the integers LangSupport.FloatToIntBits returns.
        int firstBits = LangSupport.FloatToIntBits(first);
        int secondBits = LangSupport.FloatToIntBits(second);
        if (firstBits != secondBits) {
            return firstBits < secondBits ? -1 : 1;
        }
        return 0;
    }

    public static void FillInts(int[] array, int value) {
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    public static void FillDoubles(double[] array, double value) {
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    public static void FillBools(bool[] array, bool value) {
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    public static void FillSBytes(sbyte[] array, sbyte value) {
        for (int i = 0; i < array.Length; i++)
            array[i] = value;
    }

    /// <summary>
    /// Expects the array sorted ascending. Returns the index of a match, or -(insertion point + 1).
    /// For 1,3,5 and key 4 the search ends with low at 2 and returns -3.
    /// </summary>
    public static int BinarySearchInts(int[] array, int key) {
        return BinarySearchIntRange(array, 0, array.Length, key);
    }

    private static int BinarySearchIntRange(int[] array, int fromIndex, int toIndex, int key) {
        int low = fromIndex;
        int high = toIndex - 1;
        while (high >= low) {
            // Adding as unsigned and then shifting keeps the midpoint correct even if low + high
            // overflows int.
            int middle = (int)((uint)(low + high) >> 1);
            int value = array[middle];
            if (value == key) {
                return middle;
            }
            if (value > key) {
                high = middle - 1;
            } else {
                low = middle + 1;
            }
        }
        return -(low + 1);
    }

    public static int BinarySearchDoubles(double[] array, double key) {
        return BinarySearchDoubleRange(array, 0, array.Length, key);
    }

    /// <summary>
    /// A match needs equal LangSupport.DoubleToLongBits results, while the direction of the search
    /// follows DoubleLessThan.
    /// </summary>
    private static int BinarySearchDoubleRange(double[] array, int fromIndex, int toIndex, double key) {
        int low = fromIndex;
        int high = toIndex - 1;
        int middle = -1;
        long keyBits = LangSupport.DoubleToLongBits(key);
        while (high >= low) {
            middle = (int)((uint)(low + high) >> 1);
            if (keyBits == LangSupport.DoubleToLongBits(array[middle])) {
                return middle;
            }
            if (DoubleLessThan(array[middle], key)) {
                low = middle + 1;
            } else {
                high = middle - 1;
            }
        }
        // The insertion point comes from the last probed index: middle + 1 when key is not below
        // array[middle], otherwise middle, returned as -(point + 1). For 1,3 and key 2 the last
        // probe is index 1; 2 is below 3, so -2 is returned. An empty range never probes and
        // returns -1.
        if (middle >= 0) {
            return -middle - (!DoubleLessThan(key, array[middle]) ? 2 : 1);
        }
        return -1;
    }

    /// <summary>
    /// True for the same reference, or for two equal-length arrays whose elements match by Equals,
    /// with null matching only null. A single null array gives false.
    /// </summary>
    public static bool ArrayEquals(Array first, Array second) {
        if (first == second) {
            return true;
        }
        if (first != null && second != null) {
            int length = first.Length;
            if (length != second.Length) {
                return false;
            }
            for (int i = 0; i < length; i++) {
                object value = first.GetValue(i);
                object value2 = second.GetValue(i);
                if (((value != null) ? (!value.Equals(value2)) : (value2 != null))) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public static bool IntArraysEqual(int[] first, int[] second) {
        if (first == second) {
            return true;
        }
        if (first != null && second != null) {
            int length = first.Length;
            if (length != second.Length) {
                return false;
            }
            for (int i = 0; i < length; i++) {
                if (first[i] != second[i]) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Elements compare with CompareDoubles, so NaN matches NaN but 0.0 and -0.0 differ.
    /// </summary>
    public static bool DoubleArraysEqual(double[] first, double[] second) {
        if (first == second) {
            return true;
        }
        if (first != null && second != null) {
            int length = first.Length;
            if (length != second.Length) {
                return false;
            }
            for (int i = 0; i < length; i++) {
                if (CompareDoubles(first[i], second[i]) != 0) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Elements compare with CompareFloats, so NaN matches NaN and a nonzero result from that
    /// method counts as a difference.
    /// </summary>
    public static bool FloatArraysEqual(float[] first, float[] second) {
        if (first == second) {
            return true;
        }
        if (first != null && second != null) {
            int length = first.Length;
            if (length != second.Length) {
                return false;
            }
            for (int i = 0; i < length; i++) {
                if (CompareFloats(first[i], second[i]) != 0) {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The returned list reads and writes straight through to the given array, and its length is
    /// fixed at the array's length.
    /// </summary>
    public static IList<object> AsList(Array array) {
        if (array == null) {
            throw new System.ArgumentNullException();
        }
        return new ArrayWrapperList(array);
    }

    private static readonly IComparer<object> defaultComparer = new DefaultComparer();

    private sealed class DefaultComparer : IComparer<object> {
        /// <summary>
        /// Casts the first argument to IComparable, so an element lacking it throws
        /// InvalidCastException and a null first element throws NullReferenceException.
        /// </summary>
        public int Compare(object edge1, object edge2) {
            return ((System.IComparable)edge1).CompareTo(edge2);
        }
    }

    private class ArrayWrapperList : AbstractList {
        private readonly Array array;
        internal ArrayWrapperList(Array array) {
            this.array = array;
        }

        public override object Get(int index) {
            return array.GetValue(index);
        }

        public override int Count {
            get {
                return array.Length;
            }
        }

        /// <summary>
        /// Matches by item.Equals, or by null against null when item is null. Returns the first
        /// matching index, or -1.
        /// </summary>
        public override int IndexOf(object item) {
            for (int i = 0; i < array.Length; i++) {
                object value = array.GetValue(i);
                if (((item != null) && item.Equals(value)) || ((item == null) && (value == null))) {
                    return i;
                }
            }
            return -1;
        }

        public override bool Contains(object item) {
            return IndexOf(item) > -1;
        }

        /// <summary>
        /// Writes through to the wrapped array and returns the value it replaced.
        /// </summary>
        public override object Set(int index, object value) {
            object previous = array.GetValue(index);
            array.SetValue(value, index);
            return previous;
        }

        public override object[] ToArray() {
            object[] result = new object[array.Length];
            Array.Copy(array, 0, result, 0, array.Length);
            return result;
        }

        public override Array ToArray(Array target) {
            // A target at least as long as the wrapped array is filled and returned, with its
            // trailing slots left as they were. Otherwise LangSupport.NewArray supplies a new
            // array of the target's element type and this list's length.
            Array result = target.Length < array.Length ? LangSupport.NewArray(target.GetType().GetElementType(), array.Length) : target;

            Array.Copy(array, 0, result, 0, array.Length);
            return result;
        }
    }

    /// <summary>
    /// The name under which PartitionGridLayoutStage calls LangSupport.NewJaggedArray.
    /// </summary>
    public static Array CreateArray(Type elementType, int length1, int length2) {
        return LangSupport.NewJaggedArray(elementType, length1, length2);
    }
}
