/*
 * Splits TD edges whose endpoints sit in MIT groups more than one index apart, and later folds the
 * extra VE nodes back out, moving end points and EWT path points between the pieces. YT classifies
 * an edge by the difference of its endpoints' group indices and hands longer edges to H.S. The
 * node builders (PT, ZQ, TQ, UQ, BQ, FQ, XQ) register an NIT record with I.R and usually add the
 * node to a group. The edge builders (HQ, WQ, NQ, OQ, IQ) register an OIT record with U.R. MT, CQ
 * and MQ remove such a node and rebuild the surviving edge's path from the node's position or from
 * its two adjacent edges.
 */
using System;

namespace A
{
	public partial class HIT : XM
	{
		internal sealed partial class BZT : KIT
		{
			/// <summary>
			/// Removes a node and keeps one of its edges. When KT &gt; 0 the outgoing FT edge is
			/// kept and its source moves to info.K. Otherwise the incoming CT edge is kept and its
			/// target moves to info.K. The node's DZ position becomes one or two path points, so
			/// the kept edge still passes where the node was. The node then leaves its group and
			/// goes through hl.MT, and the kept edge is returned.
			/// </summary>
			public TD MT(VE node) {
				NIT info = Q.Z(node);
				MIT group = G.G(info.F);
				TD edge;
				if (node.KT > 0) {
					// The source end point is taken from UT.F(edge) before the path is read, so
					// the shifted points sit after the new start.
					hl.RT(edge = node.FT, info.K, node.FT.J);
					hl.PG(edge, (AB)UT.F(edge));
					EWT path = hl.CZ(edge);
					WQT style = Q.Q(edge).O;
					double half = style.V / 2;
					// Two corner points are prepended: the two U(0,0) calls grow the path, and the
					// loop copies each point two slots back, walking from the end so nothing is
					// overwritten before it is copied. For example, [a,b] becomes [_,_,a,b], and
					// slots 0 and 1 are filled below.
					if (style.J.H == MQT.T) {
						path.U(0d, 0d);
						path.U(0d, 0d);
						for (int i = path.Z() - 1; i >= 2; i--) {
							AB point = path.G(i - 2);
							path.I(i, point.S, point.T);
						}
						// The horizontal offset goes towards the edge start. With DZ=10, start
						// Z=20 and V=4 (half=2), the points are (12,G) and (10,G+2); from the
						// other side the first point is (8,G).
						if (hl.DZ(node) < hl.RG(edge).Z) {
							path.I(0, hl.DZ(node) + half, hl.RG(edge).G);
							path.I(1, hl.DZ(node), hl.RG(edge).G + half);
						} else {
							path.I(0, hl.DZ(node) - half, hl.RG(edge).G);
							path.I(1, hl.DZ(node), hl.RG(edge).G + half);
						}
					} else {
						// In this case a single point is prepended the same way: grow by one,
						// shift each point one slot back, then write (DZ, start G) into slot 0.
						path.U(0d, 0d);
						for (int i = path.Z() - 1; i >= 1; i--) {
							AB point = path.G(i - 1);
							path.I(i, point.S, point.T);
						}
						path.I(0, hl.DZ(node), hl.RG(edge).G);
					}
				} else {
					// This is the mirror case. CT keeps its source, ends at info.K and takes its
					// target end point from HT.F. The new points are appended after the existing
					// path, so no shifting is needed.
					hl.RT(edge = node.CT, node.CT.L, info.K);
					hl.XG(edge, (AB)HT.F(edge));
					EWT path = hl.CZ(edge);
					WQT style = Q.Q(edge).O;
					double half = style.V / 2;
					if (style.J.H == MQT.T) {
						if (hl.DZ(node) < hl.DG(edge).Z) {
							path.U(hl.DZ(node), hl.DG(edge).G - half);
							path.U(hl.DZ(node) + half, hl.DG(edge).G);
						} else {
							path.U(hl.DZ(node), hl.DG(edge).G - half);
							path.U(hl.DZ(node) - half, hl.DG(edge).G);
						}
					} else {
						path.U(hl.DZ(node), hl.DG(edge).G);
					}
				}
				group.U(node);
				hl.MT(node);
				return edge;
			}

