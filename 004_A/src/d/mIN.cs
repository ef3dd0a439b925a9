/*
 * Computes a per-node value from the node's h6() plus a change based on how its h7() direction
 * turns from one call to the next. U keeps a two-entry direction history for each node in an fRs
 * stored in states. It compares the newest cosine with the one before and picks one of four
 * coefficients. WH adds that change to h6(), passes the sum through Vg.GL.i and never returns less
 * than 0.
 */
namespace d
{
	internal sealed class mIN : mRl
	{
		internal double t;
		internal double m;
		internal double r;
		internal double bsp;
		private IJ states;
		/// <summary>
		/// The defaults map to m = 0.009, t = 0.039, bsp = 0.01 and r = 0.04, because the parameter
		/// order differs from the field order.
		/// </summary>
		internal mIN(): this(0.009000000000000001, 0.039, 0.01, 0.04)
		{
		}
		internal mIN(double opposingPositive, double alignedPositive, double opposingNegative, double alignedNegative)
		{
			bsp = opposingNegative;
			t = alignedPositive;
			m = opposingPositive;
			r = alignedNegative;
			states = new Ip();
		}
		public double WH(mmV node, mmB context)
		{
			// Nodes whose h9() is 1 get 0, and their history is not advanced.
			if (node.h9() == 1)
			{
				return 0;
			}
			double change = U(node);
			double value = node.h6() + change;
			return System.Math.Max(0, Vg.GL.i(value, 1, 7, 49));
		}
		/// <summary>
		/// Each call shifts the node's history, so a second call with the same h7() compares that
		/// direction with itself. With the defaults, a previous cosine of 0.5 and a new one of 0.8
		/// keep the sign and give t*0.8 = 0.0312. A previous -0.2 and a new 0.6 flip the sign and
		/// give m*0.6 = 0.0054.
		/// </summary>
		internal double U(mmV node)
		{
			mIN.fRs state = L(node);
			state.a(node.h7());
			double cosine = state.e();
			double previousCosine = state.c();
			// A zero on either side counts as the same sign. On the first update previousCosine is
			// still 0, so the result always comes from t or r.
			if (previousCosine * cosine >= 0)
			{
				if (cosine > 0)
				{
					return t * cosine;
				}
				return r * cosine;
			}
			if (cosine > 0)
			{
				return m * cosine;
			}
			return bsp * cosine;
		}
		internal mIN.fRs L(mmV node)
		{
			mIN.fRs state = (mIN.fRs)states.TT(node);
			if (state == null)
			{
				state = new mIN.fRs();
				states.u(node, state);
			}
			return state;
		}
		internal sealed class fRs
		{
			private mmJ current;
			private mmJ previous;
			private double cosine;
			private double previousCosine;
			[System.Runtime.CompilerServices.SpecialName]
			public double f()
			{
				return previousCosine;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public mmy b()
			{
				return previous;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public mmy d()
			{
				return current;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void a(mmy direction)
			{
				// The old current is copied into previous before the new direction overwrites
				// current; doing these in the other order would make both vectors equal.
				previous.ey(current.ex());
				previous.e0(current.ez());
				previous.e2(current.e1());
				current.ey(direction.ex());
				current.e0(direction.ez());
				current.e2(direction.e1());
				UpdateCosine();
			}
			private void UpdateCosine()
			{
				previousCosine = cosine;
				double currentLength = current.Ws();
				double previousLength = previous.Ws();
				// A zero Ws() on either vector would divide by zero, so the cosine is set to 0
				// instead.
				if (currentLength == 0 || previousLength == 0)
				{
					cosine = 0;
				}
				else
				{
					// Dot product of the two vectors divided by the product of their Ws() values.
					cosine = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength);
				}
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double e()
			{
				return cosine;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return previousCosine;
			}
			public fRs()
			{
				current = new mmS();
				previous = new mmS();
			}
		}
	}
}
