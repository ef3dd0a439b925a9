/*
 * Updates a node's heat from how its direction of movement changes between updates. gT returns 0
 * for nodes whose h9 is 1. Otherwise it adds the change from A to h6, passes the sum with 1.0
 * through Ajd.U, and floors the result at 0. A keeps one SBV per AAI in a cache and records the
 * new direction h7. It then scales the cosine between the last two directions by one of four
 * rates, picked by the cosine's sign and by whether that sign flipped since the previous update.
 */
namespace E
{
	using System;
	using System.Runtime.CompilerServices;
	sealed class Aju : AYQ
	{
		internal double U;
		internal double s;
		internal double D;
		internal double g;
		private hF cache;
		/// <summary>
		/// Defaults are s = 0.009, U = 0.039, g = 0.01 and D = 0.04. The four-argument constructor
		/// assigns its arguments in the order s, U, g, D.
		/// </summary>
		internal Aju() : this(0.009000000000000001D, 0.039D, 0.01D, 0.040000000000000001D)
		{
		}
		internal Aju(double a, double b, double c, double d)
		{
			this.cache = new hM();
			this.g = c;
			this.U = b;
			this.s = a;
			this.D = d;
		}
		public double gT(AAI info, AAh context)
		{
			if (info.h9() == 1.0)
			{
				return 0.0;
			}
			double change = this.A(info);
			double heat = info.h6() + change;
			return Math.Max(0.0, Ajd.U(heat, 1.0, 'Ķ', 'Ű'));
		}
		internal double A(AAI info)
		{
			Aju.SBV state = this.n(info);
			state.a(info.h7());
			double cosine = state.e();
			double previousCosine = state.c();
			// A sign flip between updates picks s when the cosine is now positive and g when it is
			// negative. Example: previous 0.5 and current -1 give 0.01 * -1 = -0.01. Previous 0.8
			// and current 0.5 give 0.039 * 0.5 = 0.0195.
			if (previousCosine * cosine < 0.0)
			{
				if (cosine > 0.0)
				{
					return this.s * cosine;
				}
				return this.g * cosine;
			}
			if (cosine > 0.0)
			{
				return this.U * cosine;
			}
			return this.D * cosine;
		}
		internal Aju.SBV n(AAI info)
		{
			// State is created on the first lookup of an AAI and kept in the cache, so it lasts as
			// long as the cache holds that key.
			Aju.SBV state = (Aju.SBV)this.cache.MN((object)info);
			if (state == null)
			{
				state = new Aju.SBV();
				this.cache.u(info, state);
			}
			return state;
		}
		internal sealed class SBV
		{
			private AAM current;
			private AAM previous;
			private double cosine;
			private double previousCosine;
			[SpecialName]
			public double f()
			{
				return this.previousCosine;
			}
			[SpecialName]
			public AAo b()
			{
				return this.previous;
			}
			[SpecialName]
			public AAo d()
			{
				return this.current;
			}
			[SpecialName]
			public void a(AAo direction)
			{
				// The old current vector becomes previous before the new direction is copied in.
				// Swapping these two steps would compare a vector with itself.
				this.previous.ey(this.current.ex());
				this.previous.e0(this.current.ez());
				this.previous.e2(this.current.e1());
				this.current.ey(direction.ex());
				this.current.e0(direction.ez());
				this.current.e2(direction.e1());
				this.UpdateCosine();
			}
			private void UpdateCosine()
			{
				this.previousCosine = this.cosine;
				double currentLength = this.current.ga();
				double previousLength = this.previous.ga();
				// A zero-length vector gives a cosine of 0. A product with 0 is never below 0, so
				// such an update never counts as a sign flip.
				if (currentLength == 0.0 || previousLength == 0.0)
				{
					this.cosine = 0.0;
					return;
				}
				this.cosine = (this.current.ex() * this.previous.ex() + this.current.ez() * this.previous.ez() + this.current.e1() * this.previous.e1()) / (currentLength * previousLength);
			}
			[SpecialName]
			public double e()
			{
				return this.cosine;
			}
			[SpecialName]
			public double c()
			{
				return this.previousCosine;
			}
			public SBV()
			{
				this.current = new AAs();
				this.previous = new AAs();
			}
			internal static void W<T0>(T0 target, char keyA, int keyB)
			{
				int counter = 0;
				int value = 0;
				byte[] first = nB.Bk.Yx;
				byte[] second = LG.V;
				int state = 8;
				while (true)
				{
					switch (state)
					{
						case 7:
							return;
						case 6:
							state = ((keyA ^ keyB) - 51 ^ counter) == 0 ? 1 : 4;
							break;
						case 1:
						case 2:
						case 9:
							System.Threading.Monitor.Exit((object)target);
							counter++;
							value = keyA * keyA;
							value = keyA + value;
							state = 5;
							break;
						case 0:
						case 3:
							counter++;
							value = keyA * keyA;
							value = keyA + value;
							state = 5;
							break;
						case 4:
							state = first[84] * 2;
							break;
						case 5:
							state = value % 2 != 0 ? second[54] - 85 : 7;
							break;
						default:
							counter = 0;
							state = 6;
							break;
					}
				}
			}
		}
	}
}
