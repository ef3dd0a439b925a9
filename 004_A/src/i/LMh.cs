/*
 * Stores attributes for the edges and faces of a graph in two graph maps that the constructor
 * creates and X() releases. Records are created on first read or write, so an edge or node that
 * was never set reads as false, null, 0 or empty lists. Many edge getters first replace an edge
 * for which p.Wq is true with p.U(edge) and read that record instead. The hierarchy must be set
 * through a(LwY) before any method that uses p, and C() installs the mirror provider into it.
 */
using System;
using System.IO;
using System.Collections;

namespace i
{
	/// <summary>
	/// Holds the edge orders of the faces and the data stored for edges and faces.
	/// </summary>
	internal sealed class LMh
	{
	    internal zaldaNia.jalsaTro.Algorithms.Graph cac;
	    internal LwY p;

		private LMz mCycles;

		private Nw mFaceInfos;
		private Ng mEdgeInfos;

		/// <summary>
		/// Delegates to DI(Lz); it is passed to the hierarchy in C() and to kG when faces are
		/// rebuilt.
		/// </summary>
		private readonly LDw mMirrorProvider;

		public LMh(BI pGraph, LMz pTreeNodes)
		{
			mMirrorProvider = new LMh.EdgeMirrorProvider(this);

			cac = pGraph;
			mCycles = pTreeNodes;

			mFaceInfos = pGraph.xd();
			mEdgeInfos = pGraph.xk();
		}

		public LwY l()
		{
			return p;
		}

		public void a(LwY pHierarchy)
		{
			p = pHierarchy;
		}

		/// <summary>
		/// This must come last, because GetEdgeInfo and GetFaceInfo read the maps it releases.
		/// </summary>
		public void X()
		{
			cac.KQ(mFaceInfos);
			cac.Kh(mEdgeInfos);
		}

		public LMz e()
		{
			return mCycles;
		}

		public zaldaNia.jalsaTro.Algorithms.Graph d()
		{
			return cac;
		}

		public bool U(Lz edge)
		{
			return p.Wq(edge);
		}
		
		public void Ih(Lz face, bool flag)
		{
			((LLF) p).MW(face, flag);
		}

		public LMv C(Lz edge)
		{
			return p.y(edge);
		}

		public Lz K(Lz edge)
		{
			return p.U(edge);
		}

		public void IP(Lz pDpEdge, Lz pDpFace)
		{
			p.J(pDpEdge, pDpFace);
		}

		public LMT U()
		{
			return p.N();
		}

		public void C()
		{
			((LLF) p).a(mMirrorProvider);
		}

		public void Ik(Lz pDpEdge, NY pDpCycleList)
		{
			// HasList records whether the list is non-null. The list shares the Data slot with the
			// original face and the face list, so storing it replaces either of those.
			if (pDpCycleList == null)
			{
				this.Ik(pDpEdge, false);
			}
			else
			{
				this.Ik(pDpEdge, true);
			}
			GetEdgeInfo(pDpEdge).Data = pDpCycleList;
		}

		public NY MU(Lz pEdge)
		{
			if (p.Wq(pEdge))
			{
				pEdge = p.U(pEdge);
			}
			// Returns null unless HasList is set; if Data has since been replaced by a non-list
			// value, the as cast also gives null.
			if (DY(pEdge) == false)
			{
				return null;
			}
			return GetEdgeInfo(pEdge).Data as NY;
		}

		public void Ih(Lz pDpEdge, Lz pDpSucceedingFaceRepresentant)
		{
			GetEdgeInfo(pDpEdge).SucceedingFace = pDpSucceedingFaceRepresentant;
		}

		public Lz MC(Lz pEdge)
		{
			if (p.Wq(pEdge)) 
			{
				pEdge = p.U(pEdge);
			}
			return GetEdgeInfo(pEdge).SucceedingFace;
		}

		public NY MK(Lz edge)
		{
			if (p.Wq(edge))
			{
				edge = p.U(edge);
			}

			// Looks up the succeeding face's representant first, then returns that representant's
			// cycle list, or null when none is stored.
			Lz succeeding = MC(edge);
			if (succeeding == null)
			{
				return null;
			}
			return MU(succeeding);
		}