			/// <summary>
			/// Registers the edge's OIT through JT and then branches on the group distance target F
			/// minus source F. Self loops go to F.T and same-group edges to K.T, and both return
			/// null. Distance 1 returns a one-edge OD. Longer edges are split by H.S, and both
			/// outer chain edges go to W.CT with edgeInfo, which was taken before the split.
			/// </summary>
			public OD YT(TD edge) {
				hl.AT(edge);
				OIT edgeInfo = JT(edge);
				VE source = edge.L;
				VE target = edge.J;
				if (source == target) {
					F.T(hl, edge);
					return null;
				}
				NIT sourceInfo = Q.Z(source);
				NIT targetInfo = Q.Z(target);
				// For example, source F=2 and target F=5 give 3, so the edge is split. Target F=1
				// gives -1, so Z.T runs first and the edge is then treated as adjacent.
				int distance = targetInfo.F - sourceInfo.F;
				if (distance < 0) {
					Z.T(hl, Q, edge);
					distance = -distance;
				}
				if (distance == 0) {
					K.T(hl, edge);
					return null;
				}
				if (distance == 1) {
					return new OD(edge);
				}
				OD chain = H.S(hl, edge, G, Q, this, true);
				TD first = chain.XQ();
				VE firstSource = first.L;
				W.CT(hl, G.G(Q.Z(firstSource).F), edgeInfo, this, firstSource, first);
				TD last = chain.RQ();
				VE lastTarget = last.J;
				W.CT(hl, G.G(Q.Z(lastTarget).F), edgeInfo, this, lastTarget, last);
				return chain;
			}

			public VE PT(MIT group, TD edge) {
				return PT(group, edge, null);
			}

			/// <summary>
			/// The node is initialised with hl.IG(node, 0, 0). Without a key, LT reads one from the
			/// edge end chosen by the record's TT flag.
			/// </summary>
			public VE PT(MIT group, TD edge, SHT key) {
				VE node = hl.CT();
				hl.IG(node, 0d, 0d);
				if (key == null) {
					LT(node, edge);
				} else {
					LT(node, edge, key);
				}
				group.W(node);
				return node;
			}

			/// <summary>
			/// Inserts a group at index through G.I, with kind FQT.Q when before and FQT.Z
			/// otherwise. Every edge of a neighbouring group is then routed into the new group. For
			/// before, index 0 is rejected because G.G(index - 1) is the neighbour read. For after,
			/// index must be below G.H(), and the neighbour read is G.G(index + 2).
			/// </summary>
			public MIT XT(bool before, int index) {
				if (before) {
					if (index <= 0) {
						throw new ArgumentException();
					}
					MIT group = G.I(FQT.Q, index);
					S(G.G(index - 1), true, group);
					return group;
				}
				if (index >= G.H()) {
					throw new ArgumentException();
				}
				MIT newGroup = G.I(FQT.Z, index);
				S(G.G(index + 2), false, newGroup);
				return newGroup;
			}

			/// <summary>
			/// Same as XT but always uses kind FQT.T and does no index checks.
			/// </summary>
			public MIT RT(bool before, int index) {
				MIT group;
				if (before) {
					group = G.I(FQT.T, index);
					S(G.G(index - 1), true, group);
					return group;
				}
				MIT newGroup = G.I(FQT.T, index);
				S(G.G(index + 2), false, newGroup);
				return newGroup;
			}

			public void DT(MIT group, bool forward) {
				S(group, forward);
			}

			/// <summary>
			/// Calls G.U with group.O, then passes each node of the group's linked cell list to
			/// H.S. The list is walked from K.UT through Z() until a null cell is reached.
			/// </summary>
			private void S(MIT group, bool forward) {
				G.U(group.O);
				for (IE cell = group.K.UT; cell != null; cell = cell.Z()) {
					VE node = (VE)cell.I;
					H.S(hl, G, node, Q, this);
				}
			}

