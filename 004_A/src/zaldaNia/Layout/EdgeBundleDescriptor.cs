/*
 * Holds three per-edge bundling flags: whether the edge is bundled, whether direction is
 * considered, and whether Bezier fitting is applied. A copy constructor lets one descriptor be
 * cloned into an independent instance.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout
{
    public class EdgeBundleDescriptor
    {
        private bool bundled;
        private bool considerDirection;
        private bool bezierFitting;

        /// <summary>
        /// Defaults: not bundled, direction considered, no Bezier fitting.
        /// </summary>
        public EdgeBundleDescriptor()
        {
            bundled = false;
            considerDirection = true;
            bezierFitting = false;
        }

        /// <summary>
        /// Copies the flag values. Later changes to either descriptor do not affect the other.
        /// </summary>
        public EdgeBundleDescriptor(EdgeBundleDescriptor descriptor)
        {
            bundled = descriptor.Bundled;
            considerDirection = descriptor.ConsiderDirection;
            bezierFitting = descriptor.BezierFitting;
        }

        public virtual bool ConsiderDirection
        {
            get { return considerDirection; }
            set { considerDirection = value; }
        }


        public virtual bool Bundled
        {
            get { return bundled; }
            set { bundled = value; }
        }

        public virtual bool BezierFitting
        {
            get { return bezierFitting; }
            set { bezierFitting = value; }
        }
    }
}
