using System.Collections.Generic;

namespace zaldaNia.Layout {
/// <summary>
/// A LayoutAlgorithm that applies several LayoutAlgorithms sequentially.
/// </summary>
public class SequentialLayout : ILayoutAlgorithm {
    /// <summary>
    /// Order matters: each algorithm sees the result of the one before it.
    /// </summary>
    internal IList<ILayoutAlgorithm> layouts = new List<ILayoutAlgorithm>();

    /// <summary>
    /// Applies the managed algorithms sequentially to the graph. This method is called by the framework and should be called
    /// by clients only if this stage is applied without the framework.
    /// </summary>
    /// <param name="graph">The graph to process.</param>
    public virtual void ApplyLayout(LayoutGraph graph) {
      // The list may be replaced through Layouts; a null list would throw here.
      if (layouts.Count > 0) {
        foreach (ILayoutAlgorithm layouter in layouts) {
          layouter.ApplyLayout(graph);
        }
      }
    }

    /// <summary>
    /// Adds the given layout algorithm to the list of managed algorithms.
    /// </summary>
    /// <param name="layouter">The layout algorithm to add.</param>
    public virtual void AppendLayout(ILayoutAlgorithm layouter) {
      layouts.Insert(layouts.Count, layouter);
    }

    /// <summary>
    /// Adds the given layout algorithms to the list of managed algorithms.
    /// </summary>
    /// <param name="layouters">The <see cref="System.Collections.Generic.ICollection{ILayoutAlgorithm}"/>of layout algorithms to be added.</param>
    public virtual void AppendLayouts(ICollection<ILayoutAlgorithm> layouters) {
      foreach (ILayoutAlgorithm layouter in layouters) {
        layouts.Insert(layouts.Count, layouter);
      }
    }

    /// <summary>
    /// Gets or sets the collection of layout algorithms that are applied by this stage.
    /// </summary>
    /// <value>The collection of layout algorithms that are applied by this stage.</value>
    public virtual IList<ILayoutAlgorithm> Layouts {
      get {
        return layouts;
      }
      set {
        // The given list is stored, not copied, so later changes by the caller affect this layout.
        layouts = value;
      }

    }

    /// <summary>
    /// Removes all layout algorithms from the managed collection.
    /// </summary>
    public virtual void RemoveAll() {
      layouts.Clear();
    }
}
}
