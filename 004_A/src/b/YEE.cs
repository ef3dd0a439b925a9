/*
 * Moves every node of a graph through lens distortions. Each lens maps a point's offset from its
 * center to a new distance: magnified inside the inner radius, tapered in a quadratic band up to
 * the outer radius, and shifted by a constant beyond it. S and o store lenses in a list, and bL
 * walks the nodes with a cursor, passing each point through every stored lens in the order added.
 * The static helpers w, R and p apply one lens directly without storing it.
 */
namespace b{public class YEE:Lj{private RG lenses;public YEE(){lenses=new Rt();}public virtual void S(Yb
center,double innerRadius,double outerRadius,double magnification){lenses.Add(new YEE.EllipticLens(center,innerRadius,
outerRadius,magnification));}public virtual void o(Yb center,double innerRadius,double outerRadius,double verticalScale,
double magnification){lenses.Add(new YEE.RectangularLens(center,innerRadius,outerRadius,verticalScale,magnification));}
/// <summary>
/// bL reuses one point object for all nodes and chains the lenses, so each lens sees the output of
/// the lens before it; the cursor's G advances to the next node.
/// </summary>
public virtual bool bb(RW graph){return true;}public virtual void bL(RW graph){RV.II point=new RV.II();RR cursor=graph.fu();
while(cursor.h){point.T=graph.l(cursor.d);point.v=graph.Q(cursor.d);for(int i=0;i<lenses.C;i++){YEE.FqS lens=(YEE.FqS)
lenses.f(i);lens.Oq(point);}graph.W(cursor.d,point.T,point.v);cursor.G();}}public static void w(RW graph,double x,double y,
double innerRadius,double outerRadius,double magnification){p(graph,new YEE.EllipticLens(new Yb(x,y),innerRadius,
outerRadius,magnification));}public static void R(RW graph,double x,double y,double innerRadius,double outerRadius,double
verticalScale,double magnification){p(graph,new YEE.RectangularLens(new Yb(x,y),innerRadius,outerRadius,verticalScale,
magnification));}public static void p(RW graph,YEE.FqS lens){RV.II point=new RV.II();RR cursor=graph.fu();while(cursor.h)
{point.T=graph.l(cursor.d);point.v=graph.Q(cursor.d);lens.Oq(point);graph.W(cursor.d,point.T,point.v);cursor.G();}}
/// <summary>
/// The elliptic lens divides the vertical offset by aspectRatio before measuring and multiplies it
/// back afterwards; the one-ratio constructor uses 1.0, which makes the lens circular.
/// </summary>
private sealed class EllipticLens:YEE.FqS{private Yb center;private double innerRadius;private double outerRadius;private
double magnification;private double falloff;private double outerOffset;private double aspectRatio;public EllipticLens(Yb
center,double innerRadius,double outerRadius,double magnification):this(center,innerRadius,outerRadius,1.0,magnification){}
/// <summary>
/// falloff and outerOffset make the three pieces meet with slope 1 at the outer radius; for
/// example, inner 10, outer 20 and magnification 2 give falloff 0.05 and outerOffset 35, so
/// distance 15 maps to 28.75 and 25 maps to 40.
/// </summary>
public EllipticLens(Yb center,double innerRadius,double outerRadius,double aspectRatio,double magnification){this.center=
center;this.innerRadius=innerRadius;this.outerRadius=outerRadius;this.magnification=magnification;this.aspectRatio=
aspectRatio;falloff=(magnification-1.0)/(2.0*(outerRadius-innerRadius));outerOffset=magnification*outerRadius-falloff*
(outerRadius-innerRadius)*(outerRadius-innerRadius);}public void Oq(RV.II point){double dx=point.T-center.bt;double dy=
(point.v-center.Y)/aspectRatio;double distance=YkR.FDY.h(dx*dx+dy*dy,735,716);if(distance==0.0){return;}double
shifted;if(distance<innerRadius){shifted=distance*magnification;}else if(distance<outerRadius){shifted=distance*
magnification-(distance-innerRadius)*(distance-innerRadius)*falloff;}else{shifted=outerOffset+distance-outerRadius;}
// Scaling dx and dy by shifted/distance keeps the direction from the center; a zero distance
// returns early, before this division.
point.T=center.bt+dx*shifted/distance;point.v=center.Y+aspectRatio*dy*shifted/distance;}}private sealed class
RectangularLens:YEE.FqS{private Yb center;private double verticalScale;private double innerRadius;private double
outerRadius;private double magnification;private double falloff;private double outerOffset;public RectangularLens(Yb
center,double innerRadius,double outerRadius,double verticalScale,double magnification){this.center=center;this.
innerRadius=innerRadius;this.outerRadius=outerRadius;this.verticalScale=verticalScale;this.magnification=magnification;
// The rectangular lens maps x and y separately with the same profile, restores the sign from dx or
// dy, and divides the y result by verticalScale again.
falloff=(magnification-1.0)/(2.0*(outerRadius-innerRadius));outerOffset=magnification*outerRadius-falloff*(outerRadius-
innerRadius)*(outerRadius-innerRadius);}public void Oq(RV.II point){double dx=point.T-center.bt;double dy=point.v-
center.Y;double distance=RV.C(dx,'̣',783);double shifted;if(distance==0.0){shifted=0.0;}else if(distance<innerRadius){shifted=
distance*magnification;}else if(distance<outerRadius){shifted=distance*magnification-(distance-innerRadius)*(distance-
innerRadius)*falloff;}else{shifted=outerOffset+distance-outerRadius;}point.T=center.bt+(dx>0?shifted:-shifted);distance=
RV.C(dy,'ͮ',834)*verticalScale;if(distance<innerRadius){shifted=distance*magnification;}else if(distance<outerRadius)
{shifted=distance*magnification-(distance-innerRadius)*(distance-innerRadius)*falloff;}else{shifted=outerOffset+distance-
outerRadius;}point.v=center.Y+(dy>0?shifted:-shifted)/verticalScale;}}public interface FqS
{void Oq(RV.II a);}}}
