using System;

namespace A
{
	/// <summary>
	/// Organic layout algorithm for grouped graphs. It runs its registered stages and
	/// forces step by step until the step processor or the abort handler stops it.
	/// </summary>
	internal class ZIS : NO
	{

		/// <summary>
		/// Default minimal distance for collision-free node placements.
		/// </summary>
		public const double aod = 50;

		/// <summary>
		/// Default additional area around a node within which no colliding nodes are allowed.
		/// </summary>
		public const double aoe = 50;
		private DBE graphStages;
		private DBE initialStages;
		private DBE forces;
		private EIS forceManager;
		private WAS moveHandler;
		private DAS stepProcessor;
		private SAS overlapHandler;
		// the provider that was registered under GIC.S before the layout started
		private OBE originalGroups;
		private DBE preparationStages;
		private DBE finishingStages;
		private DBE stepStages;
		protected VAS aol;
		private JIS organicGraph;
		private bool running;
		private DBE features;
		private bool divertEdges;

		/// <summary>
		/// Creates a new instance with the default handlers activated.
		/// </summary>
		public ZIS() : this(true)
		{
		}

		private bool considerNodeSizes = true;

		/// <summary>
		/// The desired minimal distance for collision-free node placements.
		/// </summary>
		private double collisionDistance = 50;

		/// <summary>
		/// The additional area around a node within which no colliding nodes are allowed.
		/// </summary>
		private double collisionBorder = 50;

		private bool prepareGraph = true;

		/// <summary>
		/// Creates a new organic group layout algorithm.
		/// </summary>
		/// <param name="createDefaultHandlers"> if set, the generic handlers of this class are activated
		/// </param>
		public ZIS(bool createDefaultHandlers)
		{
			graphStages = new IES();
			initialStages = new IES();
			forces = new IES();
			forceManager = new CIS();
			moveHandler = new XAS();
			stepProcessor = new BIS();
			overlapHandler = new JDS(false);
			preparationStages = new IES();
			finishingStages = new IES();
			stepStages = new IES();
			features = new IES();
			// EF allows graphs with no nodes, while LK still refuses to lay them out.
			PK = false;
			EF = true; // supports graph with 0 nodes
			if (createDefaultHandlers)
			{
				QS();
			}

			// The PIS initial stage is added after the default feature and before the final LAS
			// feature.
			P(new PIS(this));
			DS();
		}

		public static readonly object aof = EQC.XT;

		/// <returns> <CODE>true</CODE> if edge diverting is enabled, otherwise <CODE>false</CODE> </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool AS()
		{
			return divertEdges;
		}

		/// <summary> Sets whether edge diverting is enabled. </summary>
		/// <param name="enabled"> if <CODE>true</CODE>, edge diverting is enabled, otherwise <CODE>false</CODE>. </param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void T(bool enabled)
		{
			divertEdges = enabled;
		}

		/// <returns> true when the graph is prepared before the layout calculation
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool LE()
		{
			return prepareGraph;
		}

		/// <summary>
		/// Whether the graph is prepared before the layout calculation.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(bool enabled)
		{
			prepareGraph = enabled;
		}

		/// <summary>
		/// Registers the default feature that is added when the handlers are activated.
		/// </summary>
		protected virtual void QS()
		{
			S(new OAS());
		}

		/// <summary>
		/// Registers the default final feature.
		/// </summary>
		protected virtual void DS()
		{
			S(new LAS());
		}

		/// <summary>
		/// Registers the given feature with this algorithm.
		/// </summary>
		public virtual void S(WVS feature)
		{
			feature.K(this);
			features.M(feature);
		}

		/// <summary>
		/// Returns all registered features.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DBE ZE()
		{
			return PAC.S(features);
		}

		/// <summary>
		/// Implements the interface method.
		/// </summary>
		public override bool RF(FZE graph)
		{
			return LK(graph);
		}

