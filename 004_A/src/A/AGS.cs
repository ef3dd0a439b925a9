/*
 * Keeps a face structure over a graph while edges are split into chains of segments through added
 * nodes and later joined back. Each node carries a type code (0, 1 or 2) in a VGS record that is
 * made the first time the node is read or written. Each edge carries an FGS flag marking the edges
 * that were present at construction. edgeToSegments, segmentToEdge and replacedEdges record, for
 * each split flagged edge, its current chain of segments and the flagged edge each segment came
 * from. The face methods rebuild the face lists kept in base.P, pass each change to the registered
 * EUS listeners, and V undoes every recorded split at the end.
 */
using System;
namespace A{
internal class AGS : EYS {
      /// <summary>
      /// Named codes for the type stored in VGS. The type methods below use the matching literals
      /// 0, 1 and 2.
      /// </summary>
      private const int NodeTypeNormal = 0;
      private const int NodeTypeConnectedDummy = 1;
      private const int NodeTypeDummy = 2;
      /// <summary>
      /// Maps a split flagged edge to its chain of segments. It also maps each segment of that
      /// chain to the same UBE object, so the chain can be reached from either end of the relation.
      /// </summary>
      private XBE edgeToSegments;
      /// <summary>
      /// Maps each segment to the flagged edge whose chain it belongs to. This is what R(ABE)
      /// reads.
      /// </summary>
      private XBE segmentToEdge;
      /// <summary>
      /// The flagged edges whose chains are currently recorded in edgeToSegments. An edge stays
      /// listed until it is restored (count 1 in HSC.S mode), reinserted by a face method, removed
      /// by S(UBE), or cleared by V or LE.
      /// </summary>
      private UBE replacedEdges;
      /// <summary>
      /// Per-node VGS records, filled lazily by Q.
      /// </summary>
      private IEE nodeInfo;
      /// <summary>
      /// EUS objects notified by the four protected notification methods, in the order they were
      /// registered.
      /// </summary>
      private IES listeners;
      
      
      /// <summary>
      /// Every edge returned by graph.ZS() at this point is flagged as original. Edges made later
      /// keep FGS's default of false unless V(ABE) is called on them.
      /// </summary>
      public AGS(zaldaNia.jalsaTro.Algorithms.Graph graph)
                  : base(graph) {
            nodeInfo = graph.XS();
            edgeToSegments = graph.BC();
            segmentToEdge = graph.BC();
            listeners = new IES();
            replacedEdges = new UBE();
            YBE edges = graph.ZS();
            while (edges.O){
                  T(edges.PE).P(true);
                  edges.G();
                  }
            
            }
            
      /// <summary>
      /// After the base step, both edge maps and the node map are handed to azc and replacedEdges
      /// is emptied, so no edge stays listed as replaced once its chain entries are released.
      /// </summary>
      public override void  LE() {
            base.LE();
            azc.SC(edgeToSegments);
            azc.SC(segmentToEdge);
            azc.EC(nodeInfo);
            replacedEdges.Clear();
            }
            
      /// <summary>
      /// Goes through Q, so writing the type of a node never seen before first creates its record.
      /// </summary>
      public virtual void  S(KSE node,int type) {
            Q(node).S(type);
            }
            
      /// <summary>
      /// A node with no record yet reads as 0, because a fresh VGS holds the int default. L is
      /// therefore true for it.
      /// </summary>
      public virtual int T(KSE node) {
            return Q(node).S();
            }
            
      public virtual bool I(KSE node) {
            return T(node) == 1;
            }
            
      /// <summary>
      /// Within this class, only the face split promotes a type-2 endpoint to type 1, through this
      /// method.
      /// </summary>
      public virtual void  V(KSE node) {
            S(node,1);
            }
            
      public virtual void  Z(KSE node) {
            S(node,2);
            }
            
      public virtual bool K(KSE node) {
            return T(node) == 2;
            }
            
      public virtual bool L(KSE node) {
            return T(node) == 0;
            }
            
      public virtual void  F(KSE node) {
            S(node,0);
            }
            
      /// <summary>
      /// Scans all nodes from azc.IS() and counts those of type 1. It returns 0 when there are
      /// none.
      /// </summary>
      public virtual int K() {
            int count = 0;
            REE nodes = azc.IS();
            while (nodes.O){
                  if (I(nodes.RE)) {
                        count += 1;
                        }
                   nodes.G();
                  }
            return count;
            }
            
      /// <summary>
      /// Both boundary edges are left for the four-argument overload to find in the face.
      /// </summary>
      public virtual ZSC[] S(ZSC face,ABE edge) {
            ZSC[] faces = S(face,edge,null,null);
            return faces;
            }
            
