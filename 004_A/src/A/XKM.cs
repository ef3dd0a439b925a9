/*
 * Fits layout node positions into fixed bounds. TG collects the nodes whose BG() is 1 and runs the
 * fit between filter.P and filter.J. The fit takes the box around node centers, shrinks positions
 * about its center until each node fits with its own size, then shifts them all so the box is
 * centered in the bounds.
 */
namespace A
{
	using VMG = A.VMG;

	internal class XKM : YIM
	{
		private KX.DX bounds;

		public XKM(KX.DX bounds)
		{
			this.bounds = bounds;
		}

		public virtual void TG(OQM context, ZOM graph)
		{
			JBG nodes = graph.FG();
			VKT filter = new VKT(nodes);
			QMG fixedNodes = new QMG();
			FGG cursor = nodes.OM();
			while (cursor.Z)
			{
				VMG node = cursor.HG;
				if (graph.G(node).BG() == 1)
				{
					fixedNodes.Q(node);
				}
				cursor.R();
			}
			// P and J bracket the fit; J is called once S returns.
			filter.P(fixedNodes);
			this.S(context, graph);
			filter.J();
		}

		/// <summary>
		/// Fits all node centers into the bounds, first by scaling around the box center and then
		/// by shifting.
		/// </summary>
		internal virtual void S(OQM context, ZOM graph)
		{
			JBG nodes = graph.FG();
			if (nodes.LG == 0)
			{
				return ;
			}
			FGG sizeCursor = nodes.OM();
			while (sizeCursor.Z)
			{
				ZOM.COM node = graph.G(sizeCursor.HG);
				// A node wider or taller than the bounds can never fit, so the fit is abandoned
				// and no node moves.
				if (node.VG() > this.bounds.L)
				{
					return ;
				}
				if (node.FG() > this.bounds.SG)
				{
					return ;
				}
				sizeCursor.R();
			}

			KX box = this.G(context, graph);
			double halfWidth = this.bounds.L / 2;
			double halfHeight = this.bounds.SG / 2;
			double boxCenterX = box.EG + box.L / 2;
			double boxCenterY = box.UG + box.SG / 2;
			double scaleX = 1;
			double scaleY = 1;
			FGG scaleCursor = nodes.OM();
			while (scaleCursor.Z)
			{
				ZOM.COM node = graph.G(scaleCursor.HG);
				double distanceX = System.Math.Abs(boxCenterX - node.EG());
				double distanceY = System.Math.Abs(boxCenterY - node.UG());
				double spaceX = halfWidth - node.VG() / 2;
				double spaceY = halfHeight - node.FG() / 2;

				// Space is the room from the bounds center to its edge, less half the node's size;
				// the ratio is how much of the node's offset from the box center can be kept.
				// Example: bounds width 100, node width 20 and offset 80 give 40 / 80 = 0.5. A
				// node at the center gives an infinite ratio, which Min ignores.
				scaleX = System.Math.Min(scaleX, spaceX / distanceX);
				scaleY = System.Math.Min(scaleY, spaceY / distanceY);
				scaleCursor.R();
			}
			// Only shrinks: both factors start at 1, so a layout that already fits is not
			// enlarged.
			if (scaleX < 1 || scaleY < 1)
			{
				this.S(context, graph, boxCenterX, boxCenterY, scaleX, scaleY);
			}
			box = this.G(context, graph);
			// The offsets move the recomputed box center onto the bounds center.
			double offsetX = (this.bounds.EG + halfWidth) - (box.EG + box.L / 2);
			double offsetY = (this.bounds.UG + halfHeight) - (box.UG + box.SG / 2);
			// When bounds.P accepts the box, positions stay as they are and the offsets go unused.
			if (this.bounds.P(box))
			{
				return ;
			}
			FGG moveCursor = nodes.OM();
			while (moveCursor.Z)
			{
				ZOM.COM node = graph.G(moveCursor.HG);
				node.U(node.EG() + offsetX);
				node.W(node.UG() + offsetY);
				moveCursor.R();
			}
		}

		/// <summary>
		/// Box of node centers only, not node extents; S returns before calling this on an empty
		/// graph, where the min and max seeds would remain.
		/// </summary>
		internal virtual KX G(OQM context, ZOM graph)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			FGG cursor = graph.FG().OM();
			while (cursor.Z)
			{
				ZOM.COM node = graph.G(cursor.HG);
				minX = System.Math.Min(minX, node.EG());
				minY = System.Math.Min(minY, node.UG());
				maxX = System.Math.Max(maxX, node.EG());
				maxY = System.Math.Max(maxY, node.UG());
				cursor.R();
			}
			return new KX.DX(minX, minY, maxX - minX, maxY - minY);
		}

		internal virtual void S(OQM context, ZOM graph, double centerX, double centerY, double scaleX, double scaleY)
		{
			JBG nodes = graph.FG();
			HQT transform = new HQT();
			BX point = new BX.OX();
			// Composes a translation to the center, a scale and a translation back, the usual way
			// to scale about a point. The same BX object is reused as input and output for every
			// node.
			transform.T(centerX, centerY);
			transform.I(scaleX, scaleY);
			transform.T(- centerX, - centerY);
			FGG cursor = nodes.OM();
			while (cursor.Z)
			{
				VMG nodeKey = cursor.HG;
				ZOM.COM node = graph.G(nodeKey);
				point.M(node.EG(), node.UG());
				transform.S(point, point);
				node.U(point.U);
				node.W(point.H);
				cursor.R();
			}
		}
	}
}
