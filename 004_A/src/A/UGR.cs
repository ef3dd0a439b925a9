/*
 * Keeps a list of points plus J and T points, both starting at IP.S. The copy constructor adds
 * each point of R in order, then takes R's J and T.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class UGR:SGR
	{
		private KRA points;
		private IP sourcePoint;
		private IP targetPoint;
		public UGR()
		{
			sourcePoint = IP.S;
			targetPoint = IP.S;
			points = new KRA(5);
		}
		public UGR(SGR R):this()
		{
			for (int index = 0; index < R.U(); index++)
			{
				points.K(R.W(index));
			}
			sourcePoint = R.J;
			targetPoint = R.T;
		}
		public virtual int U()
		{
			return points.Count;
		}
		public virtual IP W(int R)
		{
			return (IP) points.UA(R);
		}
		public virtual void M(int R, double L, double S)
		{
			points.LA(R, new IP(L, S));
		}
		public virtual void I(double R, double L)
		{
			points.K(new IP(R, L));
		}
		public virtual void V()
		{
			points.Clear();
		}
		public virtual IP J
		{
			get
			{
				return sourcePoint;
			}
			set
			{
				sourcePoint = value;
			}
		}
		public virtual IP T
		{
			get
			{
				return targetPoint;
			}
			set
			{
				targetPoint = value;
			}
		}
	}
}
