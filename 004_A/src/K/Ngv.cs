using System;
using zaldaNia.jalsaTro.Algorithms;
namespace K
{
	/// <summary>
	/// A simple representation of a graph layout in which a position and a bounding box
	/// is stored for each node.
	/// </summary>
	/// <seealso cref="NAN">
	/// </seealso>
	internal sealed partial class Ngv : NAN
	{
		/// <summary>
		/// Total number of calculation steps done until now.
		/// </summary>
		protected int stepCount = 0;

		/// <summary>
		/// Refreshed from the graph on every Update, so it stays current when nodes are added
		/// between steps.
		/// </summary>
		private int nodeCount;
		private int edgeCount;
		/// <summary>
		/// Reused on every AverageSpan read, so callers share one mutable vector that the next read
		/// overwrites.
		/// </summary>
		private Ngk averageSpan = new NNW();
		/// <summary>
		/// Running sums of node centers. SetCenter and its per-axis variants adjust them
		/// incrementally, so they stay valid between full recomputations.
		/// </summary>
		private Ngk spanSum = new NNW();
		private Ngk squaredSpanSum = new NNW();
		/// <summary>
		/// Sum and sum of squares of node speeds. The Speed setter keeps them in step with every
		/// change.
		/// </summary>
		private double bendSum;
		private double squaredBendSum;
		private double averageBend;
		private Ao graph;
		private AH nodeLayouts;
		private Ag edgeLayouts;
		private Ad listeners = new Av();

		/// <summary>
		/// Creates the layout information for all nodes and edges of the given graph.
		/// </summary>
		public Ngv(Ao graph)
		{
			this.graph = graph;
			// Node and edge layout maps come from the graph and must be handed back through
			// Release, or the graph keeps them.
			nodeLayouts = graph.wl();
			edgeLayouts = graph.wp();
			Initialize();
		}

		/// <summary>
		/// Registers a listener that is notified whenever a node center changes.
		/// </summary>
		public void AddListener(NUU listener)
		{
			listeners.Add(listener);
		}

		/// <summary>
		/// Removes a previously registered listener.
		/// </summary>
		public void RemoveListener(NUU listener)
		{
			int index = listeners.IndexOf(listener);
			if (index < 0)
			{
				return;
			}
			listeners.Remove(index);
		}

		/// <summary>
		/// Notifies all registered listeners that the center of a node layout has changed.
		/// </summary>
		internal void NotifyCenterChanged(Ngf layout, double oldX, double oldY, double oldZ, double newX, double newY, double newZ)
		{
			// Skips building the event when there are no listeners, which is the common case
			// during iterations.
			if (listeners.U)
			{
				return;
			}
			NUH.Onb changeEvent = new NUH.Onb(this, layout, oldX, oldY, oldZ, newX, newY, newZ);
			// Listeners are copied first, so a listener may add or remove listeners from inside
			// its callback without disturbing this loop.
			NUU[] snapshot = new NUU[listeners.A];
			listeners.y(snapshot);
			for (int i = 0; i < snapshot.Length; i++)
			{
				snapshot[i].F(changeEvent);
			}
		}

		/// <summary>
		/// Provides access to the total number of calculation steps done until now.
		/// </summary>
		public int StepCount
		{
			get
			{
				return stepCount;
			}
		}

		/// <summary>
		/// Returns the squared measure of the node speeds in the current layout.
		/// </summary>
		public double BendSquared
		{
			get
			{
				// All spread and speed measures are derived from the node count plus a sum and a
				// sum of squares. Nothing is kept per node, which keeps each read constant-time.
				return NAH.f(graph.U, bendSum, squaredBendSum);
			}
		}


		/// <summary>
		/// Returns the squared span of the node centers in x-direction in the current layout.
		/// </summary>
		public double XSpanSquared
		{
			get
			{
				return NAH.f(graph.U, spanSum.ex(), squaredSpanSum.ex());
			}
		}


		/// <summary>
		/// Returns the squared span of the node centers in y-direction in the current layout.
		/// </summary>
		public double YSpanSquared
		{
			get
			{
				return NAH.f(graph.U, spanSum.ez(), squaredSpanSum.ez());
			}
		}


		/// <summary>
		/// Returns the squared span of the node centers in z-direction in the current layout.
		/// </summary>
		public double ZSpanSquared
		{
			get
			{
				return NAH.f(graph.U, spanSum.e1(), squaredSpanSum.e1());
			}
		}


