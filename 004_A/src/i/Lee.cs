/*
 * FP wraps tree.z() and Ic wraps E.xm() as BB cursors whose l reports cursor.D. Each u() reads the
 * current item, Y or O, before calling Ph(). Removal through either cursor throws
 * NotSupportedException.
 */
namespace i
{
	internal class Lee : Lxz
	{

		internal Lee()
		{
		}

		internal Lee(zaldaNia.jalsaTro.Algorithms.Graph graph)
			: base(graph)
		{
		}

		protected override void IR()
		{
		}

		internal override BB FP(NF tree)
		{
			return new ChildCursor(tree);
		}

		internal override BB Ic()
		{
			return new RootCursor(this);
		}

		private sealed class ChildCursor : BB
		{
			internal NL cursor;

			private readonly NF tree;

			public ChildCursor(NF node)
			{
				tree = node;
				cursor = node.z();
			}

			public bool l
			{
				get
				{
					return cursor.D;
				}
			}

			/// <summary>
			/// Reading Y before Ph() keeps the first item from being skipped.
			/// </summary>
			public object u()
			{
				Lz item = cursor.Y;
				cursor.Ph();
				return item;
			}

			public void I()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

		private sealed class RootCursor : BB
		{
			internal NM cursor;

			private readonly Lee owner;

			public RootCursor(Lee ordering)
			{
				owner = ordering;
				cursor = owner.E.xm();
			}

			public bool l
			{
				get
				{
					return cursor.D;
				}
			}

			public object u()
			{
				NF item = cursor.O;
				cursor.Ph();
				return item;
			}

			public void I()
			{
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}

	}
}