      /// <summary>
      /// Splits face into two faces along edge, which must run between two nodes of that face's
      /// boundary. sourceEdge is the boundary edge just before the split at one end and targetEdge
      /// the one at the other end. Either can be passed as null to have it searched for.
      /// </summary>
      public virtual ZSC[] S(ZSC face,ABE edge,ABE sourceEdge,ABE targetEdge) {
            // A supplied boundary edge must already belong to face. Otherwise the face lists would
            // be rebuilt from the wrong cycle.
            if (sourceEdge != null && G(sourceEdge) != face) {
                  throw new Exception("Fatal Error in edge to face assignment!");
                  }

            if (targetEdge != null && G(targetEdge) != face) {
                  throw new Exception("Fatal Error in edge to face assignment!");
                  }

            // A type-2 endpoint that gains this edge becomes type 1. K then no longer reports it,
            // so V adds no bend point for it.
            if (K(edge.O)) {
                  V(edge.O);
                  }

            if (K(edge.G)) {
                  V(edge.G);
                  }

            // The old face leaves base.P before the rebuild. Only the two new faces are added
            // back.
            base.P.Remove(face);
            YBE cursor = face.S();
            // Without a given sourceEdge, the first boundary edge whose G is edge.O is taken.
            if (sourceEdge == null) {
                  while (cursor.O && cursor.PE.G != edge.O) {
                        cursor.LE();
                        }
                  sourceEdge = cursor.PE;
                  }

            // The search for targetEdge resumes from where the sourceEdge search stopped. The
            // target is therefore the first boundary edge ending at edge.G that follows the source
            // edge.
            if (targetEdge == null) {
                  while (cursor.O && cursor.PE.G != edge.G) {
                        cursor.LE();
                        }
                  targetEdge = cursor.PE;
                  }

            ABE reverse = D(edge);
            ZSC[] faces = new ZSC[2];
            ZSC firstFace = new ZSC();
            ZSC secondFace = new ZSC();
            ABE firstEdge;
            ABE secondEdge;
            // If the boundary edge before the cut already ends at edge.G, the roles of edge and
            // its reverse are swapped. This way each new face is closed by the direction that
            // continues its cycle.
            if (sourceEdge.G == edge.G) {
                  firstEdge = edge;
                  secondEdge = reverse;
                  }
            else {
                  firstEdge = reverse;
                  secondEdge = edge;
                  }

            T(firstEdge).S(firstFace);
            T(secondEdge).S(secondFace);
            // The cursor is reset and walked to just past sourceEdge. Edges up to targetEdge form
            // firstFace, and the rest, going round to sourceEdge, form secondFace. Example: a
            // cycle a,b,c,d,e with sourceEdge b and targetEdge d gives firstFace c,d,firstEdge and
            // secondFace e,a,b,secondEdge.
            cursor.BE();
            while (cursor.O && cursor.PE != sourceEdge) {
                  cursor.LE();
                  }
            cursor.LE();

            while (cursor.O && cursor.PE != targetEdge) {
                  T(cursor.PE).S(firstFace);
                  firstFace.S(cursor.PE);
                  cursor.LE();
                  }

            T(targetEdge).S(firstFace);
            firstFace.S(targetEdge);
            firstFace.S(firstEdge);
            base.P.M(firstFace);
            faces[0] = firstFace;
            cursor.LE();

            while (cursor.O && cursor.PE != sourceEdge) {
                  T(cursor.PE).S(secondFace);
                  secondFace.S(cursor.PE);
                  cursor.LE();
                  }

            T(sourceEdge).S(secondFace);
            secondFace.S(sourceEdge);
            secondFace.S(secondEdge);
            base.P.M(secondFace);
            faces[1] = secondFace;

            // When the split face is the one W returns, T receives whichever part has more edges.
            if (W() == face) {
                  T(LargerFace(firstFace,secondFace));
                  }

            // firstEdge is placed using U of targetEdge and secondEdge using U of sourceEdge.
            // These are the same boundary edges that close firstFace and secondFace.
            azc.HE(firstEdge,U(targetEdge),null,EEE.P,EEE.S);
            azc.HE(secondEdge,U(sourceEdge),null,EEE.P,EEE.S);

            ZSC[] removed = new ZSC[1];
            removed[0] = face;
            ZSC[] added = new ZSC[2];
            added[0] = firstFace;
            added[1] = secondFace;

            // Inserting a flagged edge ends any chain recorded for it, so it is dropped from
            // replacedEdges when listed.
            if (T(edge).K()) {
                  QEE cell = replacedEdges.OE(edge);
                  if (cell != null) {
                        replacedEdges.ME(cell);
                        }
                  }

            // Listeners get one removed face and two added faces.
            S(edge,removed,added);
            return faces;
            }
            
      /// <summary>
      /// Compares edge counts; on a tie the second face is returned. Example: 3 against 3 gives
      /// second, 4 against 3 gives first.
      /// </summary>
      private static ZSC LargerFace(ZSC first,ZSC second) {
            ZSC larger = first.S().CE <= second.S().CE?second:first;
            return larger;
            }
            
