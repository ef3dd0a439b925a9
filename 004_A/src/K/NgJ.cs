using System;
namespace K
{
	internal class NgJ : sk
	{
		/// <summary>
		/// Gets the hyperedge strategies that are used by this algorithm.
		/// </summary>
		/// <returns> the hyperedge strategies that are used by this algorithm.
		/// </returns>
		public virtual Ad HyperedgeStrategies
		{
			get
			{
				return UM.t(hyperedgeStrategies);
			}
		}


		/// <summary>
		/// Constructs an instance that creates the default strategies.
		/// </summary>
		public NgJ() : this(true)
		{
		}

		/// <summary>
		/// Determines whether the graph is prepared with the default mechanisms before the layout.
		/// </summary>
		public virtual bool UseDefaultMechanisms
		{
			get
			{
				return useDefaultMechanisms;
			}
			set
			{
				useDefaultMechanisms = value;
			}
		}


		public static readonly object LayoutKey = NUA.byh;
		private Ad initializationStrategies;
		private Ad magneticFieldStrategies;
		private NNt forceCalculator;
		private NNo graphChecker;
		private Nge temperature;
		private NNe mover;
		private Ad nodeLayoutStrategies;
		private Ad afterMoveStrategies;
		private Ad nodeToLabelingStrategies;
		/// <summary>
		/// The parameters of the current layout run. </summary>
		protected NgC parameter;
		private Ngv layout;
		private bool performingIteration;
		private Ad hyperedgeStrategies;

		private bool useDefaultMechanisms = true;
		/// <summary>
		/// Constructs an instance and, if requested, creates the default strategies.
		/// </summary>
		public NgJ(bool useDefaultStrategies)
		{
			initializationStrategies = new Av();
			this.magneticFieldStrategies = new Av();
			forceCalculator = new NAJ();
			graphChecker = new NAk();
			temperature = new Ngo();
			mover = new NUN(false);
			nodeLayoutStrategies = new Av();
			afterMoveStrategies = new Av();
			nodeToLabelingStrategies = new Av();
			hyperedgeStrategies = new Av();
			N = false;
			s = true;
			if (useDefaultStrategies)
			{
				this.CreateDefaultStrategies();
			}
			// Added after the optional defaults, so it runs on every instance whatever the
			// constructor argument.
			AddInitializationStrategy(new NAe(this));
			// Runs even when default strategies are off, so this hyperedge strategy is always
			// present.
			this.CreateRequiredStrategies();
		}

		#region IGC_Base


		/// <summary>
		/// Creates the default hyperedge strategies.
		/// </summary>
		protected virtual void CreateDefaultStrategies()
		{
			AddHyperedgeStrategy(new Ngt());
		}

		protected virtual void CreateRequiredStrategies()
		{
			AddHyperedgeStrategy(new NAA());
		}

		/// <summary>
		/// Adds an additional hyperedge strategy to this algorithm's strategy list
		/// and registers this algorithm with it.
		/// </summary>
		/// <param name="strategy"> the hyperedge strategy that will be added. </param>
		public virtual void AddHyperedgeStrategy(Ngz strategy)
		{
			// The strategy is bound to this algorithm before it is listed.
			strategy.AF(this);
			hyperedgeStrategies.Add(strategy);
		}

		public override bool canLayout(Ao graph)
		{
			return this.CanLayout(graph);
		}

		/// <summary> Determines whether the given graph can be laid out by this module.
		/// </summary>
		/// <param name="graph">the graph to be laid out
		/// </param>
		/// <returns> whether the graph can be laid out by this module
		/// </returns>
		public override bool CanLayout(Ao graph)
		{
			return graph.U != 0;
		}

		/// <summary>
		/// Performs the layout algorithm for the given graph.
		/// </summary>
		/// <param name="graph"> the graph to layout. </param>
		public override void doLayout(Ao graph)
		{
			InitializeGraph(graph);
			try
			{
				// Steps start at 0. The finally block still writes and releases the layout when an
				// abort is thrown mid-run.
				DoLayoutInternal(0);
			}
			finally
			{
				DisposeGraph(graph);
			}
		}

		protected internal virtual void InitializeGraph(Ao graph)
		{
			this.PrepareGraph(graph);
			layout = this.CreateLayout(graph);
			parameter = this.CreateParameter();
			// Order matters here: the strategies need both layout and parameter, and the mover is
			// configured only after initialization strategies have placed the nodes.
			RunInitializationStrategies();
			ConfigureMover();
			this.RunNodeLayoutStrategies();
		}

