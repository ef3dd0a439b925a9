/*
 * Allocates the working storage of cyO from the graph given to the constructor: two list arrays
 * and two double arrays with one slot for each value from 0 to graph.Y, two list arrays with one
 * slot per index below graph.h, and a node array of graph.S + 1 entries. Every list is created
 * with capacity graph.h. The three nested comparers only receive a node and an int array through
 * their setters here, and the accessors hand out S, cnw and D.
 */
using System.Collections;

using zaldaNia.jalsaTro.Algorithms;

namespace k   {
internal sealed partial class cyO
{
  internal sealed partial class DAe : IComparer
  {
	private Hg e;
	private int[] W;
	[System.Runtime.CompilerServices.SpecialName]
	public void a(Hg value) { e=value; }
	[System.Runtime.CompilerServices.SpecialName]
	public void a(int[] value) { W=value; }
  }
  internal sealed partial class DAN : IComparer
  {
	private Hg L;
	private int[] t;
	[System.Runtime.CompilerServices.SpecialName]
	public void a(Hg value) { L=value; }
	[System.Runtime.CompilerServices.SpecialName]
	public void a(int[] value) { t=value; }
  }
  internal sealed partial class DAQ : IComparer
  {
	private int[] n;
	[System.Runtime.CompilerServices.SpecialName]
	public void a(int[] value) { n=value; }
  }
  private Xc[] cns;
  private double[] cnt;
  private Xc[] u;
  private double[] cnu;
  private Hg[] cnv;
  private Xc[] W;
  private Xc[] F;
  private Xc S;
  private Xc cnw;
  private Hj cnx;
  private DAe H;
  private DAN cnr;
  private DAQ Q;
  private zaldaNia.jalsaTro.Algorithms.Graph N;
  public cyO(zaldaNia.jalsaTro.Algorithms.Graph graph, 
	     Hj sep) {
	N = graph;
	cnx = sep;
	int edgeNum = 
	  graph.h;
	// rankNum is one more than graph.Y, so indices 0 through graph.Y are valid; with graph.Y = 2,
	// cns, cnt, u and cnu each get three slots.
	int rankNum = 
	  graph.Y + 1;
	cns = new Xc[rankNum];
	cnt = new double[rankNum];
	u = new Xc[rankNum];
	cnu = new double[rankNum];
	int i = 0;
	while (i < rankNum) {
	  cns[i] = new Xc(edgeNum);
	  u[i] = new Xc(edgeNum);
	  i++;
	}
	F = new Xc[edgeNum];
	W = new Xc[edgeNum];
	int n = 0;
	while (n < graph.h) {
	  F[n] = new Xc(edgeNum);
	  W[n] = new Xc(edgeNum);
	  n++;
	}
	D = new HU();
	cnv = new Hg[graph.S + 1];
	H = new DAe();
	cnr = new DAN();
	Q = new DAQ();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public HQ d()
  {
	return S;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public HQ b()
  {
	return cnw;
  }
  
  [System.Runtime.CompilerServices.SpecialName]
  public HU c()
  {
	return D;
  }

  public void Y() {
  }

}
} // namespace k