      /// <summary>
      /// Gives edge a face of its own for its reverse, then either extends previous's face with
      /// edge or opens a new face holding only edge.
      /// </summary>
      public virtual void  P(ABE previous,ABE edge) {
            // With no previous edge and edge.O.KE above 2, a neighbour is chosen from edge.O.JE()
            // other than edge. The first one found is taken, but any whose face has exactly one
            // edge replaces it, and the last such one wins. The method then reruns with that
            // neighbour.
            if (previous == null && edge.O.KE > 2) {
                  ABE neighbor = null;
                  YBE cursor = edge.O.JE();
                  while (cursor.O) {
                        ABE current = cursor.PE;
                        if (current != edge) {
                              if (neighbor == null) {
                                    neighbor = current;
                                    }

                              if (G(current).S().CE == 1) {
                                    neighbor = current;
                                    }
                              }

                        cursor.G();
                        }

                  P(neighbor,edge);
                  return;
                  }

            // The reverse direction always starts a new one-edge face here, and that face is
            // listed among the added faces below.
            ZSC reverseFace = new ZSC();
            ABE reverse = D(edge);
            reverseFace.S(reverse);
            base.P.M(reverseFace);
            T(reverse).S(reverseFace);
            // Here face appears both as removed and as added, since it is extended in place rather
            // than replaced.
            if (previous != null) {
                  ZSC face = G(previous);
                  face.S(previous,edge,previous);
                  T(edge).S(face);
                  ZSC[] removed = new ZSC[1];
                  removed[0] = face;
                  ZSC[] added = new ZSC[2];
                  added[0] = reverseFace;
                  added[1] = face;
                  S(edge,removed,added);
                  }
            else {
                  // Without a previous edge, edge and its reverse each get a one-edge face, and no
                  // face is reported as removed.
                  ZSC face = new ZSC();
                  base.P.M(face);
                  T(edge).S(face);
                  face.S(edge);
                  ZSC[] removed = new ZSC[0];
                  ZSC[] added = new ZSC[2];
                  added[0] = reverseFace;
                  added[1] = face;
                  S(edge,removed,added);
                  }
            }
            
      /// <summary>
      /// Builds one face from edge, its reverse and the faces met at each endpoint. The new face
      /// starts with reverse, runs round the source side, continues with edge, runs round the
      /// target side, and closes back at reverse. The faces it absorbs are removed from base.P.
      /// </summary>
      public virtual ZSC S(ABE edge,ABE sourceEdge,ABE targetEdge) {
            ZSC face = new ZSC();
            ZSC sourceFace = null;
            ZSC targetFace = null;
            KSE source = edge.O;
            KSE target = edge.G;
            ABE reverse = D(edge);


            // With sourceEdge given, sourceFace's edges are taken from just after sourceEdge,
            // going round, and ending with sourceEdge itself.
            if (sourceEdge != null) {
                  face.S(reverse);
                  T(reverse).S(face);
                  sourceFace = G(sourceEdge);
                  base.P.Remove(sourceFace);
                  YBE cursor = sourceFace.S();
                  while (cursor.O && cursor.PE != sourceEdge) {
                        cursor.LE();
                        }
                  cursor.LE();

                  while (cursor.O && cursor.PE != sourceEdge) {
                        ABE current = cursor.PE;
                        face.S(current);
                        T(current).S(face);
                        cursor.LE();
                        }

                  face.S(sourceEdge);
                  T(sourceEdge).S(face);
                  face.S(edge);
                  T(edge).S(face);
                  if (W() == sourceFace) {
                        T(face);
                        }
                  }
            else if (source.KE == 2) {
                  face.S(reverse);
                  T(reverse).S(face);
                  face.S(edge);
                  T(edge).S(face);
                  }
            else {
                  // Otherwise source.AE anchors the source side and its whole face cycle is copied
                  // from there. If that anchor is edge itself, there is no other face to join, and
                  // the method throws.
                  face.S(reverse);
                  T(reverse).S(face);
                  ABE first = source.AE;
                  if (first == edge) {
                        throw new Exception("Bridge Face failed !");
                        }

                  sourceFace = G(first);
                  base.P.Remove(sourceFace);
                  YBE cursor = sourceFace.S();
                  while (cursor.O && cursor.PE != first) {
                        cursor.LE();
                        }

                  ABE start = cursor.PE;
                  face.S(start);
                  T(start).S(face);
                  cursor.LE();
                  while (cursor.O && cursor.PE != start) {
                        ABE current = cursor.PE;
                        face.S(current);
                        T(current).S(face);
                        cursor.LE();
                        }

                  face.S(edge);
                  T(edge).S(face);
                  if (W() == sourceFace) {
                        T(face);
                        }
                  }

            // The target side mirrors the source side, starting after targetEdge and ending with
            // it.
            if (targetEdge != null) {
                  targetFace = G(targetEdge);
                  base.P.Remove(targetFace);
                  YBE cursor = targetFace.S();
                  while (cursor.O && cursor.PE != targetEdge) {
                        cursor.LE();
                        }
                  cursor.LE();

                  while (cursor.O && cursor.PE != targetEdge) {
                        ABE current = cursor.PE;
                        face.S(current);
                        T(current).S(face);
                        cursor.LE();
                        }

                  face.S(targetEdge);
                  T(targetEdge).S(face);
                  }
            else if (target.KE != 2) {
                  ABE first = target.AE;
                  // The anchor must not be reverse, or the copied cycle would hold the new edge's
                  // own direction.
                  if (first == reverse) {
                        throw new Exception("Error in bridge Face !");
                        }

                  targetFace = G(first);
                  base.P.Remove(targetFace);
                  YBE cursor = targetFace.S();
                  while (cursor.O && cursor.PE != first) {
                        cursor.LE();
                        }

                  ABE start = cursor.PE;
                  face.S(start);
                  T(start).S(face);
                  cursor.LE();
                  while (cursor.O && cursor.PE != start) {
                        ABE current = cursor.PE;
                        face.S(current);
                        T(current).S(face);
                        cursor.LE();
                        }

                  if (W() == targetFace) {
                        T(face);
                        }
                  }

            // Only the merged face is added. The removed source and target faces are gone from
            // base.P by now.
            base.P.M(face);
            if (W() == targetFace) {
                  T(face);
                  }

            // HE is only called for the endpoints whose boundary edge was supplied.
            if (sourceEdge != null)
                  azc.HE(edge,U(sourceEdge),null,EEE.P,EEE.S);

            if (targetEdge != null)
                  azc.HE(U(edge),U(targetEdge),null,EEE.P,EEE.S);

            ZSC[] added = new ZSC[1];
            added[0] = face;
            // Removed faces are listed in the order source, then target. An endpoint with no face
            // read contributes nothing, so removed can hold 0, 1 or 2 faces.
            IES removedFaces = new IES(2);
            if (sourceFace != null) {
                  removedFaces.M(sourceFace);
                  }

            if (targetFace != null) {
                  removedFaces.M(targetFace);
                  }

            ZSC[] removed = new ZSC[removedFaces.get_Count()];
            removedFaces.GE(removed);

            if (T(edge).K()) {
                  QEE cell = replacedEdges.OE(edge);
                  if (cell != null) {
                        replacedEdges.ME(cell);
                        }
                  }

            S(edge,removed,added);
            return face;
            }
            
