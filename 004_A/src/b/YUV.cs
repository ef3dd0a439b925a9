using System;

namespace b
{

	/// <summary>
	/// Calculates the damping of a node's movement from the change of its direction between steps.
	/// </summary>
	internal sealed class YUV : YLa
	{
		internal double e;
		internal double p;
		internal double F;
		internal double B;
		private Rx nodeData;

		/// <summary>
		/// The first two values apply when the sign pattern of the last two direction products
		/// differs, the last two when it stays the same.
		/// </summary>
		internal YUV() : this(0.009000000000000001, 0.039, 0.01, 0.04)
		{
		}

		internal YUV(double changedForward, double keptForward, double changedBackward, double keptBackward)
		{
			nodeData = new Rz();
			B = changedBackward;
			e = keptForward;
			p = changedForward;
			F = keptBackward;
		}

		/// <summary>
		/// Calculates the damping value for the node.
		/// </summary>
		public double RE(Ybd node, YbG r)
		{
			if ( node.h9() == 1 )
				return 0;

			double add = Q(node);
			double drag = node.h6()+add;

			// The result is clamped below at 0 and passed through a combination with 1, so it
			// cannot go negative.
			return Math.Max(0,Eq.U(drag, 1, 163, '¥'));
		}

		internal double Q(Ybd node)
		{
			FnD data = H(node);
			data.a(node.h7());
			double length = data.e();
			double prod = data.c();

			// A negative product of the current and the previous cosine means the direction
			// flipped between steps, for example cosines 0.5 and -0.3.
			if (prod*length<0)
			{
				if ( length>0)
				{
					return p*length;
				}
				return B*length;
			}
			else if ( length>0 )
			{
				return e*length;
			}

			return F*length;
		}

		/// <summary>
		/// Returns the direction data of the node and creates it if needed.
		/// </summary>
		internal FnD H(Ybd node)
		{
			// State is kept per node object and created on first use, so the first call compares
			// against a zero direction and gives a product of 0.
			FnD data = (FnD)nodeData.yv(node);
			if (data == null)
			{
				data = new FnD();
				nodeData.U(node, data);
			}
			return data;
		}

		internal sealed class FnD
		{
			public FnD()
			{
				current = new YLR();
				previous = new YLR();
			}

			[System.Runtime.CompilerServices.SpecialName]
			public double f()
			{
				return previousProduct;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybt b()
			{
				return previous;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public Ybt d()
			{
				return current;
			}
			/// <summary>
			/// Stores the new direction and calculates the product for the new step.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
         public void a(Ybt bt)
			{
				// Set new directions
				previous.ey(current.ex());
				previous.e0(current.ez());
				previous.e2(current.e1());
				current.ey(bt.ex());
				current.e0(bt.ez());
				current.e2(bt.e1());
				// Calculate
				g();
			}

			/// <summary>
			/// Calculates the cosine of the angle between the last two directions.
			/// </summary>
			private void g()
			{
				// The old product is saved first so that the damping can compare the last two
				// products.
				previousProduct = product;
				double n1 = current.RG();
				double n2 = previous.RG();
				// A zero-length direction has no angle, so the product is set to 0 to avoid
				// dividing by zero.
				if (n1 == 0 || n2 == 0) {
					product = 0;
				} else {
					product = (current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (n1 * n2);
				}
			}

			/// <summary>
			/// Returns this product of the last two directions.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double e()
			{
				return product;
			}
			/// <summary>
			/// Returns the product of the step before.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public double c()
			{
				return previousProduct;
			}

			private Ybs current;
			private Ybs previous;
			private double product;
			private double previousProduct;
		}
	}
}
