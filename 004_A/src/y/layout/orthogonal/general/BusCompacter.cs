/*
 * Holds the settings for compacting: a representation and a minimum distance, which stays -1 until
 * MinDistance is set. It has setters only.
 */
namespace y.layout.orthogonal.general
{
    sealed class BusCompacter
    {
        private OrthogonalRepresentation representation;
        private GraphLayout layout;
        private double minDistance = -1d;

        public BusCompacter()
        {
        }

        public double MinDistance
        {
            set { minDistance = value; }
        }

        public OrthogonalRepresentation Representation
        {
            set { representation = value; }
        }
    }
}