      /// <summary>
      /// Builds the face with both endpoints' boundary edges left for the method to find.
      /// </summary>
      public virtual ZSC K(ABE edge) {
            ZSC face = S(edge,(ABE)null,(ABE)null);
            return face;
            }

      /// <summary>
      /// Deletes edge and its reverse from the face structure. If both lie on one face, that face
      /// splits into the parts between them. If they lie on two faces, those faces are merged.
      /// Listeners get the change through CE.
      /// </summary>
      public virtual void F(ABE edge) {
            
            ABE reverse = U(edge);
            ZSC[] added;
            ZSC[] removed;
            
            // This is the same-face case.
            if (G(edge) == G(reverse)) {
                ZSC face = G(edge);
                ZSC firstFace = new ZSC();
                ZSC secondFace = new ZSC();
                
                removed = new ZSC[1];
                added = new ZSC[2];
                added[0] = firstFace;
                added[1] = secondFace;
                removed[0] = face;
                base.P.Remove(face);
                YBE cursor = face.S();

                // These walks have no end guard. They depend on edge and reverse both appearing in
                // face's list.
                while (cursor.PE != edge) {
                      cursor.LE();
                      }
                cursor.LE();

                while (cursor.PE != reverse) {
                      firstFace.S(cursor.PE);
                      T(cursor.PE).S(firstFace);
                      cursor.LE();
                      }
                cursor.LE();

                while (cursor.PE != edge) {
                      secondFace.S(cursor.PE);
                      T(cursor.PE).S(secondFace);
                      cursor.LE();
                      }

                // A part with no edges is not added to base.P, but it stays in the added array
                // given to listeners. When face was W's and both parts are non-empty, T is called
                // for firstFace and then for secondFace.
                if (firstFace.S().CE > 0) {
                      if (face == W()) {
                            T(firstFace);
                            }

                      base.P.M(firstFace);
                      }

                if (secondFace.S().CE > 0) {
                      if (face == W()) {
                            T(secondFace);
                            }

                      base.P.M(secondFace);
                      }

                // If the face held only edge and reverse, both parts are empty. T then gets
                // J().FE() instead.
                if (firstFace.S().CE == 0 && secondFace.S().CE == 0) {
                      T(J().FE());
                      }

                HideEdge(edge);
                HideEdge(reverse);
                }
            else {
                  // The two faces are merged. sourceFace is copied in order, and at edge the edges
                  // of targetFace after reverse are spliced in, going round back to reverse.
                  // Example: source a,edge,b and target c,reverse,d,e give merged a,d,e,c,b.
                  ZSC sourceFace = G(edge);
                  ZSC targetFace = G(reverse);
                  ZSC merged = new ZSC();
                  removed = new ZSC[2];
                  added = new ZSC[1];
                  removed[0] = sourceFace;
                  removed[1] = targetFace;
                  added[0] = merged;
                  YBE sourceCursor = sourceFace.S();
                  YBE targetCursor = targetFace.S();
                  base.P.Remove(sourceFace);
                  base.P.Remove(targetFace);
                  while (sourceCursor.O) {
                        ABE current = sourceCursor.PE;
                        if (current == edge) {
                              while (targetCursor.PE != reverse) {
                                    targetCursor.LE();
                                    }
                              targetCursor.LE();

                              while (targetCursor.PE != reverse) {
                                    merged.S(targetCursor.PE);
                                    T(targetCursor.PE).S(merged);
                                    targetCursor.LE();
                                    }
                              }
                        else {
                              merged.S(current);
                              T(current).S(merged);
                              }

                        sourceCursor.G();
                        }


                  HideEdge(edge);
                  HideEdge(reverse);
                  base.P.M(merged);
                  if (sourceFace == W() || targetFace == W()) {
                        T(merged);
                        }
                  }

            P(edge,removed,added);
            }
            
      /// <summary>
      /// Adds edge and its reverse to face as a pair. If edge ends at node, edge comes first;
      /// otherwise reverse comes first. Both directions get face as their face.
      /// </summary>
      public virtual void  S(ABE edge,KSE node,ZSC face) {
            ABE reverse = D(edge);
            if (!edge.G.Equals(node))  face.S(reverse,edge);
            else face.S(edge,reverse);

            T(edge).S(face);
            T(reverse).S(face);
            }
            
