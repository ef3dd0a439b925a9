/*
 * Runs a graph through a list of layout stages that ends in a core algorithm. ApplyLayout links
 * each stage to the next through its CoreLayout property and links the last stage to the core. It
 * then starts the first stage, which passes the graph on down the chain.
 */
using System.Collections.Generic;
using zaldaNia.Layout;

internal class LayoutStageChain : ILayoutAlgorithm
{
  private IList<object> stages;

  private ILayoutAlgorithm core;

  public LayoutStageChain(ILayoutStage stage, ILayoutAlgorithm core)
  {
    stages = new ObjectArrayList();
    Insert(stage);
    this.core = core;
  }

  public virtual void Insert(ILayoutStage stage)
  {
    // The new stage goes in front, so it runs before the stages already in the list. Append
    // instead adds a stage just before the core.
    stages.Insert(0, stage);
  }

  public virtual IList<object> Stages
  {
    get
    {
      return stages;
    }
  }

  public virtual void Append(ILayoutStage stage)
  {
    stages.Add(stage);
  }

  public virtual void ApplyLayout(LayoutGraph graph)
  {
    // With stages A, B and C, A is linked to B, B to C and C to the core. The links are rebuilt on
    // every call, so later inserts and appends take effect.
    for (int i = 0; i < stages.Count - 1; i++)
    {
      GetStage(i).CoreLayout = GetStage(i + 1);
    }

    GetStage(stages.Count - 1).CoreLayout = core;
    GetStage(0).ApplyLayout(graph);
  }

  private ILayoutStage GetStage(int i)
  {
    return (ILayoutStage)stages[i];
  }
}
