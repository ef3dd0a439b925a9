/*
 * Declares a sealed cMf subclass with an empty nested Lsf type deriving from cNV.
 */
namespace k
{
	internal sealed class cMi : cMf
	{
		internal sealed class Lsf : cNV
		{
			public Lsf()
			{
			}
		}

		public cMi()
		{
		}
	}
}
