/*
 * Sizes each node on the grid from per-side counts and answers the Dnn queries from those sizes.
 * a8 visits every node and skips those for which representation.CA is false. For the rest it
 * stores a DnP in a node map and also sets the node's size on the graph. Gf and Gi read that map,
 * so they serve the nodes a8 stored. a9 and db return false, and dA passes the map to DX.
 */
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S 
{
  internal sealed class DnX: Dnn
  {
    private DRL representation;
    private eX sizes;
    private int gridSize;
    [System.Runtime.CompilerServices.SpecialName]
    public void a8(DRL representation) {
      eH.Q(this, "Big Node Model !");
      this.representation=representation;
      KX graph=(KX) representation.p();
      sizes=representation.p().pN();
      eR nodes=representation.p().pL();

      while(nodes.L){
        eP node=nodes.A;
        if(!representation.CA(node)){
          nodes.h();
          continue;
        }
        DnP size = null;
        // counts holds four per-side values. If any exceeds 1, height is the larger of counts[1]
        // and counts[3] and width the larger of counts[0] and counts[2], each lowered by 1;
        // otherwise both are 0. Example: counts 3,1,2,4 give width 2 and height 3.
        int[] counts = representation.CV(node);
        if (counts[0] > 1 || counts[1] > 1 || counts[2] > 1 || counts[3] > 1)
        {
          int height = 0;
          int width = 0;
          if (counts[1] > counts[3])
          {
            height = counts[1];
          }
          else
          {
            height = counts[3];
          }
          if (counts[0] > counts[2])
          {
            width = counts[0];
          }
          else
          {
            width = counts[2];
          }
          if (height > 0)
          {
            height--;
          }
          if (width > 0)
          {
            width--;
          }
          size=new DnP(width, height);
        }
        else
        {
          size=new DnP(0, 0);
        }
        sizes.h(node,size);
        // Both values are cells times gridSize plus half a cell by integer division. With gridSize
        // 10, width 2 gives 25, and a node of 0 cells gets 5 on both.
        graph.H(node,size.N*gridSize+gridSize/2,size.h*gridSize+gridSize/2);
        nodes.h();
      }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool a9 (  ) {
      return false;
    }

    public bool Ge (eP node) {
      return representation.CA(node);
    }

    public int Gf (eP node) {
      DnP size=(DnP) sizes.u(node);
      return size.N;
    }

    public int Gi (eP node) {
      DnP size=(DnP) sizes.u(node);
      return size.h;
    }

    public bool Gd (eP node) {
      return Ge(node);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg (  ) {
      return 1;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh (  ) {
      return 1;
    }

    public bool db (  ) {
      return false;
    }

    public int Gb (eP node) {
      return 0;
    }

    public int GA (eP node) {
      return 0;
    }

    public void dA (  ) {
      representation.p().DX(sizes);
    }

    public DnX(int gridSize) {
      this.gridSize=gridSize;
    }
  }
}
