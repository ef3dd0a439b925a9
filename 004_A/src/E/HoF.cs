/*
 * Runs the u pass on vertical, then horizontal, after passing the label "Flow Compaction" to Sq.G;
 * the nested GM subclasses return one fixed value for every item.
 */
namespace E
{
    internal sealed partial class HoF : HoM
    {
        public void HT(Hoj layoutGraph, HWu vertical, HWu horizontal)
        {
            Sq.G((object)this, 3, (object)"Flow Compaction");
            u(vertical);
            u(horizontal);
        }

        private sealed class ConstantCost : GM
        {
            private readonly int value;

            public ConstantCost(int value)
            {
                this.value = value;
            }

            public override int y(object item)
            {
                return value;
            }
        }

        /// <summary>
        /// Returns 0 for every item, the same result as ConstantCost(0).
        /// </summary>
        private sealed class ZeroCost : GM
        {
            public override int y(object item)
            {
                return 0;
            }
        }
    }
}