		protected internal virtual int DoLayoutInternal(int currentStep)
		{
			performingIteration = true;
			while (!this.IsFinished())
			{
				// Checked once per iteration, so an abort takes effect between steps.
				zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.S();
				// The step is recorded before each move, because the temperature strategy reads
				// it.
				this.UpdateParameter(currentStep);
				mover.HF(parameter);
				this.RunNodeToLabelingStrategies();
				OnIterationFinished();
				currentStep++;
			}
			return currentStep;
		}

		protected internal virtual void DisposeGraph(Ao graph)
		{
			this.RunAfterMoveStrategies();
			// After-move strategies must run before the centers are written back. The layout must
			// be applied before it is released, since release nulls the maps.
			this.ApplyLayout();
			this.ReleaseLayout(graph);
			performingIteration = false;
		}

		protected virtual void ReleaseLayout(Ao graph)
		{
			layout.Release(graph);
			layout = null;
		}

		protected virtual void UpdateParameter(int currentStep)
		{
			parameter.AR(currentStep);
			// Stores the temperature's progress value, which is computed from the step just
			// stored.
			parameter.AR(temperature.Au(parameter));
		}


		protected virtual void OnIterationFinished()
		{
		}

		private void RunNodeToLabelingStrategies()
		{
			for (int i = 0; i < nodeToLabelingStrategies.A; i++)
			{
				NgP strategy = (NgP)nodeToLabelingStrategies.F(i);
				strategy.Rs(parameter, layout);
			}
		}

		private void RunAfterMoveStrategies()
		{
			for (int i = 0; i < afterMoveStrategies.A; i++)
			{
				NgP strategy = (NgP)afterMoveStrategies.F(i);
				strategy.Rs(parameter, layout);
			}
		}

		private void RunNodeLayoutStrategies()
		{
			for (int i = 0; i < nodeLayoutStrategies.A; i++)
			{
				NgP strategy = (NgP)nodeLayoutStrategies.F(i);
				strategy.Rs(parameter, layout);
			}
		}

		/// <summary>
		/// Used to terminate layout process.
		/// </summary>
		protected virtual bool IsFinished()
		{
			return temperature.Ac(parameter);
		}

		protected virtual void ConfigureMover()
		{
			mover.yN(this.magneticFieldStrategies);
			mover.ys(forceCalculator);
			mover.yg(graphChecker);
			mover.pI();
		}

		protected virtual void PrepareGraph(Ao graph)
		{
			if (useDefaultMechanisms)
			{
				HQ.dK(graph);
			}
		}

		/// <returns> the parameters of the current layout run. </returns>
		public virtual NgC NodeLayoutParameter
		{
			get
			{
				return parameter;
			}
		}

		internal virtual NgC CurrentParameter()
		{
			return parameter;
		}

		internal virtual void SetParameter(NgC alpData)
		{
			parameter = alpData;
		}

		protected virtual void ApplyLayout()
		{
			layout.ApplyToGraph();
		}

		public virtual Ngv CreateLayout(Ao graph)
		{
			return new Ngv(graph);
		}

		protected virtual void RunInitializationStrategies()
		{
			for (int i = 0; i < initializationStrategies.A; i++)
			{
				NgP strategy = (NgP)initializationStrategies.F(i);
				strategy.Rs(parameter, layout);
			}
		}

		protected virtual NgC CreateParameter()
		{
			// Must be called after CreateLayout, because the parameter captures the current
			// layout.
			return new NgC(layout, this, minimumDistance);
		}

		/// <returns> the initial radius of interaction. </returns>
		public virtual double InitialRadiusOfInteraction
		{
			get
			{
				return initialRadius;
			}
			set
			{
				initialRadius = value;
			}
		}


		private double initialRadius = 50;

		/// <returns> the maximum radius of interaction. </returns>
		public virtual double MaximumRadiusOfInteraction
		{
			get
			{
				return maximumRadius;
			}
			set
			{
				maximumRadius = value;
			}
		}

		private double maximumRadius = 50;

		/// <returns> whether a minimum distance is used.
		/// This property defaults to true.
		/// </returns>
		public virtual bool MinimumDistance
		{
			get
			{
				return minimumDistance;
			}
			set
			{
				minimumDistance = value;
			}
		}

		private bool minimumDistance = true;

