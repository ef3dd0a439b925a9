/*
 * Flags enum whose bits 1, 2 and 4 can be combined with |.
 */
using System;

namespace zaldaNia.Layout.Multipage
{
  [Flags]
  public enum EdgeBundleModes : sbyte
  {
    DistinguishMultiEdges = 1,
    DistinguishDirections = 2,
    DistinguishTypes = 4,
  }
}
