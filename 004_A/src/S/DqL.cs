using System;
namespace S{/// <summary>
/// Convenience class that acts as a wrapper around a {@link AffineTransformationMatrix} and the
/// original shape described by a {@link RotatedBounds}.
/// </summary>
public class DqL{private aC.KM originalMatrix;private DPz.Nrr shape;private aC.KM matrix;protected DqL(){}
/// <summary>
/// Creates a wrapper around the given {@link AffineTransformationMatrix} and the given original
/// shape given by a {@link RotatedBounds} instance.
/// </summary>
/// <param name="originalShape">
/// The {@link RotatedBounds} that describes the original shape of the node or edge to
/// alter.
/// </param>
/// <param name="modificationMatrix">
/// The transformation that is to be altered and which refers to the specified
/// original shape.
/// </param>
internal DqL(DPz.Nrr originalShape,aC.KM modificationMatrix){if(modificationMatrix==null)
throw new ArgumentNullException("modificationMatrix was null");if(originalShape==null)
throw new ArgumentNullException("originalShape was null");this.originalMatrix=modificationMatrix;this.shape=originalShape;this.matrix=modificationMatrix.W(originalShape.P());}internal virtual void n(double first,double second){matrix.W(first,second);}internal virtual void g(double first,double second,double third,double fourth){matrix.I(first,second,third,fourth);}internal virtual void H(double first,double second,double third,double fourth){matrix.H(first,second,third,fourth);}internal virtual Dj Vm(int index){return matrix.I(index);}internal virtual Ds F(){return matrix.c;}internal virtual double E(){return matrix.N;}internal virtual double Q(){return matrix.g_;}internal virtual double H(){return matrix.a;}internal virtual double r(){return(matrix.t+matrix.K)*0.5;}internal virtual double J(){return(matrix.a+matrix.l)*0.5;}internal virtual double L(){return matrix.t;}internal virtual double X(){return matrix.K;}internal virtual double M(){return matrix.l;}internal virtual double Y(){return matrix.G;}internal virtual double U(){return matrix.b;}internal virtual void v(){matrix.s();}
/// <summary>
/// Offsets from the side values read from the transformed shape; the right and lower variants below
/// subtract, so a positive offset always points inward.
/// </summary>
internal virtual double F(double offset){return L()+offset;}
internal virtual double L(double offset){return H()+offset;}
internal virtual double Y(double offset){return X()-offset;}
internal virtual double J(double offset){return M()-offset;}internal virtual void Vk(DqL other){matrix.M(other.matrix);D();other.D();}
/// <summary>
/// Translates the modification matrix by the given translation.
/// </summary>
internal virtual void n(double distance){D(distance);}
/// <summary>
/// Moves the shape upward by passing the negated distance to the downward shift, so a positive
/// distance moves toward the upper edge.
/// </summary>
internal virtual void X(double distance){r(-distance);}
/// <summary>
/// Translates the modification matrix so that the upper edge of the stored shape is moved by
/// the given number of units in the direction of the lower edge.
/// </summary>
internal virtual void r(double distance){H(0,distance);}
/// <summary>
/// Translates the modification matrix so that the upper edge of the stored shape is moved by
/// the given number of units in direction of the lower edge.
/// </summary>
internal virtual void o(double distance){r(distance);}
/// <summary>
/// Translates the modification matrix so that the right edge of the stored shape is moved by
/// the given number of units in direction of the left edge.
/// </summary>
internal virtual void U(double distance){D(-distance);}
/// <summary>
/// Translates the modification matrix so that the left edge of the stored shape is moved by
/// the given number of units in direction of the right edge.
/// </summary>
internal virtual void D(double distance){H(distance,0);}
/// <summary>
/// Translates the modification matrix so that the upper left corner point of the stored shape
/// is moved by the given number of units in direction of the right/lower edge.
/// </summary>
internal virtual void H(double dx,double dy){matrix.s(dx,dy);}
/// <summary>
/// Returns the wrapped {@link AffineTransformationMatrix} that is to be altered.
/// </summary>
internal virtual aC.KM P(){return originalMatrix;}
/// <summary>
/// Rebuilds the working matrix from the stored original matrix and shape; Vk calls this on both
/// wrappers after merging so each stays consistent with its own shape.
/// </summary>
internal virtual void D(){matrix.r(originalMatrix,shape);}
/// <summary>
/// Each direction moves the shape so its border in that direction passes the offset "length" before
/// the given point; the moved vector is also returned.
/// </summary>
internal virtual DPz.NrP r(Dj point,double length){return TranslateTowards(DPz.NrP.csb,point,length,false);}
internal virtual DPz.NrP Y(Dj point,double length){return TranslateTowards(DPz.NrP.U,point,length,false);}
internal virtual DPz.NrP g(Dj point,double length){return TranslateTowards(DPz.NrP.csc,point,length,false);}
internal virtual DPz.NrP K(Dj point,double length){return W(point,length,false);}
/// <summary>
/// Length zero puts the border of that direction exactly onto the point.
/// </summary>
internal virtual DPz.NrP B(Dj point){return TranslateTowards(DPz.NrP.csb,point,0,false);}
internal virtual DPz.NrP v(Dj point){return TranslateTowards(DPz.NrP.U,point,0,false);}
internal virtual DPz.NrP P(Dj point){return TranslateTowards(DPz.NrP.csc,point,0,false);}
/// <summary>
/// Only W exposes clamping; with clamp set, a negative projected distance yields DPz.NrP.F and the
/// point is used unchanged instead of pulling the shape back. The sign test on direction.L() swaps
/// the operands of A so the distance is measured outward for both signs of direction.
/// </summary>
internal virtual DPz.NrP sC(Dj point){return W(point,0,false);}internal virtual DPz.NrP W(Dj point,double length,bool clamp){return TranslateTowards(DPz.NrP.I,point,length,clamp);}private DPz.NrP TranslateTowards(DPz.NrP direction,Dj point,double length,bool clamp){DPz.NrP chosen=ComputeTranslation(direction,point,length,clamp);H(chosen.J(0),chosen.J(1));return chosen;}private DPz.NrP ComputeTranslation(DPz.NrP direction,Dj point,double length,bool clamp){double dotProduct=dq(direction,point)-length;if(clamp&&dotProduct<0){return DPz.NrP.F;}return direction.Vu(dotProduct);}internal virtual double dq(DPz.NrP direction,Dj point){return(direction.L()<0)?point.A(Vm(direction)):Vm(direction).A(point);}internal virtual double dq(int index,Dj point){return dq(DPz.NrP.H(index),point);}internal virtual Dj Vm(DPz.NrP direction){if(direction==DPz.NrP.I)return Vm(0);if(direction==DPz.NrP.U)return Vm(1);if(direction==DPz.NrP.csb)return Vm(2);return Vm(3);}
/// <summary>
/// For a direction with negative L() the corner is written into target with s, otherwise with G;
/// the same target instance is returned.
/// </summary>
internal virtual Dj ss(Dj target){return GetCorner(DPz.NrP.U,target);}
internal virtual Dj sk(Dj target){return GetCorner(DPz.NrP.csb,target);}
internal virtual Dj sF(Dj target){return GetCorner(DPz.NrP.csc,target);}
internal virtual Dj sh(Dj target){return GetCorner(DPz.NrP.I,target);}private Dj GetCorner(DPz.NrP direction,Dj result){Dj corner=Vm(direction);if(direction.L()<0){result.s(corner);}else result.G(corner);return result;}
/// <summary>
/// Mirrors the corner getters: writes the given point into the corner that belongs to the
/// direction.
/// </summary>
internal virtual void sL(Dj source){StoreCorner(DPz.NrP.U,source);}
internal virtual void sY(Dj source){StoreCorner(DPz.NrP.csb,source);}
internal virtual void se(Dj source){StoreCorner(DPz.NrP.csc,source);}
internal virtual void sJ(Dj source){StoreCorner(DPz.NrP.I,source);}private void StoreCorner(DPz.NrP direction,Dj source){Dj corner=Vm(direction);if(direction.L()<0){corner.s(source);}else corner.G(source);}
/// <summary>
/// Every item of the list must be a DqL, otherwise the cast throws; each is merged in turn, so the
/// working matrix accumulates all of them.
/// </summary>
internal virtual void Vk(eI list){ez iterator=((KL)list).O();while(iterator.L){DqL wrapper=(DqL)iterator.e();Vk(wrapper);}}
internal virtual Ds Z(){return matrix.h;}
/// <summary>
/// Translates the modification matrix so that the upper left corner point of the stored shape
/// is moved to the specified point.
/// </summary>
internal virtual void M(double x,double y){H(x-Y(),y-U());}internal virtual void sn(Dj point){sL(point);se(point);}internal virtual void sX(Dj point){sY(point);sJ(point);}internal virtual double CF(){return H()-M();}internal virtual DPz.Nrr CC(){return shape;}internal virtual double Cw(){return L()-X();}}}
