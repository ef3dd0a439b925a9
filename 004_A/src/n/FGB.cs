using System;
using System.Collections;

namespace n
{
	sealed internal class FGB : FnG, Fov, System.ICloneable
	{
		/// <summary>
		/// the internal AVL-tree
		/// </summary>
		private FGa k;
		/// <summary>
		/// Creates a tree set with a default comparer.
		/// </summary>
		public FGB():base()
		{
			k = new FGa();
		}
		
		
		/// <summary>
		/// Copy-constructor.
		/// </summary>
		/// <param name="c">the collection to copy into this class on instantiation.  </param>
		public FGB(Bu c):this()
		{
            B(c);
		}
		public FGB(IComparer comp)
		{
			k = new FGa(comp);
		}
		/// <summary>
		/// Inserts the given element in this set.
		/// Returns <c>true</c> if the object is unique and put into this set.
		/// If the object is already contained in this set, it is not put in this 
		/// set and <c>false</c> is returned. 
		/// </summary>
		public override bool Add(object obj)
		{
			// The tree returns C when an equal element is already present; any other result means
			// the element was inserted.
			return (k.R(obj, C) == C) == false;
		}
		
		/// <summary>
		/// Removes all of the elements from this collection. 
		/// </summary>
		public override void Clear()
		{
			k.dV();
		}


		/// <summary>
		/// Returns a copy of this collection with a copy of the underlying
		/// tree.
		/// </summary>
		/// <returns>
		/// a copy of this collection that shares the elements with this one. 
		/// This means: changing an object in one instance will change it in the 
		/// other, too.
		/// </returns>
		public object Clone()
		{
			FGB o = null;
			o = (FGB) MemberwiseClone();
			// The tree is cloned so the copies can be changed independently, while the elements
			// themselves stay shared.
			o.k = (FGa) k.Clone();
			return o;
		}
		
		/// <summary>
		/// Checks whether or not an equal object is contained in this set.
		/// Returns <c>true</c> if in this collection, <c>false</c> otherwise.
		/// </summary>
		public override bool Contains(object obj)
		{
			return k.dj(obj);
		}
		
		
		/// <summary>
		/// Returns the Comparer instance used in this set.
		/// </summary>
		public IComparer Qm()
		{
			return k.QW();
		}
		
		
		/// <summary>
		/// Retrieves the smallest element in this set. 
		/// </summary>
		public object Qt()
		{
			return k.Qo();
		}
		
		
		/// <summary>
		/// Retrieves the largest element in this set. 
		/// </summary>
		public object QQ()
		{
			return k.QF();
		}
		
		
		/// <summary>
		/// Checks whether or not this set is empty.
		/// </summary>
		/// <returns>
		/// <C>true</C> if this collection does not contain any elements and
		/// <C>false</C> otherwise.
		/// </returns>
		public override bool Empty
		{
			get
			{
				return k.get_Empty();
			}
		}
		
        /// <inheritdoc/>
        public override Bs m()
        {
            return ((Bu)k.dj()).m();
        }
        /// <summary>
		/// Removes the element <C>obj</C> from this collection.
		/// </summary>
		/// <returns>
		/// <C>true</C> if the element was removed correctly from this collection
		/// and <C>false</C> otherwise.
		/// </returns>
		public override bool Remove(object obj)
		{
			// Removal is reported as successful only when the tree hands back the marker C.
			return k.dZ(obj) == C;
		}
		
		
		/// <summary>
		/// Gets the number of elements stored in this collection.
		/// </summary>
		public override int Count
		{
			get
			{
				return k.dH();
			}
		}
		
		/// <summary>
		/// A private marker that no caller can pass, so a result equal to it cannot come from a
		/// stored element.
		/// </summary>
		private static readonly object C = new object();
		
	}
}