      /// <summary>
      /// Replaces edge with a new type-2 node and four segments: source to crossing and crossing to
      /// target along edge, target to crossing and crossing to source along reverse. Each segment
      /// takes over the face of the direction it follows.
      /// </summary>
      public virtual KSE I(ABE edge) {
            ABE reverse = U(edge);
            KSE source = edge.O;
            KSE target = edge.G;
            KSE crossing = azc.IE();
            Z(crossing);
            // Segments along edge get L(false) and those along reverse get L(true).
            ABE firstSegment = azc.ZE(source,edge,crossing,null,EEE.S,EEE.P);
            T(firstSegment).L(false);
            ABE secondSegment = azc.ZE(crossing,null,target,edge,EEE.P,EEE.S);
            T(secondSegment).L(false);
            ABE firstReverse = azc.ZE(target,reverse,crossing,null,EEE.S,EEE.P);
            T(firstReverse).L(true);
            ABE secondReverse = azc.ZE(crossing,null,source,reverse,EEE.P,EEE.S);
            T(secondReverse).L(true);
            UBE segments = new UBE();
            segments.M(firstSegment);
            segments.M(secondSegment);
            // Only the two segments along edge are recorded as edge's chain.
            S(edge,segments,HSC.P);
            ZSC face = G(edge);
            ZSC reverseFace = G(reverse);
            T(firstSegment).S(face);
            T(secondSegment).S(face);
            T(firstReverse).S(reverseFace);
            T(secondReverse).S(reverseFace);
            face.S(edge,firstSegment,secondSegment);
            reverseFace.S(reverse,firstReverse,secondReverse);
            // Each pairing joins two segments running opposite ways over the same stretch, for
            // example source to crossing with crossing to source.
            L(firstSegment,secondReverse);
            L(secondSegment,firstReverse);
            // Listeners get the chain along edge. Edge and reverse are hidden only after the face
            // lists have been updated.
            S(edge,segments.YS());
            HideEdge(edge);
            HideEdge(reverse);
            return crossing;
            }
            
      /// <summary>
      /// Subdivides edge into count+1 segments through count new type-2 nodes, and returns the
      /// segments along edge. count must be at least 1: with 0, dummies[0] throws
      /// IndexOutOfRangeException.
      /// </summary>
      public virtual UBE S(ABE edge,int count) {
            ABE reverse = U(edge);
            KSE source = edge.O;
            KSE target = edge.G;
            ZSC face = G(edge);
            ZSC reverseFace = G(reverse);
            KSE[] dummies = new KSE[count];
            // nodes holds source, the new nodes, then target. For count 2 it is
            // source,d0,d1,target, which gives forward segments source-d0, d0-d1, d1-target and
            // backward ones d0-source, d1-d0, target-d1.
            KSE[] nodes = new KSE[count + 2];
            bool reversed = W(edge);
            nodes[0] = source;
            nodes[count + 1] = target;

            for (int i = 0; i < count; ++i) {
                  dummies[i] = azc.IE();
                  nodes[i + 1] = dummies[i];
                  Z(dummies[i]);
                  }

            UBE segments = new UBE();
            UBE reverseSegments = new UBE();
            ABE first = azc.ZE(source,edge,dummies[0],null,EEE.S,EEE.P);
            segments.I(first);
            ABE firstReverse = azc.ZE(dummies[0],null,source,reverse,EEE.P,EEE.S);
            reverseSegments.V(firstReverse);
            L(first,firstReverse);
            
            for (int i = 1; i < count; ++i) {
                  ABE segment = azc.ZE(nodes[i],nodes[i + 1]);
                  ABE reverseSegment = azc.ZE(nodes[i + 1],nodes[i]);
                  segments.I(segment);
                  reverseSegments.V(reverseSegment);
                  L(segment,reverseSegment);
                  }

            ABE last = azc.ZE(dummies[count - 1],null,target,edge,EEE.P,EEE.S);
            segments.I(last);
            ABE lastReverse = azc.ZE(target,reverse,dummies[count - 1],null,EEE.S,EEE.P);
            reverseSegments.V(lastReverse);
            L(last,lastReverse);

            // The chain is recorded under edge, or under reverse with the backward segments when
            // W(edge) holds. Listeners always get edge and the forward segments.
            if (!reversed) 
                  S(edge,segments,HSC.P);
            else
                  S(reverse,reverseSegments,HSC.P);

            S(edge,segments.YS());
            HideEdge(edge);
            HideEdge(reverse);
            
            // The L flag of the forward segments equals reversed, and that of the backward ones is
            // its negation. Each group takes the face of its own direction.
            for (YBE cursor = segments.DS(); cursor.O; cursor.G()) {
                  ABE segment = cursor.PE;
                  T(segment).S(face);
                  T(segment).L(reversed);
                  }

            
            for (YBE cursor = reverseSegments.DS(); cursor.O; cursor.G()) {
                  ABE segment = cursor.PE;
                  T(segment).S(reverseFace);
                  T(segment).L(!reversed);
                  }

            face.S(edge,segments);
            reverseFace.S(reverse,reverseSegments);
            return segments;
            }
            
