/*
 * Builds a force by handing off to a list of sub-handlers that gN chooses per node. bb runs each
 * handler into one reused accumulator, passes each result to the caller's force through vw, and
 * returns that same force object. A static helper h, driven by its key arguments, can set an
 * element of an array target at the given index.
 */
namespace E
{
	using System;
	abstract class AjA : AAk
	{
		/// <summary>
		/// One accumulator is created per instance and reused for every handler call; gk is called
		/// on it before each use.
		/// </summary>
		private AAM accumulator;
		protected abstract jI gN(AAI p0, AAh p1);
		public virtual AAo bb(AAI info, AAh context, AAM force)
		{
			jI handlers = this.gN(info, context);
			// A null list, or one whose O flag is set, leaves force untouched and returns it as
			// passed.
			if (handlers != null && !handlers.O)
			{
				for (int index = 0; index < handlers.m; index++)
				{
					AAk handler = (AAk)handlers.S(index);
					this.accumulator.gk();
					force.vw(handler.bb(info, context, this.accumulator));
				}
			}
			return force;
		}
		public AjA()
		{
			this.accumulator = new AAs();
		}
		internal static void h<T0, T1>(T0 target, T1 value, int index, int keyA, int keyB)
		{
			int counter = 0;
			int seed = 0;
			int square = 0;
			char[] chars = vI.cO;
			byte[] bytes = AIt.Yp;
			int state = 7;
			while (true)
			{
				switch (state)
				{
					case 1:
						return;
					case 2:
						((Array)(object)target).SetValue(value, index);
						counter++;
						seed = 775;
						square = seed * seed;
						state = 8;
						break;
					case 3:
						state = ((keyA ^ keyB) - 75 ^ counter) == 0 ? 2 : 4;
						break;
					case 4:
						state = chars[126] - 9702;
						break;
					case 5:
					case 6:
					case 9:
						counter++;
						seed = 775;
						square = seed * seed;
						state = 8;
						break;
					case 0:
					case 8:
						{
							int previousSeed = seed;
							int previousSquare = square;
							pG.Yh[135] = (byte)(pG.Yh[135] + index & 250);
							square = previousSeed + previousSquare;
							state = square % 2 != 0 ? 3 : bytes[70] - 46;
							break;
						}
					default:
						counter = 0;
						state = 3;
						break;
				}
			}
		}
	}
}