		/// <summary>
		/// Implements the interface method.
		/// </summary>
		public override bool LK(FZE graph)
		{
			// Only graphs with at least one node can be laid out.
			return !(graph.XE == 0);
		}

		/// <summary>
		/// Runs the initialization, the layout steps and the finishing phase in this order.
		/// </summary>
		public override void TK(FZE graph)
		{
			// The three phases must run in this order, because P releases the organic graph that
			// the step phase uses.
			T(graph);
			this.S(0);
			P(graph);
		}

		/// <summary>
		/// Prepares the layout: initializes the data structures and calls the
		/// initial and preparation stages.
		/// </summary>
		protected internal virtual void T(FZE graph)
		{
			// Graph stages and the group provider replacement must run before the organic graph is
			// built from the graph.
			I(graph);
			organicGraph = F(graph);
			aol = PE();
			// Initial stages run before the overlap handler is configured and before the
			// preparation stages, so they can still register forces and stages.
			BE();
			FE();
			RunPreparationStages();
		}

		/// <param name="step"> the current number of steps into the layout process </param>
		/// <returns> the new value of the parameter which indicates the number of steps
		///  performed into the layout process. </returns>
		protected internal virtual int S(int step)
		{
			running = true;

			// The abort handler is looked up on the root graph once per run.
			QX abortHandler = QX.EE(organicGraph.KE());
			for (; ;)
			{ // perform step
				// The stop checks run before each step, so the loop can end without running any
				// step at all.
				if (AP() || abortHandler.O())
				{
					break;
				}
				IP(step);
				overlapHandler.F(aol);
				// Step stages run after the overlap handler has processed the step and before the
				// ZP hook.
				RunStepStages();
				ZP();
				step++;
			}
			return step;
		}

		/// <summary>
		/// Finishes the layout: calls the finishing stages and cleans up.
		/// </summary>
		protected internal virtual void P(FZE graph)
		{
			// Finishing stages still see the organic graph, because K clears it afterwards.
			RunFinishingStages();
			CE();
			K(graph);
			aol.NE();
			L(graph);

			// The provider registered under GIC.S before the layout is put back, undoing the
			// wrapper set up in I.
			if (originalGroups != null)
			{
				//return the input structures to their original states
				graph.LC(GIC.S, originalGroups);
			}

			running = false;
		}

		protected virtual void K(FZE graph)
		{
			organicGraph.L(graph);
			organicGraph = null;
		}

		protected virtual void IP(int step)
		{
			aol.U(step);
			aol.M(stepProcessor.F(aol));
		}

		/// <summary>
		/// Does nothing by default.
		/// </summary>
		protected virtual void ZP()
		{
		}

		/// <summary>
		/// Calls all stages that are run after each step.
		/// </summary>
		private void RunStepStages()
		{
			for (var i = 0; i < stepStages.Count; i++)
			{
				YNS stage = (YNS) stepStages.NS(i);
				stage.CE(aol, organicGraph);
			}
		}

		/// <summary>
		/// Calls all stages that are run after the layout steps are completed.
		/// </summary>
		private void RunFinishingStages()
		{
			for (var i = 0; i < finishingStages.Count; i++)
			{
				YNS stage = (YNS) finishingStages.NS(i);
				stage.CE(aol, organicGraph);
			}
		}

		/// <summary>
		/// Calls all stages that are run before the layout steps start.
		/// </summary>
		private void RunPreparationStages()
		{
			for (var i = 0; i < preparationStages.Count; i++)
			{
				YNS stage = (YNS) preparationStages.NS(i);
				stage.CE(aol, organicGraph);
			}
		}

		protected virtual bool AP()
		{
			return stepProcessor.K(aol);
		}

		/// <summary>
		/// Configures the overlap handler with the registered forces and handlers.
		/// </summary>
		protected virtual void FE()
		{
			overlapHandler.I(forces);
			overlapHandler.Z(forceManager);
			overlapHandler.V(moveHandler);
			overlapHandler.Q();
		}