      /// <summary>
      /// Removes a node with exactly two in and two out segments and joins the segments through it
      /// into one edge. If the flagged edge the first segment maps to has exactly the joined
      /// endpoints, that edge is reinserted; otherwise a new edge is made. The joined edge and its
      /// reverse then take the segments' places in their faces.
      /// </summary>
      public virtual ABE R(KSE crossing) {
            UBE segments = new UBE();
            if (crossing.FE != 2
                  || crossing.VE != 2)
                  throw new Exception("Node is not a crossing");

            YBE cursor = crossing.DE();
            ABE firstOut = cursor.PE;
            cursor.G();
            ABE secondOut = cursor.PE;
            cursor = crossing.JE();
            ABE firstIn = cursor.PE;
            cursor.G();
            ABE secondIn = cursor.PE;
            ABE first;
            ABE secondReverse;
            ABE second;
            ABE firstReverse;
            // first is the out segment for which W does not hold when firstOut is tested.
            // secondReverse is the other out segment.
            if (W(firstOut)) {
                  first = secondOut;
                  secondReverse = firstOut;
                  }
            else {
                  first = firstOut;
                  secondReverse = secondOut;
                  }

            // second is the in segment that is not U(first), and firstReverse is the one that is.
            if (firstIn == U(first)) {
                  second = secondIn;
                  firstReverse = firstIn;
                  }
            else {
                  second = firstIn;
                  firstReverse = secondIn;
                  }

            ABE restored;
            ABE original = (ABE)segmentToEdge.Q(first);
            if (first.O == original.O && second.G == original.G) {
                  ReinsertEdge(original);
                  restored = original;
                  }
            else {
                  restored = azc.ZE(first.O,second.G);
                  }

            ABE restoredReverse = D(restored);
            // The reverse of the result must run between the endpoints of the two opposite
            // segments. If it does not, the method throws.
            if (secondReverse.O != restoredReverse.O
                  || firstReverse.G != restoredReverse.G) {
                  throw new Exception("Reverse Edge Restauration failed!");
                  }

            ZSC face = G(first);
            face.P(first,second,restored);
            T(restored).S(face);
            ZSC reverseFace = G(secondReverse);
            reverseFace.P(secondReverse,firstReverse,restoredReverse);
            T(restoredReverse).S(reverseFace);
            RemoveNode(crossing);
            // These are the two joined segments in path order, which HSC.S mode requires.
            segments.V(second);
            segments.V(first);
            S(restored,segments,HSC.S);
            S(segments.YS(),restored);
            return restored;
            }
            
      public virtual void  P(EUS listener) {
            listeners.M(listener);
            }
            
      /// <summary>
      /// Removing a listener that was never registered does nothing.
      /// </summary>
      public virtual void  S(EUS listener) {
            int index = listeners.IndexOf(listener);
            if (index >= 0)
                  listeners.CS(index);
            }
            
      /// <summary>
      /// The next four methods each call one EUS method on every listener: BE after a split into
      /// segments, EE after segments are joined, SE after a face insertion, and CE after an edge
      /// deletion.
      /// </summary>
      protected internal virtual void  S(ABE edge,ABE[] segments) {
            for (int i = 0; i < listeners.get_Count(); ++i) {
                  EUS listener = (EUS)listeners.NS(i);
                  listener.BE(edge,segments);
                  }

            }
            
      protected virtual void  S(ABE[] segments,ABE edge) {
            for (int i = 0; i < listeners.get_Count(); ++i) {
                  EUS listener = (EUS)listeners.NS(i);
                  listener.EE(segments,edge);
                  }

            }
            
      protected virtual void  S(ABE edge,ZSC[] removed,ZSC[] added) {
            for (int i = 0; i < listeners.get_Count(); ++i) {
                  EUS listener = (EUS)listeners.NS(i);
                  listener.SE(edge,removed,added);
                  }

            }
            
      protected virtual void  P(ABE edge,ZSC[] removed,ZSC[] added) {
            for (int i = 0; i < listeners.get_Count(); ++i) {
                  EUS listener = (EUS)listeners.NS(i);
                  listener.CE(edge,removed,added);
                  }

            }
            
            

      /// <summary>
      /// For an edge not listed in replacedEdges, this yields a one-element list holding the edge
      /// itself. Otherwise it yields the recorded chain.
      /// </summary>
      public virtual YBE Z(ABE edge) {
            QEE cell;
            YBE segments;
            if ((cell = replacedEdges.OE(edge)) == null) {
                  UBE single = new UBE();
                  single.M(edge);
                  return single.DS();
                  }
            else {
                  segments = ((UBE)edgeToSegments.Q(edge)).DS();
                  }

            return segments;
            }
            
      /// <summary>
      /// Returns the flagged edge a segment belongs to, or the segment itself when it has no entry.
      /// </summary>
      public virtual ABE R(ABE segment) {
            ABE original = (ABE)segmentToEdge.Q(segment);
            original = original != null ? original : segment;
            return original;
            }
            
