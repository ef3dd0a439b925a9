namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// A doubly linked ring of faces with a dummy position.
	/// </summary>
	internal sealed class FhF 
	{
		internal FhB k;

		internal FhF() : base()
		{
			// A single sentinel position points to itself in both directions. This is the empty
			// ring.
			k = new FhB(null, null, null);
			k.ag(k);
			k.r(k);
		}


		/// <summary>
		/// Checks if the list is empty or not.
		/// </summary>
		/// <returns>
		/// <code>true</code> if the list is empty (no items) and <code>false</code>
		/// if there are items in the list.
		/// </returns>
		internal bool L()
		{
			 return k.i() == k;
		}


		/// <summary>
		/// Returns <see cref="Bs"/> for in-order traversal.
		/// </summary>
		public Bs E()
		{
			return new FhF.PositionIterator(this);
		}


		/// <summary>
		/// Adds a <see cref="FhW"/> to the last side.
		/// </summary>
		internal FhB ax(FhW e)
		{
			// Appending means inserting after the sentinel's predecessor, which is the last real
			// position.
			return k.d.ag(e);
		}
		
		/// <summary>
		/// Adds a list element in the end.
		/// </summary>
		internal void ax(FhB e)
		{
			k.d.i(e);
		}
		
		
		/// <summary>
		/// Adds a list element to the first side of list.
		/// </summary>
		internal FhB al(FhW e)
		{
			return k.ag(e);
		}
		
		/// <summary>
		/// Adds a list element to the first side of list.
		/// </summary>
		internal void al(FhB e)
		{
			k.i(e);
		}
		
		
		/// <summary>
		/// Inserts all nodes of the supplied list at the last position of list.
		/// </summary>
		internal void C(FhF a)
		{
			// The supplied list's positions are spliced in directly, but its sentinel still points
			// to them afterwards.
			Y().ag(a);
		}


		/// <summary>
		/// Inserts all nodes of the supplied list at the first position of list.
		/// </summary>
		internal void ax(FhF a)
		{
			k.ag(a);
		}
		

		/// <summary>
		/// Reverses the supplied list and inserts its nodes at the last position.
		/// </summary>
		internal void al(FhF a)
		{
			a.kL();
			C(a);
		}
		

		/// <summary>
		/// Reverses the supplied list and inserts its nodes at the first position.
		/// </summary>
		internal void L(FhF a)
		{
			a.kL();
			this.ax(a);
		}
		
		/// <summary>
		/// The first node of the list.
		/// </summary>
		internal FhB G()
		{
			return k.X;
		}

		/// <summary>
		/// The last node of the list.
		/// </summary>
		internal FhB Y()
		{
			return k.d;
		}
		
		/// <summary>
		/// Removes and returns the first element of the list.
		/// </summary>
		internal FhW kh()
		{
			FhB section = k.X;
			// Removing from an empty list throws instead of returning null.
			if (section != k)
			{
				FhW result = section.r();
				section.f();
				return result;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}

		/// <summary>
		/// Removes and returns the last element of the list.
		/// </summary>
		internal FhW kk()
		{
			FhB section = k.d;
			if (section != k)
			{
				FhW result = section.r();
				section.f();
				return result;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}
		
		/// <summary>
		/// Returns the element at the fist position of the list.
		/// </summary>
		internal FhW ko()
		{
			// On an empty ring this returns the sentinel's null element.
			return k.X.r();
		}

		
		/// <summary>
		/// Returns the element at the Last position of the list.
		/// </summary>
		internal FhW kR()
		{
			return k.d.r();
		}
		
		
		/// <summary>
		/// Makes the complete reversal of the list.
		/// </summary>
		internal void kL()
		{
			// Each position's next and previous pointers are swapped, the sentinel included. After
			// that, O() moves on to the old next position.
			FhB au = null;
			FhB v = k;
			do
			{
				
				au = v.i();
			
				v.ag(v.O());
				v.r(au);
			
				v = v.O();
			} while (v != k);
		}

		/// <summary>
		/// Returns the contents of the list as string.
		/// </summary>
		public override string ToString()
		{
			string fListString; // string to be returned
			
			fListString = "[";
			
			Bs it = this.E();
			while (it.c)
			{
				if (cK.Q<string, string>(fListString, "[", 797, '̊'))
					fListString = FnW.k<string, string>(fListString, ", ", 'ϙ', 927);

				fListString = DR.duM.Q<string, string, string, string>(fListString, "(", nc.g<object>(it.d(), 'ƍ', 480), ")", 546, 541);
			}

			return fListString + "]";
		}

		private sealed class PositionIterator : Bs
		{
			internal FhB current;
			private readonly FhF list;

			/// <summary>
			/// Initializes a new instance of the <see cref="PositionIterator"/> class
			/// </summary>
			public PositionIterator(FhF a)
			{
				this.list = a;
				this.current = this.list.k;
			}

			public  bool HasNext
			{
				get
				{
					return current.X != this.list.k;
				}
			}
	
			public  Object d()
			{
				this.current = this.current.X;
				return this.current.r();
			}
	
			public  void c()
			{
				// After removal the iterator steps back one position, so the next call to d()
				// lands on the position that followed.
				FhB L = this.current.d;
				this.current.f();
				this.current = L;
			}
		}
	}
}
