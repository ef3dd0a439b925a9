/*
 * Declares a contract whose methods take or return YG keys paired with objects, plus a read-only
 * boolean flag and an int-returning method.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	public interface AuL
	{
        void fZ(YG p0, object p1);
        void Sw(YG p0, object p1);
        YG fN();
        void fu();
        bool Tw(YG p0);
        object TM(YG p0);
        bool F { get; }
        int fE();
	}
}