			/// <summary>
			/// WT and NT are created on first use and reused on later calls. Forward mode calls SQ
			/// and reads XT() edges, the other mode calls VT and reads PT() edges. Each edge list
			/// is copied into an array by OD.EQ before the inner loop, because S(edge, ...)
			/// reconnects those edges while the loop runs.
			/// </summary>
			private void S(MIT group, bool forward, MIT targetGroup) {
				if (forward) {
					if (WT == null) {
						WT = new ITQ.GTQ(hl, G, Q);
					}
					for (IE cell = group.K.UT; cell != null; cell = cell.Z()) {
						VE node = (VE)cell.I;
						node.SQ(WT);
						TD[] edges = new OD(node.XT()).EQ();
						for (int i = 0; i < edges.Length; i++) {
							S(edges[i], targetGroup, forward);
						}
					}
				} else {
					if (NT == null) {
						NT = new ITQ.QTQ(hl, G, Q);
					}
					for (IE cell = group.K.UT; cell != null; cell = cell.Z()) {
						VE node = (VE)cell.I;
						node.VT(NT);
						TD[] edges = new OD(node.PT()).EQ();
						for (int i = 0; i < edges.Length; i++) {
							S(edges[i], targetGroup, forward);
						}
					}
				}
			}

			/// <summary>
			/// If the source record's QT is M or P, the key is replaced by M.UT or M.HT of that
			/// record's L node, and the given key is ignored.
			/// </summary>
			private VE S(MIT group, TD edge, SHT key) {
				NIT info = (NIT)I.K(edge.L);
				if (info.QT == CQT.M || info.QT == CQT.P) {
					VE owner = info.L;
					SHT ownerKey = info.QT == CQT.M ? M.UT(owner) : M.HT(owner);
					return PT(group, edge, ownerKey);
				}
				return PT(group, edge, key);
			}

			/// <summary>
			/// Inserts a new node from the target group into an edge that reaches it. When an end's
			/// record has QT T, the edge is cut at the new node with hl.RT, and HQ adds the
			/// remaining piece. The bend reference GT or IT is used when present, otherwise QT or
			/// ZT with PD.S. When both ends have QT T, the source record's O edge supplies the key
			/// but the edge is rewired on its target side.
			/// </summary>
			private void S(TD edge, MIT group, bool forward) {
				NIT sourceInfo = (NIT)I.K(edge.L);
				NIT targetInfo = (NIT)I.K(edge.J);
				bool sourceIsSplit = sourceInfo.QT == CQT.T;
				bool targetIsSplit = targetInfo.QT == CQT.T;
				if (sourceIsSplit && targetIsSplit) {
					SHT key = YTQ.S(sourceInfo.O, hl, Q, G);
					VE node = S(group, sourceInfo.O, key);
					VE target = edge.J;
					TD bend = edge.GT;
					if (bend != null) {
						hl.RT(edge, edge.L, bend, A.PD.T, node, (TD)null, A.PD.T);
					} else {
						hl.RT(edge, edge.L, edge.QT, A.PD.S, node, (TD)null, A.PD.T);
					}
					HQ(node, target, edge, false, false);
					S(node);
					return;
				}
				if (sourceIsSplit) {
					SHT key = YTQ.S(sourceInfo.O, hl, Q, G);
					VE node = S(group, sourceInfo.O, key);
					VE source = edge.L;
					TD bend = edge.IT;
					if (bend != null) {
						hl.RT(edge, node, (TD)null, A.PD.T, edge.J, bend, A.PD.T);
					} else {
						hl.RT(edge, node, (TD)null, A.PD.T, edge.J, edge.ZT, A.PD.S);
					}
					HQ(source, node, edge, false, false);
					S(node);
					return;
				}
				if (targetIsSplit) {
					SHT key = YTQ.S(targetInfo.O, hl, Q, G);
					VE node = S(group, targetInfo.O, key);
					VE target = edge.J;
					TD bend = edge.GT;
					if (bend != null) {
						hl.RT(edge, edge.L, bend, A.PD.T, node, (TD)null, A.PD.T);
					} else {
						hl.RT(edge, edge.L, edge.QT, A.PD.S, node, (TD)null, A.PD.T);
					}
					HQ(node, target, edge, false, false);
					S(node);
					return;
				}
				// When neither end has QT T, the edge is replaced by two edges and then passed to
				// hl.YT. This is either a TQ node bound to sourceInfo.L with two plain IQ edges,
				// or an HQ pair where the first part also gets a bend reference back to the edge.
				OIT edgeInfo = (OIT)U.K(edge);
				if (edgeInfo.ST == OQT.U) {
					VE node = TQ(sourceInfo.L, group, (sbyte)sourceInfo.QT);
					group.W(node);
					IQ(edge.L, node);
					IQ(node, edge.J);
				} else {
					SHT key = YTQ.S(edge, hl, Q, G);
					VE node = S(group, edge, key);
					TD part = HQ(edge.L, node, edge, true, false);
					hl.RT(part, part.L, edge, A.PD.T, part.J, (TD)null, A.PD.S);
					HQ(node, edge.J, edge, false, true);
					S(node);
				}
				hl.YT(edge);
			}