		public Lz Ml(Lz pEdge)
		{
			if (p.Wq(pEdge))
			{
				pEdge = p.U(pEdge);
			}
			// The neighbours of the stored entry, c() here and u() in Mf, give the predecessor and
			// successor edges; a missing entry or neighbour gives null.
			LD entry = GetEdgeInfo(pEdge).CycleEntry;
			if (entry == null)
			{
				return null;
			}
			LD lPred = entry.c();
			if (lPred == null)
			{
				return null;
			}
			return (Lz) lPred.m;
		}

		public Lz Mf(Lz pEdge)
		{
			if (p.Wq(pEdge))
			{
				pEdge = p.U(pEdge);
			}
			LD entry = GetEdgeInfo(pEdge).CycleEntry;
			if (entry == null)
			{
				return null;
			}
			LD lSucc = entry.u();
			if (lSucc == null)
			{
				return null;
			}
			return (Lz) lSucc.m;
		}

		public void Ik(Lz pDpEdge, Lz pDpTreeLeave)
		{
			GetEdgeInfo(pDpEdge).TreeLeaf = pDpTreeLeave;
		}

		public Lz DM(Lz pDpEdge)
		{
			if (p.Wq(pDpEdge))
			{
				pDpEdge = p.U(pDpEdge);
			}
			return GetEdgeInfo(pDpEdge).TreeLeaf;
		}

		public void Ik(Lz pDpEdge, LD pDpAdjacentNodesCycleEntry)
		{
			GetEdgeInfo(pDpEdge).CycleEntry = pDpAdjacentNodesCycleEntry;
		}

		public LD DQ(Lz pDpEdge)
		{
			return GetEdgeInfo(pDpEdge).CycleEntry;
		}

		public Lz MA(Lz edge)
		{
			Lz mirror = p.U(edge);

			// Creates a new edge with the same c and e ends as edge, registers it with the
			// hierarchy as edge's partner through J and Wd, and returns it.
			mirror = cac.U(edge.c, edge.e);

			p.J(edge, mirror);
			p.Wd(mirror);
			return mirror;
		}

		/// <summary>
		/// Takes the inner list of the target node (c) when the target's tree node is the parent of the
		/// source's tree node, otherwise the outer list, then returns the entry after the mirror in
		/// that list.
		/// </summary>
		public Lz DI(Lz edge)
		{
			LwB l1 = mCycles.a(edge.c);
			LwB l2 = mCycles.a(edge.e);
			Lz mirror = p.U(edge);
			NY cycle;
			// l2 must be non-null, since its parent is taken for the comparison.
			if (l1 == l2.iv())
			{
				cycle = Dn(edge.c);
			}
			else
			{
				cycle = this.DM(edge.c);
			}
			// The mirror must be in the chosen list, because the result is the entry fu yields
			// after the mirror's entry.
			Lz succ = (Lz) cycle.fu(cycle.fN(mirror)).m;

			return succ;

		}

		public void Mp(Lz edge)
		{
			// The five marks can only be set to true; nothing in this class clears them.
			GetEdgeInfo(edge).FirstMark = true;
		}

		public bool Dx(Lz edge)
		{
			return GetEdgeInfo(edge).FirstMark;
		}

		public void Mv(Lz edge)
		{
			GetEdgeInfo(edge).SecondMark = true;
		}

		public bool Mr(Lz edge)
		{
			return GetEdgeInfo(edge).SecondMark;
		}

		public void Db(Lz edge)
		{
			GetEdgeInfo(edge).ThirdMark = true;
		}

		public bool DS(Lz edge)
		{
			return GetEdgeInfo(edge).ThirdMark;
		}

		public void Mo(Lz edge)
		{
			GetEdgeInfo(edge).FourthMark = true;
		}

		public bool Dn(Lz edge)
		{
			// Unlike Dn(NF), which returns the inner edge list, this overload reads FourthMark;
			// DM, DY, Du and DQ likewise mean different fields for Lz and for NF.
			return GetEdgeInfo(edge).FourthMark;
		}

		public void Mz(Lz edge)
		{
			GetEdgeInfo(edge).FifthMark = true;
		}

