namespace d
{
	using System;

	using IR = zaldaNia.jalsaTro.Algorithms.IR;
	using Rh = zaldaNia.jalsaTro.Algorithms.Rh;
	using RQ = zaldaNia.jalsaTro.Algorithms.RQ;
	using RN = zaldaNia.jalsaTro.Algorithms.RN;
	using RX = zaldaNia.jalsaTro.Algorithms.RX;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// This SubgraphTraversalStrategy does not sort the order of the traversal. Instead,
	/// it takes the order given by the graph's node cursor or the node's edge cursor.
	/// 
	/// This SubgraphTraversalStrategy does the traversal significantly faster,
	/// because it uses only up to two cursors.
	/// </summary>
	internal class mEQ : mEW
	{

		/// <summary>
		/// empty constructor to initialize the graph later </summary>
		/// <seealso cref="mEW.U"/>
		internal mEQ()
		{
		}

		/// <summary>
		/// alternative constructor; init's the instance at once.
		/// </summary>
		/// <param name="g"> on this graph the traversal should be made  </param>
		internal mEQ(zaldaNia.jalsaTro.Algorithms.Graph g) : base(g)
		{
		}

		/// <summary>
		/// No ordering state is needed, because traversal follows the graph's own cursor order.
		/// </summary>
		protected override void Cf()
		{
		}

		internal override IR Ho(RX node)
		{
			return new mEQ.EdgeIterator(node);
		}

		internal override IR CE()
		{
			return new mEQ.NodeIterator(this);
		}

		private sealed class EdgeIterator : IR
		{
			internal Rh cursor;

			private readonly RX node;

			public EdgeIterator(RX node)
			{
				this.node = node;
				// Uses the node's own edge cursor, so edges come in the graph's order.
				cursor = node.qT();
			}

			public bool F
			{
				get
				{
					return cursor.D;
				}
			}

			public object J()
			{
				RN result = cursor.B;
				// Reads the current item and then advances, so J() returns each item once.
				cursor.k();
				return result;
			}

			public void o()
			{
				// Removing is not supported; this iterator only reads.
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

		private sealed class NodeIterator : IR
		{
			internal RQ cursor;
			private readonly mEQ owner;

			public NodeIterator(mEQ owner)
			{
				this.owner = owner;
				// The node cursor is created from the graph in R, so U must have been called
				// before CE().
				cursor = this.owner.R.oA();
			}

			public bool F
			{
				get
				{
					return cursor.D;
				}
			}

			public object J()
			{
				RX result = cursor.u;
				cursor.k();
				return result;
			}

			public void o()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