			/// <summary>
			/// Returns early when OT is 0, when CT's source has no record, or when the node's
			/// record is not an FZT. Only then is the key read from CT's source record.
			/// </summary>
			private void S(VE node) {
				if (node.OT == 0 || Q.Z(node.CT.L) == null) {
					return;
				}
				object info = Q.Z(node);
				if (!(info is HIT.FZT)) {
					return;
				}
				SHT key = Q.Z(node.CT.L).H;
				if (key == null) {
					((HIT.FZT)info).Z(key);
				}
			}

			public OIT ET(TD edge) {
				throw new NotSupportedException();
			}

			public OIT AT(TD edge) {
				throw new NotSupportedException();
			}

			/// <summary>
			/// The key comes from the source end when the edge record's TT is true, otherwise from
			/// the target end.
			/// </summary>
			public NIT LT(VE node, TD edge) {
				OIT edgeInfo = Q.Q(edge);
				VE end = edgeInfo.TT ? edge.L : edge.J;
				SHT key = Q.Z(end).H;
				return LT(node, edge, key);
			}

			public NIT LT(VE node, TD edge, SHT key) {
				NIT info = new HIT.SGT(node, edge, key);
				I.R(node, info);
				return info;
			}

			/// <summary>
			/// Builds the edge's OIT from optional lookups, and each lookup is skipped when null.
			/// Ports come from P and R. Candidates come from D and L, copied into a new GET when
			/// AIZ.S returns one. Groups come from J and V. A style is taken from ST only when the
			/// value is a WQT.
			/// </summary>
			public OIT JT(TD edge) {
				VFT sourcePort = null;
				VFT targetPort = null;
				WET sourceCandidates = null;
				WET targetCandidates = null;
				object sourceGroup = null;
				object targetGroup = null;
				WQT style = null;
				if (P != null) {
					sourcePort = (VFT)P.K(edge);
				}
				if (R != null) {
					targetPort = (VFT)R.K(edge);
				}
				if (D != null) {
					sourceCandidates = AIZ.S(D.K(edge));
					if (sourceCandidates != null) {
						sourceCandidates = new GET(sourceCandidates);
					}
				}
				if (L != null) {
					targetCandidates = AIZ.S(L.K(edge));
					if (targetCandidates != null) {
						targetCandidates = new GET(targetCandidates);
					}
				}
				if (J != null) {
					sourceGroup = J.K(edge);
				}
				if (V != null) {
					targetGroup = V.K(edge);
				}
				FD ignored = hl.WT(BHZ.Q);
				// For an end in the hl.WT(BHZ.Q) set, its candidates and group are cleared but its
				// port is kept.
				if (ignored != null) {
					if (ignored.F(edge.L)) {
						sourceCandidates = null;
						sourceGroup = null;
					}
					if (ignored.F(edge.J)) {
						targetCandidates = null;
						targetGroup = null;
					}
				}
				if (ST != null) {
					object value = ST.K(edge);
					if (value is WQT) {
						style = (WQT)value;
					}
				}
				OIT info;
				bool hasGroups = sourceGroup != null || targetGroup != null;
				// The record type is chosen as follows: YGT for ports or candidates together with
				// groups, BGT for ports or candidates alone, MGT for groups alone, and CGT for
				// style only.
				if (sourcePort != null || targetPort != null || sourceCandidates != null || targetCandidates != null) {
					if (hasGroups) {
						info = new HIT.YGT(edge, style, sourceGroup, targetGroup, sourcePort, sourceCandidates, targetPort, targetCandidates);
					} else {
						info = new HIT.BGT(edge, style, sourcePort, sourceCandidates, targetPort, targetCandidates, sourceGroup, targetGroup);
					}
				} else if (hasGroups) {
					info = new HIT.MGT(style, sourceGroup, targetGroup);
				} else {
					info = new HIT.CGT(style);
				}
				U.R(edge, info);
				return info;
			}

