using A;

namespace A
{
	/// <summary> 
	/// Computes the displacement of a node towards the center of gravity
	/// known to the mapper.
	/// </summary>
	internal class BZS : GNS
	{
		/// <summary> 
		/// Creates a new instance.
		/// </summary>
		public BZS()
		{
		}

		public virtual OZS NE(UIS du, VAS morphMold, GZS resultPoint)
		{
			// The center comes from the mapper's shared cache vector.
			OZS v = morphMold.D().TE();
			v.F(du.PE(), resultPoint);
			return resultPoint;
		}
	}
}
