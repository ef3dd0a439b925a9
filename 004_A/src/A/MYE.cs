/*
 * Routes a graph in several passes, and exposes a set of switches that change how it routes. PF is
 * the entry point. It checks node sizes once per graph, using the EE key as a marker, and checks
 * that the data provider required by CE is present. It then lets the core YCE in AV run before any
 * routing. Next it builds per-run maps, plans with OEE and drains the XP queue, optionally runs
 * GEE, and may run a second pass through a copy of this router or a TYE. Finally it releases
 * everything it registered and clears the per-run fields. RF reports whether PF can run, and QEE
 * sets boolean switches by name.
 */
using System;
namespace A
{
	public partial class MYE : JG
	{
		private const double os = 2;
		private const int ot = 2;
		internal const sbyte ou = 1;
		internal const sbyte ov = 10;
		internal const sbyte ow = 2;
		internal const sbyte ox = 20;
		internal const sbyte oy = 8;
		internal const sbyte oz = 80;
		internal const sbyte pa = 4;
		internal const sbyte pb = 40;
		private const int pc = 0;
		private const int pd = 16;
		private const int pe = 64;
		private const int pf = 128;
		private const int pg = 144;
		private const int ph = 192;
		private const double G = 1;
		private const double W = 100;
		private const double BE = 0.01;
		/// <summary>
		/// Defaults to true; QEE sets RT through "smallSPR" and KT through "lessSPR".
		/// </summary>
		private bool RT = true;
		private bool KT = true;
		private FZE SE;
		/// <summary>
		/// Decides which provider PF requires: 2 requires the key in FT, 4 requires the key in DF,
		/// and any other value requires neither. GEE also passes it on as MPC.ZS.
		/// </summary>
		private sbyte CE;
		private bool NE;
		private RY PE;
		private int LE;
		private int KE;
		private double FE;
		private double VE;
		private zaldaNia.jalsaTro.Algorithms.Graph AE;
		private UBE IE;
		private KSE ZE;
		private KSE QE;
		private ABE ME;
		private bool FS;
		private OBE AS;
		private OBE IS;
		private TJC.SJC ZS;
		private WKC QS;
		private IEE MS;
		private IEE DS;
		private XBE JS;
		private IEE HS;
		private bool US;
		private bool YS;
		private int OS;
		private int GS;
		private int HN;
		private int UN;
		private int YN;
		private int ON;
		private int GN;
		private PNS WN;
		private PNS XN;
		private PNS BP;
		private PNS EP;
		private PNS SP;
		private PNS CP;
		private PNS NP;
		private PNS PP;
		private XBE LP;
		private XBE TP;
		private XBE RP;
		private IEE KP;
		private bool FP;
		private bool VP;
		private bool AP;
		private int IP;
		private bool ZP;
		private int QP;
		private bool MP;
		private bool DP;
		private bool JP;
		private double HP;
		private sbyte UP;
		private bool YP;
		private bool OP;
		private bool GP;
		private bool WP;
		private UBE XP;
		private VAC BL;
		private sbyte EL;
		private bool SL;
		private bool CL;
		private bool NL;
		private QX PL;
		internal object LL;
		internal object TL;
		private bool RL;
		private bool KL;
		internal A.IVC FL;
		private XBE VL;
		private XBE AL;
		private int IL;
		private double ZL;
		private double QL;
		private double ML;
		private double DL;
		private double JL;
		private int HL;
		private bool UL;
		internal A.RPC YL;
		internal IEE OL;
		private IEE GL;
		private IEE WL;
		private A.TJC.NJC XL;
		private A.TJC.SJC BT;
		private A.TJC.SJC ET;
		private A.TJC.SJC ST;
		private A.ABE[] CT;
		private bool NT;
		private bool PT;
		private bool LT;
		private bool TT;

