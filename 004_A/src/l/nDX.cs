/*
 * Declares five void methods: four take one argument each, and iB takes none.
 */
namespace l
{
	internal interface nDX
	{
		void UR(nne p0);

		void Uj(nDV p0);

		void UK(DX p0);

		void Uz(nDy p0);

		void iB();
	}
}
