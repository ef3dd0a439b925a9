/*
 * Base set type with value equality and bulk removal. Two sets are equal when the other is an oo
 * with the same count and F accepts it. The hash sums element hashes, so it does not depend on
 * iteration order. g removes all shared elements and walks whichever set is smaller.
 */
namespace E
{
	internal abstract class HCk : Sj, oo
	{
		public override bool Equals(object other)
		{
			if ((object)other == this)
			{
				return true;
			}
			if (!(other is oo))
			{
				return false;
			}
			Sv set = (Sv)other;
			if (set.i != get_Count())
			{
				return false;
			}
			return F(set);
		}

		public override int GetHashCode()
		{
			// Addition is order-independent, so equal sets get the same hash whatever order they
			// iterate in.
			int hash = 23;
			SI cursor = g();
			while (cursor.HasNext)
			{
				object element = cursor.F();
				hash += element.GetHashCode();
			}
			return hash;
		}

		/// <summary>
		/// Iterates over the smaller set.
		/// </summary>
		public override bool g(Sv other)
		{
			// Returns true when at least one element was removed. With 3 own elements and 100 in
			// other, only 3 Contains lookups run.
			bool changed = false;
			if (get_Count() < other.i)
			{
				SI cursor = g();
				while (cursor.HasNext)
				{
					object element = cursor.F();
					if (other.Contains(element))
					{
						cursor.e();
						if (!changed)
						{
							changed = true;
						}
					}
				}
			}
			else
			{
				SI otherCursor = other.g();
				while (otherCursor.HasNext)
				{
					object otherElement = otherCursor.F();
					if (Remove(otherElement))
					{
						changed = true;
					}
				}
			}
			return changed;
		}

		protected HCk()
		{
		}
	}
}
