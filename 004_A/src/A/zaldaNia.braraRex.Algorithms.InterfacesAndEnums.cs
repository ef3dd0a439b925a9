/*
 * Declares interfaces that fix method and property signatures with no bodies, and enums and
 * constant classes that fix named integer codes. The interfaces refer to one another: EWU, QWU and
 * TWU return DWU, FP, HH, TWU and UWU values, and FCU returns arrays of the GJU and UAU types that
 * KNU accepts. Several interfaces take the same parameter run NCU, WWU, QWU, EWU. KUE and ZFE work
 * on the Graph type reached through the Q alias to the Algorithms namespace.
 */
namespace A
{
	using C = System.Collections;
	using G = System.Collections.Generic;
	using P = System.Runtime.CompilerServices;
	using Q = zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// RU, YU, NU and MU each come as two overloads, the second adding a trailing FDU argument, so
	/// an implementer must supply both. ZU, TE, MU and QE return TWU, and LU, IU, PU, FE and NE
	/// return UWU, the same result types that QWU.Q and QWU.O produce.
	/// </summary>
	public interface EWU
	{
		DWU XU (bool T, int U);
		DWU HU (bool T, int U);
		void BU (DWU T, bool U);
		UB FU (HH T);
		void SE (HH T);
		void KU (FP T);
		void SU (FP T);
		FP RU (HH T, bool U);
		FP RU (HH T, bool U, FDU O);
		HH GU (FP T);
		FP YU (DWU T, FP U, HH O);
		FP YU (DWU T, FP U, HH O, FDU Q);
		void VU (FP T);
		FP OE (DWU T, object U);
		FP NU (DWU T, HH U);
		FP NU (DWU T, HH U, FDU O);
		FP XE (DWU T, A.LR.MR U, HH[] O);
		void HE (FP T);
		HH CE (FP T, FP U, HH O, bool Q, bool W);
		HH JE (FP T, FP U, HH O, bool Q, bool W);
		HH AE (FP T, FP U, HH O);
		HH KE (FP T, FP U, HH O);
		HH YE (DWU T, HH U, FP O);
		HH VE (HH T);
		FP RE (DWU T, HH U);
		HH GE (FP T);
		TWU ZU (FP T);
		TWU TE (FP T, FP U, HH O);
		TWU MU (FP T, HH U);
		TWU MU (FP T, HH U, FDU O);
		TWU QE (FP T, object U, bool O);
		FP UE (FP T, DWU U, sbyte O);
		FP EE ();
		UWU LU (HH T);
		UWU IU (HH T);
		UWU PU (HH T);
		void BE (HH T);
		UWU FE (HH T, bool U, GYU O);
		UWU NE (HH T, object U, object O);
		HH WE (FP T, FP U);
		FP DE (FP T, object U, DWU O, HH Q);
	}
	public enum FAU : sbyte
	{
		/// <summary>
		/// Numbering starts at 1, so default(FAU), which is 0, matches no named member. HAU, JVO,
		/// SVO, TVO and UGO likewise have no zero member.
		/// </summary>
		T = 1, U = 2, O = 3, Q = 4, W = 5
	}
	public interface FCU
	{
		NJU YO (object T);
		SJU VO (object T);
		GJU[] RO (object T);
		UAU[] GO (object T);
		ZR FO ();
	}
	public enum FVO
	{
		T = 0, U = 1
	}
	[System.Flags]
	public enum GAU
	{
		/// <summary>
		/// No underlying type is given, so the base is int, which is why M = 0x10000 fits. T
		/// through M are single bits.
		/// </summary>
		T = 1, U = 2, O = 4, Q = 8, W = 0x10, D = 0x20, J = 0x40, K = 0x80, S = 0x100, V = 0x200,
		R = 0x400, G = 0x800, F = 0x1000, H = 0x2000, P = 0x4000, I = 0x8000, M = 0x10000, L = 0x21, Z = 0x1FF00,
		/// <summary>
		/// TU = 57 = 0x39 = T|Q|W|D and UU = 198 = 0xC6 = U|O|J|K. They share no bit, and together
		/// they give EU = 0xFF, which is all of T through K.
		/// </summary>
		TU = 57, UU = 198, EU = 0xFF
	}
	public interface GJU : RJU
	{
		IJU K
		{
			get;
		}
	}
	public enum GVO
	{
		T = 0, U = 1, O = 2
	}
	public interface GYO
	{
		void V (WB T, WB U, WB O);
		void R ();
	}
	public enum HAU : int
	{
		T = 1, U = 2, O = 3, Q = 4
	}
	public enum HCO : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public interface HKO
	{
		int T
		{
			set;
		}
	}
	internal static class HTO
	{
		/// <summary>
		/// These are const, so their values are copied into each use at compile time.
		/// </summary>
		public const sbyte T = 0;
		public const sbyte U = 1;
		public const sbyte O = 2;
	}
	public interface HTU
	{
		void QU (NCU T, WWU U, QWU O, EWU Q);
		void WU (NCU T, WWU U, QWU O, EWU Q);
	}
	[System.Flags]
	public enum IAU : int
	{
		/// <summary>
		/// T is 0 and means no flag is set. HasFlag(IAU.T) is true for every value, so test for T
		/// with == instead.
		/// </summary>
		T = 0, U = 1, O = 2, Q = 4, W = 8
	}
	public enum ICO : sbyte
	{
		/// <summary>
		/// Value order differs from declared order: O (1) is below U (2). XAU and TVO also list
		/// members out of value order, so compare them by value.
		/// </summary>
		T = 0, U = 2, O = 1
	}
	public interface IJU
	{
		object K
		{
			get;
		}
		VR S (YR T, NJU U, object O);
		MH V (GJU T, NJU U);
		object R (VR T, NJU U);
	}
	internal interface IWO : PQO
	{
		C.IComparer TU ();
		object UU ();
		object EU ();
	}
	public interface JCU : EM
	{
		EM SS
		{
			get;
			set;
		}
	}
	public enum JKU : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public interface JNU
	{
		object D
		{
			get;
		}
		QNU J
		{
			get;
		}
		HH K
		{
			get;
		}
	}
	public enum JVO : sbyte
	{
		T = 1, U = 2, O = 3, Q = 4
	}
	internal interface JWE
	{
		void F (NJE T);
		void H (HWE T);
		bool P ();
		void I (HWE T);
		bool M ();
		void L (HH T, double U);
		void Z (FP T, double U);
		void TU (FP T, double U);
		void UU (FP T, double U);
		void EU (FP T, double U);
		void OU (FP T, double U);
		void QU (FP T, double U);
		void WU (FP T, QJE U);
		void DU (FP T, double U, double O);
		void CU (FP T);
		TCE.LDE JU (TCE T, object U);
		TCE.ZDE AU (TCE T, object U);
	}
	public interface JWU
	{
		int R
		{
			get;
			set;
		}
	}
	internal interface JYE
	{
		void G ();
		[P.SpecialName]
		void F (NFE T);
		[P.SpecialName]
		void H (int T);
		[P.SpecialName]
		void P (VFE T);
	}
	public enum KGU : sbyte
	{
		T = 0, U = 1
	}
	/// <summary>
	/// H and P accept the GJU and UAU element types of the arrays that FCU.RO and FCU.GO return.
	/// </summary>
	public interface KNU
	{
		YNU G (FP T);
		JNU F (HH T);
		VNU H (GJU T);
		ANU P (UAU T);
	}
	internal interface KUE
	{
		/// <summary>
		/// Every member except M takes a Q.Graph as its first argument.
		/// </summary>
		bool R (Q.Graph T, FP U, FP O);
		void G (Q.Graph T, int[] U, int[] O);
		C.IComparer F (Q.Graph T, MH[] U, int[] O);
		void H (Q.Graph T, QWU U, bool O);
		void P (Q.Graph T, QWU U, bool O);
		void I (Q.Graph T, WWU U, QWU O);
		void M ();
	}
	public enum KVO : sbyte
	{
		T = 0, U = 1
	}
	public enum KVU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3, W = 4, D = 5, J = 6
	}
	public enum LAU : sbyte
	{
		/// <summary>
		/// U, O, Q and W are the powers of two 1, 2, 4 and 8, but there is no Flags attribute.
		/// ToString therefore prints a combination such as O|Q as the number 6. SVO is the same.
		/// </summary>
		T = 0, U = 1, O = 2, Q = 4, W = 8
	}
	/// <summary>
	/// ICollection and ICollection&lt;object&gt; both define Count, and only the generic one has
	/// Clear, Contains and Remove. The new declarations give LBU a single member of each name, and
	/// one public member in a class satisfies both that member and its base-interface counterpart.
	/// </summary>
	public interface LBU : C.ICollection, G.ICollection<object>
	{
		bool G (object T);
		bool F (LBU T);
		new void Clear ();
		new bool Contains (object o);
		bool PU (LBU T);
		bool L
		{
			get;
		}
		TN HU ();
		new bool Remove (object o);
		bool RU (LBU T);
		bool GU (LBU T);
		new int Count
		{
			get;
		}
		object[] MU ();
		System.Array MU (System.Array T);
	}
	internal interface LGE
	{
		void W (NFE T, NGE U, NGE O);
	}
	internal interface LHU
	{
		FP Q ();
		bool W ();
		void D ();
		void J (FP T, int U);
		void K (FP T, int U);
	}
	public interface LSO : DQO
	{
		C.IComparer KU ();
	}
	public interface MAO
	{
		void Q (FP T, object U);
		void W (FP T, object U);
		FP D ();
		FP J
		{
			get;
		}
		void K ();
		bool S (FP T);
		object V (FP T);
		bool R
		{
			get;
		}
		int G ();
	}
	[System.Flags]
	public enum MAU
	{
		/// <summary>
		/// Members are listed out of value order, with Q = 2 after U = 4 and O = 8. S = 0xFF is the
		/// union of all eight single-bit members.
		/// </summary>
		T = 1, U = 4, O = 8, Q = 2, W = 0x10, D = 0x20, J = 0x40, K = 0x80, S = 0xFF
	}
	internal interface MDE
	{
		ECE I (FP T);
		UCE M (HH T);
		int L ();
		[P.SpecialName]
		double Z ();
		[P.SpecialName]
		double TU ();
		[P.SpecialName]
		double UU ();
		[P.SpecialName]
		double EU ();
		[P.SpecialName]
		double OU ();
		[P.SpecialName]
		double QU ();
		[P.SpecialName]
		double WU ();
		[P.SpecialName]
		double DU ();
		[P.SpecialName]
		QJE CU ();
		[P.SpecialName]
		int JU ();
		[P.SpecialName]
		NCU AU ();
	}
	internal interface MPE : MV
	{
		[P.SpecialName]
		IPE KU ();
	}
	public interface MTU
	{
		void NE (NCU T, WWU U, QWU O, EWU Q);
	}
	internal interface MUE
	{
		WWU T (FP T);
	}
	public interface MUU
	{
		void Q (NCU T, WWU U, QWU O, EWU Q);
	}
	internal interface MWO : MQO
	{
		C.IComparer EO ();
		object OO ();
		object QO ();
	}
	internal interface MZU
	{
		/// <summary>
		/// RU, GU, FU, NU, XU and HU take the NCU, WWU, QWU, EWU run also used by HTU, MTU and MUU.
		/// SU leaves out EWU, and YU and VU take DWU, UWU, EWU, FP and HH after NCU.
		/// </summary>
		void SU (NCU T, WWU U, QWU O);
		void YU (NCU T, DWU U, UWU O, EWU Q, FP W, HH D);
		void VU (NCU T, DWU U, UWU O, EWU Q, FP W, HH D);
		void RU (NCU T, WWU U, QWU O, EWU Q);
		void GU (NCU T, WWU U, QWU O, EWU Q);
		void FU (NCU T, WWU U, QWU O, EWU Q);
		void NU (NCU T, WWU U, QWU O, EWU Q);
		void XU (NCU T, WWU U, QWU O, EWU Q);
		void HU (NCU T, WWU U, QWU O, EWU Q);
	}
	public interface NAO
	{
		bool S
		{
			get;
		}
		bool V (FP T);
		void R (FP T, int U);
		FP G
		{
			get;
		}
		FP F ();
		void H (FP T, int U);
		void P ();
		int I (FP T);
		void M ();
	}
	[System.Flags]
	public enum NAU : sbyte
	{
		/// <summary>
		/// Q = 7 = T|U|O and K = 0x38 = W|D|J. S = 0 is the empty set, and the largest value, 0x38,
		/// fits the sbyte base.
		/// </summary>
		T = 1, U = 2, O = 4, Q = 7, W = 8, D = 0x10, J = 0x20, K = 0x38, S = 0
	}
	public interface NJU
	{
		double W
		{
			get;
		}
		double D
		{
			get;
		}
		double J
		{
			get;
		}
		double K
		{
			get;
		}
		void S (double T, double U);
		void V (double T, double U);
	}
	public interface NKU
	{
		RR T (NJU T, double U, double O, double Q, double W);
	}
	public enum NVO : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3, W = 4, D = 5
	}
	internal interface NZU
	{
		[P.SpecialName]
		void G (double T);
		[P.SpecialName]
		void F (double T);
		[P.SpecialName]
		void H (double T);
		[P.SpecialName]
		void P (double T);
		[P.SpecialName]
		void I (double T);
		[P.SpecialName]
		void M (double T);
		[P.SpecialName]
		void L (double T);
		[P.SpecialName]
		void Z (double T);
		int TU ();
		void UU (HH T);
		void EU (HH T);
		[P.SpecialName]
		UB OU ();
		double QU ();
		double WU ();
		[P.SpecialName]
		double DU ();
		[P.SpecialName]
		double CU ();
		[P.SpecialName]
		double JU ();
		[P.SpecialName]
		double AU ();
		RR KU (double T, double U);
		RR SU (double T, double U);
		double YU (double T, double U);
		double VU (double T, double U);
	}
	internal interface OBU
	{
		OBU K (OBU T);
		OBU S (OBU T);
		OBU V (OBU T);
		int R ();
		OBU G ();
		int F (object T);
		double H ();
	}
	internal interface OEE
	{
		NZU Q (int T);
		NZU W (int T);
		NZU D (int T);
		double J (int T);
		double K (int T);
		double S (int T);
		int V (int T);
		[P.SpecialName]
		UB R ();
		void G (HH T);
		IB F ();
	}
	public enum OEU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	[System.Flags]
	public enum OKU
	{
		/// <summary>
		/// V = 18 = U|W, G = 63 = T|U|O|Q|W|D, and F = 0x1C0 = J|K|S.
		/// </summary>
		T = 1, U = 2, O = 4, Q = 8, W = 0x10, D = 0x20, J = 0x40, K = 0x80, S = 0x100, V = 18,
		/// <summary>
		/// R and K both equal 0x80, so they compare equal, and a stored value cannot show which
		/// name was used.
		/// </summary>
		R = 0x80, G = 63, F = 0x1C0
	}
	internal interface OMU
	{
		[P.SpecialName]
		bool T ();
	}
	public enum OVO : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	public interface OWU
	{
		void T (NCU T, QWU U);
		void U (NCU T, QWU U, HH O);
		void O (NCU T, QWU U);
	}
	internal interface OZU
	{
		void T (NCU T, BB U, BB O);
		FP U (NCU T, HH U, BB O, BB Q);
		void O (NCU T, BB U, BB O);
	}
	public enum PAU : sbyte
	{
		/// <summary>
		/// The signed base lets T be -1. default(PAU) is therefore U (0), not the lowest member.
		/// </summary>
		T = -1, U = 0, O = 1, Q = 2
	}
	public enum PCO : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public interface PKO
	{
		void U (LH T);
		void O ();
	}
	public interface PQO
	{
		int K ();
		bool S
		{
			get;
		}
		bool R (object T);
		bool V (object T);
		object G (object T);
		object F (object T, object U);
		object H (object T);
		void P (PQO T);
		void I ();
		MQO M ();
		LBU L ();
		MQO Z ();
		/// <summary>
		/// Every class inherits public Equals and GetHashCode from object, so these two members are
		/// satisfied without being written. That gives reference equality unless the class
		/// overrides them.
		/// </summary>
		bool Equals (object o);
		int GetHashCode ();
	}
	public enum QCU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	public enum QEU : sbyte
	{
		/// <summary>
		/// Sixteen consecutive values from 0 to 15, so each fits in four bits. TWU.EU returns this
		/// type.
		/// </summary>
		T = 0, U = 1, O = 2, Q = 3, W = 4, D = 5, J = 6, K = 7,
		S = 8, V = 9, R = 10, G = 11, F = 12, H = 13, P = 14, I = 15
	}
	internal interface QJE
	{
		double W (QJE T);
		double D ();
		WJE J (QJE T, WJE U);
		double K (QJE T);
		double S (QJE T);
		[P.SpecialName]
		double V ();
		[P.SpecialName]
		double R ();
		[P.SpecialName]
		double G ();
		[P.SpecialName]
		bool F ();
	}
	public enum QKU : sbyte
	{
		T = 0, U = 1, O = 2
	}
	internal interface QLU
	{
		QJE QU (ECE T, HWE U, WJE O);
	}
	internal interface QMU
	{
		[P.SpecialName]
		void T (bool T);
	}
	public enum QNU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	internal interface QVE
	{
		[P.SpecialName]
		object D ();
	}
	public enum QVO : sbyte
	{
		T = 0, U = 1
	}
	public interface QWU
	{
		TWU Q (FP T);
		UWU O (HH T);
	}
	[System.Flags]
	public enum RAU
	{
		/// <summary>
		/// Same names and values as OKU, but a separate type, so converting between the two needs
		/// an explicit cast.
		/// </summary>
		T = 1, U = 2, O = 4, Q = 8, W = 0x10, D = 0x20, J = 0x40, K = 0x80, S = 0x100, V = 18,
		R = 0x80, G = 63, F = 0x1C0
	}
	public interface RJU
	{
		XR W
		{
			get;
		}
		VR D
		{
			get;
		}
		object J
		{
			get;
			set;
		}
	}
	public interface RTU
	{
		void R (NCU T, FP U);
	}
	public enum RVO : sbyte
	{
		T = -2, U = -1, O = 0, Q = 1, W = 2, D = 3
	}
	public enum SGU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	public interface SJU
	{
		int Q ();
		RR W (int T);
		void D (int T, double U, double O);
		void J (double T, double U);
		void K ();
		RR S
		{
			get;
			set;
		}
		RR V
		{
			get;
			set;
		}
	}
	public interface SNU
	{
		void T (FNU T);
	}
	public enum SVO : sbyte
	{
		T = 1, U = 2, O = 4, Q = 8
	}
	public interface SWU
	{
		void DU (NCU T, QWU U, WWU O);
		void CU (NCU T, QWU U, WWU O, DUU Q);
	}
	public enum TEU : sbyte
	{
		/// <summary>
		/// After T and U, each value pairs a high bit 0x10, 0x20 or 0x40 with a low part of 2 or 3.
		/// O = 0x12 and D = 0x13 share 0x10, Q and J share 0x20, and W and K share 0x40.
		/// </summary>
		T = 0, U = 1, O = 0x12, Q = 0x22, W = 0x42, D = 0x13, J = 0x23, K = 0x43
	}
	public enum TGO : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	[System.Flags]
	public enum TKU : sbyte
	{
		T = 1, U = 2
	}
	public enum TVO : sbyte
	{
		T = 1, U = 4, O = 3, Q = 2
	}
	public interface TWU
	{
		FP M
		{
			get;
		}
		BV TU (int T);
		BV UU (int T, NJU U);
		IB L
		{
			get;
		}
		int Z ();
		QEU EU
		{
			get;
		}
		object I
		{
			get;
		}
		FP R
		{
			get;
		}
		HH V
		{
			get;
		}
		int G
		{
			get;
		}
		int H
		{
			get;
		}
		FP F
		{
			get;
		}
		WWU P
		{
			get;
		}
		LQU.UOU J
		{
			get;
		}
		GWU S
		{
			get;
		}
		FDU K
		{
			get;
		}
	}
	public interface UAU : RJU
	{
		BJU K
		{
			get;
		}
		HYU V
		{
			get;
		}
	}
	public enum UCO : sbyte
	{
		/// <summary>
		/// Values skip 1 and 2, so casting either number to UCO gives a value with no name.
		/// </summary>
		T = 0, U = 3, O = 4
	}
	public enum UEU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3, W = 4, D = 5, J = 6, K = 7
	}
	public enum UGO : sbyte
	{
		T = 2, U = 3
	}
	internal enum UIE
	{
		/// <summary>
		/// U is 0, so default(UIE) is U, not T.
		/// </summary>
		T = 1, U = 0
	}
	[System.Flags]
	public enum UKU : sbyte
	{
		T = 1, U = 2
	}
	public enum UVO : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public interface UWU
	{
		UEU TU
		{
			get;
		}
		FP G
		{
			get;
		}
		HH R
		{
			get;
		}
		GYU H
		{
			get;
		}
		LBU P
		{
			get;
		}
		GYU M
		{
			get;
		}
		LBU L
		{
			get;
		}
		object I
		{
			get;
		}
		object Z
		{
			get;
		}
		object F
		{
			get;
		}
		bool UU
		{
			get;
		}
		bool EU
		{
			get;
		}
		ZUU V
		{
			get;
		}
		bool OU
		{
			get;
			set;
		}
	}
	[System.Flags]
	public enum VAU : sbyte
	{
		/// <summary>
		/// T through H are the consecutive integers 0 to 13, not single bits, so OR-ing two of them
		/// can give a third name: U|O is 3, which is Q. P = 31 sets the low five bits, and I = 32
		/// and M = 0x40 are the bits above them.
		/// </summary>
		T = 0, U = 1, O = 2, Q = 3, W = 4, D = 5, J = 6, K = 7,
		S = 8, V = 9, R = 10, G = 11, F = 12, H = 13, P = 31, I = 32, M = 0x40
	}
	public enum VGO
	{
		T = 0, U = 1, O = 2, Q = 3, W = 4
	}
	public enum VGU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	internal static class VNE
	{
		public const short T = 0;
		public const short U = 1;
		public const short O = 2;
		public const short Q = 3;
		public const short W = 4;
		public const short D = 0;
		public const short J = 1;
		public const short K = 2;
		public const short S = 3;
		public const short V = 4;
		public const short R = 0;
		public const short G = 1;
		public const short F = 2;
		public const short H = 0;
		public const short P = 1;
		public const int I = 0;
		public const int M = 1;
		public const int L = 2;
		public const int Z = 3;
	}
	public interface VNU
	{
		object O
		{
			get;
		}
	}
	public interface VUU
	{
		void U (NCU T, QWU U, WWU O, WWU Q);
	}
	public enum VVO
	{
		T = 0, U = 1
	}
	internal interface WBU
	{
		double J (SBU T);
		double K (SBU T);
		RR S (SBU T);
		SBU V (double T, double U);
		SBU R (RR T);
		[P.SpecialName]
		C.IComparer G ();
		[P.SpecialName]
		C.IComparer F ();
		[P.SpecialName]
		C.IComparer H ();
		int P (SBU T, SBU U, SBU O);
		int I (VBU T, SBU U);
		bool M (SBU T, SBU U, SBU O);
		bool L (SBU T, SBU U, SBU O);
		bool Z (SBU T, SBU U, SBU O);
		VBU TU (SBU T, SBU U);
		[P.SpecialName]
		C.IComparer UU ();
		bool EU (SBU[] T, SBU U);
	}
	public enum WCU : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public enum WEU : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	/// <summary>
	/// V, R and G are redeclared with new, hiding the QJE versions. In a class, one public method
	/// of each name serves both interfaces.
	/// </summary>
	internal interface WJE : QJE
	{
		void H ();
		void P (QJE T);
		void I (double T, double U, double O);
		void M (QJE T, double U);
		void L ();
		void Z (double T);
		[P.SpecialName]
		new double V ();
		[P.SpecialName]
		void TU (double T);
		[P.SpecialName]
		new double R ();
		[P.SpecialName]
		void UU (double T);
		[P.SpecialName]
		new double G ();
		[P.SpecialName]
		void EU (double T);
		void OU (double T, double U, double O);
		void QU (double T);
	}
	public enum WKU : sbyte
	{
		T = 0, U = 1
	}
	public enum WNU : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public enum WVO : sbyte
	{
		T = 0, U = 1, O = 2
	}
	public interface WWU
	{
		int K ();
		DWU W (int T);
		DWU D (OEU T, int U);
		void J (int T);
		WWU Q ();
	}
	public enum XAU : sbyte
	{
		T = 0, U = 1, O = 3, Q = 2
	}
	public enum XCO : sbyte
	{
		T = 0, U = 1, O = 2
	}
	internal interface XTO
	{
		void I (GG T, BN U, sbyte O);
	}
	internal interface XYE
	{
		void Q (PYE T);
	}
	public enum YGU : sbyte
	{
		T = 0, U = 2, O = 4
	}
	public interface YNU
	{
		FP R
		{
			get;
		}
		int G
		{
			get;
		}
		CNU F
		{
			get;
		}
		object H
		{
			get;
		}
		FP P
		{
			get;
		}
	}
	public enum YVO
	{
		T = 0, U = 1, O = 2, Q = 3
	}
	internal interface YYE
	{
		[P.SpecialName]
		void OU (NFE T);
		void QU ();
		[P.SpecialName]
		int WU ();
	}
	[System.Flags]
	public enum ZAU : sbyte
	{
		T = 1, U = 2, O = 4
	}
	internal interface ZFE
	{
		/// <summary>
		/// Graph comes through the Q alias. The parameter also named Q is a separate DB argument.
		/// </summary>
		int OU (Q.Graph T, FP U, FP O, DB Q, DB W, int D, BBU J, BBU K, DB S, DB V);
	}
	public interface ZQU
	{
		object T (object T);
		object U (object T);
		object O (object T);
		object Q (object T);
		object W (object T);
	}
	public enum ZRO : sbyte
	{
		T = 0, U = 1, O = 2, Q = 3, W = 4
	}
	internal interface ZVE
	{
		void GU (WRE T);
		[P.SpecialName]
		UB FU ();
	}
	internal interface ZWE
	{
		bool D (HWE T);
		double J (HWE T);
	}
}
