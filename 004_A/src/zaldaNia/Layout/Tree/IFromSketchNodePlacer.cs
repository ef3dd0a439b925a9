/*
 * Extends INodePlacer with a method that creates a comparer over object values.
 */
using System.Collections.Generic;

namespace zaldaNia.Layout.Tree
{
  public interface IFromSketchNodePlacer : INodePlacer
  {
    IComparer<object> CreateFromSketchComparer();
  }
}
