namespace A
{
	internal class TZS : NZS
	{
		public interface LZS
		{
			double P(KSE node);
		}

		private TZS.LZS valueProvider;

		public TZS(double cellWidth, double cellHeight, TZS.LZS provider) : base(cellWidth, cellHeight)
		{
			valueProvider = provider;
		}

		/// <summary>
		/// Registers the node at the centre of its bounds, using the value that the provider gives
		/// for the node.
		/// </summary>
		public override void V(KSE node, FQE bounds)
		{
			double centerX = (bounds.R) + ((double) bounds.F) / 2;
			double centerY = (bounds.K) + ((double) bounds.V) / 2;
			this.S(node, centerX, centerY);
		}

		public override void I(KSE node, FQE bounds)
		{
			double centerX = (bounds.R) + ((double) bounds.F) / 2;
			double centerY = (bounds.K) + ((double) bounds.V) / 2;
			this.P(node, centerX, centerY);
		}

		public virtual void P(KSE node, double x, double y)
		{
			double a = valueProvider.P(node);
			this.P(node, x, y, a);
		}

		public virtual void P(KSE node, double x, double y, double value)
		{
			this.S(x, y).P(node, x, y, value);
		}

		public virtual void S(KSE node, double x, double y)
		{
			double a = valueProvider.P(node);
			this.S(node, x, y, a);
		}

		public virtual void S(KSE node, double x, double y, double value)
		{
			this.S(x, y).S(node, x, y, value);
		}

		/// <summary>
		/// The cast is valid because F here always creates CZS cells.
		/// </summary>
		public virtual CZS S(double x, double y)
		{
			EZS a = (EZS) L(x, y);
			return (CZS) a;
		}

		protected override EZS F(double x, double y)
		{
			return new CZS(x, y, aqh, K);
		}
	}
}
