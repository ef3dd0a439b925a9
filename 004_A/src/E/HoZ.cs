/*
 * Runs the L pass on vertical, then horizontal; B records node distances for that pass.
 */
using System;

namespace E
{
    internal sealed partial class HoZ : HoM
    {
        public void HT(Hoj layoutGraph, HWu vertical, HWu horizontal)
        {
            Sq.G((object)this, 3, (object)"SSP Compaction");
            Sq.G((object)this, 3, (object)"Vertical: ");
            L(vertical);
            Sq.G((object)this, 3, (object)"Horizontal: ");
            L(horizontal);
        }

        public void B(HWu graph, Sa distances, SN node, double distance)
        {
            // The distance is stored before the check, so a value above 100000 stays in distances
            // when the exception is thrown.
            distances.r((object)node, distance);
            if (distance > 100000d)
            {
                throw new Exception("Compaction did not terminate ...");
            }
        }
    }
}
