using System;
namespace A
{
	/// <summary>
	/// NodeMover calculates the new value of a given node,
	/// based on the previous movement.
	/// <p/>
	/// NodeMover magnifies the value by a factor that depends on
	/// the change of the direction of movement.
	/// </summary>
	internal class CIS : EIS
	{
		// tolerance subtracted from the default pulls
		private const double Tolerance = 0.0000001;
		private const double DefaultOppositePreferencePull = 0.01;
		private const double DefaultRemainingPull = 0.04;
		private const double DefaultAlignedPull = 0.01;
		private const double DefaultPull = 0.04;
		public const double K = 1d;
		public const double F = 0d;
		// parameters for NodeMover
		// multiplicative factor on displacement vector in the direction of the
		// placement indicated by the parent stage
		internal double V;
		// multiplicative factor on displacement vector in the opposite
		// direction of the placement indicated by the parent stage
		internal double I;
		// default multiplicative factor on displacement vector in the direction
		// of the edge force
		internal double Z;
		// multiplicative factor on displacement vector in neither direction
		internal double Q;
		// maps node values to the trackers of their movement angles
		private IVC thinkingNodes;

		/// <summary>
		/// The defaults are the named default pulls minus Tolerance for the first two, so the
		/// opposite pull and the remaining pull sit just under 0.01 and 0.04.
		/// </summary>
		internal CIS() : this(0.0099999, 0.0399999, 0.01, 0.04)
		{
		}

		/// <summary>
		/// Creates a node mover with the given factors.
		/// </summary>
		internal CIS(double oppositePreferencePull, double remainingPull, double alignedPull, double defaultPull)
		{
			// one lazy map that maps from dpkeys to Vector values
			this.thinkingNodes = new VAC();

			this.Q = alignedPull;
			this.V = remainingPull;
			this.I = oppositePreferencePull;
			this.Z = defaultPull;
		}

		/// <summary>
		/// Calculates the new value of the given node.
		/// </summary>
		/// <param name="dp">The node to move.</param>
		/// <param name="d">  The current layout.
		/// </param>
		/// <returns> the new value, limited to the range [0;1]
		/// </returns>
		public virtual double D(UIS dp, VAS d)
		{
			if (dp.ZE() == 1.0d)
			{
				// Fixed nodes always get value 0, and no angle is tracked for them.
				return 0.0;
			}

			double offset = (new double());

			offset = this.P(dp);

			double value = dp.VE() + offset;
			// The result is clamped to [0;1]; with value 0.98 and offset 0.04 it becomes 1.0.
			return System.Math.Max(0, System.Math.Min(value, 1.0));
		}

		/// <summary>
		/// Updates the angles of the given node and computes the change of its value.
		/// </summary>
		/// <param name="dp">  The DataProvider to examine.
		/// </param>
		/// <returns> The change of the value of the node.
		/// </returns>
		internal virtual double P(UIS dp)
		{
			CIS.SIS nodeThinking = this.S(dp);
			// Must run before K() and L() are read, because it shifts the vectors and recomputes
			// both cosines.
			nodeThinking.S(dp.AE());

			// cos angle w/o denumerator : S|= Va nodeCenter >
			// anglecos = <    --------------
			//               |Va|*|nodeCenter|
			double cosine = nodeThinking.K();

			// the cosine of the previous iteration
			double angleDif = nodeThinking.L();

			// if the sign of the cosine changed
			if (angleDif*cosine < 0)
			{
				if (cosine > 0)
				{
					return I * cosine;
				}
				else
				{
					return this.Q * cosine;
				}
			}
			else if (cosine > 0)
			{
				// With no reversal, a positive cosine adds V times the cosine and a negative one
				// subtracts Z times its size. Example: 0.04 × -0.5 = -0.02.
				return this.V * cosine;
			}
			else
			{
				return this.Z * cosine;
			}
		}


		/// <summary>
		/// Gets a SIS object which can be used for holding the
		/// before movement angle and holds the receiving angle.
		/// </summary>
		internal virtual CIS.SIS S(UIS dp)
		{
			// Creates one tracker per node value on first use. Trackers stay in the map for the
			// lifetime of this mover.
			CIS.SIS ret = (CIS.SIS) thinkingNodes.M(dp);
			if (ret == null)
			{
				ret = new CIS.SIS();
				thinkingNodes.D(dp, ret);
			}
			return (ret);
		}

		/// <summary>
		/// A thinking node node mover
		/// The thinking node mover observes the angle between the
		/// previous position and a newly calculated position
		/// of a node.
		/// </summary>
		internal class SIS
		{
			private GZS current;

			private GZS previous;

			private double cosine;
			private double previousCosine;

			public SIS()
			{
				this.current = new QDS();
				this.previous = new QDS();
			}

			/// <summary>
			/// Gets the cosine two iterations ago.
			/// </summary>
			public virtual double R()
			{
				return previousCosine;
			}

			/// <summary> compute the cosine of the angle between the current and the previous vector
			/// Cos= x*y/(||x||*||y||)
			/// </summary>
			private void S()
			{
				// remember the previous cosine
				previousCosine = cosine;

				double currentLength = current.K();
				double previousLength = previous.K();

				// A zero-length vector has no direction, so the cosine is set to 0. A zero cosine
				// never counts as a sign change.
				if (currentLength == 0 || previousLength == 0)
				{
					cosine = 0;
					return;
				}

				// cosine
				cosine = (current.Z() * previous.Z() + current.Q() * previous.Q() + current.M() * previous.M()) / (currentLength * previousLength);
			}


			/// <summary>
			/// Gets the cosine of the last calculation.
			/// </summary>
			public virtual double K()
			{
				return cosine;
			}

			/// <summary>
			/// Gets the cosine two iterations ago.
			/// </summary>
			public virtual double L()
			{
				return previousCosine;
			}


			/// <summary>
			/// Stores the current vector as previous one and curNodeCenter as current one.
			/// </summary>
			/// <param name="curNodeCenter">The new center of the current node.</param>
			public virtual void S(OZS curNodeCenter)
			{
				//oldAngles
				this.previous.BE(current.Z());
				this.previous.EE(this.current.Q());
				this.previous.SE(this.current.M());

				this.current.BE(curNodeCenter.Z());
				this.current.EE(curNodeCenter.Q());
				this.current.SE(curNodeCenter.M());

				this.S();
			}

			/// <summary>
			/// Gets the previous vector.
			/// </summary>
			public virtual OZS P()
			{
				return this.previous;
			}

			/// <summary>
			/// Gets the current vector.
			/// </summary>
			public virtual OZS T()
			{
				return this.current;
			}
		}
	}
}