      /// <summary>
      /// HSC.P records that edge was replaced by segments. HSC.S records that segments, which must
      /// be consecutive in their chain, were joined into edge. Any other mode throws.
      /// </summary>
      public virtual void  S(ABE edge,UBE segments,HSC mode) {
            if (mode == HSC.P) {
                  // For a flagged edge, the given list becomes its chain, and every segment points
                  // back to edge and to that same list object.
                  if (T(edge).K()) {
                        QEE cell = replacedEdges.OE(edge);
                        if (cell == null) {
                              replacedEdges.M(edge);
                              }

                        edgeToSegments.H(edge,segments);
                        for (YBE cursor = segments.DS(); cursor.O; cursor.G()) {
                              ABE segment = cursor.PE;
                              segmentToEdge.H(segment,edge);
                              edgeToSegments.H(segment,segments);
                              }
                        }
                  else {
                        // A segment already in a chain is split again in place. The new segments
                        // take its position and inherit its flagged edge. Example: chain s1,s2,s3
                        // with s2 replaced by t1,t2 becomes s1,t1,t2,s3.
                        UBE path = (UBE)edgeToSegments.Q(edge);
                        QEE edgeCell = path.OE(edge);
                        ABE original = (ABE)segmentToEdge.Q(edgeCell.K);
                        QEE position = edgeCell;
                        for (YBE cursor = segments.DS(); cursor.O; cursor.G()) {
                              ABE segment = cursor.PE;
                              segmentToEdge.H(segment,original);
                              path.O(segment,position);
                              position = path.RE(position);
                              }

                        path.ME(edgeCell);
                        // Each element is pointed at the chain again, so the new segments also
                        // reach it.
                        for (YBE cursor = path.DS(); cursor.O; cursor.G()) {
                              edgeToSegments.H(cursor.PE,path);
                              }
                        }
                  }
            else if (mode == HSC.S) {
                  // edge takes over the chain and the flagged edge of the first given segment, and
                  // is inserted at that segment's place.
                  YBE cursor = segments.DS();
                  edgeToSegments.H(edge,edgeToSegments.Q(cursor.PE));
                  segmentToEdge.H(edge,segmentToEdge.Q(cursor.PE));
                  UBE path = (UBE)edgeToSegments.Q(edge);
                  QEE cell = path.OE(cursor.PE);
                  path.J(edge,cell);
                  while (cursor.O) {
                        // Each given segment must be the next element of the chain. The elements
                        // are removed one by one as they match.
                        if (cursor.PE != path.AE(cell)) {
                              throw new Exception("WRONG SEGMENTS IN EDGE RECOVERY");
                              }

                        QEE next = path.RE(cell);
                        path.ME(cell);
                        cell = next;
                        cursor.G();
                        }

                  // If edge is all that remains of the chain, it counts as restored: it is no
                  // longer listed as replaced and it is flagged again.
                  if (path.Count == 1) {
                        replacedEdges.Remove(edge);
                        V(edge);
                        }
                  }
            else {
                  throw new Exception("UNSPECIFIED EDGE RECOVERY");
                  }
            }
            
      /// <summary>
      /// Restores every recorded flagged edge, then removes all type-1 and type-2 nodes. azc is
      /// cast to FZE here.
      /// </summary>
      public virtual void  V() {
            FZE layoutGraph = (FZE)azc;
            MBE points = new MBE();
            YBE cursor = replacedEdges.DS();
            while (cursor.O) {
                  UBE path;
                  YBE segments;
                  points.Clear();
                  ABE edge = cursor.PE;
                  // For each flagged edge, the point lists of its segments are concatenated. The
                  // point of each type-2 node between segments is added as well, while type-1
                  // nodes add nothing.
                  ReinsertEdge(edge);
                  path = (UBE)edgeToSegments.Q(edge);
                  segments = path.DS();
                  if (segments != null && segments.O) {
                        while (segments.O) {
                              MBE segmentPoints = layoutGraph.VN(segments.PE);
                              points.BS(segmentPoints);
                              if (K(segments.PE.G)) {
                                    points.M(layoutGraph.WC(segments.PE.G));
                                    }

                              segments.G();
                              }

                        // Only the segment at the cursor after BE feeds HN, and only the one after
                        // EE feeds UN.
                        layoutGraph.QN(edge,points);
                        segments.BE();
                        layoutGraph.HN(edge,layoutGraph.DN(segments.PE));
                        segments.EE();
                        layoutGraph.UN(edge,layoutGraph.JN(segments.PE));
                        }

                  // The chain entry is cleared, and replacedEdges is emptied after the loop.
                  edgeToSegments.H(cursor.PE,null);
                  cursor.G();
                  }

            replacedEdges.Clear();
            
            for (REE nodes = azc.IS(); nodes.O; nodes.G()) {
                  KSE node = nodes.RE;
                  if (I(node)) {
                        RemoveNode(node);
                        continue;
                        }

                  if (!K(node)) continue;
                  RemoveNode(node);
                  }

            }
            
      /// <summary>
      /// Deletes each edge in edges. An edge with no chain goes straight to F. For a split edge,
      /// each of its segments is deleted and each node between them is rejoined with R.
      /// </summary>
      public virtual void  S(UBE edges) {
            for (YBE cursor = edges.DS(); cursor.O; cursor.G()) {
                  ABE edge = cursor.PE;
                  QEE cell;
                  if ((cell = replacedEdges.OE(edge)) == null) {
                        F(edge);
                        continue;
                        }

                  VSE crossings = new VSE();
                  UBE path = (UBE)edgeToSegments.Q(edge);
                  replacedEdges.ME(cell);
                  for (YBE segments = path.DS(); segments.O; segments.G()) {
                        ABE segment = segments.PE;
                        F(segment);
                        // Segment targets other than edge.G are the nodes inside the chain. Once
                        // this chain's segments are gone, such a node keeps only the other pair
                        // through it, which is what R requires.
                        if (segment.G != edge.G) {
                              crossings.M(segment.G);
                              }
                        }

                  for (REE nodes = crossings.OS(); nodes.O; nodes.G()) {
                        R(nodes.RE);
                        }

                  }

            }
            
