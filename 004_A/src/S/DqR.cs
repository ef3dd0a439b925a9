using System;
namespace S{/// <summary>
/// Convenience class that acts as a wrapper around a {@link RectD}. The class provides convenience
/// methods to retrieve special coordinates out of the encapsuled {@link RectD} instance.
/// </summary>
internal sealed class DqR{private DPz.Nrr wrapped;private RR geometry;private double width;private double height;private double minX;private double minY;internal DqR(DPz.Nrr rect, RR bounds){wrapped=rect;geometry=bounds;DPz.NrP anchor2Bend1=DPz.NrP.E(bounds.h,bounds.N);DPz.NrP afbt1=anchor2Bend1.Vu(rect);width=afbt1.J(0);height=afbt1.J(1);DPz.NrP anchor2Bend2=DPz.NrP.E(bounds.A,bounds.L);DPz.NrP afbt2=anchor2Bend2.Vu(rect);minX=afbt2.J(0);minY=afbt2.J(1);if(width<0){minX+=width;width=-width;}if(height<0){minY+=height;height=-height;}}
/// <summary>
/// Returns the wrapped {@link RectD}.
/// </summary>
internal DPz.Nrr W(){return wrapped;}
internal RR K(){return geometry;}
public double E(DPz.NrP direction){if(direction==DPz.NrP.I){return a();}if(direction==DPz.NrP.csb){return a()+g();}if(direction==DPz.NrP.csc){return c();}if(direction==DPz.NrP.U){return c()+k();}throw new ArgumentException("Invalid direction "+direction);}
/// <summary>
/// Returns the height of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double g(){return height;}
/// <summary>
/// Returns the width of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double k(){return width;}
/// <summary>
/// Returns the x-coordinate of the upper left point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double c(){return minX;}
/// <summary>
/// Returns the y-coordinate of the upper left point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double a(){return minY;}
/// <summary>
/// Returns the x-coordinate of the upper left point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double i(){return minX;}
/// <summary>
/// Returns the y-coordinate of the upper left point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double f(){return minY;}
/// <summary>
/// Returns the x-coordinate of the lower right point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double j(){return minX+width;}
/// <summary>
/// Returns the y-coordinate of the lower right point of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double d(){return minY+height;}
/// <summary>
/// Returns the x-coordinate of the center of the wrapped {@link RectD}.
/// </summary>
[global::System.Runtime.CompilerServices.SpecialName]public double e(){return minX+width/2;}}}
