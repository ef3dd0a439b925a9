using System.Collections;
namespace  A
{
	
	/// <summary> Manages comparator implementations for several types used in this algorithm.
	/// </summary>
	public partial class TLE
	{
		/// <summary> Answers a comparator that compares edges by the <code>int</code> values the
		/// specified data map holds for one of their end nodes.
		/// </summary>
		public static IComparer S(OBE map)
		{
			return new FirstNodeIntComparer(map);
		}

		/// <summary> Answers a comparator that compares edges by the <code>int</code> values the
		/// specified data map holds for their other end nodes.
		/// </summary>
		public static IComparer P(OBE map)
		{
			return new SecondNodeIntComparer(map);
		}

		/// <summary> Answers a comparator that compares edges by the <code>double</code> values the
		/// specified data map holds for one of their end nodes.
		/// </summary>
		public static IComparer L(OBE map)
		{
			return new FirstNodeDoubleComparer(map);
		}

		/// <summary> Answers a comparator that compares edges by the <code>double</code> values the
		/// specified data map holds for their other end nodes.
		/// </summary>
		public static IComparer T(OBE map)
		{
			return new SecondNodeDoubleComparer(map);
		}

		/// <summary> Answers a comparator that compares objects by the <code>int</code> values
		/// associated with them by the specified data map.
		/// </summary>
		public static IComparer R(OBE map)
		{
			return new IntValueComparer(map);
		}
		
		/// <summary> Answers a comparator that compares objects by the <code>double</code> values
		/// associated with them by the specified data map.
		/// </summary>
		public static IComparer K(OBE map)
		{
			return new DoubleValueComparer(map);
		}

		/// <summary> Answers a comparator that uses the natural ordering of
		/// <see cref="System.IComparable"/> objects.
		/// </summary>
		public static IComparer F()
		{
			return new NaturalOrderComparer();
		}
		
		/// <summary> Answers a comparator that compares values that are associated with any objects
		/// by the specified data map. The values are assumed to be instances of <see cref="System.IComparable"/>.
		/// </summary>
		public static IComparer V(OBE map)
		{
			return new ComparableValueComparer(map);
		}
		
		/// <summary> Compares the two int arguments from a to b and returns <code>-1</code>, 0,
		/// or <code>1</code> if a is less, equal, or greater b.
		/// </summary>
		public static int I(int a, int b)
		{
			if (a < b)
			{
				return - 1;
			}
			 if (a > b)
			{
				return 1;
			}
			return 0;
		}

		/// <summary> Compares the two long arguments from a to b and returns <code>-1</code>, 0,
		/// or <code>1</code> if a is less, equal, or greater b.
		/// </summary>
		public static int I(long a, long b)
		{
			if (a < b)
			{
				return - 1;
			}
			 if (a > b)
			{
				return 1;
			}
			return 0;
		}

		/// <summary> Compares the two float arguments from a to b and returns <code>-1</code>, 0,
		/// or <code>1</code> if a is less, equal, or greater b.
		/// </summary>
		public static int I(float a, float b)
		{
			// When either value is NaN, every comparison is false, so the result is 0 and NaN
			// counts as equal to anything.
			if (a < b)
			{
				return - 1;
			}
			 if (a > b)
			{
				return 1;
			}
			return 0;
		}

		/// <summary> Compares the two double arguments from a to b and returns <code>-1</code>, 0,
		/// or <code>1</code> if a is less, equal, or greater b.
		/// </summary>
		public static int I(double a, double b)
		{
			if (a < b)
			{
				return - 1;
			}
			 if (a > b)
			{
				return 1;
			}
			return 0;
		}

		/// <summary> Sorts the specified list using the specified comparator.
		/// </summary>
		public static void Z(DBE list, IComparer comparer)
		{
			if (list.Count < 2)
				return;
			// Comparers marked GPE, or a null comparer on GPE elements, are sent to ENS; every
			// other case goes to PAC.
			if (comparer is GPE || (comparer == null && list.NS(0) is GPE))
				ENS.S(list, comparer);
			else
				PAC.S(list, comparer);
		}
		
