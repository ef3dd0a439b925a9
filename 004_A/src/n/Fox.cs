namespace n
{
	using System;

	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// Implementation of a doubly linked list.
	/// </summary>
	internal sealed class Fox
	{
		/// <summary>
		/// The first side of the list.
		/// </summary>
		private Foz firstDummy;

		/// <summary>
		/// The last side of the list.
		/// </summary>
		private Foz lastDummy;


		/// <summary>
		/// Creates an empty list.
		/// </summary>
		internal Fox() : base()
		{
			// Two sentinel links bracket the list, so the ends are never null. An empty list is
			// just the two sentinels joined to each other.
			firstDummy = new Foz(null, null, null);
			lastDummy = new Foz(null, null, firstDummy);
			firstDummy.pH(0, lastDummy);
		}


		/// <summary>
		/// Indicates, if the list is empty.
		/// </summary>
		/// <returns>
		/// <i>true</i>: the list contains no link; <i>false</i>: otherwise
		/// </returns>
		internal bool r()
		{
			 // The list is empty when the first sentinel's neighbour is the last sentinel.
			 return (firstDummy.E((Foz) null) == lastDummy);
		}


		/// <summary>
		/// Removes all links.
		/// </summary>
		internal void Y()
		{
			firstDummy.pH(0, lastDummy);
			firstDummy.pH(1, (Foz) null);
			lastDummy.pH(1, firstDummy);
			lastDummy.pH(0, (Foz) null);
		}


		/// <summary>
		/// Switches the first and the last side.
		/// </summary>
		internal void sF()
		{
			// Swaps the roles of the two sentinels, which reverses the list without touching any
			// link.
			Foz tmp = firstDummy;
			firstDummy = lastDummy;
			lastDummy = tmp;
		}


		/// <summary>
		/// Returns a new iterator for links.
		/// </summary>
		public Bs ss()
		{
			return new Fox.LinkIterator(this);
		}


		/// <summary>
		/// Adds an element to the begin.
		/// </summary>
		internal Foz am(FoL o)
		{
			Foz n = new Foz(o, null, null);
			am(n);
			return n;
		}
		
		
		/// <summary>
		/// Inserts a link into the list at the first side.
		/// </summary>
		internal void am(Foz n)
		{
			// Finds the first real link by stepping from the last sentinel's neighbour, then
			// inserts the new link before it.
			Foz first = lastDummy.E((Foz) null).E(lastDummy);	
			lastDummy.E((Foz) null).pH(first, n);
		}
		
		
		/// <summary>
		/// Adds an element to the end of the list.
		/// </summary>
		internal Foz at(FoL o)
		{
			Foz n = new Foz(o, null, null);
			aQ(n);
			return n;
		}
		
		
		/// <summary>
		/// Inserts a link at the end of the list.
		/// </summary>
		internal void aQ(Foz n)
		{
			firstDummy.pH((Foz) null, n);
		}
		
		
		/// <summary>
		/// Inserts the links of the supplied list at the first side.
		/// </summary>
		internal void am(Fox fi)
		{
			Foz first = lastDummy.E((Foz) null).E(lastDummy);
			lastDummy.E((Foz) null).pU(first, fi);
		}
		
		/// <summary>
		/// Inserts the links of the supplied list at the last side.
		/// </summary>
		internal void at(Fox fi)
		{
			firstDummy.pU((Foz) null, fi);
		}
		
		
		/// <summary>
		/// Reverses the supplied list and inserts it at the first side.
		/// </summary>
		internal void aQ(Fox fi)
		{
			// The supplied list is reversed and then emptied by the insert, so it cannot be used
			// afterwards.
			fi.sF();
			this.am(fi);
		}


		/// <summary>
		/// Reverses the supplied list and inserts it at the last side.
		/// </summary>
		internal void ap(Fox fi)
		{
			fi.sF();
			at(fi);
		}
		
		/// <summary>
		/// Removes the supplied element.
		/// </summary>
		internal void ap(FoL o)
		{
			Bs it = this.ss();
			while (it.c)
			{
				if (it.d() == o)
				{
					it.c();
					return;
				}
			}
		}

		
		/// <summary>
		/// Returns the left-most link.
		/// </summary>
		internal Foz sW()
		{
			 return firstDummy.E((Foz) null);
		}

		/// <summary>
		/// Returns the right-most link.
		/// </summary>
		internal Foz sI()
		{
			 return lastDummy.E((Foz) null);
		}

		/// <summary>
		/// Returns the first dummy link.
		/// </summary>
		internal Foz sh()
		{
			return firstDummy;
		}
		
		/// <summary>
		/// Returns the second dummy link.
		/// </summary>
		internal Foz sx()
		{
			return lastDummy;
		}
		
		/// <summary>
		/// Returns the left-most element.
		/// </summary>
		internal FoL sm()
		{
			return firstDummy.E((Foz) null).E();
		}

		
		/// <summary>
		/// Returns the right-most element.
		/// </summary>
		internal FoL sa()
		{
			return lastDummy.E((Foz) null).E();
		}
		
		/// <summary>
		/// Returns the second element from the first side.
		/// </summary>
		internal FoL sK()
		{
			Foz twofirst = firstDummy.E((Foz) null);
			if (twofirst != null)
				twofirst = twofirst.E(firstDummy);
			
			// If the list has fewer than two links, this returns a sentinel or its null element
			// rather than throwing.
			return twofirst.E();
		}
		
		
		/// <summary>
		/// Returns the second link from the first side.
		/// </summary>
		internal Foz sD()
		{		 
			Foz twofirst = firstDummy.E((Foz) null);

			if (twofirst != null)
				twofirst = twofirst.E(firstDummy);
			
			return twofirst;
		}
		
		/// <summary>
		/// Returns the second element from the last side.
		/// </summary>
		internal FoL sQ()
		{
			Foz twolast = lastDummy.E((Foz) null).E(lastDummy);
			
			if (twolast != null)
				return twolast.E();
			
			return null;
		}
		
		/// <summary>
		/// Returns the second link from the last side.
		/// </summary>
		internal Foz sg()
		{	
			Foz twolast = lastDummy.E((Foz) null).E(lastDummy);
			
			if (twolast != null)
				return twolast;
			
			return null;
		}
		
		/// <summary>
		/// Connects the supplied link to the link at the last side.
		/// </summary>
		internal void at(Foz o)
		{
			lastDummy.E((Foz) null).pU(lastDummy, o);
		}
		
		
		/// <summary>
		/// Connects the supplied link to the link at the first side.
		/// </summary>
		internal void ap(Foz o)
		{
			firstDummy.E((Foz) null).pU(firstDummy, o);
		}		
		
		/// <summary>
		/// Returns the element at the opposite end of the supplied element.
		/// </summary>
		internal FoL aQ(FoL o)
		{
			if (!r())
			{
				// Only the two end elements are accepted. For a list of one element, the element
				// itself is returned.
				if (firstDummy.E((Foz) null).E() == o)
					return lastDummy.E((Foz) null).E();
				
				if (lastDummy.E((Foz) null).E() == o)
					return firstDummy.E((Foz) null).E();

				throw new System.Exception(nn.r(new System.String[] {
				                                                   	"Element ",
				                                                   	nc.g<object>(o, '˞', 691),
				                                                   	" is not at one of the ends of the list ",
				                                                   	nc.g<object>(this, 'ʋ', 742),
				                                                   	"!"
				                                                   }, 744, 677));
			}
			throw new System.Exception("Cannot search for the opposite element if list is empty!");
		}


		/// <summary>
		/// Tests, if the ends of the list hold different elements.
		/// </summary>
		internal bool sB()
		{
			// A single element, which sits at both ends, gives false, and so does an empty list.
			return !r() && firstDummy.E((Foz) null).E() != lastDummy.E((Foz) null).E();
		}

		/// <summary>
		/// Creates a string containing all links.
		/// </summary>
		public override string ToString()
		{
			string fibString; // string to be returned

			fibString = "[";

			Bs it = this.ss();
			while (it.c)
			{
				if (cK.Q<string, string>(fibString, "[", 579, 'ɔ'))
					fibString = FnW.k<string, string>(fibString, ", ", 'ò', 180);

				fibString = DR.duM.Q<string, string, string, string>(fibString, "(", nc.g<object>(it.d(), 'ů', 258), ")", 498, 461);
			}

			return fibString + "]";
		}
		
		
		
		private sealed class LinkIterator : Bs 
		{
			internal Foz previous;
			internal Foz current;
			private readonly Fox list;
		
			public LinkIterator(Fox owner) 
			{
				list = owner;
				previous = null;
				// The iterator starts on the first sentinel, and each step moves away from the
				// link it came from.
				current = list.firstDummy;
			}

			
			public bool HasNext
			{
				get
				{
					// Stops before the last sentinel, so the sentinels themselves are never
					// returned.
					return current.E(previous) != list.lastDummy;
				}
			}
			
			public object d() 
			{
				Foz before = current;
				current = current.E(previous);
				previous = before;
			     
				return current.E();
			}
		
			public void c() 
			{
				Foz before = previous;
				// Steps back one link and unlinks the link that was returned last.
				previous = previous.E(current);
				current = before;
				current.E(previous).J();
			}
		}
	}
}
