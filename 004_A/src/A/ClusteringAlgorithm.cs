/*
 * Declares the shared contracts and value sets for namespace A. The interfaces give only member
 * signatures, so behaviour lives in the classes that implement them, while the enums and the two
 * static classes fix small integer codes and constants. The signatures chain together. SWT yields
 * the TNT, EWT, VWT and KNT values that UNT and GNT methods consume. KIT builds and links MIT, VE,
 * TD, NIT and OIT objects, and UHQ hands out KHQ and OHQ objects whose members take no arguments.
 * Several flags enums define composite members equal to the OR of their single bits.
 */
using System;
using System.Collections;


namespace A {
    public interface FPT
    {
        VE G(JPT S, UD T, object Q);
        VE I(JPT S, object T);
        VE U(JPT S, object T);
        TD H(JPT S, VE T, VE Q, object Z, bool G);
        TD W(JPT S, VE T, VE Q, object Z);
        TD O(JPT S, VE T, VE Q, object Z, object G);
    }
    /// <summary>
    /// The first seven members each take an int and yield a TSQ, a double or an int; F accepts a TD
    /// and M returns an IE.
    /// </summary>
    internal interface FQQ
    {
        TSQ Z(int S);
        TSQ G(int S);
        TSQ I(int S);
        double U(int S);
        double H(int S);
        double W(int S);
        int O(int S);
        /// <summary>
        /// SpecialName sets the specialname metadata flag, so reflection reports IsSpecialName as
        /// true for this method, yet C# code still calls it as an ordinary method.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        OD K();
        void F(TD S);
        IE M();
    }
    /// <summary>
    /// This is the type of MIT.F. Values run 0 to 3, so default(FQT) is S.
    /// </summary>
    public enum FQT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
    }
    /// <summary>
    /// Because FRQ inherits KCQ, an implementer must supply ST(ZPQ), TT and QT as well as ZT, and a
    /// cast to KCQ exposes only those three.
    /// </summary>
    internal interface FRQ : KCQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void ZT(ZDQ S);
    }
    internal interface FWQ
    {
        void HT(TWT S);
        void WT(TWT S);
    }
    /// <summary>
    /// Z returns another GCQ, so calls can be chained, and TCQ.Z accepts one; every member here
    /// takes no arguments.
    /// </summary>
    internal interface GCQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        GCQ Z();
        [System.Runtime.CompilerServices.SpecialName]
        UB G();
        [System.Runtime.CompilerServices.SpecialName]
        bool I();
        [System.Runtime.CompilerServices.SpecialName]
        bool U();
        [System.Runtime.CompilerServices.SpecialName]
        int H();
    }
    public interface GKT
    {
        double QT(WNT S);
    }
    public interface GKZ
    {
        void T(HD S);
        void Q();
    }
    /// <summary>
    /// GNT parallels UNT, but each method takes an EWT and two TNT values instead of one TNT. L
    /// turns a KNT into a UD, and KNT.H returns a GNT, so a KNT can be passed to the GNT it
    /// exposes.
    /// </summary>
    public interface GNT
    {
        object R
        {
            get;
        }
        EB D(DB S, EWT T, TNT Q, TNT Z, object G);
        UD L(KNT S, EWT T, TNT Q, TNT Z);
        object J(EB S, EWT T, TNT Q, TNT Z);
    }
    /// <summary>
    /// Numeric order differs from declaration order: G is -1, T is 0, Z is 1, S is 2 and Q is 3.
    /// Sorting by value therefore puts G first and S third, and default(GOT) is T.
    /// </summary>
    public enum GOT : sbyte
    {
        S = 2,
        T = 0,
        Q = 3,
        Z = 1,
        G = -1,
    }
    public enum GWZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    /// <summary>
    /// HMQ shares ST(ZPQ) and QT() with KCQ without inheriting it, so one public method of each
    /// signature satisfies both interfaces. TT differs here because it takes an int.
    /// </summary>
    internal interface HMQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void ST(ZPQ S);
        [System.Runtime.CompilerServices.SpecialName]
        void TT(int S);
        void QT();
        [System.Runtime.CompilerServices.SpecialName]
        ZPQ ZT();
        void GT();
    }
    /// <summary>
    /// The single bits 1 to 128 are declared out of numeric order (Z is 2). W is 255, the OR of all
    /// eight, so HasFlag(HOT.W) is true only when every bit is set, and the value 255 prints as W.
    /// </summary>
    [System.Flags]
    public enum HOT : int
    {
        S = 1,
        T = 4,
        Q = 8,
        Z = 2,
        G = 16,
        I = 32,
        U = 64,
        H = 128,
        W = 255,
    }
    /// <summary>
    /// Every method starts with a TWT. KT and the six methods taking BIT, CIT and KIT match the
    /// shapes MTT, QTT, UQT and UTT declare, while FT and CT take an MIT, OIT, KIT, VE and TD.
    /// </summary>
    internal interface HSQ
    {
        void KT(TWT S, BIT T, CIT Q);
        void FT(TWT S, MIT T, OIT Q, KIT Z, VE G, TD I);
        void CT(TWT S, MIT T, OIT Q, KIT Z, VE G, TD I);
        void BT(TWT S, BIT T, CIT Q, KIT Z);
        void MT(TWT S, BIT T, CIT Q, KIT Z);
        void YT(TWT S, BIT T, CIT Q, KIT Z);
        void PT(TWT S, BIT T, CIT Q, KIT Z);
        void XT(TWT S, BIT T, CIT Q, KIT Z);
        void RT(TWT S, BIT T, CIT Q, KIT Z);
    }
    /// <summary>
    /// G has the same signature as ZYQ.G. A class implementing both satisfies them with one public
    /// G, or needs explicit implementation to give them different bodies.
    /// </summary>
    internal interface HYQ
    {
        void G(SPQ S, SYQ T, SYQ Q);
    }
    /// <summary>
    /// S is -1, below the default T (0). The sbyte backing limits values to -128..127, and an
    /// unchecked cast of a larger int wraps into that range.
    /// </summary>
    public enum IOT : sbyte
    {
        S = -1,
        T = 0,
        Q = 1,
        Z = 2,
    }
    /// <summary>
    /// Q (1) is declared after T (2), so IWZ.Q &lt; IWZ.T holds.
    /// </summary>
    public enum IWZ : sbyte
    {
        S = 0,
        T = 2,
        Q = 1,
    }
    public enum JCZ : int
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    /// <summary>
    /// MGZ.UT returns this interface; O takes three BD values.
    /// </summary>
    public interface JFZ
    {
        void O(BD S, BD T, BD Q);
        void K();
    }
    /// <summary>
    /// O is 18, the OR of T and G (2+16). F is 63, covering S through I, and M is 448, the OR of U,
    /// H and W (64+128+256). K is 128, the same value as H, so Enum.GetName on 128 may return
    /// either name.
    /// </summary>
    [System.Flags]
    public enum JNT : int
    {
        S = 1,
        T = 2,
        Q = 4,
        Z = 8,
        G = 16,
        I = 32,
        U = 64,
        H = 128,
        W = 256,
        O = 18,
        K = 128,
        F = 63,
        M = 448,
    }
    public interface JWT
    {
        SM G
        {
            get;
        }
        EB I
        {
            get;
        }
        object U
        {
            get;
            set;
        }
    }
    /// <summary>
    /// The constants restart at 0 in groups: S..G are 0..4, I..U are 0..1, H..O are 0..2, K..F are
    /// 0..1 and M..D are 0..3. Equal values cannot tell the groups apart, and as consts they are
    /// fixed at compile time.
    /// </summary>
    internal static class JXQ
    {
        public const short S = 0;
        public const short T = 1;
        public const short Q = 2;
        public const short Z = 3;
        public const short G = 4;
        public const short I = 0;
        public const short U = 1;
        public const short H = 0;
        public const short W = 1;
        public const short O = 2;
        public const short K = 0;
        public const short F = 1;
        public const short M = 0;
        public const short P = 1;
        public const short R = 2;
        public const short D = 3;
    }
    internal enum KAQ : short
    {
        S = 0,
        T = 1,
    }
    /// <summary>
    /// FRQ extends KCQ, so code written against KCQ also accepts an FRQ.
    /// </summary>
    internal interface KCQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void ST(ZPQ S);
        void TT();
        void QT();
    }
    public enum KCZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    /// <summary>
    /// Every member is parameterless. TT returns another KHQ, CT a VE, IT and FT a CWQ, and the
    /// rest return doubles or bools. UHQ.D yields a KHQ for a VE, and OHQ.W and OHQ.O each yield
    /// one.
    /// </summary>
    internal interface KHQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        CWQ IT();
        [System.Runtime.CompilerServices.SpecialName]
        double UT();
        [System.Runtime.CompilerServices.SpecialName]
        double HT();
        [System.Runtime.CompilerServices.SpecialName]
        double WT();
        [System.Runtime.CompilerServices.SpecialName]
        double NT();
        [System.Runtime.CompilerServices.SpecialName]
        double OT();
        [System.Runtime.CompilerServices.SpecialName]
        double KT();
        [System.Runtime.CompilerServices.SpecialName]
        CWQ FT();
        [System.Runtime.CompilerServices.SpecialName]
        double BT();
        [System.Runtime.CompilerServices.SpecialName]
        double MT();
        [System.Runtime.CompilerServices.SpecialName]
        double YT();
        [System.Runtime.CompilerServices.SpecialName]
        double PT();
        [System.Runtime.CompilerServices.SpecialName]
        double RT();
        [System.Runtime.CompilerServices.SpecialName]
        VE CT();
        [System.Runtime.CompilerServices.SpecialName]
        bool QT();
        [System.Runtime.CompilerServices.SpecialName]
        KHQ TT();
        [System.Runtime.CompilerServices.SpecialName]
        double XT();
        [System.Runtime.CompilerServices.SpecialName]
        double DT();
        [System.Runtime.CompilerServices.SpecialName]
        bool V();
        [System.Runtime.CompilerServices.SpecialName]
        bool ST();
        [System.Runtime.CompilerServices.SpecialName]
        bool ZT();
        [System.Runtime.CompilerServices.SpecialName]
        bool GT();
    }
    /// <summary>
    /// The methods convert between MIT, VE, TD, NIT and OIT. XT and RT yield an MIT from a bool and
    /// an int, and the NIT and OIT results expose the properties declared on those interfaces.
    /// </summary>
    public interface KIT
    {
        MIT XT(bool S, int T);
        MIT RT(bool S, int T);
        void DT(MIT S, bool T);
        OD YT(TD S);
        void KQ(TD S);
        void OT(VE S);
        void KT(VE S);
        /// <summary>
        /// BT, FT, PT and LT each come in a pair whose second form adds a trailing SHT argument, so
        /// an implementer must supply both forms.
        /// </summary>
        VE BT(TD S, bool T);
        VE BT(TD S, bool T, SHT Q);
        TD MT(VE S);
        VE FT(MIT S, VE T, TD Q);
        VE FT(MIT S, VE T, TD Q, SHT Z);
        void CT(VE S);
        VE ZQ(MIT S, object T);
        VE PT(MIT S, TD T);
        VE PT(MIT S, TD T, SHT Q);
        VE XQ(MIT S, UM.IM T, TD[] Q);
        void RQ(VE S);
        TD HQ(VE S, VE T, TD Q, bool Z, bool G);
        TD WQ(VE S, VE T, TD Q, bool Z, bool G);
        TD NQ(VE S, VE T, TD Q);
        TD OQ(VE S, VE T, TD Q);
        TD FQ(MIT S, TD T, VE Q);
        TD CQ(TD S);
        VE BQ(MIT S, TD T);
        TD MQ(VE S);
        NIT VT(VE S);
        NIT SQ(VE S, VE T, TD Q);
        NIT LT(VE S, TD T);
        NIT LT(VE S, TD T, SHT Q);
        NIT GQ(VE S, object T, bool Q);
        VE TQ(VE S, MIT T, sbyte Q);
        VE QQ();
        OIT JT(TD S);
        OIT AT(TD S);
        OIT ET(TD S);
        void DQ(TD S);
        OIT YQ(TD S, bool T, VFT Q);
        OIT PQ(TD S, object T, object Q);
        TD IQ(VE S, VE T);
        VE UQ(VE S, object T, MIT Q, TD Z);
    }
    public enum KMZ : sbyte
    {
        S = 0,
        T = 2,
        Q = 1,
        Z = 3,
        G = 5,
        I = -1,
    }
    /// <summary>
    /// KNT adds GNT H and ZCT O to JWT. VWT adds a UNT under the same name H, so a class
    /// implementing both needs explicit implementation for at least one H.
    /// </summary>
    public interface KNT : JWT
    {
        GNT H
        {
            get;
        }
        ZCT O
        {
            get;
        }
    }
    /// <summary>
    /// There is no zero member, so default(KOT) has no name and prints as 0, while S|T prints as
    /// "S, T".
    /// </summary>
    [System.Flags]
    public enum KOT : sbyte
    {
        S = 1,
        T = 2,
    }
    /// <summary>
    /// The values jump from Q (1) to Z (4), so 2 and 3 are unnamed.
    /// </summary>
    public enum KQT : sbyte
    {
        S = -1,
        T = 0,
        Q = 1,
        Z = 4,
        G = 5,
        I = 6,
    }
    public enum LMT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
    }
    /// <summary>
    /// S through P are the sequential numbers 0 to 13, not single bits, so OR-ing them mixes
    /// values; for example T|Q equals Z (3). R is 31, which covers every bit those use, and D and L
    /// are the single bits 32 and 64.
    /// </summary>
    [System.Flags]
    public enum LNT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
        I = 5,
        U = 6,
        H = 7,
        W = 8,
        O = 9,
        K = 10,
        F = 11,
        M = 12,
        P = 13,
        R = 31,
        D = 32,
        L = 64,
    }
    /// <summary>
    /// LPT and RPT both expose only a read-only object Q but are unrelated types, so one class may
    /// implement both with a single Q.
    /// </summary>
    public interface LPT
    {
        object Q
        {
            get;
        }
    }
    public interface LST
    {
        void K(TWT S, VE T);
    }
    internal interface MBQ
    {
        TD T(TD S);
    }
    /// <summary>
    /// O builds an EDT from two doubles, and U and H read doubles back; W and K convert between EDT
    /// and AB. F, M, P and TT supply four non-generic comparers. R, L, J and V take three EDT
    /// values, and QT checks one EDT against an array.
    /// </summary>
    internal interface MDT
    {
        double U(EDT S);
        double H(EDT S);
        AB W(EDT S);
        EDT O(double S, double T);
        EDT K(AB S);
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer F();
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer M();
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer P();
        int R(EDT S, EDT T, EDT Q);
        int D(LDT S, EDT T);
        bool L(EDT S, EDT T, EDT Q);
        bool J(EDT S, EDT T, EDT Q);
        bool V(EDT S, EDT T, EDT Q);
        LDT ST(EDT S, EDT T);
        [System.Runtime.CompilerServices.SpecialName]
        System.Collections.IComparer TT();
        bool QT(EDT[] S, EDT T);
    }
    /// <summary>
    /// IT returns the nested IBZ.GBZ type, and UT takes an IBZ, a TWT and a VE and returns a JFZ.
    /// </summary>
    public interface MGZ
    {
        void NT(VE S, BD T);
        IBZ.GBZ IT(FD S, FD T, TWT Q, VE Z, LCZ G);
        JFZ UT(IBZ S, TWT T, VE Q);
    }
    public enum MHT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    internal interface MIQ
    {
        void I(IHQ S);
    }
    /// <summary>
    /// KIT.XT and KIT.RT return MIT values, which are passed back into many KIT methods. H is the
    /// only settable property, and U is overloaded with and without a VE.
    /// </summary>
    public interface MIT
    {
        void W(VE S);
        void R(TD S);
        UD P
        {
            get;
        }
        void U(VE S);
        void U();
        TA K
        {
            get;
        }
        void M(UD S);
        FQT F
        {
            get;
        }
        int O
        {
            get;
        }
        QL H
        {
            get;
            set;
        }
    }
    public enum MOT : sbyte
    {
        S = 0,
        T = 1,
    }
    public enum MPT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    public enum MQT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    public interface MTT
    {
        void M(TWT S, BIT T, CIT Q);
        double P(TWT S, MIT T, CIT Q, VE Z, VE G);
        void R(TWT S, BIT T, CIT Q);
    }
    /// <summary>
    /// T consumes the NHQ.WHQ that PIQ.NT returns, along with a QUQ and a BWQ; RIQ.H accepts an
    /// MUQ.
    /// </summary>
    internal interface MUQ
    {
        void T(NHQ.WHQ S, QUQ T, BWQ Q);
    }
    /// <summary>
    /// This holds a single double constant, which as a const is fixed into each use at compile
    /// time.
    /// </summary>
    internal static class MWQ
    {
        public const double S = 0.001;
    }
    internal enum NAQ : short
    {
        S = 0,
        T = 1,
    }
    /// <summary>
    /// There is no zero member. Values are 1 to 4, with Q (3) declared before Z (2), so
    /// default(NCZ) is not a named value.
    /// </summary>
    public enum NCZ : sbyte
    {
        S = 1,
        T = 4,
        Q = 3,
        Z = 2,
    }
    /// <summary>
    /// KIT.VT, SQ, LT and GQ return this interface. Only read access is declared, plus ST and TT,
    /// which return a ZB for an int, and V().
    /// </summary>
    public interface NIT
    {
        VE L
        {
            get;
        }
        ZB ST(int S);
        ZB TT(int S, TNT T);
        IE J
        {
            get;
        }
        int V();
        CQT QT
        {
            get;
        }
        object D
        {
            get;
        }
        VE K
        {
            get;
        }
        TD O
        {
            get;
        }
        int F
        {
            get;
        }
        int P
        {
            get;
        }
        VE M
        {
            get;
        }
        BIT R
        {
            get;
        }
        HIT.OZT U
        {
            get;
        }
        JIT W
        {
            get;
        }
        SHT H
        {
            get;
        }
    }
    public enum NMZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
    }
    /// <summary>
    /// The OR of all three members is 7, which has no name of its own and prints as "S, T, Q".
    /// </summary>
    [System.Flags]
    public enum NOT : sbyte
    {
        S = 1,
        T = 2,
        Q = 4,
    }
    public enum NQT : sbyte
    {
        S = 0,
        T = 1,
        Q = 18,
        Z = 34,
        G = 66,
        I = 19,
        U = 35,
        H = 67,
    }
    /// <summary>
    /// S is 1 and T is 0, so default(OAQ) is T.
    /// </summary>
    internal enum OAQ : int
    {
        S = 1,
        T = 0,
    }
    /// <summary>
    /// W and O each return a KHQ, so one OHQ links two of them, and UHQ.L hands out an OHQ for a
    /// TD.
    /// </summary>
    internal interface OHQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        double U();
        [System.Runtime.CompilerServices.SpecialName]
        double H();
        [System.Runtime.CompilerServices.SpecialName]
        KHQ W();
        [System.Runtime.CompilerServices.SpecialName]
        KHQ O();
    }
    /// <summary>
    /// KIT.JT, AT, ET, YQ and PQ return this interface. ZT is its only writable member, R and J are
    /// WET collections, and P and L share the VFT type that KIT.YQ takes.
    /// </summary>
    public interface OIT
    {
        OQT ST
        {
            get;
        }
        VE F
        {
            get;
        }
        TD K
        {
            get;
        }
        VFT P
        {
            get;
        }
        WET R
        {
            get;
        }
        VFT L
        {
            get;
        }
        WET J
        {
            get;
        }
        object D
        {
            get;
        }
        object V
        {
            get;
        }
        object M
        {
            get;
        }
        bool TT
        {
            get;
        }
        bool QT
        {
            get;
        }
        WQT O
        {
            get;
        }
        bool ZT
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Values start at 2, so default(OMZ) is 0, which has no name.
    /// </summary>
    public enum OMZ : sbyte
    {
        S = 2,
        T = 3,
    }
    [System.Flags]
    public enum OOT : sbyte
    {
        S = 1,
        T = 2,
    }
    /// <summary>
    /// U takes the SPQ type that PFQ.M and HYQ.G also take. Six methods take a VE and return a bool
    /// or an int.
    /// </summary>
    internal interface OPQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void U(SPQ S);
        [System.Runtime.CompilerServices.SpecialName]
        bool H();
        [System.Runtime.CompilerServices.SpecialName]
        double W();
        [System.Runtime.CompilerServices.SpecialName]
        int O();
        bool K();
        void F();
        bool M(VE S);
        bool P(VE S);
        int R(VE S);
        int D(VE S);
        int L(VE S);
        int J(VE S);
    }
    public enum OQT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
        I = 5,
        U = 6,
        H = 7,
    }
    public enum PCZ : sbyte
    {
        S = 1,
        T = 2,
        Q = 3,
        Z = 4,
    }
    internal interface PFQ
    {
        void F();
        [System.Runtime.CompilerServices.SpecialName]
        void M(SPQ S);
        [System.Runtime.CompilerServices.SpecialName]
        void P(int S);
        [System.Runtime.CompilerServices.SpecialName]
        void R(AYQ S);
    }
    /// <summary>
    /// Most members pair a VE with one or two doubles, and IT pairs a VE with a CWQ, while J takes
    /// a TD instead. WT and NT return types nested in NHQ, and NT's result is what MUQ.T consumes.
    /// </summary>
    internal interface PIQ
    {
        void M(SNQ S);
        void P(QUQ S);
        bool R();
        void D(QUQ S);
        bool L();
        void J(TD S, double T);
        void V(VE S, double T);
        void ST(VE S, double T);
        void TT(VE S, double T);
        void QT(VE S, double T);
        void ZT(VE S, double T);
        void GT(VE S, double T);
        void IT(VE S, CWQ T);
        void UT(VE S, double T, double Q);
        void HT(VE S);
        NHQ.HHQ WT(NHQ S, object T);
        NHQ.WHQ NT(NHQ S, object T);
    }
    public interface PIT
    {
        int K
        {
            get;
            set;
        }
    }
    /// <summary>
    /// POT and PPT have identical member names and values but are distinct types, so converting
    /// between them needs an explicit cast.
    /// </summary>
    public enum POT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
    }
    public enum PPT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
    }
    /// <summary>
    /// QAQ and UAQ both extend UB. QAQ adds NT, which takes a TD array, and UAQ adds OT, which
    /// returns the IAQ that XCQ takes in arrays.
    /// </summary>
    internal interface QAQ : UB
    {
        void NT(TD[] S);
    }
    internal interface QBQ
    {
        void NT(ZPQ S);
        [System.Runtime.CompilerServices.SpecialName]
        OD K();
    }
    /// <summary>
    /// Z (2) is declared after Q (3), so QOT.Z &lt; QOT.Q holds.
    /// </summary>
    public enum QOT : sbyte
    {
        S = 0,
        T = 1,
        Q = 3,
        Z = 2,
    }
    public interface QTT
    {
        void GT(TWT S, BIT T, CIT Q, KIT Z);
        void IT(TWT S, BIT T, CIT Q, KIT Z);
    }
    public enum QWZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    public enum RCZ : sbyte
    {
        S = 0,
        T = 1,
    }
    /// <summary>
    /// U, H, W and O each take one of QUQ, MUQ, HD and XUQ, and K takes nothing.
    /// </summary>
    internal interface RIQ
    {
        void U(QUQ S);
        void H(MUQ S);
        void W(HD S);
        void O(XUQ S);
        void K();
    }
    public enum RMT : sbyte
    {
        S = 0,
        T = 1,
    }
    public interface RPT
    {
        object Q
        {
            get;
        }
    }
    /// <summary>
    /// Graph is written with its full namespace because this file imports only System and
    /// System.Collections. M returns a non-generic IComparer from a Graph, a UD array and an int
    /// array.
    /// </summary>
    internal interface RTQ
    {
        bool K(zaldaNia.jalsaTro.Algorithms.Graph S, VE T, VE Q);
        void F(zaldaNia.jalsaTro.Algorithms.Graph S, int[] T, int[] Q);
        System.Collections.IComparer M(zaldaNia.jalsaTro.Algorithms.Graph S, UD[] T, int[] Q);
        void P(zaldaNia.jalsaTro.Algorithms.Graph S, CIT T, bool Q);
        void R(zaldaNia.jalsaTro.Algorithms.Graph S, CIT T, bool Q);
        void D(zaldaNia.jalsaTro.Algorithms.Graph S, BIT T, CIT Q);
        void L();
    }
    internal interface SNQ
    {
        void G();
    }
    public enum SOT : sbyte
    {
        S = 1,
        T = 2,
        Q = 3,
        Z = 4,
        G = 5,
    }
    /// <summary>
    /// W and F are read-only. K and P both take a VE and an int, and D returns an int for a VE.
    /// </summary>
    public interface SOZ
    {
        bool W
        {
            get;
        }
        bool O(VE S);
        void K(VE S, int T);
        VE F
        {
            get;
        }
        VE M();
        void P(VE S, int T);
        void R();
        int D(VE S);
        void L();
    }
    /// <summary>
    /// The first four members each turn an object into an input that UNT and GNT take: a TNT, an
    /// EWT, or an array of VWT or KNT. YZ takes nothing.
    /// </summary>
    public interface SWT
    {
        TNT FZ(object S);
        EWT CZ(object S);
        VWT[] BZ(object S);
        KNT[] MZ(object S);
        HM YZ();
    }
    internal interface TCQ
    {
        void Z(GCQ S);
    }
    /// <summary>
    /// S takes a TNT and four doubles and returns an AB, the same type MDT.W produces.
    /// </summary>
    public interface TKT
    {
        AB S(TNT S, double T, double Q, double Z, double G);
    }
    /// <summary>
    /// TNT has four read-only doubles, and W and O each take two doubles. GNT methods take two TNT
    /// values and UNT methods take one.
    /// </summary>
    public interface TNT
    {
        double G
        {
            get;
        }
        double I
        {
            get;
        }
        double U
        {
            get;
        }
        double H
        {
            get;
        }
        void W(double S, double T);
        void O(double S, double T);
    }
    [System.Flags]
    public enum TOT : sbyte
    {
        S = 1,
        T = 2,
        Q = 4,
        Z = 7,
        G = 8,
        I = 16,
        U = 32,
        H = 56,
        W = 0,
    }
    /// <summary>
    /// F through V each take one double and return nothing. UT through NT, GT and IT return
    /// doubles, and OT and KT take two doubles and return an AB.
    /// </summary>
    internal interface TSQ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void F(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void M(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void P(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void R(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void D(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void L(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void J(double S);
        [System.Runtime.CompilerServices.SpecialName]
        void V(double S);
        int ST();
        void TT(TD S);
        void QT(TD S);
        [System.Runtime.CompilerServices.SpecialName]
        OD ZT();
        double GT();
        double IT();
        [System.Runtime.CompilerServices.SpecialName]
        double UT();
        [System.Runtime.CompilerServices.SpecialName]
        double HT();
        [System.Runtime.CompilerServices.SpecialName]
        double WT();
        [System.Runtime.CompilerServices.SpecialName]
        double NT();
        AB OT(double S, double T);
        AB KT(double S, double T);
        double FT(double S, double T);
        double CT(double S, double T);
    }
    internal interface TTZ
    {
        void D(LM S, TX T, sbyte Q);
    }
    public enum TWZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    internal interface UAQ : UB
    {
        [System.Runtime.CompilerServices.SpecialName]
        IAQ OT();
    }
    /// <summary>
    /// D maps a VE to a KHQ and L maps a TD to an OHQ. The remaining members take no arguments, and
    /// NT returns a TWT.
    /// </summary>
    internal interface UHQ
    {
        KHQ D(VE S);
        OHQ L(TD S);
        int J();
        [System.Runtime.CompilerServices.SpecialName]
        double V();
        [System.Runtime.CompilerServices.SpecialName]
        double ST();
        [System.Runtime.CompilerServices.SpecialName]
        double TT();
        [System.Runtime.CompilerServices.SpecialName]
        double QT();
        [System.Runtime.CompilerServices.SpecialName]
        double ZT();
        [System.Runtime.CompilerServices.SpecialName]
        double GT();
        [System.Runtime.CompilerServices.SpecialName]
        double IT();
        [System.Runtime.CompilerServices.SpecialName]
        double UT();
        [System.Runtime.CompilerServices.SpecialName]
        CWQ HT();
        [System.Runtime.CompilerServices.SpecialName]
        int WT();
        [System.Runtime.CompilerServices.SpecialName]
        TWT NT();
    }
    /// <summary>
    /// UNT takes one TNT where GNT takes an EWT and two TNT values; O turns a VWT into a UD.
    /// </summary>
    public interface UNT
    {
        object H
        {
            get;
        }
        EB W(DB S, TNT T, object Q);
        UD O(VWT S, TNT T);
        object K(EB S, TNT T);
    }
    /// <summary>
    /// S is 0, the empty set, so HasFlag(UOT.S) is true for any value, and G|Z|Q|T is 15.
    /// </summary>
    [System.Flags]
    public enum UOT : int
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 4,
        G = 8,
    }
    public interface UOZ
    {
        void Z(VE S, object T);
        void G(VE S, object T);
        VE I();
        VE U
        {
            get;
        }
        void H();
        bool W(VE S);
        object O(VE S);
        bool K
        {
            get;
        }
        int F();
    }
    internal interface UQQ
    {
        BIT S(VE S);
    }
    public interface UQT
    {
        void Z(TWT S, BIT T, CIT Q, KIT Z);
    }
    public interface UTT
    {
        void PQ(TWT S, BIT T, CIT Q, KIT Z);
    }
    public enum VCZ : int
    {
        S = 0,
        T = 1,
    }
    /// <summary>
    /// S through L are the seventeen single bits from 1 to 65536. J is 33 (S|I), ST is 57
    /// (1+8+16+32) and TT is 198 (2+4+64+128). QT is 255, covering S through H, and V is 130816,
    /// covering W through L, so QT|V is 131071, every bit.
    /// </summary>
    [System.Flags]
    public enum VNT : int
    {
        S = 1,
        T = 2,
        Q = 4,
        Z = 8,
        G = 16,
        I = 32,
        U = 64,
        H = 128,
        W = 256,
        O = 512,
        K = 1024,
        F = 2048,
        M = 4096,
        P = 8192,
        R = 16384,
        D = 32768,
        L = 65536,
        J = 33,
        V = 130816,
        ST = 57,
        TT = 198,
        QT = 255,
    }
    public interface VWT : JWT
    {
        UNT H
        {
            get;
        }
    }
    internal interface WBQ
    {
        void MT(BBQ S);
        [System.Runtime.CompilerServices.SpecialName]
        OD YT();
    }
    internal interface WDT
    {
        VE Z();
        bool G();
        void I();
        void U(VE S, int T);
        void H(VE S, int T);
    }
    /// <summary>
    /// WET extends both the non-generic ICollection and ICollection&lt;object&gt;, and it
    /// redeclares Clear, Contains, Remove and Count. A single public member in an implementing
    /// class satisfies every matching slot, while calls through a WET reference bind to these
    /// declarations. LT has an object[] form and a form that takes and returns an Array.
    /// </summary>
    public interface WET : System.Collections.ICollection, System.Collections.Generic.ICollection<object>
    {
        bool F(object S);
        bool M(WET S);
        void Clear();
        bool Contains(object o);
        bool ET(WET S);
        bool J
        {
            get;
        }
        HP RT();
        bool Remove(object o);
        bool BT(WET S);
        bool MT(WET S);
        int Count
        {
            get;
        }
        object[] LT();
        System.Array LT(System.Array S);
    }
    /// <summary>
    /// The five methods share one shape, taking an object and returning an object.
    /// </summary>
    public interface WIT
    {
        object S(object S);
        object T(object S);
        object Q(object S);
        object Z(object S);
        object G(object S);
    }
    /// <summary>
    /// H tests a Graph and W tests a ZPQ, and both return bool.
    /// </summary>
    internal interface WLQ
    {
        bool H(zaldaNia.jalsaTro.Algorithms.Graph S);
        bool W(ZPQ S);
    }
    public enum WMZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
    }
    public enum WOT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 4,
        G = 8,
    }
    /// <summary>
    /// ZT takes ten arguments in a fixed order, four of them MD and two GET, so swapping same-typed
    /// arguments still compiles.
    /// </summary>
    internal interface WPQ
    {
        int ZT(zaldaNia.jalsaTro.Algorithms.Graph S, VE T, VE Q, MD Z, MD G, int I, GET U, GET H, MD W, MD O);
    }
    internal interface WUQ
    {
        bool I(QUQ S);
        double U(QUQ S);
    }
    internal interface XCQ
    {
        void ST(TD S, TD[] T);
        void TT(TD[] S, TD T);
        void QT(TD S, IAQ[] T, IAQ[] Q);
        void ZT(TD S, IAQ[] T, IAQ[] Q);
    }
    public enum XCZ : sbyte
    {
        S = 1,
        T = 2,
        Q = 3,
        Z = 4,
        G = 5,
        I = 0,
    }
    /// <summary>
    /// XHT extends KL and also holds a KL in HK, so an XHT can refer to another KL, including
    /// another XHT or itself.
    /// </summary>
    public interface XHT : KL
    {
        KL HK
        {
            get;
            set;
        }
    }
    public interface XIT
    {
        object Q
        {
            get;
        }
        void Z();
        PIT G(object S, object T);
        PIT G(object S, object T, int Q);
        PIT G(object S, object T, int Q, int Z);
        PIT I(object S, object T);
        PIT I(object S, object T, int Q);
        PIT I(object S, object T, int Q, int Z);
        PIT U(object S, object T);
        PIT H(object S);
        PIT W(object S);
        void O(object S);
    }
    public enum XOT : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    public interface XPT
    {
        object I
        {
            get;
        }
        BPT U
        {
            get;
        }
        TD H
        {
            get;
        }
    }
    public interface XQT
    {
        object G
        {
            get;
        }
        void I();
        void U(object S, object T);
        void H(object S, object T);
        void W(object S);
        void O(object S);
    }
    /// <summary>
    /// M takes a KHQ and a QUQ and returns a double; RIQ.O accepts an XUQ.
    /// </summary>
    internal interface XUQ
    {
        double M(KHQ S, QUQ T);
    }
    public enum YCZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
        Z = 3,
        G = 4,
        I = 5,
        U = 6,
        H = 7,
    }
    public interface YIT
    {
        int Q
        {
            get;
            set;
        }
        bool Z();
    }
    public enum YOT : sbyte
    {
        S = 0,
        T = 1,
    }
    [System.Flags]
    public enum YPT : sbyte
    {
        S = 1,
        T = 2,
        Q = 4,
    }
    public enum YQT : int
    {
        S = 0,
        T = 1,
    }
    internal interface YWQ
    {
        void T(XWQ.PWQ S);
    }
    /// <summary>
    /// The enum is int-backed and starts at 1, so default(ZOT) is unnamed.
    /// </summary>
    public enum ZOT : int
    {
        S = 1,
        T = 2,
        Q = 3,
        Z = 4,
    }
    /// <summary>
    /// ZUZ redeclares Equals and GetHashCode with the signatures object already has. Every class
    /// inherits public versions of both, so an implementer satisfies them even without overriding.
    /// </summary>
    public interface ZUZ
    {
        bool Equals(object o);
        object U
        {
            get;
        }
        object H
        {
            get;
        }
        int GetHashCode();
        object W(object S);
    }
    public enum ZWZ : sbyte
    {
        S = 0,
        T = 1,
        Q = 2,
    }
    internal interface ZYQ
    {
        void G(SPQ S, SYQ T, SYQ Q);
    }
}
