using B;

namespace B 
{
	/// <summary>
	/// Calculates a random force for each node.
	/// </summary>
	internal sealed class DwM:DMR
	{
		public DMU JJ(DMV a,DMM b,DMG c)
		{
			// Each component is drawn from -1 to 1 and written into c.
			c.JN(b.j().g(- 1,1),b.j().g(- 1,1),b.j().g(- 1,1));
			return c;
		}
	}
}
