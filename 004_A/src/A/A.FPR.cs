/*
 * Part of the orthogonal edge router FPR. It checks whether edges at nodes beside a segment leave
 * on that segment's side at a coordinate inside its range, and passes per-side node lists and
 * neighbouring channels on to further per-segment calls. It also formats the run statistics report
 * and exposes validated option properties. The style field LR is shared state: its setter admits
 * only 0, 2 or 4, and the segment checks use it to filter edges. Nested helpers add and remove
 * temporary nodes for node items, supply per-edge lookups, tally port use per side and position,
 * and order edges or point pairs.
 */
using System;
using System.Collections;
namespace A
{
	public partial class FPR : ZE
	{
		/// <summary>
		/// Returns true when any node in the four lists chosen by the segment's orientation has a
		/// matching edge end, as tested by R(node, segment). LR() selects bsk, bsm, bsl and bsn;
		/// otherwise bso, bsq, bsp and bsr are walked. The |= keeps scanning, so every node is
		/// still visited after the first hit.
		/// </summary>
		private bool L(QVL segment)
		{
			bool found = false;
			MUL sides = (MUL)KA.O(segment);

			if (segment.LR())
			{
				for (ZY cursor = sides.bsk.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsm.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsl.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsn.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
			}
			else
			{
				for (ZY cursor = sides.bso.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsq.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsp.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
				for (ZY cursor = sides.bsr.QR(); cursor.Q; cursor.P())
				{
					found |= R(((VAR)cursor.AR), segment);
				}
			}
			return found;
		}

		/// <summary>
		/// Tests one node's edges. An end counts when its side code equals the side the segment
		/// lies on and its coordinate lies within [H(), XR()], inclusive at both bounds. Ends from
		/// node.ZR() use IQR.SR, PS and flag false; ends from node.QR() use IQR.LR, YS and flag
		/// true.
		/// </summary>
		private bool R(VAR node, QVL segment)
		{
			bool found = false;
			
			double low = segment.H();
			double high = segment.XR();
			BXR markedNodes = AR.IR(KJ);
			BXR markedEdges = AR.IR(VM);
			sbyte side;

			// With LR() true the code is 1 when segment.P() is less than the node's BL, otherwise
			// 2; else it is 8 when segment.Q() is less than the node's PL, otherwise 4. Equal
			// values give 2 or 4.
			if (segment.LR())
			{
				side = segment.P() < AR.BL(node)?((sbyte)1): (sbyte)2;
			}
			else
			{
				side = segment.Q() < AR.PL(node)?((sbyte)8): (sbyte)4;
			}

			PXR cursor = node.ZR();
			while (cursor.Q)
			{
				OXR edge = cursor.UR;
				
				// Style 2 (ROUTE_SELECTED_EDGES) admits only edges marked in VM. Style 4 admits
				// only edges whose node or opposite node is marked in KJ. Style 0 admits every
				// edge.
				if (LR!=2 || markedEdges.K(edge))
				{
					if (LR!=4 || (markedNodes.K(node)||markedNodes.K(edge.H(node))))
					{
						IQR info = IQR.SR(AR, edge);
						if (info!=null && info.G && (sbyte) info.F==side)
						{
							// LR() compares the R component of the PS point, otherwise its L
							// component; with low 10 and high 20, a coordinate of exactly 20 still
							// counts.
							double coordinate = segment.LR()?AR.PS(edge).R:AR.PS(edge).L;
							found |= (low<=coordinate && high>=coordinate);
						}
						// With no IQR data, the realizer picked by R(DRA) decides instead; a null
						// realizer, or one whose D is false, adds nothing.
						if (info==null)
						{
							RQR realizer = R(DVL.R((zaldaNia.jalsaTro.Algorithms.Graph) AR, edge, false));
							if (realizer!=null && realizer.D && (int) realizer.F==(side & 15))
							{
								double realizerCoordinate = segment.LR()?AR.PS(edge).R:AR.PS(edge).L;
								found |= (low<=realizerCoordinate && high>=realizerCoordinate);
							}
						}
					}
				}
				cursor.P();
			}
			
			
			// Same test for the edges from node.QR(), reading IQR.LR and the YS point and passing
			// true to DVL.R.
			PXR otherCursor = node.QR();
			while (otherCursor.Q)
			{
				OXR otherEdge = otherCursor.UR;
				
				if (LR!=2 || markedEdges.K(otherEdge))
				{
					if (LR!=4 || (markedNodes.K(node)||markedNodes.K(otherEdge.H(node))))
					{
						IQR otherInfo = IQR.LR(AR, otherEdge);
						if (otherInfo!=null && otherInfo.G && (sbyte) otherInfo.F==side)
						{
							double otherCoordinate = segment.LR()?AR.YS(otherEdge).R:AR.YS(otherEdge).L;
							found |= (low<=otherCoordinate && high>=otherCoordinate);
						}
						if (otherInfo==null)
						{
							RQR otherRealizer = R(DVL.R((zaldaNia.jalsaTro.Algorithms.Graph) AR, otherEdge, true));
							if (otherRealizer!=null && otherRealizer.D && (int) otherRealizer.F==(side & 15))
							{
								double otherRealizerCoordinate = segment.LR()?AR.YS(otherEdge).R:AR.YS(otherEdge).L;
								found |= (low<=otherRealizerCoordinate && high>=otherRealizerCoordinate);
							}
						}
					}
				}
				otherCursor.P();
			}
			return found;
		}

		/// <summary>
		/// A null list, or one whose P is true, gives null. Otherwise the first entry whose D is
		/// false is returned at once; if every entry has D set, the first entry is returned. E.g.
		/// [a(D), b(not D)] gives b, and [a(D), c(D)] gives a.
		/// </summary>
		private RQR R(DRA list)
		{
			if (list == null)
			{
				return null;
			}
			if (list.P)
			{
				return null;
			}
			RQR result = null;
			QE cursor = list.YR();
			
			while (cursor.J)
			{
				RQR current = (RQR) cursor.T();
				if (result == null)
				{
					result = current;
				}
				if (!current.D)
				{
					return current;
				}
			}

			return result;
		}

		/// <summary>
		/// Passes each of the segment's four orientation-specific node lists to L(list, segment,
		/// code), each list with its own code. It then calls R on every neighbouring channel in cav
		/// with false and in caw with true.
		/// </summary>
		private void R(QVL segment)
		{
			MUL sides = (MUL) KA.O(segment);

			if (segment.LR())
			{
				L(sides.bsk, segment, (sbyte) 2);
				L(sides.bsl, segment, (sbyte) 20);
				L(sides.bsm, segment, (sbyte) 1);
				L(sides.bsn, segment, (sbyte) 10);
			}
			else
			{
				L(sides.bso, segment, (sbyte) 4);
				L(sides.bsp, segment, (sbyte) 40);
				L(sides.bsq, segment, (sbyte) 8);
				L(sides.bsr, segment, (sbyte) 80);
			}

			// Going through object lets the QVL be cast to PVL; this throws InvalidCastException
			// when the runtime object is not a PVL.
			PVL channel = (PVL) (object) segment;
			for (ZY cursor = channel.cav.QR(); cursor.Q; cursor.P())
			{
				((PVL) cursor.AR).R(false, channel);
			}
			for (ZY cursor = channel.caw.QR(); cursor.Q; cursor.P())
			{
				((PVL) cursor.AR).R(true, channel);
			}
		}

		/// <summary>
		/// Only styles 0, 2 and 4 get a name; any other LR value leaves the style label blank. SR
		/// decides whether the grid width or the minimum distance is printed.
		/// </summary>
		private String R()
		{
			String text = System.String.Empty;
			text += "\n===Orthogonal Edge Router===\n";
			text += "Chosen style is ";
			
			switch (LR)
			{
				
				case 4: 
					text += "ROUTE_EDGES_AT_SELECTED_NODES";
					break;
				
				case 0: 
					text += "ROUTE_ALL_EDGES";
					break;
				
				case 2: 
					text += "ROUTE_SELECTED_EDGES";
					break;
				
			}
			if (SR)
			{
				text += "; Grid Width = " + WR + "\n";
			}
			else
			{
				text += "; Minimum Distance = " + JR + "\n";
			}
			text += "Number of edges routed = " + HA + "\n";
			text += "Number of bad edges = " + ZS + "\n";
			text += "Total routing time = " + ES + "\n";
			text += "Time for all edges = " + LU + "\n";
			text += "Number of Dijkstra runs = " + EA + "\n";
			text += "Time for Dijkstra runs = " + SU + "\n";
			text += "RIG initially = " + QS + " nodes, " + YS + " edges\n";
			text += "RIG finally = " + PS + " nodes, " + BS + " edges\n";
			text += "Time for preparing the RIG = " + HS + "\n";
			text += "Time for building the RIG = " + NS + "\n";
			text += "Time for decorating the RIG = " + XU + "\n";
			text += "Time for instantiating the sweepline " + "= " + RU + "\n";
			text += "Time for running the sweepline = " + AU + "\n";
			text += "===Orthogonal Edge Router===\n";
			
			return text;
		}

		public virtual UBR OJ
		{
			get
			{
				return (UBR) LR;
			}
			
			// Only 0, 2 and 4 are stored. The values 1 and 3, and every other value, reach the
			// ArgumentException and leave LR unchanged.
			set
			{
				switch ((sbyte) value)
				{
					case 0:
					case 2:
					case 4:
						LR = (sbyte) value;
						return ;
					
					case 1: break;
					case 3: break;
				}
				throw new ArgumentException("Argument '" + (sbyte) value + "' not allowed.");
			}
		}
		
		public virtual bool WRR
		{
			get
			{
				return SR;
			}
			
			set
			{
				SR = value;
			}
		}
		
		public virtual void TAR(int x, int y)
		{
			UR = new IP((double) x, (double) y);
		}
		
		public virtual IP OAR
		{
			get
			{
				return UR;
			}
		}
		
		public virtual int OE
		{
			get
			{
				return WR;
			}
			
			set
			{
				// Magnitudes under 2 are ignored without error. Otherwise the magnitude goes into
				// both WR and VR, so -5 sets both to 5. Math.Abs throws OverflowException for
				// int.MinValue.
				if (System.Math.Abs(value) >= 2)
				{
					WR = System.Math.Abs(value);
					VR = WR;
				}
			}
		}
		
		/// <summary>
		/// Exposed as twice JR: setting 10 stores 5 in JR and TR, and the getter then returns
		/// DOL.R(10.0).
		/// </summary>
		public virtual int KAR
		{
			get
			{
				return DOL.R(JR * (2));
			}
			
			set
			{
				// Magnitudes under 4 are ignored; negative input is stored by magnitude, so -8
				// gives JR = 4.
				if (System.Math.Abs(value) >= 4)
				{
					JR = System.Math.Abs(0.5 * value);
					TR = JR;
				}
			}
		}

		/// <summary>
		/// Stored inverted in TU, so the property reads true while TU is false.
		/// </summary>
		public virtual bool CAR
		{
			get
			{
				return !TU;
			}
			
			set
			{
				TU = !value;
			}
		}


		public virtual int MRR
		{
			get
			{
				return OU;
			}
			
			set
			{
				// Magnitudes under 2 are ignored, but unlike OE the sign is kept, so -3 is stored
				// as -3.
				if (System.Math.Abs(value) >= 2)
				{
					OU = value;
				}
			}
		}		
		
		public virtual bool GAR
		{
			get
			{
				return LM;
			}
			
			set
			{
				LM = value;
			}
		}

		public virtual double FAR
		{
			get
			{
				return ZU;
			}
			
			set
			{
				// Clamps into [0, 1]: -0.2 stores 0, 1.5 stores 1 and 0.4 stays 0.4.
				if (value < 0d)
				{
					value = 0;
				}
				else if (value > 1d)
				{
					value = 1d;
				}
				ZU = value;
			}
		}
		
		public virtual WBR IG
		{
			get
			{
				return (WBR) QU;
			}
			
			// Besides storing the raw value, sets YU, BU or EU when the value is WBR.U, WBR.S or
			// WBR.L, so at most one flag is true; any other value clears all three.
			set
			{
				QU = (sbyte) value;
				YU = WBR.U == value;
				BU = WBR.S == value;
				EU = WBR.L == value;
			}
		}

		public virtual bool DAR
		{
			get
			{
				return JU;
			}
			
			set
			{
				JU = value;
			}
		}
		
		public virtual bool ZAR
		{
			get
			{
				return KU;
			}
			
			set
			{
				KU = value;
			}
		}
		

		public virtual int QAR
		{
			get
			{
				return CU;
			}
			
			set
			{
				// Stores the magnitude, so -7 reads back as 7; int.MinValue makes Math.Abs throw
				// OverflowException.
				CU = System.Math.Abs(value);
			}
		}
		
		public virtual bool YAR
		{
			get
			{
				return SM;
			}
			
			set
			{
				SM = value;
			}
		}

		/// <summary>
		/// True when the map under RBR.pp exists and holds any non-null value for the node. BAR and
		/// EAR below narrow this to the values RBR.L and RBR.S.
		/// </summary>
		internal virtual bool PAR(VAR node)
		{
			BXR map = AR.IR(RBR.pp);
			
			if (map != null && map.O(node) != null)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Equals is called on RBR.L, so a missing or null map value gives false.
		/// </summary>
		internal virtual bool BAR(VAR node)
		{
			BXR map = AR.IR(RBR.pp);
			
			if (map != null && RBR.L.Equals(map.O(node)))
			{
				return true;
			}
			return false;
		}
		
		internal virtual bool EAR(VAR node)
		{
			BXR map = AR.IR(RBR.pp);
			
			if (map != null && RBR.S.Equals(map.O(node)))
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Adds temporary graph nodes for node items that reach outside their node's bounds, and
		/// removes them again; addedNodes holds each created node until R() deletes it.
		/// </summary>
		private class IPR
		{
			internal IPR(JCR graph)
			{
				this.graph = graph;
				addedNodes = new TAR();
			}

			public virtual TAR L()
			{
				// Removing the nodes from an earlier call first keeps repeated calls from piling
				// up extra nodes.
				R();

				IRR nodes = graph.CA();
				while (nodes.Q)
				{
					VAR node = nodes.IR;
					OP bounds = graph.SS(node);
					IGR[] items = graph.GL(nodes.IR);
					// Nodes with null or empty item arrays are skipped, and the cursor must still
					// advance before continue.
					if (items == null || items.Length <= 0)
					{
						nodes.P();
						continue;
					}
					for (int i = 0; i < items.Length; ++i)
					{
						IGR item = items[i];
						OP itemBounds = item.W;
						
						// Items lying within the node's bounds, allowing 3.0 units of slack, need
						// no extra node.
						if (Covers(bounds, itemBounds, 3.0))
						{
							continue;
						}
						// The new node takes the item's bounds through WS and its VA through MS,
						// and is recorded for later removal.
						VAR added = graph.KR();
						graph.WS(added, (WP) itemBounds);
						graph.MS(added, itemBounds.VA);
						addedNodes.K(added);
					}
					nodes.P();
				}
				return addedNodes;
			}
			/// <summary>
			/// Outer's TA and JA must be below inner's plus tolerance, and outer's TA + PR and JA +
			/// YR above inner's minus tolerance. E.g. outer TA 0, PR 100 against inner TA 2, PR 99
			/// gives 0 &lt; 5 and 100 &gt; 98, so that axis passes.
			/// </summary>
			private bool Covers(OP outer, OP inner, double tolerance)
			{
				if (outer.TA < inner.TA + tolerance && outer.JA < inner.JA + tolerance)
				{
					if (outer.TA + outer.PR > inner.TA + inner.PR - tolerance && outer.JA + outer.YR > inner.JA + inner.YR - tolerance)
					{
						return true;
					}
				}
				return false;
			}
			
			public virtual void R()
			{
				// Deletes each recorded node from the graph and clears the set; skipped when
				// addedNodes.P is true.
				if (!addedNodes.P)
				{
					IRR nodes = addedNodes.EA();
					while (nodes.Q)
					{
						graph.FR(nodes.IR);
						nodes.P();
					}
					addedNodes.Clear();
				}
			}
			private JCR graph;
			private TAR addedNodes;
		}

		/// <summary>
		/// Computes an IQR for each edge on demand from router.S with flag true, wrapped with DFR
		/// value 0; JPR does the same with flag false.
		/// </summary>
		private sealed class VPR : UB
		{
			public VPR(FPR router)
			{
				this.router = router;
			}
			
			public override System.Object O(System.Object key)
			{
				return IQR.UR((DFR) (sbyte) 0, router.S((OXR) key, true));
			}
			private readonly FPR router;
		}
		
		private sealed class JPR : UB
		{
			public JPR(FPR router)
			{
				this.router = router;
			}
			
			public override System.Object O(System.Object key)
			{
				return IQR.UR((DFR) (sbyte) 0, router.S((OXR) key, false));
			}
			private readonly FPR router;
		}

		/// <summary>
		/// Records every realizer, sums weights per rounded position for realizers with D set and
		/// per side for the rest, and keeps one cell list per side.
		/// </summary>
		internal class TPR
		{
			internal TPR()
			{
				positions = null;
				sideLists = new FXR[4];
				sideCounts = new int[4];
				realizers = new FXR();

				positions = new OOL();
				for (int i = 0; i < 4; i++)
				{
					sideLists[i] = new FXR();
					// -1 marks a side with no weight yet, which L(int) reports as int.MaxValue.
					sideCounts[i] = - 1;
				}
			}
			
			internal TPR(MQR source):this()
			{
				for (QE cursor = source.V; cursor.J; )
				{
					MQR.UQR entry = (MQR.UQR) cursor.T();
					RQR realizer = entry.U;
					realizers.K(realizer);
					
					// Realizers with D set add entry.W to any count already stored under the same
					// rounded key; continue keeps them out of the side counts.
					if (realizer.D)
					{
						Object key = TPR.Key(realizer.Z, realizer.Q);
						int count = entry.W;
						if (positions.O(key))
						{
							count += DOL.L((System.IConvertible) (System.Int32) positions.K(key));
						}
						positions.G(key, (System.Object) count);
						continue;
					}
					
					// One realizer can add weight to several sides. Max(..., 0) turns the -1 start
					// into 0, so weights 3 and then 2 on one side give 5.
					if (realizer.G(FFR.R))
					{
						sideCounts[0] = System.Math.Max(sideCounts[0], 0) + entry.W;
					}
					if (realizer.G(FFR.U))
					{
						sideCounts[1] = System.Math.Max(sideCounts[1], 0) + entry.W;
					}
					if (realizer.G(FFR.S))
					{
						sideCounts[2] = System.Math.Max(sideCounts[2], 0) + entry.W;
					}
					if (realizer.G(FFR.L))
					{
						sideCounts[3] = System.Math.Max(sideCounts[3], 0) + entry.W;
					}
				}
			}
			private static System.Object Key(double x, double y)
			{	// double coordinates to integer points..
				// Scaling by 10 and flooring snaps to a 0.1 grid, so (1.23, 4.56) and (1.27, 4.51)
				// share the key (12, 45); -0.05 floors to -1.
				return new IP((double) DOL.R(System.Math.Floor(x * 10d)), (double) DOL.R(System.Math.Floor(y * 10d)));
			}
			
			public virtual FXR R()
			{
				return realizers;
			}
			
			/// <summary>
			/// Weight stored for the rounded position, or -1 when no realizer with D set was
			/// counted there.
			/// </summary>
			public virtual int L(double x, double y)
			{
				Object key = TPR.Key(x, y);

				if (positions.O(key))
				{
					return DOL.L((System.IConvertible) (System.Int32) positions.K(key));
				}
				return - 1;
			}
			
			/// <summary>
			/// Bit 1 reads index 0, bit 2 index 1, bit 4 index 3 and bit 8 index 2. Any selected
			/// side still at -1 yields int.MaxValue. E.g. counts [2, -1, -1, 3] give 5 for mask 5
			/// and int.MaxValue for mask 3.
			/// </summary>
			public virtual int L(int directions)
			{
				int sum = 0;
				if ((directions & 1) > 0)
				{
					if (sideCounts[0] < 0)
						return System.Int32.MaxValue;
					
					sum += sideCounts[0];
				}
				if ((directions & 2) > 0)
				{
					if (sideCounts[1] < 0)
						return System.Int32.MaxValue;
					
					sum += sideCounts[1];
				}
				if ((directions & 4) > 0)
				{
					if (sideCounts[3] < 0)
						return System.Int32.MaxValue;
					
					sum += sideCounts[3];
				}
				if ((directions & 8) > 0)
				{
					if (sideCounts[2] < 0)
						return System.Int32.MaxValue;
					
					sum += sideCounts[2];
				}
				return sum;
			}
			
			/// <summary>
			/// Single-direction lookup with the same bit-to-index mapping; a combined mask or any
			/// other value throws.
			/// </summary>
			public virtual GRR R(IP point, int direction)
			{
				switch (direction)
				{
					
					case 1:  return sideLists[0].J(point);
					
					case 4:  return sideLists[3].J(point);
					
					case 2:  return sideLists[1].J(point);
					
					case 8:  return sideLists[2].J(point);
					
					default:  throw new System.Exception("unknown direction");
					
				}
			}
			
		/// <summary>
		/// Adds the cell to one direction's list using the same mapping; other values throw.
		/// </summary>
		public virtual void R(GRR cell, int direction)
		{
			switch (direction)
			{
				case 1:
					sideLists[0].DR(cell);
					break;
				case 4:
					sideLists[3].DR(cell);
					break;
				case 2:
					sideLists[1].DR(cell);
					break;
				case 8:
					sideLists[2].DR(cell);
					break;
				default:
					throw new System.Exception("unknown direction");
			}
		}

			/// <summary>
			/// Joins the lists of each direction in the mask, in bit order 1, 2, 4, 8; mask 0 gives
			/// an empty FXR.
			/// </summary>
			public virtual FXR R(int directions)
			{
				FXR result = new FXR();

				if ((directions & 1) > 0)
				{
					result.G((DRA) sideLists[0]);
				}
				if ((directions & 2) > 0)
				{
					result.G((DRA) sideLists[1]);
				}
				if ((directions & 4) > 0)
				{
					result.G((DRA) sideLists[3]);
				}
				if ((directions & 8) > 0)
				{
					result.G((DRA) sideLists[2]);
				}
				return result;
			}
			private OOL positions;
			private FXR[] sideLists;
			private int[] sideCounts;
			private FXR realizers;
		}

		/// <summary>
		/// Orders edges at node by their opposite node. The value is the centre of that node's
		/// segment in router.DA; when none is mapped, it is the BL or PL of router.GR (if the
		/// opposite node is target) or of router.FR, chosen by this segment's orientation. E.g. a
		/// centre of (10+20)/2 = 15 against an anchor value of 12 gives 1.
		/// </summary>
		private sealed class OPR : IComparer
		{
			public OPR(FPR router, VAR node, VAR target, QVL segment)
			{
				this.router = router;
				this.node = node;
				this.target = target;
				this.segment = segment;
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				VAR first = ((OXR) o1).H(node);
				VAR second = ((OXR) o2).H(node);
				
				QVL firstSegment = (QVL) router.DA.O(first);
				QVL secondSegment = (QVL) router.DA.O(second);
				
				double firstValue = 0.0;
				double secondValue = 0.0;
				VAR anchor;
				
				if (firstSegment != null)
				{
					firstValue = 0.5 * (firstSegment.H() + firstSegment.XR());
				}
				else
				{
					if (first == target)
					{
						anchor = router.GR;
					}
					else
					{
						anchor = router.FR;
					}
					
					if (segment.LR())
					{
						firstValue = router.AR.BL(anchor);
					}
					else
					{
						firstValue = router.AR.PL(anchor);
					}
				}
				
				
				if (secondSegment != null)
				{
					secondValue = 0.5 * (secondSegment.H() + secondSegment.XR());
				}
				else
				{
					if (second == target)
					{
						anchor = router.GR;
					}
					else
					{
						anchor = router.FR;
					}
					
					if (segment.LR())
					{
						secondValue = router.AR.BL(anchor);
					}
					else
					{
						secondValue = router.AR.PL(anchor);
					}
				}
				
				if (firstValue > secondValue)
				{
					return 1;
				}
				else if (firstValue < secondValue)
				{
					return - 1;
				}
				else
				{
					return 0;
				}
			}
			
			private readonly VAR node;
			private readonly VAR target;
			private readonly QVL segment;
			private readonly FPR router;
		}
		
		/// <summary>
		/// Compares point pairs by the L component of their R point, using MWR.J.
		/// </summary>
		private sealed class KPR : IComparer
		{
			public KPR()
			{
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				
				return MWR.J(((FPR.GPR) o1).R.L, ((FPR.GPR) o2).R.L);
			}
		}

		/// <summary>
		/// Compares edges by the ranks entry at each edge's Z, passing them to MWR.J in swapped
		/// order, so the ordering is reversed. Each Z must be a valid index into ranks.
		/// </summary>
		private sealed class CPR : IComparer
		{
			private readonly int[] ranks;
			
			public CPR(int[] ranks)
			{
				this.ranks = ranks;
			}
			
			public int Compare(System.Object o1, System.Object o2)
			{
				OXR first = (OXR) o1;
				OXR second = (OXR) o2;
				
				return MWR.J(ranks[second.Z], ranks[first.Z]);
			}
		}

		/// <summary>
		/// Holds two points, R and L, together with the edge S.
		/// </summary>
		internal class GPR
		{
			internal IP R;
			internal IP L;
			internal OXR S;
			
			internal GPR(IP start, IP end, OXR edge)
			{
				R = start;
				L = end;
				S = edge;
			}
		}
	}
}
