using System;

namespace E
{
	/// <summary>
	/// An abstract visitor that records layout values and delivers them to the callbacks of a graph.
	/// </summary>
	abstract class HHZ : HHk
	{
		/// <summary>
		/// The registered listeners; also guards all recorded data.
		/// </summary>
		private readonly Sr listeners;

		protected HBZ M;

		/// <summary>
		/// The map storing the widths of the edges.
		/// </summary>
		private SF edgeWidths;

		/// <summary>
		/// The map storing the minimal widths of the nodes.
		/// </summary>
		private SF minWidths;

		/// <summary>
		/// The map storing the minimal heights of the nodes.
		/// </summary>
		private SF minHeights;

		/// <summary>
		/// The map storing the x-coordinates of the nodes.
		/// </summary>
		private SF xCoordinates;

		/// <summary>
		/// The map storing the y-coordinates of the nodes.
		/// </summary>
		private SF yCoordinates;

		/// <summary>
		/// The map storing the widths of the nodes.
		/// </summary>
		private SF widths;

		/// <summary>
		/// The map storing the heights of the nodes.
		/// </summary>
		private SF heights;

		/// <summary>
		/// The set containing the marked nodes.
		/// </summary>
		private Sr markedNodes;

		/// <summary>
		/// The map storing the bounding boxes of the subgraphs.
		/// </summary>
		private SF subgraphBounds;

		/// <summary>
		/// The map storing the reference points of the nodes.
		/// </summary>
		private SF referencePoints;

		/// <summary>
		/// Returns the callback for the given edge.
		/// </summary>
		/// <param name="gl">The graph.</param>
		/// <param name="e">The edge.</param>
		/// <returns>The edge callback, or <code>null</code> if none is registered for this edge.</returns>
		public abstract HBe.pFU FR(HBe gl, object e);

		/// <summary>
		/// Returns the callback for the given node.
		/// </summary>
		/// <param name="gl">The graph.</param>
		/// <param name="n">The node.</param>
		/// <returns>The node callback, or <code>null</code> if none is registered for this node.</returns>
		public abstract HBe.pFR Fk(HBe gl, object n);

		/// <summary>
		/// Registers a listener.
		/// </summary>
		/// <param name="listener">The listener to add.</param>
		public virtual void sg(HHF listener)
		{
			//lock synchronization
			lock ( listeners ) {
				listeners.Add(listener);
			}
		}

		/// <summary>
		/// Notifies and removes all registered listeners.
		/// </summary>
		/// <param name="gl">The graph context.</param>
		public virtual void sH(HBX gl)
		{
			//lock synchronization
			lock ( listeners ) {
				// Each listener is removed from the set before its callback runs, so every
				// listener is notified at most once and the set is empty once the loop finishes.
				SI listenerIterator = ((Sv)listeners).g();
				while ( listenerIterator.F ) {
					try {
						HHF listener = (HHF)listenerIterator.F();
						listenerIterator.e();
						listener.Fd();
					} catch ( System.Exception ex ) {
						// Any exception thrown by a listener is wrapped and rethrown; the
						// remaining listeners stay registered and are not notified.
						throw new System.Exception(uG.U<System.Exception>(ex, 970, 'Ϲ'));
					}
				}
			}
			// This runs outside the lock, so it is reached even when there are no listeners. It is
			// skipped only when a listener throws.
			gl.B().G();
		}

