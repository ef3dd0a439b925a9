namespace A
{
	/// <summary>
	/// Grid zone whose cells hold ISZ objects that are evaluated lazily.
	/// 
	/// Method U(LD, XNB) forces priority evaluation of the ISZ objects
	/// in the cells intersecting the query rectangle, and method I(LD, XNB)
	/// forces complete evaluation of them.
	/// </summary>
	internal class XSZ : YSZ
	{
		public XSZ(double R, double Z) : base(R, Z) {}
		
		/// <summary>
		/// Requests forced priority evaluation of ISZ objects in this zone
		/// that intersect query rectangle.
		/// </summary>
		public override void U(LD R, XNB Z)
		{			
			// extracts query rectangle and obtains all involved zone objects
			double x = Z.W;
			double y = Z.P;
			double width = Z.S;
			double height = Z.U;
			// The query rectangle is passed as origin and extent; R turns the far corner into the
			// last row and column.
			OH zones = this.R(x, y, width, height);
			
			// forces all ISZ objects in zones priority evaluation
			TL iterator = zones.HB();
			
			while (iterator.I)
			{
				ISZ zone = (ISZ) iterator.M();
				zone.P(R);
			}
		}
		
		/// <summary>
		/// Requests forced complete evaluation of ISZ objects in this zone
		/// that intersect query rectangle.
		/// </summary>
		public override void I(LD R, XNB Z)
		{
			// extracts query rectangle and obtains all involved zone objects
			double x = Z.W;
			double y = Z.P;
			double width = Z.S;
			double height = Z.U;
			OH zones = this.R(x, y, width, height);
			
			// forces all ISZ objects in zones complete evaluation
			TL iterator = zones.HB();
			
			while (iterator.I)
			{
				ISZ zone = (ISZ) iterator.M();
				zone.S(R);
			}
		}


		/// <summary>Returns ISZ objects in query rectangle specified by parameters.</summary>
		public virtual OH R(double R, double Z, double F, double J)
		{
			// calculates columns and rows of objects to be returned
			int firstColumn = this.Z(R);
			int firstRow = this.R(Z);
			// The last column comes from the right edge (R + F), so a zero width still yields one
			// column of cells.
			int lastColumn = this.Z(R + F);
			int lastRow = this.R(Z + J);
		
			OH result = new VGB();
			
			// Rows and columns run from first to last inclusive, so a rectangle whose far edge
			// lands exactly on a cell boundary also takes the cell that starts there.
			for (int row = firstRow; row <= lastRow; row++)
			{
				for (int column = firstColumn; column <= lastColumn; column++)
				{
					// collects object
					result.L(this.R(column, row));
				}
			}
			
			return result;
		}
	}
}
