/*
 * Declares the shared enums, flag sets, constant holder and interfaces of namespace A; none of
 * them contains executable code, so all behavior lives in the types that implement or consume
 * them. Most enums are backed by sbyte, so every member and every bitwise union of members must
 * stay within -128 to 127, while a few use int. The [Flags] enums define composite members that
 * equal unions of single bits, which callers test with bitwise AND. Several interfaces take the
 * same parameter types XSB, PWB, WWB and FWB in that order.
 */
using System;

namespace A
{
	/// <summary>
	/// Backed by sbyte with R at -1; the values 2 and 3 have no name, so a cast such as (FZB)2
	/// yields a value that Enum.IsDefined rejects and ToString prints as "2".
	/// </summary>
	public enum FZB : sbyte
	{
		R = - 1,
		Z = 0,
		F = 1,
		J = 4,
		W = 5,
		P = 6
	}

	/// <summary>
	/// Extends KY, so an implementer must satisfy every member of KY as well as UB.
	/// </summary>
	internal interface GDZ : KY
	{
		void UB(XH[] R);
	}

	/// <summary>
	/// The property is write-only, so callers can set R through this interface but never read it
	/// back.
	/// </summary>
	public interface GIF
	{
		int R { set; }
	}

	public interface GRB
	{
		void JB(XSB R, PWB Z, WWB F, FWB J);
		void WB(XSB R, PWB Z, WWB F, FWB J);
	}

	/// <summary>
	/// These are const fields, so 0, 1 and 2 are copied into each calling assembly at compile time,
	/// and changing one means rebuilding those callers.
	/// </summary>
	internal static class GRF
	{
		public const sbyte R = 0;
		public const sbyte Z = 1;
		public const sbyte F = 2;
	}