		/// <summary> Sorts the specified array using the specified comparator.
		/// </summary>
		public static void Z(System.Array array, IComparer comparer)
		{
			if (array.Length < 2)
				return ;
			if (comparer is GPE || (comparer == null && array.GetValue(0) is GPE))
				ENS.S(array, comparer);
			else
				JVC.S(array, comparer);
		}
		
		/// <summary> Sorts the given objects using the given comparator. Indices are given by the integer arguments
		/// <code>fromIndex</code> (inclusive) and <code>toIndex</code> (exclusive).
		/// </summary>
		public static void Z(System.Array array, int fromIndex, int toIndex, IComparer comparer)
		{
			// The range is half-open, so fromIndex == toIndex is a valid empty range and returns
			// without doing anything.
			if (fromIndex > toIndex)
				throw new System.ArgumentException("fromIndex(" + fromIndex + ") > toIndex(" + toIndex + ")");
			if (fromIndex < 0)
				throw OutOfRange(fromIndex);

			// toIndex may equal the array length because it is exclusive; for example, 0 to 10 on
			// a 10-element array sorts all of it.
			if (toIndex > array.Length)
				throw OutOfRange(toIndex);

			if (fromIndex == toIndex)
				return;

			// The GPE check looks at the first element of the range, not at element 0 of the
			// array.
			if ((comparer is GPE) || (comparer == null && array.GetValue(fromIndex) is GPE))
				ENS.P(array, fromIndex, toIndex, comparer);
			else
				JVC.P(array, fromIndex, toIndex, comparer);
		}
		
		private static System.IndexOutOfRangeException OutOfRange(int index)
		{
			return new System.IndexOutOfRangeException("Array index out of range: " + index);
		}
		
		// compares objects by their natural ordering
		private sealed class NaturalOrderComparer:TLE.WPE
		{
			public NaturalOrderComparer()
			{
			}
			public int Compare(System.Object o1, System.Object o2)
			{
				return ((System.IComparable) o1).CompareTo(o2);
			}
		}
		
		// compares edges by the int values of one of their end nodes
		private class FirstNodeIntComparer:IComparer
		{
			internal OBE map;
			public FirstNodeIntComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				KSE a, b;
				// O is taken as the end node of the edge; each edge is ordered by the map value of
				// that node alone.
				a = ((ABE) o1).O;
				b = ((ABE) o2).O;
				return TLE.I(map.J(a), map.J(b));
			}
		}
		
		// compares edges by the int values of their other end nodes
		private class SecondNodeIntComparer:IComparer
		{
			internal OBE map;
			public SecondNodeIntComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				KSE a, b;
				// Uses the other end node G, so edges are ordered by the opposite end.
				a = ((ABE) o1).G;
				b = ((ABE) o2).G;
				return TLE.I(map.J(a), map.J(b));
			}
		}
		
		// compares edges by the double values of one of their end nodes
		private class FirstNodeDoubleComparer:IComparer
		{
			internal OBE map;
			public FirstNodeDoubleComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				KSE a, b;
				a = ((ABE) o1).O;
				b = ((ABE) o2).O;
				return TLE.I(map.D(a), map.D(b));
			}
		}
		
		// compares edges by the double values of their other end nodes
		private class SecondNodeDoubleComparer:IComparer
		{
			internal OBE map;
			public SecondNodeDoubleComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				KSE a, b;
				a = ((ABE) o1).G;
				b = ((ABE) o2).G;
				return TLE.I(map.D(a), map.D(b));
			}
		}
		
		// compares objects by their associated double values
		private class DoubleValueComparer:IComparer
		{
			internal OBE map;
			public DoubleValueComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				return TLE.I(map.D(o1), map.D(o2));
			}
		}
		
		// compares objects by their associated int values
		private class IntValueComparer:IComparer
		{
			internal OBE map;
			public IntValueComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				return TLE.I(map.J(o1), map.J(o2));
			}
		}
		
		// compares objects by their associated comparable values
		private class ComparableValueComparer:IComparer, GPE
		{
			internal OBE map;
			public ComparableValueComparer(OBE map)
			{
				this.map = map;
				return ;
			}
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				System.IComparable a, b;
				a = (System.IComparable) map.Q(o1);
				b = (System.IComparable) map.Q(o2);
				// A null map value throws here; a null o2 value is left to the CompareTo
				// implementation.
				return a.CompareTo(b);
			}
		}
	}
}
