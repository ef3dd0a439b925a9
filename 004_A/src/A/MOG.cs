namespace A
{
	internal class MOG : BOG
	{
		public MOG(double sizeX, double sizeY) : base(sizeX, sizeY)
		{
		}
		
		public override void S(PA path, KIE bounds)
		{
			// Example: O = 10, H = 4 gives centerX = 12.
			double centerX = bounds.O + bounds.H / 2d;
			double centerY = bounds.I + bounds.S / 2d;
			
			InsertAt(path, centerX, centerY);
		}
		
		public override void J(PA path, KIE bounds)
		{
			double centerX = bounds.O + bounds.H / 2d;
			double centerY = bounds.I + bounds.S / 2d;
			
			U(centerX, centerY).H(path);
		}
		
		public virtual void UpdateAt(PA path, double x, double y)
		{
			GetCellAt(x, y).W(path, x, y);
		}
		
		public virtual void InsertAt(PA path, double x, double y)
		{
			GetCellAt(x, y).V(path, x, y);
		}
		
		public virtual JOG GetCellAt(double x, double y)
		{
			return (JOG) U(x, y);
		}
		
		protected override SOG H(double x, double y)
		{
			// Creating JOG here matches the cast to JOG in GetCellAt.
			return new JOG(x, y, aqh, I);
		}
	}
}
