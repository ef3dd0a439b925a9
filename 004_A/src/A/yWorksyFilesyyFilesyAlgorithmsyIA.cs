/*
 * Declares enums, constant classes and interfaces with no method bodies, for other code in
 * namespace A to implement and pass around. The interfaces connect only through their signatures:
 * NJG creates and returns VMG, OSG and SQG values, LJG hands out SQG objects by index, RJG maps a
 * VMG to a ZJG and an OSG to an XJG, and IRG maps four kinds of input to ERG, MRG, URG and TRG.
 * Many entry points, such as those of AEM, KHG, OUG and SHG, take a JBG first and then some of
 * LJG, RJG and NJG. Public types can be used outside the assembly; the internal ones only inside
 * it.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// The values 1, 2, 4 and 8 are single bits, but the enum has no Flags attribute, so ToString
	/// on a combined value such as 3 returns the number "3" rather than member names.
	/// </summary>
	public enum ADG:sbyte{S=0,G=1,M=2,T=4,I=8,}
	/// <summary>
	/// Every member takes a JBG first. QG and OG share one signature, and BG, PG, DG, KG, AG and CG
	/// share another, so an implementer can't tell these calls apart by their parameters alone.
	/// </summary>
	internal interface AEM
	{
		void JG(JBG S,LJG G,RJG M);
		void QG(JBG S,SQG G,XJG M,NJG T,VMG I,OSG W);
		void OG(JBG S,SQG G,XJG M,NJG T,VMG I,OSG W);
		void BG(JBG S,LJG G,RJG M,NJG T);
		void PG(JBG S,LJG G,RJG M,NJG T);
		void DG(JBG S,LJG G,RJG M,NJG T);
		void KG(JBG S,LJG G,RJG M,NJG T);
		void AG(JBG S,LJG G,RJG M,NJG T);
		void CG(JBG S,LJG G,RJG M,NJG T);
	}
	/// <summary>
	/// ICollection and ICollection&lt;object&gt; each declare their own Count, which would make
	/// Count ambiguous on an AGM variable; redeclaring it here gives callers one member to bind to.
	/// Clear, Contains and Remove repeat the ICollection&lt;object&gt; signatures, so a class with
	/// one public member of each shape satisfies every declaration.
	/// </summary>
	public interface AGM:ICollection,System.Collections.Generic.ICollection<object>
	{
		bool Q(object S);
		bool O(AGM S);
		void Clear();
		bool Contains(object o);
		bool XG(AGM S);
		bool R{get;}
		AY CG();
		bool Remove(object o);
		bool BG(AGM S);
		bool PG(AGM S);
		int Count{get;}
		object[] YG();
		System.Array YG(System.Array S);
	}
	internal interface ANM{void I(JYM S,JNM G,JNM M);}
	/// <summary>
	/// Through IList and ICollection&lt;object&gt; two Remove shapes arrive, one returning void and
	/// one returning bool. The redeclared bool Remove, together with IndexOf, Contains, Clear and
	/// Count, is what a call on an ASG-typed variable binds to.
	/// </summary>
	public interface ASG:AGM,IList,System.Collections.Generic.IList<object>
	{
		bool Q(object S);
		bool O(AGM S);
		/// <summary>
		/// These overloads differ from Q(object) and O(AGM) only by a leading int, so a call with a
		/// single argument always reaches the one-argument forms.
		/// </summary>
		void Q(int S,object G);
		bool O(int S,AGM G);
		object IM(int S);
		int IndexOf(object o);
		int GM(object S);
		CSG ZG();
		CSG ZG(int S);
		bool Remove(object o);
		bool BG(AGM S);
		object TM(int S);
		object MM(int S,object G);
		ASG WM(int S,int G);
		void Clear();
		bool Contains(object o);
		int Count{get;}
	}
	internal interface ASM
	{
		VMG T();
		bool I();
		void W();
		void U(VMG S,int G);
		void H(VMG S,int G);
	}
	internal interface AXM
	{
		[System.Runtime.CompilerServices.SpecialName]void SG(BYM S);
		[System.Runtime.CompilerServices.SpecialName]void GG(int S);
		void MG();
		[System.Runtime.CompilerServices.SpecialName]BYM TG();
		void IG();
	}
	public enum BDG:sbyte{S=2,G=0,M=3,T=1,I=-1,}
	/// <summary>
	/// BGG and SGG declare the same eight members on top of LSG, and RSG repeats four of them with
	/// identical signatures. Yet BGG and SGG extend neither RSG nor each other, so a single class
	/// serves all three only if it lists each interface.
	/// </summary>
	public interface BGG:LSG
	{
		void D(object S,object G);
		object J(object S);
		void K(object S,bool G);
		bool Q(object S);
		void Z(object S,double G);
		double O(object S);
		void R(object S,int G);
		int P(object S);
	}
	public interface BKG{double MG(APG S);}
	internal interface BNM{void I(JYM S,JNM G,JNM M);}
	/// <summary>
	/// K, Z and R mirror DPG's F, V and J, with a WPG and a second JPG added; Z also takes an XPG
	/// where DPG.V takes an FPG.
	/// </summary>
	public interface BPG
	{
		object D{get;}
		EX K(WX S,WPG G,JPG M,JPG T,object I);
		KSG Z(XPG S,WPG G,JPG M,JPG T);
		object R(EX S,WPG G,JPG M,JPG T);
	}
	/// <summary>
	/// No member is 0, so default(CDG), the value with no flags set, has no name; S|G|M is 7.
	/// </summary>
	[Flags]public enum CDG:sbyte{S=1,G=2,M=4,}
	public interface CJG
	{
		object S(object S);
		object G(object S);
		object M(object S);
		object T(object S);
		object I(object S);
	}
	internal interface CQM
	{
		bool W(OQM S);
		double U(OQM S);
	}
	public interface CSG:AY
	{
		void O(object S);
		bool Z{get;}
		int K();
		object D();
		int P();
		void Q(object S);
	}
	internal interface CTT
	{
		bool H(zaldaNia.jalsaTro.Algorithms.Graph S);
		bool F(BYM S);
	}
	internal interface CYM
	{
		int TG(zaldaNia.jalsaTro.Algorithms.Graph S,VMG G,VMG M,SGG T,SGG I,int W,BGM U,BGM H,SGG F,SGG V);
	}
	internal interface CZM
	{
		void PG(LZM S);
		[System.Runtime.CompilerServices.SpecialName]XSG DG();
	}
	/// <summary>
	/// S is 0 and names the empty set, so HasFlag(DDG.S) returns true for every value.
	/// </summary>
	[Flags]public enum DDG:int{S=0,G=1,M=2,T=4,I=8,}
	public interface DPG
	{
		object H{get;}
		EX F(WX S,JPG G,object M);
		KSG V(FPG S,JPG G);
		object J(EX S,JPG G);
	}
	internal interface DQT:PJT
	{
		System.Collections.IComparer SG();
		object GG();
		object MG();
	}
	internal interface ECM
	{
		[System.Runtime.CompilerServices.SpecialName]void TG(JYM S);
		void IG();
		[System.Runtime.CompilerServices.SpecialName]int WG();
	}
	public interface EIG
	{
		int GB(JBG S,BGG G,XSG M);
	}
	internal interface EIT{ASG I(ASG S,FIT[] G);}
	public enum ENG:sbyte{S=0,G=2,M=4,}
	public interface ERG
	{
		VMG J{get;}
		int Q{get;}
		GRG O{get;}
		object P{get;}
		VMG D{get;}
	}
	public enum EWG:sbyte{S=0,G=1,}
	public enum EZT:int{S=0,G=1,M=2,T=3,}
	/// <summary>
	/// Composite members: R=33 is S|W (1+32), SG=57 is S|T|I|W (1+8+16+32), GG=198 is G|M|U|H
	/// (2+4+64+128), MG=255 is S through H, and L=130816 is F through Z (2^17 − 2^8). 57 &amp; 198
	/// is 0 and 57 + 198 is 255, so SG|GG equals MG, and MG|L = 131071 sets every single-bit
	/// member.
	/// </summary>
	[Flags]public enum FDG:int{S=1,G=2,M=4,T=8,I=16,W=32,U=64,H=128,F=256,V=512,J=1024,Q=2048,O=4096,P=8192,D=16384,K=32768,Z=65536,R=33,L=130816,SG=57,GG=198,MG=255,}
	/// <summary>
	/// FGG and NSG both extend KZ and share EG and UG. They differ only in their property: HG, a
	/// VMG, here and WG, an OSG, in NSG.
	/// </summary>
	public interface FGG:KZ
	{
		VMG HG{get;}
		void EG();
		void UG();
	}
	public interface FIG{void HB(JBG S,LJG G,RJG M);}
	/// <summary>
	/// Holds five runs of codes, each restarting at 0: S..I are 0..4, W and U are 0 and 1, H..V are
	/// 0..2, J and Q are 0 and 1, and O..K are 0..3. Equal numbers here don't mark the same
	/// meaning. As const fields, these values are copied into calling code when it is compiled, so
	/// changing one means rebuilding its callers.
	/// </summary>
	internal static class FLM
	{
		public const short S=0;
		public const short G=1;
		public const short M=2;
		public const short T=3;
		public const short I=4;
		public const short W=0;
		public const short U=1;
		public const short H=0;
		public const short F=1;
		public const short V=2;
		public const short J=0;
		public const short Q=1;
		public const short O=0;
		public const short P=1;
		public const short D=2;
		public const short K=3;
	}
	/// <summary>
	/// FPG and XPG both extend HPG, and each declares its own H, of type DPG here and BPG in XPG;
	/// IRG.P takes the first and IRG.D the second.
	/// </summary>
	public interface FPG:HPG{DPG H{get;}}
	public enum FWG:sbyte{S=0,G=1,M=2,}
	public enum FZT:int{S=0,G=1,M=2,}
	public interface GBT
	{
		KX F(JBG S,VMG G,QMG M);
	}
	public enum GFG:int{S=0,G=1,}
	/// <summary>
	/// Numbering starts at 1, so default(GGG) is 0 and matches none of S, G or M; HWG, VDG and ODG
	/// below behave the same way.
	/// </summary>
	public enum GGG:sbyte{S=1,G=2,M=3,}
	public enum GKG:sbyte{S=0,G=1,M=2,T=3,I=4,}
	internal interface GPM{void G(TPM.MPM S);}
	public interface GQG
	{
		int M{get;set;}
		bool T();
	}
	public enum GRG:sbyte{S=0,G=1,M=2,T=3,I=4,}
	public enum GWG:sbyte{S=0,G=1,}
	public enum GZT:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=7,}
	/// <summary>
	/// V=18 is G|I (2+16), Q=63 is S through W (1+2+4+8+16+32), and O=448 is U|H|F (64+128+256).
	/// J=128 has the same value as H, so ToString or Enum.GetName on 128 may return either name.
	/// </summary>
	[Flags]public enum HDG:int{S=1,G=2,M=4,T=8,I=16,W=32,U=64,H=128,F=256,V=18,J=128,Q=63,O=448,}
	public interface HPG
	{
		JX I{get;}
		EX W{get;}
		object U{get;set;}
	}
	public interface HUG{void J(JBG S,VMG G);}
	public enum HWG:sbyte{S=1,G=2,}
	internal interface IHM
	{
		bool J(zaldaNia.jalsaTro.Algorithms.Graph S,VMG G,VMG M);
		void Q(zaldaNia.jalsaTro.Algorithms.Graph S,int[] G,int[] M);
		System.Collections.IComparer O(zaldaNia.jalsaTro.Algorithms.Graph S,KSG[] G,int[] M);
		void P(zaldaNia.jalsaTro.Algorithms.Graph S,RJG G,bool M);
		void D(zaldaNia.jalsaTro.Algorithms.Graph S,RJG G,bool M);
		void K(zaldaNia.jalsaTro.Algorithms.Graph S,LJG G,RJG M);
		void Z();
	}
	public enum ING:sbyte{S=0,G=1,}
	internal interface IQM
	{
		void U(OQM S);
		void H(SOM S);
		void F(ASG S);
		void V(TOM S);
		void J();
	}
	public interface IRG
	{
		ERG Q(VMG S);
		MRG O(OSG S);
		URG P(FPG S);
		TRG D(XPG S);
	}
	/// <summary>
	/// H is -1, outside the run 0..6 that the other members use.
	/// </summary>
	public enum IWG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=-1,}
	public enum IZG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,}
	public enum IZT:sbyte{S=0,G=1,}
	/// <summary>
	/// F=0 names the empty set. T=7 is S|G|M and H=56 is I|W|U (8+16+32), so T and H split the six
	/// bits into two groups that don't overlap, and T|H is 63.
	/// </summary>
	[Flags]public enum JDG:sbyte{S=1,G=2,M=4,T=7,I=8,W=16,U=32,H=56,F=0,}
	public interface JIG{QMG[] FB(JBG S,BGG G,int M);}
	public interface JKG{UX S(JPG S,double G,double M,double T,double I);}
	public interface JPG
	{
		double I{get;}
		double W{get;}
		double U{get;}
		double H{get;}
		void F(double S,double G);
		void V(double S,double G);
	}
	internal interface JPM{void I();}
	public enum JZT:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,}
	/// <summary>
	/// The bits are not listed in order: T is 2 and G is 4. F=255 is the union of all eight
	/// (1+2+4+8+16+32+64+128).
	/// </summary>
	[Flags]public enum KDG:int{S=1,G=4,M=8,T=2,I=16,W=32,U=64,H=128,F=255,}
	public interface KHG{void T(JBG S,LJG G,RJG M,NJG T);}
	internal interface KHM{LJG S(VMG S);}
	internal interface KOM
	{
		NOM K(VMG S);
		XOM Z(OSG S);
		int R();
		[System.Runtime.CompilerServices.SpecialName]double L();
		[System.Runtime.CompilerServices.SpecialName]double SG();
		[System.Runtime.CompilerServices.SpecialName]double GG();
		[System.Runtime.CompilerServices.SpecialName]double MG();
		[System.Runtime.CompilerServices.SpecialName]double TG();
		[System.Runtime.CompilerServices.SpecialName]double IG();
		[System.Runtime.CompilerServices.SpecialName]double WG();
		[System.Runtime.CompilerServices.SpecialName]double EG();
		[System.Runtime.CompilerServices.SpecialName]RBM UG();
		[System.Runtime.CompilerServices.SpecialName]int HG();
		[System.Runtime.CompilerServices.SpecialName]JBG FG();
	}
	public interface KUG{void KM(JBG S,LJG G,RJG M,NJG T);}
	/// <summary>
	/// LBM extends RBM, and RBM.U takes an RBM and an LBM and returns an LBM, so each of the two
	/// interfaces is defined in terms of the other.
	/// </summary>
	internal interface LBM:RBM
	{
		void P();
		void D(RBM S);
		void K(double S,double G,double M);
		void Z(RBM S,double G);
		void R();
		void L(double S);
		[System.Runtime.CompilerServices.SpecialName]double V();
		[System.Runtime.CompilerServices.SpecialName]void SG(double S);
		[System.Runtime.CompilerServices.SpecialName]double J();
		[System.Runtime.CompilerServices.SpecialName]void GG(double S);
		[System.Runtime.CompilerServices.SpecialName]double Q();
		[System.Runtime.CompilerServices.SpecialName]void MG(double S);
		void TG(double S,double G,double M);
		void IG(double S);
	}
	internal interface LCM{[System.Runtime.CompilerServices.SpecialName]PCM U();}
	public enum LDG:sbyte{S=0,G=1,}
	public enum LHG:sbyte{S=0,G=1,M=2,T=3,}
	internal interface LIM
	{
		RBM IG(NOM S,OQM G,LBM M);
	}
	public interface LJG
	{
		int H();
		SQG I(int S);
		SQG W(YHG S,int G);
		void U(int S);
		LJG T();
	}
	public enum LOG:sbyte{S=0,G=1,M=2,}
	internal interface LSM
	{
		double U(WGM S);
		double H(WGM S);
		UX F(WGM S);
		WGM V(double S,double G);
		WGM J(UX S);
		[System.Runtime.CompilerServices.SpecialName]System.Collections.IComparer Q();
		[System.Runtime.CompilerServices.SpecialName]System.Collections.IComparer O();
		[System.Runtime.CompilerServices.SpecialName]System.Collections.IComparer P();
		int D(WGM S,WGM G,WGM M);
		int K(UGM S,WGM G);
		bool Z(WGM S,WGM G,WGM M);
		bool R(WGM S,WGM G,WGM M);
		bool L(WGM S,WGM G,WGM M);
		UGM SG(WGM S,WGM G);
		[System.Runtime.CompilerServices.SpecialName]System.Collections.IComparer GG();
		bool MG(WGM[] S,WGM G);
	}
	public interface LTG
	{
		void MO(JBG S,QMG[] G,YSG M);
		BGG TO{set;}
		double IO{set;}
		double WO{set;}
		double EO{set;}
		double ZH{set;}
	}
	internal interface LTM{[System.Runtime.CompilerServices.SpecialName]void S(bool S);}
	public enum LYG:sbyte{S=0,G=1,M=2,}
	/// <summary>
	/// An MBG is itself an NTG and also exposes a settable NTG through HJ. Nothing here requires HJ
	/// to be non-null or to differ from the object itself.
	/// </summary>
	public interface MBG:NTG{NTG HJ{get;set;}}
	internal interface MCM
	{
		void Q();
		[System.Runtime.CompilerServices.SpecialName]void O(JYM S);
		[System.Runtime.CompilerServices.SpecialName]void P(int S);
		[System.Runtime.CompilerServices.SpecialName]void D(UYM S);
	}
	/// <summary>
	/// S is 1 and G is 0, so an MGG that was never set reads as G.
	/// </summary>
	public enum MGG:int{S=1,G=0,}
	public enum MKG:sbyte{S=0,G=1,M=2,}
	public interface MQG{int J{get;set;}}
	internal interface MQM
	{
		void O(JPM S);
		void P(OQM S);
		bool D();
		void K(OQM S);
		bool Z();
		void R(OSG S,double G);
		void L(VMG S,double G);
		void SG(VMG S,double G);
		void GG(VMG S,double G);
		void MG(VMG S,double G);
		void TG(VMG S,double G);
		void IG(VMG S,double G);
		void WG(VMG S,RBM G);
		void EG(VMG S,double G,double M);
		void UG(VMG S);
		ZOM.AOM HG(ZOM S,object G);
		ZOM.COM FG(ZOM S,object G);
	}
	public interface MRG
	{
		object W{get;}
		RYG U{get;}
		OSG H{get;}
	}
	public enum MWG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,}
	internal interface NCM
	{
		[System.Runtime.CompilerServices.SpecialName]void SG(BYM S);
		void GG();
		void MG();
	}
	[Flags]public enum NDG:sbyte{S=1,G=2,}
	/// <summary>
	/// S is -1 and G is 0, and values jump from M=1 to T=4, so casting 2 or 3 gives an unnamed
	/// value.
	/// </summary>
	public enum NHG:sbyte{S=-1,G=0,M=1,T=4,I=5,W=6,}
	/// <summary>
	/// The widest interface here: it creates, looks up and returns VMG, OSG, SQG, ZJG and XJG
	/// values. BG, QG, KG and YG each come in two overloads, the second with a trailing VOG, so an
	/// implementer must supply both.
	/// </summary>
	public interface NJG
	{
		SQG AG(bool S,int G);
		SQG CG(bool S,int G);
		void ZG(SQG S,bool G);
		XSG DG(OSG S);
		void JM(OSG S);
		void VG(VMG S);
		void JG(VMG S);
		VMG BG(OSG S,bool G);
		VMG BG(OSG S,bool G,VOG M);
		OSG PG(VMG S);
		VMG QG(SQG S,VMG G,OSG M);
		VMG QG(SQG S,VMG G,OSG M,VOG T);
		void OG(VMG S);
		VMG TM(SQG S,object G);
		VMG KG(SQG S,OSG G);
		VMG KG(SQG S,OSG G,VOG M);
		VMG AM(SQG S,KX.DX G,OSG[] M);
		void CM(VMG S);
		OSG UM(VMG S,VMG G,OSG M,bool T,bool I);
		OSG HM(VMG S,VMG G,OSG M,bool T,bool I);
		OSG FM(VMG S,VMG G,OSG M);
		OSG VM(VMG S,VMG G,OSG M);
		OSG QM(SQG S,OSG G,VMG M);
		OSG OM(OSG S);
		VMG BM(SQG S,OSG G);
		OSG PM(VMG S);
		ZJG LG(VMG S);
		ZJG SM(VMG S,VMG G,OSG M);
		ZJG YG(VMG S,OSG G);
		ZJG YG(VMG S,OSG G,VOG M);
		ZJG IM(VMG S,object G,bool M);
		VMG GM(VMG S,SQG G,sbyte M);
		VMG MM();
		XJG RG(OSG S);
		XJG NG(OSG S);
		XJG XG(OSG S);
		void ZM(OSG S);
		XJG DM(OSG S,bool G,FCG M);
		XJG KM(OSG S,object G,object M);
		OSG WM(VMG S,VMG G);
		VMG EM(VMG S,object G,SQG M,OSG T);
	}
	internal interface NMG{bool G(object S);}
	internal interface NOM
	{
		[System.Runtime.CompilerServices.SpecialName]RBM WG();
		[System.Runtime.CompilerServices.SpecialName]double EG();
		[System.Runtime.CompilerServices.SpecialName]double UG();
		[System.Runtime.CompilerServices.SpecialName]double HG();
		[System.Runtime.CompilerServices.SpecialName]double FG();
		[System.Runtime.CompilerServices.SpecialName]double VG();
		[System.Runtime.CompilerServices.SpecialName]double JG();
		[System.Runtime.CompilerServices.SpecialName]RBM QG();
		[System.Runtime.CompilerServices.SpecialName]double BG();
		[System.Runtime.CompilerServices.SpecialName]double PG();
		[System.Runtime.CompilerServices.SpecialName]double DG();
		[System.Runtime.CompilerServices.SpecialName]double KG();
		[System.Runtime.CompilerServices.SpecialName]double CG();
		[System.Runtime.CompilerServices.SpecialName]VMG OG();
		[System.Runtime.CompilerServices.SpecialName]bool MG();
		[System.Runtime.CompilerServices.SpecialName]NOM GG();
		[System.Runtime.CompilerServices.SpecialName]double AG();
		[System.Runtime.CompilerServices.SpecialName]double ZG();
		[System.Runtime.CompilerServices.SpecialName]bool L();
		[System.Runtime.CompilerServices.SpecialName]bool SG();
		[System.Runtime.CompilerServices.SpecialName]bool TG();
		[System.Runtime.CompilerServices.SpecialName]bool IG();
	}
	public interface NSG:KZ
	{
		OSG WG{get;}
		void EG();
		void UG();
	}
	public interface NTG
	{
		bool IV(JBG S);
		void MV(JBG S);
	}
	public interface NYG
	{
		VMG I(HRG S,KSG G,object M);
		VMG W(HRG S,object G);
		VMG U(HRG S,object G);
		OSG H(HRG S,VMG G,VMG M,object T,bool I);
		OSG F(HRG S,VMG G,VMG M,object T);
		OSG V(HRG S,VMG G,VMG M,object T,object I);
	}
	public enum ODG:int{S=1,G=2,M=3,T=4,}
	internal interface OMT:KZ{void FG(OSG[] S);}
	public interface OUG
	{
		void IG(JBG S,LJG G,RJG M,NJG T);
		void WG(JBG S,LJG G,RJG M,NJG T);
	}
	public interface OWG
	{
		object ZP();
		object XP{get;set;}
		void YP(HWG S,bool G);
		bool NP(HWG S);
	}
	internal interface OZM
	{
		void FG(BYM S);
		[System.Runtime.CompilerServices.SpecialName]XSG J();
	}
	internal interface PCM
	{
		[System.Runtime.CompilerServices.SpecialName]PCM T();
		[System.Runtime.CompilerServices.SpecialName]KZ I();
		[System.Runtime.CompilerServices.SpecialName]bool W();
		[System.Runtime.CompilerServices.SpecialName]bool U();
		[System.Runtime.CompilerServices.SpecialName]int H();
	}
	/// <summary>
	/// S is -1 and G is 0, so a PDG that was never set reads as G.
	/// </summary>
	public enum PDG:sbyte{S=-1,G=0,M=1,T=2,}
	public interface PGG{FGG T(zaldaNia.jalsaTro.Algorithms.Graph S);}
	public interface PKT
	{
		void G(ASG S);
		void M();
	}
	internal interface QCM{void T(PCM S);}
	/// <summary>
	/// M is 3 and T is 2, the reverse of declaration order, so ordering by value puts T before M.
	/// </summary>
	public enum QDG:sbyte{S=0,G=1,M=3,T=2,}
	internal interface QEM
	{
		[System.Runtime.CompilerServices.SpecialName]void Q(double S);
		[System.Runtime.CompilerServices.SpecialName]void O(double S);
		[System.Runtime.CompilerServices.SpecialName]void P(double S);
		[System.Runtime.CompilerServices.SpecialName]void D(double S);
		[System.Runtime.CompilerServices.SpecialName]void K(double S);
		[System.Runtime.CompilerServices.SpecialName]void Z(double S);
		[System.Runtime.CompilerServices.SpecialName]void R(double S);
		[System.Runtime.CompilerServices.SpecialName]void L(double S);
		int SG();
		void GG(OSG S);
		void MG(OSG S);
		[System.Runtime.CompilerServices.SpecialName]XSG TG();
		double IG();
		double WG();
		[System.Runtime.CompilerServices.SpecialName]double EG();
		[System.Runtime.CompilerServices.SpecialName]double UG();
		[System.Runtime.CompilerServices.SpecialName]double HG();
		[System.Runtime.CompilerServices.SpecialName]double FG();
		UX VG(double S,double G);
		UX JG(double S,double G);
		double QG(double S,double G);
		double OG(double S,double G);
	}
	public interface QGG{void M(HGG S);}
	internal interface RBM
	{
		double I(RBM S);
		double W();
		LBM U(RBM S,LBM G);
		double H(RBM S);
		double F(RBM S);
		[System.Runtime.CompilerServices.SpecialName]double V();
		[System.Runtime.CompilerServices.SpecialName]double J();
		[System.Runtime.CompilerServices.SpecialName]double Q();
		[System.Runtime.CompilerServices.SpecialName]bool O();
	}
	internal interface RCM{[System.Runtime.CompilerServices.SpecialName]object W();}
	public enum RDG:sbyte{S=0,G=1,M=2,}
	public enum RHG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=7,F=8,V=9,J=10,Q=11,O=12,P=13,D=14,K=15,}
	public interface RJG
	{
		ZJG T(VMG S);
		XJG M(OSG S);
	}
	internal interface RLM:OZM
	{
		[System.Runtime.CompilerServices.SpecialName]XSG KG();
		[System.Runtime.CompilerServices.SpecialName]NSG AG();
		[System.Runtime.CompilerServices.SpecialName]void CG(BST S);
		[System.Runtime.CompilerServices.SpecialName]void ZG(SGG S);
		[System.Runtime.CompilerServices.SpecialName]VMG JG();
		[System.Runtime.CompilerServices.SpecialName]VMG VG();
	}
	public enum ROG:sbyte{S=0,G=1,M=2,T=3,}
	public interface RSG
	{
		void D(object S,object G);
		void R(object S,int G);
		void Z(object S,double G);
		void K(object S,bool G);
	}
	public enum RTG:int{S=0,G=1,M=2,T=3,I=4,}
	internal interface RTM{[System.Runtime.CompilerServices.SpecialName]bool S();}
	internal interface RWM
	{
		void S(JBG S,BGG G,BGG M);
		VMG G(JBG S,OSG G,BGG M,BGG T);
		void M(JBG S,BGG G,BGG M);
	}
	public enum RYG:sbyte{S=0,G=1,M=2,T=3,}
	public enum SFG:sbyte{S=0,G=1,M=2,}
	public interface SGG:LSG
	{
		void D(object S,object G);
		object J(object S);
		void K(object S,bool G);
		bool Q(object S);
		void Z(object S,double G);
		double O(object S);
		void R(object S,int G);
		int P(object S);
	}
	public interface SHG
	{
		void O(JBG S,LJG G,RJG M);
		double P(JBG S,SQG G,RJG M,VMG T,VMG I);
		void D(JBG S,LJG G,RJG M);
	}
	public enum SKG:sbyte{S=0,G=1,}
	internal interface SOM{void G(ZOM.COM S,OQM G,LBM M);}
	internal static class SPM
	{
		public const double S=0.001;
	}
	public interface SQG
	{
		void F(VMG S);
		void D(OSG S);
		KSG P{get;}
		void U(VMG S);
		void U();
		QMG J{get;}
		void O(KSG S);
		YHG Q{get;}
		int V{get;}
		OTG H{get;set;}
	}
	internal interface SQM{void W(DOM S);}
	[Flags]public enum SRG:sbyte{S=1,G=2,M=4,}
	internal interface SXM{OSG G(OSG S);}
	public interface TFG
	{
		object I{get;}
		void W();
		void U(object S,object G);
		void H(object S,object G);
		void F(object S);
		void V(object S);
	}
	public enum TGG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=7,F=8,V=9,J=10,Q=11,O=12,P=13,}
	public enum TNG:sbyte{S=0,G=1,}
	internal interface TOM{double O(NOM S,OQM G);}
	public interface TQG
	{
		object M{get;}
		void T();
		MQG I(object S,object G);
		MQG I(object S,object G,int M);
		MQG I(object S,object G,int M,int T);
		MQG W(object S,object G);
		MQG W(object S,object G,int M);
		MQG W(object S,object G,int M,int T);
		MQG U(object S,object G);
		MQG H(object S);
		MQG F(object S);
		void V(object S);
	}
	/// <summary>
	/// TRG, like URG below, exposes only an object M, so the two differ by type alone, and that
	/// type decides which IRG method produced the value.
	/// </summary>
	public interface TRG
	{
		object M{get;}
	}
	public enum TWG:sbyte{S=0,G=1,}
	internal interface TZM
	{
		void SG(OSG S,OSG[] G);
		void GG(OSG[] S,OSG G);
		void MG(OSG S,DMT[] G,DMT[] M);
		void TG(OSG S,DMT[] G,DMT[] M);
	}
	/// <summary>
	/// S through P are the plain numbers 0..13, not bits. D=31 sets the low five bits, which hold
	/// any of those numbers; K=32 and Z=64 lie above them. So value &amp; D gives the numbered
	/// part, and K and Z can be tested on their own; the largest combination, 13|32|64 = 109, still
	/// fits in an sbyte.
	/// </summary>
	[Flags]public enum UDG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=7,F=8,V=9,J=10,Q=11,O=12,P=13,D=31,K=32,Z=64,}
	public interface UHG{void G(JBG S,RJG G,LJG M,LJG T);}
	public enum UNG:sbyte{S=0,G=1,M=2,T=3,}
	public interface URG
	{
		object M{get;}
	}
	/// <summary>
	/// Like FLM, runs of values restart at 0 (S..I, W..V, J..O, P..D); the last run, K..L (0..3),
	/// is int rather than short. As const fields, these values are copied into calling code when it
	/// is compiled.
	/// </summary>
	internal static class URM
	{
		public const short S=0;
		public const short G=1;
		public const short M=2;
		public const short T=3;
		public const short I=4;
		public const short W=0;
		public const short U=1;
		public const short H=2;
		public const short F=3;
		public const short V=4;
		public const short J=0;
		public const short Q=1;
		public const short O=2;
		public const short P=0;
		public const short D=1;
		public const int K=0;
		public const int Z=1;
		public const int R=2;
		public const int L=3;
	}
	/// <summary>
	/// The values 18, 66 and 34 are not in ascending order, and none is 0, so a UWG that was never
	/// set has no name.
	/// </summary>
	public enum UWG:sbyte{S=18,G=66,M=34,}
	public interface VBG
	{
		JPG QT(object S);
		WPG OT(object S);
		FPG[] BT(object S);
		XPG[] PT(object S);
		AX DT();
	}
	public enum VDG:sbyte{S=1,G=2,M=3,T=4,I=5,}
	public enum WNG:sbyte{S=0,G=1,M=2,T=3,}
	public interface WPG
	{
		int T();
		UX I(int S);
		void W(int S,double G,double M);
		void U(double S,double G);
		void H();
		UX F{get;set;}
		UX V{get;set;}
	}
	public interface WQG
	{
		void EG(JBG S,RJG G,LJG M);
		void UG(JBG S,RJG G,LJG M,SHG T);
	}
	public interface WRG{void S(VRG S);}
	public enum WWG:sbyte{S=0,G=1,}
	[Flags]public enum XDG:sbyte{S=1,G=2,}
	public enum XHG:sbyte{S=0,G=1,M=2,T=3,I=4,W=5,U=6,H=7,}
	/// <summary>
	/// TG is the only member that can be set. P and Z both return FCG, and D and R both return AGM,
	/// so same-typed members differ by name only.
	/// </summary>
	public interface XJG
	{
		XHG SG{get;}
		VMG Q{get;}
		OSG J{get;}
		FCG P{get;}
		AGM D{get;}
		FCG Z{get;}
		AGM R{get;}
		object K{get;}
		object L{get;}
		object O{get;}
		bool GG{get;}
		bool MG{get;}
		CHG V{get;}
		bool TG{get;set;}
	}
	internal interface XOM
	{
		[System.Runtime.CompilerServices.SpecialName]double U();
		[System.Runtime.CompilerServices.SpecialName]double H();
		[System.Runtime.CompilerServices.SpecialName]NOM F();
		[System.Runtime.CompilerServices.SpecialName]NOM V();
	}
	public interface XPG:HPG
	{
		BPG H{get;}
		OCG V{get;}
	}
	internal interface XYM
	{
		[System.Runtime.CompilerServices.SpecialName]void U(JYM S);
		[System.Runtime.CompilerServices.SpecialName]bool H();
		[System.Runtime.CompilerServices.SpecialName]double F();
		[System.Runtime.CompilerServices.SpecialName]int V();
		bool J();
		void Q();
		bool O(VMG S);
		bool P(VMG S);
		int D(VMG S);
		int K(VMG S);
		int Z(VMG S);
		int R(VMG S);
	}
	internal interface YBM
	{
		void UG(JBG S);
		void HG(JBG S);
	}
	/// <summary>
	/// Same names and values as HDG, including J matching H at 128, but it is a separate type, so
	/// moving a value between the two needs an explicit cast.
	/// </summary>
	[Flags]public enum YDG:int{S=1,G=2,M=4,T=8,I=16,W=32,U=64,H=128,F=256,V=18,J=128,Q=63,O=448,}
	public enum YHG:sbyte{S=0,G=1,M=2,T=3,}
	internal interface YHM
	{
		QEM T(int S);
		QEM I(int S);
		QEM W(int S);
		double U(int S);
		double H(int S);
		double F(int S);
		int V(int S);
		[System.Runtime.CompilerServices.SpecialName]XSG J();
		void Q(OSG S);
		DGG O();
	}
	internal interface YIM{void TG(OQM S,ZOM G);}
}
