using zaldaNia.jalsaTro.Algorithms;

namespace k
{

	/// <summary>View that iterates the nodes of the graph and the edges of a node.</summary>
	class cDy : cDV
	{
		/// <summary> Dummy constructor</summary>
		internal cDy()
		{
		}
	
		/// <summary> Basic constructor extended by graph assignment.</summary>
		/// <param name="graph">the graph to iterate</param>
		internal cDy(Graph graph) : base(graph)
		{
		}
	
		/// <summary>
		/// Nothing to prepare for this view.
		/// </summary>
		protected override void AE()
		{
		}

		/// <summary>
		/// Walks the node's edges through its own cursor. A() returns the current edge before
		/// advancing.
		/// </summary>
		internal override Tk EA(Mi cptp)
		{
			return new LeK(cptp);
		}

		internal override Tk As()
		{
			// Needs A, which the parameterless constructor leaves unset, so J(graph) must come
			// first.
			return new LeM(this);
		}

		private sealed class LeK : Tk
		{
			internal Mw cursor;
			private readonly Mi node;

			public LeK(Mi cptp)
			{
				this.node = cptp;
				this.cursor = cptp.oJ();
			}

			public bool HasNext
			{
				get
				{
					return cursor.o;
				}

			}

			public object A()
			{
				MU cur = cursor.j;
				cursor.s();
				return cur;
			}

			public void C()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

		private sealed class LeM : Tk
		{
			internal Mr cursor;
			private readonly cDy owner;

			public LeM(cDy s)
			{
				this.owner = s;
				cursor = owner.A.Rs();
			}

			public bool HasNext
			{
				get
				{
					return cursor.o;
				}

			}

			public object A()
			{
				Mi cur_node = cursor.A;
				cursor.s();
				return cur_node;
			}

			public void C()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