			/// <summary>
			/// Each of the three lookups contributes only when its table exists and the value has
			/// the expected type; otherwise null is passed to RZT.
			/// </summary>
			public NIT VT(VE node) {
				JIT layerData = null;
				if (TT != null) {
					object value = TT.K(node);
					if (value is JIT) {
						layerData = (JIT)value;
					}
				}
				SHT key = null;
				if (QT != null) {
					object value = QT.K(node);
					if (value is SHT) {
						key = (SHT)value;
					}
				}
				HIT.OZT groupData = null;
				if (ZT != null) {
					object value = ZT.K(node);
					if (value is HIT.OZT) {
						groupData = (HIT.OZT)value;
					}
				}
				NIT info = new HIT.RZT(layerData, key, groupData);
				I.R(node, info);
				return info;
			}

			public NIT S(VE node, double width, double height, TD[] edges) {
				NIT info = new HIT.KGT(width, height, edges, null);
				I.R(node, info);
				return info;
			}

			public NIT SQ(VE node, VE other, TD edge) {
				return S(node, other, edge, null);
			}

			public NIT S(VE node, VE other, TD edge, SHT key) {
				NIT info = new HIT.DZT(other, edge, key);
				I.R(node, info);
				return info;
			}

			/// <summary>
			/// This overload builds an AZT through T, whereas SQ builds a DZT; the two differ only
			/// in record type.
			/// </summary>
			public NIT S(VE node, VE other, TD edge) {
				return T(node, other, edge, null);
			}

			public NIT T(VE node, VE other, TD edge, SHT key) {
				NIT info = new HIT.AZT(other, edge, key);
				I.R(node, info);
				return info;
			}

			/// <summary>
			/// The key always comes from the end opposite to the chosen side: LZT takes the
			/// target's key, and JZT takes the source's key.
			/// </summary>
			public NIT S(bool atSource, VE node, TD edge, VE other, TD newEdge) {
				NIT info;
				if (atSource) {
					info = new HIT.LZT(edge, newEdge, other, Q.Z(edge.J).H);
				} else {
					info = new HIT.JZT(edge, newEdge, other, Q.Z(edge.L).H);
				}
				I.R(node, info);
				return info;
			}

			/// <summary>
			/// Type P takes M.HT(owner) and type M takes M.UT(owner); any other type gets a null
			/// key. The node is also added to M.VQ(owner). Unlike the split nodes, it is
			/// initialised with hl.IG(node, 1, 1).
			/// </summary>
			public VE TQ(VE owner, MIT group, sbyte type) {
				VE node = hl.CT();
				hl.IG(node, 1d, 1d);
				SHT key = null;
				switch (type) {
				case (sbyte)CQT.P:
					key = M.HT(owner);
					break;
				case (sbyte)CQT.M:
					key = M.UT(owner);
					break;
				}
				NIT info = new HIT.EZT(key, owner, group, type);
				I.R(node, info);
				M.VQ(owner).T((object)node);
				return node;
			}

			public VE QQ() {
				VE node = hl.CT();
				hl.IG(node, 1d, 1d);
				NIT info = new HIT.XZT(14, null, null, null);
				I.R(node, info);
				return node;
			}

			/// <summary>
			/// A group whose F is FQT.Q yields a TGT record, and any other group yields a QGT.
			/// </summary>
			public VE ZQ(MIT group, object data) {
				VE node = hl.CT();
				hl.IG(node, 0d, 0d);
				GQ(node, data, group.F == FQT.Q);
				group.W(node);
				return node;
			}

			public NIT GQ(VE node, object data, bool before) {
				NIT info;
				if (before) {
					info = new HIT.TGT(node, data, null);
				} else {
					info = new HIT.QGT(node, data, null);
				}
				I.R(node, info);
				return info;
			}

			public NIT S(VE node, TD edge) {
				NIT info = new HIT.VZT(edge, Q.Z(edge.L).H);
				I.R(node, info);
				return info;
			}

			public NIT T(VE node) {
				NIT info = new HIT.ZGT(node, (NIT)I.K(node));
				I.R(node, info);
				return info;
			}

