/*
 * Pairs a DH reference (e) with an int (l) set at construction; P and m start at zero.
 */
namespace l
{
sealed   internal class nMT
{
internal int P;
internal l.DH e;
internal int l;
internal int m;
internal nMT(l.DH a, int b)
{
e=a;
l=b;
}
}
}
