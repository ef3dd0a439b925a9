/*
 * Sorts whole arrays, sub-ranges of arrays, or the values of a DBE, using a top-down merge sort
 * that switches to insertion sort on small ranges. SortRange allocates one scratch buffer the size
 * of the range, and every recursion level of MergeSort reuses it, shifting indices by a bias. A
 * null comparer falls back to comparing elements through IComparable.
 */
namespace A
{
	internal class MergeSorter
	{
		private sealed class ComparableComparer : System.Collections.IComparer
		{
            public int Compare(object o1, object o2)
            {
                return ((System.IComparable)o1).CompareTo(o2);
            }
		}
		private const int Bunch = 8; // threshold for conventional sorting

		private MergeSorter()
		{
		}


		private static readonly System.Collections.IComparer DefaultComparer = new ComparableComparer();


		internal static void Sort(DBE list, System.Collections.IComparer comparer)
		{
			System.Array values = ((DES)list).GE();
			// sort values from low to high
			SortRange(values, 0, values.Length, comparer);
			// The sorted values are written back in order, calling Z then M on the object from UE
			// once per element.
			JBE cursor = list.UE();
			for (int i = 0, n = values.Length; i < n; i++)
			{
				cursor.Z();
				cursor.M(values.GetValue(i));
			}
		}


		internal static void Sort(System.Array values, System.Collections.IComparer comparer)
		{
			SortRange(values, 0, values.Length, comparer);
		}


		internal static void Sort(System.Array values, int from, int to, System.Collections.IComparer comparer)
		{
			SortRange(values, from, to, comparer);
		}


		private static void SortRange(System.Array values, int from, int to, System.Collections.IComparer comparer)
		{
			object[] buffer = new object[to - from];
			// Maps array indices onto buffer slots; with from = 5, values[5] lands in buffer[0].
			int bias = -from; // buffer index bias
			System.Collections.IComparer used = (comparer != null) ? comparer : DefaultComparer;
			MergeSort(values, buffer, from, to - 1, bias, used);
		}


		private static void MergeSort(System.Array values, System.Array buffer, int low, int high, int bias, System.Collections.IComparer comparer)
		{
			// Here high is inclusive, so ranges of up to eight elements use insertion sort.
			if (high - low < Bunch)
			{
				// insertion sort for small ranges
				for (int i = low + 1, end = high + 1; i < end; i++)
				{
					object value = values.GetValue(i);
					int j = i;
					for (; j > low && comparer.Compare(values.GetValue(j - 1), value) > 0; j--)
					{
						values.SetValue(values.GetValue(j - 1), j);
					}

					values.SetValue(value, j);
				}

				return;
			}

			int middle = (low + high) / 2;
			MergeSort(values, buffer, low, middle, bias, comparer);
			MergeSort(values, buffer, middle + 1, high, bias, comparer);

			// If the lower half's last value is not above the upper half's first, the range is
			// already sorted and the merge is skipped.
			if (comparer.Compare(values.GetValue(middle), values.GetValue(middle + 1)) > 0)
			{
				// copy the lower half and the upper half in reverse order
				System.Array.Copy(values, low, buffer, bias + low, middle - low + 1);
				// The upper half is stored reversed. With low 0, middle 4 and high 9, values[5]
				// goes to buffer[9] and values[9] goes to buffer[5], so right-- reads it in
				// ascending order.
				for (int i = middle; i < high; i++)
				{
					buffer.SetValue(values.GetValue(i + 1), bias + high + middle - i);
				}

				int left = bias + low;
				int right = bias + high;
				int leftEnd = bias + middle;
				for (int i = low, end = high + 1; i < end; i++)
				{
					object value;
					// Ties take the left value, which keeps the sort stable. Once the right run is
					// used up, right moves onto the left run's largest value, which never beats
					// the remaining left values, so no separate bound check is needed.
					if (left > leftEnd || comparer.Compare(buffer.GetValue(left), buffer.GetValue(right)) > 0)
						value = buffer.GetValue(right--);
					else
						value = buffer.GetValue(left++);
					values.SetValue(value, i);
				}
			}
		}
	}
}
