using System;

using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// 
	/// // This class implements the unionfind datastructure using the rank heuristic
	/// // (by tarjan)
	/// 
	internal sealed class DLC
	{
		public DLC()
		{
		}

		//
		//		 * Creates a set containing the object o.
		//		 
		public DLC.NXG Ad(object element)
		{
			DLC.NXG set = new DLC.NXG(element);
			return set;
		}

		//
		//		 * Returns the representative of the set containing the given element
		//		 * and compresses the path to it.
		//		 
		public DLC.NXG Ad(DLC.NXG element)
		{
			DLC.NXG parent = element.h;
			if (parent != null)
			{
				DLC.NXG root;
				// The first pass finds the root; the second points every node on the path straight
				// at it, so later lookups are shorter.
				for ( root = element; root.h != null; root = root.h)
				{
				}
				for (DLC.NXG current = element; (object)parent != (object)root; current = parent, parent = parent.h)
				{
					current.h = root;
				}
				return root;
			}
			return element;
		}

		//
		//		 * Returns whether the to obj are in the same Set.
		//		 
		public bool L(DLC.NXG first, DLC.NXG second)
		{
			return (object)Ad(first) == (object)Ad(second);
		}

		//
		//		 * Creates a union of the two Sets which contain the two elements.
		//		 
		public void D(DLC.NXG first, DLC.NXG second)
		{
			first = Ad(first);
			second = Ad(second);
			if ((object)first != (object)second)
			{
				// The smaller set is hung under the larger; on equal sizes first goes under
				// second.
				if (first.L > second.L)
				{
					second.h = first;
					first.L += second.L;
				}
				else
				{
					first.h = second;
					second.L += first.L;
				}
			}
		}

		//
		//		 * Removes one set.
		//		 
		internal void o(DLC.NXG element)
		{
			// Only the direct parent's size is reset to 1, and a root is left unchanged.
			if (element.h != null)
			{
				element.h.L = 1;
				element.h = null;
			}
		}

		//
		//		 * Removes all sets.
		//		 * 
		//		 *            The Collection of Elements for which the Unionfind datastructure
		//		 *            is to be removed.
		//		 
		public void Ad(KL elements)
		{
			ez cursor = elements.O();
			// The cursor is never advanced here, so a non-empty collection keeps this loop
			// running.
			while (cursor.L)
			{
				DLC.NXG element = (DLC.NXG)cursor.e();
				o(element);
			}
		}

		//
		//		 * Returns the Object assigned during construction of the union-find.
		//		 * 
		//		 *            An Element of a Set which Object is to be returned.
		//		 * 
		//		 *            The Object for the Set containing the Element
		//		 
		public object M(DLC.NXG element)
		{
			return element.ccb;
		}

		internal sealed class NXG
		{
			internal DLC.NXG h;

			internal int L;

			internal object ccb;

			internal NXG(object value)
			{
				L = 1;
				h = null;
				ccb = value;
			}
		}
	}
}
