/*
 * Pushes a node back toward center once it leaves an inner ellipse, with strength rising linearly
 * across a band of width falloff; the ellipse is horizontal radius by verticalRadius. Only x and y
 * get a force and z is set to 0.
 */
namespace l{internal sealed class Fcr: FYh{private double falloff;private double radius;private double verticalRadius;private FYW center;public Fcr(){center=new FYd();}
[System.Runtime.CompilerServices.SpecialName]public double b(){return falloff;}
[System.Runtime.CompilerServices.SpecialName]public void b(double value){falloff=value;}
[System.Runtime.CompilerServices.SpecialName]public double c(){return radius;}
[System.Runtime.CompilerServices.SpecialName]public void c(double value){radius=value;}
[System.Runtime.CompilerServices.SpecialName]public double a(){return verticalRadius;}
[System.Runtime.CompilerServices.SpecialName]public void a(double value){verticalRadius=value;}
[System.Runtime.CompilerServices.SpecialName]public FYW d(){return center;}
[System.Runtime.CompilerServices.SpecialName]public void a(FYW value){center=value;}
/// <summary>
/// Dividing dy by aspect maps the ellipse onto a circle of the horizontal radius, so one distance
/// test covers both axes; forceY is scaled back afterwards.
/// </summary>
public FYW YY(FYJ node,FYY context,FYt result){FYW position=node.h0();double aspect=verticalRadius/radius;double dx=center.ex()-position.ex();double dy=center.ez()-position.ez();dy/=aspect;double distance=Feg.J(dx*dx+dy*dy,'ǅ',422);double innerRadius=radius-falloff;
// Inside the inner ellipse, or with no usable band, result is handed back without being written.
if(falloff<=0||innerRadius<=0||distance<innerRadius){return result;}
double strength=(distance-innerRadius)/falloff;double forceX=dx/distance*strength;double forceY=dy/distance*strength;forceY*=aspect;result.ey(forceX);result.e0(forceY);result.e2(0);return result;}}}
