/*
 * Frames the laid-out graph with new 1×1 nodes. It gathers the four corners of every node and
 * every edge bend point, orders them with MU.K and takes the box around them. Walking that order,
 * each original node gets one new node placed 50 units outside the box, on a side chosen at the
 * first of its corners met, plus an edge to it. Four corner nodes close the frame, and the nodes
 * along each side are chained by edges. Every node made is kept in BendsOutput, which a later P
 * call passes to graph.QE, so P must follow S.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class DSC
	{
		// this is the output structure,
		// it stores the produced nodes
		private VSE BendsOutput;

		public DSC() : base()
		{
		}


		public virtual void S(FZE graph) 
		{
			// Maps each corner point back to its node; bend points are never added, so their
			// lookup below yields null and they are dropped from the walk.
			VAC nodePositions = new VAC();
			MBE nodes = new MBE();

			BendsOutput = new VSE();

			// store the corners of each node together with the node
			for (REE it = graph.IS(); it.O; it.G())
			{
				KSE i = it.RE;

				// get initial positions
				double x0 = graph.XC(i);
				// The far corner adds SN and CN to the start values; e.g. x0 10 and SN 4 give x1
				// 14.
				double x1 = graph.XC(i) + graph.SN(i);
				double y0 = graph.BN(i);
				double y1 = graph.BN(i) + graph.CN(i);

				RY LUC = new RY(x0, y0);
				nodes.M(LUC);
				nodePositions.D(LUC, i);

				RY LLC = new RY(x0, y1);
				nodes.M(LLC);
				nodePositions.D(LLC, i);

				RY RUC = new RY(x1, y0);
				nodes.M(RUC);
				nodePositions.D(RUC, i);

				RY RLC = new RY(x1, y1);
				nodes.M(RLC);
				nodePositions.D(RLC, i);
			}

			// add the bends of all edges
			for (YBE ei = graph.ZS(); ei.O; ei.G())
			{
				ABE e = ei.PE;
				VY layout = graph.FN(e);
				for (SY pi = layout.T(); pi.O; pi.G())
				{
					nodes.M(pi.NE);
				}
			}

			MBE ordered = MU.K(nodes);

			// distance of the surrounding box to the points
			double offset = 50;
			// size of the added nodes
			double size = 1.0;

			double minX = double.MaxValue;
			double maxX = double.MinValue;
			double minY = double.MaxValue;
			double maxY = double.MinValue;

			for (JU pi = ordered.JE(); pi.O; pi.G())
			{
				RY p = (RY) pi.SE;
				if (p.T < minX)
				{
					minX = p.T;
				}
				if (p.T > maxX)
				{
					maxX = p.T;
				}
				if (p.R < minY)
				{
					minY = p.R;
				}
				if (p.R > maxY)
				{
					maxY = p.R;
				}
			}

			VSE[] sides = new VSE[4];
			for (int k = 0; k < 4; k++)
			{
				sides[k] = new VSE();
			}

			bool[] visited = new bool[graph.BS];
			int side = 0;
			int direction = 0;
			// Starting one unit below the minima makes the first point's differences positive, so
			// direction is still 0 after the first point.
			double lastX = minX - 1.0;
			double lastY = minY - 1.0;
			VSE firstSide = new VSE();

			for (QEE cell = ordered.LE; cell != null; cell = ordered.RE(cell))
			{
				RY p = (RY) ordered.AE(cell);
				KSE n = (KSE) nodePositions.M(p);
				if (n == null)
				{
					ordered.ME(cell);
				}
				else
				{
					int index = n.U;

					// the direction in which the points are passed
					if (direction == 0 && p.T - lastX < 0)
					{
						direction = 2;
					}
					if (direction == 0 && p.R - lastY < 0)
					{
						direction = 1;
					}
					if (direction == 1 && p.R - lastY > 0)
					{
						direction = 3;
					}
					if (direction == 1 && p.T - lastX < 0)
					{
						direction = 2;
					}
					if (direction == 2 && p.R - lastY > 0)
					{
						direction = 3;
					}

					// the side of the surrounding box the point is assigned to
					if (direction == 0)
					{
						side = p.T - minX < maxY - p.R ? 0 : 1;
					}
					if (direction == 1)
					{
						side = maxX - p.T < maxY - p.R ? 2 : 1;
					}
					if (direction == 2)
					{
						side = maxX - p.T < p.R - minY ? 2 : 3;
					}
					if (direction == 3)
					{
						side = p.T - minX < p.R - minY ? 0 : 3;
					}

					// Only the first corner met for each node gets a frame node; later corners of
					// the same node are dropped from ordered.
					if (visited[index])
					{
						ordered.ME(cell);
					}
					else
					{
						visited[index] = true;
						KSE bend = graph.IE();
						BendsOutput.M(bend);
						graph.TN(bend, size, size);
						if (direction == 0 && side == 0)
						{
							firstSide.M(bend);
						}
						else
						{
							sides[side].I(bend);
						}

						if (side == 0)
						{
							graph.LN(bend, minX - offset, p.R);
						}
						else if (side == 1)
						{
							graph.LN(bend, p.T, maxY + offset);
						}
						else if (side == 2)
						{
							graph.LN(bend, maxX + offset, p.R);
						}
						else if (side == 3)
						{
							graph.LN(bend, p.T, minY - offset);
						}

						ABE edge = graph.ZE(bend, n);
						graph.WN(edge, p);
					}
				}

				lastX = p.T;
				lastY = p.R;
			}

			for (JU fi = firstSide.JE(); fi.O; fi.G())
			{
				sides[0].M(fi.SE);
			}

			// the corners of the surrounding box
			for (int k = 0; k < 4; k++)
			{
				KSE corner = graph.IE();
				BendsOutput.M(corner);
				graph.TN(corner, size, size);
				sides[k].I(corner);
				sides[(k + 1) % 4].V(corner);
				if (k == 0)
				{
					graph.LN(corner, minX - offset, maxY + offset);
				}
				else if (k == 1)
				{
					graph.LN(corner, maxX + offset, maxY + offset);
				}
				else if (k == 2)
				{
					graph.LN(corner, maxX + offset, minY - offset);
				}
				else if (k == 3)
				{
					graph.LN(corner, minX - offset, minY - offset);
				}
			}

			// connect the nodes of each side
			for (int k = 0; k < 4; k++)
			{
				// Every side holds at least its two corners, so a first node always exists before
				// the loop advances.
				REE si = sides[k].OS();
				KSE current = si.RE;
				si.G();
				while (si.O)
				{
					KSE previous = current;
					current = si.RE;
					graph.ZE(previous, current);
					si.G();
				}
			}
		}


		public virtual void P(FZE graph) 
		{
			// iterator for the stored nodes
			REE it = BendsOutput.OS();

			for (; it.O; it.G())
			{
				graph.QE(it.RE);
			}
		}

	}
}
