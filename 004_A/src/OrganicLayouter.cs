/*
 * Runs an organic layout as a sequence of pluggable stages around an iteration loop. PrepareLayout
 * runs the before-hooks, swaps in a node-ID fallback, builds the layout state and then the
 * context, which needs that state. It then runs the pre-stages, configures the stepper with the
 * force models, and runs the setup stages. RunIterations steps the solver and the iteration stages
 * until the stop criterion holds or the abort handler fires. FinishLayout runs the final stages,
 * frees the state, runs the after-hooks and restores the original node-ID provider. The state and
 * context live only from PrepareLayout to FinishLayout.
 */
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Organic;


internal class OrganicLayouter : MultiStageLayout
{
	public const double DefaultNodeSpacing = 50.0;

	public const double DefaultGroupSpacing = 50.0;

	private IList<object> layoutHooks;

	private IList<object> preStages;

	private IList<object> forceModels;

	private IMetric positionPolicy;

	private ILayerHandler movementModel;

	private ILayerTester stopCriterion;

	private ILayoutVisitor stepper;

	private IDataProvider originalNodeIds;

	private IList<object> setupStages;

	private IList<object> finalStages;

	private IList<object> iterationStages;

	protected OrganicLayoutContext layoutContext;

	private OrganicLayoutState layoutData;

	private bool running;

	private IList<object> stages;

	private bool useGroupBounds;

	public static readonly object PreferredEdgeLengthKey = ClassicOrganicLayout.PreferredEdgeLengthDpKey;

	private bool useRandomOrder = true;

	private double nodeDistance = 50.0;

	private double groupDistance = 50.0;

	private bool resetPathsEnabled = true;

	public virtual bool UseGroupBounds
	{
		get
		{
			return useGroupBounds;
		}
		set
		{
			useGroupBounds = value;
		}
	}

	public virtual bool ResetPathsEnabled
	{
		get
		{
			return resetPathsEnabled;
		}
		set
		{
			resetPathsEnabled = value;
		}
	}

	public OrganicLayouter()
		: this(true)
	{
	}

	/// <summary>
	/// The settings stage is optional, but the edge-weight pre-stage and the group-flags stage are
	/// always added. AddStage lets each handler configure this layouter as soon as it is added.
	/// </summary>
	public OrganicLayouter(bool addPrimaryStage)
	{
		layoutHooks = new ObjectArrayList();
		preStages = new ObjectArrayList();
		forceModels = new ObjectArrayList();
		positionPolicy = new AnisotropicForceModel();
		movementModel = new SquareRootForceModel();
		stopCriterion = new ConvergenceCriterion();
		stepper = new NodeMotionSolver(false);
		setupStages = new ObjectArrayList();
		finalStages = new ObjectArrayList();
		iterationStages = new ObjectArrayList();
		stages = new ObjectArrayList();
		ComponentLayoutEnabled = false;
		HideGroupsStageEnabled = true;
		if (addPrimaryStage)
		{
			AddPrimaryStage();
		}
		AddPreStage(new EdgeWeightAssigner(this));
		AddSecondaryStage();
	}

	protected virtual void AddPrimaryStage()
	{
		AddStage(new LayoutSettings());
	}

	protected virtual void AddSecondaryStage()
	{
		AddStage(new GroupFlagsFeature());
	}

	/// <summary>
	/// The handler configures this layouter before it is recorded. Stages only exposes the recorded
	/// handlers as a read-only list.
	/// </summary>
	public virtual void AddStage(IHandler handler)
	{
		handler.Handle(this);
		stages.Add(handler);
	}

	public virtual IList<object> Stages
	{
		get
		{
			return global::ListUtilities.AsUnmodifiableList(stages);
		}
	}

	/// <summary>
	/// The loop starts at iteration 0. Its return value, the next iteration number, is not used
	/// here.
	/// </summary>
	public override void ApplyLayoutCore(LayoutGraph graph)
	{
		PrepareLayout(graph);
		RunIterations(0);
		FinishLayout(graph);
	}

	protected internal virtual void PrepareLayout(LayoutGraph graph)
	{
		InitializeGraph(graph);
		layoutData = CreateLayoutData(graph);
		layoutContext = CreateLayoutContext();
		// Pre-stages run before ConfigureStepper, so any force model a pre-stage adds through
		// AddForceModel is already in forceModels when the stepper receives the list.
		RunPreStages();
		ConfigureStepper();
		RunSetupStages();
	}

