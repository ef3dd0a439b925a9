using System.Collections.Generic;

namespace zaldaNia.Algorithms
{
    /// <summary>
    /// A growable list of objects. PlanarEmbedding keeps one per node, behind a read-only view,
    /// and fills it afterwards.
    /// </summary>
    internal class ObjectCollection : List<object>
    {
    }
}