      public virtual void  V(ABE edge) {
            T(edge).P(true);
            }
            
      /// <summary>
      /// Creates and stores the record on first access through the R factory, so later calls return
      /// the same object.
      /// </summary>
      protected virtual AGS.VGS Q(KSE node) {
            AGS.VGS info = (AGS.VGS)nodeInfo.Q(node);
            if (info == null) {
                  info = R();
                  nodeInfo.H(node,info);
                  }

            return info;
            }
            
      protected virtual AGS.VGS R() {
            return new AGS.VGS();
            }
            
      /// <summary>
      /// Casts what J returns to FGS; TE below is overridden to produce FGS objects.
      /// </summary>
      protected virtual AGS.FGS T(ABE edge) {
            return(AGS.FGS)J(edge);
            }
            
      protected virtual AGS.FGS T() {
            return new AGS.FGS();
            }
            
      protected override EYS.XUS TE() {
            return T();
            }
            
      /// <summary>
      /// Flagged edges are hidden through azc.YE and all others through azc.ME.
      /// </summary>
      private void  HideEdge(ABE edge) {
            if (T(edge).K())
                  azc.YE(edge);
            else
                  azc.ME(edge);
            }
            
      /// <summary>
      /// Only flagged edges can be reinserted; any other edge throws.
      /// </summary>
      private void  ReinsertEdge(ABE edge) {
            if (T(edge).K())
                  azc.OE(edge);
            else
                  throw new Exception("Tried to reinsert non-original edge !");
            }
            
      /// <summary>
      /// Every edge returned by node.ME() is hidden before the node itself is passed to azc.QE.
      /// </summary>
      private void  RemoveNode(KSE node) {
            YBE edges = node.ME();
            while (edges.O) {
                  HideEdge(edges.PE);
                  edges.G();
                  }

            azc.QE(node);
            }
            
      /// <summary>
      /// Checks the chain records and throws on the first mismatch. Each chain must start at its
      /// edge's source, end at its target, map back to that edge, and link end to start. Example:
      /// edge u-v with chain u-c, c-v passes. Every edge that is neither flagged nor W must lie on
      /// some chain.
      /// </summary>
      public virtual void  F() {
            // The array is indexed by edge.U, so it is sized to azc.SS.
            bool[] covered = new bool[azc.SS];
            YBE cursor = replacedEdges.DS();
            while (cursor.O) {
                  YBE segments;
                  ABE segment;
                  ABE previous;
                  ABE edge = cursor.PE;
                  UBE path = (UBE)edgeToSegments.Q(edge);
                  if (path.JS().O != edge.O)
                        throw new Exception("Path has wrong source !!");

                  if (path.HS().G != edge.G)
                        throw new Exception("Path has wrong target !!");

                  previous = null;
                  segments = path.DS();
                  while (segments.O) {
                        if (segmentToEdge.Q(segment = segments.PE) != edge)
                              throw new Exception("Wrong backlink in segmentsToEdge : "
                              + edge);

                        if (previous != null) {
                              if (previous.G != segment.O)
                                    throw new Exception("Recovery info is no path :" + edge);
                              }

                        previous = segment;
                        covered[segment.U] = true;
                        segments.G();
                        }

                  cursor.G();
                  }

            for (YBE edges = azc.ZS();
                  edges.O; edges.G()) {
                  ABE edge = edges.PE;
                  if (W(edge) || T(edge).K())
                        continue;

                  if (covered[edge.U])
                        continue;

                  throw new Exception("Edge " + edge + " is contained in no path");
                  }

            }
            
      /// <summary>
      /// Logs the chain records through HDC.T. Verbose mode prints one line per segment with its
      /// flagged edge; otherwise it prints one line per flagged edge with its whole chain.
      /// </summary>
      public virtual void  S(bool verbose) {
            YBE cursor = replacedEdges.DS();
            HDC.T(0,"Edge recovery info:");
            if (verbose) {
                  while (cursor.O) {
                        ABE edge = cursor.PE;
                        YBE segments = ((UBE)edgeToSegments.Q(edge)).DS();
                        while (segments.O) {
                              ABE segment = segments.PE;
                              HDC.T(0,"    segment: " + segment + " org. Edge: " + segmentToEdge.Q(segment));
                              segments.G();
                              }

                        cursor.G();
                        }
                  }
            else {
                  while (cursor.O) {
                        ABE edge = cursor.PE;
                        UBE segments = (UBE)edgeToSegments.Q(edge);
                        String s = "edge: " + edge + " segments: " + segments;
                        HDC.T(0,s);
                        cursor.G();
                        }
                  }

            }
            
      /// <summary>
      /// Per-edge record holding the flag set for edges present at construction. It defaults to
      /// false.
      /// </summary>
      public class FGS : EYS.XUS {
            private bool original;
            public FGS() {
                  }
                  
            internal virtual bool K() {
                  return original;
                  }
                  
            internal virtual void  P(bool original) {
                  this.original = original;
                  }
                  
            }
            
      /// <summary>
      /// Per-node record holding the type code. It defaults to 0.
      /// </summary>
      public class VGS {
            private int type;
            public VGS() {
                  }
                  
            internal virtual int S() {
                  return type;
                  }
                  
            internal virtual void  S(int type) {
                  this.type = type;
                  }
                  
            }
            
      }
}
