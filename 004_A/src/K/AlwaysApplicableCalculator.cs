using zaldaNia.jalsaTro.Algorithms;

namespace k
{
    /// <summary> A force calculator that is applicable to every graph. </summary>
    internal sealed class AlwaysApplicableCalculator : Pk
    {
        public AlwaysApplicableCalculator()
        {
        }

        /// <summary>
        /// This calculator applies to every graph without any condition.
        /// </summary>
        public override bool vA(Ty graph)
        {
            return true;
        }
    }
}
