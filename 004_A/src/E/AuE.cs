/*
 * Static factories that create hF instances: hM or AcQ, either empty or built from an existing hF,
 * and AcQ also from an IComparer.
 */
using System.Collections;

using zaldaNia.jalsaTro.Algorithms;

using AII;
using AB;


namespace E
{
	public static class AuE
	{
		public static hF V()
		{
			return new hM();
		}
		public static hF n(hF a)
		{
			return new hM(a);
		}
		public static hF Q()
		{
			return new AcQ();
		}
		public static hF V(hF a)
		{
			return new AcQ(a);
		}
		public static hF X(System.Collections.IComparer a)
		{
			return new AcQ(a);
		}
	}
}