		/// <param name="strategy">
		/// </param>
		public virtual void AddMagneticFieldLayoutStrategy(NNA strategy)
		{
			magneticFieldStrategies.Add(strategy);
		}

		/// <returns> the magnetic field strategies of this algorithm.
		/// </returns>
		public virtual Ad MagneticFieldCalculatorStrategies
		{
			get
			{
				return UM.t(magneticFieldStrategies);
			}
		}

		/// <param name="strategy">
		/// </param>
		public virtual void RemoveMagneticFieldLayoutStrategy(NNA strategy)
		{
			int index = magneticFieldStrategies.IndexOf(strategy);
			if (index < 0)
				return;
			magneticFieldStrategies.Remove(index);
		}

		/// <param name="strategy"> a strategy that is applied once before the iterations start. </param>
		public virtual void AddNodeLayoutStrategy(NgP strategy)
		{
			nodeLayoutStrategies.Add(strategy);
		}

		/// <param name="strategy"> the strategy to remove. </param>
		public virtual void RemoveNodeLayoutStrategy(NgP strategy)
		{
			int index = nodeLayoutStrategies.IndexOf(strategy);
			if (index < 0)
				return;
			nodeLayoutStrategies.Remove(index);
		}

		/// <summary>
		/// Returns the list of registered node layout strategies. </summary>
		public virtual Ad NodeLayoutStrategies
		{
			get
			{
				return UM.t(nodeLayoutStrategies);
			}
		}

		public virtual void AddAfterMoveLayoutStrategy(NgP strategy)
		{
			afterMoveStrategies.Add(strategy);
		}

		public virtual void RemoveAfterMoveLayoutStrategy(NgP strategy)
		{
			int index = afterMoveStrategies.IndexOf(strategy);
			if (index < 0)
				return;
			afterMoveStrategies.Remove(index);
		}

		/// <summary>
		/// Returns the list of registered layout strategies that are
		/// applied on the current layout after all iterations are done.
		/// </summary>
		public virtual Ad AfterMoveLayoutStrategies
		{
			get
			{
				return UM.t(afterMoveStrategies);
			}
		}

		public virtual void AddNodeToLabelingStrategy(NgP strategy)
		{
			nodeToLabelingStrategies.Add(strategy);
		}

		public virtual void RemoveNodeToLabelingStrategy(NgP strategy)
		{
			int index = nodeToLabelingStrategies.IndexOf(strategy);
			if (index < 0)
				return;
			nodeToLabelingStrategies.Remove(index);
		}

		/// <returns> the list of strategies that are applied after each move step.
		/// </returns>
		public virtual Ad NodeToLabelingStrategies
		{
			get
			{
				return UM.t(nodeToLabelingStrategies);
			}
		}

		/// <summary>
		/// Indicates whether the layout iterations are currently running.
		/// </summary>
		public virtual bool isPerformingIteration
		{
			get
			{
				return performingIteration;
			}
		}

		/// <summary>
		/// Gets the layout information of the graph that is currently laid out.
		/// </summary>
		public virtual NAN Graph
		{
			get
			{
				// Null outside a layout run.
				return layout;
			}
		}

		public virtual Ngv ForceLayoutInformation
		{
			get
			{
				return layout;
			}
		}

		internal virtual NNo GraphChecker
		{
			get
			{
				return graphChecker;
			}
			set
			{
				graphChecker = value;
			}
		}

		/// <returns> the temperature strategy of this algorithm. </returns>
		public virtual Nge Temperature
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

		internal virtual NNe MoverAlgorithm
		{
			get
			{
				return mover;
			}
			set
			{
				mover = value;
			}
		}


		internal virtual NNt ForceCalculatorAlgorithm
		{
			get
			{
				return forceCalculator;
			}
			set
			{
				forceCalculator = value;
			}
		}


		#endregion

		/// <summary>
		/// Adds a strategy that is applied when the layout run is initialized.
		/// </summary>
		/// <param name="strategy"> the strategy that will be added. </param>
		public virtual void AddInitializationStrategy(NgP strategy)
		{
			initializationStrategies.Add(strategy);
		}

		/// <summary>
		/// Removes the given initialization strategy.
		/// </summary>
		/// <param name="strategy"> the strategy to remove. </param>
		public virtual void RemoveInitializationStrategy(NgP strategy)
		{
			int index = initializationStrategies.IndexOf(strategy);
			if (index < 0)
				return;
			initializationStrategies.Remove(index);
		}
	}
}
