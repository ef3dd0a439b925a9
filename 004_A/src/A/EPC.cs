/*
 * One candidate line: its segment with endpoints in a fixed order, its length, the free area it
 * came from, its orientation, whether it lies outside the graph, and a helper node created on
 * demand that serves as its key for costs.
 */
using System;
namespace A {
	internal class EPC
	{
		internal const double bru = 4;
		
		private readonly QFC segment;
		
		private readonly double length;
		
		private readonly JY area;
		
		private readonly bool horizontal;
		
		private readonly bool outside;
		private KSE node;
		
		internal EPC(QFC line) : this(line, false, null)
		{}
		
		internal EPC(QFC line, bool outside, JY area)
		{
			segment = S(line);
			length = line.L().K(line.P());
			// Without an area the segment's own box is used, which has zero size across a straight
			// line.
			this.area = area == null ? new JY.DY(line.S(), line.T(), line.R() -
				line.S(), line.K() - line.T()) : area;
			this.outside = outside;
			horizontal = line.T() == line.K();
		}
		
		internal virtual bool R()
		{
			return horizontal;
		}
		
		internal virtual QFC L()
		{
			return segment;
		}
		
		internal virtual JY P()
		{
			return area;
		}
		
		internal virtual double K()
		{
			return length;
		}
		
		internal virtual double S()
		{
			return horizontal ? segment.T() : segment.S();
		}
		
		internal virtual bool F() {
			return outside;
		}
		
		/// <summary>
		/// Creates the helper node only once, with each side widened to at least 4 units about the
		/// segment's middle. Example: a horizontal segment from x 10 to 30 at y 50 gets a 20 by 4
		/// node at (10, 48).
		/// </summary>
		internal virtual void S(FZE graph)
		{
			if (node != null) {
				return;
			}
			double minimumSize;
			minimumSize = 4;
			double width;
			width = Math.Abs(segment.R() - segment.S());
			double height;
			height = Math.Abs(segment.K() - segment.T());
			double x;
			x = Math.Min(segment.S(), segment.R());
			double y;
			y = Math.Min(segment.T(), segment.K());
			if (width < minimumSize) {
				double shiftX;
				shiftX = (minimumSize - width) / 2;
				width = minimumSize;
				x -= shiftX;
			}
			if (height < minimumSize) {
				double shiftY;
				shiftY = (minimumSize - height) / 2;
				height = minimumSize;
				y -= shiftY;
			}
			node = graph.IE();
			graph.TN(node, width, height);
			graph.RN(node, x, y);
		}
		
		internal virtual KSE T()
		{
			return node;
		}
		
		/// <summary>
		/// Swaps the endpoints when the first has the larger S(), or an equal S() and the larger
		/// T(), so both directions of a line give the same segment.
		/// </summary>
		internal static QFC S(QFC line)
		{
			if (line.S() < line.R()) {
				return line;
			}
			if (line.S() > line.R()) {
				return new QFC(line.P(), line.L());
			}
			if (line.T() <= line.K()) {
				return line;
			}
			return new QFC(line.P(), line.L());
		}
	}
}
