/*
 * Mutable pair of ints, l and F, which ToString labels width and height. Equals and GetHashCode
 * both use exactly these two fields, so instances compare by value, and c and Clone each return a
 * new instance with the same pair.
 */
using System;

namespace l
{

sealed internal class nMX:System.ICloneable
{
public int F;
public int l;
public nMX():this(0,0)
{
}
public nMX(int d,int e)
{
this.l=d;F=e;
}
[System.Runtime.CompilerServices.SpecialName]
public int a()
{
return F;
}
[System.Runtime.CompilerServices.SpecialName]
public int b()
{
return this.l;
}
[System.Runtime.CompilerServices.SpecialName]
public l.nMX c()
{
return new l.nMX(this.l,F);
}
[System.Runtime.CompilerServices.SpecialName]
public void a(l.nMX d)
{
this.l=d.b();
F=d.a();
}
public void Oa(int d,int e)
{
this.l=d;F=e;
}
public void Oa(double d,double e)
{
// Each double is turned into an int through DT.aY before it is stored.
this.l=DT.aY(d);F=DT.aY(e);
}
public override int GetHashCode()
{
// Combines both fields with primes 23 and 37, e.g. l=2, F=3 gives 37*(37*23+2)+3 = 31564, so pairs
// that Equals treats as equal hash alike.
int d=23;
d=37 * d + this.l;
d=37 * d + F;
return d;
}
public override bool Equals(object d)
{
if (d == this)
{
return true;
}
if (d is l.nMX)
{
l.nMX e=(l.nMX)d;
if (e.b() != this.l)
{
return false;
}
return e.a() == F;
}
return false;
}
public override string ToString()
{
object[] parts=new object[6];
parts[0]=Vw.Adv.j<System.Type>(nMp.y<object>(this,461,489),96,'w');
parts[1]="[width=";
parts[2]=this.l;
parts[3]=",height=";
parts[4]=F;
parts[5]="]";
return string.Concat(parts);
}
public object Clone()
{
return new l.nMX(b(),a());
}
}
}
