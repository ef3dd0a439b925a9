/*
 * Declares, in namespace A, a flat set of contracts: interfaces for other classes to implement,
 * enums stored in sbyte, short or int, and static classes that hold only constants. No member here
 * has a body, so this code holds no shared state and needs no particular call order; behaviour and
 * sequencing come from whatever implements these interfaces. The interfaces pass each other's
 * types and types from namespace B.IK, so implementing one contract means working with several
 * others: SHJ, for example, returns UHJ and ZHJ values and takes AHJ and WLJ arguments. Several
 * enums are marked Flags and define composite members whose values are sums of the single-bit
 * ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace A
{
    /// <summary>
    /// Backed by sbyte, so every stored value must fit in -128 to 127; the four members run 0 to 3,
    /// and the default value 0 is I.
    /// </summary>
    public enum FAJ : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    /// <summary>
    /// PJ and HJ carry SpecialName, which only sets the specialname flag in metadata. Callers and
    /// implementers still treat them as ordinary methods with these exact signatures, so changing a
    /// parameter or return type breaks every implementation.
    /// </summary>
    internal interface FBV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void PJ(A.WKV I);
        void OJ();
        [System.Runtime.CompilerServices.SpecialName]
        int HJ();
    }
    public interface FGJ
    {
        void I(A.WGJ I);
    }
    /// <summary>
    /// Both members take IXJ, YHJ and QHJ in that order, and CJ adds a trailing AJJ. LIV and LJJ
    /// put QHJ before YHJ, so arguments copied between these contracts need reordering.
    /// </summary>
    public interface FHJ
    {
        void LJ(A.IXJ I, A.YHJ J, A.QHJ V);
        void CJ(A.IXJ I, A.YHJ J, A.QHJ V, A.AJJ P);
    }
    /// <summary>
    /// O takes a B.IK.OF plus an RRV array and returns a B.IK.OF; whether that result is the same
    /// instance or a new one is left to the implementer.
    /// </summary>
    internal interface FRV
    {
        B.IK.OF O(B.IK.OF I, A.RRV[] J);
    }
    /// <summary>
    /// P returns an int and O takes one, while U and S are read-write FQ properties. The contract
    /// itself does not tie O's argument to P's result, so any range rule belongs to the
    /// implementation.
    /// </summary>
    public interface FXJ
    {
        int P();
        B.IK.FQ O(int I);
        void H(int I, double J, double V);
        void L(double I, double J);
        void Z();
        B.IK.FQ U
        {
            get;
            set;
        }
        B.IK.FQ S
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Values are distinct powers of two from 1 to 8, but the enum has no Flags attribute. A
    /// combined value such as 3 (I|J) is therefore printed by ToString as the number 3 rather than
    /// as names. No member has the default value 0.
    /// </summary>
    public enum FYP : sbyte
    {
        I=1,J=2,V=4,P=8
    }
    /// <summary>
    /// Extends B.IK.UR and also exposes ZS, a settable property of that same base type, so one UR
    /// can refer to another; nothing in the contract stops ZS from pointing back at the object
    /// itself.
    /// </summary>
    public interface GCJ : B.IK.UR
    {
        B.IK.UR ZS
        {
            get;
            set;
        }
    }
    /// <summary>
    /// All three properties are get-only in the contract. An implementation may add setters, but
    /// code holding a GGJ reference cannot assign them.
    /// </summary>
    public interface GGJ
    {
        object H
        {
            get;
        }
        YGJ L
        {
            get;
        }
        B.IK.WM Z
        {
            get;
        }
    }
    public interface GHJ
    {
        int Q
        {
            get;
            set;
        }
    }
    internal interface GLV
    {
        double G(A.UCV I, A.JLV J);
    }
    public enum GUJ : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// Starts at 1, so default(GYP), which is 0, matches none of I, J, V or P; an uninitialised
    /// field of this type holds an unnamed value.
    /// </summary>
    public enum GYP : sbyte
    {
        I=1,J=2,V=3,P=4
    }
    /// <summary>
    /// IJ and JJ mirror each other: one takes a single WM and then an array, the other an array and
    /// then a single WM. VJ and PJ share one signature, and each takes two ONV arrays of the same
    /// type, so type checking cannot catch the two methods or the two arrays being swapped.
    /// </summary>
    internal interface GYV
    {
        void IJ(B.IK.WM I, B.IK.WM[] J);
        void JJ(B.IK.WM[] I, B.IK.WM J);
        void VJ(B.IK.WM I, A.ONV[] J, A.ONV[] V);
        void PJ(B.IK.WM I, A.ONV[] J, A.ONV[] V);
    }
    /// <summary>
    /// Combines two lookups, T from RT to UCV and R from WM to ZCV, with parameterless SpecialName
    /// methods. Eight of these return double; CJ returns a BXV, XJ an int and ZJ an IXJ.
    /// </summary>
    internal interface HCV
    {
        A.UCV T(B.IK.RT I);
        A.ZCV R(B.IK.WM I);
        int D();
        [System.Runtime.CompilerServices.SpecialName]
        double W();
        [System.Runtime.CompilerServices.SpecialName]
        double IJ();
        [System.Runtime.CompilerServices.SpecialName]
        double JJ();
        [System.Runtime.CompilerServices.SpecialName]
        double VJ();
        [System.Runtime.CompilerServices.SpecialName]
        double PJ();
        [System.Runtime.CompilerServices.SpecialName]
        double OJ();
        [System.Runtime.CompilerServices.SpecialName]
        double HJ();
        [System.Runtime.CompilerServices.SpecialName]
        double LJ();
        [System.Runtime.CompilerServices.SpecialName]
        A.BXV CJ();
        [System.Runtime.CompilerServices.SpecialName]
        int XJ();
        [System.Runtime.CompilerServices.SpecialName]
        A.IXJ ZJ();
    }
    /// <summary>
    /// Extends HHP with a non-generic IComparer getter and two object getters, so the comparer can
    /// be passed to Array.Sort or ArrayList.Sort. OLP has the same three-member shape built on PHP.
    /// </summary>
    internal interface HLP : A.HHP
    {
        System.Collections.IComparer VP();
        object PP();
        object OP();
    }
    internal interface HNV : A.OQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        A.ONV UJ();
    }
    [System.Flags]
    public enum HUJ : int
    {
        I=0,J=1,V=2,P=4,O=8
    }
    /// <summary>
    /// P and O share the signature (RT, object), so only the name separates them. U returns a bool
    /// for an RT, S returns an object for an RT, and Q and K report a bool and an int that take no
    /// argument.
    /// </summary>
    public interface HUP
    {
        void P(B.IK.RT I, object J);
        void O(B.IK.RT I, object J);
        B.IK.RT H();
        B.IK.RT L
        {
            get;
        }
        void Z();
        bool U(B.IK.RT I);
        object S(B.IK.RT I);
        bool Q
        {
            get;
        }
        int K();
    }
    internal interface HVV
    {
        A.QHJ I(B.IK.RT I);
    }
    /// <summary>
    /// U turns an EQ, an IZJ and an object into an MQ, and Q takes an MQ and an IZJ back to an
    /// object. PZJ has the same three-part shape, adding an FXJ and a second IZJ, and its R takes a
    /// UZJ where S here takes a DXJ.
    /// </summary>
    public interface HZJ
    {
        object Z
        {
            get;
        }
        A.MQ U(A.EQ I, A.IZJ J, object V);
        B.IK.PF S(A.DXJ I, A.IZJ J);
        object Q(A.MQ I, A.IZJ J);
    }
    /// <summary>
    /// The eight SpecialName methods K through W each take one double and return nothing. LJ, CJ,
    /// XJ and ZJ are separate SpecialName getters returning double. UJ and SJ build an FQ from two
    /// doubles, and BJ and YJ return a double from two doubles.
    /// </summary>
    internal interface IIV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void K(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void G(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void M(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void F(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void T(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void R(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void D(double I);
        [System.Runtime.CompilerServices.SpecialName]
        void W(double I);
        int IJ();
        void JJ(B.IK.WM I);
        void VJ(B.IK.WM I);
        [System.Runtime.CompilerServices.SpecialName]
        B.IK.XF PJ();
        double OJ();
        double HJ();
        [System.Runtime.CompilerServices.SpecialName]
        double LJ();
        [System.Runtime.CompilerServices.SpecialName]
        double CJ();
        [System.Runtime.CompilerServices.SpecialName]
        double XJ();
        [System.Runtime.CompilerServices.SpecialName]
        double ZJ();
        B.IK.FQ UJ(double I, double J);
        B.IK.FQ SJ(double I, double J);
        double BJ(double I, double J);
        double YJ(double I, double J);
    }
    internal interface IJP
    {
        void T(A.TA I, A.IE J, sbyte V);
    }
    public enum IQP : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5
    }
    public interface ISJ
    {
        B.IK.FQ I(A.IZJ I, double J, double V, double P, double O);
    }
    /// <summary>
    /// The single bits are I=1, J=2, V=4, O=8, H=16 and L=32. P=7 is I|J|V (1+2+4) and Z=56 is
    /// O|H|L (8+16+32), which splits the bits into two three-bit groups. U=0 means no bits:
    /// declaring it last does not change its value, and HasFlag(IUJ.U) is true for any value. The
    /// largest combination, 63, fits within sbyte's limit of 127.
    /// </summary>
    [System.Flags]
    public enum IUJ : sbyte
    {
        I=1,J=2,V=4,P=7,O=8,H=16,L=32,Z=56,U=0
    }
    public enum IXP : sbyte
    {
        I=0,J=1,V=2
    }
    internal interface IYV
    {
        void P(A.PYV I);
    }
    /// <summary>
    /// O, H, L and Z are get-only doubles. U and S each take two doubles and return nothing, and
    /// the contract does not say which of the four properties they change, so callers depend on the
    /// implementation for that.
    /// </summary>
    public interface IZJ
    {
        double O
        {
            get;
        }
        double H
        {
            get;
        }
        double L
        {
            get;
        }
        double Z
        {
            get;
        }
        void U(double I, double J);
        void S(double I, double J);
    }
    /// <summary>
    /// Holds the sbyte constants 0, 1 and 2. Because they are const, each value is built into the
    /// code that reads it, so that code must be rebuilt to see a changed value.
    /// </summary>
    internal static class JJP
    {
        public const sbyte I = 0;
        public const sbyte J = 1;
        public const sbyte V = 2;
    }
    internal interface JNV : A.OQ
    {
        void ZJ(B.IK.WM[] I);
    }
    internal interface JQV
    {
        void ZJ(A.VGV I);
        [System.Runtime.CompilerServices.SpecialName]
        B.IK.XF Q();
    }
    public interface JSP
    {
        int I
        {
            set;
        }
    }
    /// <summary>
    /// Declared order does not follow value order: V is 3 and P is 2. Comparisons use the numbers,
    /// and Enum.GetValues returns the members sorted by value as I, J, P, V.
    /// </summary>
    public enum JUJ : sbyte
    {
        I=0,J=1,V=3,P=2
    }
    public enum JXP : sbyte
    {
        I=0,J=1,V=2
    }
    internal interface KBV
    {
        void K();
        [System.Runtime.CompilerServices.SpecialName]
        void G(A.WKV I);
        [System.Runtime.CompilerServices.SpecialName]
        void M(int I);
        [System.Runtime.CompilerServices.SpecialName]
        void F(A.TKV I);
    }
    public enum KGJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4
    }
    public interface KHJ
    {
        int V
        {
            get;
            set;
        }
        bool P();
    }
    /// <summary>
    /// W, IJ, JJ, VJ, PJ and OJ all take (RT, double), so type checking cannot catch one being
    /// called in place of another. D takes a WM instead, LJ adds a second double, and HJ takes a
    /// BXV. XJ and ZJ take the same (XCV, object) arguments and return the nested types XCV.LCV and
    /// XCV.CCV.
    /// </summary>
    internal interface KHV
    {
        void G(A.WXV I);
        void M(A.JLV I);
        bool F();
        void T(A.JLV I);
        bool R();
        void D(B.IK.WM I, double J);
        void W(B.IK.RT I, double J);
        void IJ(B.IK.RT I, double J);
        void JJ(B.IK.RT I, double J);
        void VJ(B.IK.RT I, double J);
        void PJ(B.IK.RT I, double J);
        void OJ(B.IK.RT I, double J);
        void HJ(B.IK.RT I, A.BXV J);
        void LJ(B.IK.RT I, double J, double V);
        void CJ(B.IK.RT I);
        A.XCV.LCV XJ(A.XCV I, object J);
        A.XCV.CCV ZJ(A.XCV I, object J);
    }
    public enum KUJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4
    }
    public enum KVJ : int
    {
        I=0,J=1
    }
    public enum KYP : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5,L=6,Z=7
    }
    /// <summary>
    /// IJ takes a VGV, PJ returns one and JJ takes an int; these three carry SpecialName, while VJ
    /// and OJ are plain parameterless methods.
    /// </summary>
    internal interface LAV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void IJ(A.VGV I);
        [System.Runtime.CompilerServices.SpecialName]
        void JJ(int I);
        void VJ();
        [System.Runtime.CompilerServices.SpecialName]
        A.VGV PJ();
        void OJ();
    }
    /// <summary>
    /// QJ, AJ, KJ, GJ, EJ and MJ share the signature (IXJ, QHJ, YHJ, SHJ), which LJJ.GV, LVJ.P and
    /// VJJ's OJ and HJ also use. BJ and YJ share a different signature ending in RT and WM, and SJ
    /// takes only the first three argument types.
    /// </summary>
    internal interface LIV
    {
        void SJ(A.IXJ I, A.QHJ J, A.YHJ V);
        void BJ(A.IXJ I, A.AHJ J, A.UHJ V, A.SHJ P, B.IK.RT O, B.IK.WM H);
        void YJ(A.IXJ I, A.AHJ J, A.UHJ V, A.SHJ P, B.IK.RT O, B.IK.WM H);
        void QJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void AJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void KJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void GJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void EJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void MJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
    }
    public interface LJJ
    {
        void GV(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
    }
    /// <summary>
    /// O takes a WKV followed by two WAV values of the same type, so swapping the two WAV arguments
    /// is not caught by type checking.
    /// </summary>
    internal interface LKV
    {
        void O(A.WKV I, A.WAV J, A.WAV V);
    }
    [System.Flags]
    public enum LUJ : int
    {
        I=1,J=4,V=8,P=2,O=16,H=32,L=64,Z=128,U=255
    }
    public interface LVJ
    {
        void P(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
    }
    public enum MAJ : sbyte
    {
        I=0,J=1
    }
    /// <summary>
    /// Each member maps one key type to a result interface: K maps RT to TGJ, G maps WM to GGJ, M
    /// maps DXJ to NGJ, and F maps UZJ to EGJ.
    /// </summary>
    public interface MGJ
    {
        A.TGJ K(B.IK.RT I);
        A.GGJ G(B.IK.WM I);
        A.NGJ M(A.DXJ I);
        A.EGJ F(A.UZJ I);
    }
    public enum MYJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5,L=6
    }
    public enum MYP : sbyte
    {
        I=0,J=1
    }
    public enum NAJ : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    public enum NAP : int
    {
        I=0,J=1,V=2,P=3,O=4
    }
    public interface NGJ
    {
        object V
        {
            get;
        }
    }
    public interface NJJ
    {
        void J(A.IXJ I, A.YHJ J, A.QHJ V, A.QHJ P);
    }
    public enum NYP : int
    {
        I=0,J=1
    }
    [System.Flags]
    public enum NZJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5,L=6,Z=7,U=8,S=9,Q=10,K=11,G=12,M=13,F=31,T=32,R=64
    }
    internal interface OLP : A.PHP
    {
        System.Collections.IComparer IJ();
        object JJ();
        object VJ();
    }
    public enum OUJ : sbyte
    {
        I=-1,J=0,V=1,P=2
    }
    /// <summary>
    /// V is 1 and J is 2, so value order is I, V, J even though J is declared second.
    /// </summary>
    public enum OXP : sbyte
    {
        I=0,J=2,V=1
    }
    /// <summary>
    /// Declares Equals(object) and GetHashCode() explicitly, but every class already inherits
    /// public versions from object, so any class satisfies these two members without writing them.
    /// An implementation that overrides Equals should also override GetHashCode so that equal
    /// objects hash alike. R and W both return HHP, so their types do not tell the two results
    /// apart.
    /// </summary>
    public interface PHP
    {
        int Z();
        bool U
        {
            get;
        }
        bool Q(object I);
        bool S(object I);
        object K(object I);
        object G(object I, object J);
        object M(object I);
        void F(A.PHP I);
        void T();
        A.HHP R();
        A.CTJ D();
        A.HHP W();
        bool Equals(object o);
        int GetHashCode();
    }
    public interface PSJ
    {
        double VJ(A.CZJ I);
    }
    public interface PSP
    {
        void J(B.IK.OF I);
        void V();
    }
    /// <summary>
    /// Values are scattered: J=0, P=1, I=2, V=3 and O=-1. The default 0 is J, and sorting by value
    /// gives O, J, P, I, V.
    /// </summary>
    public enum PUJ : sbyte
    {
        I=2,J=0,V=3,P=1,O=-1
    }
    public enum PXP : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// P returns another PYV, so implementations can link these objects into a chain. The contract
    /// does not say the chain ends, so a caller that follows P repeatedly needs its own stop
    /// condition.
    /// </summary>
    internal interface PYV
    {
        [System.Runtime.CompilerServices.SpecialName]
        A.PYV P();
        [System.Runtime.CompilerServices.SpecialName]
        A.OQ O();
        [System.Runtime.CompilerServices.SpecialName]
        bool H();
        [System.Runtime.CompilerServices.SpecialName]
        bool L();
        [System.Runtime.CompilerServices.SpecialName]
        int Z();
    }
    public interface PZJ
    {
        object F
        {
            get;
        }
        A.MQ T(A.EQ I, A.FXJ J, A.IZJ V, A.IZJ P, object O);
        B.IK.PF R(A.UZJ I, A.FXJ J, A.IZJ V, A.IZJ P);
        object D(A.MQ I, A.FXJ J, A.IZJ V, A.IZJ P);
    }
    public enum QCJ : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// F, R, D and W all take three FFJ arguments; F returns an int and the other three return
    /// bool. K, G, M and JJ are parameterless SpecialName methods that each return a non-generic
    /// IComparer. S builds an FFJ from two doubles and Q builds one from an FQ, while L and Z read
    /// doubles from an FFJ and U converts an FFJ to an FQ.
    /// </summary>
    internal interface QFJ
    {
        double L(A.FFJ I);
        double Z(A.FFJ I);
        B.IK.FQ U(A.FFJ I);
        A.FFJ S(double I, double J);
        A.FFJ Q(B.IK.FQ I);
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer K();
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer G();
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer M();
        int F(A.FFJ I, A.FFJ J, A.FFJ V);
        int T(A.NFJ I, A.FFJ J);
        bool R(A.FFJ I, A.FFJ J, A.FFJ V);
        bool D(A.FFJ I, A.FFJ J, A.FFJ V);
        bool W(A.FFJ I, A.FFJ J, A.FFJ V);
        A.NFJ IJ(A.FFJ I, A.FFJ J);
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer JJ();
        bool VJ(A.FFJ[] I, A.FFJ J);
    }
    public enum QGJ : sbyte
    {
        I=0,J=1,V=2
    }
    public interface QHJ
    {
        int Z();
        A.AHJ O(int I);
        A.AHJ H(A.BVJ I, int J);
        void L(int I);
        A.QHJ P();
    }
    internal interface QHV
    {
        void H(A.OCV I);
    }
    internal interface QLV
    {
        void J(A.XCV.CCV I, A.JLV J, A.YXV V);
    }
    /// <summary>
    /// HJ returns the nested type HQP.OQP and LJ takes an HQP, so both work with the same outer
    /// type. HJ's first two arguments are both B.IK.UF, so their order is not checked by type.
    /// </summary>
    public interface QOP
    {
        void ZJ(B.IK.RT I, A.BF J);
        A.HQP.OQP HJ(B.IK.UF I, B.IK.UF J, A.IXJ V, B.IK.RT P, A.RYP O);
        A.DBP LJ(A.HQP I, A.IXJ J, B.IK.RT V);
    }
    internal interface QQV
    {
        B.IK.WM J(B.IK.WM I);
    }
    public enum QUJ : sbyte
    {
        I=0,J=1
    }
    public enum QVJ : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    internal static class QXV
    {
        public const double I = 0.001;
    }
    public enum QYP : sbyte
    {
        I=0,J=1,V=2
    }
    internal static class REV
    {
        public const short I = 0;
        public const short J = 1;
        public const short V = 2;
        public const short P = 3;
        public const short O = 4;
        public const short H = 0;
        public const short L = 1;
        public const short Z = 0;
        public const short U = 1;
        public const short S = 2;
        public const short Q = 0;
        public const short K = 1;
        public const short G = 0;
        public const short M = 1;
        public const short F = 2;
        public const short T = 3;
    }
    public interface RIJ
    {
        void Q(A.IXJ I, B.IK.RT J);
    }
    /// <summary>
    /// L is the only settable property; O and H are get-only. UZJ extends this contract.
    /// </summary>
    public interface RXJ
    {
        B.IK.DQ O
        {
            get;
        }
        A.MQ H
        {
            get;
        }
        object L
        {
            get;
            set;
        }
    }
    public enum RYP : sbyte
    {
        I=-2,J=-1,V=0,P=1,O=2,H=3
    }
    [System.Flags]
    public enum RZJ : int
    {
        I=1,J=2,V=4,P=8,O=16,H=32,L=64,Z=128,U=256,S=18,Q=128,K=63,G=448
    }
    /// <summary>
    /// Values do not follow declaration order: I=0, V=1, J=2, P=3, O=5 and H=-1. No member has 4,
    /// so 4 is a valid value of the type with no name.
    /// </summary>
    public enum SAP : sbyte
    {
        I=0,J=2,V=1,P=3,O=5,H=-1
    }
    internal interface SDJ
    {
        void PJ(A.JLV I, A.XCV J);
    }
    /// <summary>
    /// Every member takes an RGJ first. O, H and L return an RT. Z, U and S return a WM, each
    /// taking two RT values and then one or two more arguments: (object, bool), (object) or
    /// (object, object).
    /// </summary>
    public interface SGJ
    {
        B.IK.RT O(A.RGJ I, B.IK.PF J, object V);
        B.IK.RT H(A.RGJ I, object J);
        B.IK.RT L(A.RGJ I, object J);
        B.IK.WM Z(A.RGJ I, B.IK.RT J, B.IK.RT V, object P, bool O);
        B.IK.WM U(A.RGJ I, B.IK.RT J, B.IK.RT V, object P);
        B.IK.WM S(A.RGJ I, B.IK.RT J, B.IK.RT V, object P, object O);
    }
    /// <summary>
    /// QJ, BJ, GJ and RJ each come as an overload pair, with the second form adding a trailing WLJ,
    /// so an implementer must supply both forms. DJ, NJ and TJ share the signature WM to UHJ, CV
    /// and XV share another, and ZV and UV a third, so only the names separate the members of each
    /// group.
    /// </summary>
    public interface SHJ
    {
        A.AHJ EJ(bool I, int J);
        A.AHJ MJ(bool I, int J);
        void FJ(A.AHJ I, bool J);
        B.IK.XF KJ(B.IK.WM I);
        void SV(B.IK.WM I);
        void UJ(B.IK.RT I);
        void SJ(B.IK.RT I);
        B.IK.RT QJ(B.IK.WM I, bool J);
        B.IK.RT QJ(B.IK.WM I, bool J, A.WLJ V);
        B.IK.WM AJ(B.IK.RT I);
        B.IK.RT BJ(A.AHJ I, B.IK.RT J, B.IK.WM V);
        B.IK.RT BJ(A.AHJ I, B.IK.RT J, B.IK.WM V, A.WLJ P);
        void YJ(B.IK.RT I);
        B.IK.RT PV(A.AHJ I, object J);
        B.IK.RT GJ(A.AHJ I, B.IK.WM J);
        B.IK.RT GJ(A.AHJ I, B.IK.WM J, A.WLJ V);
        B.IK.RT EV(A.AHJ I, A.OA.PA J, B.IK.WM[] V);
        void MV(B.IK.RT I);
        B.IK.WM CV(B.IK.RT I, B.IK.RT J, B.IK.WM V, bool P, bool O);
        B.IK.WM XV(B.IK.RT I, B.IK.RT J, B.IK.WM V, bool P, bool O);
        B.IK.WM ZV(B.IK.RT I, B.IK.RT J, B.IK.WM V);
        B.IK.WM UV(B.IK.RT I, B.IK.RT J, B.IK.WM V);
        B.IK.WM BV(A.AHJ I, B.IK.WM J, B.IK.RT V);
        B.IK.WM YV(B.IK.WM I);
        B.IK.RT QV(A.AHJ I, B.IK.WM J);
        B.IK.WM AV(B.IK.RT I);
        A.ZHJ WJ(B.IK.RT I);
        A.ZHJ IV(B.IK.RT I, B.IK.RT J, B.IK.WM V);
        A.ZHJ RJ(B.IK.RT I, B.IK.WM J);
        A.ZHJ RJ(B.IK.RT I, B.IK.WM J, A.WLJ V);
        A.ZHJ OV(B.IK.RT I, object J, bool V);
        B.IK.RT JV(B.IK.RT I, A.AHJ J, sbyte V);
        B.IK.RT VV();
        A.UHJ DJ(B.IK.WM I);
        A.UHJ NJ(B.IK.WM I);
        A.UHJ TJ(B.IK.WM I);
        void FV(B.IK.WM I);
        A.UHJ KV(B.IK.WM I, bool J, A.DBJ V);
        A.UHJ GV(B.IK.WM I, object J, object V);
        B.IK.WM HV(B.IK.RT I, B.IK.RT J);
        B.IK.RT LV(B.IK.RT I, object J, A.AHJ V, B.IK.WM P);
    }
    internal interface SMV : A.UYV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void PJ(A.VFV I);
    }
    /// <summary>
    /// JJ, VJ, PJ and OJ each take an ONV followed by an object, a bool, a double or an int. An int
    /// argument also converts to double or object, so pick the member by name rather than relying
    /// on the argument type.
    /// </summary>
    internal interface SNV : B.IK.UF
    {
        void JJ(A.ONV I, object J);
        void VJ(A.ONV I, bool J);
        void PJ(A.ONV I, double J);
        void OJ(A.ONV I, int J);
    }
    /// <summary>
    /// I=1 and J=2 are the only bits, so combined values run 0 to 3, and 0 and 3 have no name; UUJ
    /// and ZUJ have the same layout.
    /// </summary>
    [System.Flags]
    public enum SUJ : sbyte
    {
        I=1,J=2
    }
    /// <summary>
    /// Values jump from 1 to 4: I=-1, J=0, V=1, then P=4, O=5 and H=6, so 2 and 3 have no names.
    /// </summary>
    public enum SVJ : sbyte
    {
        I=-1,J=0,V=1,P=4,O=5,H=6
    }
    /// <summary>
    /// P, O and H each map an int to an IIV, L, Z and U map an int to a double, and S maps an int
    /// to an int. The contract states no valid range for these int arguments; the bounds come from
    /// the implementation.
    /// </summary>
    internal interface SVV
    {
        A.IIV P(int I);
        A.IIV O(int I);
        A.IIV H(int I);
        double L(int I);
        double Z(int I);
        double U(int I);
        int S(int I);
        [System.Runtime.CompilerServices.SpecialName]
        B.IK.XF Q();
        void K(B.IK.WM I);
        B.IK.PT G();
    }
    internal interface SXV
    {
        void CJ(A.IXJ I);
        void XJ(A.IXJ I);
    }
    public enum SYP : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// Only the even values 0, 2 and 4 are named.
    /// </summary>
    public enum TAJ : sbyte
    {
        I=0,J=2,V=4
    }
    /// <summary>
    /// Get-only view. G returns KGJ, whose five members run 0 to 4, and Q and F are both RT, so
    /// only their names separate them.
    /// </summary>
    public interface TGJ
    {
        B.IK.RT Q
        {
            get;
        }
        int K
        {
            get;
        }
        A.KGJ G
        {
            get;
        }
        object M
        {
            get;
        }
        B.IK.RT F
        {
            get;
        }
    }
    internal static class TGV
    {
        public const short I = 0;
        public const short J = 1;
        public const short V = 2;
        public const short P = 3;
        public const short O = 4;
        public const short H = 0;
        public const short L = 1;
        public const short Z = 2;
        public const short U = 3;
        public const short S = 4;
        public const short Q = 0;
        public const short K = 1;
        public const short G = 2;
        public const short M = 0;
        public const short F = 1;
        public const int T = 0;
        public const int R = 1;
        public const int D = 2;
        public const int W = 3;
    }
    public enum TYP : int
    {
        I=0,J=1,V=2,P=3
    }
    /// <summary>
    /// Only 2 and 3 are named, so the default 0 matches neither member.
    /// </summary>
    public enum UAP : sbyte
    {
        I=2,J=3
    }
    /// <summary>
    /// Every member is a parameterless SpecialName method. Thirteen return double, HJ and BJ return
    /// BXV, YJ returns an RT, JJ returns another UCV, and VJ, W, IJ, PJ and OJ return bool.
    /// </summary>
    internal interface UCV
    {
        [System.Runtime.CompilerServices.SpecialName]
        A.BXV HJ();
        [System.Runtime.CompilerServices.SpecialName]
        double LJ();
        [System.Runtime.CompilerServices.SpecialName]
        double CJ();
        [System.Runtime.CompilerServices.SpecialName]
        double XJ();
        [System.Runtime.CompilerServices.SpecialName]
        double ZJ();
        [System.Runtime.CompilerServices.SpecialName]
        double UJ();
        [System.Runtime.CompilerServices.SpecialName]
        double SJ();
        [System.Runtime.CompilerServices.SpecialName]
        A.BXV BJ();
        [System.Runtime.CompilerServices.SpecialName]
        double QJ();
        [System.Runtime.CompilerServices.SpecialName]
        double AJ();
        [System.Runtime.CompilerServices.SpecialName]
        double KJ();
        [System.Runtime.CompilerServices.SpecialName]
        double GJ();
        [System.Runtime.CompilerServices.SpecialName]
        double MJ();
        [System.Runtime.CompilerServices.SpecialName]
        B.IK.RT YJ();
        [System.Runtime.CompilerServices.SpecialName]
        bool VJ();
        [System.Runtime.CompilerServices.SpecialName]
        A.UCV JJ();
        [System.Runtime.CompilerServices.SpecialName]
        double EJ();
        [System.Runtime.CompilerServices.SpecialName]
        double FJ();
        [System.Runtime.CompilerServices.SpecialName]
        bool W();
        [System.Runtime.CompilerServices.SpecialName]
        bool IJ();
        [System.Runtime.CompilerServices.SpecialName]
        bool PJ();
        [System.Runtime.CompilerServices.SpecialName]
        bool OJ();
    }
    /// <summary>
    /// PJ is the only settable property. M and R are both DBJ, F and D are both CTJ, and T, W and G
    /// are all object, so properties of the same type are told apart only by name. IJ returns UVJ,
    /// whose eight members run 0 to 7.
    /// </summary>
    public interface UHJ
    {
        A.UVJ IJ
        {
            get;
        }
        B.IK.RT K
        {
            get;
        }
        B.IK.WM Q
        {
            get;
        }
        A.DBJ M
        {
            get;
        }
        A.CTJ F
        {
            get;
        }
        A.DBJ R
        {
            get;
        }
        A.CTJ D
        {
            get;
        }
        object T
        {
            get;
        }
        object W
        {
            get;
        }
        object G
        {
            get;
        }
        bool JJ
        {
            get;
        }
        bool VJ
        {
            get;
        }
        A.XVJ S
        {
            get;
        }
        bool PJ
        {
            get;
            set;
        }
    }
    internal enum UNV : short
    {
        I=0,J=1
    }
    [System.Flags]
    public enum UUJ : sbyte
    {
        I=1,J=2
    }
    public enum UVJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5,L=6,Z=7
    }
    public enum UYP : sbyte
    {
        I=0,J=1,V=2
    }
    internal interface UYV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void IJ(A.VGV I);
        void JJ();
        void VJ();
    }
    public interface UZJ : A.RXJ
    {
        A.PZJ Z
        {
            get;
        }
        A.VYJ S
        {
            get;
        }
    }
    public interface VJJ
    {
        void OJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
        void HJ(A.IXJ I, A.QHJ J, A.YHJ V, A.SHJ P);
    }
    /// <summary>
    /// Has exactly the same member signature as LKV, so one class can satisfy both with a single O
    /// method unless it uses explicit interface implementation to keep them apart.
    /// </summary>
    internal interface VKV
    {
        void O(A.WKV I, A.WAV J, A.WAV V);
    }
    /// <summary>
    /// As with PHP, any class meets Equals and GetHashCode through the versions it inherits from
    /// object.
    /// </summary>
    public interface VLP
    {
        bool Equals(object o);
        object L
        {
            get;
        }
        object Z
        {
            get;
        }
        int GetHashCode();
        object U(object I);
    }
    /// <summary>
    /// Int-backed and starting at 1, so the default 0 has no name.
    /// </summary>
    public enum VUJ : int
    {
        I=1,J=2,V=3,P=4
    }
    /// <summary>
    /// Has the same shape as WZP but uses double where WZP uses int: a bool property, a bool test
    /// on an RT, two void members taking an RT and a double (H and U), an RT-returning method and
    /// property, a double lookup for an RT, and two parameterless void members.
    /// </summary>
    public interface VUP
    {
        bool P
        {
            get;
        }
        bool O(B.IK.RT I);
        void H(B.IK.RT I, double J);
        B.IK.RT L();
        B.IK.RT Z
        {
            get;
        }
        void U(B.IK.RT I, double J);
        void S();
        double Q(B.IK.RT I);
        void K();
    }
    public enum VXP : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// BP, YP, QP and AP each take a plain object, so the argument's kind is not checked by type
    /// and a wrong object shows up only at run time. QP and AP return arrays, and KP takes nothing.
    /// </summary>
    public interface WCJ
    {
        A.IZJ BP(object I);
        A.FXJ YP(object I);
        A.DXJ[] QP(object I);
        A.UZJ[] AP(object I);
        A.HA KP();
    }
    internal interface WXV
    {
        void O();
    }
    public enum WYP : int
    {
        I=0,J=1
    }
    /// <summary>
    /// Runs 1 to 5 with no zero member, so default(WZJ) is unnamed.
    /// </summary>
    public enum WZJ : sbyte
    {
        I=1,J=2,V=3,P=4,O=5
    }
    /// <summary>
    /// Uses int where VUP uses double: Q and M take (RT, int), and T returns an int for an RT.
    /// </summary>
    public interface WZP
    {
        bool U
        {
            get;
        }
        bool S(B.IK.RT I);
        void Q(B.IK.RT I, int J);
        B.IK.RT K
        {
            get;
        }
        B.IK.RT G();
        void M(B.IK.RT I, int J);
        void F();
        int T(B.IK.RT I);
        void R();
    }
    public enum XAP : sbyte
    {
        I=0,J=1,V=2,P=3,O=4
    }
    /// <summary>
    /// All five members map an object to an object, so only the name selects the operation, and
    /// type checking cannot catch a mix-up.
    /// </summary>
    public interface XHJ
    {
        object I(object I);
        object J(object I);
        object V(object I);
        object P(object I);
        object O(object I);
    }
    internal enum XNV : short
    {
        I=0,J=1
    }
    /// <summary>
    /// The single bits are 1, 2 and 4; combinations such as 3 or the full set 7 have no name of
    /// their own.
    /// </summary>
    [System.Flags]
    public enum XUJ : sbyte
    {
        I=1,J=2,V=4
    }
    public enum YCJ : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    internal interface YDJ
    {
        A.BXV OJ(A.UCV I, A.JLV J, A.YXV V);
    }
    public enum YGJ : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    /// <summary>
    /// P maps an RT to a ZHJ and V maps a WM to a UHJ; SHJ's WJ and DJ have the same argument and
    /// return types.
    /// </summary>
    public interface YHJ
    {
        A.ZHJ P(B.IK.RT I);
        A.UHJ V(B.IK.WM I);
    }
    internal interface YRJ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void I(bool I);
    }
    public enum YUJ : sbyte
    {
        I=0,J=1,V=2
    }
    /// <summary>
    /// Sixteen consecutive values from 0 to 15, which is exactly the range of four bits; ZHJ.VJ
    /// returns this type.
    /// </summary>
    public enum YVJ : sbyte
    {
        I=0,J=1,V=2,P=3,O=4,H=5,L=6,Z=7,U=8,S=9,Q=10,K=11,G=12,M=13,F=14,T=15
    }
    /// <summary>
    /// Extends BXV. The SpecialName members alternate between a double getter and a method taking
    /// one double: S then IJ, Q then JJ, K then VJ. The contract does not promise that a value
    /// passed in is the one read back. T and PJ both take three doubles.
    /// </summary>
    internal interface YXV : A.BXV
    {
        void M();
        void F(A.BXV I);
        void T(double I, double J, double V);
        void R(A.BXV I, double J);
        void D();
        void W(double I);
        [System.Runtime.CompilerServices.SpecialName]
        double S();
        [System.Runtime.CompilerServices.SpecialName]
        void IJ(double I);
        [System.Runtime.CompilerServices.SpecialName]
        double Q();
        [System.Runtime.CompilerServices.SpecialName]
        void JJ(double I);
        [System.Runtime.CompilerServices.SpecialName]
        double K();
        [System.Runtime.CompilerServices.SpecialName]
        void VJ(double I);
        void PJ(double I, double J, double V);
        void OJ(double I);
    }
    public enum YYP : sbyte
    {
        I=0,J=1
    }
    internal interface YYV
    {
        [System.Runtime.CompilerServices.SpecialName]
        A.PYV L();
    }
    public enum ZAP : sbyte
    {
        I=0,J=1,V=2,P=3
    }
    /// <summary>
    /// The named values are 0, 3 and 4, so 1 and 2 are unnamed.
    /// </summary>
    public enum ZCP : sbyte
    {
        I=0,J=3,V=4
    }
    /// <summary>
    /// U and S both return UCV, and L and Z both return double, so each pair is told apart only by
    /// name.
    /// </summary>
    internal interface ZCV
    {
        [System.Runtime.CompilerServices.SpecialName]
        double L();
        [System.Runtime.CompilerServices.SpecialName]
        double Z();
        [System.Runtime.CompilerServices.SpecialName]
        A.UCV U();
        [System.Runtime.CompilerServices.SpecialName]
        A.UCV S();
    }
    /// <summary>
    /// F, T, R and D share the signature RT to int, and G and M share RT to bool, so calls within
    /// each group are not checked against each other by type.
    /// </summary>
    internal interface ZGV
    {
        [System.Runtime.CompilerServices.SpecialName]
        void L(A.WKV I);
        [System.Runtime.CompilerServices.SpecialName]
        bool Z();
        [System.Runtime.CompilerServices.SpecialName]
        double U();
        [System.Runtime.CompilerServices.SpecialName]
        int S();
        bool Q();
        void K();
        bool G(B.IK.RT I);
        bool M(B.IK.RT I);
        int F(B.IK.RT I);
        int T(B.IK.RT I);
        int R(B.IK.RT I);
        int D(B.IK.RT I);
    }
    /// <summary>
    /// IJ returns a JQ from an int, and JJ does the same with an extra IZJ. R, Q and G are all RT
    /// and K and M are both int, so these properties are told apart only by name.
    /// </summary>
    public interface ZHJ
    {
        B.IK.RT R
        {
            get;
        }
        A.JQ IJ(int I);
        A.JQ JJ(int I, A.IZJ J);
        B.IK.PT D
        {
            get;
        }
        int W();
        A.YVJ VJ
        {
            get;
        }
        object T
        {
            get;
        }
        B.IK.RT Q
        {
            get;
        }
        B.IK.WM S
        {
            get;
        }
        int K
        {
            get;
        }
        int M
        {
            get;
        }
        B.IK.RT G
        {
            get;
        }
        A.QHJ F
        {
            get;
        }
        A.CHJ.UPJ L
        {
            get;
        }
        A.DHJ U
        {
            get;
        }
        A.WLJ Z
        {
            get;
        }
    }
    internal enum ZNV : int
    {
        I=1,J=0
    }
    [System.Flags]
    public enum ZUJ : sbyte
    {
        I=1,J=2
    }
    /// <summary>
    /// V, P and O are 2 plus 16, 32 and 64 (18, 34, 66), and H, L and Z are each one more (19, 35,
    /// 67). Masking any of them with 15 gives 2 or 3, and masking with 112 gives 16, 32 or 64. The
    /// enum has no Flags attribute, and no value exceeds sbyte's limit of 127.
    /// </summary>
    public enum ZVJ : sbyte
    {
        I=0,J=1,V=18,P=34,O=66,H=19,L=35,Z=67
    }
    /// <summary>
    /// Values 1 to 4 are declared out of order, I=1, P=2, V=3, J=4, and no member is 0.
    /// </summary>
    public enum ZYP : sbyte
    {
        I=1,J=4,V=3,P=2
    }
}
