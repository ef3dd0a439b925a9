/*
 * Passes an element to the grid cells under a rectangle. T hands it to each cell's F method and L
 * to each cell's S method. Both methods get their cells from K, which takes the rectangle's four
 * values from bounds.
 */
namespace A
{
	internal class QOC : VOC
	{
		public QOC(double cellWidth, double cellHeight) : base(cellWidth, cellHeight)
		{
		}

		public override void T(QR element, YSK bounds)
		{
			double minX = bounds.O;
			double minY = bounds.F;
			double maxX = bounds.S;
			double maxY = bounds.T;
			
			UV cells = K(minX, minY, maxX, maxY);
			for (FP it = cells.VK();it.L;) {
				POC cell = (POC)it.H();
				cell.F(element);
			}
		}

		public override void L(QR element, YSK bounds)
		{
			double minX = bounds.O;
			double minY = bounds.F;
			double maxX = bounds.S;
			double maxY = bounds.T;
			
			UV cells = K(minX, minY, maxX, maxY);
			for (FP it = cells.VK();it.L;) {
				POC cell = (POC)it.H();
				cell.S(element);
			}
		}

		public virtual UV K(double left, double top, double width, double height)
		{
			int minPosX = Z(left);
			int minPosY = this.K(top);

			int maxPosX = Z(left + width);
			int maxPosY = this.K(top + height);

			UV cells = new ZRK();
			// Both loops include their end values, so a span that starts and ends on the same
			// index still yields one cell. The cells are collected row by row into a new ZRK.
			for (int y = minPosY;y <= maxPosY;y++) {
				for (int x = minPosX;x <= maxPosX;x++) {
					cells.P(this.K(x, y));
				}
			}
			return cells;
		}
	}
}
