/*
 * Gives every node a fixed size of 2 and derives spacing values from the busiest node side. a8
 * sizes each node for which representation.CA is true to 1.5 grid cells square. It takes maxEdges
 * as the largest of counts[i][0] and counts[i][2] over the four sides, starting from 1. bg, Gb and
 * GA depend on maxEdges, so a8 must run first; before it, Gf and Gi return 0.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

#pragma warning disable "618"

namespace S
{
  internal sealed class Dns: Dnn
  {
    private DRL representation;
    private int nodeSize;
    private int gridSize;
    private int maxEdges;

    public Dns(int gridSize) {
      this.gridSize=gridSize;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool a9 (  ) {
      return false;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void a8(DRL representation) {
      eH.Q(this, "Kandinsky Node Model !");
      this.representation=representation;
      maxEdges=1;
      KX graph=(KX) representation.p();
      eR nodes=representation.p().pL();

      while(nodes.L){
        eP node=nodes.A;
        if(representation.CA(node)){
          // gridSize*1.5 is a double, so gridSize 10 sets 15 by 15.
          graph.H(nodes.A,gridSize*1.5,gridSize*1.5);
          int[][] counts = representation.CG(node);

          // Only entries 0 and 2 of each side's counts are compared. Example: a largest value of 3
          // makes bg 6 and Gb and GA 3; when no count exceeds 1, maxEdges stays 1 and bg is 2.
          maxEdges= System.Math.Max(maxEdges,counts[0][0]);
          maxEdges= System.Math.Max(maxEdges,counts[1][0]);
          maxEdges= System.Math.Max(maxEdges,counts[2][0]);
          maxEdges= System.Math.Max(maxEdges,counts[3][0]);
          maxEdges= System.Math.Max(maxEdges,counts[0][2]);
          maxEdges= System.Math.Max(maxEdges,counts[1][2]);
          maxEdges= System.Math.Max(maxEdges,counts[2][2]);
          maxEdges= System.Math.Max(maxEdges,counts[3][2]);
        }
        nodes.h();
      }
      nodeSize=2;
    }

    public bool Ge (eP node) {
      return representation.CA(node);
    }

    public int Gf (eP node) {
      return nodeSize;
    }

    public int Gi (eP node) {
      return nodeSize;
    }

    public bool Gd (eP node) {
      return Ge(node);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public double bg (  ) {
      return 2*maxEdges;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public int bh (  ) {
      return 2;
    }

    public bool db (  ) {
      return true;
    }

    public int Gb (eP node) {
      return maxEdges;
    }

    public int GA (eP node) {
      return maxEdges;
    }

    public void dA (  ) {
    }
  }
}
