/*
 * Force that acts only on the third coordinate, pulling it back toward zero with strength
 * context.h() raised to exponent; the nested AOi additionally calls Up with its own factor for
 * nodes where hw holds. A negative exponent makes nDz.o throw. The static helpers join two strings
 * and test a suffix.
 */
namespace @l
{
	internal class npH : nnj
	{
		private int exponent = 1;

		public virtual nnT DD(nna node, nne context, nng force)
		{
			nnT position = node.h0();
			// Example: z 3, h 2 and exponent 2 give -3 * 4 = -12.
			force.e2(-position.e1() * nDz.o(context.h(), exponent));
			return force;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual int b()
		{
			return exponent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(int value)
		{
			exponent = value;
		}

		internal static string m<T0, T1>(T0 first, T1 second, int key, int check) where T0 : class where T1 : class
		{
			return string.Concat((string)(object)first, (string)(object)second);
		}

		public sealed class AOi : npH
		{
			private double factor = 1d;

			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return factor;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public void a(double value)
			{
				factor = value;
			}

			public override nnT DD(nna node, nne context, nng force)
			{
				// Runs the base force first, so Up acts on its result.
				base.DD(node, context, force);
				if (node.hw())
					force.Up(factor);
				return force;
			}

			internal static bool b<T0, T1>(T0 text, T1 suffix, int key, char check) where T0 : class where T1 : class
			{
				return ((string)(object)text).EndsWith((string)(object)suffix);
			}
		}
	}
}
