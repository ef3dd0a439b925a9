/*
 * Reroutes edges through the crossings that IYS reports, splitting each edge into segments at
 * crossing nodes. P(UBE) walks the edges; for an edge without BE it fetches the crossed edges
 * between its end nodes, and HandleCrossings sends each one, by its IYS type, to one case method.
 * Those methods share segment, reverseSegment, solution and currentEdge: CaseOne opens solution
 * and the first segment, and later cases cut the open segment at a node and start the next one
 * toward currentEdge.G. When removeCrossings is true, each returned segment feeds UpdateCrossings
 * so the finder's crossing sets follow the new edges.
 */
namespace A {
	using System;
	using zaldaNia.jalsaTro.Algorithms;
	
	/// <summary>
	/// Changes the route of edges.
	/// </summary>
	internal class NYS {
		/// <summary>
		/// Hauptlauf
		/// </summary>
		private GUS main;
		/// <summary>
		/// Graph
		/// </summary>
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		/// <summary>
		/// EdgeMap mit Dummy
		/// </summary>
		private GYS edgeMap;
		/// <summary>
		/// Crossingfinder
		/// </summary>
		private IYS crossingsFinder;
		/// <summary>
		/// Neues Kantensegment.
		/// </summary>
		private ABE segment;
		/// <summary>
		/// Gegenrichtung des Kantensegments.
		/// </summary>
		private ABE reverseSegment;
		/// <summary>
		/// Aktuelle Kante
		/// </summary>
		private ABE currentEdge;
		
		
		/// <summary>
		/// Aktuelle Loesung.
		/// </summary>
		private UBE solution;
		
		/// <summary>
		/// True, wenn gewaehlt wurde, dass die Kreuzungen beseitigt werden sollen.
		/// </summary>
		private bool removeCrossings = true;
		
		
		/// <summary>
		/// Konstruktor.
		/// </summary>
		public NYS(GUS main) {
			this.main = main;
			graph = main.T();
			edgeMap = main.R();
		}
		
		/// <summary>
		/// Delete the crossingFinder.
		/// </summary>
		public virtual void S() {
			if (crossingsFinder != null) {
				crossingsFinder.Z();
			}
		}
		
		/// <summary>
		/// P() and S(bool) read and write removeCrossings; the static helpers below set the field
		/// directly instead.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual bool P() {
			return removeCrossings;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void S(bool p_boolean) {
			removeCrossings = p_boolean;
		}
		
		/// <summary>
		/// Reroutes one edge with crossing removal off, so no UpdateCrossings call runs and P(UBE)
		/// disposes and clears the finder after each edge.
		/// </summary>
		public static void P(GUS p_hauptlauf, ABE p_kante) {
			NYS routingAlgorithm = new NYS(p_hauptlauf);
			
			//overwrite the user setting of wanting to get the best solution
			routingAlgorithm.removeCrossings = false;
			
			routingAlgorithm.P(new UBE(p_kante));
			
			//delete crossings finder
			routingAlgorithm.S();
		}
		
		/// <summary>
		/// Decides whether rerouting p_kante pays off by comparing the finder's S(p_kante, bends)
		/// value with the entry count of main.D for the edge; a value of 3.0 against 2 entries
		/// gives false, while 2.0 against 2 gives true.
		/// </summary>
		public static bool S(GUS p_hauptlauf, ABE p_kante) {
			UBE bends = new UBE();
			
			UBE crossings = p_hauptlauf.D(p_kante);
			
			NYS routingAlgorithm = new NYS(p_hauptlauf);
			
			//generate CrossingsFinder and compute crossings
			routingAlgorithm.crossingsFinder = new IYS(p_hauptlauf);
			
			//overwrite the user setting of wanting to get the best solution
			routingAlgorithm.removeCrossings = false;
			
			double abbruch = routingAlgorithm.crossingsFinder.S(p_kante, bends);
			
			//delete crossings finder
			routingAlgorithm.S();
			
			if (abbruch > crossings.Count) {
				return false;
			}
			
			return true;
		}
		
		
		
		
		/// <summary>
		/// Changes the route of edges.
		/// </summary>
		/// <param name="p_kanten">edges, whose route should be changed</param>
		public virtual void P(UBE p_kanten) {
			YBE it = p_kanten.DS();
			while (it.O) {
				
				// Created inside the loop because, with removeCrossings false, the finder is
				// disposed and cleared after every edge, so each edge gets a fresh one.
				if (crossingsFinder == null) {
					crossingsFinder = new IYS(main);
				}
				
				currentEdge = it.PE;
				
				// Edges with BE set are not traced through crossings; the edge and its pair are
				// added to the source node's list instead.
				if (!currentEdge.BE) {
					// Liste mit einfachen Schnittkanten
					UBE crossings = crossingsFinder.P(currentEdge.O, currentEdge.G);
					
					HandleCrossings(crossings);
				} else {
					AppendAtSource(currentEdge);
				}
				
				if (!removeCrossings) {
					// Schnittpunkt-Klasse jetzt nicht mehr notig
					crossingsFinder.Z();
					crossingsFinder = null;
				}
				
				it.G();
			}
			
		}
		/// <summary>
		/// Adds kante and the edge main.W returns for it to the source node's main.K list; with
		/// crossing removal on, the entry HS returns is given its crossing set by main.Z, and the
		/// finder is updated with kante.
		/// </summary>
		private void AppendAtSource(ABE kante) {
			
			// Startknoten.
			KSE oknoten = kante.O;
			
			ABE kante1 = main.W(kante);
			UBE kanten = main.K(oknoten);
			
			kanten.V(kante);
			kanten.V(kante1);
			if (removeCrossings) {
				ABE Dreieck = kanten.HS();
				ZSC schnitt = main.Z(Dreieck);
				UpdateCrossings(schnitt, kante);
			}
		}
		
