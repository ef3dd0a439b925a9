/// <summary>
/// Holds per-run state of an organic layout: the layout state, the layouter, a start time,
/// iteration count, progress, a random sampler and two batch executors. With the internal
/// constructors the sampler uses a fixed seed by default, so repeated runs draw the same sequence.
/// The primary executor comes from the sequential strategy. The secondary one comes from the active
/// strategy, or is the same object as the primary when that option is off. ReleaseTimers ends the
/// run's use of both.
/// </summary>
internal class OrganicLayoutContext
{
  private RandomSampler random;
  private long startTicks;
  private OrganicLayoutState state;
  private OrganicLayouter layouter;
  private int iterationCount;
  private double progress;
  private IBatchProcessor primaryTimer;
  private IBatchProcessor secondaryTimer;

  /// <summary>
  /// Leaves every field null or zero; GetDataWidth and ReleaseTimers would then hit null
  /// references.
  /// </summary>
  protected OrganicLayoutContext()
  {
  }

  internal OrganicLayoutContext(OrganicLayoutState state, OrganicLayouter layouter)
    : this(state, layouter, true, true)
  {
  }

  internal OrganicLayoutContext(OrganicLayoutState state, OrganicLayouter layouter, bool fixedSeed, bool useActiveStrategy)
  {
    this.state = state;
    this.layouter = layouter;
    // Start time in LangSupport.GetFixedTimeMillis units; GetElapsedTicks subtracts it from a
    // fresh reading.
    this.startTicks = LangSupport.GetFixedTimeMillis();
    if (fixedSeed)
      this.random = new RandomSampler(1337L);
    else
      this.random = new RandomSampler();
    this.primaryTimer = ExecutionStrategy.Sequential.CreateExecutor();
    // When false the two fields alias one executor, so finishing the secondary also finishes the
    // primary.
    this.secondaryTimer = useActiveStrategy ? ExecutionStrategy.GetActive().CreateExecutor() : this.primaryTimer;
  }

  internal virtual OrganicLayouter GetLayoutData()
  {
    return this.layouter;
  }

  public virtual long GetStartTicks()
  {
    return this.startTicks;
  }

  public virtual double GetProgress()
  {
    return this.progress;
  }

  internal virtual void SetProgress(double value)
  {
    this.progress = value;
  }

  public virtual ILayoutGraphView GetGraphInterface()
  {
    return this.state;
  }

  internal virtual void SetGraph(OrganicLayoutState value)
  {
    this.state = value;
  }

  public virtual int GetIterationCount()
  {
    return this.iterationCount;
  }

  internal virtual void SetIterationCount(int value)
  {
    this.iterationCount = value;
  }

  public virtual RandomSampler GetRandom()
  {
    return this.random;
  }

  public virtual long GetElapsedTicks()
  {
    return LangSupport.GetFixedTimeMillis() - this.startTicks;
  }

  internal virtual OrganicLayoutState GetGraphInternal()
  {
    return this.state;
  }

  /// <summary>
  /// Read live from the layouter's GroupDistance and NodeDistance, so later changes on the layouter
  /// show through.
  /// </summary>
  public virtual double GetDataWidth()
  {
    return this.layouter.GroupDistance;
  }

  public virtual double GetDataHeight()
  {
    return this.layouter.NodeDistance;
  }

  internal virtual IBatchProcessor GetPrimaryTimer()
  {
    return this.primaryTimer;
  }

  internal virtual IBatchProcessor GetSecondaryTimer()
  {
    return this.secondaryTimer;
  }

  /// <summary>
  /// Only the secondary executor is finished, and both fields are nulled. A second call would
  /// dereference the null secondaryTimer, so this runs at most once per context.
  /// </summary>
  internal virtual void ReleaseTimers()
  {
    this.primaryTimer = null;
    this.secondaryTimer.Finish();
    this.secondaryTimer = null;
  }
}
