/*
 * Carries the graph, a mode value and an incremental flag for runner steps. Only the mode can
 * change after construction. The second constructor builds a new context that shares the same
 * graph and takes the other context's mode and flag.
 */
using System.Runtime.CompilerServices;
using zaldaNia.Layout;

internal class PartialRoutingContext {
  private sbyte mode;

  private readonly bool incremental;

  private readonly LayoutGraph graph;

  [SpecialName]
  public virtual sbyte Mode() {
    return this.mode;
  }

  internal virtual void SetMode(sbyte mode) {
    this.mode = mode;
  }

  [SpecialName]
  public virtual bool IsIncremental() {
    return this.incremental;
  }

  [SpecialName]
  public virtual LayoutGraph Graph() {
    return this.graph;
  }

  internal PartialRoutingContext(LayoutGraph graph, sbyte mode, bool incremental) {
    this.graph = graph;
    this.mode = mode;
    this.incremental = incremental;
  }

  internal PartialRoutingContext(PartialRoutingContext other) : this(other.Graph(), other.Mode(), other.IsIncremental()) {
  }
}