	public enum GSF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2
	}
	/// <summary>
	/// No member is 0, so default(GUB) or an unassigned GUB field holds an unnamed value rather
	/// than R.
	/// </summary>
	public enum GUB
	{
		R = 1,
		Z = 2,
		F = 3,
		J = 4
	}

	internal interface HRF
	{
		void V(AA R, HE Z, sbyte F);
	}

	public enum HSF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2
	}
	/// <summary>
	/// SpecialNameAttribute only marks the members for tools and compilers; C# callers still invoke
	/// them as ordinary methods.
	/// </summary>
	internal interface HTB
	{
		[System.Runtime.CompilerServices.SpecialName]
		void L(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void H(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void G(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void D(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void V(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void O(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void K(double R);
		[System.Runtime.CompilerServices.SpecialName]
		void T(double R);
		int RB();
		void BB(XH R);
		void ZB(XH R);
		[System.Runtime.CompilerServices.SpecialName]
		RG FB();
		double JB();
		double WB();
		[System.Runtime.CompilerServices.SpecialName]
		double PB();
		[System.Runtime.CompilerServices.SpecialName]
		double SB();
		[System.Runtime.CompilerServices.SpecialName]
		double NB();
		[System.Runtime.CompilerServices.SpecialName]
		double UB();
		QQ IB(double R, double Z);
		QQ CB(double R, double Z);
		double MB(double R, double Z);
		double YB(double R, double Z);
	}

	/// <summary>
	/// Numeric order differs from declaration order: J is 2 and F is 3, so sorting or comparing HUB
	/// values puts J before F.
	/// </summary>
	public enum HUB : sbyte
	{
		R = 0,
		Z = 1,
		F = 3,
		J = 2
	}

	public enum IAB : sbyte
	{
		R,
		Z
	}

	public interface IEB
	{
		object F { get; }
	}

	/// <summary>
	/// W and P each have three overloads taking two, three or four arguments, so an implementer
	/// must supply all six.
	/// </summary>
	public interface IWB
	{
		object F { get; }
		void J();
		UWB W(object R, object Z);
		UWB W(object R, object Z, int F);
		UWB W(object R, object Z, int F, int J);
		UWB P(object R, object Z);
		UWB P(object R, object Z, int F);
		UWB P(object R, object Z, int F, int J);
		UWB S(object R, object Z);
		UWB U(object R);
		UWB I(object R);
		void M(object R);
	}

	/// <summary>
	/// P is 0 although declared last, so default(IYF) equals P.
	/// </summary>
	public enum IYF : sbyte
	{
		R = 1,
		Z = 2,
		F = 3,
		J = 4,
		W = 5,
		P = 0
	}

	public interface IZB
	{
		object W { get; }
		void P();
		void S(object R, object Z);
		void U(object R, object Z);
		void I(object R);
		void M(object R);
	}

	/// <summary>
	/// Composites: M = 18 = Z|W (2+16); L = 63 = R through P (1+2+4+8+16+32); H = 448 = S|U|I
	/// (64+128+256). Q and U are both 128, so they are the same value and ToString may print either
	/// name.
	/// </summary>
	[Flags]
	public enum JIB : int
	{
		R = 1,
		Z = 2,
		F = 4,
		J = 8,
		W = 16,
		P = 32,
		S = 64,
		U = 128,
		I = 256,
		M = 18,
		Q = 128,
		L = 63,
		H = 448
	}

	internal interface JKB
	{
		void FB(GWZ R, BSZ Z);
	}

	public interface JWB
	{
		void R(XSB R, WWB Z);
		void Z(XSB R, WWB Z, XH F);
		void F(XSB R, WWB Z);
	}

	public enum JYF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}
	public enum JZB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	public interface KBB
	{
		void J(XSB R, PWB Z, WWB F, FWB J);
	}

	public interface KRB
	{
		void EZ(XSB R, PWB Z, WWB F, FWB J);
	}

	/// <summary>
	/// J is 2 though declared after F; every member up to U is still a single bit, and I = 255 is
	/// the union of all eight, so (x &amp; I) == x for any combination of them.
	/// </summary>
	[Flags]
	public enum KUB : int
	{
		R = 1,
		Z = 4,
		F = 8,
		J = 2,
		W = 16,
		P = 32,
		S = 64,
		U = 128,
		I = 255
	}

	public interface KUF
	{
		void J(LD R, object Z);
		void W(LD R, object Z);
		LD P();
		LD S { get; }
		void U();
		bool I(LD R);
		object M(LD R);
		bool Q { get; }
		int L();
	}

	internal interface KWF : KJF
	{
		System.Collections.IComparer ZF();
		object FF();
		object JF();
	}

	public interface LMF
	{
		void M(JG R, JG Z, JG F);
		void Q();
	}

	public interface LNB : ANB
	{
		ONB U { get; }
	}

	[Flags]
	public enum LUB : int
	{
		R = 1,
		Z = 2,
		F = 4,
		J = 8,
		W = 16,
		P = 32,
		S = 64,
		U = 128,
		I = 256,
		M = 512,
		Q = 1024,
		L = 2048,
		H = 4096,
		G = 8192,
		D = 16384,
		V = 32768,
		O = 65536,
		K = 33,
		T = 130816,
		RB = 57,
		BB = 198,
		ZB = 255
	}

	public enum LYF : int
	{
		R = 0,
		Z = 1,
		F = 2
	}

	public enum MAB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}
	public interface MEB
	{
		void R(EEB R);
	}

	public interface MNB
	{
		int J();
		QQ W(int R);
		void P(int R, double Z, double F);
		void S(double R, double Z);
		void U();
		QQ I { get; set; }
		QQ M { get; set; }
	}

	public interface MWB
	{
		void PB(XSB R, WWB Z, PWB F);
		void SB(XSB R, WWB Z, PWB F, SBB J);
	}

	/// <summary>
	/// Values are powers of two but the enum has no [Flags] attribute, so ToString of a combination
	/// such as 3 prints the number instead of names.
	/// </summary>
	public enum MYF : sbyte
	{
		R = 1,
		Z = 2,
		F = 4,
		J = 8
	}

	public enum NEB : sbyte {
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4
	}

	public enum NIB : sbyte {
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4
	}

	public interface NSF
	{
		KQ I(XSB R, LD Z, XD F);
	}

	public interface NWB
	{
		int F { get; set; }
		bool J();
	}

	public enum NYF : sbyte {
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4,
		P = 5,
		S = 6,
		U = 7
	}

	public enum NZB
	{
		R = 0,
		Z = 1
	}

	public interface ONB
	{
		object U { get; }
		YQ I(MQ R, XNB Z, object F);
		VH M(LNB R, XNB Z);
		object Q(YQ R, XNB Z);
	}

	/// <summary>
	/// F is 1 and Z is 2, so numeric order is R, F, Z rather than declaration order.
	/// </summary>
	public enum OSF : sbyte
	{
		R = 0,
		Z = 2,
		F = 1
	}

	/// <summary>
	/// R is 0, the empty set; (x &amp; R) != 0 is never true, so test for no flags by comparing x
	/// to R.
	/// </summary>
	[Flags]
	public enum OUB : int
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 4,
		W = 8
	}

	internal interface OWF : VJF
	{
		System.Collections.IComparer RB();
		object BB();
		object ZB();
	}

	public enum PEB : sbyte
	{
		R = 0,
			Z = 1,
			F = 2
	}
	public enum PIB : sbyte {
		R = 0,
		Z = 1
	}

	internal interface PKB
	{
		WNZ JB(FSZ R, GWZ Z, PNZ F);
	}

	internal interface POB
	{
		[System.Runtime.CompilerServices.SpecialName]
		void R(bool R);
	}

	public enum PSB : sbyte {
		R = 0,
		Z = 1,
		F = 2
	}

	public interface PWB
	{
		int U();
		SWB W(int R);
		SWB P(JZB R, int Z);
		void S(int R);
		PWB J();
	}

	public enum PYF : sbyte {
		R = 0,
			Z = 1,
			F = 2
	}

	public enum PZB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	public enum QAB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	public enum QAF : int
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4
	}

	public interface QBB
	{
		void Z(XSB R, WWB Z, PWB F, PWB J);
	}

	public interface QEB
	{
		object F { get; }
	}

	/// <summary>
	/// R through G are the consecutive numbers 0 to 13, not single bits, so | merges them: Z|F =
	/// 1|2 = 3 = J. D = 31 covers the low five bits, enough for every value from R to G, and V (32)
	/// and O (64) are bits above D.
	/// </summary>
	[Flags]
	public enum QUB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4,
		P = 5,
		S = 6,
		U = 7,
		I = 8,
		M = 9,
		Q = 10,
		L = 11,
		H = 12,
		G = 13,
		D = 31,
		V = 32,
		O = 64
	}

	public enum QYF {
		R = 0,
		Z = 1
	}

	public enum RAF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4
	}

	/// <summary>
	/// Both ICollection and ICollection&lt;object&gt; declare Count, so redeclaring it with new
	/// gives RDB one unambiguous Count; Clear, Contains and Remove are redeclared the same way. OB
	/// has one overload returning object[] and one taking and returning System.Array.
	/// </summary>
	public interface RDB : System.Collections.ICollection, System.Collections.Generic.ICollection<object>
	{
		bool L(object R);
		bool H(RDB R);
		new void Clear();
		new bool Contains(object o);
		bool DB(RDB R);
		bool K { get; }
		TL HB();
		new bool Remove(object o);
		bool QB(RDB R);
		bool AB(RDB R);
		new int Count { get; }
		object[] OB();
		System.Array OB(System.Array R);
	}

	/// <summary>
	/// The first parameter's type is written with its full namespace, so no using directive is
	/// needed for it.
	/// </summary>
	internal interface REZ
	{
		int FB(zaldaNia.jalsaTro.Algorithms.Graph R, LD Z, LD F, WG J, WG W, int P, VGB S, VGB U, WG I, WG M);
	}

	/// <summary>
	/// R, Z and F are the three low bits; their full union, 7, fits easily in sbyte.
	/// </summary>
	[Flags()]
	public enum RIB : sbyte {
		R = 1,
		Z = 2,
		F = 4
	}

	internal interface RPZ
	{
		bool P(GWZ R);
		double S(GWZ R);
	}

	public interface RWB
	{
		object R(object R);
		object Z(object R);
		object F(object R);
		object J(object R);
		object W(object R);
	}

	public interface SBB
	{
		void H(XSB R, PWB Z, WWB F);
		double G(XSB R, SWB Z, WWB F, LD J, LD W);
		void D(XSB R, PWB Z, WWB F);
	}

	[Flags]
	public enum SEB : sbyte {
		R = 1,
		Z = 2,
		F = 4
	}

	internal interface SGB
	{
		double S(YGB R);
		double U(YGB R);
		QQ I(YGB R);
		YGB M(double R, double Z);
		YGB Q(QQ R);
		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer L();
		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer H();
		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer G();
		int D(YGB R, YGB Z, YGB F);
		int V(AGB R, YGB Z);
		bool O(YGB R, YGB Z, YGB F);
		bool K(YGB R, YGB Z, YGB F);
		bool T(YGB R, YGB Z, YGB F);
		AGB RB(YGB R, YGB Z);
		[System.Runtime.CompilerServices.SpecialName]
		System.Collections.IComparer BB();
		bool ZB(YGB[] R, YGB Z);
	}

	public enum SIB : sbyte {
		R = 0,
		Z = 1
	}

	/// <summary>
	/// WB returns VYF, a type nested inside OYF, and PB takes an OYF instance.
	/// </summary>
	public interface SJF
	{
		void UB(LD R, JG Z);
		OYF.VYF WB(ZG R, ZG Z, XSB F, LD J, AYF W);
		LMF PB(OYF R, XSB Z, LD F);
	}

	internal interface SQZ
	{
		XH Z(XH R);
	}

	public interface SWB
	{
		void I(LD R);
		void D(XH R);
		VH G { get; }
		void S(LD R);
		void S();
		XD Q { get; }
		void H(VH R);
		JZB L { get; }
		int M { get; }
		HV U { get; set; }
	}

	/// <summary>
	/// Numeric order is J (0), R (1), F (2), Z (3), which differs from declaration order.
	/// </summary>
	public enum SYF : sbyte
	{
		R = 1,
		Z = 3,
		F = 2,
		J = 0
	}

	public enum SZB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2
	}

	public interface TCF : SJF
	{
		System.Collections.IComparer IB();
	}

	internal interface THB
	{
		LD J();
		bool W();
		void P();
		void S(LD R, int Z);
		void U(LD R, int Z);
	}

	internal interface TTB
	{
		void CB(XSB R, PWB Z, WWB F);
		void MB(XSB R, SWB Z, ZWB F, FWB J, LD W, XH P);
		void YB(XSB R, SWB Z, ZWB F, FWB J, LD W, XH P);
		void QB(XSB R, PWB Z, WWB F, FWB J);
		void AB(XSB R, PWB Z, WWB F, FWB J);
		void LB(XSB R, PWB Z, WWB F, FWB J);
		void EB(XSB R, PWB Z, WWB F, FWB J);
		void XB(XSB R, PWB Z, WWB F, FWB J);
		void HB(XSB R, PWB Z, WWB F, FWB J);
	}

	public enum TUB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 4,
		W = 8
	}

	public interface UEB
	{
		object P { get; }
		WEB S { get; }
		XH U { get; }
	}

	public enum UIB : sbyte {
		R = 0,
		Z = 1,
		F = 2
	}

	public interface USB : ZO
	{
		ZO NC { get; set; }
	}

	public interface UWB
	{
		int Q { get; set; }
	}

	internal interface UWZ
	{
		void H(XNZ R);
		void G(GWZ R);
		bool D();
		void V(GWZ R);
		bool O();
		void K(XH R, double Z);
		void T(LD R, double Z);
		void RB(LD R, double Z);
		void BB(LD R, double Z);
		void ZB(LD R, double Z);
		void FB(LD R, double Z);
		void JB(LD R, double Z);
		void WB(LD R, WNZ Z);
		void PB(LD R, double Z, double F);
		void SB(LD R);
		BSZ.TPZ NB(BSZ R, object Z);
		BSZ.RSZ UB(BSZ R, object Z);
	}

	public enum UYF : sbyte
	{
		R = 1,
		Z = 2,
		F = 3,
		J = 4
	}

	public interface VIF
	{
		void Z(OH R);
		void F();
	}

	/// <summary>
	/// Equals and GetHashCode are declared here, but every class inherits public versions from
	/// object, so an implementer satisfies them without writing them.
	/// </summary>
	public interface VJF
	{
		int U();
		bool I { get; }
		bool Q(object R);
		bool M(object R);
		object L(object R);
		object H(object R, object Z);
		object G(object R);
		void D(VJF R);
		void V();
		KJF O();
		RDB K();
		KJF T();
		bool Equals(object o);
		int GetHashCode();
	}

	internal interface VMZ
	{
		[System.Runtime.CompilerServices.SpecialName]
		VMZ J();
		[System.Runtime.CompilerServices.SpecialName]
		KY W();
		[System.Runtime.CompilerServices.SpecialName]
		bool P();
		[System.Runtime.CompilerServices.SpecialName]
		bool S();
		[System.Runtime.CompilerServices.SpecialName]
		int U();
	}

	public enum VSF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2
	}

	/// <summary>
	/// Like FZB, R is -1 and Z is 0, so default(VUB) is Z.
	/// </summary>
	public enum VUB : sbyte
	{
		R = - 1,
		Z = 0,
		F = 1,
		J = 2
	}

	public enum WEB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	internal interface WGB
	{
		WGB U(WGB R);
		WGB I(WGB R);
		WGB M(WGB R);
		int Q();
		WGB L();
		int H(object R);
		double G();
	}

	public enum WIB : sbyte {
		R = 0,
		Z = 1,
		F = 2
	}

	internal interface WOB
	{
		[System.Runtime.CompilerServices.SpecialName]
		bool R();
	}

	public enum WSB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	internal interface WTB
	{
		void R(XSB R, HG Z, HG F);
		LD Z(XSB R, XH Z, HG F, HG J);
		void F(XSB R, HG Z, HG F);
	}

	public interface WWB
	{
		BWB J(LD R);
		ZWB F(XH R);
	}

	public enum WYF : sbyte {
		R = 0,
		Z = 1
	}
	/// <summary>
	/// Sixteen consecutive values 0 to 15, so any member fits in four bits.
	/// </summary>
	public enum WZB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4,
		P = 5,
		S = 6,
		U = 7,
		I = 8,
		M = 9,
		Q = 10,
		L = 11,
		H = 12,
		G = 13,
		D = 14,
		V = 15
	}

	public interface XIB
	{
		QQ R(XNB R, double Z, double F, double J, double W);
	}

	public interface XNB
	{
		double W { get; }
		double P { get; }
		double S { get; }
		double U { get; }
		void I(double R, double Z);
		void M(double R, double Z);
	}

	/// <summary>
	/// Composites: J = 7 = R|Z|F; U = 56 = W|P|S (8+16+32); I = 0 is the empty set. The largest
	/// union, J|U = 63, fits in sbyte.
	/// </summary>
	[Flags()]
	public enum XUB : sbyte {
		R = 1,
		Z = 2,
		F = 4,
		J = 7,
		W = 8,
		P = 16,
		S = 32,
		U = 56,
		I = 0
	}

	public interface XUF
	{
		bool I { get; }
		bool M(LD R);
		void Q(LD R, int Z);
		LD L { get; }
		LD H();
		void G(LD R, int Z);
		void D();
		int V(LD R);
		void O();
	}

	public enum XYF : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4,
		P = 5
	}

	/// <summary>
	/// Only the even numbers 0, 2 and 4 are named; a value such as 1 or 3 is valid for the type but
	/// has no name.
	/// </summary>
	public enum YAB : sbyte
	{
		R = 0,
		Z = 2,
		F = 4
	}

	public interface YEB
	{
		LD Q { get; }
		int L { get; }
		NEB H { get; }
		object G { get; }
		LD D { get; }
	}

	internal interface YMZ
	{
		[System.Runtime.CompilerServices.SpecialName]
		void FB(XLZ R);
		void JB();
		[System.Runtime.CompilerServices.SpecialName]
		int WB();
	}

	public enum YYF : int
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3
	}

	/// <summary>
	/// Only 2 and 3 are named, so default(ZAF) is 0, an unnamed value.
	/// </summary>
	public enum ZAF : sbyte {
		R = 2,
		Z = 3
	}

	internal interface ZEZ
	{
		[System.Runtime.CompilerServices.SpecialName]
		void S(XLZ R);
		[System.Runtime.CompilerServices.SpecialName]
		bool U();
		[System.Runtime.CompilerServices.SpecialName]
		double I();
		[System.Runtime.CompilerServices.SpecialName]
		int M();
		bool Q();
		void L();
		bool H(LD R);
		bool G(LD R);
		int D(LD R);
		int V(LD R);
		int O(LD R);
		int K(LD R);
	}

	[Flags]
	public enum ZIB : sbyte {
		R = 1,
		Z = 2
	}

	public enum ZSF : sbyte {
		R = 0,
		Z = 3,
		F = 4
	}

	public interface ZUB : ANB
	{
		DNB U { get; }
		GMB M { get; }
	}

	/// <summary>
	/// Z is 0, so default(ZVZ) is Z even though R is declared first.
	/// </summary>
	internal enum ZVZ
	{
		R = 1,
		Z = 0
	}

	/// <summary>
	/// FB is the only settable member; all the others are read-only through this interface.
	/// </summary>
	public interface ZWB {
		ZZB RB { get; }
		LD L { get; }
		XH Q { get; }
		LMB G { get; }
		RDB D { get; }
		LMB O { get; }
		RDB K { get; }
		object V { get; }
		object T { get; }
		object H { get; }
		bool BB { get; }
		bool ZB { get; }
		RZB M { get; }
		bool FB { get; set; }
	}

	public enum ZYF : sbyte {
		R = 0,
		Z = 1,
		F = 2
	}

	/// <summary>
	/// Eight consecutive values 0 to 7, so any member fits in three bits.
	/// </summary>
	public enum ZZB : sbyte
	{
		R = 0,
		Z = 1,
		F = 2,
		J = 3,
		W = 4,
		P = 5,
		S = 6,
		U = 7
	}
}