		/// <summary>
		/// Calculates the average speed of all nodes in the current layout.
		/// </summary>
		internal void UpdateAverageBend()
		{
			// A graph with no nodes yields 0 rather than dividing by zero.
			averageBend = (nodeCount <= 0) ? 0.0 : (bendSum / nodeCount);
		}


		/// <summary>
		/// Returns the average position of all node centers in the current layout.
		/// </summary>
		public Ngb AverageSpan
		{
			get
			{
				// Writes into the shared vector instead of allocating a new one on every call.
				averageSpan.ey(this.AverageXSpan);
				averageSpan.e0(AverageYSpan);
				averageSpan.e2(AverageZSpan);
				return averageSpan;
			}
		}

		/// <summary>
		/// Returns the average x-coordinate of all node centers in the current layout.
		/// </summary>
		public double AverageXSpan
		{
			get
			{
				return (nodeCount <= 0) ? (0.0) : (spanSum.ex() / nodeCount);
			}
		}

		/// <summary>
		/// Returns the average y-coordinate of all node centers in the current layout.
		/// </summary>
		public double AverageYSpan
		{
			get
			{
				return (nodeCount <= 0) ? (0.0) : (spanSum.ez() / nodeCount);
			}
		}

		/// <summary>
		/// Returns the average z-coordinate of all node centers in the current layout.
		/// </summary>
		public double AverageZSpan
		{
			get
			{
				return (nodeCount <= 0) ? (0.0) : (spanSum.e1() / nodeCount);
			}
		}

		/// <param name="node"> a node in the layout. </param>
		/// <returns> the layout information for the node. </returns>
		public Ngf NodeLayoutInfo(AW node)
		{
			// Returns whatever the node map holds for the node, which is null for a node added
			// after the last Update.
			return (Ngf) nodeLayouts.Q(node);
		}

		/// <param name="node"> a node in the layout. </param>
		/// <returns> the layout information for the node. </returns>
		public Ngv.OaZ NodeLayout(AW node)
		{
			return (Ngv.OaZ) nodeLayouts.Q(node);
		}

