/*
 * Casts the element to eP or Dz and passes it to the matching DDK.Aj overload.
 */
namespace S
{
	internal sealed class DKj : DeX
	{
		public override DDK.NXz eV(DDK data, object element)
		{
			return data.Aj((eP)element);
		}

		public override DDK.NdL eG(DDK data, object element)
		{
			return data.Aj((Dz)element);
		}

		public DKj()
		{
		}
	}
}
