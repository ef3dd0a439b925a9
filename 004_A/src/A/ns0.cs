/*
 * Declares shared contracts for the namespace: interfaces that other types implement and call,
 * plus small enums and static constant holders. None of it holds state or runs logic. What
 * behaviour it has comes from language rules: which enum member is the zero default, how composite
 * flag values break into bits, and how members redeclared in derived interfaces resolve. Several
 * interfaces repeat one another's signatures, for example QXX and YXX, or MFW and ZFW, so one
 * implementing type can satisfy a pair with the same methods.
 */
using System;
namespace A {
/// <summary>
/// Inherits both the non-generic IList and IList&lt;object&gt;. Without the redeclarations below,
/// their Count, Contains, IndexOf, Remove and Clear would be ambiguous when called through a DRX
/// reference; redeclaring them gives callers one member to bind to. In an implementing class,
/// public IndexOf, Contains, Clear and Count each satisfy every copy at once. A bool
/// Remove(object), however, cannot implement IList.Remove, which returns void, so that one needs an
/// explicit implementation.
/// </summary>
public interface DRX : BXY, System.Collections.IList, System.Collections.Generic.IList<object> {
bool I(object R);
bool Q(BXY R);
void I(int R, object W);
bool Q(int R, BXY W);
object UY(int R);
int IndexOf(object o);
int XY(object R);
BRX DX();
BRX DX(int R);
bool Remove(object o);
bool TX(BXY R);
object WY(int R);
object YY(int R, object W);
DRX SY(int R, int W);
void Clear();
bool Contains(object o);
int Count { get; }
}
public interface DZW : YNW {
System.Collections.IComparer LX();
}
/// <summary>
/// The sbyte backing limits members to the range -128 to 127 and stores each value in one byte.
/// </summary>
public enum EBW : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
/// <summary>
/// No member is 0, so default(EMW), as in an unset field or array element, holds a value with no
/// name. The numeric order R, S, U, W also differs from the declaration order.
/// </summary>
public enum EMW : sbyte {
R = 1,
W = 4,
U = 3,
S = 2
}
public interface ENX {
object R(object R);
object W(object R);
object U(object R);
object S(object R);
object H(object R);
}
/// <summary>
/// Single-bit members combine with |, and all three together make 7. The empty value 0 has no name.
/// </summary>
[System.Flags]
public enum EQX : sbyte {
R = 1,
W = 2,
U = 4
}
internal enum EYW : short {
R = 0,
W = 1
}
public enum FDW : int {
R = 0,
W = 1
}
public interface FIX : NIX {
MIX L { get; }
}
[System.Flags]
public enum FQX : int {
R = 0x1,
W = 0x2,
U = 0x4,
S = 0x8,
H = 0x10,
O = 0x20,
G = 0x40,
L = 0x80,
F = 0x100,
P = 0x200,
T = 0x400,
I = 0x800,
Q = 0x1000,
K = 0x2000,
Z = 0x4000,
M = 0x8000,
D = 0x10000,
/// <summary>
/// V is R|O, that is 0x1|0x20.
/// </summary>
V = 0x21,
/// <summary>
/// J covers every single bit from F (0x100) through D (0x10000): nine bits that sum to 0x1ff00.
/// </summary>
J = 0x1ff00,
/// <summary>
/// RX is R|S|H|O (0x1+0x8+0x10+0x20), while XX at 0xc6 is W|U|G|L. The two share no bits and
/// together make YX.
/// </summary>
RX = 0x39,
XX = 0xc6,
/// <summary>
/// YX is the eight lowest bits, R through L. It overlaps no bit of J, so YX|J is 0x1ffff and covers
/// every single-bit member.
/// </summary>
YX = 0xff
}
public enum FSX : sbyte {
R = 0,
W = 1,
U = 2
}
public interface FUX {
void GT(TTX R, YFX W, XFX U);
}
public interface GCX {
void R(PCX R);
}
public enum GDW : int {
R = 0,
W = 1,
U = 2,
S = 3
}
public enum GEX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
public interface GFX {
void HX(TTX R, XFX W, YFX U);
void OX(TTX R, XFX W, YFX U, WGX S);
}
public interface GIX {
int S();
AB H(int R);
void O(int R, double W, double U);
void G(double R, double W);
void L();
AB F { get; set; }
AB P { get; set; }
}
internal interface GMY {
void WX(PVY R);
void UX();
int SX();
}
public enum GSX : sbyte {
R = 0,
W = 1
}
internal interface GUW {
DRX H(DRX R, NUW[] W);
}
public interface GUX {
int XT(TTX R, QXX W, VRX U);
}
public interface HAX {
object H { get; }
void O();
void G(object R, object W);
void L(object R, object W);
void F(object R);
void P(object R);
}
public interface HCX {
object U { get; }
}
public enum HDW : sbyte {
R = 0,
W = 1
}
public enum HEX : sbyte {
R = 0,
W = 1
}
/// <summary>
/// H and O each come in two-, three- and four-argument overloads, with the extra ints after the two
/// objects. G, L and F also return SFX, whose only member is a settable int T.
/// </summary>
public interface HFX {
object U { get; }
void S();
SFX H(object R, object W);
SFX H(object R, object W, int U);
SFX H(object R, object W, int U, int S);
SFX O(object R, object W);
SFX O(object R, object W, int U);
SFX O(object R, object W, int U, int S);
SFX G(object R, object W);
SFX L(object R);
SFX F(object R);
void P(object R);
}
internal interface HFY {
void G(IFY R);
void L(YPY R);
void F(DRX R);
void P(SPY R);
void T();
}
/// <summary>
/// Every member except D takes a zaldaNia.jalsaTro.Algorithms.Graph as its first argument.
/// </summary>
internal interface HGY {
bool T(zaldaNia.jalsaTro.Algorithms.Graph R, FYX W, FYX U);
void I(zaldaNia.jalsaTro.Algorithms.Graph R, int[] W, int[] U);
System.Collections.IComparer Q(zaldaNia.jalsaTro.Algorithms.Graph R, MRX[] W, int[] U);
void K(zaldaNia.jalsaTro.Algorithms.Graph R, XFX W, bool U);
void Z(zaldaNia.jalsaTro.Algorithms.Graph R, XFX W, bool U);
void M(zaldaNia.jalsaTro.Algorithms.Graph R, YFX W, XFX U);
void D();
}
public enum HSX : sbyte {
R = 0,
W = 1
}
internal interface IDY {
void AX(QVY R);
VRX T();
}
public interface IKW {
int R { set; }
}
/// <summary>
/// These are constants rather than an enum, so they are plain sbyte values that fit sbyte fields
/// without a cast. Being const, they are copied into each compiled caller.
/// </summary>
internal static class IOW {
public const sbyte R = 0;
public const sbyte W = 1;
public const sbyte U = 2;
}
/// <summary>
/// U is 3 and S is 2, so the numeric order R, W, S, U differs from the declaration order.
/// </summary>
public enum IQX : sbyte {
R = 0,
W = 1,
U = 3,
S = 2
}
public enum ITW : sbyte {
R = 0,
W = 1,
U = 2
}
internal interface IYW : MD {
void AX(IRX[] R);
}
/// <summary>
/// The values skip 2 and 3. R is -1, so a field left at its default reads W (0), not R.
/// </summary>
public enum JGX : sbyte {
R = -1,
W = 0,
U = 1,
S = 4,
H = 5,
O = 6
}
internal interface JGY {
THY S(int R);
THY H(int R);
THY O(int R);
double G(int R);
double L(int R);
double F(int R);
int P(int R);
VRX T();
void I(IRX R);
ZXX Q();
}
internal interface JJY : CMY {
void WX(QRW R);
}
public enum JMW : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
/// <summary>
/// TX, FX, KX and VX each have an overload that adds a trailing PPX argument to the shorter form.
/// </summary>
public interface JNX {
WFX ZX(bool R, int W);
WFX MX(bool R, int W);
void DX(WFX R, bool W);
VRX QX(IRX R);
void NY(IRX R);
void LX(FYX R);
void NX(FYX R);
FYX TX(IRX R, bool W);
FYX TX(IRX R, bool W, PPX U);
IRX IX(FYX R);
FYX FX(WFX R, FYX W, IRX U);
FYX FX(WFX R, FYX W, IRX U, PPX S);
void PX(FYX R);
FYX WY(WFX R, object W);
FYX KX(WFX R, IRX W);
FYX KX(WFX R, IRX W, PPX U);
FYX ZY(WFX R, MB.ZB W, IRX[] U);
void MY(FYX R);
IRX OY(FYX R, FYX W, IRX U, bool S, bool H);
IRX GY(FYX R, FYX W, IRX U, bool S, bool H);
IRX AY(FYX R, FYX W, IRX U);
IRX LY(FYX R, FYX W, IRX U);
IRX FY(WFX R, IRX W, FYX U);
IRX PY(IRX R);
FYX TY(WFX R, IRX W);
IRX IY(FYX R);
VNX JX(FYX R);
VNX RY(FYX R, FYX W, IRX U);
VNX VX(FYX R, IRX W);
VNX VX(FYX R, IRX W, PPX U);
VNX UY(FYX R, object W, bool U);
FYX XY(FYX R, WFX W, sbyte U);
FYX YY();
CNX CX(IRX R);
CNX EX(IRX R);
CNX BX(IRX R);
void DY(IRX R);
CNX QY(IRX R, bool W, FMX U);
CNX KY(IRX R, object W, object U);
IRX SY(FYX R, FYX W);
FYX HY(FYX R, object W, WFX U, IRX S);
}
[System.Flags]
public enum JQX : sbyte {
R = 0x1,
W = 0x2
}
/// <summary>
/// Four single-argument readers, one per value kind: object, int, double and bool.
/// </summary>
public interface JRX {
object T(object R);
int K(object R);
double Q(object R);
bool I(object R);
}
internal interface JTY {
void OX(TTX R);
void GX(TTX R);
}
internal interface JUY {
void WX(IFY R, EPY W);
}
public interface JVX {
FYX H(NCX R, MRX W, object U);
FYX O(NCX R, object W);
FYX G(NCX R, object W);
IRX L(NCX R, FYX W, FYX U, object S, bool H);
IRX F(NCX R, FYX W, FYX U, object S);
IRX P(NCX R, FYX W, FYX U, object S, object H);
}
public enum JWX : int {
R = -1,
W = 0,
U = 1
}
/// <summary>
/// Adds one ZYW-keyed writer per JRX return type, so each value kind has a setter here and a getter
/// in the base.
/// </summary>
internal interface JYW : JRX {
void XX(ZYW R, object W);
void YX(ZYW R, bool W);
void WX(ZYW R, double W);
void UX(ZYW R, int W);
}
public interface KIX {
object Z { get; }
GB M(OB R, GIX W, TIX U, TIX S, object H);
MRX D(CIX R, GIX W, TIX U, TIX S);
object V(GB R, GIX W, TIX U, TIX S);
}
public interface KKW {
void W(DRX R);
void U();
}
public interface KKX {
double YX(BIX R);
}
internal interface KMY {
KMY S();
MD H();
bool O();
bool G();
int L();
}
public interface KNW {
int L();
bool F { get; }
bool T(object R);
bool P(object R);
object I(object R);
object Q(object R, object W);
object K(object R);
void Z(KNW R);
void M();
MNW D();
BXY V();
MNW J();
/// <summary>
/// Every class already has public Equals and GetHashCode from object. Any implementer therefore
/// satisfies these two without writing code, and keeps object's reference-based behaviour unless it
/// overrides them.
/// </summary>
bool Equals(object o);
int GetHashCode();
}
/// <summary>
/// H is -1 and the values are declared out of numeric order; W (0) is the default.
/// </summary>
public enum KQX : sbyte {
R = 2,
W = 0,
U = 3,
S = 1,
H = -1
}
public enum KTW : sbyte {
R = 0,
W = 1,
U = 2
}
public interface KXX {
NXX S(zaldaNia.jalsaTro.Algorithms.Graph R);
}
public interface LCX {
object U { get; }
}
/// <summary>
/// Values run without gaps from -2 to 3, and U is 0, so U is the default.
/// </summary>
public enum LDW : sbyte {
R = -2,
W = -1,
U = 0,
S = 1,
H = 2,
O = 3
}
public enum LEX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
public interface LGX {
void W(TTX R, XFX W, YFX U, YFX S);
}
/// <summary>
/// Marked Flags, yet R through K count from 0 to 13 rather than using single bits. Z is 0x1f, which
/// covers every one of those counts, while M (0x20) and D (0x40) sit above it. For example, K|M is
/// 0x2d: masking with Z gives 0xd, which is K, and masking with M tests the separate bit.
/// </summary>
[System.Flags]
public enum LQX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3,
H = 4,
O = 5,
G = 6,
L = 7,
F = 8,
P = 9,
T = 0xa,
I = 0xb,
Q = 0xc,
K = 0xd,
Z = 0x1f,
M = 0x20,
D = 0x40
}
/// <summary>
/// The values 0x12, 0x42 and 0x22 are the same numbers as VGX.U, VGX.H and VGX.S. The types are
/// distinct, so moving a value between them needs a cast.
/// </summary>
public enum LSX : sbyte {
R = 18,
W = 66,
U = 34
}
internal interface MFW : MNW {
System.Collections.IComparer YW();
object WW();
object UW();
}
internal interface MGY {
YFX R(FYX R);
}
/// <summary>
/// Has the same shape as KIX. F, P and T return GB, MRX and object like KIX's M, D and V, but take
/// one TIX where those take a GIX and two TIX.
/// </summary>
public interface MIX {
object L { get; }
GB F(OB R, TIX W, object U);
MRX P(FIX R, TIX W);
object T(GB R, TIX W);
}
internal interface MPY {
CPY M(FYX R);
VPY D(IRX R);
int V();
double J();
double RX();
double XX();
double YX();
double WX();
double UX();
double SX();
double HX();
RIY OX();
int GX();
TTX AX();
}
public interface MQW {
void S(FYX R, object W);
void H(FYX R, object W);
FYX O();
FYX G { get; }
void L();
bool F(FYX R);
object P(FYX R);
bool T { get; }
int I();
}
/// <summary>
/// R is 0, the empty combination, so HasFlag(MQX.R) is true for any value.
/// </summary>
[System.Flags]
public enum MQX : int {
R = 0,
W = 0x1,
U = 0x2,
S = 0x4,
H = 0x8
}
internal interface MYW : MD {
ZYW LX();
}
public enum NDW : int {
R = 0,
W = 1,
U = 2
}
public interface NIX {
PB H { get; }
GB O { get; }
object G { get; set; }
}
/// <summary>
/// The groups restart at zero: R through H count 0 to 4, O and G 0 to 1, L through P 0 to 2, T and
/// I 0 to 1, and Q through M 0 to 3. Equal numbers therefore appear under different names, and a
/// value alone does not show which group it belongs to.
/// </summary>
internal static class NJY {
public const short R = 0;
public const short W = 0x1;
public const short U = 0x2;
public const short S = 0x3;
public const short H = 0x4;
public const short O = 0;
public const short G = 0x1;
public const short L = 0;
public const short F = 0x1;
public const short P = 0x2;
public const short T = 0;
public const short I = 0x1;
public const short Q = 0;
public const short K = 0x1;
public const short Z = 0x2;
public const short M = 0x3;
}
public interface NMW {
void P(XXX R, XXX W, XXX U);
void T();
}
public interface NOX {
void T(TTX R, FYX W);
}
[System.Flags]
public enum NQX : int {
R = 0x1,
W = 0x2,
U = 0x4,
S = 0x8,
H = 0x10,
O = 0x20,
G = 0x40,
L = 0x80,
F = 0x100,
P = 0x12,
T = 0x80,
I = 0x3f,
Q = 0x1c0
}
public enum NSX : sbyte {
R = 0x1,
W = 0x2
}
public interface NXX : MD {
FYX GX { get; }
void HX();
void OX();
}
public interface OCX {
ACX I(FYX R);
SCX Q(IRX R);
LCX K(FIX R);
HCX Z(CIX R);
}
/// <summary>
/// Single-bit values without the Flags attribute, so ToString on a combination such as R|W (3)
/// prints the number. No member is 0.
/// </summary>
public enum ODW : sbyte {
R = 0x1,
W = 0x2,
U = 0x4,
S = 0x8
}
public enum ODX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5,
G = 0x6
}
public enum OEX : sbyte {
R = 0,
W = 0x1
}
/// <summary>
/// L is -1, below R, even though it is declared last.
/// </summary>
public enum OSX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5,
G = 0x6,
L = -1
}
public enum PDW : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5
}
internal interface PIY {
void H();
}
public interface PQW {
bool F { get; }
bool P(FYX R);
void T(FYX R, int W);
FYX I { get; }
FYX Q();
void K(FYX R, int W);
void Z();
int M(FYX R);
void D();
}
public enum PQX : sbyte {
R = 0x1,
W = 0x2,
U = 0x3,
S = 0x4,
H = 0x5
}
/// <summary>
/// Takes an object and returns TIX, GIX, FIX[] and CIX[], the argument types that the methods of
/// MIX and KIX take.
/// </summary>
public interface PTX {
TIX FW(object R);
GIX PW(object R);
FIX[] TW(object R);
CIX[] IW(object R);
DB QW();
}
internal interface QEY {
void H(PVY R, PEY W, PEY U);
}
/// <summary>
/// As with KNW, object's public Equals and GetHashCode satisfy these two members on any
/// implementing class.
/// </summary>
public interface QFW {
bool Equals(object o);
object G { get; }
object L { get; }
int GetHashCode();
object F(object R);
}
public interface QOX {
void UX(TTX R, YFX W, XFX U, JNX S);
void SX(TTX R, YFX W, XFX U, JNX S);
}
public interface QQW {
bool S { get; }
bool H(FYX R);
void O(FYX R, double W);
FYX G();
FYX L { get; }
void F(FYX R, double W);
void P();
double T(FYX R);
void I();
}
public enum QQX : int {
R = 0x1,
W = 0x2,
U = 0x3,
S = 0x4
}
public interface QSX {
object DI();
object BI { get; set; }
void VI(NSX R, bool W);
bool EI(NSX R);
}
public enum QTW : sbyte {
R = 0,
W = 1,
U = 2
}
public interface QXX : XXX {
void Z(object R, object W);
object T(object R);
void M(object R, bool W);
bool I(object R);
void D(object R, double W);
double Q(object R);
void V(object R, int W);
int K(object R);
}
public enum RAX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
public enum RDW : sbyte {
R = 0,
W = 1
}
internal interface RDY {
object O();
}
public interface RFX {
void R(TTX R, XFX W);
void W(TTX R, XFX W, IRX U);
void U(TTX R, XFX W);
}
internal interface RHY {
void R(TTX R, QXX W, QXX U);
FYX W(TTX R, IRX W, QXX U, QXX S);
void U(TTX R, QXX W, QXX U);
}
internal interface RIY {
double H(RIY R);
double O();
XIY G(RIY R, XIY W);
double L(RIY R);
double F(RIY R);
double P();
double T();
double I();
bool Q();
}
/// <summary>
/// Same names and values as NQX, member for member, but a separate type, so values convert only by
/// cast.
/// </summary>
[System.Flags]
public enum RKX : int {
R = 0x1,
W = 0x2,
U = 0x4,
S = 0x8,
H = 0x10,
O = 0x20,
G = 0x40,
L = 0x80,
F = 0x100,
P = 0x12,
T = 0x80,
I = 0x3f,
Q = 0x1c0
}
internal interface RRW : IDY {
VRX KX();
CRX ZX();
void MX(QRW R);
void DX(YXX R);
FYX NX();
FYX LX();
}
public enum RUX : int {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4
}
internal interface RUY {
bool R();
}
public interface RXX {
void Z(object R, object W);
void V(object R, int W);
void D(object R, double W);
void M(object R, bool W);
}
internal interface RXY {
RXY L(RXY R);
RXY F(RXY R);
RXY P(RXY R);
int T();
RXY I();
int Q(object R);
double K();
}
public interface SCX {
object O { get; }
XCX G { get; }
IRX L { get; }
}
public enum SDW : sbyte {
R = 0x1,
W = 0x2,
U = 0x3,
S = 0x4,
H = 0x5,
O = 0
}
internal interface SDY {
void RX(IRX R, IRX[] W);
void XX(IRX[] R, IRX W);
void YX(IRX R, ZYW[] W, ZYW[] U);
void WX(IRX R, ZYW[] W, ZYW[] U);
}
public interface SFX {
int T { get; set; }
}
public enum SKX : sbyte {
R = 0,
W = 1,
U = 2
}
internal interface SPY {
double Q(CPY R, IFY W);
}
public enum SSX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5
}
public interface STX : CWX {
CWX ON { get; set; }
}
public enum SXX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5,
G = 0x6,
L = 0x7,
F = 0x8,
P = 0x9,
T = 0xa,
I = 0xb,
Q = 0xc,
K = 0xd
}
internal interface THY {
void I(double R);
void Q(double R);
void K(double R);
void Z(double R);
void M(double R);
void D(double R);
void V(double R);
void J(double R);
int RX();
void XX(IRX R);
void YX(IRX R);
VRX WX();
double UX();
double SX();
double HX();
double OX();
double GX();
double AX();
AB LX(double R, double W);
AB NX(double R, double W);
double FX(double R, double W);
double PX(double R, double W);
}
public interface TIX {
double H { get; }
double O { get; }
double G { get; }
double L { get; }
void F(double R, double W);
void P(double R, double W);
}
public interface TKX {
AB R(TIX R, double W, double U, double S, double H);
}
internal interface TMY {
void S(KMY R);
}
internal interface TOW {
void M(LE R, IC W, sbyte U);
}
/// <summary>
/// S is R|W|U (0x7) and L is H|O|G (0x38), while F names the empty value 0. The highest bit, G at
/// 0x20, stays within sbyte's positive range.
/// </summary>
[System.Flags]
public enum TQX : sbyte {
R = 0x1,
W = 0x2,
U = 0x4,
S = 0x7,
H = 0x8,
O = 0x10,
G = 0x20,
L = 0x38,
F = 0
}
public enum TTW : sbyte {
R = 0,
W = 1,
U = 2
}
public interface TUX {
TYX[] AT(TTX R, QXX W, int U);
}
public interface TXX {
void U(LXX R);
}
public enum UAX : int {
R = 0,
W = 1
}
public enum UCX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3,
H = 4
}
public enum UDW : sbyte {
R = 0x1,
W = 0x2,
U = 0x3,
S = 0x4
}
public interface UFX {
int U { get; set; }
bool S();
}
internal interface UFY {
void Q(PIY R);
void K(IFY R);
bool Z();
void M(IFY R);
bool D();
void V(IRX R, double W);
void J(FYX R, double W);
void RX(FYX R, double W);
void XX(FYX R, double W);
void YX(FYX R, double W);
void WX(FYX R, double W);
void UX(FYX R, double W);
void SX(FYX R, RIY W);
void HX(FYX R, double W, double U);
void OX(FYX R);
EPY.DPY GX(EPY R, object W);
EPY.BPY AX(EPY R, object W);
}
public enum UKX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3,
H = 4
}
internal interface UMY {
void I();
void Q(PVY R);
void K(int R);
void Z(AVY R);
}
public enum USX : sbyte {
R = 0,
W = 1
}
/// <summary>
/// W is 0 and therefore the default, even though R is declared first.
/// </summary>
public enum UXX : int {
R = 0x1,
W = 0
}
public enum VBW : sbyte {
R = 0x2,
W = 0x3
}
/// <summary>
/// The high nibble is 0x10, 0x20 or 0x40, and the low nibble is 2 for U, S and H and 3 for O, G and
/// L. The type has no Flags attribute, so a combined value has no name.
/// </summary>
public enum VGX : sbyte {
R = 0,
W = 0x1,
U = 0x12,
S = 0x22,
H = 0x42,
O = 0x13,
G = 0x23,
L = 0x43
}
public enum VMW : sbyte {
R = 0,
W = 1,
U = 2
}
public interface VNX {
FYX D { get; }
QD RX(int R);
QD XX(int R, TIX W);
ZXX V { get; }
int J();
XAX YX { get; }
object M { get; }
FYX T { get; }
IRX P { get; }
int I { get; }
int K { get; }
FYX Q { get; }
YFX Z { get; }
BNX.CAX G { get; }
FFX F { get; }
PPX L { get; }
}
public enum VPW : sbyte {
R = 0,
W = 0x3,
U = 0x4
}
internal interface VPY {
double G();
double L();
CPY F();
CPY P();
}
[System.Flags]
public enum VQX : sbyte {
R = 0x1,
W = 0x2
}
internal interface VVY {
void G(PVY R);
bool L();
double F();
int P();
bool T();
void I();
bool Q(FYX R);
bool K(FYX R);
int Z(FYX R);
int M(FYX R);
int D(FYX R);
int V(FYX R);
}
/// <summary>
/// As in UXX, W is 0 and so the default, though R is declared first.
/// </summary>
internal enum VYW : int {
R = 0x1,
W = 0
}
public enum WAX : sbyte {
R = 0,
W = 1,
U = 2
}
[System.Flags]
public enum WCX : sbyte {
R = 0x1,
W = 0x2,
U = 0x4
}
public enum WDW : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5,
G = 0x6,
L = 0x7
}
public interface WFX {
void F(FYX R);
void Z(IRX R);
MRX K { get; }
void G(FYX R);
void G();
TYX T { get; }
void Q(MRX R);
RAX I { get; }
int P { get; }
IWX L { get; set; }
}
public interface WGX {
void Q(TTX R, YFX W, XFX U);
double K(TTX R, WFX W, XFX U, FYX S, FYX H);
void Z(TTX R, YFX W, XFX U);
}
internal interface WIY {
void W(SIY.UIY R);
}
public enum WKX : sbyte {
R = 0,
W = 1
}
public interface WTW {
MB F(TTX R, FYX W, TYX U);
}
public enum WXX : sbyte {
R = 0x1,
W = 0x2,
U = 0x3
}
public enum XAX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3,
H = 0x4,
O = 0x5,
G = 0x6,
L = 0x7,
F = 0x8,
P = 0x9,
T = 0xa,
I = 0xb,
Q = 0xc,
K = 0xd,
Z = 0xe,
M = 0xf
}
public enum XCX : sbyte {
R = 0,
W = 0x1,
U = 0x2,
S = 0x3
}
public enum XDW : sbyte {
R = 0,
W = 0x1,
U = 0x2
}
internal interface XDY {
KMY G();
}
public interface XFX {
VNX S(FYX R);
CNX U(IRX R);
}
internal interface XIY : RIY {
void K();
void Z(RIY R);
void M(double R, double W, double U);
void D(RIY R, double W);
void V();
void J(double R);
double P();
void RX(double R);
double T();
void XX(double R);
double I();
void YX(double R);
void WX(double R, double W, double U);
void UX(double R);
}
public enum XKX : sbyte {
R = 0,
W = 1,
U = 2
}
internal interface XSY {
RIY UX(CPY R, IFY W, XIY U);
}
public enum XTX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
public interface XUX {
void YP(TTX R, TYX[] W, JRX U);
QXX WP { set; }
double UP { set; }
double SP { set; }
double HP { set; }
double DG { set; }
}
internal interface XUY {
void R(bool R);
}
public enum YAX : sbyte {
R = 0,
W = 1,
U = 2,
S = 3
}
internal interface YBY {
IRX W(IRX R);
}
public enum YCX : sbyte {
R = 0,
W = 1,
U = 2
}
/// <summary>
/// The declared order R, W, U, S has the values 1, 3, 2, 0, so S is the default.
/// </summary>
public enum YDW : sbyte {
R = 0x1,
W = 0x3,
U = 0x2,
S = 0
}
public interface YFX {
int L();
WFX H(int R);
WFX O(RAX R, int W);
void G(int R);
YFX S();
}
internal interface YFY {
void O(ZPY R);
}
/// <summary>
/// R is a const, so each compiled caller keeps its own copy of 0.001. A change takes effect only in
/// callers that are rebuilt.
/// </summary>
internal static class YIY {
public const double R = 0.001;
}
public enum YKX : sbyte {
R = 0,
W = 1
}
public interface YNW {
void AX(FYX R, XXX W);
ZDW.KDW SX(JRX R, JRX W, TTX U, FYX S, LDW H);
NMW HX(ZDW R, TTX W, FYX U);
}
internal interface YPY {
void W(EPY.BPY R, IFY W, XIY U);
}
public enum YTX : sbyte {
R = 0,
W = 1,
U = 2
}
public interface YXX : XXX {
void Z(object R, object W);
object T(object R);
void M(object R, bool W);
bool I(object R);
void D(object R, double W);
double Q(object R);
void V(object R, int W);
int K(object R);
}
/// <summary>
/// P takes two doubles and T takes an AB, and both return GXY. G, L and F take a GXY and return
/// double, double and AB. Four members return a non-generic IComparer.
/// </summary>
internal interface YXY {
double G(GXY R);
double L(GXY R);
AB F(GXY R);
GXY P(double R, double W);
GXY T(AB R);
System.Collections.IComparer I();
System.Collections.IComparer Q();
System.Collections.IComparer K();
int Z(GXY R, GXY W, GXY U);
int M(LXY R, GXY W);
bool D(GXY R, GXY W, GXY U);
bool V(GXY R, GXY W, GXY U);
bool J(GXY R, GXY W, GXY U);
LXY RX(GXY R, GXY W);
System.Collections.IComparer XX();
bool YX(GXY[] R, GXY W);
}
/// <summary>
/// Same shape as MFW, a comparer accessor plus two object accessors, but built on KNW instead of
/// MNW.
/// </summary>
internal interface ZFW : KNW {
System.Collections.IComparer RX();
object XX();
object YX();
}
public enum ZQX : sbyte {
R = -1,
W = 0,
U = 1,
S = 2
}
/// <summary>
/// W is 2 and U is 1, the reverse of their declaration order.
/// </summary>
public enum ZTW : sbyte {
R = 0,
W = 2,
U = 1
}
}
