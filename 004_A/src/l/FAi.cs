using System;
using l;

namespace l
{
	/// <summary>
	/// Model that adapts the heat of a node from the cosine between its current and its previous movement direction.
	/// </summary>
	internal sealed class FAi : Fcx
	{
		/// <summary>
		/// Factor for a positive direction cosine when the sign of the cosine did not change.
		/// </summary>
		internal double f = 0.039;

		/// <summary>
		/// Factor for a positive direction cosine after the sign of the cosine changed.
		/// </summary>
		internal double t = 0.009000000000000001;

		/// <summary>
		/// Factor for a non-positive direction cosine when the sign of the cosine did not change.
		/// </summary>
		internal double w = 0.04;

		/// <summary>
		/// Factor for a non-positive direction cosine after the sign of the cosine changed.
		/// </summary>
		internal double a = 0.01;

		/// <summary>
		/// Map associating node infos with their direction information.
		/// </summary>
		private us directions;

		/// <summary>
		/// Creates an instance using the default factors.
		/// </summary>
		internal FAi() : this(0.009000000000000001, 0.039, 0.01, 0.04)
		{
		}

		/// <summary>
		/// Creates an instance using the specified factors.
		/// </summary>
		/// <param name="changedPositive"> the factor for a positive cosine after a sign change </param>
		/// <param name="keptPositive"> the factor for a positive cosine without a sign change </param>
		/// <param name="changedNegative"> the factor for a non-positive cosine after a sign change </param>
		/// <param name="keptNegative"> the factor for a non-positive cosine without a sign change </param>
		internal FAi(double changedPositive, double keptPositive, double changedNegative, double keptNegative)
		{
			// The constructor order is (changedPositive, keptPositive, changedNegative,
			// keptNegative), which differs from the field order.
			directions = new Yg();
			a = changedNegative;
			f = keptPositive;
			t = changedPositive;
			w = keptNegative;
		}

		public double Mh(FYJ info, FYY context)
		{
			// Fully fixed nodes keep zero heat.
			if (info.h9() == 1)
			{
				return 0;
			}
			double change = N(info);
			double heat = info.h6() + change;
			// Heat is capped at 1 and floored at 0; heat 0.98 plus change 0.039 becomes 1.
			return System.Math.Max(0, Fec.O(heat, 1, '\u039a', 898));
		}

		/// <param name="info"> the node info </param>
		/// <returns> the change of the heat of the node </returns>
		internal double N(FYJ info)
		{
			// The first call for a node creates direction state with zero vectors, so its cosine
			// starts at 0 and no sign change is detected.
			FAi.TbF direction = v(info);
			direction.a(info.h7());
			double cosine = direction.e();
			double previousCosine = direction.c();
			// A product below zero means the cosine changed sign since the previous step, which
			// uses the smaller factors t and a, damping oscillation; a zero cosine on either side
			// counts as unchanged.
			if (previousCosine * cosine < 0)
			{
				return cosine > 0 ? t * cosine : a * cosine;
			}
			// Keeping the direction (cosine 1) adds f, e.g. 0.039; reversing (cosine -1) subtracts
			// w, e.g. 0.04.
			return cosine > 0 ? f * cosine : w * cosine;
		}

		/// <summary>
		/// Returns the direction information for the specified node info.
		/// </summary>
		/// <param name="info"> the node info to determine the direction information for </param>
		/// <returns> the direction information </returns>
		internal FAi.TbF v(FYJ info)
		{
			FAi.TbF direction = (FAi.TbF)directions.xq(info);
			if (direction == null)
			{
				direction = new FAi.TbF();
				directions.W(info, direction);
			}
			return direction;
		}

		/// <summary>
		/// This class stores the current and the previous direction of a node together with the cosine between them.
		/// </summary>
		internal sealed class TbF
		{
			private FYt current;
			private FYt previous;
			private double cosine;
			private double previousCosine;

			public double f()
			{
				return previousCosine;
			}

			public FYW b()
			{
				return previous;
			}

			public FYW d()
			{
				return current;
			}

			public void a(FYW direction)
			{
				// The old current direction must be copied into previous before current is
				// overwritten, or both would hold the new direction.
				previous.ey(current.ex());
				previous.e0(current.ez());
				previous.e2(current.e1());
				current.ey(direction.ex());
				current.e0(direction.ez());
				current.e2(direction.e1());
				Update();
			}

			private void Update()
			{
				// The previous cosine is saved before recomputing so that a sign change between
				// two consecutive steps can be detected.
				previousCosine = cosine;
				double currentLength = current.MI();
				double previousLength = previous.MI();
				// A zero-length direction gives cosine 0 instead of a division by zero.
				if ((currentLength == 0) || (previousLength == 0))
				{
					cosine = 0;
				}
				else
				{
					cosine = ((current.ex() * previous.ex() + current.ez() * previous.ez() + current.e1() * previous.e1()) / (currentLength * previousLength));
				}
			}

			public double e()
			{
				return cosine;
			}

			public double c()
			{
				return previousCosine;
			}

			public TbF()
			{
				current = new FYd();
				previous = new FYd();
			}
		}
	}
}