		private void Initialize()
		{
			// Counts are read before the layouts are created, because InitializeNodeLayouts seeds
			// the speed sums from nodeCount.
			edgeCount = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).P;
			nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).D;
			InitializeNodeLayouts(graph);
			InitializeEdgeLayouts(graph);
		}

		/// <summary>
		/// Writes the node centers of the current layout back to the graph.
		/// </summary>
		public void ApplyToGraph()
		{
			AU nodes = graph.wO();
			while (nodes.U)
			{
				AW node = nodes.I;
				Ngv.OaZ layout = NodeLayout(node);
				Uf rect = graph.Nm(node);
				// Layout positions are centers, while the graph stores the top-left corner. For
				// example, X=50 with width 20 gives a left edge of 40.
				rect.c(layout.X - rect.A / 2.0, layout.Y - rect.o / 2.0);
				nodes.u();
			}
		}

		/// <returns> the number of edges in the current layout. </returns>
		internal int EdgeCount()
		{
			return edgeCount;
		}

		/// <returns> the graph to which this layout applies. </returns>
		public Ao Graph
		{
			get
			{
				return graph;
			}
		}

		/// <summary>
		/// Returns the current average speed of the nodes in the current layout.
		/// </summary>
		/// <returns> the current average speed of the nodes in the current layout. </returns>
		public double AverageBend
		{
			get
			{
				return averageBend;
			}
		}

		/// <returns> the number of nodes in the current layout. </returns>
		public int NodeCount()
		{
			return nodeCount;
		}

		/// <summary>
		/// Calculates the ratio of the squared y-span to the squared x-span in the current layout.
		/// </summary>
		public double averageBoundingBoxAspectRatioEdges()
		{
			// Each squared span is doubled before dividing, so the factors cancel. A zero x-span
			// gives infinity or NaN rather than an exception.
			double width = this.YSpanSquared * 2.0;
			double height = this.XSpanSquared * 2.0;
			return width / height;
		}


		/// <summary>
		/// Returns the layout information for a given edge.
		/// </summary>
		/// <seealso cref="Nz">
		/// </seealso>
		/// <seealso cref="NAU">
		/// </seealso>
		public NAU EdgeLayoutInfo(Nz edge)
		{
			return (NAU) edgeLayouts.Q(edge);
		}

		/// <summary>
		/// Returns the spring layout for a given edge.
		/// </summary>
		/// <seealso cref="Nz">
		/// </seealso>
		/// <seealso cref="Ngv.OGT">
		/// </seealso>
		public Ngv.OGT EdgeLayout(Nz edge)
		{
			return (Ngv.OGT) edgeLayouts.Q(edge);
		}

		/// <summary>
		/// Releases the layout information stored for the given graph.
		/// </summary>
		public void Release(Ao a)
		{
			// Only the graph this layout was built for may release it. Any other graph throws, and
			// the maps are left untouched.
			if (object.ReferenceEquals(a, graph))
			{
				a.uK(nodeLayouts);
				nodeLayouts = null;
				a.uv(edgeLayouts);
				edgeLayouts = null;
				graph = null;
			}
			else
			{
				// A second Release also ends up here, because graph is already null by then.
				throw new InvalidOperationException();
			}
		}


		/// <summary>
		/// Creates the node layouts for the specified graph.
		/// </summary>
		private void InitializeNodeLayouts(Ao graph)
		{
			AU nodes = graph.wO();
			while (nodes.U)
			{
				AW node = nodes.I;
				nodeLayouts.Q(node, CreateNodeLayout(node));
				nodes.u();
			}
			// Every new node layout starts with speed 0.9, so the sums are seeded to match. For 10
			// nodes, bendSum is 9 and squaredBendSum is 8.1, which gives an average of 0.9.
			this.bendSum = nodeCount * 0.9;
			squaredBendSum = 0.81 * nodeCount;
			UpdateAverageBend();
		}

		private void InitializeEdgeLayouts(Ao graph)
		{
			AN edges = graph.wT();
			while (edges.U)
			{
				Nz edge = edges.H;
				edgeLayouts.Q(edge, CreateEdgeLayout(edge));
				edges.u();
			}
		}


		/// <summary>
		/// Updates the current layout information.
		/// </summary>
		protected internal void Update()
		{
			// The step counter is increased before the statistics are recomputed, so StepCount
			// counts completed updates.
			++stepCount;

			UpdateNodeLayouts();
			UpdateEdgeLayouts();
		}

		private void UpdateEdgeLayouts()
		{
			edgeCount = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).P;

			AN edges = graph.wT();
			while (edges.U)
			{
				Nz edge = edges.H;
				NAU layout = (NAU) edgeLayouts.Q(edge);
				// Edges added to the graph after construction get their spring lazily here.
				if (layout == null)
				{
					layout = CreateEdgeLayout(edge);
					edgeLayouts.Q(edge, layout);
				}
				edges.u();
			}
		}


		private Ngv.OGT CreateEdgeLayout(Nz connection)
		{
			return new Ngv.OGT(this, connection);
		}

		private void UpdateNodeLayouts()
		{
			nodeCount = ((zaldaNia.jalsaTro.Algorithms.Graph) graph).D;
			// Sums are rebuilt from scratch on each step, which discards any rounding drift left
			// by the incremental updates in SetCenter and Speed.
			bendSum = 0.0;
			squaredBendSum = 0.0;
			spanSum.Ic();
			squaredSpanSum.Ic();
			AU nodes = graph.wO();
			while (nodes.U)
			{
				AW node = nodes.I;
				Ngv.OaZ layout = (Ngv.OaZ) nodeLayouts.Q(node);
				bool created = layout == null;
				// A node added since the last step gets a layout now. Its constructor calls
				// SetCenter, which already adds it to spanSum.
				if (layout == null)
				{
					layout = CreateNodeLayout(node);
					nodeLayouts.Q(node, layout);
				}
				double speed = layout.Speed;
				bendSum += speed;
				squaredBendSum += speed * speed;
				Ngb d = layout.Center;
				if (!created)
				{
					spanSum.Ay(d);
					double xd = d.ex();
					// Sum of squares per axis, which the NAH.f spread measures read together with
					// spanSum.
					squaredSpanSum.ey(squaredSpanSum.ex() + xd * xd);
					double yd = d.ez();
					squaredSpanSum.e0(squaredSpanSum.ez() + yd * yd);
					double zd = d.e1();
					squaredSpanSum.e2(squaredSpanSum.e1() + zd * zd);
				}
				nodes.u();
			}
			UpdateAverageBend();
		}


		protected Ngv.OaZ CreateNodeLayout(AW node)
		{
			return new Ngv.OaZ(this, node);
		}

		/// <summary>
		/// Represents layout annotations for ordinary graph edges.
		/// </summary>
		public sealed partial class OGT : NAU
		{
			/// <returns> the ideal length of this connection. </returns>
			public double IdealLength
			{
				get
				{
					return this.idealLength;
				}

				set
				{
					idealLength = value;
				}
			}


			private double idealLength;

			/// <returns> the sum of the balance factors of both end layouts and the ideal length. </returns>
			public double Weight
			{
				get
				{
					// Heavier for large end nodes, since each node's balance is a quarter of its
					// width plus height.
					return source.Balance + target.Balance + idealLength;
				}
			}

			/// <returns> the edge that corresponds to this spring. </returns>
			public Nz Edge
			{
				get
				{
					return edge;
				}
			}

			public AW GetNode()
			{
				return edge.I;
			}

			private Nz edge;

			private Ngv.OaZ source;
			internal Ngv.OaZ Source()
			{
				return source;
			}

			private Ngv.OaZ target;
			internal Ngv.OaZ Target()
			{
				return target;
			}

			private Ngk difference;

			private readonly Ngv owner;
			/// <returns> the source layout for this spring. </returns>
			public Ngf Start
			{
				get
				{
					return source;
				}
			}

			/// <returns> the target layout for this spring. </returns>
			public Ngf End
			{
				get
				{
					return target;
				}
			}

			/// <returns> the value derived from the vector between the centers of the
			/// source and the target of this spring. </returns>
			public double ComputeLength()
			{
				Ngb vector = source.Center;
				// Writes into the reused difference vector, so no vector is allocated per length
				// computation.
				vector.Ik(target.Center, difference);
				return NUJ.H(difference.Im(), 'þ', 'Ù');
			}
		}

		/// <summary>
		/// Represents layout information for a node.<p>
		/// A node layout provides access to the center of the node represented by the positional vector
		/// <code>(x, y, z)</code> in the coordinate system of the complete graph.
		/// The extents of the node are used to compute its bounding coordinates.
		/// </summary>
		/// <seealso cref="Ngf">
		/// </seealso>
		public sealed class OaZ : Ngf
		{
			internal OaZ(Ngv owner, AW node)
			{
				this.owner = owner;
				center = new NNW();
				force = new NNW();
				this.node = node;
				// Reads position and size from the graph right away. The constructor therefore
				// already adds this center to the owner's sums and notifies listeners.
				ReadFromGraph();
			}

			/// <returns> whether a reversed end layout has been set. </returns>
			public bool HasReversedEnd
			{
				get
				{
					return reversedEnd != null;
				}
			}

			/// <returns> indicates if this layout does reverse its direction. </returns>
			public bool IsReversed
			{
				get
				{
					// True only when both the reversal bit (2) and the direction-change bit (1)
					// are set. Setting IsReversed alone therefore still reads false.
					return (flags == 3);
				}

				set
				{
					if (value)
					{
						flags |= 2;
					}
					else
					{
						flags &= ~2;
					}
				}
			}

			/// <returns> the reversed end layout. </returns>
			public Ngf EndReversed
			{
				get
				{
					return reversedEnd;
				}

				set
				{
					reversedEnd = value;
				}
			}

			/// <returns> indicates if this layout changes its direction. </returns>
			public bool HasDirectionChange
			{
				get
				{
					// True if either bit is set, so setting IsReversed also makes this report
					// true.
					return (flags != 0);
				}

				set
				{
					if (value)
					{
						flags |= 1;
					}
					else
					{
						flags &= ~1;
					}
				}
			}

			private Ngf reversedEnd;
			private short flags;

			/// <summary>
			/// Reads size and center of the node from the graph.
			/// </summary>
			public void ReadFromGraph()
			{
				Uf rect = owner.graph.Nm(node);
				this.SetSize(rect.A, rect.o);
				SetCenter(rect.O + rect.A / 2.0, rect.T + rect.o / 2.0, 0.0);
			}

			/// <summary>
			/// Sets the width and height of the node represented by this layout.
			/// </summary>
			/// <param name="width"> the width of the node represented by this layout. </param>
			/// <param name="height"> the height of the node represented by this layout. </param>
			public void SetSize(double width, double height)
			{
				this.width = width;
				this.height = height;
				ComputeBalance();
			}

			private void ComputeBalance()
			{
				// For example, a 40 by 20 node gets a balance of 15. Setting Balance directly is
				// overwritten on the next SetSize.
				balance = ((width + height) / 4.0);
			}

			public void UpdateBalance()
			{
				ComputeBalance();
			}

			/// <summary>
			/// Replaces the previous x-coordinate by the new one in the sums of the owning layout.
			/// </summary>
			/// <param name="oldX"> the previous x-coordinate. </param>
			/// <param name="newX"> the new x-coordinate. </param>
			private void UpdateXSums(double oldX, double newX)
			{
				owner.spanSum.ey(owner.spanSum.ex() - oldX + newX);
				// Squares are updated by their difference, so the total of squares never needs a
				// full pass over the nodes.
				owner.squaredSpanSum.ey(owner.squaredSpanSum.ex() + (newX * newX - oldX * oldX));
			}

			/// <summary>
			/// Replaces the previous y-coordinate by the new one in the sums of the owning layout.
			/// </summary>
			/// <param name="oldY"> the previous y-coordinate. </param>
			/// <param name="newY"> the new y-coordinate. </param>
			private void UpdateYSums(double oldY, double newY)
			{
				owner.spanSum.e0(owner.spanSum.ez() - oldY + newY);
				owner.squaredSpanSum.e0(owner.squaredSpanSum.ez() + (newY * newY - oldY * oldY));
			}

			/// <summary>
			/// Replaces the previous z-coordinate by the new one in the sums of the owning layout.
			/// </summary>
			/// <param name="oldZ"> the previous z-coordinate. </param>
			/// <param name="newZ"> the new z-coordinate. </param>
			private void UpdateZSums(double oldZ, double newZ)
			{
				owner.spanSum.e2(owner.spanSum.e1() - oldZ + newZ);
				owner.squaredSpanSum.e2(owner.squaredSpanSum.e1() + (newZ * newZ - oldZ * oldZ));
			}

			/// <summary>
			/// Sets the center of this layout with respect to the coordinate system of the complete graph.
			/// </summary>
			public void SetCenter(double x, double y, double z)
			{
				double oldX, oldY, oldZ;
				oldX = center.ex();
				oldY = center.ez();
				oldZ = center.e1();
				// Sums are updated while the center still holds the old coordinate, because each
				// Update*Sums call subtracts the old value.
				UpdateXSums(center.ex(), x);
				center.ey(x);
				UpdateYSums(center.ez(), y);
				center.e0(y);
				UpdateZSums(center.e1(), z);
				center.e2(z);
				// Listeners are notified only after all three axes are stored, so they never see a
				// half-updated center.
				owner.NotifyCenterChanged(this, oldX, oldY, oldZ, x, y, z);
			}

			/// <summary>
			/// Returns the position of the node represented by this layout with respect to
			/// the coordinate system of the complete graph.
			/// </summary>
			/// <returns> the position of the node represented by this layout. </returns>
			public Ngb Center
			{
				get
				{
					// Returns the live vector. Changing it directly bypasses the sum updates and
					// listener notifications.
					return center;
				}

				set
				{
					SetCenter(value.ex(), value.ez(), value.e1());
				}
			}

			/// <summary>
			/// Sets the x-position of this layout.
			/// </summary>
			/// <param name="x"> the x-position of this layout with respect to the coordinate system
			/// of the complete graph. </param>
			public void SetX(double x)
			{
				double ox = center.ex();
				UpdateXSums(center.ex(), x);
				center.ey(x);
				owner.NotifyCenterChanged(this, ox, center.ez(), center.e1(), x, center.ez(), center.e1());
			}

			/// <summary>
			/// Sets the y-position of this layout.
			/// </summary>
			/// <param name="y"> the y-position of this layout with respect to the coordinate system
			/// of the complete graph. </param>
			public void SetY(double y)
			{
				double oy = center.ez();
				UpdateYSums(center.ez(), y);
				center.e0(y);
				owner.NotifyCenterChanged(this, center.ex(), oy, center.e1(), center.ex(), y, center.e1());
			}

			/// <summary>
			/// Sets the z-position of this layout.
			/// </summary>
			/// <param name="z"> the z-position of this layout with respect to the coordinate system
			/// of the complete graph. </param>
			public void SetZ(double z)
			{
				double oz = center.e1();
				UpdateZSums(center.e1(), z);
				center.e2(z);
				owner.NotifyCenterChanged(this, center.ex(), center.ez(), oz, center.ex(), center.ez(), z);
			}

			/// <returns> the x-position of the node represented by this layout with respect to
			/// the coordinate system of the complete graph. </returns>
			public double X
			{
				get
				{
					return center.ex();
				}
			}

			/// <returns> the y-position of the node represented by this layout with respect to
			/// the coordinate system of the complete graph. </returns>
			public double Y
			{
				get
				{
					return center.ez();
				}
			}

			/// <returns> the z-position of the node represented by this layout with respect to
			/// the coordinate system of the complete graph. </returns>
			public double Z
			{
				get
				{
					return center.e1();
				}
			}


			/// <summary>
			/// Returns the height of the node represented by this layout.
			/// </summary>
			/// <returns> the height of the node represented by this layout. </returns>
			public double Height
			{
				get
				{
					return height;
				}
			}

			/// <summary>
			/// Returns the width of the node represented by this layout.
			/// </summary>
			/// <returns> the width of the node represented by this layout. </returns>
			public double Width
			{
				get
				{
					return width;
				}
			}

			/// <returns> the speed of this layout. </returns>
			public double Speed
			{
				get
				{
					return speed;
				}
				set
				{
					// Adjusts the owner's speed sums before storing the value, because the old
					// speed is needed for the difference.
					UpdateBendSums(speed, value);
					speed = value;
				}
			}


			/// <summary>
			/// This starting value is the one InitializeNodeLayouts assumes when it seeds the sums.
			/// </summary>
			double speed = 0.9;
			private void UpdateBendSums(double oldSpeed, double newSpeed)
			{
				owner.bendSum += (newSpeed - oldSpeed);
				owner.squaredBendSum += (newSpeed * newSpeed) - (oldSpeed * oldSpeed);
				owner.UpdateAverageBend();
			}

			private double width;
			private double height;
			private Ngk center;
			/// <returns> the force accumulated on this node layout. </returns>
			public Ngb IncomingSpring
			{
				get
				{
					// Returns the live accumulator, so forces added through AddForce show up here.
					return force;
				}
			}

			private Ngk force;

			public void ClearForce()
			{
				// Must be cleared before each step's forces are added, because AddForce only
				// accumulates.
				force.Ic();
			}

			public void AddForce(Ngb v)
			{
				force.Ay(v);
			}

			public void MoveBy(Ngb v)
			{
				SetCenter(v.ex() + center.ex(), v.ez() + center.ez(), v.e1() + center.e1());
			}

			public void MoveTo(Ngb v)
			{
				SetCenter(v.ex(), v.ez(), v.e1());
			}

			private AW node;
			/// <returns> the node that is represented by this layout. </returns>
			public AW Node
			{
				get
				{
					return node;
				}
			}

			private double mass;
			/// <returns> the mass of this layout. </returns>
			public double Mass
			{
				get
				{
					return mass;
				}
				set
				{
					mass = value;
				}
			}


			double balance;
			/// <summary>
			/// Returns the factor that balances this node.
			/// </summary>
			/// <returns> the factor that balances this node. </returns>
			public double Balance
			{
				get
				{
					return balance;
				}
				set
				{
					balance = value;
				}
			}


			double temperature;
			/// <summary>
			/// Returns the temperature of this node layout.
			/// </summary>
			/// <returns> the temperature of this node layout. </returns>
			public double Temperature
			{
				get
				{
					return temperature;
				}
				set
				{
					temperature = value;
				}
			}


			/// <returns> the left bounding coordinate of this node layout. </returns>
			public double left
			{
				get
				{
					return this.X - width / 2.0;
				}
			}

			/// <returns> the right bounding coordinate of this node layout. </returns>
			public double right
			{
				get
				{
					return this.X + width / 2.0;
				}
			}

			/// <returns> the upper bounding coordinate of this node layout. </returns>
			public double up
			{
				get
				{
					return this.Y - height / 2.0;
				}
			}

			/// <returns> the lower bounding coordinate of this node layout. </returns>
			public double down
			{
				get
				{
					return this.Y + height / 2.0;
				}
			}


			internal Ngk GetForce()
			{
				return force;
			}
		}
	}
}
