namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;


	/// <summary>
	/// An element of the doubly linked sequence is called link.
	/// 
	/// An object of this class is an element of the doubly linked sequence
	/// <see cref="Fox"/>. It contains an element and two neighbors.
	/// </summary>
	internal sealed class Foz
	{
		/// <summary>
		/// Reference to the side.
		/// </summary>
		internal Foz k;

		/// <summary>
		/// Reference to the other side.
		/// </summary>
		internal Foz w;
		
		/// <summary>
		/// Reference to the one and only element. Can be null
		/// </summary>
		internal FoL cim;

		
		/// <summary>
		/// Creates a new instance of <see cref="Foz"/>.
		/// </summary>
		internal Foz(FoL element, Foz before, Foz after)
		{
			cim = element;
			k = before;
			w = after;
		}
		
		/// <summary>
		/// Returns the element stored in this link.
		/// </summary>
		internal FoL E()
		{
			return cim;
		}
		
		/// <summary>
		/// Returns other side of this link compared to one side.
		/// </summary>
		internal Foz E(Foz link)
		{
			// A link has no fixed direction. The neighbour returned is whichever one is not the
			// supplied link.
			if (link == k)
				return w;
			
			if (link == w)
				return k;
			
			// Throws if the supplied link is not a neighbour, so a corrupted chain is noticed at
			// once.
			throw new System.Exception ("Link not known!");
		}
		

		/// <summary>
		/// Returns one side of this link.
		/// </summary>
		internal Foz aW(int side)
		{
			if (side == 0)
				return k;
			
			return w;
		}
		
		/// <summary>
		/// Sets the supplied link.
		/// </summary>
		internal void pH(int side, Foz link)
		{
			if (side == 0)
				k = link;
			else
				w = link;
		}
		

		/// <summary>
		/// Replaces the supplied catch link with the supplied link.
		/// </summary>
		internal void pU(Foz @catch, Foz link)
		{
			if (@catch == k)
				k = link;
			else if (@catch == w)
				w = link;
			else
				throw new System.Exception ("Link not known!");
		}
		
		
		/// <summary>
		/// Indicates the side of this link of the supplied link.
		/// </summary>
		internal int aW(Foz link)
		{
			if (link == k)
				return 0;
			
			if (link == w)
				return 1;
				
			throw new System.Exception ("Element not adjacent to this element!");
		}
		
		/// <summary>
		/// Removes both sides. The sides are connected after the removal.
		/// </summary>
		internal Foz J()
		{
			if (k != null)
			{
				// Joins the two neighbours to each other, then clears this link's pointers, so the
				// link can be inserted again.
				k.pU(this, w);
			}
			if (w != null)
			{
				w.pU(this, k);
			}
			
			k = null;
			w = null;
			
			return this;
		}
		
		/// <summary>
		/// Inserts a link on the side opposite to the supplied link.
		/// </summary>
		internal void pH(Foz link, Foz alink)
		{
			if (link == k)
			{
				// The new link goes between this link and the neighbour that is not the supplied
				// link. Both neighbours must be non-null.
				w.pU(this, alink);
				alink.pH(1, w);
				w = alink;
				alink.pH(0, this);
			}
			else if (link == w)
			{
				k.pU(this, alink);
				alink.pH(0, k);
				k = alink;
				alink.pH(1, this);
			}
			else
				throw new System.Exception ("Link not known!");
		}
		
		/// <summary>
		/// Inserts a whole doubly linked list on the side opposite to the
		/// supplied link.
		/// </summary>
		internal void pU(Foz @catch, Fox l)
		{
			if (!l.r())
			{
				if (@catch == k)
				{
					// Splices the whole list in and then clears it with Y, so the source ends up
					// empty and its links belong to this chain.
					w.pU(this, l.sI());
					l.at(w);
					w = l.sW();
					l.ap(this);
				}
				else if (@catch == w)
				{
					k.pU(this, l.sI());
					l.at(k);
					k = l.sW();
					l.ap(this);
				}
				else
					throw new System.Exception ("Link not known!");
				
				l.Y();
			}
		}
		
		
		/// <summary>
		/// Inserts a supplied link at supplied side.
		/// </summary>
		internal Foz pU(int side, Foz c)
		{
			Foz link = this.aW(side);
			
			// Example: with side 0, c sits between the old side-0 neighbour and this link.
			c.pH(side, link);
			c.pH(side ^ 1, this);

			link.pU(this, c);

			pH(side, c);
			
			return c;
		}


		/// <summary>
		/// Inserts an element at supplied side.
		/// </summary>
		internal Foz pU(int side, FoL o)
		{
			return this.pU(side, new Foz(o, null, null));
		}
	}
}
