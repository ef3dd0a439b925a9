/*
 * Keeps nodes inside a rectangle: no force in the inner rectangle inset by margin, and a push back
 * toward the center in the margin, growing by one per margin of overshoot. Outside a corner of the
 * inner rectangle, l computes the force for the bottom-right corner and YY mirrors its signs for
 * the other three. eA moves every node so that the point given by the layout graph's dk() and dl()
 * lands on the rectangle's center.
 */
namespace l{internal sealed class Fcq: FYh,FYu{private double boundsWidth;private double boundsHeight;private double boundsX;private double boundsY;private double centerX;private double centerY;
/// <summary>
/// Every bounds setter recomputes the center, so YY and eA always see a matching center.
/// </summary>
public void Q(double x,double y,double width,double height){boundsX=x;boundsY=y;boundsWidth=width;boundsHeight=height;centerX=boundsX+boundsWidth/2;centerY=boundsY+boundsHeight/2;}
[System.Runtime.CompilerServices.SpecialName]public double f(){return margin;}
[System.Runtime.CompilerServices.SpecialName]public void e(double value){margin=value;}
[System.Runtime.CompilerServices.SpecialName]public double d(){return cornerFactor;}
[System.Runtime.CompilerServices.SpecialName]public void d(double value){cornerFactor=value;}
[System.Runtime.CompilerServices.SpecialName]public double b(){return boundsHeight;}
[System.Runtime.CompilerServices.SpecialName]public void b(double value){boundsHeight=value;centerY=boundsY+value/2;}
[System.Runtime.CompilerServices.SpecialName]public double c(){return boundsWidth;}
[System.Runtime.CompilerServices.SpecialName]public void f(double value){boundsWidth=value;centerX=boundsX+value/2;}
[System.Runtime.CompilerServices.SpecialName]public double a(){return boundsX;}
[System.Runtime.CompilerServices.SpecialName]public void a(double value){boundsX=value;centerX=value+boundsWidth/2;}
[System.Runtime.CompilerServices.SpecialName]public double e(){return boundsY;}
[System.Runtime.CompilerServices.SpecialName]public void c(double value){boundsY=value;centerY=value+boundsHeight/2;}
private double cornerFactor=0.5;private double margin=50;public Fcq(){centerX=boundsX+boundsWidth/2;centerY=boundsY+boundsHeight/2;}public Fcq(double x,double y,double width,double height,double margin){centerX=boundsX+boundsWidth/2;centerY=boundsY+boundsHeight/2;Q(x,y,width,height);this.margin=margin;}
public FYW YY(FYJ node,FYY context,FYt result){
// Empty bounds leave result unwritten.
if(boundsWidth<=0||boundsHeight<=0){return result;}
// dx and dy point from the node to the center, so a node right of center has negative dx.
FYW position=node.h0();double halfInnerWidth=(boundsWidth-2*margin)/2;double halfInnerHeight=(boundsHeight-2*margin)/2;double dx=centerX-position.ex();double dy=centerY-position.ez();
// Node beyond the inner rectangle on both axes: l gets the positive overshoots, and for left or
// upper corners the returned components are negated.
if(-dx>halfInnerWidth&&-dy>halfInnerHeight){this.l(position.ex()-(centerX+halfInnerWidth),position.ez()-(centerY+halfInnerHeight),result);return result;}
if(dx>halfInnerWidth&&-dy>halfInnerHeight){this.l(-position.ex()+(centerX-halfInnerWidth),position.ez()-(centerY+halfInnerHeight),result);result.ey(-result.ex());return result;}
if(dx>halfInnerWidth&&dy>halfInnerHeight){this.l(-position.ex()+(centerX-halfInnerWidth),-position.ez()+(centerY-halfInnerHeight),result);result.ey(-result.ex());result.e0(-result.ez());return result;}
if(-dx>halfInnerWidth&&dy>halfInnerHeight){this.l(position.ex()-(centerX+halfInnerWidth),-position.ez()+(centerY-halfInnerHeight),result);result.e0(-result.ez());return result;}
// Example: width 400, margin 50 give halfInnerWidth 150; a node 180 left of center gives
// (180-150)/50 = 0.6. A non-zero x force returns before y is written.
if(dx>0){if(dx>halfInnerWidth){result.ey((dx-halfInnerWidth)/margin);return result;}result.ey(0);}
else{if(-dx>halfInnerWidth){result.ey((dx+halfInnerWidth)/margin);return result;}result.ey(0);}
if(dy>0){if(dy>halfInnerHeight){result.e0((dy-halfInnerHeight)/margin);return result;}result.e0(0);}
else{if(-dy>halfInnerHeight){result.e0((dy+halfInnerHeight)/margin);return result;}result.e0(0);}
return result;}
/// <summary>
/// dx and dy are overshoots past the inner corner; radius defaults to 50 * 0.5 = 25.
/// </summary>
private void l(double dx,double dy,FYt result){double forceX=0;double forceY=0;double radius=margin*cornerFactor;
// Example: dx 40, dy 10 with radius 25 gives 15 >= 10, so only forceX = -40/50 = -0.8.
if(dx-radius>=dy){forceX=-dx/margin;}
else if(dy-radius>=dx){forceY=-dy/margin;}
else if(dx<radius&&dy<radius&&Feg.J(dx*dx+dy*dy,'ɯ',524)<=radius){forceX=-dx/margin;forceY=-dy/margin;}
else{double offset=Feg.J(radius*radius-(dx-dy)*(dx-dy)/2,'κ',985);double diagonal=(dx+dy)/2-offset*0.7071067811865476;double scale=(diagonal+radius)/(margin*radius);forceX=(diagonal-dx)*scale;forceY=(diagonal-dy)*scale;}
result.ey(forceX);result.e0(forceY);}
/// <summary>
/// Adds the same shift to every node, so relative positions stay as they are.
/// </summary>
public void eA(FYY context,FYc layoutGraph){double shiftX=centerX-layoutGraph.dk();double shiftY=centerY-layoutGraph.dl();uY cursor=layoutGraph.@do().OF();while(true){if(!cursor.l){break;}FYc.TVd layout=layoutGraph.DF(cursor.t);layout.g(layout.h1()+shiftX);layout.f(layout.h2()+shiftY);cursor.D();}}}}