		/// <summary>
		/// Handles the crossings of the current edge.
		/// </summary>
		private void HandleCrossings(UBE ecken) {
			// Holds the segment returned by the case method, which UpdateCrossings is then told
			// about.
			ABE edge = null;
			
			YBE it = ecken.DS();
			while (it.O) {
				
				ABE kante = it.PE;
				int type = crossingsFinder.T(kante);
				// Type codes map 0 to CaseOne, 1 to CaseTwo, 2 to SplitCrossing, 3 to CaseFour and
				// 4 to CaseThree; any other value throws.
				switch (type) {
					
					case 4: 
						edge = CaseThree(kante);
						break;
					
					case 0: 
						edge = CaseOne(kante);
						break;
					
					case 3: 
						edge = CaseFour(kante);
						break;
					
					case 1: 
						edge = CaseTwo(kante);
						break;
					
					case 2: 
						edge = SplitCrossing(kante);
						break;
					
					default: 
						throw new System.Exception("Bad routing edge type!");
					
				}
				
				// Type 0 is skipped because CaseOne returns null and UpdateCrossings reads G from
				// the edge it gets; the crossing set is taken at the crossed edge's source node.
				if (removeCrossings && type != 0) {
					ZSC schnitt = crossingsFinder.S(kante.O);
					UpdateCrossings(schnitt, edge);
				}
				
				it.G();
				
			}
			
		}
		
		/// <summary>
		/// Fall 1 einer einzelnen Kante.
		/// </summary>
		private ABE CaseOne(ABE kante) {
			// Opens the first segment over the full span from currentEdge.O to currentEdge.G;
			// later cases shorten it by moving its end with graph.HE.
			segment = graph.ZE(currentEdge.O, currentEdge.G);
			
			ABE bendA = FindEdge(currentEdge.O, kante.G);
			main.K(currentEdge.O, bendA, segment);
			
			// solution is created only here, so every other case appends to the list the last
			// CaseOne started; main.S records the segment's list item and main.L its owning
			// currentEdge.
			solution = new UBE();
			QEE item = solution.I(segment);
			main.S(segment, item);
			main.L(segment, currentEdge);
			return null;
		}
		