			public TD IQ(VE source, VE target) {
				TD edge = hl.BT(source, target);
				OIT info = new HIT.HGT();
				U.R(edge, info);
				return edge;
			}

			/// <summary>
			/// The key comes from the opposite end's NIT record, or else from the QT lookup, and is
			/// then clamped to the range M.UT(node)..M.HT(node). With bounds 2..5, a key of 7
			/// becomes 5 and a key of 1 becomes 2. A missing key becomes 2. A null bound makes the
			/// key null.
			/// </summary>
			public VE UQ(VE node, object data, MIT group, TD edge) {
				VE opposite = edge.V(node);
				SHT key = null;
				if (I.K(opposite) is NIT) {
					key = ((NIT)I.K(opposite)).H;
				} else if (QT.K(opposite) is SHT) {
					key = (SHT)QT.K(opposite);
				}
				SHT lower = M.UT(node);
				SHT upper = M.HT(node);
				if (lower == null || upper == null) {
					key = null;
				} else if (key == null) {
					key = lower;
				} else {
					if (lower.CompareTo(key) > 0) {
						key = lower;
					}
					if (upper.CompareTo(key) < 0) {
						key = upper;
					}
				}
				VE dummy = hl.CT();
				hl.IG(dummy, 0d, 0d);
				NIT info = new HIT.YZT(key, node, group, edge);
				I.R(dummy, info);
				group.W(dummy);
				return dummy;
			}

			/// <summary>
			/// first copies the original's source end point (MG) as an IGT. last copies its target
			/// end point (YG) as a WGT. Neither gives a GGT, and first wins when both are true.
			/// </summary>
			public TD HQ(VE source, VE target, TD original, bool first, bool last) {
				TD edge = hl.BT(source, target);
				OIT info;
				OIT originalInfo = Q.Q(original);
				if (first) {
					info = new HIT.IGT(original, originalInfo);
					hl.PG(edge, hl.MG(original));
				} else if (last) {
					info = new HIT.WGT(original, originalInfo);
					hl.XG(edge, hl.YG(original));
				} else {
					info = new HIT.GGT(original, originalInfo);
				}
				U.R(edge, info);
				return edge;
			}

			/// <summary>
			/// Like HQ but crossed: first takes the original's target end point (YG), last takes
			/// its source end point (MG), and the middle GGT is flagged with H(true).
			/// </summary>
			public TD WQ(VE source, VE target, TD original, bool first, bool last) {
				TD edge = hl.BT(source, target);
				OIT info;
				OIT originalInfo = Q.Q(original);
				if (first) {
					info = new HIT.UGT(original, originalInfo);
					hl.PG(edge, hl.YG(original));
				} else if (last) {
					info = new HIT.NGT(original, originalInfo);
					hl.XG(edge, hl.MG(original));
				} else {
					HIT.GGT middle = new HIT.GGT(original, originalInfo);
					middle.H(true);
					info = middle;
				}
				U.R(edge, info);
				return edge;
			}

			/// <summary>
			/// Both end points are copied crossed: the new source end gets the original's YG, and
			/// the new target end gets its MG.
			/// </summary>
			public TD NQ(VE source, VE target, TD original) {
				TD edge = hl.BT(source, target);
				hl.PG(edge, hl.YG(original));
				hl.XG(edge, hl.MG(original));
				OIT originalInfo = Q.Q(original);
				OIT info = new HIT.FGT(original, originalInfo);
				U.R(edge, info);
				return edge;
			}

			public TD OQ(VE source, VE target, TD original) {
				TD edge = hl.BT(source, target);
				NIT sourceInfo = (NIT)I.K(source);
				NIT targetInfo = (NIT)I.K(target);
				object sourceData = sourceInfo.D;
				object targetData = targetInfo.D;
				// With a null original the record gets a null style instead of reading Q.Q.
				WQT style = original != null ? Q.Q(original).O : null;
				OIT info = new HIT.OGT(sourceData, targetData, original, style);
				U.R(edge, info);
				return edge;
			}

			/// <summary>
			/// Both end records must be FZT. The edge is added to each of them, and then to the
			/// group of the target record's F.
			/// </summary>
			public void KQ(TD edge) {
				HIT.FZT info = (HIT.FZT)I.K(edge.L);
				info.I(edge);
				info = (HIT.FZT)I.K(edge.J);
				info.I(edge);
				G.G(info.F).R(edge);
			}

