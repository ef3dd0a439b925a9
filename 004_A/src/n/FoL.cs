namespace n
{
	using System;
	
	using zaldaNia.jalsaTro.Algorithms;
	

	/// <summary>
	/// An edge of the bigraph.
	/// </summary>
	internal class FoL
	{
		private Fo edges;
		private FoD first;					/* side of edge left/top  */
		private FoD second;					/* side of edge right/bottom */
		private bool pseudo;				/* is pseudo element  */
		/// <summary>
		/// Starts at 1 and switches between 1 and -1 through MO.
		/// </summary>
		private int orientation = 1;

		/// <summary>
		/// Creates an edge between two elements that represents the supplied edge.
		/// </summary>
		internal FoL(FoD left, FoD right, Fz e)
		{
			edges = null;
			edges = new Fo();
			// A normal edge starts with exactly one represented edge; further edges can be added
			// with @as.
			edges.Add(e);
			first = left;
			second = right;
		}


		/// <summary>
		/// Creates an edge between two elements that represents no edge.
		/// </summary>
		internal FoL(FoD left, FoD right)
		{
			// With no edge list this counts as a shortcut, and pa returns true.
			edges = null;
			first = left;
			second = right;
		}


		/// <summary>
		/// Overrides the default toString method.
		/// </summary>
		public override string ToString()
		{
			string label = Ra.P<string, string, string>(first.pl(), "->", second.pl(), 643, 691);
			if (orientation < 0)
				label = FnW.k<string, string>("-", label, 'ʑ', 727);
			
			if (pa())
				label = FnW.k<string, string>(label, "*", 'Ƈ', 449);

			if (!MQ())
				label = label + " (ne)";

			return label;
		}

		/// <summary>
		/// Returns list of one element. Returns <i>null</i> if edge is a shortcut.
		/// </summary>
		internal virtual Fo O()
		{
			return edges;
		}


		/// <summary>
		/// Indicates, if this edge is a shortcut.
		/// </summary>
		internal virtual bool pa()
		{
			return edges == null;
		}


		/// <summary>
		/// Indicates, if this edge is a real, non-pseudo edge.
		/// </summary>
		internal virtual bool pk()
		{
			return (edges != null) && !pseudo;
		}


		/// <summary>
		/// Returns the opposite element of the supplied element.
		/// </summary>
		internal virtual FoD @as(FoD at)
		{
			// If the first element is an inactive face, the reference is replaced by the face's
			// start node before comparing.
			if (first.pI())
				first = first.pn();
			
			if (first == at)
				return second;

			if (second == at)
				return first;

			string[] labels = new System.String[5];
			labels[0] = "The edge ";
			labels[1] = nc.g<object>(this, 'ș', 628);
			labels[2] = " is not connected to the node ";
			labels[3] = nc.g<object>(at, 'Ȟ', 627);
			labels[4] = "!";
			throw new System.Exception(string.Concat(labels));
		}


		/// <summary>
		/// Sets the first element of this edge.
		/// </summary>
		internal virtual void O(FoD at)
		{
			first = at;
		}


		/// <summary>
		/// Returns the first element of this edge.
		/// </summary>
		internal virtual FoD E()
		{
			if (first.pI())
				first = first.pn();
			
			return first;
		}


		/// <summary>
		/// Returns the second element of this edge.
		/// </summary>
		internal virtual FoD L()
		{
			return second;
		}


		/// <summary>
		/// Reverses the orientation of edge.
		/// </summary>
		internal virtual void MO()
		{
			orientation *= -1;
		}


		/// <summary>
		/// Returns the orientation of the edge: 1 or -1.
		/// </summary>
		internal virtual int MM()
		{
			return orientation;
		}
		
		/// <summary>
		/// Adds a edge to the list.
		/// </summary>
		internal virtual void @as(Fz e)
		{
			// Throws on a shortcut edge, because shortcut edges have no list.
			edges.Add(e);
		}


		/// <summary>
		/// Returns the current number of edges in this edge.
		/// </summary>
		internal virtual int Mx()
		{
			// Shortcuts count as holding zero edges.
			if (edges == null) return 0;
			return edges.D;
		}
	

		/// <summary>
		/// Returns the first edge that this edge represents.
		/// </summary>
		internal virtual Fz Mg()
		{
			// Throws on a shortcut, because edges is null there.
			return (Fz) edges.c;
		}


		/// <summary>
		/// Marks this edge as pseudo edge.
		/// </summary>
		internal virtual void Mn()
		{
			pseudo = true;
		}

		/// <summary>
		/// Checks if edge is pseudo.
		/// </summary>
		internal virtual bool MQ()
		{
			return pseudo;
		}

		/// <summary>
		/// Returns the number of edges represented by this object. Since it is
		/// a normal edge, returns 1.
		/// </summary>
		internal virtual int pR()
		{
			return 1;
		}
	}
}
