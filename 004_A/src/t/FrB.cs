/*
 * Serves as the base for layout features that may be registered only once per layouter. cK first
 * calls a, which walks the layouter's feature list from ad() and throws InvalidOperationException
 * if the value read from any entry is this instance's runtime type. Only then does it call the G
 * hook, which does nothing unless a subclass overrides it. Subclasses that depend on another
 * feature can call i to require that one is already registered. The static helper f splits a
 * string by a regular expression.
 */
using System;
using System.Text.RegularExpressions;
namespace t
{
	/// <summary>
	/// Convenience implementation of <see cref="FFd"/>.
	/// <para>
	/// A feature of a given type may only be added once to a layouter;
	/// subclasses add their behaviour by overriding <see cref="G(FFw)"/>.
	/// </para>
	/// </summary>
	internal abstract class FrB : FFd
	{
		public virtual void cK(FFw layouter)
		{
            // this feature should only be added once
            a(layouter);
            G(layouter);
		}
		protected virtual void G(FFw layouter)
		{
		}
		protected virtual void a(FFw layouter)
		{
            rK layoutFeatures = layouter.ad();
            for (int featureCount = 0; featureCount < layoutFeatures.I; featureCount = featureCount + 1)
            {
                // Entries are cast to FFd, so a list entry of any other type makes this throw
                // InvalidCastException.
                FFd layoutFeature = (FFd)layoutFeatures.r(featureCount);
                if ((object)Fli.Gej.i<object>(layoutFeature, '\u01B1', 411) == (object)GetType())
                {
                    throw new InvalidOperationException(FhF.K<string, string>("This feature has already been added: ", VF.O<Type>(lN.YG.d<object>(this, '\u0099', 222), '\u02DC', 712), '\u00B1', 167));
                }
            }
		}
		/// <summary>
		/// Returns as soon as a registered feature matches featureType, and throws
		/// InvalidOperationException naming both types otherwise, including when the layouter has
		/// no features at all.
		/// </summary>
		protected virtual void i(FFw layouter, Type featureType)
		{
            rK layoutFeatures = layouter.ad();
            for (int featureCount = 0; featureCount < layoutFeatures.I; featureCount = featureCount + 1)
            {
                FFd layoutFeature = (FFd)layoutFeatures.r(featureCount);
                if ((object)Fli.Gej.i<object>(layoutFeature, '\u007F', 85) == (object)featureType)
                {
                    return;
                }
            }
            throw new InvalidOperationException("The feature " + VF.O<Type>(featureType, '\u0104', '\u0110') + " must be added to the layouter before adding " + GetType().FullName);
		}
		/// <summary>
		/// Runs a state loop whose transitions depend on first, second, a counter and entries of
		/// shared tables. State 10 applies Regex.Split to input and pattern cast to strings, state
		/// 5 resets the result to null, and state 2 returns whatever the result holds at that
		/// point.
		/// </summary>
		internal static string[] f<T0, T1>(T1 input, T0 pattern, char first, char second)
			where T0 : class
			where T1 : class
		{
			Array parts = null;
			int value = 0;
			int counter = 0;
			int state = 9;
			char[] table1 = aF.ajz;
			byte[] table2 = wN.W;
			char[] table3 = rB.cU.No;
			while (true)
			{
				switch (state)
				{
				case 1:
					value = second + value;
					state = 11;
					break;
				case 2:
					return (string[])parts;
				case 5:
					parts = null;
					state = 6;
					break;
				case 6:
					counter++;
					GF.NI[67] = (byte)((uint)GF.NI[67] * (uint)GF.NI[404] & 199u);
					value = second * second;
					value = second + value;
					state = 11;
					break;
				case 7:
					state = 9;
					break;
				case 8:
					state = 11;
					break;
				case 9:
					state = (((second ^ first) - 121) ^ counter) == 0 ? table1[254] - 16654 : 5;
					break;
				case 10:
					parts = Regex.Split((string)(object)input, (string)(object)pattern);
					state = 6;
					break;
				case 11:
					state = value % 2 != 0 ? table3[275] - 11115 : table2[237] - 63;
					break;
				default:
					counter = 0;
					state = 9;
					break;
				}
			}
		}
	}
}