		/// <summary>
		/// Initializes the data structures required for the layout process.
		/// </summary>
		protected virtual void I(FZE graph)
		{
			R(graph);

			originalGroups = graph.RE(GIC.S);
			if (originalGroups != null)
			{
				// The original group provider is wrapped so that lookups it cannot answer fall
				// back to the key itself.
				graph.LC(GIC.S, new OriginalGroupProvider(this));
			}
			if (prepareGraph)
			{
				EJE.O(graph);
			}
		}

		/// <returns> the constructed graph </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual VAS EE()
		{
			return aol;
		}

		/// <returns> constructed graph </returns>
		internal virtual VAS IS()
		{
			return aol;
		}

		internal virtual void S(VAS state)
		{
			aol = state;
		}

		protected virtual void CE()
		{
			organicGraph.R();
		}

		/// <param name="graph"> the graph to lay out </param>
		/// <returns> the JIS object containing all necessary information to perform the layout.
		/// </returns>
		public virtual JIS F(FZE graph)
		{
			return new JIS(graph);
		}

		/// <summary>
		/// Calls the stages that were added by calls to <code>P(YNS)</code>.
		/// </summary>
		protected virtual void BE()
		{
			for (var i = 0; i < initialStages.Count; i++)
			{
				YNS stage = (YNS) initialStages.NS(i);
				stage.CE(aol, organicGraph);
			}
		}

		protected virtual void R(FZE graph)
		{
			for (var i = 0; i < graphStages.Count; i++)
			{
				YZS stage = (YZS) graphStages.NS(i);
				stage.TE(graph);
			}
		}

		protected virtual void L(FZE graph)
		{
			for (var i = 0; i < graphStages.Count; i++)
			{
				YZS stage = (YZS) graphStages.NS(i);
				stage.RE(graph);
			}
		}

		/// <seealso cref="VAS"/>
		protected virtual VAS PE()
		{
			// Node sizes and edge diverting are read only when the state is created, so changing
			// them during a run has no effect until the next run.
			return new VAS(organicGraph, this, considerNodeSizes, divertEdges);
		}

		/// <summary>
		/// Returns the collision distance.
		/// </summary>
		/// <returns> the collision distance. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double G()
		{
			return collisionDistance;
		}

		/// <summary>
		/// Sets the desired collision distance.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void L(double distance)
		{
			collisionDistance = distance;
		}

		/// <summary>
		/// Returns the additional area around a node within which no colliding nodes are allowed.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double KE()
		{
			return collisionBorder;
		}

		/// <summary>
		/// Sets the desired additional area around a node within which no colliding nodes are allowed.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void P(double border)
		{
			collisionBorder = border;
		}

		/// <returns> Returns if node sizes are regarded while laying out the graph </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool QE()
		{
			return considerNodeSizes;
		}

		/// <summary>
		/// Sets if node sizes should be regarded while laying out the graph.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(bool enabled)
		{
			considerNodeSizes = enabled;
		}

		/// <summary>
		/// Adds a force.
		/// </summary>
		public virtual void S(GNS force)
		{
			forces.M(force);
		}

		/// <summary>
		/// Returns the registered forces.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DBE AE()
		{
			return PAC.S(forces);
		}

		/// <summary>
		/// Removes a force.
		/// </summary>
		public virtual void P(GNS force)
		{
			var index = forces.IndexOf(force);
			if (index < 0)
			{
				return;
			}
			forces.CS(index);
		}

		/// <summary>
		/// Adds a layout stage which is called before the layout steps start.
		/// </summary>
		public virtual void F(YNS stage)
		{
			preparationStages.M(stage);
		}

		/// <summary>
		/// Removes a layout stage.
		/// </summary>
		public virtual void S(YNS stage)
		{
			// Only preparation stages are removed here. Stages added through P(YNS), I(YNS) or
			// L(YNS) need their own removal methods.
			var index = preparationStages.IndexOf(stage);
			if (index < 0)
			{
				return;
			}

			preparationStages.CS(index);
		}

