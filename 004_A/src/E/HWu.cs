/*
 * Builds and maintains a constraint graph whose nodes are segments. initSegments groups nodes of
 * the source graph into chains joined by edges of one label, and each chain becomes a node.
 * initMinDists turns labelled edges and constraints into minimum-distance edges, and initMaxDists
 * records maximum-distance pairs. Distances live in an edge map until NT switches to matrix mode
 * and computes all-pair longest paths into an HWP indexed by segment id; O, Iv(HWC,HWC) and Y need
 * that mode.
 */
namespace E {

internal sealed partial class HWu {
/// <summary>
/// Either 0 or 1; it picks which labels form chains and which give constraints, and it must equal a
/// segment's kind for O and t.
/// </summary>
private int segmentType;
private Hoj info;
private zaldaNia.jalsaTro.Algorithms.Graph graph;
private SB edgeDist;
private SB edgeWeight;
/// <summary>
/// Maps a constraint-graph node to its segment.
/// </summary>
private Sa segmentOfNode;
private Sa maxDistOfNode;
/// <summary>
/// Maps a source-graph node to the segment that contains it.
/// </summary>
private Sa segmentOfOrigNode;
/// <summary>
/// Filled by NT and read only while matrixMode is true.
/// </summary>
private HWP minDists;
private int segmentCount;
private HWC[] segments;
/// <summary>
/// Set by NT and cleared by each initMinDists call, so D or G return distance lookups to edgeDist.
/// </summary>
private bool matrixMode;
public HWu(int type, Hoj graphInfo) {
	segmentType = type;
	info        = graphInfo;
	initSegments(type, graphInfo);
	G();
}
public void G() {
	initMinDists(segmentType, info);
	initMaxDists(segmentType, info);
}
public void D() { initMinDists(segmentType, info); }
/// <summary>
/// After this call NN, NC, NU and the distance methods dereference null fields.
/// </summary>
public void Nk() {
	info.p().oc(segmentOfOrigNode);
	graph = null;
	minDists = null;
	byn = null;
	segments = null;
}
public SI NN() {
	return byn.g();
}
public HI NC() {
	return byn.f();
}

public int f() {
	return segmentCount;
}

public HWC Ra(SN sn) {
	return (HWC)segmentOfOrigNode.q((object) sn);
}

public HWC Ra(HZ ha) {
	return Ra(ha.j);
}

public SH NU() {
	return graph.RC();
}

/// <summary>
/// In matrix mode the result is the matrix entry for the edge's end segments, which NT may have
/// raised above the edge's own distance.
/// </summary>
public double Rv(HZ ha) {
	if (matrixMode) {
		return Iv(ha.j, ha.L);
	}
	else {
		return (double)edgeDist.r((object) ha);
	}
}
/// <summary>
/// With no edge between the two nodes the result is 2147483647.0, the same sentinel as
/// Int32.MaxValue in the matrix.
/// </summary>
public double Iv(SN sn, SN sn1) {
	if (matrixMode) {
		return minDists.Is(Rv(sn).Q(), Rv(sn1).Q());
	}
	HZ ha = sn.i(sn1);
	if (ha == null) {
		return 2147483647.0;
	}
	else {
		return (double)edgeDist.r((object) ha);
	}
}
public int O(HWC pc, HWC pc1) {
	if (pc.g() != segmentType || pc1.g() != segmentType) {
		throw new System.Exception((System.String) "Invalid call to get min-dist !");
	}
	if (!matrixMode) {
		throw new System.Exception((System.String) "getMinDist not permitted in nonmatrix mode");
	}
	else {
		return minDists.Is(pc.Q(), pc1.Q());
	}
}

public HWC Rv(SN sn) {
	return (HWC)segmentOfNode.q((object) sn);
}

/// <summary>
/// Adds pc's offset (h) and pc1's maxdist (a) to i, e.g. i = 1, offset 2 and maxdist 3 give 6. A
/// new pair gets that sum and a fresh edge of weight 0, while an existing pair is only raised,
/// never lowered. In matrix mode only a new pair returns its edge; otherwise the result is null.
/// </summary>
public HZ t(HWC pc, HWC pc1, int i) {
	if (pc.g() != segmentType || pc1.g() != segmentType) {
		throw new System.Exception((System.String) "Invalid call to set min-dist !");
	}
	SN sn = pc.f();
	SN sn1 = pc1.f();
	i += pc.h() + pc1.a();
	if (matrixMode) {
		if (minDists.Is(pc.Q(), pc1.Q()) == System.Int32.MaxValue) {
			minDists.m(pc.Q(), pc1.Q(), i);
			HZ created = graph.X(sn, sn1);
			Iv(created, 0);
			return created;
		}
		if (minDists.Is(pc.Q(), pc1.Q()) < i) {
			minDists.m(pc.Q(), pc1.Q(), i);
		}
		return null;
	}
	HZ ha;
	ha = sn.i(sn1);
	if (ha == null) {
		ha = graph.X(sn, sn1);
		edgeDist.r((object) ha, (double) i);
		Iv(ha, 0);
		return ha;
	}
	if ((double)edgeDist.r((object) ha) < i) {
		edgeDist.r((object) ha, (double) i);
	}
	return ha;
}

public HWl Ra(HWC pc) {
	SN sn =  pc.f();
	return (HWl)maxDistOfNode.q((object) sn);
}

public void Iv(HZ ha, int i) {
	edgeWeight.y((object) ha, i);
}
/// <summary>
/// An edge with no weight set reads as 0, so initMinDists raises the 0 that t sets on a new edge to
/// any positive value.
/// </summary>
public int w(HZ ha) {
	System.Object o = edgeWeight.q((object) ha);
	if (o == null) {
		return 0;
	}
	return edgeWeight.y((object) ha);
}
/// <summary>
/// True when the matrix holds a finite distance from pc to pc1.
/// </summary>
public bool Iv(HWC pc, HWC pc1) {
	if (!matrixMode) {
		throw new System.Exception("areSeparated in non-matrix mode");
	}
	return minDists.Is(pc.Q(), pc1.Q()) != System.Int32.MaxValue;
}

/// <summary>
/// Makes every predecessor of pc reach every successor of pc1. An existing distance is raised to
/// dist(pred,pc)+dist(pc1,succ)+1; a new pair starts at that sum. Example: 2 and 3 give 6.
/// </summary>
public void Y(HWC pc, HWC pc1) {
	if (!matrixMode)
		throw new System.Exception("separate in non-matrix mode");
	// pred starts at pc itself and then takes the source segment of each incoming edge of pc's
	// node; succ starts at pc1 and then takes each outgoing target. With a zero diagonal, the pair
	// (pc, pc1) gets 0 + 0 + 1 = 1.
	HWC pred = pc;
	SH inEdges = pc.f().pK();
	for (;;) {
		HWC succ = pc1;
		SH outEdges = pc1.f().pu();
		for (;;) {
			int dist = minDists.Is(pred.Q(), succ.Q());
			if (dist != System.Int32.MaxValue) {
				int local = minDists.Is(pred.Q(), pc.Q()) + minDists.Is(pc1.Q(), succ.Q()) + 1;
				if (local > dist) {
					minDists.m(pred.Q(), succ.Q(), local);
				}
			}
			else {
				// A pair with no path gets a new graph edge of weight 0 besides its matrix entry.
				HZ edge = graph.X(pred.f(), succ.f());
				minDists.m(pred.Q(), succ.Q(), minDists.Is(pred.Q(), pc.Q()) + minDists.Is(pc1.Q(), succ.Q()) + 1);
				Iv(edge, 0);
			}
			if (!outEdges.m)
				break;
			succ = Rv(outEdges.s.L);
			outEdges.J();
		}
		if (!inEdges.m)
			break;
		pred = Rv(inEdges.s.j);
		inEdges.J();
	}
}

/// <summary>
/// Each source node with no outgoing Save-labelled edge starts a new segment. The chain then
/// follows the first outgoing C-labelled edge from node to node until none is left, adding each
/// reached node and mapping it to the segment. An unknown type logs and leaves every structure
/// unset.
/// </summary>
private void initSegments(int type, Hoj graphInfo) { 
	zaldaNia.jalsaTro.Algorithms.Graph hp = graphInfo.p();
	HaS C;
	HaS Save;
	short kind;
	switch (type) {
		case 1: 
			C = HaS.bwe;
			Save = HaS.k;
			kind = 1;
			break;
		case 0: 
			C = HaS.L;
			Save = HaS.x;
			kind = 0;
			break;
		default: 
			Sq.i("Constraint Graph Constructor: Unknown type:" + type);
			return;
	}
	graph = new zaldaNia.jalsaTro.Algorithms.Graph();
	segmentOfNode = graph.RY();
	segmentOfOrigNode = hp.RY();
	byn = new ai();
	segmentCount = 0;
	So Sd = hp.Rt();
	while (Sd.m) {
		SN rd = Sd.w;
		HZ X = findOutEdge(rd, Save, graphInfo);
		if (X == null) {
			SN segNode = graph.i();
			HWC a = new HWC(segNode, segmentCount, kind);
			byn.Add(a);
			segmentCount++;
			segmentOfNode.q((object) segNode, (object) a);
			segmentOfOrigNode.q((object) rd, (object) a);
			a.b(rd);
			X = findOutEdge(rd, C, graphInfo);
			while (X != null) {
				SN p = X.L;
				a.b(p);
				segmentOfOrigNode.q((object) p, (object) a);
				// At each chain edge, maxdist and offset are recomputed by Hor.pOp.H from that
				// edge's lp and lH values and the current field.
				a.a(Hor.pOp.H(graphInfo.lp(X), a.a(), 'Ċ', 359));
				a.b(Hor.pOp.H(graphInfo.lH(X), a.h(), 'ǣ', 398));
				X = findOutEdge(p, C, graphInfo);
			}
		}
		Sd.J();
	}
	// Ids run from 0 to segmentCount-1 in creation order, so each segment lands at the index of
	// its own id.
	segments = new HWC[segmentCount];
	HI og = byn.f();
	while (og.m) {
		HWC a = (HWC)og.G;
		segments[a.Q()] = a;
		og.J();
	}
	edgeDist = graph.Rf();
	edgeWeight = graph.Rf();
}

/// <summary>
/// Removes every constraint edge, then re-adds one for each sl-accepted source edge whose label
/// matches type1 (source to target) or type2 (reversed, and winning if both match). Each such edge
/// gets its sb distance and a weight of at least SC.Eb of sZ. Finally it adds each constraint whose
/// a() is not 2.
/// </summary>
private void initMinDists(int type, Hoj graphInfo) { 
	matrixMode = false;
	zaldaNia.jalsaTro.Algorithms.Graph telriVan =  graphInfo.p();
	SH all_edges = graph.RC();
	while (all_edges.m) {
		graph.Q(all_edges.s);
		all_edges.J();
	}
	HaS type1;
	HaS type2;
	// These labels are the pair initSegments does not chain on for the same type, e.g. type 0
	// chains on L and x but constrains on bwe and k.
	switch (type) {
		case 0: 
			type1 = HaS.bwe;
			type2 = HaS.k;
			break;
		case 1: 
			type1 = HaS.L;
			type2 = HaS.x;
			break;
		default: 
			Sq.G((object) this, 1, (object) ("Constraint Graph Constructor: Unknown type:" + type));
			return;
	}
	all_edges = telriVan.RC();
	while (all_edges.m) {
		HZ ha = all_edges.s;
		if (graphInfo.sl(ha)) {
			HWC bn = null;
			HWC bn1 = null;
			if (graphInfo.lG(ha).Je(type1)) {
				bn = Ra(ha.j);
				bn1 = Ra(ha.L);
			}
			if (graphInfo.lG(ha).Je(type2)) {
				bn = Ra(ha.L);
				bn1 = Ra(ha.j);
			}
			if (bn != null && bn1 != null) {
				HZ a = t(bn, bn1, graphInfo.sb(ha));
				int value = SC.Eb(graphInfo.sZ(ha));
				if (w(a) < value) {
					Iv(a, value);
				}
			}
		}
		all_edges.J();
	}
	HI constraints = graphInfo.i();
	while (constraints.m) {
		Haa ha = (Haa)constraints.G;
		if (ha.a() != 2) {
			HWC pc = null;
			HWC pc1 = null;
			if (ha.c().Je(type1)) {
				pc = Ra(ha.e());
				pc1 = Ra(ha.b());
			}
			if (ha.c().Je(type2)) {
				pc = Ra(ha.b());
				pc1 = Ra(ha.e());
			}
			if (pc != null && pc1 != null)
				t(pc, pc1, ha.d());
		}
		constraints.J();
	}
}
/// <summary>
/// Starts from 0 on the diagonal, Int32.MaxValue for pairs with no path and SC.Eb of each edge's
/// distance. It then relaxes every outgoing edge of each node in the order We.G gives; one pass
/// yields longest paths only if that order lists each node after all its predecessors.
/// </summary>
public void NT() {
	Sq.G((object) this, 3, (object) "-----> All Pair Longest Path:");
	matrixMode = true;
	minDists = new HWP(segmentCount);
	int  ic, ic1;
	for (ic = 0; ic < segmentCount; ic++) {
		for (ic1 = 0; ic1 < segmentCount; ic1++) {
			if (ic != ic1) {
				minDists.m(ic, ic1, System.Int32.MaxValue);
			}
			else {
				minDists.m(ic, ic1, 0);
			}
		}
	}
	SH sh = graph.RC();
	while (sh.m) {
		HZ edge = sh.s;
		minDists.m(Rv(edge.j).Q(), Rv(edge.L).Q(), SC.Eb(edgeDist.r((object) edge)));
		sh.J();
	}
	SS order = We.G(graph);
	So nodes = order.D();
	while (nodes.m) {
		SN node = nodes.w;
		int source = Rv(node).Q();
		SH outEdges = node.pu();
		while (outEdges.m) {
			SN targetNode = outEdges.s.L;
			int target = Rv(targetNode).Q();
			int length = minDists.Is(source, target);
			for (int p = 0; p < segmentCount; p++) {
				if (minDists.Is(p, source) < System.Int32.MaxValue) {
					int dist = minDists.Is(p, source) + length;
					// MaxValue means no path, so it must be overwritten although it exceeds any
					// dist; a newly reached pair also gets a graph edge from p's node. E.g. p
					// reaching source at 3 over an edge of 2 makes p to target 5 unless it is
					// already larger.
					if (dist > minDists.Is(p, target) || minDists.Is(p, target) == System.Int32.MaxValue) {
						if (minDists.Is(p, target) == System.Int32.MaxValue) {
							graph.X(segments[p].f(), targetNode);
						}
						minDists.m(p, target, dist);
					}
				}
			}
			outEdges.J();
		}
		nodes.J();
	}
}
/// <summary>
/// Each constraint whose a() is not 1 becomes an HWl keyed by both segments' nodes; a later
/// constraint on the same segment replaces the earlier pair, since Ra(HWC) returns only one.
/// </summary>
private void initMaxDists(int type, Hoj graphInfo) {
	Sq.G((object) this, 5, (object) "Init max-dist graph: ");
	maxDistOfNode = graph.RY();
	HaS type1;
	HaS type2;
	switch (type) {
		case 1: 
			type1 = HaS.L;
			type2 = HaS.x;
			break;
		case 0: 
			type1 = HaS.bwe;
			type2 = HaS.k;
			break;
		default: 
			Sq.G((object) this, 5, (object) ("Constraint Graph Constructor: Unknown type:" + type));
			return;
	}
	HI hs = graphInfo.i();
	while (hs.m) {
		Haa l = (Haa)hs.G;
		if (l.a() != 1) {
			HWC t = null;
			HWC t1 = null;
			if (l.c().Je(type1)) {
				t = Ra(l.e());
				t1 = Ra(l.b());
			}
			if (l.c().Je(type2)) {
				t = Ra(l.b());
				t1 = Ra(l.e());
			}
			if (t != null && t1 != null) {
				HWl pair = new HWl(t, t1, l.d());
				maxDistOfNode.q((object) t.f(), (object) pair);
				maxDistOfNode.q((object) t1.f(), (object) pair);
			}
		}
		hs.J();
	}
}
internal string NH() {
	System.Text.StringBuilder sb = new System.Text.StringBuilder();
	sb.Append("Segments of type: " + segmentType + "\n");
	HI hs = byn.f();
	while (hs.m) {
		sb.Append(HNu.C<object>(hs.G, 14, '\u001D') + "\n");
		hs.J();
	}
	return sb.ToString();
}
/// <summary>
/// Calls O for each edge, so it throws unless NT has run since the last D or G.
/// </summary>
internal string NG() {
	System.Text.StringBuilder sb = new System.Text.StringBuilder();
	sb.Append("Min Dist relations: " + segmentType + "\n");
	SH sh = graph.RC();
	while (sh.m) {
		HZ edge = sh.s;
		HWC source = Rv(edge.j);
		HWC target = Rv(edge.L);
		sb.Append(HNu.C<object>(edge, 182, '¥') + " " + O(source, target) + "\n");
		sh.J();
	}
	return sb.ToString();
}
/// <summary>
/// Returns the first outgoing edge with the label, or null; when several edges match, the rest are
/// ignored.
/// </summary>
private HZ findOutEdge(SN node, HaS type, Hoj graphInfo) {
	SH t = node.pu();
	while (t.m) {
		HZ k = t.s;
		if (graphInfo.lG(k).Je(type)) {
			return k;
		}
		t.J();
	}
	return null;
}
public zaldaNia.jalsaTro.Algorithms.Graph c() {
	return graph;
}
/// <summary>
/// Orders edges by their integer value in the given map, compared through HM.E.
/// </summary>
private sealed class EdgeValueComparer : System.Collections.IComparer {
	private readonly SB values;
	public EdgeValueComparer(SB sb) { 
		values = sb;
	}
	public int Compare(System.Object o, System.Object o1) {
		HZ ha =(HZ)o;
		HZ ha1 = (HZ)o1;
		return HM.E(values.y((System.Object) ha), values.y((System.Object) ha1));
	}
}
}
}
