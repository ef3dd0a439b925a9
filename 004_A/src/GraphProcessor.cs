/// <summary>
/// Holds a target graph and reruns the subclass's Initialize each time a graph is set; subclasses
/// supply enumerators over all elements or one node's elements.
/// </summary>
internal abstract class GraphProcessor {
    internal zaldaNia.Algorithms.Graph targetGraph;

    internal GraphProcessor() {
    }

    internal GraphProcessor(zaldaNia.Algorithms.Graph graph) {
        this.SetGraph(graph);
    }

    internal virtual void SetGraph(zaldaNia.Algorithms.Graph graph) {
        this.targetGraph = graph;
        this.Initialize();
    }

    protected abstract void Initialize();
    internal abstract IToggleable GetNodeElements(zaldaNia.Algorithms.Node node);
    internal abstract IToggleable GetElements();
}