		/// <summary>
		/// Records the width of an edge.
		/// </summary>
		/// <param name="e">The edge.</param>
		/// <param name="newWidth">The new width.</param>
		public virtual void FI(HZ e, double newWidth)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( e == null ) {
					throw new System.ArgumentNullException("Edge must not be null");
				}
				edgeWidths.U(e, newWidth);
			}
		}

		/// <summary>
		/// Records the minimal width of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="newWidth">The new minimal width of the node.</param>
		public virtual void FM(SN n, double newWidth)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				minWidths.U(n, newWidth);
			}
		}

		/// <summary>
		/// Records the minimal height of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="newHeight">The new minimal height of the node.</param>
		public virtual void Fq(SN n, double newHeight)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				minHeights.U(n, newHeight);
			}
		}

		/// <summary>
		/// Records the x-coordinate of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="x">The x-coordinate.</param>
		public virtual void FN(SN n, double x)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				xCoordinates.U(n, x);
			}
		}

		/// <summary>
		/// Records the y-coordinate of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="y">The y-coordinate.</param>
		public virtual void Fa(SN n, double y)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				yCoordinates.U(n, y);
			}
		}

		/// <summary>
		/// Records the new width of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="newWidth">The new width of the node.</param>
		public virtual void Fv(SN n, double newWidth)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				widths.U(n, newWidth);
			}
		}

		/// <summary>
		/// Records the new height of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="newHeight">The new height of the node.</param>
		public virtual void Fs(SN n, double newHeight)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				heights.U(n, newHeight);
			}
		}

		/// <summary>
		/// Marks a node so that it is reported when the recorded data is delivered.
		/// </summary>
		/// <param name="n">The node to mark.</param>
		public virtual void so(SN n)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				markedNodes.Add(n);
			}
		}

		/// <summary>
		/// Records the bounding box of a subgraph.
		/// </summary>
		/// <param name="node">The node that represents the subgraph.</param>
		/// <param name="box">The new bounding box of the subgraph.</param>
		public virtual void FJ(SN node, HBT box)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( node == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				subgraphBounds.U(node, box);
			}
		}

		/// <summary>
		/// Records the reference point of a node.
		/// </summary>
		/// <param name="n">The node.</param>
		/// <param name="x">The x-coordinate of the reference point.</param>
		/// <param name="y">The y-coordinate of the reference point.</param>
		public virtual void HU(SN n, double x, double y)
		{
			//lock synchronization
			lock ( listeners ) {
				if ( n == null ) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				referencePoints.U(n, new SX.VT(x, y));
			}
		}

		/// <summary>
		/// Checks whether any listeners are registered.
		/// </summary>
		/// <returns><code>true</code> if at least one listener is registered.</returns>
		public virtual bool Fb()
		{
			bool hasListeners;
			//lock synchronization
			lock ( listeners ) {
				hasListeners = listeners.i > 0;
			}
			return hasListeners;
		}

		/// <summary>
		/// Checks whether there is recorded data that has not been delivered yet.
		/// </summary>
		/// <returns><code>true</code> if any data is pending.</returns>
		public virtual bool Fc()
		{
			bool hasPendingData;
			//lock synchronization
			lock ( listeners ) {
				// All the node, edge and subgraph maps and the marked set count as pending data.
				// Reference points are checked through their emptiness flag instead of their
				// count.
				if ( !referencePoints.t || widths.gc() > 0 || yCoordinates.gc() > 0 || xCoordinates.gc() > 0
					|| minHeights.gc() > 0 || minWidths.gc() > 0 || edgeWidths.gc() > 0
					|| markedNodes.i > 0 || heights.gc() > 0 || subgraphBounds.gc() > 0 ) {
					hasPendingData = true;
				} else {
					hasPendingData = false;
				}
			}
			return hasPendingData;
		}

		/// <summary>
		/// Delivers all recorded data to the callbacks of the graph and clears it.
		/// </summary>
		/// <param name="gl">The graph context.</param>
		public virtual void se(HBX gl)
		{
			//lock synchronization
			lock ( listeners ) {
				HBe graph = gl.B();
				// Delivery order matters. Minimal sizes go first, then x-coordinates, reference
				// points, y-coordinates, sizes, subgraph bounds, edge widths and marked nodes. A
				// node with both an x-coordinate and a reference point ends up with the reference
				// point's x. A node with both a reference point and a y-coordinate ends up with
				// the recorded y.
				if ( !minWidths.t ) {
					SI minWidthIterator = ((Sv)minWidths.HP()).g();
					while ( minWidthIterator.F ) {
						yv minWidthEntry = (yv)minWidthIterator.F();
						SN node = (SN)minWidthEntry.O;
						HBe.pFR nodeCallback = Fk(graph, node);
						// Entries for nodes that have no callback are dropped silently, because
						// the map is cleared regardless.
						if ( nodeCallback != null ) {
							nodeCallback.e(SC.D((System.IConvertible)minWidthEntry.l));
						}
					}
					// The map is cleared only after its iteration finishes. If a callback throws,
					// this map and every later map keep their entries and are delivered on the
					// next call.
					minWidths.gd();
				}
				if ( !minHeights.t ) {
					SI minHeightIterator = ((Sv)minHeights.HP()).g();
					while ( minHeightIterator.F ) {
						yv minHeightEntry = (yv)minHeightIterator.F();
						SN node = (SN)minHeightEntry.O;
						HBe.pFR nodeCallback = Fk(graph, node);
						if ( nodeCallback != null ) {
							nodeCallback.d(SC.D((System.IConvertible)minHeightEntry.l));
						}
					}
					minHeights.gd();
				}
				if ( !xCoordinates.t ) {
					SI xIterator = ((Sv)xCoordinates.HP()).g();
					while ( xIterator.F ) {
						yv xCoordinateEntry = (yv)xIterator.F();
						HBe.pFR nodeCallback = Fk(graph, (SN)xCoordinateEntry.O);
						if ( nodeCallback != null ) {
							nodeCallback.g(SC.D((System.IConvertible)xCoordinateEntry.l));
						}
					}
					xCoordinates.gd();
				}
				if ( !referencePoints.t ) {
					SI referenceIterator = ((Sv)referencePoints.HP()).g();
					while ( referenceIterator.F ) {
						yv referenceEntry = (yv)referenceIterator.F();
						SN node = (SN)referenceEntry.O;
						HBe.pFR nodeCallback = Fk(graph, node);
						if ( nodeCallback != null ) {
							// The x part of a reference point goes through the same setter as a
							// plain x-coordinate, and the y part through the same setter as a
							// plain y-coordinate.
							SX.VT point = (SX.VT)referenceEntry.l;
							nodeCallback.g(point.M);
							nodeCallback.f(point.t);
						}
					}
					referencePoints.gd();
				}
				if ( !yCoordinates.t ) {
					SI yIterator = ((Sv)yCoordinates.HP()).g();
					while ( yIterator.F ) {
						yv yCoordinateEntry = (yv)yIterator.F();
						HBe.pFR nodeCallback = Fk(graph, (SN)yCoordinateEntry.O);
						if ( nodeCallback != null ) {
							nodeCallback.f(SC.D((System.IConvertible)yCoordinateEntry.l));
						}
					}
					yCoordinates.gd();
				}
				if ( !widths.t ) {
					SI widthIterator = ((Sv)widths.HP()).g();
					while ( widthIterator.F ) {
						yv widthEntry = (yv)widthIterator.F();
						HBe.pFR nodeCallback = Fk(graph, (SN)widthEntry.O);
						if ( nodeCallback != null ) {
							nodeCallback.b(SC.D((System.IConvertible)widthEntry.l));
						}
					}
					widths.gd();
				}
				if ( !heights.t ) {
					SI heightIterator = ((Sv)heights.HP()).g();
					while ( heightIterator.F ) {
						yv heightEntry = (yv)heightIterator.F();
						HBe.pFR nodeCallback = Fk(graph, (SN)heightEntry.O);
						if ( nodeCallback != null ) {
							nodeCallback.a(SC.D((System.IConvertible)heightEntry.l));
						}
					}
					heights.gd();
				}
				if ( !subgraphBounds.t ) {
					SI subgraphsIterator = ((Sv)subgraphBounds.HP()).g();
					while ( subgraphsIterator.F ) {
						yv subgraphEntry = (yv)subgraphsIterator.F();
						HBe.pFR subgraphCallback = Fk(graph, (SN)subgraphEntry.O);
						if ( subgraphCallback != null ) {
							subgraphCallback.c((HBT)subgraphEntry.l);
						}
					}
					subgraphBounds.gd();
				}
				if ( !edgeWidths.t ) {
					SI edgesIterator = ((Sv)edgeWidths.HP()).g();
					while ( edgesIterator.F ) {
						yv edgeWidthEntry = (yv)edgesIterator.F();
						HZ edge = (HZ)edgeWidthEntry.O;
						HBe.pFU edgeCallback = FR(graph, edge);
						if ( edgeCallback != null ) {
							edgeCallback.a(SC.D((System.IConvertible)edgeWidthEntry.l));
						}
					}
					edgeWidths.gd();
				}
				// Marked nodes carry no value. Each one only triggers a single notification on its
				// callback.
				if ( !((Sv)markedNodes).g ) {
					SI nodesIterator = ((Sv)markedNodes).g();
					while ( nodesIterator.F ) {
						SN node = (SN)nodesIterator.F();
						HBe.pFR nodeCallback = Fk(graph, node);
						if ( nodeCallback != null ) {
							nodeCallback.h();
						}
					}
					markedNodes.Clear();
				}
			}
		}

		/// <summary>
		/// Initializes a new <see cref="E.HHZ" /> instance with empty data.
		/// </summary>
		public HHZ()
		{
			listeners = new Sy();
			edgeWidths = new oB();
			minWidths = new oB();
			minHeights = new oB();
			xCoordinates = new oB();
			yCoordinates = new oB();
			widths = new oB();
			heights = new oB();
			markedNodes = new Sy();
			subgraphBounds = new oB();
			referencePoints = new oB();
		}

		/// <summary>
		/// Parses a number with the given format provider.
		/// </summary>
		internal static double Y<T0, T1>(T1 text, T0 provider, char key, int seed) where T0 : System.IFormatProvider where T1 : class
		{
			// Only the text and the provider are used. The key and seed parameters are ignored.
			return double.Parse((string)(object)text, provider);
		}
	}

	/// <summary>
	/// An abstract base class that holds nodes, an edge width map and a Gaussian kernel map.
	/// </summary>
	internal abstract class HSo : HSB
	{
		/// <summary>
		/// The nodes to perform the traversals on.
		/// </summary>
		protected Sr i;

		/// <summary>
		/// The widths of the edges to perform the traversals on.
		/// </summary>
		protected HSH btu;

		/// <summary>
		/// The Gaussian weights to perform the traversals on.
		/// </summary>
		protected HSS m;

		/// <summary>
		/// Performs the work on the given graph context.
		/// </summary>
		/// <param name="context">The graph context.</param>
		public abstract void sF(HBX context);

		/// <summary>
		/// Gets the nodes of the traversed graph.
		/// </summary>
		/// <value>A collection of the nodes of the traversed graph.</value>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Sr e()
		{
			// The nodes are handed out through oC.D, not as the internal field, so that callers go
			// through that wrapper instead of the stored collection.
			return oC.D(i);
		}

		/// <summary>
		/// Sets new nodes of the traversed graph.
		/// </summary>
		/// <param name="value">The new collection of nodes.</param>
		public virtual void sM(Sr value)
		{
			// This replaces the contents of the existing collection, so the object in field i is
			// never swapped out.
			i.Clear();
			i.P(value);
		}

		/// <summary>
		/// Gets the edge width map of the traversed graph.
		/// </summary>
		/// <value>The edge width map contains <see cref="double"/>s and is indexed by <see cref="HZ"/>s.</value>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual HSH c()
		{
			return btu;
		}

		/// <summary>
		/// Sets the edge width map of the traversed graph.
		/// </summary>
		/// <param name="value">The new edge width map.</param>
		public virtual void sI(HSH value)
		{
			btu = value;
		}

		/// <summary>
		/// Gets the Gaussian kernel map of the traversed graph.
		/// </summary>
		/// <value>The Gaussian kernel map.</value>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual HSS d()
		{
			return m;
		}

		/// <summary>
		/// Sets the Gaussian kernel map of the traversed graph.
		/// </summary>
		/// <param name="value">The new Gaussian kernel map.</param>
		public virtual void sq(HSS value)
		{
			m = value;
		}

		/// <summary>
		/// Override this method to perform additional work.
		/// </summary>
		public virtual void Fl()
		{
		}

		/// <summary>
		/// Creates a new instance with an empty node collection.
		/// </summary>
		public HSo()
		{
			i = new Sy();
		}
	}

	/// <summary>
	/// A <see cref="E.HHW"/> that computes the value by using a Gaussian kernel.
	/// </summary>
	internal sealed class HSa : HHW
	{
		/// <summary>
		/// The sigma.
		/// </summary>
		private double sigma;

		/// <summary>
		/// Creates a new Gaussian kernel.
		/// </summary>
		/// <param name="newSigma">The sigma of the Gaussian curve.</param>
		internal HSa(double newSigma)
		{
			sigma = newSigma;
		}

		/// <summary>
		/// Creates a new Gaussian kernel.
		/// </summary>
		internal HSa() : this(0.2)
		{
		}

		/// <summary>
		/// Computes the value by using a Gaussian kernel.
		/// </summary>
		public HBT HH(HBk source, HBX context, HBF result)
		{
			HBT origin = source.h0();
			// The effective kernel depends on the aspect ratio of the context. See a(HBX).
			double kernel = a(context);
			if (jW.mS.p(kernel, 720, 690)) {
				return result;
			}
			if (yI.JT.k(kernel, 176, 226)) {
				return result;
			}
			// NaN, infinite-looking or near-zero kernels leave the result untouched, which avoids
			// dividing by a tiny kernel in the z term below.
			if (kernel < 1e-07) {
				return result;
			}
			origin.Fo(context.d().dj(), result);
			// The result becomes the offset from the stretched point, not the point itself. With
			// kernel 2 and (x, z) = (10, 8), the offset is (20 − 10, 4 − 8) = (10, −4). The third
			// component is always set to zero.
			result.Hy(result.ex() * kernel - result.ex(), result.ez() / kernel - result.ez(), 0.0);
			return result;
		}

		/// <summary>
		/// Gets the sigma of the Gaussian kernel.
		/// </summary>
		/// <returns>The sigma of the Gaussian kernel.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return sigma;
		}

		/// <summary>
		/// Sets the sigma of the Gaussian kernel.
		/// </summary>
		/// <param name="newSigma">The sigma of the Gaussian kernel.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double newSigma)
		{
			sigma = newSigma;
		}

		/// <summary>
		/// Computes the effective sigma for the given context.
		/// </summary>
		/// <param name="context">The current context.</param>
		/// <returns>The computed sigma.</returns>
		internal double a(HBX context)
		{
			double height = context.d().dg();
			double width = context.d().dh();
			// A zero width makes the ratio infinite or NaN. HH above then returns without writing
			// anything.
			double ratio = height / width;
			// With sigma 0.2, height 100 and width 200, the ratio is 0.5, so the result is
			// HHM.n(0.4).
			return HHM.n(sigma / ratio, 251, 138);
		}

		/// <summary>
		/// Converts the specified long to a string.
		/// </summary>
		/// <param name="i">The long.</param>
		/// <param name="radix">The radix.</param>
		internal static string m(long i, int radix, int key, int seed)
		{
			// Only the value and the radix are used. The key and seed parameters are ignored.
			return System.Convert.ToString(i, radix);
		}
	}

	/// <summary>
	/// A <see cref="HHT"/> that passes the grouping hierarchy of the graph on to the node callbacks.
	/// </summary>
	internal sealed class HSW : HHT
	{

		/// <summary>
		/// Configures the given stage and registers the hierarchy transfer.
		/// </summary>
		public override void vT(HBZ b)
		{
			base.vT(b);
			// This flag is cleared before the transfer stage is registered with b.
			b.N = false;
			b.b((HBd)new HSW.pDS());
		}

		public HSW()
		{
		}

		/// <summary>
		/// Checks whether the given file exists.
		/// </summary>
		internal static bool i<T0>(T0 path, char key, int seed) where T0 : class
		{
			return System.IO.File.Exists((string)(object)path);
		}

		internal sealed class pDS : HBd
		{

			public void oe(HBX context, HBe graph)
			{
				Sk nodes = graph.@do();
				// The stage returns early when Wq.tR reports that the nodes carry nothing for the
				// hierarchy to pass on.
				if ( Wq.tR(nodes) )
					return;
				Wq hierarchy = new Wq(nodes);
				try
				{
					So nodeCursor = nodes.Rt();
					while ( nodeCursor.m )
					{
						SN node = nodeCursor.w;
						HBe.pFR nodeCallback = graph.vg(node);
						// A node is flagged through the callback only when hierarchy.G holds for
						// it and hierarchy.u returns a non-empty collection for it.
						if ( hierarchy.G(node) && hierarchy.u(node).i > 0 )
						{
							nodeCallback.a(true);
						}
						// The comparison is by reference. When B returns hierarchy.l for a node,
						// no parent is assigned to that node.
						if ( (object)hierarchy.B(node) != (object)hierarchy.l )
						{
							nodeCallback.a(graph.ve(hierarchy.B(node)));
						}
						nodeCursor.J();
					}
				}
				finally
				{
					// The hierarchy object is released in the finally block, so it is freed even
					// if a callback throws.
					hierarchy.fR();
				}
			}

			public pDS()
			{
			}
		}
	}

	/// <summary>
	/// Math helpers for powers and standard deviations.
	/// </summary>
	internal sealed class HSq
	{
		private HSq()
		{
		}

		/// <summary>
		/// Raises a value to a non-negative integer power.
		/// </summary>
		/// <param name="value">The base.</param>
		/// <param name="exponent">The exponent.</param>
		/// <returns>The power.</returns>
		/// <exception cref="T:System.ArgumentException">If <code>exponent</code> is negative.</exception>
		internal static double p(double value, int exponent)
		{
			// The loop squares the base and halves the exponent while the exponent stays even and
			// above 5. For example, 3^8 becomes 9^4, which then hits the switch.
			while ( true ) {
				if ( exponent < 0 ) {
					throw new System.ArgumentException("Negative exponents not allowed");
				}
				switch ( exponent ) {
					case 0:
						return 1.0;
					case 1:
						return value;
					case 2:
						return value * value;
					case 3:
						return value * value * value;
					case 4:
						return value * value * value * value;
					case 5:
						return value * value * value * value * value;
				}
				// An odd exponent above 5 leaves the loop and is handled by the recursive step
				// after it.
				if ( !B(exponent) ) {
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			// For an odd exponent e, value^e equals value times (value²)^((e−1)/2). For example,
			// 2^7 = 2 · 4^3 = 128.
			return value * p(value * value, (exponent - 1) >> 1);
		}

		/// <summary>
		/// Checks whether a number is even.
		/// </summary>
		internal static bool B(long number)
		{
			// Negative odd numbers also give false, because the test checks the low bit of the
			// two's complement value.
			return (number & 1L) == 0L;
		}

		/// <summary>
		/// Computes the standard deviation from a count, a sum and a sum of squares.
		/// </summary>
		/// <param name="count">The number of values.</param>
		/// <param name="sum">The sum of the values.</param>
		/// <param name="sumOfSquares">The sum of the squared values.</param>
		/// <returns>The standard deviation, or 0 if it is too small or cannot be computed.</returns>
		internal static double r(int count, double sum, double sumOfSquares)
		{
			if ( count == 0 ) {
				return 0.0;
			}
			// A sample deviation needs at least two values, since the divisor is count·(count−1).
			if ( count == 1 ) {
				return 0.0;
			}
			if ( sum == 0.0 && sumOfSquares == 0.0 ) {
				return 0.0;
			}
			// This is n·Σx² − (Σx)². For the values 1, 2 and 3 it gives 3·14 − 36 = 6, and 6 /
			// (3·2) = 1, so the deviation is 1.
			double variance = count * sumOfSquares - sum * sum;
			// Rounding can make this slightly negative for nearly equal values. That case is
			// reported as zero spread.
			if ( variance < 0.0 ) {
				return 0.0;
			}
			double deviation = HHM.n(variance / ((double)count * (count - 1)), 483, 402);
			// Deviations below 0.001 are treated as zero.
			if ( deviation < 0.001 ) {
				return 0.0;
			}
			// NaN is not less than 0.001, so it passes the check above and is caught here instead.
			if ( jW.mS.p(deviation, 812, 846) ) {
				throw new System.ArgumentException("deviation is NaN");
			}
			return deviation;
		}
	}

	/// <summary>
	/// A <see cref="E.HHW"/> that delegates to a configurable element: a Gaussian kernel, a rectangle,
	/// a circle or an ellipse.
	/// </summary>
	/// <seealso cref="E.HHW"/>
	/// <seealso cref="E.HHN"/>
	/// <seealso cref="E.HSa"/>
	/// <seealso cref="E.HSP"/>
	/// <seealso cref="E.HSl"/>
	internal sealed class HSC : HHW
	{
		/// <summary>
		/// The current element.
		/// </summary>
		private HHW current;

		/// <summary>
		/// The Gaussian kernel element.
		/// </summary>
		private HSa gaussian;

		/// <summary>
		/// The rectangle element.
		/// </summary>
		private HSP rectangle;

		/// <summary>
		/// The ellipse element.
		/// </summary>
		private HSl ellipse;

		/// <summary>
		/// The circle element.
		/// </summary>
		private HBM circle;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public HSC()
		{
			// These defaults are replaced by each creation method before use. The rectangle and
			// circle are mutated in place, not recreated.
			gaussian = new HSa(1.0);
			rectangle = new HSP(0.0, 0.0, 500.0, 500.0, 50.0);
			ellipse = new HSl();
			circle = new HBM();
		}

		/// <summary>
		/// Creates a Gaussian kernel.
		/// </summary>
		/// <param name="sigma">The sigma.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double sigma)
		{
			gaussian.a(sigma);
			// A new wrapper is built on every call, but the shared Gaussian element is reused.
			// Changing sigma therefore affects every wrapper built earlier.
			HHN c = new HHN(gaussian, HHN.F, 0.0, 1000.0);
			c.b(0.1);
			current = c;
		}

		/// <summary>
		/// Creates a rectangle.
		/// </summary>
		/// <param name="x">The x position.</param>
		/// <param name="y">The y position.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <exception cref="T:System.ArgumentException"> to be thrown if <code>width</code> or
		/// <code>height</code> are &lt;= 0.
		/// </exception>
		public void w(double x, double y, double width, double height)
		{
			if ( width <= 0.0 || height <= 0.0 ) {
				throw new System.ArgumentException("Width and height must be > 0");
			}
			// The border is a third of the smaller side, clamped to the range 10 to 50, assuming
			// HHM.d picks the smaller value as its use here implies. A 90×600 rectangle gets a
			// border of 30.
			double border = HHM.d(10.0, HHM.d(50.0, HHM.d(width, height, 574, 591) / 3.0, 733, 684), 697, 715);
			// The rectangle is grown by the border on every side, so the soft border lies outside
			// the requested area. With x = 0, width 90 and border 30, it spans from −30 to 120.
			rectangle.O(x - border, y - border, width + 2 * border, height + 2 * border);
			rectangle.e(border);
			HHN h = new HHN(rectangle, HHN.L, 0.0, 1.0);
			h.b(1.0);
			current = h;
		}

		/// <summary>
		/// Creates a circle.
		/// </summary>
		/// <param name="x">The x position.</param>
		/// <param name="y">The y position.</param>
		/// <param name="radius">The radius.</param>
		/// <exception cref="T:System.ArgumentException">If <code>radius</code> is &lt;= 0.</exception>
		public void O(double x, double y, double radius)
		{
			if ( radius <= 0.0 ) throw new System.ArgumentException("Radius must be > 0");
			// The border is a third of the radius, clamped to the range 10 to 50. The circle's
			// radius is extended by that amount.
			double border = HHM.d(10.0, HHM.d(50.0, radius / 3.0, 951, 966), 210, 160);
			circle.a((HBT)new HHC(x, y, 0.0));
			circle.a(radius + border);
			circle.b(border);
			HHN k = new HHN(circle, HHN.L, 0.0, 1.0);
			k.b(1.0);
			current = k;
		}

		/// <summary>
		/// Removes the current element.
		/// </summary>
		public void Q()
		{
			current = null;
		}

		public HBT HH(HBk b, HBX c, HBF d)
		{
			// With no current element, the result is returned unchanged.
			if ( null != current )
				return current.HH(b, c, d);
			return d;
		}

		/// <summary>
		/// Creates an ellipse.
		/// </summary>
		/// <param name="x">The x position of the bounding box.</param>
		/// <param name="y">The y position of the bounding box.</param>
		/// <param name="width">The width of the bounding box.</param>
		/// <param name="height">The height of the bounding box.</param>
		/// <exception cref="T:System.ArgumentException"> to be thrown if <code>width</code> or
		/// <code>height</code> are &lt;= 0.
		/// </exception>
		public void L(double x, double y, double width, double height)
		{
			if ( width <= 0.0 || height <= 0.0 ) {
				throw new System.ArgumentException("width and height must be > 0");
			}
			// The border is clamped to the range 10 to 50 from a third of the smaller axis. It is
			// added to the half-axes, as for the rectangle and circle.
			double border = HHM.d(
				10.0,
				HHM.d(50.0, HHM.d(width / 3.0, height / 3.0, 565, 580), 428, 477),
				622,
				540
				);
			ellipse.b(border);
			ellipse.a((HBT)new HHC(x + width * 0.5, y + height * 0.5, 0.0));
			ellipse.c(width * 0.5 + border);
			ellipse.a(height * 0.5 + border);
			HHN k = new HHN(ellipse, HHN.L, 0.0, 1.0);
			k.b(1.0);
			current = k;
		}
	}

	/// <summary>
	/// A rectangular <see cref="E.HHW"/> with a soft border, which can also move a graph to its center.
	/// </summary>
	/// <seealso cref="E.HHW"/>
	/// <seealso cref="HBd"/>
	/// <seealso cref="E.HSC"/>
	internal sealed class HSP : HHW, HBd
	{
		/// <summary>
		/// The width.
		/// </summary>
		private double width;

		/// <summary>
		/// The height.
		/// </summary>
		private double height;

		/// <summary>
		/// The x position.
		/// </summary>
		private double left;

		/// <summary>
		/// The y position.
		/// </summary>
		private double top;

		/// <summary>
		/// The center x position.
		/// </summary>
		private double centerX;

		/// <summary>
		/// The center y position.
		/// </summary>
		private double centerY;

		/// <summary>
		/// The falloff.
		/// </summary>
		private double falloff = 0.5;

		/// <summary>
		/// The border width.
		/// </summary>
		private double border = 50.0;

		/// <summary>
		/// Creates an empty rectangle.
		/// </summary>
		public HSP()
		{
			// The fields here are still at their default of zero, so the center starts at (0, 0).
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}

		/// <summary>
		/// Creates a rectangle.
		/// </summary>
		/// <param name="x">The x position.</param>
		/// <param name="y">The y position.</param>
		/// <param name="newWidth">The width.</param>
		/// <param name="newHeight">The height.</param>
		/// <param name="borderWidth">The border width.</param>
		public HSP(double x, double y, double newWidth, double newHeight, double borderWidth)
		{
			// These lines compute a center from zeroed fields. The call to O below sets the real
			// center.
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
			O(x, y, newWidth, newHeight);
			border = borderWidth;
		}

		/// <summary>
		/// Sets the rectangle.
		/// </summary>
		/// <param name="x">The x position.</param>
		/// <param name="y">The y position.</param>
		/// <param name="newWidth">The width.</param>
		/// <param name="newHeight">The height.</param>
		public void O(double x, double y, double newWidth, double newHeight)
		{
			left = x;
			top = y;
			width = newWidth;
			height = newHeight;
			centerX = left + width / 2.0;
			centerY = top + height / 2.0;
		}

		/// <summary>
		/// Gets the border width.
		/// </summary>
		/// <returns>The border width.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return border;
		}

		/// <summary>
		/// Sets the border width.
		/// </summary>
		/// <param name="borderWidth">The border width.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void e(double borderWidth)
		{
			border = borderWidth;
		}

		/// <summary>
		/// Gets the falloff.
		/// </summary>
		/// <returns>The falloff.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return falloff;
		}

		/// <summary>
		/// Sets the falloff.
		/// </summary>
		/// <param name="newFalloff">The falloff.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void d(double newFalloff)
		{
			falloff = newFalloff;
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>The height.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return height;
		}

		/// <summary>
		/// Sets the height.
		/// </summary>
		/// <param name="newHeight">The height.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double newHeight)
		{
			height = newHeight;
			// Each setter recomputes the matching center coordinate so that it stays left +
			// width/2 and top + height/2.
			centerY = top + newHeight / 2.0;
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>The width.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			return width;
		}

		/// <summary>
		/// Sets the width.
		/// </summary>
		/// <param name="newWidth">The width.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void f(double newWidth)
		{
			width = newWidth;
			centerX = left + newWidth / 2.0;
		}

		/// <summary>
		/// Gets the x position.
		/// </summary>
		/// <returns>The x position.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return left;
		}

		/// <summary>
		/// Sets the x position.
		/// </summary>
		/// <param name="x">The x position.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double x)
		{
			left = x;
			centerX = x + width / 2.0;
		}

		/// <summary>
		/// Gets the y position.
		/// </summary>
		/// <returns>The y position.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double e()
		{
			return top;
		}

		/// <summary>
		/// Sets the y position.
		/// </summary>
		/// <param name="y">The y position.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double y)
		{
			top = y;
			centerY = y + height / 2.0;
		}

		public HBT HH(HBk source, HBX context, HBF result)
		{
			// A rectangle with non-positive width or height leaves the result untouched.
			if ( width > 0.0 && height > 0.0 ) {
				HBT position = source.h0();
				// These are the half-extents of the inner area that has no border. A 500-wide
				// rectangle with a border of 50 gives 200.
				double x = (width - 2 * border) / 2.0;
				double y = (height - 2 * border) / 2.0;
				//get relative
				double rx = centerX - position.ex();
				double ry = centerY - position.ez();
				// The first four cases cover the corner regions beyond the inner area on both
				// axes. The offsets are mirrored into the positive quadrant for CalcGradient, and
				// the signs are flipped back afterwards.
				if ( -rx > x && -ry > y ) {
					CalcGradient(position.ex() - (centerX + x), position.ez() - (centerY + y), result);
					return result;
				}
				if ( rx > x && -ry > y ) {
					CalcGradient(-position.ex() + (centerX - x), position.ez() - (centerY + y), result);
					result.ey(-result.ex());
					return result;
				}
				if ( rx > x && ry > y ) {
					CalcGradient(-position.ex() + (centerX - x), -position.ez() + (centerY - y), result);
					result.ey(-result.ex());
					result.e0(-result.ez());
					return result;
				}
				if ( -rx > x && ry > y ) {
					CalcGradient(position.ex() - (centerX + x), -position.ez() + (centerY - y), result);
					result.e0(-result.ez());
					return result;
				}
				// Beyond the inner area on one axis only, the push grows linearly with depth into
				// the border. It is 1 at a full border width past the inner edge.
				if ( rx > 0 ) {
					if ( rx > x ) {
						result.ey((rx - x) / border);
						return result;
					}
					// When the x offset lies inside, x is zeroed and the y axis is checked next.
					result.ey(0);
				} else {
					if ( -rx > x ) {
						result.ey((rx + x) / border);
						return result;
					}
					result.ey(0);
				}
				if ( ry > 0 ) {
					if ( ry > y ) {
						result.e0((ry - y) / border);
						return result;
					}
					result.e0(0);
					return result;
				}
				if ( -ry > y ) {
					result.e0((ry + y) / border);
					return result;
				}
				result.e0(0);
				return result;
			}
			return result;
		}

		private void CalcGradient(double dx, double dy, HBF result)
		{
			double x = 0.0;
			double y = 0.0;
			double den = border * falloff;
			// When one offset exceeds the other by at least border·falloff, only that axis pushes.
			if ( dx - den >= dy ) {
				x = -dx / border;
			} else if ( dy - den >= dx ) {
				y = -dy / border;
			} else if ( dx < den && dy < den && HHM.n(dx * dx + dy * dy, 276, 357) <= den ) {
				x = -dx / border;
				y = -dy / border;
			} else {
				// Otherwise the push is along the diagonal, using a rounded corner of radius den.
				// The constant is 1/√2.
				double dist = HHM.n(den * den - (dx - dy) * (dx - dy) / 2.0, 90, 43);
				double offset = (dx + dy) / 2.0 - dist * 0.7071067811865476;
				double normalizer = (offset + den) / (border * den);
				x = (offset - dx) * normalizer;
				y = (offset - dy) * normalizer;
			}
			result.ey(x);
			result.e0(y);
		}

		/// <summary>
		/// Moves the nodes of the graph so that its center matches the center of the rectangle.
		/// </summary>
		public void oe(HBX context, HBe graph)
		{
			// The shift moves the graph's center onto the rectangle center. Every node is moved by
			// the same amount, so relative positions are kept.
			double x = centerX - graph.dk();
			double y = centerY - graph.dl();
			Sk nodes = graph.@do();
			So nodeCursor = nodes.Rt();
			while ( nodeCursor.m )
			{
				HBe.pFR nodeCallback = graph.vg(nodeCursor.w);
				nodeCallback.g(nodeCallback.h1() + x);
				nodeCallback.f(nodeCallback.h2() + y);
				nodeCursor.J();
			}
		}
	}
}
