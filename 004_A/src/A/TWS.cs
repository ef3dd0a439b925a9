using System;
namespace A {
  internal class TWS : HGS {
    private KGS graph;
    private int fixedValue;
    private int nodeSize;
    private int maxCount;
    public TWS(int size){
      nodeSize = size;
    }
    public virtual bool V(){
      return false;
    }
    public virtual void F(KGS layoutGraph){
      HDC.T((object) this, (object) "Kandinsky Node Model !");
      this.graph = layoutGraph;
      maxCount = 1;
      // The graph returned by Q() must be an FZE, or this cast throws.
      FZE baseGraph = (FZE) layoutGraph.Q();
      REE cursor = layoutGraph.Q().IS();
      while (cursor.O) {
        KSE node = cursor.RE;
        if (layoutGraph.R(node)) {
          baseGraph.TN(cursor.RE, nodeSize * 1.5, nodeSize * 1.5);
          int[][] counts = layoutGraph.L(node);
          // Only columns 0 and 2 of the four rows are read. Because the maximum starts at 1, it is
          // at least 1 after F and I() is at least 2. Example: nodeSize 10 sizes a node 15 by 15,
          // and a top count of 3 makes I() return 6.
          maxCount = Math.Max(maxCount, counts[0][0]);
          maxCount = Math.Max(maxCount, counts[1][0]);
          maxCount = Math.Max(maxCount, counts[2][0]);
          maxCount = Math.Max(maxCount, counts[3][0]);
          maxCount = Math.Max(maxCount, counts[0][2]);
          maxCount = Math.Max(maxCount, counts[1][2]);
          maxCount = Math.Max(maxCount, counts[2][2]);
          maxCount = Math.Max(maxCount, counts[3][2]);
        }
        cursor.G();
      }
      fixedValue = 2;
    }
    public virtual bool D(KSE node){
      return this.graph.R(node);
    }
    public virtual int H(KSE node){
      return fixedValue;
    }
    public virtual int U(KSE node){
      return fixedValue;
    }
    public virtual bool J(KSE node){
      return D(node);
    }
    public virtual double I(){
      return 2 * maxCount;
    }
    public virtual int Z(){
      return 2;
    }
    public virtual bool Q(){
      return true;
    }
    public virtual int O(KSE node){
      return maxCount;
    }
    public virtual int G(KSE node){
      return maxCount;
    }
    public virtual void M(){}
  }
}
