/*
 * Four lookups that map a VE, TD, VWT and KNT to an APT, XPT, LPT and RPT.
 */
using System.Runtime.CompilerServices;

namespace A
{
    public interface DPT
    {
        APT F(VE S);

        XPT M(TD S);

        LPT P(VWT S);

        RPT R(KNT S);
    }
}