		/// <summary>
		/// Fall 2 einer einzelnen Kante.
		/// </summary>
		private ABE CaseTwo(ABE kante) {
			// Hooks the segment's opposite in at currentEdge.G next to the edge running from G to
			// the crossed edge's source, then registers solution as currentEdge's segment list;
			// the open segment is returned unchanged.
			reverseSegment = main.W(segment);
			ABE bendB = FindEdge(currentEdge.G, kante.O);
			main.K(currentEdge.G, bendB, reverseSegment);
			main.S(currentEdge, solution);
			
			return segment;
		}
		/// <summary>
		/// Fall 4 einer einzelnen Kante.
		/// </summary>
		private ABE CaseFour(ABE kante) {
			// Cuts the open segment at the crossing node knoten2 by moving its target there with
			// graph.HE, then attaches its opposite at knoten2 next to the edge FindSuccessor
			// finds.
			KSE knoten2 = crossingsFinder.R(kante);
			graph.HE(segment, segment.O, knoten2);
			
			reverseSegment = main.W(segment);
			
			ABE bend = null;
			bend = FindSuccessor(knoten2, reverseSegment);
			
			main.T(knoten2, bend, reverseSegment);
			// Neu einfuegen
			ABE fregments = segment;
			// fregments keeps the finished piece while segment is replaced by a new one from
			// knoten2 to currentEdge.G.
			segment = graph.ZE(knoten2, currentEdge.G);
			ABE bending = main.K(bend);
			// The partner from main.K must start at knoten2 to serve as the anchor there, so
			// otherwise main.Q's edge is used instead.
			if (bending.O != knoten2) {
				bending = main.Q(bending);
			}
			main.R(knoten2, bending, segment);
			// Links the finished piece to the new segment, which is then appended to solution like
			// the first one.
			main.S(fregments, segment);
			
			QEE item = solution.I(segment);
			main.S(segment, item);
			main.L(segment, currentEdge);
			
			return fregments;
		}
		/// <summary>
		/// Fall 3 einer einzelnen Kante.
		/// </summary>
		private ABE CaseThree(ABE kante) {
			// Same cut at knoten2 as CaseFour, but the anchor is the edge FindEdge finds and its
			// partner: the opposite goes next to the partner via main.R, the new segment next to
			// bend via main.T, and main.S links the new segment back to the finished piece.
			KSE knoten2 = crossingsFinder.R(kante);
			graph.HE(segment, segment.O, knoten2);
			
			reverseSegment = main.W(segment);
			
			ABE bend = FindEdge(knoten2, kante.G);
			ABE bending = main.K(bend);
			if (bending.O != knoten2) {
				bending = main.Q(bending);
			}
			main.R(knoten2, bending, reverseSegment);
			
			ABE fregments = segment;
			
			segment = graph.ZE(knoten2, currentEdge.G);
			
			main.T(knoten2, bend, segment);
			
			QEE item = solution.I(segment);
			main.S(segment, item);
			main.L(segment, currentEdge);
			
			main.S(segment, fregments);
			
			return fregments;
		}
		