		public bool TD(Lz edge)
		{
			return GetEdgeInfo(edge).FifthMark;
		}

		public void Ik(Lz edge, bool flag)
		{
			GetEdgeInfo(edge).HasList = flag;
		}

		public bool DY(Lz edge)
		{
			return GetEdgeInfo(edge).HasList;
		}

		public void IP(Lz pEdge, bool pBool)
		{
			GetEdgeInfo(pEdge).HasOriginalFace = pBool;
		}

		public bool TM(Lz pEdge)
		{
			return GetEdgeInfo(pEdge).HasOriginalFace;
		}

		public void IV(Lz pEdge, Lz pDpOriginalFace)
		{
			// Sets HasOriginalFace according to whether the face is non-null and stores the face
			// in the shared Data slot, replacing any cycle list or face list kept there.
			if (pDpOriginalFace == null)
			{
				GetEdgeInfo(pEdge).HasOriginalFace = false;
			}
			else
			{
				GetEdgeInfo(pEdge).HasOriginalFace = true;
			}
			GetEdgeInfo(pEdge).Data = pDpOriginalFace;
		}

		/// <summary>
		/// Returns the original face representant currently stored for a given edge.
		/// </summary>
		/// <param name="pDpEdge">an edge</param>
		/// <returns>the original face edge</returns>
		public Lz Du(Lz pDpEdge)
		{
			if (!GetEdgeInfo(pDpEdge).HasOriginalFace)
			{
				return null;
			}
			return GetEdgeInfo(pDpEdge).Data as Lz;
		}

		public void IV(Lz pEdge, bool pBool)
		{
			GetEdgeInfo(pEdge).HasFaceList = pBool;
		}

		public bool TT(Lz pEdge)
		{
			return GetEdgeInfo(pEdge).HasFaceList;
		}

		public void IP(Lz pEdge, NY pDpOriginalFace)
		{
			if (pDpOriginalFace == null)
			{
				GetEdgeInfo(pEdge).HasFaceList = false;
			}
			else
			{
				GetEdgeInfo(pEdge).HasFaceList = true;
			}
			GetEdgeInfo(pEdge).Data = pDpOriginalFace;
		}

		public NY TU(Lz pEdge)
		{
			if (!GetEdgeInfo(pEdge).HasFaceList)
			{
				return null;
			}
			return GetEdgeInfo(pEdge).Data as NY;
		}

		public void Tx(Lz pEdge)
		{
			// Counter starts at 0 in a new record and can drop below zero through Dj.
			GetEdgeInfo(pEdge).Counter += 1;
		}

		public void Dj(Lz pEdge)
		{
			GetEdgeInfo(pEdge).Counter -= 1;
		}

		public void Ik(Lz pEdge, int pCount)
		{
			GetEdgeInfo(pEdge).Counter = pCount;
		}

		public int DD(Lz pEdge)

		{
			return GetEdgeInfo(pEdge).Counter;
		}

		/// <summary>
		/// Returns the edge specific attribute structure.
		/// </summary>
		/// <param name="edge">An edge of the graph</param>
		/// <returns>The edge specific attribute structure</returns>
		private LMh.EdgeInfo GetEdgeInfo(Lz edge)
		{
			// Creates and stores a default record on first access, so callers never get null.
			LMh.EdgeInfo lEdgeInfo = (LMh.EdgeInfo) mEdgeInfos.N(edge);
			if (lEdgeInfo == null)
			{
				lEdgeInfo = CreateEdgeInfo();
				mEdgeInfos.N(edge, lEdgeInfo);
			}
			return lEdgeInfo;
		}


		/// <summary>
		/// Creates a new edge specific attribute structure.
		/// </summary>
		/// <returns>A new edge specific attribute structure</returns>
		private LMh.EdgeInfo CreateEdgeInfo()
		{
			return new LMh.EdgeInfo();
		}



		public NY DM(NF pFace)
		{
			return GetFaceInfo(pFace).OuterEdges;
		}

		public void IP(NF pFace, NY pList)
		{
			GetFaceInfo(pFace).OuterEdges = pList;
		}

		public void IP(NF pFace, Lz pEdge)
		{
			NY l = this.DM(pFace);
			l.Remove(pEdge);
		}

