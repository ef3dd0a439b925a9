namespace k
{
	using System;

	internal sealed class cFi : cXH
	{

		cXH activeLayer = null;
		cFW gravity;
		cFl rectangleArea;
		cFy ellipseArea;
		cHU circleArea;

		public cFi()
		{
			gravity = new cFW(1.0);
			rectangleArea = new cFl(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipseArea = new cFy();
			circleArea = new cHU();
		}


		/// <summary>
		/// Sets the strength of the gravity.
		/// </summary>
		public void a(double value)
		{
			gravity.a(value);
			cXc linear = new cXc(gravity, cXc.V, 0.0, 1000.0);
			linear.b(0.1);
			activeLayer = linear;
		}

		/// <summary>
		/// Sets the bounds to a rectangular region.
		/// </summary>
		/// <param name="xmin">lower left x coordinate</param>
		/// <param name="ymin">lower left y coordinate</param>
		/// <param name="width">range along x</param>
		/// <param name="height">range long y</param>
		/// <exception cref="ArgumentException">if width or height are not positive.</exception>
		public void O(double xmin,
								double ymin,
								double width,
								double height)
		{
			if (width <= 0 || height <= 0)
				throw new System.ArgumentException("Width and height must be > 0");
			// The padding is a third of the shorter side, clamped to [10, 50]. For example, 90×300
			// gives 30, and 600×600 gives 50. The rectangle is grown by the padding on each side,
			// so the interior region equals the requested bounds.
			double boundaryPadding = System.Math.Max(10, System.Math.Min((Math.Min(width, height) / 3), 50)); // padding inside
			rectangleArea.u(xmin - boundaryPadding, ymin - boundaryPadding, width + 2 * boundaryPadding, height + 2 * boundaryPadding);
			rectangleArea.e(boundaryPadding);
			cXc chain = new cXc(rectangleArea, cXc.w, 0, 1);
			chain.b(1);
			activeLayer = chain;
		}

		/// <summary>
		/// Sets the bounds to a circular region.
		/// </summary>
		/// <param name="cx">center x coordinate</param>
		/// <param name="cy">center y coordinate</param>
		/// <param name="radius">radius</param>
		/// <exception cref="ArgumentException">if the radius is not positive.</exception>
		public void j(double cx,
							  double cy,
							  double radius)
		{
			if (radius <= 0)
				throw new System.ArgumentException("Radius must be > 0");
			// The padding uses the same [10, 50] clamp. The radius is grown by the padding, so the
			// force begins at the requested radius.
			double padding = System.Math.Max(10, System.Math.Min(radius / 3, 50)); // padding inside
			circleArea.a(new cXi(cx, cy, 0.0));
			circleArea.a(radius + padding);
			circleArea.b(padding);
			cXc area = new cXc(circleArea, cXc.w, 0, 1);
			area.b(1);
			activeLayer = area;
		}

		/// <summary>
		/// Removes bounds from this layer.
		/// </summary>
		public void B()
		{
			activeLayer = null;
		}

		/// <summary>
		/// Without bounds or gravity set, f is returned unchanged.
		/// </summary>
		public cHS KK(cHO n, cHe e, cHr f)
		{
			if (activeLayer != null)
				return activeLayer.KK(n, e, f);
			return f;
		}

		/// <summary>
		/// Sets the boundary to the rectangle specified by the given values.
		/// </summary>
		/// <param name="xmin">lower left x coordinate</param>
		/// <param name="ymin">lower left y coordinate</param>
		/// <param name="width">range along x</param>
		/// <param name="height">range long y</param>
		public void p(
						   double xmin,
						   double ymin,
						   double width,
						   double height)
		{
			if (width <= 0 || height <= 0)
				throw new System.ArgumentException("width and height must be > 0");
			// The ellipse is grown by the padding like the rectangle and circle.
			double padding = System.Math.Max(10, System.Math.Min(System.Math.Min(width / 3, height / 3), 50)); // padding inside
			ellipseArea.b(padding);
			ellipseArea.a(new cXi(xmin + width * 0.5, ymin + height * 0.5, 0.0));
			ellipseArea.c(width * 0.5 + padding);
			ellipseArea.a(height * 0.5 + padding);
			cXc chain = new cXc(ellipseArea, cXc.w, 0, 1);
			chain.b(1);
			activeLayer = chain;
		}
	}

	/// <summary>
	/// Two dimensional rectangular constraint area.
	/// </summary>
	internal sealed class cFl : cXH, cHN
	{
		const double defaultPadding = 50.0;
		double minX;
		double minY;
		double width;
		double height;
		double centerX;
		double centerY;

		double ratio = 0.5;

		double gap = defaultPadding;

		/// <summary>
		/// Sets bounds.
		/// </summary>
		/// <param name="x0">The x0.</param>
		/// <param name="y0">The y0.</param>
		/// <param name="width0">The width0.</param>
		/// <param name="height0">The height0.</param>
		public void u(double x0, double y0, double width0, double height0)
		{
			minX = x0; minY = y0; width = width0; height = height0;
			centerX = minX + width / 2; centerY = minY + height / 2;
		}


		public double f()
		{
			return gap;
		}

		public void e(double value)
		{
			gap = value;
		}

		public double d()
		{
			return ratio;
		}

		public void d(double value)
		{
			ratio = value;
		}


		public double b()
		{
			return height;
		}

		public void b(double value)
		{
			height = value;
			centerY = minY + value / 2;
		}

		public double c()
		{
			return width;
		}

		public void f(double value)
		{
			width = value;
			centerX = minX + value / 2;
		}

		public double a()
		{
			return minX;
		}

		public void a(double value)
		{
			minX = value;
			centerX = value + width / 2;
		}

		public double e()
		{
			return minY;
		}

		public void c(double value)
		{
			minY = value;
			centerY = value + height / 2;
		}

		public cFl()
		{
			centerX = minX + width / 2;
			centerY = minY + height / 2;
		}

		/// <summary>
		/// The center is recomputed by u. The first two lines only reflect the zero fields.
		/// </summary>
		public cFl(double x0, double y0, double width0, double height0, double gravityGap)
		{
			centerX = minX + width / 2;
			centerY = minY + height / 2;
			u(x0, y0, width0, height0);
			gap = gravityGap;
		}

		public cHS KK(cHO n, cHe e, cHr f)
		{
			// A degenerate rectangle leaves the force unchanged.
			if (width <= 0 || height <= 0)
				return f;
			cHS position = n.h0();
			// The interior is the rectangle shrunk by gap on every side. Forces start at its edge
			// and grow by 1 per gap of overshoot. For example, with width 500 and gap 50,
			// halfWidth is 200.
			double halfWidth = (width - 2 * gap) / 2;	// half width of the interior region
			double halfHeight = (height - 2 * gap) / 2;	// half height of the interior region
			double dx = centerX - position.ex();
			double dy = centerY - position.ez();
			// The four corner tests come before the single-axis tests. A node beyond both interior
			// edges needs the combined corner force, not the x force alone.
			if (-dx > halfWidth && -dy > halfHeight)
			{
				Y(position.ex() - (centerX + halfWidth), position.ez() - (centerY + halfHeight), f);
				return f;
			}
			if (dx > halfWidth && -dy > halfHeight)
			{
				Y(-position.ex() + (centerX - halfWidth), position.ez() - (centerY + halfHeight), f);
				// Y works in the frame of the upper-right corner. Negating a component mirrors the
				// result to this corner's orientation.
				f.ey(-f.ex());
				return f;
			}
			if (dx > halfWidth && dy > halfHeight)
			{
				Y(-position.ex() + (centerX - halfWidth), -position.ez() + (centerY - halfHeight), f);
				f.ey(-f.ex());
				f.e0(-f.ez());
				return f;
			}
			if (-dx > halfWidth && dy > halfHeight)
			{
				Y(position.ex() - (centerX + halfWidth), -position.ez() + (centerY - halfHeight), f);
				f.e0(-f.ez());
				return f;
			}
			if (dx > 0)
			{
				if (dx > halfWidth)
				{
					// This returns early, so the y component keeps whatever f held before.
					f.ey((dx - halfWidth) / gap);
					return f;
				}
				f.ey(0);
			}
			else
			{
				if (-dx > halfWidth)
				{
					f.ey((dx + halfWidth) / gap);
					return f;
				}
				f.ey(0);
			}
			if (dy > 0)
			{
				if (dy > halfHeight)
					f.e0((dy - halfHeight) / gap);
				else
					f.e0(0);
			}
			else
			{
				if (-dy > halfHeight)
					f.e0((dy + halfHeight) / gap);
				else
					f.e0(0);
			}
			return f;
		}

		private void Y(double x, double y, cHr r)
		{
			double returnX = 0.0d, returnY = 0.0d;
			// range is the part of the gap where the corner force is rounded. With the defaults
			// ratio 0.5 and gap 50, range is 25.
			double range = gap * ratio;
			// If one overshoot beats the other by at least range, the node is treated as beyond a
			// single side. Only that axis gets a force.
			if (x - range >= y)
			{
				returnX = -x / gap;
			}
			else if (y - range >= x)
			{
				returnY = -y / gap;
			}
			else if (x < range && y < range && Math.Sqrt(x * x + y * y) <= range)
			{
				returnX = -x / gap;
				returnY = -y / gap;
			}
			else
			{
				// Blends the two sides along the diagonal. For x = y the root term equals range,
				// so diagonal = x - range·√½.
				double root = Math.Sqrt(range * range - (x - y) * (x - y) / 2);
				double diagonal = (x + y) / 2 - root * 0.7071067811865476;
				double scale = (diagonal + range) / (gap * range);
				returnX = (diagonal - x) * scale;
				returnY = (diagonal - y) * scale;
			}

			r.ey(returnX);
			r.e0(returnY);
		}

		public void So(cHe e, cHg g)
		{
			// Shifts all positions so the graph's reference point moves onto the rectangle's
			// center.
			double dPickedNodeX = centerX - g.dk();
			double dPickedNodeY = centerY - g.dl();
			HN cursor = g.@do().Hg();
			while (cursor.j)
			{
				cHg.Dey gwn = g.Gy(cursor.W);
				gwn.g(gwn.h1() + dPickedNodeX);
				gwn.f(gwn.h2() + dPickedNodeY);
				cursor.G();
			}
		}
	}

	/// <summary>
	/// Simple elliptic constraint area.
	/// </summary>
	internal sealed class cFy : cXH
	{
		private double padding;
		private double radiusX;
		private double radiusY;
		private cHS center;

		public cFy()
		{
			center = new cXi();
		}

		public double b()
		{
			return padding;
		}

		public void b(double value)
		{
			padding = value;
		}

		public double c()
		{
			return radiusX;
		}

		public void c(double value)
		{
			radiusX = value;
		}

		public double a()
		{
			return radiusY;
		}

		public void a(double value)
		{
			radiusY = value;
		}

		public cHS d()
		{
			return center;
		}

		public void a(cHS value)
		{
			center = value;
		}

		public cHS KK(cHO n, cHe e, cHr f)
		{
			cHS position = n.h0();
			// y is scaled by radiusX/radiusY, so the ellipse becomes a circle of radius radiusX.
			// The result is scaled back by this ratio afterwards.
			double yrowheight = radiusY / radiusX;
			double x = center.ex() - position.ex();
			double y = center.ez() - position.ez();
			y /= yrowheight;
			double distance = Math.Sqrt(x * x + y * y);
			double h = radiusX - padding;
			// A zero padding or a non-positive inner radius disables the force, and this also
			// prevents a division by zero below.
			if ((padding <= 0))
			{
				return f;
			}
			else
			{
				if (h <= 0)
				{
					return f;
				}
				else
				{
					if (distance < h)
					{
						return f;
					}
				}
			}

			// The force is 1 per padding of distance past the inner radius, pointing toward the
			// center.
			double p = (distance - h) / padding;
			double scaleX = x / distance * p;
			double scaleY = y / distance * p;
			scaleY *= yrowheight;
			f.ey(scaleX);
			f.e0(scaleY);
			f.e2(0);
			return f;
		}
	}

	internal sealed class cFa : cXp
	{
		public cFa(cHp graph1)
		{
			engine = graph1;
		}

		public MF a()
		{
			cFc graph = engine.ac();
			if (graph == null)
				return null;
			return (MF)graph.@do();
		}


		public Hg bU(object node)
		{
			if (node == null)
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
			else
			{
				MF graph = this.a();
				if (graph == null)
				{
					return null;
				}
				else
				{
					return graph.B(node);
				}
			}

		}


		public Hd u(object edge)
		{
			if (edge == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			else
			{
				MF graph = this.a();
				if (graph == null)
				{
					return null;
				}
				else
				{
					return graph.p(edge);
				}
			}

		}

		public cHO bU(Hg nodecursor)
		{
			Hg layoutNode = this.bU((object)nodecursor);
			if (layoutNode != null && layoutNode.V != null)
			{
				cFc graph = engine.ac();
				try
				{
					return graph.GP(layoutNode);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}

			return null;
		}

		private cHp engine;

		public override cHg.Dey Xq(cHg result, object cursorObj)
		{
			Hg curscorCast;

			if (cursorObj is Hg && ReferenceEquals(((Hg)cursorObj).V, a()))
			{
				curscorCast = (Hg)cursorObj;
			}
			else
			{
				curscorCast = this.bU(cursorObj);
			}

			if (curscorCast == null)
			{
				return null;
			}

			return result.Gy(curscorCast);
		}
	}

	internal class cFV : cHM
	{
		public cFV()
			: this(0.05, 0.03)
		{ }

		protected double N;
		protected double u;

		protected int time = int.MaxValue;
		protected long lWatchDog1 = long.MaxValue;

		public cFV(double pStr, double rStr)
		{
			N = pStr;
			u = rStr;
		}

		public virtual double e()
		{
			return N;
		}

		public virtual void c(double value)
		{
			N = value;
		}

		public virtual double b()
		{
			return u;
		}

		public virtual void d(double value)
		{
			u = value;
		}

		public virtual int c()
		{
			return time;
		}

		public virtual void a(int value)
		{
			// A value of 0 means no step limit.
			if (value == 0)
				time = int.MaxValue;
			else
				time = value;
		}

		/// <summary>
		/// Gets the maximal computation time the layer is allowed to use (in ms).
		/// </summary>
		public virtual long d()
		{
			return lWatchDog1;
		}

		/// <summary>
		/// Sets the maximal computation time the layer is allowed to use (in ms).
		/// </summary>
		public virtual void a(long value)
		{
			// A value of 0 means no time limit.
			if (value == 0)
				lWatchDog1 = long.MaxValue;
			else
				lWatchDog1 = value;
		}

		public virtual double DG(cHe pEdge)
		{
			if (Dr(pEdge))
			{
				return 1;
			}

			// distRatioA maps the value dp from [N, 1] onto [1, 0]. When N is 1 this divides by
			// zero.
			double delta = 1 - N;
			double distRatioA = 1 - (pEdge.d().dp() - N) / delta;
			double distRatioB = 0.0;

			if (time > 0 && time < int.MaxValue)
				distRatioB = pEdge.c() / (double) time;

			double ratio = Math.Max(distRatioA, distRatioB);
			double timeRatio = 0.0;

			if (lWatchDog1 > 0 && lWatchDog1 < long.MaxValue)
			{
				timeRatio = (((cFd) pEdge.m()).Hs()) / (double) lWatchDog1;
			}

			ratio = Math.Max(ratio, timeRatio);
			if (ratio < 0)
				ratio = 0;
			// The ratio is kept below 1, so a value of 1 stays reserved for edges where Dr reports
			// done.
			if (ratio > 1)
				ratio = 0.9999999;
			return ratio;
		}

		/// <summary>
		/// Checks whether the computation for a given edge is done.
		/// </summary>
		/// <param name="edge">the edge</param>
		public virtual bool Dr(cHe edge)
		{
			// An edge is done when there are fewer than two nodes, or when the time or step limit
			// is reached. It is also done when dp has fallen below N and df has fallen below u.
			if ((edge.d().@do().h >= 2))
			{
				if ((((cFd) edge.m()).Hs() > lWatchDog1))
				{
					return true;
				}

				if (edge.c() >= time)
				{
					return true;
				}

				if (edge.d().dp() >= N)
				{
					return false;
				}

				return edge.d().df() < u;
			}

			return true;
		}
	}

	internal sealed class cFd : cHp
	{
		#region Private members

		private bool stopped;
		private long busyTime;
		private long sleepTime;
		private long stepStart;
		private bool waiting;
		private bool stepRunning;
		private readonly object waitLock;

		/// <summary>
		/// Inner stop watch.
		/// </summary>
		private long startTime;

		private cXO controller;
		private bool finished;
		private bool running;
		private bool pauseRequested;
		private readonly object stateLock;

		long stepBegin;
		long stepBudget;

		int skippedSteps;
		long lastEstimate;


		public cFd()
			: this(true)
		{ }

		#endregion


		#region Properties

		double timeRatio = 0.9;
		bool eventsAllowed = true;
		long stepsPerCheck = 1;

		#endregion

		public cFd(bool pauseable)
			: base(pauseable)
		{
			waitLock = new object();
			controller = new cFO();
			stateLock = new object();
			cFV defaultLayer = new cFV();
			base.a(defaultLayer);
		}

		public override void XD(Xa g)
		{
			startTime = Hr.H();
			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 478, 404);
			try
			{
				if (pauseRequested)
				{
					return;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(monitor);
			}

			a(false);
			busyTime = 0;
			sleepTime = 0;
			Z();
			base.XD(g);
		}

		public override void Nw(Xa g)
		{
			startTime = Hr.H();


			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 982, 924);
			try
			{
				// A pause request ahead of the start marks the run finished at once, so HH will
				// not wait.
				if (pauseRequested)
				{
					running = false;
					finished = true;
					QB.DDA.h<object>(stateLock, '\u029A', '\u0287');
					return;
				}
				running = true;
				finished = false;
			}
			finally
			{
				System.Threading.Monitor.Exit(monitor);
			}

			try
			{
				base.Nw(g);
			}
			finally
			{
				object endMonitor = stateLock;
				cHj.DeB.N<object>(endMonitor, 692, 766);
				try
				{
					running = false;
					finished = true;
					QB.DDA.h<object>(stateLock, '\u0094', '\u0089');
				}
				finally
				{
					caB.h<object>(endMonitor, '\u0149', 338);
				}
			}
		}

		/// <summary>
		/// Sleeps for a while when the busy time exceeds the reserved share.
		/// </summary>
		private void H()
		{
			// Sleeps in 50 ms slices while the busy time exceeds the share allowed by timeRatio.
			if ((busyTime * (1.0 - timeRatio) > sleepTime * timeRatio))
			{
				long tempTime = Hr.H();
				try
				{
					try
					{
						Hr.x((long) 50);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.H();
					}
				}
				finally
				{
					sleepTime += Hr.H() - tempTime;
				}
			}
		}

		protected override bool XD()
		{
			if (i())
			{
				return true;
			}
			if (controller.Xq())
			{
				return false;
			}
			if (controller.XT())
			{
				return false;
			}
			// When events are off, the step is cut short once the time budget of the current bN
			// call is used.
			if (!e() && Q())
			{
				return true;
			}
			if (!aj().Dr(t()))
			{
				return false;
			}
			// When events are off, the method returns and a later B call resumes it, instead of
			// blocking the thread.
			if (!e())
			{
				waiting = true;
				return true;
			}

			object monitor = waitLock;
			System.Threading.Monitor.Enter(monitor);
			try
			{
				waiting = true;
				// Loops to absorb spurious wakeups. Only B clears waiting.
				while (true)
				{
					if (!waiting)
					{
						break;
					}
					try
					{
						jS.b<object>(waitLock, 263, 316);
					}
					catch (Exception)
					{
						zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.H();
					}
				}
			}
			finally
			{
				caB.h<object>(monitor, '\u02DB', 704);
			}

			if (i())
			{
				return true;
			}
			// The busy time for the next step is measured from here.
			Z();
			return false;
		}

		private bool Q()
		{
			if (f())
			{
				return true;
			}
			else
			{
				// The clock is read only every stepsPerCheck skipped steps, to keep its cost low.
				if (skippedSteps > stepsPerCheck)
				{
					long deadline = stepBegin + stepBudget;
					long now = Hr.H();
					R(now, deadline);
					skippedSteps = 0;
					lastEstimate = now;

					return now >= deadline;
				}
			}

			return false;
		}

		/// <summary>
		/// Estimates the number of steps that fit into the remaining time.
		/// </summary>
		private void R(long start1, long stop1)
		{
			if (!f())
			{
				// skippedSteps is always positive here, because Q only calls R after the count
				// exceeds stepsPerCheck.
				long timePerStep = (start1 - lastEstimate) / skippedSteps;
				long remaining = stop1 - start1;

				if (timePerStep > 0 && remaining > 0)
				{
					// +1 keeps at least one step between checks.
					stepsPerCheck = remaining / timePerStep + 1;
				}
			}
		}

		protected override void Dc(int g)
		{
			base.Dc(g);
			if (controller.Xq())
			{
				controller.DP(K);
				return;
			}
			else
			{
				if (controller.XT())
				{
					controller.Dl(K);
					i();
					return;
				}
			}
		}

		/// <summary>
		/// Wakes up the waiting computation.
		/// </summary>
		public void B()
		{
			object monitor = waitLock;
			cHj.DeB.N<object>(monitor, 172, 230);
			try
			{
				if (waiting)
				{
					waiting = false;
					QB.DDA.h<object>(waitLock, '\u0389', '\u0394');
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(monitor);
			}
			startTime = Hr.H();
		}

		protected override void XG()
		{
			if (e())
			{
				R();
				base.XG();
				H();
				Z();
			}
			else
			{
				skippedSteps++;
			}
		}

		private void R()
		{
			busyTime += Hr.H() - stepStart;
			stepRunning = false;
		}

		private void Z()
		{
			stepStart = Hr.H();
			stepRunning = true;
		}

		public cXO h()
		{
			return controller;
		}

		public void a(cXO value)
		{
			controller = value;
		}

		public void a(cXr listener)
		{
			controller.Dy(listener);
		}

		public bool n()
		{
			return stepRunning;
		}

		/// <summary>
		/// Set this graph to a paused state.
		/// </summary>
		public void Hj()
		{
			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 21, 95);
			try
			{
				pauseRequested = true;
				stopped = true;
			}
			finally
			{
				caB.h<object>(monitor, '\u0356', 845);
			}

			// Wakes a waiting worker so it can see the stop flag.
			if (f())
				B();
		}

		public void HH()
		{
			this.Hj();
			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 914, 984);
			try
			{
				// Blocks until Nw's finally block marks the run finished.
				while (running && !finished)
				{
					try
					{
						jS.b<object>(stateLock, 657, 682);
					}
					catch (Exception)
					{
						continue;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(monitor);
			}
		}


		/// <summary>
		/// Gets the time ratio for reserving time to the worker thread.
		/// </summary>
		public double m()
		{
			return timeRatio;
		}
		/// <summary>
		/// Sets the time ratio for reserving time to the worker thread.
		/// </summary>
		public void a(double value)
		{
			timeRatio = value;
		}

		internal void a(bool value)
		{
			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 849, 795);
			try
			{
				stopped = value;
			}
			finally
			{
				System.Threading.Monitor.Exit(monitor);
			}
		}

		/// <summary>
		/// Gets whether the force-directed layouter is stopped or not.
		/// </summary>
		/// <returns>true if this is stopped, false otherwise</returns>
		public bool i()
		{
			bool result;
			object monitor = stateLock;
			cHj.DeB.N<object>(monitor, 352, 298);
			try
			{
				result = stopped;
			}
			finally
			{
				caB.h<object>(monitor, '\u03D3', 968);
			}
			return result;
		}

		/// <summary>
		/// Computes whether the worker thread is waiting or not.
		/// </summary>
		/// <returns>true if this is waiting, false otherwise</returns>
		public bool f()
		{
			bool result;
			object monitor = waitLock;
			cHj.DeB.N<object>(monitor, 767, 693);
			try
			{
				result = waiting;
			}
			finally
			{
				caB.h<object>(monitor, '\u037C', 871);
			}
			return result;
		}

		/// <summary>
		/// Gets the start time of the layout.
		/// </summary>
		/// <returns>the start time of the layout in ms</returns>
		public long k()
		{
			return startTime;
		}

		/// <summary>
		/// Gets the elapsed time since layout start.
		/// </summary>
		/// <returns>the elapsed time in ms</returns>
		internal long Hs()
		{
			return Hr.H() - startTime;
		}

		public bool e()
		{
			return eventsAllowed;
		}

		public void b(bool value)
		{
			eventsAllowed = value;
		}

		public cHO a(object node)
		{
			cHg graph = ah();
			if (graph == null)
				return null;
			return h().Xq(graph, node);
		}

		public cF a(Hg node)
		{
			cHO layoutNode = a((object)node);
			if (layoutNode != null)
			{
				cHS position = layoutNode.h0();
				return new cF(position.ex(), position.ez());
			}

			try
			{
				return ((Xa) node.V).n(node);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public cil.DKG a(Xa graph1)
		{
			cFd.DQK layoutEvent = new cFd.DQK(this, graph1);
			layoutEvent.Y();
			return layoutEvent;
		}

		private sealed class DQK : cil.DKG
		{
			private readonly Xa graph;
			private int step;
			private readonly cFd parent;

			public DQK(cFd gParent, Xa gp)
			{
				parent = gParent;
				graph = gp;
			}

			public void Y()
			{
				parent.b(false);
				parent.c(graph);
				step = 0;
			}

			public void bN(long pl)
			{
				// The budget and reference time must be set before stepping, because Q and R
				// measure against them.
				parent.stepBudget = pl;
				parent.stepBegin = Hr.H();
				parent.lastEstimate = parent.stepBegin;
				step = ((cHp)parent).a(step);
			}

			public void Xy()
			{
				parent.Hj();
				parent.DS(graph);
			}
		}
	}


	internal sealed class cFj : cFV
	{
		private double better;
		public cFj()
		{
			a(long.MaxValue);
			b(1.0);
		}

		public double a()
		{
			return better;
		}

		public void b(double value)
		{
			better = value;
			SetGapOfForceMinima(better);
		}

		private void SetGapOfForceMinima(double gap)
		{
			// gap 0 gives N = 0.5 and u = 0.2. gap 1 gives N = 0.02 and u = 0.02. Values in
			// between interpolate linearly.
			double max1 = 0.02, max2 = 0.5;
			double gap1 = max2 - max1;
			c(max2 - gap1 * gap);

			double min1 = 0.02, min2 = 0.2;
			double gap2 = min2 - min1;
			d(min2 - gap2 * gap);
		}
	}

	/// <summary>
	/// Abstract base class for forces that sum up the forces of several layers.
	/// </summary>
	internal abstract class cFK : cXH
	{
		private cHr temp;

		protected abstract HQ XA(cHO p0, cHe p1);

		/// <summary>
		/// Computes the force in the force field created by this layer.
		/// </summary>
		/// <param name="n">node interval</param>
		/// <param name="e">edge interval</param>
		/// <param name="f">the vector to store the result in</param>
		/// <returns>the result vector f</returns>
		public virtual cHS KK(cHO n, cHe e, cHr f)
		{
			HQ ms = XA(n, e);
			if (ms == null)
			{
				return f;
			}
			else
			{
				if (ms.H)
				{
					return f;
				}
				else
				{
					// temp is reset before each layer so each layer writes into a fresh vector,
					// and its result is added to f.
					int i = 0;
					while (i < ms.j)
					{
						cXH layer = (cXH) ms.V(i);
						temp.XV();
						f.DU(layer.KK(n, e, temp));
						i++;
					}
				}
			}

			return f;
		}

		public cFK()
		{
			temp = new cXi();
		}
	}

	internal abstract class cFt : cFK
	{
		protected override HQ XA(cHO a, cHe b)
		{
			Xa graph = b.d().@do();
			HV regions = bK(graph);
			if (regions == null)
			{
				// Nodes without a region list contribute no force.
				return Xr.b;
			}
			else
			{
				HQ res = (HQ) regions.F(a.h8());
				if (res == null)
				{
					return Xr.b;
				}
				else
				{
					return res;
				}
			}
		}

		protected abstract HV bK(Xa p0);
	}

	internal class cFN : cXH
	{
		/// <summary>
		/// Computes the edge forces only.
		/// </summary>
		/// <param name="n">the node</param>
		/// <param name="e">the edge to compute the attraction for</param>
		/// <param name="f">the vector to store the result in</param>
		/// <returns>the result vector f</returns>
		public virtual cHS KK(cHO n, cHe e, cHr f)
		{
			cHS pos1 = n.h0();
			// The result is written to the third component only. The sign opposes the node's
			// current value.
			f.e2(-pos1.e1() * cFF.C(e.h(), factor));
			return f;
		}

		public virtual int b()
		{
			return factor;
		}

		public virtual void a(int value)
		{
			factor = value;
		}

		private int factor = 1;

		public sealed class DQm : cFN
		{
			private double weight = 1.0d;

			public override cHS KK(cHO n, cHe e, cHr f)
			{
				base.KK(n, e, f);
				if (n.hw())
				{
					f.DK(weight);
				}

				return f;
			}

			public double a()
			{
				return weight;
			}

			public void a(double value)
			{
				weight = value;
			}
		}
	}

	internal sealed class cFe : cXH
	{
		public cHS KK(cHO n, cHe e, cHr f)
		{
			// Random jitter in [-1, 1] on each axis.
			f.KA(e.j().W(- 1, 1), e.j().W(- 1, 1), e.j().W(- 1, 1));
			return f;
		}
	}
}