		/// <returns> a <code>DBE</code> whose values are of type <code>YNS</code> </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DBE MS()
		{
			return PAC.S(preparationStages);
		}

		/// <summary>
		/// Adds a layout stage which is called after all layout steps are completed.
		/// </summary>
		public virtual void I(YNS stage)
		{
			finishingStages.M(stage);
		}

		/// <summary>
		/// Removes a layout stage.
		/// </summary>
		public virtual void R(YNS stage)
		{
			var index = finishingStages.IndexOf(stage);
			if (index < 0)
			{
				return;
			}

			finishingStages.CS(index);
		}

		/// <returns> a <code>DBE</code> containing the stages of type <code>YNS</code> </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DBE SE()
		{
			return PAC.S(finishingStages);
		}

		/// <summary>
		/// Adds a layout stage which is called after each layout step.
		/// </summary>
		public virtual void L(YNS stage)
		{
			stepStages.M(stage);
		}

		/// <summary>
		/// Removes the passed stage from the stages that are called after each layout step.
		/// </summary>
		/// <param name="stage"> the stage to remove. </param>
		public virtual void K(YNS stage)
		{
			var index = stepStages.IndexOf(stage);
			if (index < 0)
			{
				return;
			}

			stepStages.CS(index);
		}

		/// <returns> a <code>DBE</code> containing the stages that are called after each layout step. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DBE FS()
		{
			return PAC.S(stepStages);
		}

		/// <returns> <code>true</code> if the layout steps have started and the layout didn't finish yet,
		///     otherwise <code>false</code>. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool W()
		{
			return running;
		}

		/// <returns> the object containing all relevant information about the layout process.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual QIS NE()
		{
			return organicGraph;
		}

		/// <seealso cref="JIS"/>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual JIS IE()
		{
			return organicGraph;
		}

		/// <returns> the move handler </returns>
		internal virtual WAS ME()
		{
			return moveHandler;
		}

		internal virtual void S(WAS handler)
		{
			moveHandler = handler;
		}

		/// <returns> the step processor </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual DAS ZS()
		{
			return stepProcessor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(DAS processor)
		{
			stepProcessor = processor;
		}

		/// <returns> the overlap handler </returns>
		internal virtual SAS VE()
		{
			return overlapHandler;
		}

		internal virtual void S(SAS handler)
		{
			overlapHandler = handler;
		}

		/// <returns> the force manager </returns>
		internal virtual EIS O()
		{
			return forceManager;
		}

		internal virtual void S(EIS manager)
		{
			forceManager = manager;
		}

		/// <summary>
		/// Adds a layout stage which is called during the initialization of the layout.
		/// </summary>
		public virtual void P(YNS stage)
		{
			initialStages.M(stage);
		}

		/// <param name="stage"> The stage to remove. </param>
		public virtual void T(YNS stage)
		{
			var index = initialStages.IndexOf(stage);
			if (index < 0)
			{
				return;
			}

			initialStages.CS(index);
		}

		/// <summary>
		/// Adds the specified stage that is called before and after the layout.
		/// </summary>
		/// <param name="stage"> the stage to add. </param>
		public virtual void S(YZS stage)
		{
			graphStages.M(stage);
		}

		/// <summary>
		/// Removes the specified stage that is called before and after the layout.
		/// </summary>
		/// <param name="stage"> the stage to remove. </param>
		public virtual void P(YZS stage)
		{
			var index = graphStages.IndexOf(stage);
			if (index < 0)
			{
				return;
			}

			graphStages.CS(index);
		}

		private sealed class OriginalGroupProvider : PO
		{
			private readonly ZIS owner;

			public OriginalGroupProvider(ZIS owner)
			{
				this.owner = owner;
			}

			public override object Q(object key)
			{
				object value = owner.originalGroups.Q(key);
				if (value != null)
				{
					return value;
				}
				// A missing entry maps the key to itself, so every lookup returns a non-null
				// value.
				return key;
			}
		}
	}
}
