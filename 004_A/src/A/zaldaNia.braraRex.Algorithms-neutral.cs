/*
 * Declares shared contracts and constant sets for namespace A: interfaces for other types to
 * implement, enums with explicit values, and two static classes of constants. None of these
 * declarations holds logic or state. Callers pass enum values through the interface methods,
 * combining flag enums with | and testing them with &. Every member value is written out, so
 * reordering members changes no value. Several interface methods carry SpecialName, which sets the
 * specialname metadata flag on them.
 */
namespace A
{
    public interface AFZ
    {
        void VZ(LCZ L, OFZ Z, SFZ W);
        void GZ(LCZ L, OFZ Z, SFZ W, QZZ I);
    }
    /// <summary>
    /// Has no access modifier, so it is internal and only code in the same assembly can implement
    /// or call it. The same holds for every interface here declared without public.
    /// </summary>
    interface AKE
    {
        [System.Runtime.CompilerServices.SpecialName]
        void WZ(DBE L);
        void IZ();
        [System.Runtime.CompilerServices.SpecialName]
        int FZ();
    }
    /// <summary>
    /// Stored as sbyte, so any added value must lie between -128 and 127; default(AQZ) is 0, which
    /// is L.
    /// </summary>
    public enum AQZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
    }
    public interface ATZ
    {
        void L(DTZ L);
    }
    public enum BEZ
    {
        L = 0,
        Z = 1,
    }
    public interface BFZ
    {
        int W { get; set; }
        bool I();
    }
    public interface BGW
    {
        VQ K(LCZ L, MH Z, LN W);
    }
    public enum BPZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
    }
    /// <summary>
    /// Each member is one bit (1, 2 and 4), so all three together are 7. No member is 0, so
    /// default(CPZ), which has no bits set, matches no name.
    /// </summary>
    [System.Flags]
    public enum CPZ : sbyte
    {
        L = (1 << 0),
        Z = (1 << 1),
        W = (1 << 2),
    }
    public enum CQW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
    }
    interface DCE
    {
        void F();
    }
    public interface DGZ
    {
        LYZ KW(object L);
        ACZ OW(object L);
        MCZ[] SW(object L);
        PYZ[] QW(object L);
        GQ BW();
    }
    interface EBE
    {
        void F(DBE L, DQE Z, DQE W);
    }
    public enum ECW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    /// <summary>
    /// Numbering starts at 1, so default(EPZ), as held by an uninitialised field or array element,
    /// is 0 and matches no member; a switch on EPZ has to allow for it.
    /// </summary>
    public enum EPZ
    {
        L = 1,
        Z = 2,
        W = 3,
        I = 4,
    }
    /// <summary>
    /// L has only a setter, so code that holds a value as EXW can assign L but cannot read it back.
    /// </summary>
    public interface EXW
    {
        int L { set; }
    }
    /// <summary>
    /// These are const fields, so their values are copied into each caller at compile time;
    /// changing one means rebuilding the code that reads it.
    /// </summary>
    static class EZW
    {
        public const sbyte L = 0;
        public const sbyte Z = 1;
        public const sbyte W = 2;
    }
    /// <summary>
    /// Z is 2 and W is 1, so comparisons and sorts on FCW put W before Z despite the declaration
    /// order.
    /// </summary>
    public enum FCW : sbyte
    {
        L = 0,
        Z = 2,
        W = 1,
    }
    interface FGE
    {
        PGE H(MH L);
        YGE J(ZA L);
        int M();
        [System.Runtime.CompilerServices.SpecialName]
        double D();
        [System.Runtime.CompilerServices.SpecialName]
        double LZ();
        [System.Runtime.CompilerServices.SpecialName]
        double ZZ();
        [System.Runtime.CompilerServices.SpecialName]
        double EZ();
        [System.Runtime.CompilerServices.SpecialName]
        double WZ();
        [System.Runtime.CompilerServices.SpecialName]
        double IZ();
        [System.Runtime.CompilerServices.SpecialName]
        double FZ();
        [System.Runtime.CompilerServices.SpecialName]
        double VZ();
        [System.Runtime.CompilerServices.SpecialName]
        KCE GZ();
        [System.Runtime.CompilerServices.SpecialName]
        int CZ();
        [System.Runtime.CompilerServices.SpecialName]
        LCZ YZ();
    }
    /// <summary>
    /// L is 0, the empty set, so HasFlag(FPZ.L) returns true for every value; test for L with ==
    /// instead.
    /// </summary>
    [System.Flags]
    public enum FPZ
    {
        L = 0,
        Z = (1 << 0),
        W = (1 << 1),
        I = (1 << 2),
        F = (1 << 3),
    }
    interface FVW : IFW
    {
        System.Collections.IComparer LZ();
        object ZZ();
        object EZ();
    }
    public interface FYZ
    {
        object P { get; }
        HS K(AS L, LYZ Z, object W);
        FA O(MCZ L, LYZ Z);
        object S(HS L, LYZ Z);
    }
    public interface GKW : QIW
    {
        System.Collections.IComparer PZ();
    }
    /// <summary>
    /// The values 0, 1, 2, 4 and 8 can be combined with |, but without [Flags] ToString on Z | W
    /// (3) prints "3" rather than member names.
    /// </summary>
    public enum GPZ : sbyte
    {
        L = 0,
        Z = 1,
        W = (1 << 1),
        I = (1 << 2),
        F = (1 << 3),
    }
    interface GTE
    {
        int WZ(zaldaNia.jalsaTro.Algorithms.Graph L, MH Z, MH W, SA I, SA F, int V, WHZ G, WHZ P, SA K, SA O);
    }
    interface HJE
    {
        VA F(VA L, MJE[] Z);
    }
    public enum HQZ : sbyte
    {
        L = 0,
        Z = (1 << 1),
        W = (1 << 2),
    }
    /// <summary>
    /// The constants form groups that restart at 0: L to F are 0 to 4, V to O are 0 to 4, S to T
    /// are 0 to 2, U to R are 0 to 1, and H to D are int 0 to 3. L, V, S, U and H are all 0, so a
    /// stored value cannot show which group it came from.
    /// </summary>
    static class HTE
    {
        public const short L = 0;
        public const short Z = 1;
        public const short W = 2;
        public const short I = 3;
        public const short F = 4;
        public const short V = 0;
        public const short G = 1;
        public const short P = 2;
        public const short K = 3;
        public const short O = 4;
        public const short S = 0;
        public const short Q = 1;
        public const short T = 2;
        public const short U = 0;
        public const short R = 1;
        public const int H = 0;
        public const int J = 1;
        public const int M = 2;
        public const int D = 3;
    }
    public enum ICW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    /// <summary>
    /// L is -1, which sbyte allows; default(IPZ) is 0, which is Z, not L.
    /// </summary>
    public enum IPZ : sbyte
    {
        L = -1,
        Z = 0,
        W = 1,
        I = 2,
    }
    public interface IXW
    {
        void Z(VA L);
        void W();
    }
    public interface JLZ
    {
        void S(LCZ L, MH Z);
    }
    /// <summary>
    /// The nine single bits run from 1 to 256, beyond sbyte, so the type is int. O = 16 | 2 = 18; S
    /// is an alias of P (128); Q = 1 | 2 | 4 | 8 | 16 | 32 = 63; T = 256 | 128 | 64 = 448. Q and T
    /// share no bits and together give 511, every defined bit.
    /// </summary>
    [System.Flags]
    public enum JYZ
    {
        L = (1 << 0),
        Z = (1 << 1),
        W = (1 << 2),
        I = (1 << 3),
        F = (1 << 4),
        V = (1 << 5),
        G = (1 << 6),
        P = (1 << 7),
        K = (1 << 8),
        O = F | Z,
        S = P,
        Q = L | Z | W | I | F | V,
        T = K | P | G,
    }
    /// <summary>
    /// P, K and O each take and return a KAZ, and Q returns one, so results can feed straight into
    /// further calls.
    /// </summary>
    interface KAZ
    {
        KAZ P(KAZ L);
        KAZ K(KAZ L);
        KAZ O(KAZ L);
        int S();
        KAZ Q();
        int T(object L);
        double U();
    }
    interface KDZ
    {
        void L(LCZ L, EH Z, EH W);
        MH Z(LCZ L, ZA Z, EH W, EH I);
        void W(LCZ L, EH Z, EH W);
    }
    public enum KEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
    }
    public interface KFZ
    {
        void L(LCZ L, OFZ Z);
        void Z(LCZ L, OFZ Z, ZA W);
        void W(LCZ L, OFZ Z);
    }
    interface KJZ
    {
        [System.Runtime.CompilerServices.SpecialName]
        bool L();
    }
    interface KOE
    {
        [System.Runtime.CompilerServices.SpecialName]
        object V();
    }
    /// <summary>
    /// Has the same values and composites as JYZ, member for member, but is a distinct type, so
    /// moving a value between them needs a cast, which keeps the bits.
    /// </summary>
    [System.Flags]
    public enum KPZ
    {
        L = (1 << 0),
        Z = (1 << 1),
        W = (1 << 2),
        I = (1 << 3),
        F = (1 << 4),
        V = (1 << 5),
        G = (1 << 6),
        P = (1 << 7),
        K = (1 << 8),
        O = F | Z,
        S = P,
        Q = L | Z | W | I | F | V,
        T = K | P | G,
    }
    public interface LPW
    {
        bool K { get; }
        bool O(MH L);
        void S(MH L, int Z);
        MH Q { get; }
        MH T();
        void U(MH L, int Z);
        void R();
        int H(MH L);
        void J();
    }
    /// <summary>
    /// I = 1 | 2 | 4 = 7 and P = 8 | 16 | 32 = 56 split the six defined bits, and K is 0, the empty
    /// set. Under sbyte only 1 &lt;&lt; 6 can still be added; 1 &lt;&lt; 7 is 128 and does not fit.
    /// </summary>
    [System.Flags]
    public enum LPZ : sbyte
    {
        L = (1 << 0),
        Z = (1 << 1),
        W = (1 << 2),
        I = L | Z | W,
        F = (1 << 3),
        V = (1 << 4),
        G = (1 << 5),
        P = F | V | G,
        K = 0,
    }
    public interface LYZ
    {
        double F { get; }
        double V { get; }
        double G { get; }
        double P { get; }
        void K(double L, double Z);
        void O(double L, double Z);
    }
    public interface MKW
    {
        void O(OA L, OA Z, OA W);
        void S();
    }
    /// <summary>
    /// Has seventeen single bits from 1 to 65536. M = 32 | 1 = 33. D covers bits 8 to 16, which is
    /// 131072 minus 256 = 130816. LZ = 1 | 8 | 16 | 32 = 57 and ZZ = 2 | 4 | 64 | 128 = 198 share
    /// no bit and together make EZ, 255. EZ | D is 131071.
    /// </summary>
    [System.Flags]
    public enum MYZ
    {
        L = (1 << 0),
        Z = (1 << 1),
        W = (1 << 2),
        I = (1 << 3),
        F = (1 << 4),
        V = (1 << 5),
        G = (1 << 6),
        P = (1 << 7),
        K = (1 << 8),
        O = (1 << 9),
        S = (1 << 10),
        Q = (1 << 11),
        T = (1 << 12),
        U = (1 << 13),
        R = (1 << 14),
        H = (1 << 15),
        J = (1 << 16),
        M = V | L,
        D = K | O | S | Q | T | U | R | H | J,
        LZ = L | I | F | V,
        ZZ = Z | W | G | P,
        EZ = L | Z | W | I | F | V | G | P,
    }
    public enum NOW
    {
        L = 0,
        Z = 1,
    }
    public enum NQW
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
    }
    /// <summary>
    /// Under [Flags], members 1 to 13 are consecutive numbers, not single bits, so an OR can equal
    /// another member: Z | W = 1 | 2 = 3, the value of I. R (31) sets the five low bits, while H
    /// (32) and J (64) are single bits.
    /// </summary>
    [System.Flags]
    public enum NYZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
        V = 5,
        G = 6,
        P = 7,
        K = 8,
        O = 9,
        S = 10,
        Q = 11,
        T = 12,
        U = 13,
        R = 31,
        H = 32,
        J = 64,
    }
    public enum OEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
        V = 5,
        G = 6,
        P = 7,
        K = 8,
        O = 9,
        S = 10,
        Q = 11,
        T = 12,
        U = 13,
        R = 14,
        H = 15,
    }
    interface OJZ
    {
        [System.Runtime.CompilerServices.SpecialName]
        void L(bool L);
    }
    public enum OOW : sbyte
    {
        L = 0,
        Z = 1,
    }
    public enum OPZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    public enum PEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
        F = 4,
        V = 5,
        G = 6,
        P = 7,
    }
    public interface PFZ
    {
        PEZ LZ { get; }
        MH Q { get; }
        ZA S { get; }
        MKZ U { get; }
        GHZ R { get; }
        MKZ J { get; }
        GHZ M { get; }
        object H { get; }
        object D { get; }
        object T { get; }
        bool ZZ { get; }
        bool EZ { get; }
        CEZ O { get; }
        bool WZ { get; set; }
    }
    /// <summary>
    /// Every member carries SpecialName. ZZ returns another PGE, so one implementation can lead to
    /// the next.
    /// </summary>
    interface PGE
    {
        [System.Runtime.CompilerServices.SpecialName]
        KCE FZ();
        [System.Runtime.CompilerServices.SpecialName]
        double VZ();
        [System.Runtime.CompilerServices.SpecialName]
        double GZ();
        [System.Runtime.CompilerServices.SpecialName]
        double CZ();
        [System.Runtime.CompilerServices.SpecialName]
        double YZ();
        [System.Runtime.CompilerServices.SpecialName]
        double PZ();
        [System.Runtime.CompilerServices.SpecialName]
        double XZ();
        [System.Runtime.CompilerServices.SpecialName]
        KCE KZ();
        [System.Runtime.CompilerServices.SpecialName]
        double SZ();
        [System.Runtime.CompilerServices.SpecialName]
        double QZ();
        [System.Runtime.CompilerServices.SpecialName]
        double BZ();
        [System.Runtime.CompilerServices.SpecialName]
        double TZ();
        [System.Runtime.CompilerServices.SpecialName]
        double RZ();
        [System.Runtime.CompilerServices.SpecialName]
        MH OZ();
        [System.Runtime.CompilerServices.SpecialName]
        bool EZ();
        [System.Runtime.CompilerServices.SpecialName]
        PGE ZZ();
        [System.Runtime.CompilerServices.SpecialName]
        double UZ();
        [System.Runtime.CompilerServices.SpecialName]
        double AZ();
        [System.Runtime.CompilerServices.SpecialName]
        bool D();
        [System.Runtime.CompilerServices.SpecialName]
        bool LZ();
        [System.Runtime.CompilerServices.SpecialName]
        bool WZ();
        [System.Runtime.CompilerServices.SpecialName]
        bool IZ();
    }
    /// <summary>
    /// Values are 0, 3 and 4, so casting 1 or 2 gives a value that Enum.IsDefined rejects.
    /// </summary>
    public enum PGW : sbyte
    {
        L = 0,
        Z = 3,
        W = 4,
    }
    /// <summary>
    /// The two bits 1 and 2 combine only to 3; with no zero member, default(PPZ) has no name. XPZ
    /// and YPZ hold the same values but are separate types.
    /// </summary>
    [System.Flags]
    public enum PPZ : sbyte
    {
        L = 1,
        Z = 2,
    }
    public interface PYZ : JCZ
    {
        WYZ P { get; }
        EOZ O { get; }
    }
    interface QCE
    {
        void Z(TCE.BCE L);
    }
    public enum QEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    /// <summary>
    /// G is overloaded, once with an MH argument and once with none; P is the only settable member.
    /// </summary>
    public interface QFZ
    {
        void K(MH L);
        void R(ZA L);
        FA U { get; }
        void G(MH L);
        void G();
        LN S { get; }
        void T(FA L);
        KEZ Q { get; }
        int O { get; }
        ZJ P { get; set; }
    }
    public interface QIW
    {
        void YZ(MH L, OA Z);
        FSW.ISW FZ(XA L, XA Z, LCZ W, MH I, JOW F);
        MKW VZ(FSW L, LCZ Z, MH W);
    }
    public enum QPZ : sbyte
    {
        L = 0,
        Z = 1,
    }
    public enum RQZ : sbyte
    {
        L = 0,
        Z = 1,
    }
    public enum SEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
    }
    public interface SFZ
    {
        int P();
        QFZ F(int L);
        QFZ V(KEZ L, int Z);
        void G(int L);
        SFZ I();
    }
    public enum SOW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    public enum SPZ : sbyte
    {
        L = 0,
        Z = 1,
    }
    interface SSE
    {
        ZA Z(ZA L);
    }
    interface SVE
    {
        void Z(CGE.GGE L, ZVE Z, OCE W);
    }
    public interface TGZ : PJ
    {
        PJ PX { get; set; }
    }
    public enum TPZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    interface TVE
    {
        double T(PGE L, ZVE Z);
    }
    public interface UEZ
    {
        object F { get; }
        void V();
        void G(object L, object Z);
        void P(object L, object Z);
        void K(object L);
        void O(object L);
    }
    interface UFE
    {
        void G(ZVE L);
        void P(SVE L);
        void K(VA L);
        void O(TVE L);
        void S();
    }
    public interface VEZ
    {
        void I(LCZ L, SFZ Z, OFZ W, XFZ I);
    }
    [System.Flags]
    public enum VPZ
    {
        L = 0x1,
        Z = 0x4,
        W = 0x8,
        I = 0x2,
        F = 0x10,
        V = 0x20,
        G = 0x40,
        P = 0x80,
        K = L | I | W | Z | F | V | G | P,
    }
    interface VVW : VFW
    {
        System.Collections.IComparer EW();
        object WW();
        object IW();
    }
    public interface VZZ
    {
        void TE(LCZ L, SFZ Z, OFZ W, XFZ I);
    }
    public enum WCW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    /// <summary>
    /// Values are scattered, and F is -1; default(WPZ) is 0, which is Z, not the first-declared L.
    /// </summary>
    public enum WPZ : sbyte
    {
        L = 2,
        Z = 0,
        W = 3,
        I = 1,
        F = -1,
    }
    /// <summary>
    /// Equals and GetHashCode restate object's members, so every class already satisfies them by
    /// inheritance. Overriding one means overriding the other, so that equal objects give equal
    /// hash codes for dictionaries and hash sets.
    /// </summary>
    public interface WVW
    {
        bool Equals(object o);
        object G { get; }
        object P { get; }
        int GetHashCode();
        object K(object L);
    }
    public interface WXZ
    {
        double EZ(GYZ L);
    }
    interface XEE
    {
        LLE I(int L);
        LLE F(int L);
        LLE V(int L);
        double G(int L);
        double P(int L);
        double K(int L);
        int O(int L);
        [System.Runtime.CompilerServices.SpecialName]
        YA S();
        void Q(ZA L);
        IH T();
    }
    /// <summary>
    /// Values jump from 1 to 4, leaving 2 and 3 unnamed; L is -1 and default(XEZ) is Z.
    /// </summary>
    public enum XEZ : sbyte
    {
        L = -1,
        Z = 0,
        W = 1,
        I = 4,
        F = 5,
        V = 6,
    }
    interface XMZ
    {
        void WZ(ZVE L, CGE Z);
    }
    [System.Flags]
    public enum XPZ : sbyte
    {
        L = 1,
        Z = 2,
    }
    public enum XQW : sbyte
    {
        L = 0,
        Z = 2,
        W = 1,
        I = 3,
        F = 5,
        V = -1,
    }
    public enum YEZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 18,
        I = 34,
        F = 66,
        V = 19,
        G = 35,
        P = 67,
    }
    public interface YFZ
    {
        MH J { get; }
        WS LZ(int L);
        WS ZZ(int L, LYZ Z);
        IH M { get; }
        int D();
        OEZ EZ { get; }
        object H { get; }
        MH S { get; }
        ZA O { get; }
        int Q { get; }
        int U { get; }
        MH T { get; }
        SFZ R { get; }
        GFZ.PWZ G { get; }
        MFZ K { get; }
        DVZ P { get; }
    }
    public enum YOW : sbyte
    {
        L = 0x1,
        Z = 0x4,
        W = 0x3,
        I = 0x2,
    }
    [System.Flags]
    public enum YPZ : sbyte
    {
        L = 1,
        Z = 2,
    }
    public enum YQW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
        I = 3,
    }
    interface YTE
    {
        [System.Runtime.CompilerServices.SpecialName]
        void G(DBE L);
        [System.Runtime.CompilerServices.SpecialName]
        bool P();
        [System.Runtime.CompilerServices.SpecialName]
        double K();
        [System.Runtime.CompilerServices.SpecialName]
        int O();
        bool S();
        void Q();
        bool T(MH L);
        bool U(MH L);
        int R(MH L);
        int H(MH L);
        int J(MH L);
        int M(MH L);
    }
    public enum ZCW : sbyte
    {
        L = 0,
        Z = 1,
        W = 2,
    }
    public enum ZPZ : sbyte
    {
        L = 0,
        Z = 1,
        W = 3,
        I = 2,
    }
}
