/*
 * Implements nMg with fixed answers: a8 stores the layout data, aO asks that data's Qe about a
 * node, and every other query returns a constant (zero, false, true or one).
 */
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
sealed internal class nMV:nMg
{
private nsC layoutData;
internal static byte[] L;
[System.Runtime.CompilerServices.SpecialName]
public bool a9()
{
return true;
}
[System.Runtime.CompilerServices.SpecialName]
public void a8(nsC a)
{
layoutData=a;
}
public bool aO(l.DH a)
{
// This is the only answer that varies, and a8 must run first because layoutData is unset until
// then.
return layoutData.Qe(a);
}
public int aC(l.DH a)
{
return 0;
}
public int aH(l.DH a)
{
return 0;
}
public bool aM(l.DH a)
{
return false;
}
[System.Runtime.CompilerServices.SpecialName]
public double bg()
{
return 1d;
}
[System.Runtime.CompilerServices.SpecialName]
public int bh()
{
return 1;
}
public bool OO()
{
return false;
}
public int aU(l.DH a)
{
return 0;
}
public int aQ(l.DH a)
{
return 0;
}
public void OM()
{
}
public nMV()
{
}
}
}
