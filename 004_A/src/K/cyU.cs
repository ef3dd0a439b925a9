/*
 * Holds the state and helpers of a planarization step: the comparers DAO, DAD and DAF, a DAG
 * measure, a cyS instance, and the settings x and cnn, where cnn defaults to 50. The accessors g,
 * d3 and d4 throw until s becomes true. KM, XJ, cV and C are overridable steps and debugging
 * hooks; the hooks write through HO.u(0, ...).
 */
using System;
using System.Collections;

namespace k   {
internal partial class cyU : cyg
{
  /// <summary>
  /// Helper Object to sort Edges by their position in a list
  /// </summary>
  public sealed partial class DAO : IComparer
  {

    /// <summary>
    /// T has to be set through a before any sort, since Compare reads it.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void a(HU order) { T = order; }
    /// <summary>
    /// Comparator of Edges by their position in the cyclic order.
    /// </summary>
    public int Compare(object first, object second)
    {
      Hd firstEdge = (Hd) first;
      Hd secondEdge = (Hd) second;
      // Edges are ordered by their indices in T, so an edge at index 2 sorts before one at index
      // 5.
      return Hl.h(T.IndexOf(firstEdge), T.IndexOf(secondEdge));
    }
  }
  protected DAO cnj;
  protected DAD R;
  protected DAF W;
  protected cyX w;
  protected zaldaNia.jalsaTro.Algorithms.Graph cnk;
  protected bool s = false;
  protected cyS r;
  protected Hj cnl;
  protected Hd y = null;
  protected Hg H = null;
  protected Hg M = null;
  protected Hg cnm  = null;
  private bool x;
  private int cnn = 50;
  /// <summary>
  /// creates new instance.
  /// Init members and InnerClasses
  /// </summary>
  public cyU()
  {
    // Creates one helper of each nested type plus a cyS; w, cnk and the node fields stay unset
    // here.
    cnj = new cyU.DAO();
    R = new cyU.DAD();
    W = new cyU.DAF();
    cnl = new cyU.DAG();
    r = new cyS();
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual bool c()
  {
    return x;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public virtual void c(bool value)
  {
    x = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual int d()
  {
    return cnn;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public virtual void a(int value)
  {
    cnn = value;
  }

  [System.Runtime.CompilerServices.SpecialName]
  public virtual HU g()
  {
    // g, d3 and d4 all check the same flag s, so none of G, M or cnm can be read before s is true,
    // whichever message is thrown.
    if(s == false)
      //Execution Order was changed
      throw new Exception
        ("Invalid Execution Order: call \'createPlanarization\' first!");
    return G;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public virtual Hg d3()
  {
    if(s == false)
      // Execution Order was changed
      throw new Exception
        ("Invalid Execution Order: call \'assignUpward\' first!");
    return M;
  }
  [System.Runtime.CompilerServices.SpecialName]
  public virtual Hg d4()
  {
    if(s == false)
      // Execution Order was changed
      throw new Exception
        ("Invalid Execution Order: call \'assignUpward\' first!");
    return cnm;
  }

  /// <summary>
  /// Clears both node maps, then assigns to every node the incident edge
  /// whose other end lies on the first or on the second side of its cell.
  /// </summary>
  protected virtual void KM(He firstSide, He secondSide, Ht planarization) {
	  // The first pass writes null for every node, so a node with no matching edge ends up mapped
	  // to null.
	  HN nodes = planarization.R();
	  while ( nodes.j) {
		  Hg node = nodes.W;
		  firstSide.D(node, null);
		  secondSide.D(node, null);
		  nodes.G();
	   }
	  HN cursor = planarization.R();
	  while ( cursor.j) {
		  Hg node = cursor.W;
		  cK cell = planarization.p(node);
		  HK edges = node.j();
	      while ( edges.j) {
			  Hd edge = edges.Q;
			  // A node equal to planarization.N never gets a first-side edge, and one equal to the
			  // u of the cN view never gets a second-side edge; an edge matching both sides goes
			  // only to firstSide because of the else.
			  if ((object)node != (object)planarization.N
			      && (object)edge.C(node) == (object)planarization.n(cell).N) {
				  firstSide.D(node, edge);
			  }
			  else if ((object)node != (object)((cN)planarization).u
			      && (object)edge.C(node) == (object)planarization.L(cell).N) {
				  secondSide.D(node, edge);
			  }
	      edges.G();
	   }
		   cursor.G();
	   }
   }
  protected virtual void XJ() {
	  // Passes every edge of cnk to w.B in the order of the HU built from cnk.Hq().
	  HU edgeList = new HU(cnk.Hq());
	  HK edges = edgeList.Y();
	  while ( edges.j) {
		   w.B(edges.Q);
		  edges.G();
	   }
   }
  /// <summary>
  /// hook-ing per default
  /// </summary>
  public virtual void Xz() { }

  protected virtual void cV(HQ setOne, HQ setTwo) {
	  // Prints both sets by index, then every edge of G under the hidden-edges heading.
	  HO.u(0, "EDGE PARTITION RESULT");
	  HO.u(0, "SET ONE");
	  for (int index = 0; index < setOne.j; index++) {
		  HO.u(0, " edge: " + setOne.V(index));
	  }
	  HO.u(0, "SET TWO");
	  for (int index = 0; index < setTwo.j; index++) {
		  HO.u(0, " edge: " + setTwo.V(index));
	  }
	  HO.u(0, "HIDDEN EDGES");
	  HK hidden = G.Y();
	  while ( hidden.j) {
		  HO.u(0, " edge: " + hidden.Q);
		  hidden.G();
	  }
   }
  /// <summary>
   /// Hook-Method outputs middle info for debugging
   /// </summary>
   protected virtual void C(He firstSets, He secondSets, Hj incoming, Hj outgoing) {
	  HO.u(0, "INCIDENT EDGES");
	  HN nodes = cnk.Hg();
	  while ( nodes.j) {
		  Hg node = nodes.W;
		  HO.u(0, " Node: " + node + " ->: " + ((Hd)outgoing.F(node)));
		  HO.u(0, " Node: " + node + " <-: " + ((Hd)incoming.F(node)));
		  // A null list skips printing for that set only, and the other set is still printed.
		  HU edgeList = (HU)firstSets.F(node);
		  if  (edgeList != null) {
			  HK edges = edgeList.Y();
			  while ( edges.j) {
				  HO.u(0, "  MIS1: Node: " + node + " Edge: " + edges.Q);
				  edges.G();
			   }
		   }
		  edgeList = (HU)secondSets.F(node);
		  if  (edgeList != null) {
			  HK edges = edgeList.Y();
			  while ( edges.j) {
				  HO.u(0, "  MIS2: Node: " + node + " Edge: " + edges.Q);
				  edges.G();
			   }
		   }
		  nodes.G();
	   }
   }

public sealed partial class DAD : IComparer
{
  internal Hg D;
  internal int[] P;
  [System.Runtime.CompilerServices.SpecialName]
  public void a(int[] value) { P=value; }
  [System.Runtime.CompilerServices.SpecialName]
  public void a(Hg value) { D=value; }
}
public sealed partial class DAF : IComparer
{
  internal Hg e;
  internal int[] r;
  [System.Runtime.CompilerServices.SpecialName]
  public void a(Hg value) { e=value; }
  [System.Runtime.CompilerServices.SpecialName]
  public void a(int[] value) { r=value; }
}
private sealed class DAG : eK
{
  /// <summary>
  /// Every item gets the same value, 1.
  /// </summary>
  public override int M(object item) {
    return 1;
  }
}
} // internal class cyU
} // namespace k
