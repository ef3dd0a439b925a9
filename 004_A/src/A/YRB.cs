using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace A
{

    /// <summary> The DataProvider keys.</summary>
    internal static class YRB
    {
        /// <summary>Provides access to the set of sequence constraints as a <c>TGC</c> instance.</summary>
        public static readonly object G = "y.layout.hierarchic.incremental.SequenceConstraintFactory.SEQUENCE_CONSTRAINTS_MEMENTO_DPKEY";
    }
}
