/*
 * Edge-label form of LabelCandidate that restricts the owner to an IEdgeLabelLayout. It adds no
 * behaviour of its own.
 */
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
    public class EdgeLabelCandidate : LabelCandidate
    {
        /// <summary>
        /// The location is the top-left corner, as interpreted by the base class, and internal
        /// defaults to false.
        /// </summary>
        public EdgeLabelCandidate(YPoint location, YDimension size, object param, IEdgeLabelLayout owner, bool @internal = false) : 
            base(location, size, param, owner, @internal)
        {
        }

        public EdgeLabelCandidate(YOrientedRectangle labelBox, object param, IEdgeLabelLayout owner, bool @internal = false) : 
            base(labelBox, param, owner, @internal)
        {
        }
    }
}