		/// <summary>
		/// Handles a split crossing by inserting a new node into the crossed edge: kante1 from the
		/// finder and its partner kante2 are each replaced by two edges through newCreatedKnoten,
		/// and then the open segment is cut at that node.
		/// </summary>
		private ABE SplitCrossing(ABE kante) {
			
			ABE kante1 = crossingsFinder.L(kante);
			ABE kante2 = main.Q(kante1);
			
			ABE bendingLeftO = null;
			ABE bendingLeftG = null;
			ABE bendingRightO = null;
			ABE bendingRightG = null;
			
			KSE leftO = kante1.G;
			KSE rightG = kante1.O;
			KSE newCreatedKnoten = null;
			
			BOS leftSchnittO = edgeMap.S(leftO);
			BOS rightSchnittG = edgeMap.S(rightG);
			bool wasSorted = false;
			
			// If rightSchnittG is leftSchnittO.T(), nodes, positions and kante1/kante2 swap roles
			// and wasSorted records it. After the swap leftSchnittO equals rightSchnittG.T(), so
			// the next test fails and both adjacent orders end in the else branch.
			if (rightSchnittG == leftSchnittO.T()) {
				wasSorted = true;
				KSE swapKnoten = leftO;
				leftO = rightG;
				rightG = swapKnoten;
				BOS swap = leftSchnittO;
				leftSchnittO = rightSchnittG;
				rightSchnittG = swap;
				ABE swap2 = kante2;
				kante2 = kante1;
				kante1 = swap2;
			}
			
			// Non-adjacent positions: the new node's position is made from leftSchnittO's T()
			// neighbour and registered on it.
			if (leftSchnittO != rightSchnittG.T()) {
				newCreatedKnoten = graph.IE();
				main.F(newCreatedKnoten);
				
				BOS successor = (BOS) leftSchnittO.T();
				BOS inserted = edgeMap.S(successor, newCreatedKnoten);
				successor.S(inserted);
				
				// main.I picks which direction carries the segment bookkeeping; the four new edges
				// are two forward pieces through the new node plus their opposites from main.W.
				if (main.I(kante2)) {
					bendingRightG = graph.ZE(rightG, newCreatedKnoten);
					bendingLeftG = main.W(bendingRightG);
					bendingLeftO = graph.ZE(newCreatedKnoten, leftO);
					bendingRightO = main.W(bendingLeftO);
					
					// If the edge already belongs to an original, the two pieces take its place in
					// the original's segment list at its list item, and neighbours that pointed at
					// it through main.K are repointed to the matching piece; otherwise the edge
					// becomes an original itself with a new two-entry list.
					ABE original = main.J(kante1);
					if (original != null) {
						main.VE(original);
						UBE list = main.D(original);
						ABE previous = main.O(kante1);
						ABE next = main.U(kante1);
						
						QEE item = list.J(bendingRightG, main.G(kante1));
						main.S(bendingRightG, item);
						item = list.J(bendingLeftO, main.G(kante1));
						main.S(bendingLeftO, item);
						list.Remove(kante1);
						
						main.L(bendingRightG, original);
						main.L(bendingLeftO, original);
						
						if (previous != null && main.K(previous) == kante1) {
							main.S(previous, bendingLeftO);
						}
						if (next != null && main.K(next) == kante1) {
							main.S(next, bendingRightG);
						}
					} else {
						UBE list = new UBE();
						main.S(kante1, list);
						QEE item = list.I(bendingRightG);
						main.S(bendingRightG, item);
						item = list.I(bendingLeftO);
						main.S(bendingLeftO, item);
						main.L(bendingRightG, kante1);
						main.L(bendingLeftO, kante1);
						main.VE(kante1);
					}
				} else {
					bendingRightO = graph.ZE(leftO, newCreatedKnoten);
					bendingLeftO = main.W(bendingRightO);
					bendingLeftG = graph.ZE(newCreatedKnoten, rightG);
					bendingRightG = main.W(bendingLeftG);
					
					ABE original = main.J(kante2);
					if (original != null) {
						main.VE(original);
						UBE list = main.D(original);
						ABE previous = main.O(kante2);
						ABE next = main.U(kante2);
						
						QEE item = list.J(bendingRightO, main.G(kante2));
						main.S(bendingRightO, item);
						item = list.J(bendingLeftG, main.G(kante2));
						main.S(bendingLeftG, item);
						list.Remove(kante2);
						
						main.L(bendingRightO, original);
						main.L(bendingLeftG, original);
						
						if (previous != null && main.K(previous) == kante2) {
							main.S(previous, bendingLeftG);
						}
						if (next != null && main.K(next) == kante2) {
							main.S(next, bendingRightO);
						}
					} else {
						UBE list = new UBE();
						main.S(kante2, list);
						QEE item = list.I(bendingRightO);
						main.S(bendingRightO, item);
						item = list.I(bendingLeftG);
						main.S(bendingLeftG, item);
						main.L(bendingRightO, kante2);
						main.L(bendingLeftG, kante2);
						main.VE(kante2);
					}
				}
				
				// Attaches the new edges at both end nodes in place of the old ones and in the new
				// node's list, then removes both old directions.
				main.S(leftO, kante2, bendingRightO);
				main.K(newCreatedKnoten).M(bendingLeftO);
				main.S(rightG, kante1, bendingRightG);
				main.K(newCreatedKnoten).M(bendingLeftG);
				RemoveEdge(kante2);
				RemoveEdge(kante1);
			} else {
				// Adjacent positions: the new node's position is made from leftSchnittO directly.
				newCreatedKnoten = graph.IE();
				main.F(newCreatedKnoten);
				
				BOS inserted = edgeMap.S(leftSchnittO, newCreatedKnoten);
				leftSchnittO.S(inserted);
				
				// This branch expects main.J to return an original, as its segment list is used
				// without a check.
				if (main.I(kante2)) {
					ABE next = main.U(kante1);
					ABE partner = main.K(kante1);
					ABE original = main.J(kante1);
					UBE list = main.D(original);
					main.VE(original);
					
					bendingLeftO = graph.ZE(newCreatedKnoten, leftO);
					bendingRightO = main.W(bendingLeftO);
					bendingRightG = graph.ZE(rightG, newCreatedKnoten);
					bendingLeftG = main.W(bendingRightG);
					
					main.L(bendingLeftO, original);
					main.L(bendingRightG, original);
					
					QEE item = list.J(bendingRightG, main.G(kante1));
					main.S(bendingRightG, item);
					item = list.J(bendingLeftO, main.G(kante1));
					main.S(bendingLeftO, item);
					list.Remove(kante1);
					
					// The new piece takes over the old edge's main.K partner, and a next or
					// previous edge that has a partner is repointed to the other new piece.
					main.S(bendingLeftO, partner);
					
					if (next != null && main.K(next) != null) {
						main.S(next, bendingRightG);
					}
				} else {
					ABE previous = main.O(kante2);
					ABE partner = main.K(kante2);
					ABE original = main.J(kante2);
					UBE list = main.D(original);
					main.VE(original);
					
					bendingRightO = graph.ZE(leftO, newCreatedKnoten);
					bendingLeftO = main.W(bendingRightO);
					bendingLeftG = graph.ZE(newCreatedKnoten, rightG);
					bendingRightG = main.W(bendingLeftG);
					
					main.L(bendingRightO, original);
					main.L(bendingLeftG, original);
					
					QEE item = list.J(bendingRightO, main.G(kante2));
					main.S(bendingRightO, item);
					item = list.J(bendingLeftG, main.G(kante2));
					main.S(bendingLeftG, item);
					list.Remove(kante2);
					
					main.S(bendingRightO, partner);
					
					if (previous != null && main.K(previous) != null) {
						main.S(previous, bendingLeftG);
					}
				}
				
				main.L(leftO, kante2, bendingRightO);
				main.K(newCreatedKnoten).M(bendingLeftO);
				main.S(rightG, kante1, bendingRightG);
				main.K(newCreatedKnoten).M(bendingLeftG);
				RemoveEdge(kante2);
				RemoveEdge(kante1);
			}
			
			// Cuts currentEdge's open segment at the new node and starts a fresh segment from
			// there to currentEdge.G; wasSorted picks whether bendingLeftO or bendingLeftG anchors
			// each, matching the swap above.
			main.VE(currentEdge);
			graph.HE(segment, segment.O, newCreatedKnoten);
			
			ABE result = segment;
			ABE reverse = main.W(result);
			if (!wasSorted) {
				main.R(newCreatedKnoten, bendingLeftG, reverse);
			} else {
				main.R(newCreatedKnoten, bendingLeftO, reverse);
			}
			
			segment = graph.ZE(newCreatedKnoten, currentEdge.G);
			if (!wasSorted) {
				main.R(newCreatedKnoten, bendingLeftO, segment);
			} else {
				main.R(newCreatedKnoten, bendingLeftG, segment);
			}
			
			main.L(segment, currentEdge);
			QEE solutionItem = solution.I(segment);
			main.S(segment, solutionItem);
			
			// The finished piece is returned so HandleCrossings can update the crossings around
			// it.
			return result;
		}
		/// <summary>
		/// Get successor iterator that contains source node.
		/// </summary>
		/// <param name="p_node">source node that is end node of searching iterator</param>
		/// <param name="edge">searching iterator to start searching for node</param>
		/// <returns>iterator that contains source node from given begin node</returns>
		private ABE FindSuccessor(KSE p_node, ABE edge) {
			// Walks main.P from edge until an edge starting at p_node; the starting edge itself is
			// never tested.
			ABE erg = main.P(edge);
			while (erg.O != p_node) {
				erg = main.P(erg);
			}
			return erg;
		}
		
		
		/// <summary>
		/// Scans the crossing set of p_knotenB for the first edge whose source is p_knotenA;
		/// returns null if none matches.
		/// </summary>
		private ABE FindEdge(KSE p_knotenA, KSE p_knotenB) {
			ABE erg = null;
			ZSC schnitt = crossingsFinder.S(p_knotenB);
			YBE it = schnitt.S();
			while (it.O) {
				
				if (it.PE.O == p_knotenA) {
					erg = it.PE;
					break;
				}
				it.G();
				
			}
			
			return erg;
		}
		/// <summary>
		/// Aktualisiert die Schnittliste.
		/// </summary>
		/// <param name="schnitt">Schnittliste</param>
		/// <param name="kante">Kante</param>
		private void UpdateCrossings(ZSC schnitt, ABE kante) {
			ZSC[] schnitten;
			// The edge's target picks the variant: when main.V holds for it, the target is also
			// passed to main.S, and the resulting sets go to the finder with the old set.
			KSE other = kante.G;
			if (main.V(other)) {
				schnitten = main.S(schnitt, kante, other);
			} else {
				schnitten = main.S(schnitt, kante);
			}
			crossingsFinder.S(schnitt, schnitten);
		}
		
		private void RemoveEdge(ABE bend) {
			// main.V decides whether the edge is removed with graph.ME or with graph.YE.
			if (main.V(bend)) {
				graph.ME(bend);
			} else {
				graph.YE(bend);
			}
		}
	}
}
