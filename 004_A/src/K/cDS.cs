namespace k
{
	/// <summary> This class models an edge between two local nodes.</summary>
	partial class cDS
	{
		private cDD cbd;
		private cDD n;
		private bool X;

		private int cbe;

		/// <summary> Initializes a new Class instance that represents the given edge.</summary>
		/// <param name="aside">the node at the one side</param>
		/// <param name="bside">the node at the other side</param>
		/// <param name="pc">the represented edge</param>
		internal cDS(cDD aside, cDD bside, MU pc)
		{
			// Q holds the represented edges. With this constructor it is never null, so AI() is
			// false.
			this.Q = null;
			Q = new Mc();
			Q.Add(pc);
			cbd = aside;
			n = bside;
			cbe = 1;
		}

		/// <summary> Initializes a new Class instance</summary>
		/// <param name="aside">the node at the one side</param>
		/// <param name="bside">the node at the other side</param>
		internal cDS(cDD aside, cDD bside)
		{
			// Q stays null here, so AI() is true and P() returns 0. EE(MU) and G() need the first
			// constructor.
			this.Q = null;
			cbd = aside;
			n = bside;
			cbe = 1;
		}

		/// <summary>Method to print the contents of the class</summary>
        public override string ToString()
		{
			string edgeAsString = cbd.AT() + "->" + n.AT();
			// cbe is 1 from construction and J() only negates it, so it is always 1 or -1.
			if (cbe < 0)
			{
				edgeAsString = "-" + edgeAsString;
			}
			if (AI())
			{
				edgeAsString = edgeAsString + "*";
			}
			if (!(w()))
			{
				edgeAsString += " (ne)";
			}
			
			return edgeAsString;
		}

		/// <summary>Method for retrieving the set of edges represented by this edge</summary>
		internal virtual Mc D()
		{
			return Q;
		}

		/// <summary>Returns whether this edge represents no edges.</summary>
		internal virtual bool AI()
		{
			return this.Q == null;
		}

		/// <summary>Returns whether this edge represents edges and has not been marked.</summary>
		internal virtual bool Ap()
		{
			return ((this.Q != null) && (!(this.X)));
		}

		/// <summary>Method to return the opposite node of the given one</summary>
		/// <returns>  this' node that isn't node</returns>
		internal virtual cDD EE(cDD node)
		{
			// A rejected source is replaced lazily by its AL() node and stored. Only the source
			// side is resolved this way, and n is compared as stored.
			if (cbd.Ad())
			{
				cbd = cbd.AL();
			}

			if (cbd == node)
			{
				return n;
			}
			else if (n == node)
			{
				return cbd;
			}
			else
			{
				// Thrown when node is neither end after the source has been resolved.
				throw new System.Exception("The edge " + this + " is not connected to the node " + node + "!");
			}
		}

		/// <summary>Replaces the source node by the specified one</summary>
		/// <param name="node">to replace the current 'source' node var.</param>
		internal virtual void m(cDD node)
		{
			cbd = node;
		}

		/// <summary> Method to return the source node; a rejected node is replaced by its associated node.</summary>
		/// <returns> a source node</returns>
		internal virtual cDD R()
		{
			if (cbd.Ad())
			{
				cbd = cbd.AL();
			}
			return cbd;
		}

		/// <summary>Method to return the end node</summary>
		/// <returns>an end node</returns>
		internal virtual cDD V()
		{
			return n;
		}

		/// <summary>Method to flip the state of the edge</summary>
		internal virtual void J()
		{
			cbe *= -1;
		}

		/// <summary>Method to return the state of the edge aka the sign of the orientation</summary>
		internal virtual int l()
		{
			return cbe;
		}

		/// <summary>Method to add an edge to the list of represented edges</summary>
		/// <param name="edge">the edge to add</param>
		internal virtual void EE(MU edge)
		{
			Q.Add(edge);
		}

		/// <summary>Method to return the number of represented edges</summary>
		internal virtual int P()
		{
			if (Q == null)
			{
				return 0;
			}
			else
			{
				return Q.X;
			}
		}

		/// <summary>Method for retrieving one of the represented edges</summary>
		internal virtual MU G()
		{
			return (MU) Q.M;
		}

		/// <summary>Method to mark this edge</summary>
		internal virtual void H()
		{
			this.X = true;
		}

		/// <summary>Method to say whether or not this edge is marked</summary>
		internal virtual bool w()
		{
			return this.X;
		}

		/// <summary>Method to return the number of transverse sequences this edge belongs to</summary>
        /// <returns>  resp. 1</returns>
		internal virtual int AY()
		{
			// cDG overrides this with its multiplicity K.
			return 1;
		}
	}
}
