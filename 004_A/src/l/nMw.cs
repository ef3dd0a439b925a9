/*
 * nMg variant that gives each node accepted by the layout data's Qe a size in cells. a8 derives
 * each size from the four Qg bounds, stores it in nodeSizes and places the node in the layout; aC
 * and aH read width and height back, and OM hands nodeSizes to the layout through nk. a8 must run
 * before the other queries.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace l
{

sealed internal class nMw:nMg
{
private nsC layoutData;
private DC nodeSizes;
private int cellSize;
public nMw(int a)
{
cellSize=a;
}
[System.Runtime.CompilerServices.SpecialName]
public void a8(nsC a)
{
DQ.a(this,"Big Node Model !");
layoutData=a;
pn layout=(pn)a.p();
nodeSizes=a.p().EX();
for(DM nodes=a.p().Eu();nodes.r;nodes.e())
{
DH node=nodes.c;
if (a.Qe(node))
{
nMX size=null;
int[] bounds=a.Qg(node);
// Any bound above one makes a sized node: width is max(bounds[0], bounds[2]) - 1 and height is
// max(bounds[1], bounds[3]) - 1. Example: bounds {3,2,1,4} with cellSize 10 give width 2 and
// height 3, placed at (25, 35).
if (bounds[0] > 1 || bounds[1] > 1 || bounds[2] > 1 || bounds[3] > 1)
{
int height=Math.Max(bounds[1],bounds[3]);
int width=Math.Max(bounds[0],bounds[2]);
if (height > 0)
{
height--;
}
if (width > 0)
{
width--;
}
size=new nMX(width,height);
}
else
{
size=new nMX(0,0);
}
nodeSizes.U(node,size);
// Coordinates are size times cellSize plus half a cell, with the half taken by integer division.
layout.o(node,(double)(size.l * cellSize + cellSize / 2),(double)(size.F * cellSize + cellSize / 2));
}
}
}
[System.Runtime.CompilerServices.SpecialName]
public bool a9()
{
return false;
}
public bool aO(DH a)
{
return layoutData.Qe(a);
}
public int aC(DH a)
{
// The cast relies on a8 having stored a size for a, and a8 stores sizes only for nodes that Qe
// accepts.
nMX size=(nMX)nodeSizes.l(a);
return size.l;
}
public int aH(DH a)
{
nMX size=(nMX)nodeSizes.l(a);
return size.F;
}
public bool aM(DH a)
{
return this.aO(a);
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
public int aU(DH a)
{
return 0;
}
public int aQ(DH a)
{
return 0;
}
public void OM()
{
layoutData.p().nk(nodeSizes);
}
}
}
