/*
 * Works through the nodes of graph A in rounds. hJ gathers every node into H, and each round cr
 * fills C from a list before Nh is called with H, C, cnp and result, until H.H holds. fu must run
 * first, because it sets A and allocates the arrays and lists that hJ and a use. a picks an
 * element of a list at an index drawn from a yN built with F.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace k {
  internal partial class cyS
  {
	protected zaldaNia.jalsaTro.Algorithms.Graph A;
	protected bool cno = false;
	protected int[] l;
	protected bool[] j;
	protected HQ H;
	protected HQ cnp;
	protected HQ C;
	protected yN cnq;
	/// <summary>
	/// Sets the graph and allocates the work lists.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public virtual void fu(zaldaNia.jalsaTro.Algorithms.Graph value)
	{
	  A = value;
	  l = new int [value.S];
	  j = new bool[value.S];
	  H = new Xc(value.S);
	  cnp = new Xc(value.S);
	  C = new Xc(value.S);
	  cnq = new yN(F);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public virtual void a(bool value)
	{
	  cno = value;
	}

	public virtual void hJ(Ht result) {
	  this.cU();
	  result.Clear();
	  H.Clear();
	  HN nodes = A.Hg();
	  while ( nodes.j) {
		   H.Add(nodes.W);
		  nodes.G();
	   }
	  if (H.H) {
		return;
	  }
	  cr(H, C);
	  if (C.H) {
		throw new Exception
			("Graph consists only of directed circles");
	  }
	  Nh(H, C, cnp, result);
	  // Each round first tries cnp and falls back to all of H only if C.H still holds; if it holds
	  // after both, the graph is reported as containing a directed circle.
	  while ( H.H==false) {
		  cr(cnp, C);
		  if (C.H) {
			cr(H, C);
		  }
		  if (C.H) {
			throw new Exception
			  ("Graph contains a "
			  +"directed circle"
			 );
		  }
		 Nh(H, C, cnp, result);
	   }
	}

	/// <summary>
	/// random bag semantics
	/// </summary>
	/// <param name="list">
	/// preceeding level.
	/// </param>
	/// <returns>
	/// random Node in list
	/// </returns>
	protected virtual Hg a(HQ list) {
	  if (list.j == 0) {
		   throw new Exception
			  ("Given an empty list!");
		 
	   }
	  int index = cnq.Kl(list.j);
	  return (Hg )list.V(index);
	}
protected long F =1306737;
  }
} // namespace k
