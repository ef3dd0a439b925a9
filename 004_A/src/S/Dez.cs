/*
 * Sums a variable list of handler contributions into one result. ex chooses the handlers for a
 * node; each handler writes into one scratch buffer, which gets ei() before every call, and
 * force.hp adds each result. Two static state loops, P and X, may return Math.Pow(value, exponent)
 * or a key from LicenseContext.GetSavedLicenseKey, depending on key, salt and shared table
 * entries.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace S
{
	internal abstract class Dez : DDH
	{
		/// <summary>
		/// Shared by all SS calls on this instance, so concurrent calls would write into the same
		/// buffer.
		/// </summary>
		private DDn buffer;

		protected abstract eI ex(DDj nodeState, DDe context);

		public virtual DDu SS(DDj nodeState, DDe context, DDn force)
		{
			eI handlers = ex(nodeState, context);
			// A null list, or one whose E is true, adds nothing, and force is returned without
			// additions.
			if (handlers != null && !handlers.E)
			{
				for (int index = 0; index < handlers.c; index++)
				{
					// Each element must be a DDH, otherwise the cast throws InvalidCastException.
					DDH handler = (DDH)handlers.A(index);
					buffer.ei();
					force.hp(handler.SS(nodeState, context, buffer));
				}
			}
			return force;
		}

		public Dez()
		{
			buffer = new DDG();
		}

		/// <summary>
		/// Starts in the default branch, which zeroes counter. Math.Pow is reached only through
		/// state 9 when ((salt ^ key) - 59 ^ counter) is 0.
		/// </summary>
		internal static double P(double value, double exponent, int key, short salt)
		{
			double result = 0d;
			int parity = 0;
			int counter = 0;
			char[] first = DDT.TT;
			char[] second = MP.OG.D;
			byte[] third = eP.qu.Tj;
			char[] fourth = GR.Ka.N;
			int state = 1;
			for (; ; )
			{
				switch (state)
				{
					case 0:
						// parity is salt * salt + salt, which is even for every salt, so this
						// state moves to 8 and returns.
						state = parity % 2 != 0 ? 9 : 8;
						break;
					case 3:
						counter++;
						parity = salt * salt;
						parity = salt + parity;
						state = 0;
						break;
					case 4:
						parity = salt * salt;
						parity = salt + parity;
						state = 0;
						break;
					case 6:
						result = 0.455877002733074;
						state = 3;
						break;
					case 7:
						result = Math.Pow(value, exponent);
						state = third[271] - 238;
						break;
					case 8:
						return result;
					case 9:
						state = ((salt ^ key) - 59 ^ counter) == 0 ? 7 : second[319] - 18236;
						break;
					case 10:
					case 11:
						state = fourth[271] - 13415;
						break;
					default:
						counter = 0;
						state = first[306] - 39819;
						break;
				}
			}
		}

		/// <summary>
		/// Reads the saved key in state 0, reached from state 4 when ((key ^ salt) - 92 ^ counter)
		/// is 0. State 1 then rewrites GR.Ka.N[298] and returns, because salt * salt + salt is
		/// even.
		/// </summary>
		internal static string X<T0, T1, T2>(T2 context, T1 type, T0 assembly, int key, char salt) where T0 : Assembly where T1 : Type where T2 : LicenseContext
		{
			string result = null;
			int counter = 0;
			char[] first = DDT.TT;
			char[] second = GR.Ka.N;
			byte[] third = Kw.Bi.BF.TI;
			byte[] fourth = uI.B;
			int state = 6;
			for (; ; )
			{
				switch (state)
				{
					case 0:
						result = context.GetSavedLicenseKey(type, assembly);
						state = 1;
						break;
					case 1:
						counter++;
						GR.Ka.N[298] = (char)(GR.Ka.N[298] * key & 10);
						state = (salt * salt + salt) % 2 == 0 ? 10 : 3;
						break;
					case 3:
						state = third[134] - third[224];
						break;
					case 4:
						state = ((key ^ salt) - 92 ^ counter) == 0 ? 0 : second[212] - 1787;
						break;
					case 5:
						state = fourth[262] - 5;
						break;
					case 7:
					case 9:
						result = null;
						state = 1;
						break;
					case 10:
						return result;
					default:
						counter = 0;
						state = first[59] - 10067;
						break;
				}
			}
		}
	}
}
