/*
 * Public contract that works only with untyped objects: one read-only property, a parameterless
 * method, two two-argument methods and two one-argument methods.
 */
namespace A
{
	public interface SML
	{
		System.Object Z
		{
			get;
		}

		void P();

		void O(System.Object W, System.Object L);

		void K(System.Object W, System.Object L);

		void T(System.Object W);

		void Q(System.Object W);
	}
}
