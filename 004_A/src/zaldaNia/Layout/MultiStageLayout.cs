using System.Collections.Generic;
using zaldaNia.Layout.Grouping;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Base class of layout algorithms that run their core algorithm inside a pipeline of layout
	/// stages. The stages prepare the graph before the core runs and finish its result afterwards.
	/// </summary>
	/// <remarks>
	/// From the outside in, the pipeline is: the prepended stages (<see cref="PrependStage"/>, the
	/// last prepended one outermost), the <see cref="SubgraphLayout"/>, the
	/// <see cref="HideGroupsStage"/>, the <see cref="ComponentLayout"/>, the
	/// <see cref="OrientationLayout"/>, the <see cref="SelfLoopRouter"/>, the
	/// <see cref="ParallelEdgeRouter"/>, the <see cref="Labeling"/> stage, the appended stages
	/// (<see cref="AppendStage"/>, in the order they were appended) and finally
	/// <see cref="ApplyLayoutCore"/>. A standard stage takes part only while it is enabled and
	/// set. The stages' own <see cref="ILayoutStage.CoreLayout"/> is set for the run and put back
	/// afterwards.
	/// </remarks>
	public abstract class MultiStageLayout : ILayoutAlgorithm
	{
		private readonly List<ILayoutStage> prependedStages = new List<ILayoutStage>();

		private readonly List<ILayoutStage> appendedStages = new List<ILayoutStage>();

		private ILayoutStage subgraphLayout;

		private ILayoutStage hideGroupsStage;

		private ILayoutStage componentLayout;

		private ILayoutStage orientationLayout;

		private ILayoutStage selfLoopRouter;

		private ILayoutStage parallelEdgeRouter;

		private ILayoutStage labeling;

		private bool subgraphLayoutEnabled;

		private bool hideGroupsStageEnabled = true;

		private bool componentLayoutEnabled = true;

		private bool orientationLayoutEnabled = true;

		private bool selfLoopRouterEnabled = true;

		private bool parallelEdgeRouterEnabled = true;

		private bool labelingEnabled;

		private LayoutOrientation layoutOrientation = LayoutOrientation.TopToBottom;

		/// <summary>
		/// Creates the layout with the default stages: subgraph (disabled), hide groups, component,
		/// orientation, self-loop and parallel-edge stages (enabled), and a label translator
		/// (disabled).
		/// </summary>
		protected MultiStageLayout()
		{
			this.subgraphLayout = new SubgraphLayout();
			this.hideGroupsStage = new HideGroupsStage();
			this.componentLayout = new ComponentLayout();
			this.orientationLayout = new OrientationLayout();
			this.selfLoopRouter = new SelfLoopRouter();
			this.parallelEdgeRouter = new ParallelEdgeRouter();
			this.labeling = new LabelLayoutTranslator();
		}

		/// <summary>The core algorithm, run inside all stages.</summary>
		public abstract void ApplyLayoutCore(LayoutGraph graph);

		/// <summary>Runs the stage pipeline with <see cref="ApplyLayoutCore"/> at its center.</summary>
		public virtual void ApplyLayout(LayoutGraph graph)
		{
			List<ILayoutStage> stages = new List<ILayoutStage>();
			this.AddIfActive(stages, this.subgraphLayout, this.subgraphLayoutEnabled);
			this.AddIfActive(stages, this.hideGroupsStage, this.hideGroupsStageEnabled);
			this.AddIfActive(stages, this.componentLayout, this.componentLayoutEnabled);
			this.AddIfActive(stages, this.orientationLayout, this.orientationLayoutEnabled);
			this.AddIfActive(stages, this.selfLoopRouter, this.selfLoopRouterEnabled);
			this.AddIfActive(stages, this.parallelEdgeRouter, this.parallelEdgeRouterEnabled);
			this.AddIfActive(stages, this.labeling, this.labelingEnabled);
			stages.AddRange(this.appendedStages);
			int standardCount = stages.Count;
			// Each prepended stage goes outside those prepended before it.
			foreach (ILayoutStage stage in this.prependedStages)
			{
				stages.Insert(0, stage);
			}
			int prependedCount = stages.Count - standardCount;

			// Link the stages from the inside out and remember each stage's own core. The
			// prepended stages see the rest of the pipeline as a MultiStageLayout, so that they
			// can read its settings such as the LayoutOrientation.
			ILayoutAlgorithm[] oldCores = new ILayoutAlgorithm[stages.Count];
			ILayoutAlgorithm next = new CoreRunner(this);
			for (int i = stages.Count - 1; i >= 0; i--)
			{
				if (i == prependedCount - 1)
				{
					next = new PipelineRest(this, next);
				}
				oldCores[i] = stages[i].CoreLayout;
				stages[i].CoreLayout = next;
				next = stages[i];
			}
			try
			{
				next.ApplyLayout(graph);
			}
			finally
			{
				for (int i = 0; i < stages.Count; i++)
				{
					stages[i].CoreLayout = oldCores[i];
				}
			}
		}

		private void AddIfActive(List<ILayoutStage> stages, ILayoutStage stage, bool enabled)
		{
			if (enabled && stage != null)
			{
				stages.Add(stage);
			}
		}

		/// <summary>Adds a stage that runs outside all stages added so far (as <see cref="CompositeLayoutStage.PrependStage"/>).</summary>
		public virtual void PrependStage(ILayoutStage stage)
		{
			this.prependedStages.Add(stage);
		}

		/// <summary>Adds a stage that runs inside all stages added so far, next to the core (as <see cref="CompositeLayoutStage.AppendStage"/>).</summary>
		public virtual void AppendStage(ILayoutStage stage)
		{
			this.appendedStages.Add(stage);
		}

		/// <summary>Removes a stage that was prepended or appended.</summary>
		public virtual void RemoveStage(ILayoutStage stage)
		{
			this.prependedStages.Remove(stage);
			this.appendedStages.Remove(stage);
		}

		/// <summary>
		/// The orientation of the layout. It is handed to the <see cref="OrientationLayout"/>
		/// when that is an <see cref="Layout.OrientationLayout"/>.
		/// </summary>
		public virtual LayoutOrientation LayoutOrientation
		{
			get
			{
				OrientationLayout stage = this.orientationLayout as OrientationLayout;
				return stage != null ? stage.Orientation : this.layoutOrientation;
			}
			set
			{
				this.layoutOrientation = value;
				OrientationLayout stage = this.orientationLayout as OrientationLayout;
				if (stage != null)
				{
					stage.Orientation = value;
				}
			}
		}

		/// <summary>The stage that lays out only a subgraph.</summary>
		public virtual ILayoutStage SubgraphLayout
		{
			get { return this.subgraphLayout; }
			set { this.subgraphLayout = value; }
		}

		/// <summary>Whether the <see cref="SubgraphLayout"/> takes part; off by default.</summary>
		public virtual bool SubgraphLayoutEnabled
		{
			get { return this.subgraphLayoutEnabled; }
			set { this.subgraphLayoutEnabled = value; }
		}

		/// <summary>The stage that hides group nodes from the core.</summary>
		public virtual ILayoutStage HideGroupsStage
		{
			get { return this.hideGroupsStage; }
			set { this.hideGroupsStage = value; }
		}

		/// <summary>Whether the <see cref="HideGroupsStage"/> takes part; on by default.</summary>
		public virtual bool HideGroupsStageEnabled
		{
			get { return this.hideGroupsStageEnabled; }
			set { this.hideGroupsStageEnabled = value; }
		}

		/// <summary>The stage that lays out each connected component on its own and arranges them.</summary>
		public virtual ILayoutStage ComponentLayout
		{
			get { return this.componentLayout; }
			set { this.componentLayout = value; }
		}

		/// <summary>Whether the <see cref="ComponentLayout"/> takes part; on by default.</summary>
		public virtual bool ComponentLayoutEnabled
		{
			get { return this.componentLayoutEnabled; }
			set { this.componentLayoutEnabled = value; }
		}

		/// <summary>The stage that turns the core's top-to-bottom result into the <see cref="LayoutOrientation"/>.</summary>
		public virtual ILayoutStage OrientationLayout
		{
			get { return this.orientationLayout; }
			set
			{
				this.orientationLayout = value;
				OrientationLayout stage = value as OrientationLayout;
				if (stage != null)
				{
					this.layoutOrientation = stage.Orientation;
				}
			}
		}

		/// <summary>Whether the <see cref="OrientationLayout"/> takes part; on by default.</summary>
		public virtual bool OrientationLayoutEnabled
		{
			get { return this.orientationLayoutEnabled; }
			set { this.orientationLayoutEnabled = value; }
		}

		/// <summary>The stage that hides self-loops from the core and routes them afterwards.</summary>
		public virtual ILayoutStage SelfLoopRouter
		{
			get { return this.selfLoopRouter; }
			set { this.selfLoopRouter = value; }
		}

		/// <summary>Whether the <see cref="SelfLoopRouter"/> takes part; on by default.</summary>
		public virtual bool SelfLoopRouterEnabled
		{
			get { return this.selfLoopRouterEnabled; }
			set { this.selfLoopRouterEnabled = value; }
		}

		/// <summary>The stage that hides parallel edges from the core and routes them afterwards.</summary>
		public virtual ILayoutStage ParallelEdgeRouter
		{
			get { return this.parallelEdgeRouter; }
			set { this.parallelEdgeRouter = value; }
		}

		/// <summary>Whether the <see cref="ParallelEdgeRouter"/> takes part; on by default.</summary>
		public virtual bool ParallelEdgeRouterEnabled
		{
			get { return this.parallelEdgeRouterEnabled; }
			set { this.parallelEdgeRouterEnabled = value; }
		}

		/// <summary>The stage that places labels, or hands them to the core (<see cref="LabelLayoutTranslator"/>).</summary>
		public virtual ILayoutStage Labeling
		{
			get { return this.labeling; }
			set { this.labeling = value; }
		}

		/// <summary>Whether the <see cref="Labeling"/> stage takes part; off by default.</summary>
		public virtual bool LabelingEnabled
		{
			get { return this.labelingEnabled; }
			set { this.labelingEnabled = value; }
		}

		/// <summary>
		/// Switches every stage of the pipeline off, so only the core algorithm runs (the organic,
		/// orthogonal and circular layouts use this for the layouts they run inside their own).
		/// </summary>
		public virtual void DisableAllStages()
		{
			SubgraphLayoutEnabled = false;
			HideGroupsStageEnabled = false;
			ComponentLayoutEnabled = false;
			OrientationLayoutEnabled = false;
			SelfLoopRouterEnabled = false;
			ParallelEdgeRouterEnabled = false;
			LabelingEnabled = false;
		}

		/// <summary>
		/// The part of the pipeline inside the prepended stages, as their core layout: it reports
		/// the owner's settings and runs the standard stages.
		/// </summary>
		private sealed class PipelineRest : MultiStageLayout
		{
			private readonly MultiStageLayout owner;

			private readonly ILayoutAlgorithm rest;

			internal PipelineRest(MultiStageLayout owner, ILayoutAlgorithm rest)
			{
				this.owner = owner;
				this.rest = rest;
			}

			public override LayoutOrientation LayoutOrientation
			{
				get { return this.owner.LayoutOrientation; }
				set { this.owner.LayoutOrientation = value; }
			}

			public override void ApplyLayout(LayoutGraph graph)
			{
				this.rest.ApplyLayout(graph);
			}

			public override void ApplyLayoutCore(LayoutGraph graph)
			{
				this.owner.ApplyLayoutCore(graph);
			}
		}

		/// <summary>The innermost link of the pipeline: it runs the core algorithm.</summary>
		private sealed class CoreRunner : ILayoutAlgorithm
		{
			private readonly MultiStageLayout layout;

			internal CoreRunner(MultiStageLayout layout)
			{
				this.layout = layout;
			}

			public void ApplyLayout(LayoutGraph graph)
			{
				this.layout.ApplyLayoutCore(graph);
			}
		}
	}
}