	protected internal virtual int RunIterations(int iteration)
	{
		// Iteration numbers count up from the given start, so a caller can resume a loop with the
		// value returned by the previous call.
		running = true;
		AbortHandler abortHandler = AbortHandler.GetFromGraph(layoutData.GetLayoutGraph());
		// The stop criterion is checked before each step, so a layout that already meets it does
		// no steps. The abort handler is checked next, and a requested abort ends the loop without
		// finishing that step.
		while (!IsConverged())
		{
			if (abortHandler.Check())
			{
				break;
			}
			ApplyIteration(iteration);
			stepper.VisitLayer(layoutContext);
			RunIterationStages();
			OnIterationEnd();
			iteration++;
		}
		return iteration;
	}

	protected internal virtual void FinishLayout(LayoutGraph graph)
	{
		RunFinalStages();
		// Node data is reset before the state is released, because ReleaseLayoutData sets
		// layoutData to null.
		ResetNodeData();
		ReleaseLayoutData(graph);
		layoutContext.ReleaseTimers();
		RunAfterLayoutHooks(graph);
		// This puts back the provider that InitializeGraph replaced. It only happens when the
		// graph had one at the start.
		if (originalNodeIds != null)
		{
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, originalNodeIds);
		}
		running = false;
	}

	protected virtual void ReleaseLayoutData(LayoutGraph graph)
	{
		layoutData.ReleaseGraph(graph);
		layoutData = null;
	}

	protected virtual void ApplyIteration(int iteration)
	{
		layoutContext.SetIterationCount(iteration);
		// The progress value comes from the stop criterion, using the context after its iteration
		// count has been updated.
		layoutContext.SetProgress(stopCriterion.GetLayerWeight(layoutContext));
	}

	protected virtual void OnIterationEnd()
	{
	}

	private void RunIterationStages()
	{
		for (int i = 0; i < iterationStages.Count; i++)
		{
			((ILayerAssigner)iterationStages[i]).AssignLayer(layoutContext, layoutData);
		}
	}

	private void RunFinalStages()
	{
		for (int i = 0; i < finalStages.Count; i++)
		{
			((ILayerAssigner)finalStages[i]).AssignLayer(layoutContext, layoutData);
		}
	}

	private void RunSetupStages()
	{
		for (int i = 0; i < setupStages.Count; i++)
		{
			((ILayerAssigner)setupStages[i]).AssignLayer(layoutContext, layoutData);
		}
	}

	protected virtual bool IsConverged()
	{
		return stopCriterion.IsLayerValid(layoutContext);
	}

	protected virtual void ConfigureStepper()
	{
		// The force models go in first, then the position policy and the movement model. Complete
		// closes the configuration before any iteration runs.
		stepper.VisitList(forceModels);
		stepper.VisitMetric(positionPolicy);
		stepper.VisitHandler(movementModel);
		stepper.Complete();
	}

	protected virtual void InitializeGraph(LayoutGraph graph)
	{
		RunBeforeLayoutHooks(graph);
		originalNodeIds = graph.GetDataProvider(GroupingKeys.NodeIdDpKey);
		if (originalNodeIds != null)
		{
			// During the layout, node IDs are read through a fallback that returns the node itself
			// when the original provider has no ID for it.
			graph.AddDataProvider(GroupingKeys.NodeIdDpKey, new NodeIdFallbackProvider(this));
		}
		if (resetPathsEnabled)
		{
			LayoutGraphUtilities.ResetPaths(graph, true);
		}
	}

	public virtual OrganicLayoutContext LayoutContext
	{
		get
		{
			return layoutContext;
		}
	}

	internal virtual OrganicLayoutContext GetLayoutContext()
	{
		return layoutContext;
	}

	internal virtual void SetLayoutContext(OrganicLayoutContext context)
	{
		layoutContext = context;
	}

	protected virtual void ResetNodeData()
	{
		layoutData.ResetNodes();
	}

	public virtual OrganicLayoutState CreateLayoutData(LayoutGraph graph)
	{
		return new OrganicLayoutState(graph);
	}

	protected virtual void RunPreStages()
	{
		for (int i = 0; i < preStages.Count; i++)
		{
			((ILayerAssigner)preStages[i]).AssignLayer(layoutContext, layoutData);
		}
	}

	protected virtual void RunBeforeLayoutHooks(LayoutGraph graph)
	{
		for (int i = 0; i < layoutHooks.Count; i++)
		{
			((ILayoutHook)layoutHooks[i]).Prepare(graph);
		}
	}

	protected virtual void RunAfterLayoutHooks(LayoutGraph graph)
	{
		for (int i = 0; i < layoutHooks.Count; i++)
		{
			((ILayoutHook)layoutHooks[i]).Finalize(graph);
		}
	}

	protected virtual OrganicLayoutContext CreateLayoutContext()
	{
		// The random-order and group-bounds flags are read once here. Changing them later only
		// affects the next layout.
		return new OrganicLayoutContext(layoutData, this, useRandomOrder, useGroupBounds);
	}

	public virtual double NodeDistance
	{
		get
		{
			return nodeDistance;
		}
		set
		{
			nodeDistance = value;
		}
	}

	public virtual double GroupDistance
	{
		get
		{
			return groupDistance;
		}
		set
		{
			groupDistance = value;
		}
	}

	public virtual bool UseRandomOrder
	{
		get
		{
			return useRandomOrder;
		}
		set
		{
			useRandomOrder = value;
		}
	}

	public virtual void AddForceModel(IPathCalculator forceModel)
	{
		forceModels.Add(forceModel);
	}

	public virtual IList<object> ForceModels
	{
		get
		{
			return global::ListUtilities.AsUnmodifiableList(forceModels);
		}
	}

	/// <summary>
	/// Only the first matching entry is removed. A model that is not in the list is ignored. The
	/// other Remove methods below follow the same rule.
	/// </summary>
	public virtual void RemoveForceModel(IPathCalculator forceModel)
	{
		int index = forceModels.IndexOf(forceModel);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(forceModels, index);
	}

	public virtual void AddSetupStage(ILayerAssigner stage)
	{
		setupStages.Add(stage);
	}

	public virtual void RemoveSetupStage(ILayerAssigner stage)
	{
		int index = setupStages.IndexOf(stage);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(setupStages, index);
	}

	public virtual IList<object> SetupStages
	{
		get
		{
			return global::ListUtilities.AsUnmodifiableList(setupStages);
		}
	}

	public virtual void AddFinalStage(ILayerAssigner stage)
	{
		finalStages.Add(stage);
	}

	public virtual void RemoveFinalStage(ILayerAssigner stage)
	{
		int index = finalStages.IndexOf(stage);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(finalStages, index);
	}

	public virtual IList<object> FinalStages
	{
		get
		{
			return global::ListUtilities.AsUnmodifiableList(finalStages);
		}
	}

	public virtual void AddIterationStage(ILayerAssigner stage)
	{
		iterationStages.Add(stage);
	}

	public virtual void RemoveIterationStage(ILayerAssigner stage)
	{
		int index = iterationStages.IndexOf(stage);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(iterationStages, index);
	}

	public virtual IList<object> IterationStages
	{
		get
		{
			return global::ListUtilities.AsUnmodifiableList(iterationStages);
		}
	}

	public virtual bool IsRunning
	{
		get
		{
			return running;
		}
	}

	/// <summary>
	/// This property and LayoutData return null outside a run, because ReleaseLayoutData clears the
	/// state.
	/// </summary>
	public virtual ILayoutGraphView LayoutDataView
	{
		get
		{
			return layoutData;
		}
	}

	public virtual OrganicLayoutState LayoutData
	{
		get
		{
			return layoutData;
		}
	}

	internal virtual ILayerHandler GetMovementModel()
	{
		return movementModel;
	}

	internal virtual void SetMovementModel(ILayerHandler movementModel)
	{
		this.movementModel = movementModel;
	}

	public virtual ILayerTester StopCriterion
	{
		get
		{
			return stopCriterion;
		}
		set
		{
			stopCriterion = value;
		}
	}

	internal virtual ILayoutVisitor GetStepper()
	{
		return stepper;
	}

	internal virtual void SetStepper(ILayoutVisitor stepper)
	{
		this.stepper = stepper;
	}

	internal virtual IMetric GetPositionPolicy()
	{
		return positionPolicy;
	}

	internal virtual void SetPositionPolicy(IMetric positionPolicy)
	{
		this.positionPolicy = positionPolicy;
	}

	public virtual void AddPreStage(ILayerAssigner stage)
	{
		preStages.Add(stage);
	}

	public virtual void RemovePreStage(ILayerAssigner stage)
	{
		int index = preStages.IndexOf(stage);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(preStages, index);
	}

	public virtual void AddLayoutHook(ILayoutHook hook)
	{
		layoutHooks.Add(hook);
	}

	public virtual void RemoveLayoutHook(ILayoutHook hook)
	{
		int index = layoutHooks.IndexOf(hook);
		if (index < 0)
		{
			return;
		}
		global::CollectionExtensions.TakeAt(layoutHooks, index);
	}

	private sealed class NodeIdFallbackProvider : DataProviderAdapter
	{
		private readonly OrganicLayouter layouter;

		public NodeIdFallbackProvider(OrganicLayouter layouter)
		{
			this.layouter = layouter;
		}

		public override object Get(object dataHolder)
		{
			// A null ID from the original provider is replaced by the node itself, so every node
			// yields a non-null ID.
			object id = layouter.originalNodeIds.Get(dataHolder);
			if (id != null)
			{
				return id;
			}
			return dataHolder;
		}
	}
}
