/*
 * One force iteration that walks a cached array of all graph nodes in chunks of about a third of
 * the graph. For each chunk it computes the forces of the movable nodes as tasks, which run in
 * parallel when there are at least 10 of them. It then evaluates energy and moves those nodes one
 * by one. Finally it reorders the node array, so later chunks and later iterations visit the nodes
 * in a different order. The array and the chunk size are rebuilt whenever the revision of the
 * layout data changes.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.SmartOrganic
{
	/// <summary>
	/// Calculates the forces of the nodes chunk by chunk and reorders the nodes between the chunks.
	/// </summary>
	internal class SoChunkedForceStep : SoIterationStep
	{
		private Node[] nodes;
		private int revision;
		private bool heatOrdering;
		private int chunkSize;
		/// <summary>
		/// Scratch vector that UpdateNode reuses for every move. Because it is shared, the moves
		/// run on the calling thread, after the tasks of a chunk have finished.
		/// </summary>
		private IMutablePointD tempVector;

		internal SoChunkedForceStep() : this(false)
		{
		}

		private double heatThreshold = 0.25;

		internal SoChunkedForceStep(bool heatOrdering)
		{
			tempVector = new Vector3D();
			this.heatOrdering = heatOrdering;
		}

		public virtual double HeatThreshold
		{
			get { return heatThreshold; }
			set { heatThreshold = value; }
		}

		public virtual bool HeatOrdering
		{
			get { return heatOrdering; }
			set { heatOrdering = value; }
		}

		public override void Reset()
		{
			nodes = null;
			revision = -1;
		}

		public override void Execute(SoRunContext context)
		{
			SoLayoutData layoutData = context.GetLayoutData();
			if (nodes == null || revision != layoutData.Revision)
			{
				nodes = CreateNodeArray(layoutData);
			}
			ObjectList tasks = new ObjectList(nodes.Length);
			int start = 0;
			while (start < nodes.Length)
			{
				tasks.Clear();
				// With 10 nodes the chunk size is 4, giving chunks 0–3, 4–7 and 8–9; the last
				// chunk is clipped at the end of the array.
				int end = Math.Min(start + chunkSize - 1, nodes.Length - 1);
				for (int i = start; i <= end; i++)
				{
					SoLayoutData.NodeData nodeData = layoutData.GetNodeData(nodes[i]);
					if (nodeData.Inertia != 1d)
					{
						tasks.Add(new ForceTask(this, nodeData, context));
					}
					else
					{
						nodeData.ResetForce();
						nodeData.SetEnergy(evaluator.Evaluate(nodeData, context));
					}
				}
				ISoExecutor executor = tasks.Count < 10 ? context.GetSequentialExecutor() : context.GetParallelExecutor();
				executor.Execute(tasks);
				// Moves happen only after every force of the chunk has been computed, so all
				// forces within a chunk are based on the positions from before that chunk moved.
				IListIterator iterator = tasks.Iterator();
				while (iterator.HasNext)
				{
					ForceTask task = (ForceTask)iterator.Next();
					UpdateNode(task.Node, context);
				}
				Reorder(start, end, context);
				start += chunkSize;
			}
		}

		private void Reorder(int start, int end, SoRunContext context)
		{
			SoStatistics statistics = context.Statistics;
			double averageHeat = statistics.AverageHeat;
			// A node counts as hot when its heat exceeds averageHeat * (2 - heatThreshold), which
			// is 1.75 times the average with the default of 0.25. A hot node is swapped into the
			// same offset of the next chunk, wrapping into the first chunk past the array end.
			// While a later chunk remains, that node is processed again in this pass, and the node
			// swapped in its place is skipped.
			if (heatOrdering)
			{
				int length = end - start + 1;
				for (int i = start; i <= end; i++)
				{
					double heat = statistics.GetNodeInfo(nodes[i]).Heat;
					if (heat > averageHeat * (2d - heatThreshold))
					{
						Swap(i, (i + length) % nodes.Length);
					}
				}
				if (nodes.Length > 2)
				{
					for (int i = start; i <= end; i++)
					{
						if (context.Random.NextInt(0, 2) == 1)
						{
							// Depending on the draw from NextInt(0, 2), two random positions after
							// the chunk, taken modulo the array length, are swapped. This step is
							// skipped for two nodes or fewer.
							Swap(context.Random.NextInt(end + 1, end + chunkSize) % nodes.Length,
								context.Random.NextInt(end + 1, end + chunkSize) % nodes.Length);
						}
					}
				}
			}
			else
			{
				for (int i = start; i <= end; i++)
				{
					// Without heat ordering, each chunk position is swapped with a random position
					// bounded by i + 1. Swap does nothing when both indices are equal.
					Swap(i, context.Random.NextInt(i + 1));
				}
			}
		}

		protected internal virtual void CalculateForces(SoLayoutData.NodeData node, SoRunContext context)
		{
			node.ResetForce();
			// A fresh vector for each call, unlike tempVector, so tasks running in parallel never
			// share a scratch buffer. It is reset before each calculator, and each result is added
			// to the node's force.
			IMutablePointD force = new Vector3D();
			for (int i = 0; i < calculators.Count; i++)
			{
				ISoForceCalculator calculator = (ISoForceCalculator)calculators.Get(i);
				force.Reset();
				OnCalculating(node);
				IPointD result = calculator.Calculate(node, context, force);
				node.AddForce(result);
				OnCalculated(calculator);
			}
		}

		private void UpdateNode(SoLayoutData.NodeData node, SoRunContext context)
		{
			node.SetEnergy(evaluator.Evaluate(node, context));
			tempVector.Reset();
			mover.Move(node, context, tempVector);
		}

		private Node[] CreateNodeArray(SoLayoutData layoutData)
		{
			revision = layoutData.Revision;
			// Integer division plus one keeps the chunk size at 1 or more, so Execute always
			// advances.
			chunkSize = layoutData.Graph.NodeCount / 3 + 1;
			return layoutData.Graph.GetNodeArray();
		}

		protected virtual void OnCalculating(SoLayoutData.NodeData node)
		{
		}

		protected virtual void OnCalculated(ISoForceCalculator calculator)
		{
		}

		private void Swap(int first, int second)
		{
			if (first != second)
			{
				Node node = nodes[second];
				nodes[second] = nodes[first];
				nodes[first] = node;
			}
		}

		internal class ForceTask : IRunnable
		{
			private SoLayoutData.NodeData node;
			private SoRunContext context;
			private readonly SoChunkedForceStep owner;

			internal ForceTask(SoChunkedForceStep owner, SoLayoutData.NodeData node, SoRunContext context)
			{
				this.owner = owner;
				this.node = node;
				// Each task gets its own context with a private SoRandom. That generator is seeded
				// here from the shared random, on the thread that creates the tasks, so tasks
				// running in parallel do not draw from the shared generator.
				this.context = new IsolatedRunContext(context);
			}

			public virtual SoLayoutData.NodeData Node
			{
				get { return node; }
			}

			public virtual void Run()
			{
				owner.CalculateForces(node, context);
			}
		}

		/// <summary>
		/// Passes every member through to the wrapped context except Random.
		/// </summary>
		internal class IsolatedRunContext : SoRunContext
		{
			private readonly SoRunContext context;
			private SoRandom random;

			internal IsolatedRunContext(SoRunContext context)
			{
				this.context = context;
				random = new SoRandom(context.Random.NextInt());
			}

			internal override SoLayoutEngine GetEngine()
			{
				return context.GetEngine();
			}

			public override long StartTime
			{
				get { return context.StartTime; }
			}

			public override double Progress
			{
				get { return context.Progress; }
			}

			internal override void SetProgress(double progress)
			{
				context.SetProgress(progress);
			}

			public override SoStatistics Statistics
			{
				get { return context.Statistics; }
			}

			internal override void SetLayoutData(SoLayoutData layoutData)
			{
				context.SetLayoutData(layoutData);
			}

			public override int Round
			{
				get { return context.Round; }
			}

			internal override void SetRound(int round)
			{
				context.SetRound(round);
			}

			public override SoRandom Random
			{
				get { return random; }
			}

			public override long MaximumDuration
			{
				get { return context.MaximumDuration; }
			}

			internal override SoLayoutData GetLayoutData()
			{
				return context.GetLayoutData();
			}

			public override double Temperature
			{
				get { return context.Temperature; }
			}

			public override double MaximumTemperature
			{
				get { return context.MaximumTemperature; }
			}

			internal override ISoExecutor GetSequentialExecutor()
			{
				return context.GetSequentialExecutor();
			}

			internal override ISoExecutor GetParallelExecutor()
			{
				return context.GetParallelExecutor();
			}

			internal override void Update()
			{
				context.Update();
			}
		}
	}
}