		public void C(NF pFace, Lz pPred, Lz pAdditionalEdge)
		{
			NY l = this.DM(pFace);
			// j and r insert the new edge at pPred's entry in two different placements; pPred must
			// already be in the list, because its entry is looked up first.
			l.j(pAdditionalEdge, l.fN(pPred));
		}

		public void X(NF pFace, Lz pPred, Lz pAdditionalEdge)
		{
			NY l = this.DM(pFace);
			l.r(pAdditionalEdge, l.fN(pPred));
		}

		public void kc(NF pFace, Lz pPred, Lz pDpAdditionalEdge)
		{
			NY l = this.DM(pFace);
			// The new edge is inserted at pPred's entry before pPred is removed, so it takes
			// pPred's place; removing first would lose the position.
			l.j(pDpAdditionalEdge, l.fN(pPred));
			l.Remove(pPred);
		}

		public NY Dn(NF pFace)
		{
			return GetFaceInfo(pFace).InnerEdges;
		}

		public void Ik(NF pFace, NY pList)
		{
			GetFaceInfo(pFace).InnerEdges = pList;
		}

		public void Ik(NF pFace, Lz pDpEdge)
		{
			NY l = Dn(pFace);
			l.Remove(pDpEdge);
		}

		public void J(NF pFace, Lz pPred, Lz pAdditionalEdge)
		{
			NY l = Dn(pFace);
			l.j(pAdditionalEdge, l.fN(pPred));
		}

		public void E(NF pFace, Lz pPred, Lz pAdditionalEdge)
		{
			NY l = Dn(pFace);
			l.r(pAdditionalEdge, l.fN(pPred));
		}

		public void K(NF pFace, Lz pPred, Lz pDpAdditionalEdge)
		{
			NY l = Dn(pFace);
			l.j(pDpAdditionalEdge, l.fN(pPred));
			l.Remove(pPred);
		}


		public void DS(NF pFace)
		{
			// Face state is 0 in a new record, 1 after DS and 2 after Dj; Dx, DD and Du test for
			// those values.
			GetFaceInfo(pFace).State = 1;
		}

		public bool Dx(NF pFace)
		{
			return GetFaceInfo(pFace).State == 1;
		}

		public bool DD(NF pFace)
		{
			return GetFaceInfo(pFace).State == 0;
		}

		public void Dj(NF pFace)
		{
			GetFaceInfo(pFace).State = 2;
		}

		public bool Du(NF pFace)
		{
			return GetFaceInfo(pFace).State == 2;
		}
		
		public int DQ(NF pFace)
		{
			return GetFaceInfo(pFace).State;
		}

		public void Ih(NF pFace, NY pDpAuxStack)
		{
			GetFaceInfo(pFace).AuxStack = pDpAuxStack;
		}
		
		public NY DY(NF pNode)
		{
			return GetFaceInfo(pNode).AuxStack;
		}

		private LMh.FaceInfo GetFaceInfo(NF pDpFace)
		{
			// A new face record starts with empty inner and outer lists and state 0, so list edits
			// work without any prior setup.
			LMh.FaceInfo lFaceInfo = (LMh.FaceInfo) mFaceInfos.N(pDpFace);
			if (lFaceInfo == null)
			{
				lFaceInfo = new LMh.FaceInfo();
				lFaceInfo.InnerEdges = new NY();
				lFaceInfo.OuterEdges = new NY();
				lFaceInfo.State = 0;
				lFaceInfo.AuxStack = null;
				mFaceInfos.N(pDpFace, lFaceInfo);
			}
			return lFaceInfo;
		}

		public void eX()
		{
			NM fIter = cac.xm();
			while (fIter.D)
			{
				DI(fIter.O);
				fIter.Ph();
			}
		}


