namespace K
{
	/// <summary>
	/// This strategy pulls a spring towards a target point.
	/// </summary>
	internal class NgY : NNA
	{
		/// <returns> the minimal bend, which scales the calculated force. </returns>
		public virtual double MinimalBend
		{
			get
			{
				return minimalBend;
			}

			set
			{
				minimalBend = value;
			}
		}

		private double minimalBend;
		/// <returns> the maximal bend. </returns>
		public virtual double MaximalBend
		{
			get
			{
				return maximalBend;
			}

			set
			{
				maximalBend = value;
			}
		}

		private double maximalBend;
		/// <returns> the target point of this strategy. </returns>
		public virtual Ngb Target
		{
			get
			{
				return target;
			}

			set
			{
				target = value;
			}
		}

		private Ngb target;

		/// <param name="spring"> the spring to be laid out. </param>
		/// <param name="mover"> the layout parameters of the calling algorithm. </param>
		/// <param name="result"> the place in which the calculated forces are to be written. </param>
		/// <returns> the calculated forces. </returns>
		public virtual Ngb calculateForce(Ngf spring, NgC mover, Ngk result)
		{
			Ngb origVec = spring.Center;
			double dx = (target.ex() - origVec.ex());
			double dy = (target.ez() - origVec.ez());
			// Uses only the x and y distance, and the result always has z set to 0.
			double origLength = xe.o(dx * dx + dy * dy, 'ć', 351);
			double bend = maximalBend - minimalBend;
			// Returns result unchanged, with no force written, when the settings are not positive
			// or the point is within the bend distance.
			if ((minimalBend <= 0.0) || (bend <= 0.0) || (origLength < bend))
			{
				return result;
			}
			// Force grows linearly beyond the bend distance, scaled down by minimalBend. For
			// example, with min 2, max 5 and a distance of 9, the magnitude is (9-3)/2=3.
			double adjustedLength = (origLength - bend) / minimalBend;
			double newLength = dx / origLength * adjustedLength;
			double newHeight = dy / origLength * adjustedLength;

			result.ey(newLength);
			result.e0(newHeight);
			result.e2(0.0);
			return result;
		}


		public NgY()
		{
			target = new NNW();
		}
	}
}
