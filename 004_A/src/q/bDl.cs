/*
 * Holds a rectangle and an inset margin, and h gives a graph position an offset pointing back
 * toward the center once it passes the inner rectangle, using del for the four corners. Ga shifts
 * every node row by the gap between this center and diagram.ip()/iq(). Setters keep the cached
 * center in step with left, top, width and height.
 */
namespace q
{
	
	sealed class bDl : xG, xx
	{
		private double width;
		private double height;
		private double left;
		private double top;
		private double centerX;
		private double centerY;
		private double ratio = 0.5;
		private double margin = 50;
		/// <summary>
		/// The fields are still zero here, so the center starts at (0, 0) until H or a setter runs.
		/// </summary>
		public bDl()
		{
			this.centerX = this.left + this.width / 2;
			this.centerY = this.top + this.height / 2;
		}
		/// <summary>
		/// The first two lines read zero fields; H then sets the real bounds and center, and radius
		/// becomes the margin.
		/// </summary>
		public bDl(double x, double y, double width, double height, double radius)
		{
			this.centerX = this.left + this.width / 2;
			this.centerY = this.top + this.height / 2;
			H(x, y, width, height);
			this.margin = radius;
		}
		public void  H(double X, double Y, double W, double H)
		{
			this.left = X;
			this.top = Y;
			this.width = W;
			this.height = H;
			
			this.centerX = left + width / 2;
			this.centerY = top + height / 2;
		}
		public ZS h(xy graph, xi context, Zu dest)
		{
			// A zero or negative width or height leaves dest as passed in.
			if (width > 0 && height > 0)
			{
				ZS pos = graph.gp();
				// dx and dy are the half-extents of the inner rectangle; with width 200 and the
				// default margin 50, dx is 50.
				double dx = width / 2 - margin;
				double dy = height / 2 - margin;
				double rx = centerX - pos.gh();
				double ry = centerY - pos.gi();
				/* check if node is in corner */
				if ((-rx > dx) && (-ry > dy))
				{
					// del receives both overshoots as positive distances beyond the inner corner;
					// the other corners mirror them the same way and then flip the signs del
					// wrote.
					del(pos.gh() - (centerX + dx), pos.gi() - (centerY + dy), dest);
					return dest;
				}
				if ((rx > dx) && (-ry > dy))
				{
					del(-pos.gh() + (centerX - dx), pos.gi() - (centerY + dy), dest);
					dest.hv(-dest.gh());
					return dest;
				}
				if ((rx > dx) && (ry > dy))
				{
					del(-pos.gh() + (centerX - dx), -pos.gi() + (centerY - dy), dest);
					dest.hv(-dest.gh());
					dest.hw(-dest.gi());
					return dest;
				}
				if ((-rx > dx) && (ry > dy))
				{
					del(pos.gh() - (centerX + dx), -pos.gi() + (centerY - dy), dest);
					dest.hw(-dest.gi());
					return dest;
				}
				// Only one axis can be past its half-extent here, because both is a corner case.
				// For example, left 0, width 200, margin 50 and position 20 give rx 80 and hv((80
				// - 50) / 50) = 0.6.
				if (rx > 0)
				{
					if (rx > dx)
					{
						dest.hv((rx - dx) / margin);
						return dest;
					}
					dest.hv(0);
				}
				else
				{
					if (-rx > dx)
					{
						dest.hv((rx + dx) / margin);
						return dest;
					}
					dest.hv(0);
				}
				if (ry > 0)
				{
					if (ry > dy)
					{
						dest.hw((ry - dy) / margin);
						return dest;
					}
					dest.hw(0);
				}
				else
				{
					if (-ry > dy)
					{
						dest.hw((ry + dy) / margin);
						return dest;
					}
					dest.hw(0);
				}
				return dest;
			}
			return dest;
		}
		/// <summary> Calculates offset for a node's corner</summary>
		private void  del(double x, double y, Zu dest)
		{
			double dx = 0, dy = 0;
			double f = margin * ratio;
			
			// f is margin * ratio, 25 by default; when one overshoot exceeds the other by at least
			// f, the position is pushed back along that axis alone, so x 40 and y 10 give dx =
			// -0.8.
			if (x - f >= y)
			{
				dx = -x / margin;
			}
			else if (y - f >= x)
			{
				dy = -y / margin;
			}
			else if (x < f && y < f && iJ.u(x * x + y * y, '5', 107) <= f)
			{
				dx = -x / margin;
				dy = -y / margin;
			}
			else
			{
				// Overshoots of similar size fall through to this blend, where both components
				// come from tx and are scaled by o.
				double z = iJ.u(f * f - (x - y) * (x - y) / 2, '!', 127);
				
				double tx = (x + y) / 2 - z * 0.7071067811865476;
				double o = (tx + f) / (margin * f);
				dx = (tx - x) * o;
				dy = (tx - y) * o;
			}
			dest.hv(dx);
			
			dest.hw(dy);
		}
		public void  Ga(xi context, xl diagram)
		{
			// Every row moves by the same dx and dy, so relative positions are kept.
			double dx = centerX - diagram.ip();
			double dy = centerY - diagram.iq();
			Pr it = diagram.it().Ej();
			while (it.x)
			{
				xl.oa row = diagram.fK(it.T);
				row.g(row.gq() + dx);
				row.f(row.gr() + dy);
				it.X();
			}
		}

		public double d()
		{
			return this.ratio;
		}
		public void  d(double value)
		{
			this.ratio = value;
		}
		/// <summary>
		/// The accessor pairs do not match by name: f() returns margin but f(double) sets width,
		/// c() returns width but c(double) sets top, and e() returns top but e(double) sets margin.
		/// </summary>
		public double f()
		{
			return this.margin;
		}
		public void  e(double value)
		{
			this.margin = value;
		}
		public double b()
		{
			return this.height;
		}
		public void  b(double value)
		{
			this.height = value;
			this.centerY = top + value / 2;
		}
		public double c()
		{
			return this.width;
		}
		public void  f(double value)
		{
			this.width = value;
			
			this.centerX = left + value / 2;
		}
		public double a()
		{
			return this.left;
		}
		public void  a(double value)
		{
			this.left = value;
			
			this.centerX = value + width / 2;
		}
		public double e()
		{
			return this.top;
		}
		public void  c(double value)
		{
			this.top = value;
			this.centerY = value + height / 2;
		}
	}
}
