/*
 * Computes a planar force that pulls a node toward a center point once the node is far enough away
 * from it. NE measures the distance from the node's position to the center and subtracts range
 * from radius to get an inner radius. Inside that inner radius, or when range or the inner radius
 * is not positive, no force is added. Beyond it, the force grows linearly with distance.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A{
internal class ONS:GNS{ private double range;
private double radius;
private OZS center;
public ONS():base(){
center=new QDS();
}public ONS(OZS center,double range,double radius):base(){
this.center=new QDS();
this.range=range;this.radius=radius;
this.center=center;
}[System.Runtime.CompilerServices.SpecialName]public virtual double S(){
return range;}[System.Runtime.CompilerServices.SpecialName]
public virtual void P(double value){
range=value;}[System.Runtime.CompilerServices.SpecialName]public virtual double P(){
return radius;}[System.Runtime.CompilerServices.SpecialName]
public virtual void S(double value){
radius=value;}[System.Runtime.CompilerServices.SpecialName]public virtual OZS L(){
return center;}[System.Runtime.CompilerServices.SpecialName]
public virtual void S(OZS value){
center=value;}public virtual OZS NE(UIS node,VAS state,GZS result){
OZS position=node.PE();
double dx=center.Z()-position.Z();
double dy=center.Q()-position.Q();
double distance=System.Math.Sqrt(dx*dx+dy*dy);
double innerRadius=radius-range;
// The result object is returned untouched here, so any values it already holds remain.
if(range<=0||innerRadius<=0||distance<innerRadius){return result;}
// With radius 10, range 4 and distance 8, the inner radius is 6, so the strength is (8-6)/4 = 0.5;
// at distance 10 it reaches 1.
double strength=(distance-innerRadius)/range;
// (dx,dy)/distance is the unit vector from the node to the center, so the force points toward the
// center.
double forceX=dx/distance*strength;
double forceY=dy/distance*strength;
result.BE(forceX);
result.EE(forceY);
result.SE(0);
return result;
}
}
}