		public void DI(NF pDpFace)
		{
			// Rebuilds both lists from the node's pp() edges. An edge goes to the inner list when
			// this node's tree node is the parent of the tree node of the edge's c end, and to the
			// outer list otherwise. For example, if c's tree node is a child, the edge is inner;
			// if it is a sibling, the edge is outer.
			NY externalList = this.DM(pDpFace);
			externalList.Clear();
			NY internalList = Dn(pDpFace);
			internalList.Clear();
			NL eIter = pDpFace.pp();
			while (eIter.D)
			{
				NF src = eIter.Y.c;
				LwB l1 = mCycles.a(src);
				LwB l2 = mCycles.a(pDpFace);
                if (l2 == l1.iv())
                {
                    internalList.E(eIter.Y);
                }
                else
                {
                    externalList.E(eIter.Y);
                }
                eIter.Ph();
            }
		}

		public void ee()
		{
			NM fIter = cac.xm();
			while (fIter.D)
			{
				Db(fIter.O);
				fIter.Ph();
			}
		}


		public void Db(NF node)
		{
			// Inner edges come before outer edges, and the YLp comparer sorts the node's edges by
			// their position in this combined list.
			NY lContainer = new NY();
			lContainer.h(Dn(node).w());
			lContainer.h(this.DM(node).w());

			NF face = node;


			face.xR(new LMh.YLp(lContainer));
		}



		public LMv[] Ik(LMv pDpFaceToBeDissolved, Lz pFaceRepresentant)
		{
			((LLF) p).A.Remove(pDpFaceToBeDissolved);
			LMv[] lFaces = new LMv[2];
			// Both kG walks share one visited array sized by cac.p. The second walk, which starts
			// from the representant's partner, therefore sees what the first walk marked.
			bool[] lweeped = new bool[cac.p];
            
			lFaces[0] = ((LLF) p).kG(pFaceRepresentant, mMirrorProvider, lweeped);
			lFaces[1] = ((LLF) p).kG(K(pFaceRepresentant), mMirrorProvider, lweeped);

			return lFaces;
		}

		public LMv[] kc(LMv pDpFaceToBeSplittedUp, Lz pFaceRepresentant, NF symmetricNode)
		{
			Lz representant = pFaceRepresentant;
			// Uses the partner edge when the representant's c end is the symmetric node, so the
			// lookup in that node's outer list finds the right entry.
			if (pFaceRepresentant.c == symmetricNode)
			{
				representant = K(pFaceRepresentant);
			}
			NY graph = this.DM(symmetricNode);
			LD node_entry = graph.fN(representant);
			// successor1 is the partner of the entry after the representant in the symmetric
			// node's outer list, and successor2 is the entry two positions further on.
			node_entry = graph.fu(node_entry);
			Lz successor1 = K((Lz) node_entry.m);
			node_entry = graph.fu(graph.fu(node_entry));
			Lz successor2 = (Lz) node_entry.m;

			Lz pendant_source = null;
			NL f1 = pDpFaceToBeSplittedUp.m();
			while (f1.D)
			{
				pendant_source = f1.Y;
				// Looks for the face edge whose e end is successor2's c end and whose c end is
				// successor1's e end.
				if (pendant_source.e == successor2.c && pendant_source.c == successor1.e)
				{
					break;
				}
				f1.Ph();
			}
			if (pendant_source == null)
			{
				PN.A<string, TextWriter>(Bz.a('ν', 941), "Error in splitFace!", 849, 876);
			}
			pendant_source = K(pendant_source);
			// The partner of that edge gives the face that takes both successors; the original
			// face is then dissolved into two new faces.
			LMv face = C(pendant_source);
			face.H(pendant_source, successor1, successor2);
			((LLF) p).MW(successor1, face);
			((LLF) p).MW(successor2, face);
			return this.Ik(pDpFaceToBeSplittedUp, pFaceRepresentant);
		}

		
		public void ew()
		{
			// ew, eP, ef and eg only write debug listings to text writers and change no state.
			NM faceIt = cac.xm();
			while (faceIt.D)
			{
				NF node = faceIt.O;
				PN.A<string, TextWriter>(Bz.a('ŭ', 381), cO.YYQ.O<object, object, object>("\nNode [", node, "]: ", 149, 'Þ'), 538, 551);
				NL ringIter = node.pp();
				while (ringIter.D)
				{
					Bz.a('\u001F', 15).WriteLine("\t" + ringIter.Y);
					ringIter.Ph();
				}
				faceIt.Ph();
			}
		}

