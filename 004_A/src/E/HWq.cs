/*
 * Compacts two segment graphs in turns. For each graph, C rebuilds the min-distance edges, then
 * sweeps the segments by their neighbours' positions, adding a separation of 1 between segments
 * that become adjacent. It then hands the graph to the solver that mode selects. HT repeats this
 * on alternating graphs until the total edge length stops falling; pRm events, the pRz comparer
 * and the pUQ sweep list serve the sweep.
 */
namespace E {

internal sealed partial class HWq:HoM {
private int mode = 1;
public HWq() {
}

public int a() {
	return mode;
}

public void a(int value) {
	mode = value;
}
public void HT(Hoj info, HWu graph1, HWu graph2) {
	HWG hwg = new HWG(graph1, graph2);
	hwg.a(info);
	// n holds the previous pass's energy; starting at Int32.MaxValue makes the first pass always
	// lead to a second unless HWG.B returns that maximum.
	int n = System.Int32.MaxValue;
	int nsegm = 0;
	int nstate= 1;
	int nenergy = 0;
	bool queueLabelReTraverse = true;
	while (queueLabelReTraverse) {
		Sq.u(this, "New Iteration: " + nstate);
		queueLabelReTraverse = false;
		// State 1 compacts graph2 and queues state 0; state 0 compacts graph1 and queues state 1.
		// The loop ends after the first pass whose energy is not lower than the one before, e.g.
		// energies 100, 90, 90 stop after the third pass.
		switch (nstate) {
			case 1: 
				nsegm = 0;
				C(info, graph2, HaS.L);
				nenergy = HWG.B(info, graph1, graph2);
				if (nenergy < n) {
					queueLabelReTraverse = true;
				}
				n = nenergy;
				break;
			case 0: 
				nsegm  = 1;
				C(info, graph1, HaS.bwe);
				nenergy = HWG.B(info, graph1, graph2);
				if (nenergy < n) {
					queueLabelReTraverse = true;
				}
				n = nenergy;
				break;
		}
		nstate = nsegm;
		Sq.u(this, "Total Edge Length: " + nenergy);
	}
}
public void C(Hoj xS, HWu fi, HaS gi) {
	// D re-runs initMinDists, which drops every constraint edge first, so separations from an
	// earlier pass do not carry over.
	fi.D();
	ai events = a(fi.NC());
	HI Q = events.f();
	pUQ sweep = new pUQ(fi);
	// Events come sorted; a start inserts its segment into the sweep list and pairs it with its
	// lower and upper neighbours there, and an end removes it.
	while (Q.m) {
		pRm ev = (pRm)Q.G;
		switch (ev.b()) {
			case 0:
				HWC hi = ev.c();
				HWC[] gg = sweep.L(hi);
				HWC ii = gg[0];
				HWC qq = gg[1];
				// A separation of 1 from the lower to the higher segment is added only when their
				// dist values differ and t finds no direct edge joining them.
				if (ii != null && ii.k() != hi.k() && !t(xS, ii, hi)) {
					fi.t(ii, hi, 1);
				}
				if (qq != null && hi.k() != qq.k() && !t(xS, hi, qq)) {
					fi.t(hi, qq, 1);
				}
				break;
			case 1:
				sweep.Q(ev.c());
				break;
		}
		Q.J();
	}
	// Modes 0, 1 and 2 run HoZ, HoF and HaB on fi; any other mode runs no solver.
	switch (mode) {
		case 0: 
			HoZ hoz = new HoZ();
			hoz.L(fi);
			return;
		case 1: 
			HoF hof = new HoF();
			hof.u(fi);
			return;
		case 2: 
			HaB hab = new HaB();
			hab.a(true);
			hab.a(fi);
			return;
		default:
			return;
	}
}

/// <summary>
/// Makes two events per segment, a start at its left neighbour's dist and an end at its right
/// neighbour's dist, then sorts the list with pRz.
/// </summary>
protected ai a(HI segments) {
	ai events = new ai();
	while (segments.m) {
		HWC segment = (HWC)segments.G;
		events.Add(new pRm(segment.i().k(), 0, segment));
		events.Add(new pRm(segment.d().k(), 1, segment));
		segments.J();
	}
	events.Hq(new pRz(this));
	return events;
}
/// <summary>
/// True when one segment's right neighbour is the other's left neighbour and an edge leads from j()
/// of the first to e() of the second; otherwise false.
/// </summary>
protected static bool t(Hoj T, HWC C, HWC c) {
	if (C.d() == c.i()) {
		return C.j().i(c.e()) != null;
	}
	if (c.d() == C.i()) {
		return c.j().i(C.e()) != null;
	}
	return false;
}

internal static System.DateTime e(short seed, int key) {
	System.DateTime result = default(System.DateTime);
	int square = 0;
	int round = 0;
	byte[] table1 = Hoo.tl;
	byte[] table2 = oq.YB.tK;
	char[] table3 = vd.Be;
	int state = 9;
	while (true) {
		switch (state) {
			case 9:
				round = 0;
				state = table1[173] - table1[54];
				break;
			case 0:
				state = (((seed ^ key) - 13) ^ round) == 0 ? 7 : 2;
				break;
			case 2:
				result = default(System.DateTime);
				state = 8;
				break;
			case 3:
				state = 0;
				break;
			case 4:
			case 11:
				return result;
			case 5:
				state = square % 2 != 0 ? table3[201] - 39142 : 11;
				break;
			case 6:
				state = 8;
				break;
			case 7:
			case 10:
				result = System.DateTime.Now;
				state = 8;
				break;
			case 8:
				round++;
				square = seed * seed;
				square = seed + square;
				state = table2[3] / 5;
				break;
			default:
				state = 9;
				break;
		}
	}
}
/// <summary>
/// A sweep event: a position, a kind of 0 for start or 1 for end, and the segment it belongs to.
/// </summary>
internal sealed class pRm {
	private double position;
	private int kind;
	private HWC segment;
	
