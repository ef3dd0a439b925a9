/*
 * Decides whether a segment's range is touched by edges at the nodes linked to it, holds the
 * router's settings, and builds its statistics report. P(JKC) walks the four TPC node collections
 * for the segment's orientation. For each node, S(KSE, JKC) checks its edges against the routing
 * style held in CE and the side the segment lies on, using S(DES) when no RHE exists. The settings
 * properties validate or clamp their input before writing the fields the router reads. The nested
 * helpers add temporary nodes, collect per-direction path data and queues, and supply comparers
 * for sorting edges and points.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	public partial class MYE:JG
	{
		/// <summary>
		/// Returns true when any node in the four TPC collections for S's orientation has a
		/// matching edge inside S's range, as judged by S(KSE, JKC). CE() selects bsk, bsm, bsl and
		/// bsn; otherwise bso, bsq, bsp and bsr are used. The OR assignment keeps scanning after a
		/// hit, so every node is visited; with no nodes the result is false.
		/// </summary>
		private bool P(JKC S)
		{
			bool b = false;
			TPC tpc = (TPC) AS.Q(S);
			if (S.CE())
			{
				for (JU ju = tpc.bsk.JE(); ju.O; ju.G())
				{
					b |= this.S((KSE) ju.SE, S);
				}
				for (JU ju2 = tpc.bsm.JE(); ju2.O; ju2.G())
				{
					b |= this.S((KSE) ju2.SE, S);
				}
				for (JU ju3 = tpc.bsl.JE(); ju3.O; ju3.G())
				{
					b |= this.S((KSE) ju3.SE, S);
				}
				for (JU ju4 = tpc.bsn.JE(); ju4.O; ju4.G())
				{
					b |= this.S((KSE) ju4.SE, S);
				}
				return b;
			}
			for (JU ju5 = tpc.bso.JE(); ju5.O; ju5.G())
			{
				b |= this.S((KSE) ju5.SE, S);
			}
			for (JU ju6 = tpc.bsq.JE(); ju6.O; ju6.G())
			{
				b |= this.S((KSE) ju6.SE, S);
			}
			for (JU ju7 = tpc.bsp.JE(); ju7.O; ju7.G())
			{
				b |= this.S((KSE) ju7.SE, S);
			}
			for (JU ju8 = tpc.bsr.JE(); ju8.O; ju8.G())
			{
				b |= this.S((KSE) ju8.SE, S);
			}
			return b;
		}
		
		/// <summary>
		/// Looks for an edge of node S, taken first from DE() and then from JE(), that sits on the
		/// expected side and whose ON or YN coordinate lies in the closed range [W(), BE()]. The
		/// side code b2 is 1 or 2 for CE() segments and 8 or 4 otherwise. It is chosen by whether
		/// G() or O() is below the node's OC or YC; for example, G()=3 with OC=5 gives 1.
		/// </summary>
		private bool S(KSE S, JKC P)
		{
			bool b = false;
			double x = P.W();
			double y = P.BE();
			OBE hdObe = SE.RE(DF);
			OBE obe = SE.RE(FT);
			sbyte b2;
			if (P.CE())
			{
				b2 = (P.G() < SE.OC(S)) ? (sbyte) 1 : (sbyte) 2;
			}
			else
			{
				b2 = (P.O() < SE.YC(S)) ? (sbyte) 8 : (sbyte) 4;
			}
			for (YBE ybe = S.DE(); ybe.O; ybe.G())
			{
				ABE abe = ybe.PE;
				// Style 2 (ROUTE_SELECTED_EDGES) skips edges missing from the FT map. Style 4
				// keeps only edges with an end node in the DF map.
				if (CE == 2 && !obe.M(abe))
				{
					continue;
				}
				if (CE == 4 && !(hdObe.M(S) || hdObe.M(abe.W(S))))
				{
					continue;
				}
				// An RHE from NE supplies the side directly. Without one, the side comes from the
				// EHE that S(DES) picks from MKC.S's result, compared through the low four bits of
				// b2.
				RHE rhe = RHE.NE(SE, abe);
				if (rhe != null)
				{
					if (rhe.D && ((sbyte) rhe.J == b2))
					{
						double dist = P.CE() ? SE.ON(abe).S : SE.ON(abe).P;
						b |= x <= dist && dist <= y;
					}
				}
				else
				{
					EHE ehe = this.S(MKC.S((zaldaNia.jalsaTro.Algorithms.Graph) SE, abe, false));
					if (ehe != null && ehe.H && ((int) ehe.J == (b2 & 15)))
					{
						double eDist = P.CE() ? SE.ON(abe).S : SE.ON(abe).P;
						b |= (x <= eDist && eDist <= y);
					}
				}
			}
			// Runs the same test on the JE() edges, but uses RHE.CE, YN coordinates and true for
			// MKC.S.
			for (YBE ybe2 = S.JE(); ybe2.O; ybe2.G())
			{
				ABE abe2 = ybe2.PE;
				if (CE == 2 && !obe.M(abe2))
				{
					continue;
				}
				if (CE == 4 && !(hdObe.M(S) || hdObe.M(abe2.W(S))))
				{
					continue;
				}
				RHE rhe2 = RHE.CE(SE, abe2);
				if (rhe2 != null)
				{
					if (rhe2.D && ((sbyte) rhe2.J == b2))
					{
						double dist2 = P.CE() ? SE.YN(abe2).S : SE.YN(abe2).P;
						b |= (x <= dist2 && dist2 <= y);
					}
				}
				else
				{
					EHE ehe2 = this.S(MKC.S((zaldaNia.jalsaTro.Algorithms.Graph) SE, abe2, true));
					if (ehe2 != null && ehe2.H && ((int) ehe2.J == (b2 & 15)))
					{
						double e2Dist = P.CE() ? SE.YN(abe2).S : SE.YN(abe2).P;
						b |= (x <= e2Dist && e2Dist <= y);
					}
				}
			}
			return b;
		}
		
		/// <summary>
		/// Returns the first EHE whose H flag is clear; if every element has H set, it returns the
		/// first element instead. Null input, a set G flag or a sequence that yields nothing all
		/// give null.
		/// </summary>
		private EHE S(DES S)
		{
			if (S == null || S.G)
			{
				return null;
			}
			EHE result = null;
			HG hg = S.HE();
			while (hg.I)
			{
				EHE ehe = (EHE) hg.Z();
				if (result == null)
				{
					result = ehe;
				}
				if (!ehe.H)
				{
					return ehe;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Passes each of S's four TPC collections to P with a code. When CE() holds, bsk, bsl, bsm
		/// and bsn get 2, 20, 1 and 10; otherwise bso, bsp, bsq and bsr get 4, 40, 8 and 80. S is
		/// then treated as a UKC: each segment in cav is called with false and each in caw with
		/// true, both receiving S.
		/// </summary>
		private void S(JKC S)
		{
			TPC tpc = (TPC) AS.Q(S);
			if (S.CE())
			{
				P(tpc.bsk, S, (sbyte) 2);
				P(tpc.bsl, S, (sbyte) 20);
				P(tpc.bsm, S, (sbyte) 1);
				P(tpc.bsn, S, (sbyte) 10);
			}
			else
			{
				P(tpc.bso, S, (sbyte) 4);
				P(tpc.bsp, S, (sbyte) 40);
				P(tpc.bsq, S, (sbyte) 8);
				P(tpc.bsr, S, (sbyte) 80);
			}
			UKC segment = (UKC) (object) S;
			for (JU ju = segment.cav.JE(); ju.O; ju.G())
			{
				((UKC) ju.SE).S(false, segment);
			}
			for (JU ju2 = segment.caw.JE(); ju2.O; ju2.G())
			{
				((UKC) ju2.SE).S(true, segment);
			}
		}
		
		/// <summary>
		/// Builds a multi-line report of the style name, grid width or minimum distance, edge
		/// counts, timings, Dijkstra runs and RIG sizes before and after. A style other than 0, 2
		/// or 4 leaves the name blank.
		/// </summary>
		private System.String S()
		{
			System.String out_Renamed = System.String.Empty;
			out_Renamed += "\n===Orthogonal Edge Router===\n";
			out_Renamed += "Chosen style is ";
			switch (CE)
			{
				
				case 4: 
					out_Renamed += "ROUTE_EDGES_AT_SELECTED_NODES";
					break;
				
				case 0: 
					out_Renamed += "ROUTE_ALL_EDGES";
					break;
				
				case 2: 
					out_Renamed += "ROUTE_SELECTED_EDGES";
					break;
				}
			if (NE)
			{
				out_Renamed = out_Renamed + "; Grid Width = " + LE + "\n";
			}
			else
			{
				out_Renamed = out_Renamed + "; Minimum Distance = " + FE + "\n";
			}
			out_Renamed = out_Renamed + "Number of edges routed = " + GS + "\n";
			out_Renamed = out_Renamed + "Number of bad edges = " + HN + "\n";
			out_Renamed = out_Renamed + "Total routing time = " + WN + "\n";
			out_Renamed = out_Renamed + "Time for all edges = " + NP + "\n";
			out_Renamed = out_Renamed + "Number of Dijkstra runs = " + OS + "\n";
			out_Renamed = out_Renamed + "Time for Dijkstra runs = " + PP + "\n";
			out_Renamed = out_Renamed + "RIG initially = " + UN;
			out_Renamed = out_Renamed + " nodes, " + YN;
			out_Renamed += " edges\n";
			out_Renamed = out_Renamed + "RIG finally = " + ON;
			out_Renamed = out_Renamed + " nodes, " + GN;
			out_Renamed += " edges\n";
			out_Renamed = out_Renamed + "Time for preparing the RIG = " + XN + "\n";
			out_Renamed = out_Renamed + "Time for building the RIG = " + BP + "\n";
			out_Renamed = out_Renamed + "Time for decorating the RIG = " + EP + "\n";
			out_Renamed += "Time for instantiating the sweepline ";
			out_Renamed = out_Renamed + "= " + SP + "\n";
			out_Renamed = out_Renamed + "Time for running the sweepline = " + CP + "\n";
			out_Renamed += "===Orthogonal Edge Router===\n";
			return out_Renamed;
		}
		
		/// <summary>
		/// Routing style stored in CE. The setter accepts only 0, 2 and 4; any other value throws
		/// ArgumentException and leaves CE unchanged.
		/// </summary>
		public virtual POE MF
		{
			get
			{
				return (POE) CE;
			}
			
			set
			{
				switch ((System.Int32) value)
				{
					
					case 0: 
					case 2: 
					case 4: 
						CE = (sbyte) value;
						return ;
					}
                throw new System.ArgumentException("Argument '" + (sbyte)value + "' not allowed.");
			}
		}
		
		/// <summary>
		/// Decides whether the report shows the grid width (LE) or the minimum distance (FE).
		/// </summary>
		public virtual bool LEE
		{
			get
			{
				return NE;
			}
			
			set
			{
				NE = value;
			}
		}
		
		/// <summary>
		/// Stores the two integers as doubles in a new RY, which ASE returns.
		/// </summary>
		public virtual void VSE(int S, int P)
		{
			PE = new RY((double) S, (double) P);
		}
		
		public virtual RY ASE
		{
			get
			{
				return PE;
			}
		}
		
		/// <summary>
		/// The setter stores the absolute value in both LE and KE only when it is at least 2. So -5
		/// becomes 5, while 1 or 0 is ignored.
		/// </summary>
		public virtual int AG
		{
			get
			{
				return LE;
			}
			
			set
			{
				if (System.Math.Abs(value) >= 2)
				{
					LE = System.Math.Abs(value);
					KE = LE;
				}
			}
		}
		
		/// <summary>
		/// Stores half the given value: setting 10 makes FE and VE 5.0, and the getter passes 5.0 *
		/// 2.0 back through MAC.S. Values with an absolute value below 4 are ignored.
		/// </summary>
		public virtual int ISE
		{
			get
			{
				return MAC.S(FE * 2.0);
			}
			
			set
			{
				if (System.Math.Abs(value) >= 4)
				{
					FE = System.Math.Abs(0.5 * value);
					VE = FE;
				}
			}
		}
		
		/// <summary>
		/// Reports and sets the inverse of AP.
		/// </summary>
		public virtual bool ZSE
		{
			get
			{
				return !AP;
			}
			
			set
			{
				AP = !value;
			}
		}
		
		/// <summary>
		/// Accepts any value with an absolute value of at least 2 and keeps its sign, so -3 stays
		/// -3. The values -1, 0 and 1 are ignored.
		/// </summary>
		public virtual int TEE
		{
			get
			{
				return IP;
			}
			
			set
			{
				if (System.Math.Abs(value) >= 2)
				{
					IP = value;
				}
			}
		}
		
		public virtual bool QSE
		{
			get
			{
				return NT;
			}
			
			set
			{
				NT = value;
			}
		}
		
		/// <summary>
		/// Clamps the value into [0, 1], so 1.5 becomes 1.0 and -0.2 becomes 0.0.
		/// </summary>
		public virtual double MSE
		{
			get
			{
				return HP;
			}
			
			set
			{
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 1.0)
				{
					value = 1.0;
				}
				HP = value;
			}
		}
		
		/// <summary>
		/// Besides storing the value in UP, sets YP, GP and WP to whether it equals LOE.T, LOE.L or
		/// LOE.P respectively.
		/// </summary>
		public virtual LOE KQ
		{
			get
			{
				return (LOE) UP;
			}
			
			set
			{
				UP = (sbyte) value;
				YP = LOE.T == value;
				GP = LOE.L == value;
				WP = LOE.P == value;
			}
		}
		
		public virtual bool DSE
		{
			get
			{
				return VP;
			}
			
			set
			{
				VP = value;
			}
		}
		
		public virtual bool JSE
		{
			get
			{
				return ZP;
			}
			
			set
			{
				ZP = value;
			}
		}
		
		/// <summary>
		/// Stores the absolute value, so -7 becomes 7.
		/// </summary>
		public virtual int HSE
		{
			get
			{
				return QP;
			}
			
			set
			{
				QP = System.Math.Abs(value);
			}
		}
		
		public virtual bool USE
		{
			get
			{
				return PT;
			}
			
			set
			{
				PT = value;
			}
		}
		
		/// <summary>
		/// YSE, OSE and GSE all read SE's EOE.pp map and return false when the map is absent. YSE
		/// tests for any non-null entry for the node, OSE for EOE.P and GSE for EOE.L.
		/// </summary>
		internal virtual bool YSE(KSE S)
		{
			OBE obe = SE.RE(EOE.pp);
			return obe != null && obe.Q(S) != null;
		}
		
		internal virtual bool OSE(KSE S)
		{
			OBE obe = SE.RE(EOE.pp);
			return obe != null && EOE.P.Equals(obe.Q(S));
		}
		
		internal virtual bool GSE(KSE S)
		{
			OBE obe = SE.RE(EOE.pp);
			return obe != null && EOE.L.Equals(obe.Q(S));
		}

			/// <summary>
			/// Adds temporary nodes to an FZE graph and remembers them, so that S() can delete them
			/// again.
			/// </summary>
			private class RYE
			{
				

				private FZE graph;
				

				private VSE createdNodes;
				

				internal RYE(FZE S)
				{
					graph = S;
					createdNodes = new VSE();
				}
				

				/// <summary>
				/// First removes the nodes made by an earlier call. Then, for every graph node,
				/// each QC entry whose AY is not covered by the node's AY within a 3.0 margin gets
				/// a new node, placed with TN and RN. Every call returns the same list object.
				/// </summary>
				public virtual VSE P()
				{
					S();
					for (REE ree = graph.IS(); ree.O; ree.G())
					{
						KSE ese = ree.RE;
						AY ay = graph.PN(ese);
						RQE[] rqeS = graph.QC(ree.RE);
						if (rqeS == null || rqeS.Length <= 0)
							continue;
						for (int i = 0; i < rqeS.Length; i++)
						{
							RQE rqe = rqeS[i];
							AY ay2 = rqe.R;
							if (S(ay, ay2, 3.0))
								continue;
							KSE ese2 = graph.IE();
							graph.TN(ese2, (LY) ay2);
							graph.RN(ese2, ay2.RS);
							createdNodes.M((object) ese2);
						}
					}
					return createdNodes;
				}
				

				/// <summary>
				/// True when S covers P on both axes within tolerance L. On one axis, FS=0 and
				/// UE=10 against FS=2 and UE=5 with L=3 gives 0 &lt; 5 and 10 &gt; 4, so that axis
				/// passes.
				/// </summary>
				private bool S(AY S, AY P, double L)
				{
					if (S.FS < P.FS + L)
					{
						if (S.FS + S.UE > P.FS + P.UE - L)
						{
							if (S.KS < P.KS + L)
							{
								if (S.KS + S.HE > P.KS + P.HE - L)
								{
									return true;
								}
							}
						}
					}
					return false;
				}
				

				/// <summary>
				/// Deletes every recorded node from the graph and empties the list; nothing happens
				/// when G is set.
				/// </summary>
				public virtual void S()
				{
					if (!createdNodes.G)
					{
						for (REE ree = createdNodes.OS(); ree.O; ree.G())
						{
							graph.QE(ree.RE);
						}
						createdNodes.Clear();
					}
				}
			}

			/// <summary>
			/// KYE and FYE map an edge to an RHE built from DME 0 and owner.L. They differ only in
			/// passing true or false to owner.L.
			/// </summary>
			private sealed class KYE:PO
			{
				

				private readonly MYE owner;
				

				public KYE(MYE S) : base()
				{
					
					owner = S;
				}
				

				public override System.Object Q(System.Object S)
				{
					return RHE.PE((DME) 0, owner.L((ABE) S, true));
				}
			}

			private sealed class FYE:PO
			{
				

				private readonly MYE owner;
				

				public FYE(MYE S) : base()
				{
					
					owner = S;
				}
				

				public override System.Object Q(System.Object S)
				{
					return RHE.PE((DME) 0, owner.L((ABE) S, false));
				}
			}

		/// <summary>
		/// Gathers a THE's edges, per-direction sums of R, counts per rounded point, and four
		/// queues indexed by direction.
		/// </summary>
		internal class VYE
		{

			private const int FirstIndex = 0;
			

			private const int SecondIndex = 1;
			

			private const int ThirdIndex = 2;
			

			private const int FourthIndex = 3;
			

			private VAC countMap;
			

			private MBE[] queues;
			

			/// <summary>
			/// Each entry starts at -1, meaning no edge in that direction has been added yet.
			/// </summary>
			private int[] directionLengths;
			

			private MBE edges;
			

			/// <summary>
			/// Adds every PHE's EHE to edges. With H set, its R is added to the count under the
			/// rounded (U, O) key. Otherwise R goes into the sum for each of MME.S, T, L and P that
			/// the edge has, at indices 0 to 3.
			/// </summary>
			internal VYE(THE S) : this()
			{
				HG hg = S.V;
				while (hg.I)
				{
					THE.PHE phe = (THE.PHE) hg.Z();
					
					EHE ehe = phe.T;
					
					edges.M((object) ehe);
					
					if (ehe.H)
					{
						object obj_1 = VYE.S(ehe.U, ehe.O);
						
						int num = phe.R;
						
						if (countMap.Q(obj_1))
						{
							num += MAC.P((System.IConvertible) countMap.M(obj_1));
						}
						countMap.D(obj_1, (object) num);
						continue;
					}
					if (ehe.D(MME.S))
					{
						directionLengths[0] += phe.R;
					}
					if (ehe.D(MME.T))
					{
						directionLengths[1] += phe.R;
					}
					if (ehe.D(MME.L))
					{
						directionLengths[2] += phe.R;
					}
					if (ehe.D(MME.P))
					{
						directionLengths[3] += phe.R;
					}
				}
			}
			

			internal VYE() : base()
			{
				
				countMap = null;
				queues = new MBE[4];
				directionLengths = new int[4];
				edges = new MBE();
				countMap = new VAC();
				
				int i = 0;
				while (i < 4)
				{
					queues[i] = new MBE();
					directionLengths[i] = - 1;
					i++;
				}
			}
			

			/// <summary>
			/// Keys points by tenths: each coordinate is multiplied by 10 and floored before MAC.S,
			/// so 3.14 and 3.19 both give 31 and share a key.
			/// </summary>
			private static System.Object S(double S, double P)
			{
				return new RY((double)MAC.S(System.Math.Floor(S * 10.0)), (double)MAC.S(System.Math.Floor(P * 10.0)));
			}
			

			[System.Runtime.CompilerServices.SpecialName]
			public virtual MBE S()
			{
				return edges;
			}
			

			/// <summary>
			/// Returns the count stored for the rounded point, or -1 when there is none.
			/// </summary>
			public virtual int P(double S, double P)
			{
				System.Object obj_1 = VYE.S(S, P);
				if (countMap.Q(obj_1))
				{
					return MAC.P((System.IConvertible) countMap.M(obj_1));
				}
				return - 1;
			}
			

			/// <summary>
			/// Sums the directions whose mask bits are set: bit 1 reads index 0, bit 2 index 1, bit
			/// 4 index 3 and bit 8 index 2. Any selected direction still at -1 gives
			/// Int32.MaxValue, and mask 0 gives 0. For example, mask 3 with sums 5 and 7 gives 12.
			/// </summary>
			public virtual int P(int S)
			{
				int num = 0;
				if ((S & 1) != 0)
				{
					if (directionLengths[0] < 0)
					{
						return System.Int32.MaxValue;
					}
					num += directionLengths[0];
				}
				if ((S & 2) != 0)
				{
					if (directionLengths[1] < 0)
					{
						return System.Int32.MaxValue;
					}
					num += directionLengths[1];
				}
				if ((S & 4) != 0)
				{
					if (directionLengths[3] < 0)
					{
						return System.Int32.MaxValue;
					}
					num += directionLengths[3];
				}
				if ((S & 8) != 0)
				{
					if (directionLengths[2] < 0)
					{
						return System.Int32.MaxValue;
					}
					num += directionLengths[2];
				}
				return num;
			}
			

			/// <summary>
			/// Maps direction codes 1, 2, 4 and 8 to queues 0, 1, 3 and 2, as in P(int); any other
			/// code throws.
			/// </summary>
			public virtual QEE S(RY S, int P)
			{
				
				if (P == 1)
				{
					return queues[0].I(S);
				}
				if (P == 4)
				{
					return queues[3].I(S);
				}
				if (P == 2)
				{
					return queues[1].I(S);
				}
				if (P == 8)
				{
					return queues[2].I(S);
				}
				throw new System.Exception("unknown direction");
			}
			

			public virtual void S(QEE S, int P)
			{
				if (P == 1)
				{
					queues[0].ME(S);
					return ;
				}
				if (P == 4)
				{
					queues[3].ME(S);
					return ;
				}
				if (P == 2)
				{
					queues[1].ME(S);
					return ;
				}
				if (P == 8)
				{
					queues[2].ME(S);
					return ;
				}
				throw new System.Exception("unknown direction");
			}
			

			/// <summary>
			/// Returns a new MBE to which D adds each queue selected by the mask, using the same
			/// bit-to-index mapping.
			/// </summary>
			public virtual MBE S(int S)
			{
				MBE hla = new MBE();
				if ((S & 1) != 0)
				{
					hla.D((DES) queues[0]);
				}
				if ((S & 2) != 0)
				{
					hla.D((DES) queues[1]);
				}
				if ((S & 4) != 0)
				{
					hla.D((DES) queues[3]);
				}
				if ((S & 8) != 0)
				{
					hla.D((DES) queues[2]);
				}
				return hla;
			}
		}

		/// <summary>
		/// Orders node's edges by a coordinate of their far end. If the far node has a segment in
		/// owner.MS, the midpoint of that segment is used, so W 2 and BE 6 give 4. Otherwise it
		/// uses OC or YC, chosen by CE(), of ZE when the far node is specialNode and of QE when it
		/// is not. Smaller values sort first.
		/// </summary>
		private sealed class AYE : System.Collections.IComparer
		{
			private readonly KSE node;
			

			private readonly KSE specialNode;
			

			private readonly JKC segment;
			

			private readonly MYE owner;
			

			public AYE(MYE S, KSE P, KSE L, JKC T)
			{
				this.owner = S;
				this.node = P;
				this.specialNode = L;
				this.segment = T;
			}
			

			public int Compare(object o1, object o2)
			{
				ABE abe = (ABE) o1;
				KSE ese = abe.W(node);
				ABE abe2 = (ABE) o2;
				KSE ese2 = abe2.W(node);
				JKC jkc = (JKC) owner.MS.Q(ese);
				JKC jkc2 = (JKC) owner.MS.Q(ese2);
				double num;
				if (jkc != null)
				{
					num = 0.5 * (jkc.W() + jkc.BE());
				}
				else
				{
					KSE ese3 = ((object) ese == (object) specialNode) ? owner.ZE : owner.QE;
					num = segment.CE() ? owner.SE.OC(ese3) : owner.SE.YC(ese3);
				}
				double num2;
				if (jkc2 != null)
				{
					num2 = 0.5 * (jkc2.W() + jkc2.BE());
				}
				else
				{
					KSE ese4 = ((object) ese2 == (object) specialNode) ? owner.ZE : owner.QE;
					num2 = segment.CE() ? owner.SE.OC(ese4) : owner.SE.YC(ese4);
				}
				if (num > num2)
				{
					return 1;
				}
				if (num < num2)
				{
					return - 1;
				}
				return 0;
			}
		}

		
		private sealed class IYE : System.Collections.IComparer
		{
			public IYE() : base()
			{
			}
			

			/// <summary>
			/// Compares QYE entries by the P member of their S point, using TLE.I.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				return TLE.I(((QYE)o1).S.P, ((QYE)o2).S.P);
			}
		}

		
		private sealed class ZYE : System.Collections.IComparer
		{
			private readonly int[] values;
			

			public ZYE(int[] S)
			{
				this.values = S;
			}
			

			/// <summary>
			/// Compares values[U] of the two edges with the arguments swapped, giving the reverse
			/// of TLE.I applied to o1 then o2.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				ABE abe = (ABE) o1;
				ABE abe2 = (ABE) o2;
				return TLE.I(values[abe2.U], values[abe.U]);
			}
		}

		
		/// <summary>
		/// Pairs two RY points with an ABE; IYE sorts these by S.P.
		/// </summary>
		internal class QYE
		{
			internal RY S;
			
			internal RY P;
			
			internal ABE L;
			
			internal QYE(RY S, RY P, ABE L)
			{
				this.S = S;
				this.P = P;
				this.L = L;
			}
		}
	}
}
