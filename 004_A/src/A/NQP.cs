namespace A
{
	/// <summary>
	/// Compares tree nodes by the values that the data provider registered
	/// under <c>K</c> holds for them.
	/// </summary>
    public class NQP : System.Collections.IComparer, RW.YW
	{
        public static readonly object K = "y.layout.tree.TreeLayouter.NODE_ORDER_DPKEY";

		/// <summary>
		/// With no provider, or with neither value comparable, every pair is equal.
		/// </summary>
		public virtual int Compare(object x, object y)
		{
			RT first = ((WM) x).D;
			RT second = ((WM) y).D;
			UF orderProvider = first.F.XJ(K);
			if (orderProvider != null)
			{
				object firstValue = orderProvider.Q(first);
				object secondValue = orderProvider.Q(second);
				// Comparable values sort after values that are not comparable; two comparable
				// values use their own CompareTo.
				if (firstValue is System.IComparable)
				{
					System.IComparable comparable = (System.IComparable) firstValue;
					if (secondValue is System.IComparable)
					{
						return comparable.CompareTo(secondValue);
					}
					else
					{
						return 1;
					}
				}
				else if (secondValue is System.IComparable)
				{
					return -1;
				}
			}
			return 0;
		}
	}
}
