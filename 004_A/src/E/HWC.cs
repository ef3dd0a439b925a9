/*
 * Holds one segment of a chain: its original nodes in list P, the constraint-graph node that
 * stands for it, an id used as a matrix index and a kind of 0 or 1. It also holds left and right
 * neighbour segments, which E sets together, and the integers dist, maxdist and offset, which
 * callers read and write through the short accessors.
 */
namespace E {

internal sealed partial class HWC {
private SN node;
private SN refNode;
private int id;
private short kind;
private HWC left;
private HWC right;
private int dist;
private int maxdist;
private int offset;
public HWC(SN s, int id, short kind) {
	node       = s;
	this.id    = id;
	this.kind  = kind;
	P = new ai();
}
public void b(SN s) {
	P.Add(s);
}
public SN l() {
	return refNode;
}
public void a(SN s) {
	refNode = s;
}
public SN f() {
	return node;
}
public int Q() {
	return id;
}

public short g() {
	return kind;
}

public bool b() {
	return kind == 1;
}

public bool n() {
	return kind == 0;
}
public void E(HWC l, HWC r) {
	left = l;
	right = r;
}

public HWC i() {
	return left;
}

public HWC d() {
	return right;
}

public SN e() {
	return (SN)P.P;
}

public SN j() {
	return (SN)P.R;
}

public ai m() {
	return P;
}

public int k() {
	return dist;
}

public void c(int value) {
	dist = value;
}
/// <summary>
/// Joins the text of each node in P with '-', so three nodes print as n1-n2-n3 and an empty P
/// prints an empty string.
/// </summary>
public override System.String ToString() {
	System.Text.StringBuilder r = new System.Text.StringBuilder();
	System.String space = System.String.Empty;
	SI s = P.g();
	while (s.HasNext) {
		r.Append(space);
		r.Append(s.F());
		space = "-";
	}
	return r.ToString();
}

public int a() {
	return maxdist;
}

public void a(int r) {
	maxdist = r;
}

public int h() {
	return offset;
}

public void b(int index) {
	offset = index;
}
}
}
