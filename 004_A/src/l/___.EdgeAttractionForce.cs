/*
 * Adds, for every edge of the node except self-loops, a pull toward the neighbor's position in x,
 * y and z, weighted by the edge layout's am() length and the exponent.
 */
namespace l{internal sealed class FAc: FYh{
[System.Runtime.CompilerServices.SpecialName]public int a(){return exponent;}
[System.Runtime.CompilerServices.SpecialName]public void a(int b){exponent=b;}
public FYW YY(FYJ b,FYY c,FYt d){uA node=b.h8();FYW position=b.h0();d.MC();
for(uF edges=node.g();edges.l;edges.D()){Fz edge=edges.W;uA neighbor=edge.Q(node);if((object)neighbor==(object)node){continue;}
Fcn layoutGraph=c.d();FYJ neighborLayout=layoutGraph.DL(neighbor);double length=layoutGraph.DU(edge).am();FYW neighborPosition=neighborLayout.h0();double dx=neighborPosition.ex()-position.ex();double dy=neighborPosition.ez()-position.ez();double dz=neighborPosition.e1()-position.e1();double distance=Feg.J(dx*dx+dy*dy+dz*dz,'˥',646);if(distance<0.001){continue;}
// Zero lengths become 0.001 so the divisions below stay finite.
if(length==0){length=0.001;}
// Exponent 1 gives 1/length: a neighbor 100 away along x on an edge of length 50 adds 2. Exponent
// 2 weighs by distance/length².
double strength;switch(exponent){case 1:strength=1/length;break;case 2:strength=distance/(length*length);break;default:strength=Fcl.H(distance/length,exponent)/distance;break;}
d.Yh(dx*strength,dy*strength,dz*strength);}
return d;}private int exponent=1;public FAc(){}}}
