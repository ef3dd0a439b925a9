/*
 * Two parallel typed lists built on Ft, one holding uA elements and one holding Fz elements, each
 * casting the base's untyped results to its element type. Each list hands out a nested cursor, and
 * its copy constructor builds the copy from such a cursor over the source.
 */
using System.Collections;
using System.Collections.Generic;



namespace Lists
{
public class NodeList : Ft, System.Collections.Generic.IEnumerable<uA>
{
public NodeList()
		{
		}

public NodeList(uY a) : base(a)
		{
		}

public NodeList(uY a, Fs h) : base(a, h)
		{
		}

public NodeList(up a) : base(a)
		{
		}

/// <summary>
/// Passes each element to P in index order; an empty array adds nothing.
/// </summary>
public NodeList(uA[] a)
		{
			for (int h = 0; h < a.Length; h++)
			{
				this.P(a[h]);
			}
		}

public NodeList(uA a)
		{
			this.P(a);
		}

/// <summary>
/// Chains to the uY constructor with a fresh cursor over the source list.
/// </summary>
public NodeList(NodeList a) : this(a.CreateCursor())
		{
		}

/// <summary>
/// Virtual, so the copy constructor gets whatever cursor the source list's type returns.
/// </summary>
public virtual uY CreateCursor()
		{
			return new NodeList.NodeCursor(this);
		}

public virtual uA First()
		{
			return (uA) this.M;
		}

public virtual uA Last()
		{
			return (uA) ((Ft) this).Q;
		}

public virtual uA TakeLast()
		{
			return (uA) ((Ft) this).Q();
		}

public virtual uA[] ToArray()
		{
			// The array given to M is sized from l before the call, then cast back to uA[].
			return (uA[]) this.M(new uA[this.l]);
		}

public System.Collections.Generic.IEnumerator<uA> GetEnumerator()
		{
			// Wraps x() in ub.hT so foreach yields uA values.
			return new ub.hT<uA>(this.x());
		}
	
			internal sealed class NodeCursor : Ft.TV, uY
			{
			public uA Node
			{
				get
				{
					return (uA) this.C;
				}
			}
			
			/// <summary>
			/// Calls D, then calls o only if l is false afterwards.
			/// </summary>
			public void StepForward()
			{
				this.D();
				if (!this.l)
				{
					this.o();
				}
			}

			/// <summary>
			/// Calls S, then calls T only if l is false afterwards.
			/// </summary>
			public void StepBackward()
			{
				this.S();
				if (!this.l)
				{
					this.T();
				}
			}
			internal NodeCursor(NodeList a) : base(a)
			{
				this.J = a;
			}
		}
}

public class EdgeList : Ft, System.Collections.Generic.IEnumerable<Fz>
{
public EdgeList()
		{
		}

public EdgeList(Fz[] a)
		{
			for (int d = 0; d < a.Length; d++)
			{
				this.P(a[d]);
			}
		}

public EdgeList(uF a) : base(a)
		{
		}

public EdgeList(uF a, Fs d) : base(a, d)
		{
		}

public EdgeList(up a) : base(a)
		{
		}

public EdgeList(Fz a)
		{
			this.P(a);
		}

public EdgeList(EdgeList a) : this(a.CreateCursor())
		{
		}

public virtual uF CreateCursor()
		{
			return new EdgeList.EdgeCursor(this);
		}

public virtual Fz First()
		{
			return (Fz) this.M;
		}

public virtual Fz Last()
		{
			return (Fz) ((Ft) this).Q;
		}

public virtual Fz TakeLast()
		{
			return (Fz) ((Ft) this).Q();
		}

public virtual Fz[] ToArray()
		{
			return (Fz[]) this.M(new Fz[this.l]);
		}

public System.Collections.Generic.IEnumerator<Fz> GetEnumerator()
		{
			return new ub.hT<Fz>(this.x());
		}
	
			/// <summary>
			/// Plain l here is assigned the list in the constructor, so the flag is read through a
			/// cast to Ft.TV.
			/// </summary>
			internal sealed class EdgeCursor : Ft.TV, uF
			{
			public Fz Edge
			{
				get
				{
					return (Fz) this.C;
				}
			}
			
			public void StepForward()
			{
				this.D();
				if (!((Ft.TV) this).l)
				{
					this.o();
				}
			}

			public void StepBackward()
			{
				this.S();
				if (!((Ft.TV) this).l)
				{
					this.T();
				}
			}
			internal EdgeCursor(EdgeList a) : base(a)
			{
				this.l = a;
			}
		}
}
}