			/// <summary>
			/// Inserts a new node between node and the rest of edge. At the source, the new edge
			/// node→dummy takes edge's source end point, edge's own source end point is reset to
			/// AB.Q, and edge is reconnected from the dummy. The target case mirrors this. The
			/// dummy's record comes from S(atSource, ...).
			/// </summary>
			public TD FQ(MIT group, TD edge, VE node) {
				bool atSource = edge.L == node;
				VE dummy = hl.CT();
				hl.IG(dummy, 0d, 0d);
				TD newEdge;
				OIT info;
				if (atSource) {
					newEdge = hl.BT(node, dummy);
					hl.PG(newEdge, hl.MG(edge));
					hl.PG(edge, AB.Q);
					hl.RT(edge, dummy, edge.J);
					info = new HIT.IGT(edge, Q.Q(edge));
				} else {
					newEdge = hl.BT(dummy, node);
					hl.XG(newEdge, hl.YG(edge));
					hl.XG(edge, AB.Q);
					hl.RT(edge, edge.L, dummy);
					info = new HIT.WGT(edge, Q.Q(edge));
				}
				U.R(newEdge, info);
				S(atSource, dummy, edge, node, newEdge);
				group.W(dummy);
				return newEdge;
			}

			public TD CQ(TD edge) {
				EWT path = hl.CZ(edge);
				OIT info = Q.Q(edge);
				// reversed holds when the record's K edge starts at this edge's target. In that
				// case the edge is merged into the following edge FT. Otherwise it is merged into
				// the preceding edge CT.
				bool reversed = info.K.L == edge.J;
				if (reversed) {
					VE dummy = edge.J;
					VE source = edge.L;
					// This edge's end point is appended to its path, and the combined points are
					// put in front of the next path by the grow, shift and copy steps. For
					// example, path [a,b], end e and next [c] give [a,b,e,c].
					EWT nextPath = hl.CZ(dummy.FT);
					AB end = hl.DG(edge);
					path.U(end.S, end.T);
					hl.PG(dummy.FT, hl.MG(edge));
					for (int i = 0; i < path.Z(); i++) {
						nextPath.U(0d, 0d);
					}
					for (int i = nextPath.Z() - 1; i >= path.Z(); i--) {
						AB point = nextPath.G(i - path.Z());
						nextPath.I(i, point.S, point.T);
					}
					for (int i = 0; i < path.Z(); i++) {
						AB point = path.G(i);
						nextPath.I(i, point.S, point.T);
					}
					hl.RT(edge = dummy.FT, source, dummy.FT.J);
					hl.MT(dummy);
				} else {
					VE dummy = edge.L;
					VE target = edge.J;
					// The start point and then this edge's path are appended to the previous path,
					// and the previous edge takes this edge's target end point. For example, [c],
					// start s and path [a,b] give [c,s,a,b].
					EWT previousPath = hl.CZ(dummy.CT);
					AB start = hl.RG(edge);
					previousPath.U(start.S, start.T);
					hl.XG(dummy.CT, hl.YG(edge));
					for (int i = 0; i < path.Z(); i++) {
						AB point = path.G(i);
						previousPath.U(point.S, point.T);
					}
					hl.RT(edge = dummy.CT, dummy.CT.L, target);
					hl.MT(dummy);
				}
				return edge;
			}

