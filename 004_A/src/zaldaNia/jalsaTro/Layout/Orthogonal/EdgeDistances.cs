/*
 * Holds three edge distances, each 15 by default; DirectedOrthogonalLayouter clones one per edge
 * and swaps the grid and restricted values while edges are reversed.
 */
namespace zaldaNia.jalsaTro.Layout.Orthogonal
{
	public class EdgeDistances
	{
		private double xDist = 15;
		private double yDist = 15;
		private double zDist = 15;

		public EdgeDistances()
		{
		}

		public virtual double GridDistance
		{
			get {
				return xDist;
			}
			set {
				xDist = value;
			}
		}


		public virtual double RestrictedDistance
		{
			get {
				return yDist;
			}
			set {
				yDist = value;
			}
		}


		public virtual double OutsideDistance
		{
			get {
				return zDist;
			}
			set {
				zDist = value;
			}
		}

		/// <summary>
		/// Returns an independent copy carrying all three values.
		/// </summary>
		public virtual EdgeDistances Clone()
		{
			EdgeDistances cloneDistance = new EdgeDistances();
			cloneDistance.GridDistance = GridDistance;
			cloneDistance.RestrictedDistance = RestrictedDistance;
			cloneDistance.OutsideDistance = OutsideDistance;
			return cloneDistance;
		}
	}
}
