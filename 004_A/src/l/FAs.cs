/*
 * Base for keyed stores with a setter and getter pair for objects, bools, doubles and ints. Every
 * setter ignores its input, and every getter returns null, false or 0 until a subclass overrides
 * it. The static f returns a Type from a table-driven state loop.
 */
namespace l
{

	public abstract class FAs:uc
	{
		public virtual void S(object key, object value)
		{
		}

		public virtual object U(object key)
		{
			return null;
		}

		public virtual void o(object key, bool value)
		{
		}

		public virtual bool r(object key)
		{
			return false;
		}

		public virtual void T(object key, double value)
		{
		}

		public virtual double n(object key)
		{
			return 0;
		}

		public virtual void G(object key, int value)
		{
		}

		public virtual int V(object key)
		{
			return 0;
		}

		protected FAs()
		{
		}

		internal static System.Type f<T>(T elementType, char first, char second) where T : System.Type
		{
			System.Type result = null;
			int[] words = pg.WF.Wf;
			byte[] start = vJ.EZ.EF.YW;
			byte[] keyed = Fvl.WL;
			int[] next = FcO.I;
			byte[] jump = Feb.WV;
			int round = 0;
			int state = start[289] - 101;
			// State values come from entries of shared tables. The loop exits only in state 10 and
			// returns the array type of elementType or typeof(cJ.rF), whichever of states 8 and 6
			// ran last, or null if neither ran.
			while (true)
			{
				switch (state)
				{
					case 1:
						state = jump[491];
						break;

					case 2:
						round++;
						state = next[143] - 25329;
						break;

					case 3:
					case 5:
						state = next[143] - 25329;
						break;

					case 4:
						state = ((first ^ second) - 94 ^ round) == 0 ? keyed[114] : 6;
						break;

					case 6:
						result = typeof(cJ.rF);
						state = 2;
						break;

					case 8:
						result = elementType.MakeArrayType();
						state = 2;
						break;

					case 9:
						round = 0;
						state = start[289] - 101;
						break;

					case 10:
						return result;

					default:
						state = words[51] - 36462;
						break;
				}
			}
		}
	}
}
