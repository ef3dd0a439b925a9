/*
 * Base holding an item list y with its S and bwn companions, exposed through accessor pairs, plus
 * an abstract jP step and an empty II hook. jV replaces the list's contents rather than the list
 * itself, so the instance built in the constructor stays in place.
 */
namespace i
{
	internal abstract class LBe : LBD
	{
		protected BN y;

		protected LBF S;

		protected LBx bwn;

		public LBe ()
		{
			y = new BM();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual BN e ()
		{
			return Bh.K(y);
		}

		public virtual void jV (BN items)
		{
			y.Clear();
			y.h(items);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual LBF c ()
		{
			return S;
		}

		public virtual void jk (LBF value)
		{
			S = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual LBx d ()
		{
			return bwn;
		}

		public virtual void jM (LBx value)
		{
			bwn = value;
		}

		public virtual void II ()
		{
		}

		public abstract void jP (LNg context);

		/// <summary>
		/// Returns either the character at index in source or fallback. Source must be a string, or
		/// the cast throws. The choice is made by a state loop whose jumps come from integer tables
		/// read on entry, and case 4 is the only exit.
		/// </summary>
		internal static char B<T0> (T0 source, int index, int key, char fallback) where T0 : class
		{
			char result = default(char);
			int round = 0;
			int[] stateTable = TQ.mZ.jh;
			int[] branchTable = Iw.pk.jU;
			byte[] offsetTable = LOT.Ny;
			int state = 10;
			while (true)
			{
				switch (state)
				{
					case 10:
						round = 0;
						state = branchTable[164] - 46577;
						break;
					case 0:
						round++;
						int total = 1728;
						int shift = 167;
						// 864 < 1728/2 - 167 is always false, so case 0 always takes the second
						// jump.
						if (864 < total / 2 - shift)
						{
							state = offsetTable[14] - 138;
						}
						else
						{
							state = offsetTable[31] - 184;
						}
						break;
					case 1:
						result = fallback;
						state = 0;
						break;
					case 2:
					case 7:
						state = 6;
						break;
					case 3:
					case 6:
						if (((fallback ^ key) - 125 ^ round) == 0)
						{
							state = branchTable[327] - 49927;
						}
						else
						{
							state = 1;
						}
						break;
					case 4:
						return result;
					case 9:
						result = ((string) (object) source)[index];
						state = 0;
						break;
					default:
						state = stateTable[71] - 3988;
						break;
				}
			}
		}
	}
}
