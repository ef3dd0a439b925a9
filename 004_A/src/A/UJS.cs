namespace A
{
	internal class UJS : GNS
	{

		private int exponent;

        public UJS()
		{
			exponent = 1;
		}

		/// <summary>
		/// Passing true gives the HJS subclass, whose result is additionally handed factor when the
		/// context reports W().
		/// </summary>
		public static UJS S(bool weighted)
		{
			if (true == weighted)
			{
				return new HJS();
			}
			else
			{
				return new UJS();
			}
		}

		public virtual OZS NE(UIS context, VAS values, GZS result)
		{
			OZS direction = context.PE();
			// Pushes against the context direction with magnitude JJS.S(values.Q(), exponent);
			// exponent is 1 unless S(int) changes it.
			result.SE(-direction.M() * JJS.S(values.Q(), exponent));
			return result;
		}

		public virtual int P()
		{
			return exponent;
		}

		public virtual void S(int value)
		{
			exponent = value;
		}

		public class HJS:UJS
		{
			private double factor;

	        public HJS()
			{
				factor = 1;
			}

			public virtual double S()
			{
				return factor;
			}

			public virtual void S(double value)
			{
				factor = value;
			}

			public override OZS NE(UIS context, VAS values, GZS result)
			{
				// The base result is computed first so the factor is applied to it and not in its
				// place.
				base.NE(context, values, result);
				if (context.W())
				{
					result.NE(factor);
				}
				return result;
			}
		}
	}
}
