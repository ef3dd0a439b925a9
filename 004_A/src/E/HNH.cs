/*
 * Runs a visitor over the tree's nodes through the walker, either to collect edges from Pd into J
 * or to test each node with Pd.Q. For each node where iw() is false, the visitor calls
 * node.Jc(graph) first, works on the graph, then calls node.a(graph), so those two calls bracket
 * the per-node step. The static entry points j and p each build a fresh instance, run it, then
 * call i.
 */
namespace E
{
	using System;
	using Algorithms = zaldaNia.jalsaTro.Algorithms;

	internal sealed partial class HNH
	{

		private Algorithms.Graph graph;
		private Had tree;
		private HNW walker;
		private int mode;

		/// <summary>
		/// Creates a new instance of <see cref="HNH"/>.
		/// </summary>
		public HNH( Algorithms.Graph graph, Had tree )
		{
			this.graph = graph;
			this.tree = tree;
			walker = new HNW( this.graph, this.tree );
			this.J = new SW();
		}

		private void Compute()
		{
			mode = 0;
			Connect();
		}

		private void Connect()
		{
			// J is cleared here, so each run holds only the edges found during that run.
			this.J.Clear();
			this.walker.lp();
			this.walker.lO();
			Traverse();
			this.walker.lH();
		}

		private void Traverse()
		{
			this.walker.ll();
			HaX.D( new HNH.pRp( this ), this.walker );
			this.walker.lG();
		}

		private bool Check()
		{
			walker.lp();
			walker.lO();
			walker.ll();
			HNH.CheckVisitor visitor = new HNH.CheckVisitor( this );
			HaX.D( visitor, walker );
			walker.lG();
			walker.lH();
			return visitor.passed;
		}

		public void i()
		{
			walker.Q();
		}

		public SW g()
		{
			return this.J;
		}

		public static SW j( Algorithms.Graph graph, Had tree )
		{
			HNH instance = new HNH( graph, tree );
			instance.Compute();
			instance.i();
			return instance.g();
		}

		public static bool p( Algorithms.Graph graph, Had tree )
		{
			HNH instance = new HNH( graph, tree );
			bool result = instance.Check();
			instance.i();
			return result;
		}

		private sealed partial class pRp : HaI
		{
			internal HNN node;

			private readonly HNH owner;


			public void JF( Hav item )
			{
				node = ( HNN )item;
				if ( node.iw() )
				{
					return;
				}

				node.Jc( owner.graph );
				// mode picks the Pd call: 0 uses Pd.f, 1 uses Pd.B, and any other value throws.
				switch ( owner.mode )
				{
					case 0:
						{
							M = Pd.f( owner.graph );
							break;
						}
					case 1:
						{
							M = Pd.B( owner.graph );
							break;
						}
					default:
						{
							throw new Exception( "Bad connection mode!" );
						}
				}
				// Each edge Pd returns is added to J and also to this node's own list, so the
				// node.a(graph) call below handles it too.
				for ( SH cursor = M.u(); cursor.m; cursor.J() )
				{
					owner.J.Add( cursor.s );
					node.Jc( cursor.s );
				}
				node.a( owner.graph );
			}

			internal pRp( HNH owner )
			{
				this.owner = owner;
			}
		}

		private sealed class CheckVisitor : HaI
		{
			internal HNN node;
			private readonly HNH owner;
			internal bool passed = true;

			public void JF( Hav item )
			{
				node = ( HNN )item;
				if ( node.iw() )
				{
					return;
				}

				node.Jc( owner.graph );
				// passed only ever flips to false and the walk goes on, so one failing node makes
				// the whole check fail.
				if ( !Pd.Q( owner.graph ) )
				{
					passed = false;
				}
				node.a( owner.graph );
			}

			internal CheckVisitor( HNH owner )
			{
				this.owner = owner;
			}
		}
	}
}
