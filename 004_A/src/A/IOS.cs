/*
 * Passes items to the object found at a point, using the centre of a WGN rectangle when one is
 * given, and makes those objects as BOS instances that carry this instance's aqh and O.
 */
namespace A
{
	internal class IOS : JOS
	{
		public IOS(double x, double y) : base(x, y)
		{
		}
		
		public override void U(VI item, WGN bounds)
		{
			// F and O are taken as the start and G and U as the sizes, so F=10 and G=4 give
			// centerX 12.
			double centerX = bounds.F + bounds.G / 2.0;
			double centerY = bounds.O + bounds.U / 2.0;
			this.W(item, centerX, centerY);
		}
		
		public override void Z(VI item, WGN bounds)
		{
			double centerX = bounds.F + bounds.G / 2.0;
			double centerY = bounds.O + bounds.U / 2.0;
			H(centerX, centerY).G(item);
		}
		
		public virtual void S(VI item, double x, double y)
		{
			this.W(x, y).D(item, x, y);
		}
		
		public virtual void W(VI item, double x, double y)
		{
			this.W(x, y).V(item, x, y);
		}
		
		public virtual BOS W(double x, double y)
		{
			return (BOS)H(x, y);
		}
		
		protected override POS G(double x, double y)
		{
			return new BOS(x, y, this.aqh, this.O);
		}
	}
}
