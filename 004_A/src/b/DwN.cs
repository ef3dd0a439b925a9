/*
 * Fits a graph's node positions into a cage rectangle given at construction. WW collects the nodes
 * whose h9() is exactly 1.0, passes them to a UR helper's JI, runs i on the graph, and then calls
 * the helper's OO. i gives up on an empty graph or on any node larger than the cage. Otherwise it
 * measures the node-center bounds with d and derives one factor per axis. It passes those factors
 * to t when either is below 1, then moves every node by the offset between the cage's middle and
 * the new bounds' middle, unless cage.By(bounds) is true.
 */
using System;

namespace B
{
	internal sealed class DwN : zz
	{
		/// <summary>
		/// Cage rectangle: D and s are its corner and L and d its width and height, which is how
		/// the centering arithmetic in i reads them.
		/// </summary>
		private Db.dR cage;

		public DwN(Db.dR cage)
		{
			this.cage = cage;
		}

		public void WW(DMM context, DMD data)
		{
			wa graph = data.@do();
			UR hider = new UR(graph);
			ww hidden = new ww();
			for (wU cursor = graph.OT(); cursor.C; cursor.T())
			{
				wG node = cursor.f;
				if (data.IJ(node).h9() == 1.0)
				{
					hidden.Add(node);
				}
			}
			hider.JI(hidden);
			this.i(context, data);
			hider.OO();
		}

		internal void i(DMM context, DMD data)
		{
			wa graph = data.@do();
			if (graph.e == 0)
			{
				return;
			}
			wU cursor;
			// If any node is wider (h5) or taller (h4) than the cage, i returns without moving
			// anything, because changing positions alone cannot make such a node fit.
			for (cursor = graph.OT(); cursor.C; cursor.T())
			{
				DMD.VGG node = data.IJ(cursor.f);
				if (node.h5() > this.cage.L)
				{
					return;
				}
				if (node.h4() > this.cage.d)
				{
					return;
				}
			}
			Db bounds = this.d(context, data);
			double halfWidth = this.cage.L / 2.0;
			double halfHeight = this.cage.d / 2.0;
			double centerX = bounds.D + ((Db.dR) bounds).L / 2.0;
			double centerY = bounds.s + ((Db.dR) bounds).d / 2.0;
			double scaleX = 1.0;
			double scaleY = 1.0;
			for (cursor = graph.OT(); cursor.C; cursor.T())
			{
				DMD.VGG node = data.IJ(cursor.f);
				// The d() result is built from node centers only, so its middle is taken here as
				// the reference point for distances.
				double distanceX = Math.Abs(centerX - node.h1());
				double distanceY = Math.Abs(centerY - node.h2());
				// roomX/distanceX is the factor about the center that would put this node's border
				// on the cage border. A cage width of 100 and a node width of 20 give room 40, and
				// a node 80 from the center gives 0.5.
				double roomX = halfWidth - node.h5() / 2.0;
				double roomY = halfHeight - node.h4() / 2.0;
				scaleX = xb.A(scaleX, roomX / distanceX, 84, 48);
				scaleY = xb.A(scaleY, roomY / distanceY, 996, 896);
			}
			// t is called only when a factor is below 1, so a layout that needs no change of
			// spread is just recentered.
			if (scaleX < 1.0 || scaleY < 1.0)
			{
				this.t(context, data, centerX, centerY, scaleX, scaleY);
			}
			// Bounds are measured again because t changed the positions. For example, cage D 0 and
			// L 100 give a middle of 50, and bounds D 10 and L 20 give a middle of 20, so shiftX
			// is 30.
			bounds = this.d(context, data);
			double shiftX = this.cage.D + halfWidth - (bounds.D + ((Db.dR) bounds).L / 2.0);
			double shiftY = this.cage.s + halfHeight - (bounds.s + ((Db.dR) bounds).d / 2.0);
			if (this.cage.By(bounds))
			{
				return;
			}
			for (cursor = graph.OT(); cursor.C; cursor.T())
			{
				DMD.VGG node = data.IJ(cursor.f);
				node.g(node.h1() + shiftX);
				node.f(node.h2() + shiftY);
			}
		}

		internal Db d(DMM context, DMD data)
		{
			// Starting from the largest double and its negation lets the first node set both
			// extremes. The rectangle covers node centers only, not node sizes.
			double minX = 1.7976931348623157E+308;
			double minY = 1.7976931348623157E+308;
			double maxX = -1.7976931348623157E+308;
			double maxY = -1.7976931348623157E+308;
			for (wU cursor = data.@do().OT(); cursor.C; cursor.T())
			{
				DMD.VGG node = data.IJ(cursor.f);
				minX = xb.A(minX, node.h1(), 102, 2);
				minY = xb.A(minY, node.h2(), 57, 93);
				maxX = Math.Max(maxX, node.h1());
				maxY = Math.Max(maxY, node.h2());
			}
			return new Db.dR(minX, minY, maxX - minX, maxY - minY);
		}

		internal void t(DMM context, DMD data, double centerX, double centerY, double scaleX, double scaleY)
		{
			wa graph = data.@do();
			DE transform = new DE();
			wy point = new wy.qi();
			transform.R(centerX, centerY);
			transform.P(scaleX, scaleY);
			transform.R(-centerX, -centerY);
			for (wU cursor = graph.OT(); cursor.C; cursor.T())
			{
				wG node = cursor.f;
				DMD.VGG info = data.IJ(node);
				point.F(info.h1(), info.h2());
				transform.t(point, point);
				info.g(point.k);
				info.f(point.I);
			}
		}
	}
}
