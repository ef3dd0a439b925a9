/*
 * Holds an FiO helper and a node map, and offers geometry on Fb boxes: taking a centre, moving a
 * box, and building a box around two others. Q calls H on the helper when one is set and then
 * clears it.
 */
namespace l
{
    internal sealed class Ftu {
        private FiO helper;

        private uc nodeMap;

        /// <summary>
        /// The centre is the corner plus half of l and half of D. Example: a box at (10, 20) with l
        /// 40 and D 6 gives (30, 23).
        /// </summary>
        private Fc GetCenter(Fb box) {
            return new Fc(box.f + ((Fq)box).l * 0.5, box.w + ((Fq)box).D * 0.5);
        }

        /// <summary>
        /// The new box keeps l and D and places its corner at the centre shifted by the box's cm
        /// and cn.
        /// </summary>
        private Fb Relocate(Fb box, Fc center) {
            return new Fb(center.az + box.cm, center.ba + box.cn, ((Fq)box).l, ((Fq)box).D);
        }

        public void Q() {
            if (helper != null) {
                helper.H();
            }
            helper = null;
        }

        /// <summary>
        /// Width and height are maxX − minX and maxY − minY, built from the corners and far edges
        /// that Fec.O and Fxi.K combine.
        /// </summary>
        private Fb Union(Fb first, Fb second) {
            double minX = Fec.O(first.f, second.f, 'Ϟ', 966);
            double maxX = Fxi.K(first.f + ((Fq)first).l, second.f + ((Fq)second).l, 402, 'ƞ');
            double minY = Fec.O(first.w, second.w, 'o', 119);
            double maxY = Fxi.K(first.w + ((Fq)first).D, second.w + ((Fq)second).D, 85, 'Y');
            return new Fb(minX, minY, maxX - minX, maxY - minY);
        }

        public Ftu() {
            helper = null;
            nodeMap = null;
        }
    }
}
