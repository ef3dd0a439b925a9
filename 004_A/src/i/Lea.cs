/*
 * A tree ordering that iterates the NF array i in index order once i is set, and falls back to the
 * base root ordering while it is null; removal through its cursor does nothing.
 */
namespace i
{
	internal sealed class Lea : Lee
	{
		internal NF[] i;

		public Lea()
		{
			i = null;
		}

		protected override void IR()
		{
		}

		internal override BB Ic()
		{
			if (i == null)
			{
				return base.Ic();
			}
			return new ArrayCursor(this);
		}

		private sealed class ArrayCursor : BB
		{
			internal int index;

			private readonly Lea owner;

			public ArrayCursor(Lea ordering)
			{
				owner = ordering;
				index = 0;
			}

			public bool l
			{
				get
				{
					return index < owner.i.Length;
				}
			}

			public object u()
			{
				index++;
				return owner.i[index - 1];
			}

			public void I()
			{
			}
		}

	}
}