		/// <summary>
		/// A null core means RF and PF skip delegating to AV.
		/// </summary>
		public MYE():this((A.YCE) null)
		{
		}
		/// <summary>
		/// KE and VE copy LE and FE only here, so later changes to LE or FE do not reach them.
		/// </summary>
		public MYE(A.YCE S)
		{
			this.BL = new A.VAC();
			this.LL = A.ADE.T;
			this.TL = A.ADE.L;
			base.AV = S;
			this.RL = true;
			this.NL = true;
			this.KL = false;
			this.KQ = A.LOE.T;
			this.OP = true;
			this.CE = 0;
			this.NE = false;
			this.PE = new A.RY(0, 0);
			this.LE = 2;
			this.KE = LE;
			this.FE = 2;
			this.VE = FE;
			this.FP = true;
			this.NT = true;
			this.MP = true;
			this.DP = true;
			this.JP = true;
			this.HP = 0.5;
			this.US = false;
			this.YS = false;
			this.GP = true;
			this.VP = true;
			this.PT = false;
		}
		private static readonly string EE = "y.layout.router.ORTHOGONAL_EDGE_ROUTER_NODE_SIZE_CHECKED_DPKEY";
		/// <summary>
		/// Null is rejected because the value is used as a graph lookup key in PF and GEE.
		/// </summary>
		public virtual object DF
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException("null");
				}
				TL = value;
			}
			
			get
			{
				return TL;
			}
			
		}
		public virtual object FT
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentException("null");
				}
				LL = value;
			}
			
			get
			{
				return LL;
			}
			
		}
		public virtual bool NK
		{
			set
			{
				CL = value;
			}
			
			get
			{
				return CL;
			}
			
		}
		/// <summary>
		/// Kept as an sbyte in EL; O, U and H decode it.
		/// </summary>
		public virtual A.NOE JEE
		{
			set
			{
				EL = (sbyte) value;
			}
			
			get
			{
				return (A.NOE) EL;
			}
			
		}
		public virtual bool HEE
		{
			set
			{
				SL = value;
			}
			
			get
			{
				return SL;
			}
			
		}
		/// <summary>
		/// Values 1 and 3 satisfy O, values 2 and 3 satisfy U, so 3 enables both; H holds for any
		/// nonzero value.
		/// </summary>
		private bool O()
		{
			return EL == 1 || EL == 3;
		}
		private bool U()
		{
			return EL == 2 || EL == 3;
		}
		private bool H()
		{
			return !(EL == 0);
		}
		/// <summary>
		/// A zero-sized node makes the size check throw ArgumentException, and that becomes a false
		/// result. If the marker is already set, the check is skipped.
		/// </summary>
		public  override bool RF(FZE S)
		{
			if (S.RE(EE) == null)
			{
				try
				{
					this.S(S);
				}
				catch (System.ArgumentException)
				{
					return false;
				}
			}
			A.YCE YCE = AV;
			if (YCE != null)
			{
				return YCE.RF(S);
			}
			return true;
		}
		public  override void PF(FZE S)
		{
			// Records whether this call set the marker, so that only this call removes it at the
			// end. The nested copy.PF call sees the marker and skips the size check.
			bool cancel = false;
			if (S.RE(EE) == null)
			{
				this.S(S);
				S.LC(EE, A.TDC.L((object) true));
				cancel = true;
			}
			// A missing provider fails here, before any routing work starts.
			if (CE == 2)
			{
				object key = FT;
				if (S.RE(key) == null)
				{
					throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
				}
			}
			else if (CE == 4)
			{
				object key = DF;
				if (S.RE(key) == null)
				{
					throw new InvalidOperationException("No DataProvider " + key + " registered with graph!");
				}
			}
			A.YCE YCE = AV;
			if (YCE != null)
			{
				YCE.PF(S);
			}
			// For an empty graph, nothing runs except the marker cleanup.
			if (S.SS > 0)
			{
				PL = A.QX.EE(S);
				A.AFC AFC = new A.AFC(S, this);
				AFC.R();
				AFC.L();
				this.WN = new A.PNS();
				this.SE = S;
				this.XP = new A.UBE();
				this.AL = S.BC();
				this.IL = 0;
				MYE.RYE RYE = new MYE.RYE(S);
				if (this.NK)
				{
					RYE.P();
				}
				this.KP = A.TJC.L();
				this.UEE();
				this.OEE();
				this.TP = A.TJC.R();
				this.RP = A.TJC.R();
				A.XBE XBE = A.TJC.R();
				// Elements reported by IE.DS() are flagged, and only unflagged elements are passed
				// to P.
				for (A.YBE YBE = IE.DS(); YBE.O; YBE.G())
				{
					XBE.U(YBE.PE, true);
				}
				for (A.YBE YBE = S.ZS(); YBE.O; YBE.G())
				{
					A.ABE ABE = YBE.PE;
					if (!XBE.M(ABE))
					{
						this.P(ABE, S);
					}
				}
				Z();
				// Each XP.US() result goes to L until XP.G is true.
				while (!XP.G)
				{
					L(XP.US());
				}
				ON = AE.XE;
				GN = AE.ES;
				// Runs when NT is set and either NL is off or UL is false. After NSE, NT alone
				// decides whether GEE runs again.
				if (NT && (!NL || !UL))
				{
					GEE();
				}
				if (!PL.O() && UL && XEE())
				{
					NSE();
					if (NT)
					{
						GEE();
					}
				}
				// A positive IL starts a second pass. If NE is set, it goes through a copy of this
				// router; otherwise, if VP is set, it goes through TYE.
				if (IL > 0)
				{
					if (NE)
					{
						// The copy has fresh per-run state. Setting LEE and MF keeps it from
						// repeating this path, and AL is registered under the FT key only for the
						// copy's run, after which any earlier provider is put back.
						MYE copy = this.S(this);
						copy.LEE = false;
						copy.MF = A.POE.P;
						object key = FT;
						A.OBE previous = S.RE(key);
						S.LC(key, AL);
						copy.PF(S);
						S.TC(key);
						if (previous != null)
						{
							S.LC(key, previous);
						}
					}
					else if (VP)
					{
						A.TYE TYE = new A.TYE();
						// Only values that are GCS receive the AL value for their element.
						A.OBE routedByChannel = S.RE("edge2RoutedByChannelEdgeRouter");
						if (routedByChannel != null)
						{
							for (A.YBE YBE = S.ZS(); YBE.O; YBE.G())
							{
								A.ABE ABE = YBE.PE;
								if (routedByChannel.Q(ABE) is A.GCS)
								{
									A.GCS GCS = (A.GCS) routedByChannel.Q(ABE);
									GCS.S(AL.M(ABE));
								}
							}
						}
						S.LC(A.TYE.JN, AL);
						A.WOE WOE = new A.WOE();
						WOE.JN = A.TYE.JN;
						WOE.JEE = JEE;
						TYE.MEE = WOE;
						TYE.PF(S);
						S.TC(A.TYE.JN);
					}
				}
				// Releases the maps created in UEE, which must have run before this.
				this.YEE();
				if (this.NK)
				{
					RYE.S();
				}
				SE.SC(AL);
				// Cleared so that no per-run graph data stays referenced after PF returns.
				this.AE = null;
				this.IE = null;
				this.IS = null;
				this.AS = null;
				this.ZS = null;
				this.QS = null;
				this.MS = null;
				this.DS = null;
				this.JS = null;
				this.HS = null;
				this.WN.T();
				// Enabled through the "Stats" switch of QEE.
				if (US)
				{
					System.Console.Out.Write(this.S());
				}
				AFC.T();
			}
			if (cancel)
			{
				S.TC(EE);
			}
		}
		/// <summary>
		/// Builds a new router with the same settings as S. Its per-run fields start from the
		/// constructor defaults.
		/// </summary>
		private MYE S(MYE S)
		{
			MYE RYE = new MYE();
			RYE.AV = S.AV;
			RYE.NK = S.NK;
			RYE.TEE = S.TEE;
			RYE.DSE = S.DSE;
			RYE.MSE = S.MSE;
			RYE.ZSE = S.ZSE;
			RYE.KEE = S.KEE;
			RYE.HSE = S.HSE;
			RYE.JSE = S.JSE;
			RYE.HEE = S.HEE;
			RYE.VSE(A.MAC.S(S.ASE.S), A.MAC.S(S.ASE.P));
			RYE.LEE = S.LEE;
			RYE.AG = S.AG;
			RYE.USE = S.USE;
			RYE.QSE = S.QSE;
			RYE.ISE = S.ISE;
			RYE.TEE = S.TEE;
			RYE.JEE = S.JEE;
			RYE.QF = S.QF;
			RYE.KQ = S.KQ;
			RYE.MF = S.MF;
			RYE.FT = S.FT;
			return RYE;
		}
		private void S(A.FZE S)
		{
			this.S((A.OX) S, (A.KZE) S);
		}
		/// <summary>
		/// Without a GIC.L provider, a constant false provider is used, so every element is checked
		/// as a plain node by FK.
		/// </summary>
		private void S(A.OX S, A.KZE P)
		{
			A.OBE OBE = S.RE(A.GIC.L);
			if (OBE == null)
			{
				OBE = A.TDC.L((object) false);
			}
			A.HG HG = S.NE();
			while (HG.I)
			{
				object ARYE = HG.Z();
				if (OBE.M(ARYE))
				{
					this.VK(P, ARYE);
				}
				else
				{
					this.FK(P, ARYE);
				}
			}
		}
		/// <summary>
		/// Throws when either F or V is zero. RF turns the exception into false, while PF lets it
		/// propagate.
		/// </summary>
		protected virtual void FK(A.KZE S, object P)
		{
			A.FQE FQE = S.IC(P);
			if (FQE.F == 0 || FQE.V == 0)
			{
				throw new System.ArgumentException("Graph contains nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}
		protected virtual void VK(A.KZE S, object P)
		{
			A.FQE FQE = S.IC(P);
			if (FQE.F == 0 || FQE.V == 0)
			{
				throw new System.ArgumentException("Graph contains group nodes with zero width/height. Please enlarge those nodes manually or by using LayoutStage y.layout.MinNodeSizeStage.");
			}
		}
		/// <summary>
		/// JS gives each element its own NPC, which L reads later. YEE releases DS, JS and VL and
		/// must be paired with this method.
		/// </summary>
		internal virtual void UEE()
		{
			DS = SE.XS();
			JS = SE.BC();
			VL = SE.BC();
			A.YBE YBE = SE.ZS();
			while (YBE.O)
			{
				JS.H(YBE.PE, new A.NPC(YBE.PE));
				YBE.G();
			}
		}
		internal virtual void YEE()
		{
			SE.EC(DS);
			SE.SC(JS);
			SE.SC(VL);
		}
		/// <summary>
		/// The steps run in a fixed order: P, I, then J, then K timed by EP. The final S call takes
		/// IP when AP is set, or else 0.5*LE when NE is set; for example, the default LE of 2 gives
		/// S(1.0).
		/// </summary>
		internal virtual void OEE()
		{
			HL = 0;
			P();
			I();
			J();
			if (FP)
			{
				HS = AE.XS();
			}
			EP = new A.PNS();
			K();
			EP.T();
			if (AP)
			{
				S((double) IP);
			}
			else if (NE)
			{
				S(0.5 * LE);
			}
		}
		/// <summary>
		/// For each KSE, the bsk and bsm sides are handled when OSE holds, and the bsq and bso
		/// sides when GSE holds. Each JKC on those sides is marked by R and mapped in FL to its
		/// KSE, and a later KSE overwrites an earlier mapping.
		/// </summary>
		private void J()
		{
			FL = new A.VAC();
			for (A.REE REE = SE.IS(); REE.O; REE.G())
			{
				A.KSE KSE = REE.RE;
				A.TPC TPC = (A.TPC) IS.Q(KSE);
				if (OSE(KSE))
				{
					R(TPC.bsk);
					R(TPC.bsm);
					for (A.JU JU = TPC.bsk.JE(); JU.O; JU.G())
					{
						FL.D(JU.SE, KSE);
					}
					for (A.JU JU = TPC.bsm.JE(); JU.O; JU.G())
					{
						FL.D(JU.SE, KSE);
					}
				}
				if (GSE(KSE))
				{
					R(TPC.bsq);
					R(TPC.bso);
					for (A.JU JU = TPC.bsq.JE(); JU.O; JU.G())
					{
						FL.D(JU.SE, KSE);
					}
					for (A.JU JU = TPC.bso.JE(); JU.O; JU.G())
					{
						FL.D(JU.SE, KSE);
					}
				}
			}
		}
		/// <summary>
		/// Sets K on every JKC in the list.
		/// </summary>
		private void R(A.MBE S)
		{
			A.JU JU = S.JE();
			while (JU.O)
			{
				A.JKC JKC = (A.JKC) JU.SE;
				JKC.K = true;
				JU.G();
			}
		}
		/// <summary>
		/// Returns false unless RPC.S(P) is false or SE.VN(S).G holds. After that, RPC.T(P) alone
		/// yields true; otherwise the result is true only if some entry of RPC.R(P) has H set, and
		/// a null or G-flagged R result gives false.
		/// </summary>
		private bool L(A.ABE S, bool P)
		{
			A.NPC RPC = (A.NPC) JS.Q(S);
			bool flag = !RPC.S(P) || SE.VN(S).G;
			if (!flag)
			{
				return false;
			}
			if (RPC.T(P))
			{
				return true;
			}
			A.DES DES = RPC.R(P);
			if (DES == null || DES.G)
			{
				return false;
			}
			A.HG HG = DES.HE();
			while (HG.I)
			{
				A.EHE entry = (A.EHE) HG.Z();
				if (entry.H)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Copies the current settings into MPC for OYE. The VHE.S and VHE.P providers are swapped
		/// for KYE and FYE only while OYE runs, and then the previous providers, if there were any,
		/// are registered again.
		/// </summary>
		internal virtual void GEE()
		{
			A.MPC MPC = new A.MPC();
			MPC.MS = FT;
			MPC.QS = DF;
			MPC.ZS = CE;
			MPC.IE = LT;
			MPC.ZE = MP;
			MPC.QE = NE;
			MPC.ME = PE;
			MPC.FS = LE;
			MPC.AS = KE;
			MPC.IS = FE;
			A.OBE sourceProvider = new MYE.KYE(this);
			A.OBE targetProvider = new MYE.FYE(this);
			A.OBE oldSourceProvider = SE.RE(A.VHE.S);
			A.OBE oldTargetProvider = SE.RE(A.VHE.P);
			SE.LC(A.VHE.S, sourceProvider);
			SE.LC(A.VHE.P, targetProvider);
			A.KDC KDC = new A.KDC(SE);
			for (A.YBE YBE = SE.ZS(); YBE.O; YBE.G())
			{
				if (VL.M(YBE.PE))
				{
					KDC.J(YBE.PE);
				}
			}
			A.OYE OYE = new A.OYE(MPC);
			// Has one entry per SE.ES; PSE fills it before it is registered under OYE.FT for this
			// run only.
			A.XBE XBE = A.TJC.P(new bool[SE.ES]);
			PSE(XBE);
			SE.LC(A.OYE.FT, A.TDC.K(XBE));
			OYE.PF(SE);
			SE.TC(A.OYE.FT);
			KDC.Q();
			SE.TC(A.VHE.S);
			SE.TC(A.VHE.P);
			if (oldSourceProvider != null)
			{
				SE.LC(A.VHE.S, oldSourceProvider);
			}
			if (oldTargetProvider != null)
			{
				SE.LC(A.VHE.P, oldTargetProvider);
			}
		}
		/// <summary>
		/// Returns true only when the name matches and P is a bool. Any other name or value leaves
		/// the settings unchanged and returns false. The first ten names are compared exactly with
		/// Equals, and the last three go through MAC.P.
		/// </summary>
		public virtual bool QEE(string S, object P)
		{
			bool flag = false;
			if ("CD".Equals(S))
			{
				if (P != null && P is bool)
				{
					DP = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("SD".Equals(S))
			{
				if (P != null && P is bool)
				{
					JP = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("AMD".Equals(S))
			{
				if (P != null && P is bool)
				{
					FP = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("Stats".Equals(S))
			{
				if (P != null && P is bool)
				{
					US = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("swStats".Equals(S))
			{
				if (P != null && P is bool)
				{
					YS = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("addS".Equals(S))
			{
				if (P != null && P is bool)
				{
					LT = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("smallSPR".Equals(S))
			{
				if (P != null && P is bool)
				{
					RT = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("lessSPR".Equals(S))
			{
				if (P != null && P is bool)
				{
					KT = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("TT".Equals(S))
			{
				if (P != null && P is bool)
				{
					MP = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if ("routingPreferMiddleOfNode".Equals(S))
			{
				if (P != null && P is bool)
				{
					OP = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if (A.MAC.P("AllowRigModification", S))
			{
				if (P != null && P is bool)
				{
					RL = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if (A.MAC.P("IgnoreUnselectedEdges", S))
			{
				if (P != null && P is bool)
				{
					KL = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			else if (A.MAC.P("ObserveOccupiedPorts", S))
			{
				if (P != null && P is bool)
				{
					NL = A.MAC.R((System.IConvertible) ((System.Nullable<bool>) P));
					flag = true;
				}
			}
			return flag;
		}
		/// <summary>
		/// Skips each KSE for which YSE holds. For the others, it calls the four-argument S with S
		/// as the value, once for each side where T returns a JKC, in the order bsk, bsm, bso, bsq.
		/// </summary>
		private void S(double S)
		{
			for (A.REE REE = SE.IS(); REE.O; REE.G())
			{
				A.KSE KSE = REE.RE;
				if (YSE(KSE))
				{
					continue;
				}
				A.BFC BFC = new A.BFC(SE.WC(KSE), MS);
				A.TPC TPC = (A.TPC) IS.Q(KSE);
				A.JKC JKC = T(TPC.bsk);
				if (JKC != null)
				{
					this.S(KSE, JKC, BFC, S);
				}
				JKC = T(TPC.bsm);
				if (JKC != null)
				{
					this.S(KSE, JKC, BFC, S);
				}
				JKC = T(TPC.bso);
				if (JKC != null)
				{
					this.S(KSE, JKC, BFC, S);
				}
				JKC = T(TPC.bsq);
				if (JKC != null)
				{
					this.S(KSE, JKC, BFC, S);
				}
			}
		}
	}
}