	public pRm(double nr, int nr1, HWC pc) {
		segment  = pc;
		position = nr;
		kind = nr1;
	}
	public double a() {
		return position;
	}
	public int b() {
		return kind;
	}
	public HWC c() {
		return segment;
	}
	public override System.String ToString() {
		switch (kind) {
			case 0:  
				return "S: " + position + " " + segment;
			case 1: 
				return "E: " + position + " " + segment;
		}
		return null;
	}
}
public sealed class pRz : System.Collections.IComparer {
	private readonly HWq owner;
	/// <summary>
	/// Orders by position, then puts starts before ends, then orders by segment dist. Because
	/// starts come first, a segment ending at 5 is still listed when another starting at 5 is
	/// inserted, so the two still get a separation.
	/// </summary>
	public int Compare(System.Object nr, System.Object nr1) {
		pRm OOOc = (pRm)nr;
		pRm Oc   = (pRm)nr1;
		if (OOOc.a() < Oc.a()) {
			return -1;
		}
		if (OOOc.a() > Oc.a()) {
			return 1;
		}
		if (OOOc.b() == 0 && Oc.b() == 1) {
			return -1;
		}
		if (OOOc.b() == 1 && Oc.b() == 0) {
			return 1;
		}
		if (OOOc.c().k() < Oc.c().k()) {
			return -1;
		}
		if (OOOc.c().k() > Oc.c().k()) {
			return 1;
		}
		return 0;
	}
	internal pRz(HWq oooc) {
		owner = oooc;
	}
}
internal sealed partial class pUQ {
	internal HWu graph;
	internal pUQ(HWu hwu) { 
		J = new ai();
		graph = hwu;
	}
	/// <summary>
	/// Walks the list, kept in ascending dist, to the first entry whose dist is at least pc's and
	/// inserts pc before it. Returns the last entry below pc and that entry, either null at an end.
	/// E.g. dists 2, 4, 7 and a pc of dist 4 give neighbours 2 and the old 4.
	/// </summary>
	public HWC[] L(HWC pc) {
		HWC[] pcs = new HWC[2];
		pcs[0] = null;
		pcs[1] = null;
		Hu t = J.q;
		Hu x = null;
		while (t != null) {
			HWC  current = (HWC)J.HN(t);
			if (current.k() >= pc.k()) {
				break;
			}
			x = t;
			t = J.HH(t);
		}
		J.M((object) pc, t);
		if (x != null) {
			pcs[0] = (HWC)J.HN(x);
		}
		if (t != null) {
			pcs[1] = (HWC)J.HN(t);
		}
		return pcs;
	}
	public void Q(HWC pc) {
		J.Remove((object) pc);
	}
}
}
}
