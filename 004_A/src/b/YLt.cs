/*
 * Base for features installed into a YbV context. fG first runs a, which refuses a second feature
 * of the same exact type, and then the H hook, which is empty here. Subclasses call B to require
 * that another feature type is already present. Both checks scan the list from context.ad() and
 * compare types by reference.
 */
using System;

namespace b
{
	abstract internal class YLt : YbW
	{
		protected YLt()
		{
		}

		/// <summary>
		/// The duplicate check runs before H, so a rejected feature never reaches its hook.
		/// </summary>
		virtual public void fG(YbV context)
		{
			a(context);
			H(context);
		}

		virtual protected void H(YbV context)
		{
		}

		/// <summary>
		/// Compares the type RU.x reports for each listed feature with this object's runtime type.
		/// Only an exact match throws, so a subclass and its base may both be present.
		/// </summary>
		virtual protected void a(YbV context)
		{
			RG _list = context.ad();
			for (int _i = 0; _i < _list.C; ++_i)
			{
				YbW feature = (YbW) _list.f(_i);
				if ((object) RU.x<object>(feature, 829, 852) == (object) GetType())
				{
					throw new System.InvalidOperationException(za.D<string, string>("This feature has already been added: ", kY.x<System.Type>(RU.x<object>(this, 4, 108), 607, 'Ɇ'), 1010, 'ϊ'));
				}
			}
		}

		/// <summary>
		/// Returns at the first feature whose reported type is exactly requiredType. A feature of a
		/// derived type does not satisfy it, and an empty list always throws.
		/// </summary>
		virtual protected void B(YbV context, System.Type requiredType)
		{
			RG _list = context.ad();
			for (int _i = 0; _i < _list.C; ++_i)
			{
				YbW feature = (YbW) _list.f(_i);
				if ((object) RU.x<object>(feature, 496, 409) == (object) requiredType)
				{
					return;
				}
			}
			throw new System.InvalidOperationException(string.Concat("The feature ", kY.x<System.Type>(requiredType, 795, '̂'), " must be added to the layouter before adding ", GetType().FullName));
		}

		internal static bool w<T0>(T0 type, short key, char check) where T0 : System.Type
		{
			bool result = false;
			int counter = 0;
			int lower, upper;
			byte[] first = Mp.Fll.lW;
			byte[] second = bW.JO.pC;
			int[] third = YRp.FSP.pq;
			int state = 9;
			while (true)
			{
				switch (state)
				{
				case 1:
				case 10:
					state = third[327] - 5554;
					break;
				case 2:
				case 7:
					result = type.IsGenericTypeDefinition;
					state = second[62];
					break;
				case 3:
				case 5:
					return result;
				case 4:
					state = ((check ^ key) - 7 ^ counter) == 0 ? 2 : 8;
					break;
				case 6:
					counter++;
					upper = 1844;
					lower = 625;
					state = 922 < upper / 2 - lower ? 4 : 5;
					break;
				case 8:
					result = true;
					state = first[87] - 149;
					break;
				default:
					counter = 0;
					state = 4;
					break;
				}
			}
		}

		internal static bool h<T0>(T0 target, char check, short key)
		{
			bool result = false;
			int counter = 0;
			int lower, upper;
			char[] first = YYj.O;
			byte[] second = pV.mT.lD;
			byte[] third = YOL.F;
			char[] fourth = YOE.FeS.M;
			int state = 8;
			while (true)
			{
				switch (state)
				{
				case 0:
					return result;
				case 2:
				case 4:
				case 6:
					counter++;
					upper = 1108;
					lower = 73;
					state = 554 < upper / 2 - lower ? fourth[185] - 32527 : third[128] - third[128];
					break;
				case 3:
					result = System.Threading.Monitor.Wait((object) target);
					state = 4;
					break;
				case 7:
					state = 10;
					break;
				case 9:
					result = false;
					state = second[75];
					break;
				case 10:
					state = ((key ^ check) - 121 ^ counter) == 0 ? first[221] - 44539 : 9;
					break;
				default:
					counter = 0;
					state = 10;
					break;
				}
			}
		}
	}

}