		public void eP()
		{
			PN.A<string, TextWriter>(Bz.a('\u008C', 156), "\nEdgeorders: \n-----------", 983, 1002);
			NM faceIt = cac.xm();
			while (faceIt.D)
			{
				NF node = faceIt.O;
				PN.A<string, TextWriter>(Bz.a('4', 36), cO.YYQ.O<object, object, object>("\nNode [", node, "]: ", 673, '˪'), 137, 180);
				Bz.a('Ɲ', 397).WriteLine("Inner edges: ");
				this.WriteEdges(Dn(node));
				System.Console.Out.WriteLine("Outer edges: ");
				this.WriteEdges(this.DM(node));
				faceIt.Ph();
			}
		}

		public void ef()
		{
			NM faceIt = cac.xm();
			while (faceIt.D)
			{
				NF node = faceIt.O;
				PN.A<string, TextWriter>(Bz.a('ǩ', 505), cO.YYQ.O<object, object, object>("\nNode [", node, "]: ", 1022, 'ε'), 8, 53);
				PN.A<string, TextWriter>(Bz.a('ʅ', 661), "Outedges: ", 107, 86);
				NL edgeIt = node.pp();
				while (edgeIt.D)
				{
					Bz.a('ȁ', 529).WriteLine("\t" + edgeIt.Y + "\t" + MC(edgeIt.Y));
					edgeIt.Ph();
				}
				faceIt.Ph();
			}
		}



		private void WriteEdges(NY pList)
		{
			NL opIter = pList.w();
			while (opIter.D)
			{
				Bz.a('Ȳ', 546).WriteLine(cO.YYQ.O<object, object, object>(opIter.Y, "\t", MC(opIter.Y), 281, 'Œ'));
				opIter.Ph();
			}
		}

		public void eg()
		{
			PN.A<string, TextWriter>(Bz.a('˃', 723), "\nFaces: \n------", 44, 17);
			LMT iter = p.N();
			while (iter.D)
			{
				Bz.a('i', 121).WriteLine(iter.hd());
				iter.Ph();
			}
		}


		private sealed class EdgeMirrorProvider : LDw
		{
			private readonly LMh mOwner;

			public EdgeMirrorProvider(LMh pOwner)
			{
				mOwner = pOwner;
			}

			public Lz nO(Lz pEdge)
			{
				return mOwner.DI(pEdge);
			}

		}

		/// <summary>
		/// Contains attributes for the edges of the graph.
		/// </summary>
		private sealed class EdgeInfo : LLF.YCk 
		{
			/// <summary>
			/// Shared slot for a cycle list, an original face edge or a face list. Each setter
			/// updates only its own flag, so an older flag can stay true after Data has been
			/// replaced.
			/// </summary>
			internal object Data;
			internal Lz SucceedingFace;
			internal Lz TreeLeaf;
			internal LD CycleEntry;
			internal bool FirstMark;
			internal bool SecondMark;
			internal bool ThirdMark;
			internal bool FourthMark;
			internal bool FifthMark;
			internal bool HasList;
			internal bool HasOriginalFace;
			internal bool HasFaceList;
			internal int Counter;

			public EdgeInfo()
			{
			}
		}

		
		/// <summary> Contains attributes for the faces of the graph. 
		/// </summary>
		private sealed class FaceInfo
		{
			/// <summary>
			/// InnerEdges and OuterEdges are filled by DI(NF); AuxStack stays null until Ih(NF, NY)
			/// sets it.
			/// </summary>
			internal NY InnerEdges;
			internal NY OuterEdges;
			internal NY AuxStack;
			internal int State;

			public FaceInfo()
			{
			}
		}

		/// <summary>
		/// Orders edges by their index in the list given at construction; Db(NF) uses it to sort a
		/// node's edges.
		/// </summary>
		internal sealed class YLp : System.Collections.IComparer
		{
			private readonly NY mOrder;

			internal YLp(NY pOrder)
			{
				mOrder = pOrder;
			}

			public int Compare(object pFirst, object pSecond)
			{
				Lz lFirst = (Lz)pFirst;
				Lz lSecond = (Lz)pSecond;
				return Lj.u(mOrder.IndexOf(lFirst), mOrder.IndexOf(lSecond));
			}
		}
	}
}
