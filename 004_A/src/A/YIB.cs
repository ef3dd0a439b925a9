/*
 * Computes a displacement of an item toward anchor that grows linearly once the item's origin is
 * farther from it than reach − spread.
 */
namespace A
{
	internal class YIB : IIB
	{
		private double spread;
		private double reach;
		private YAB anchor;
		/// <summary>
		/// With these defaults spread is 0, so PC returns result untouched.
		/// </summary>
		public YIB()
		{
			anchor = new QOB();
		}

		public YIB(YAB anchorPoint, double spreadValue, double reachValue) : this()
		{
			spread = spreadValue;
			reach = reachValue;
			anchor = anchorPoint;
		}

		public virtual double G()
		{
			return spread;
		}

		public virtual void M(double value)
		{
			spread = value;
		}

		public virtual double M()
		{
			return reach;
		}

		public virtual void G(double value)
		{
			reach = value;
		}

		public virtual YAB I()
		{
			return anchor;
		}

		public virtual void G(YAB value)
		{
			anchor = value;
		}

		/// <summary>
		/// Returns result unchanged when spread ≤ 0, reach ≤ spread, or distance &lt; reach −
		/// spread; otherwise distance is positive. Example: reach 10, spread 4, anchor 8 units
		/// along D from origin: threshold 6, factor 0.5, move (0.5, 0, 0).
		/// </summary>
		public virtual YAB PC(BFB item, WSB context, IAB result)
		{
			YAB origin = item.EC();
			double dx = anchor.D() - origin.D();
			double dy = anchor.F() - origin.F();
			double distance = System.Math.Sqrt(dx * dx + dy * dy);
			double threshold = (reach - spread);
			if (spread <= 0 || distance < threshold)
			{
				return result;
			}
			else if (threshold <= 0)
			{
				return result;
			}
			double factor = (distance - threshold) / spread;
			double moveX = dx / distance * factor;
			double moveY = dy / distance * factor;
			result.BC(moveX);
			result.MC(moveY);
			result.YC(0);
			return result;
		}
	}
}