			/// <summary>
			/// Splits edge through a new node. The IKT candidates from IT are sorted by K.UT:
			/// entries with true go to the target-side edge and the others to the source-side edge.
			/// Each part copies one end point of edge and gets an IGT or WGT record. The edge is
			/// passed to hl.YT only after its end points and record have been read.
			/// </summary>
			public VE BQ(MIT group, TD edge) {
				VE node = hl.CT();
				hl.IG(node, 0d, 0d);
				GET sourceCandidates = new GET();
				GET targetCandidates = new GET();
				if (IT != null) {
					IKT[] candidates = (IKT[])IT.K(edge);
					if (candidates != null) {
						for (int i = 0; i < candidates.Length; i++) {
							IKT candidate = candidates[i];
							ZCT data = candidate.K;
							if (data.UT) {
								targetCandidates.F(candidate);
							} else {
								sourceCandidates.F(candidate);
							}
						}
					}
				}
				TD first = hl.BT(edge.L, node);
				hl.PG(first, hl.MG(edge));
				OIT info = new HIT.IGT(edge, Q.Q(edge));
				if (GT != null) {
					GT.R(first, sourceCandidates.LT(new IKT[sourceCandidates.Count]));
				}
				U.R(first, info);
				TD second = hl.BT(node, edge.J);
				hl.XG(second, hl.YG(edge));
				info = new HIT.WGT(edge, Q.Q(edge));
				if (GT != null) {
					GT.R(second, targetCandidates.LT(new IKT[targetCandidates.Count]));
				}
				U.R(second, info);
				S(node, edge);
				group.W(node);
				hl.YT(edge);
				return node;
			}

			/// <summary>
			/// Restores the edge from the node's record. An end with R null first gets hl.PT and is
			/// placed at the AZ of the matching neighbour. The path is cleared and rebuilt from
			/// CT's path, the node's AZ and FT's path, so [a], m and [b] give [a,m,b]. The end
			/// points are taken from CT's start and FT's end.
			/// </summary>
			public TD MQ(VE node) {
				NIT info = Q.Z(node);
				TD original = info.O;
				if (original.L.R == null) {
					hl.PT(original.L);
					hl.GG(original.L, hl.AZ(node.CT.L));
				}
				if (original.J.R == null) {
					hl.PT(original.J);
					hl.GG(original.J, hl.AZ(node.FT.J));
				}
				hl.XT(original);
				EWT path = hl.CZ(original);
				path.H();
				TD part = node.CT;
				hl.PG(original, hl.MG(part));
				EWT partPath = hl.CZ(part);
				for (int i = 0; i < partPath.Z(); i++) {
					AB point = partPath.G(i);
					path.U(point.S, point.T);
				}
				AB center = hl.AZ(node);
				path.U(center.S, center.T);
				part = node.FT;
				partPath = hl.CZ(part);
				for (int i = 0; i < partPath.Z(); i++) {
					AB point = partPath.G(i);
					path.U(point.S, point.T);
				}
				hl.XG(original, hl.YG(part));
				hl.MT(node);
				return original;
			}

			/// <summary>
			/// A CZT record rebuilds itself through W. Any other record triggers a warning on
			/// standard error and is rebuilt as a YGT that keeps the other end's port. If there is
			/// no record, a BGT is built with the ST style or a new WQT.
			/// </summary>
			public OIT YQ(TD edge, bool atSource, VFT port) {
				OIT info = (OIT)U.K(edge);
				object current = info;
				if (current is HIT.CZT) {
					info = ((HIT.CZT)current).W(atSource, port);
				} else {
					Console.Error.WriteLine("warning : unidentified edge type " + info + " for " + edge);
					if (info != null) {
						info = new HIT.YGT(edge, info.O, info.D, info.V, atSource ? port : info.P, info.R, atSource ? info.L : port, info.J);
					} else if (ST != null && ST.K(edge) is WQT) {
						info = new HIT.BGT(edge, (WQT)ST.K(edge), atSource ? port : null, (WET)null, atSource ? null : port, (WET)null);
					} else {
						info = new HIT.BGT(edge, new WQT(), atSource ? port : null, (WET)null, atSource ? null : port, (WET)null);
					}
				}
				U.R(edge, info);
				return info;
			}

			public OIT PQ(TD edge, object sourceGroup, object targetGroup) {
				OIT info = (OIT)U.K(edge);
				OIT newInfo = new HIT.YGT(edge, info.O, sourceGroup, targetGroup, info.P, info.R, info.L, info.J);
				U.R(edge, newInfo);
				return newInfo;
			}

			/// <summary>
			/// The node is set up from box.Q and box.Z through IG, and from box.S and box.T through
			/// UG. box.S and box.T are also passed on as the width and height of its KGT record.
			/// </summary>
			public VE XQ(MIT group, UM.IM box, TD[] edges) {
				VE node = hl.CT();
				hl.IG(node, box.Q, box.Z);
				hl.UG(node, box.S, box.T);
				S(node, box.S, box.T, edges);
				group.W(node);
				return node;
			}
		}
	}
}
