namespace p
{
	/// 
	/// This class implements a set, which treats elements
	/// according to a total order. Within the sense
	/// that all of their members are ordered.
	/// 
	sealed class LTh: LAB, LSn, System.ICloneable
	{
		// marker value stored for every element
		private static readonly object Present = new object();

		// the actual tree
		private LLT tree;

		public LTh() 
		{
			tree = new LLT();
		}

		public LTh(nP supply) : this()
		{
			K(supply);
		}

		public LTh(System.Collections.IComparer comparer) 
		{
			tree = new LLT(comparer);
		}

		/// 
		/// Adds an element to the set.
		/// 
		/// true, if the element was inserted, otherwise,
		/// false is returned.
		/// 
		public override bool Add(object element)
		{
			// The tree returns the previous value, which is the marker only if the element was
			// already present.
			return tree.I(element, Present) != Present;
		}

		public override void Clear()
		{
			tree.rr();
		}

		/// 
		/// Create a deep copy (except the single elements)
		/// 
		public object Clone()
		{
			LTh clon = null;
			// The shallow copy shares the comparer and the elements; only the tree is copied so
			// the two sets change independently.
			clon = (LTh) MemberwiseClone();
			clon.tree = (LLT) tree.Clone();
			return clon;
		}

		public override bool Contains(object element)
		{
			return tree.na(element);
		}

		/// 
		/// Gets the comparator used for comparing elements.
		/// 
		/// the comparator
		public System.Collections.IComparer Gf()
		{
			return tree.Gh();
		}

		public object Gj()
		{
			return tree.GP();
		}

		public object Gx()
		{
			return tree.GI();
		}

		public override bool Empty 
		{
			get {
				return tree.get_Empty();
			}
		}

		public override nU r()
		{
			return ((nP) tree.rB()).r();
		}

		public override bool Remove(object element)
		{
			return tree.rn(element) == Present;
		}

		public override int Count 
		{
			get 
			{
				return tree.rK();
			}
		}
	}
}
