/*
 * Assigns a layer to each node of the graph, starting from a set of start nodes. It then records
 * each edge whose J end ended up in a higher layer than its Q end and passes that edge to
 * graph.JC. Start nodes come from a node provider stored on the graph under StartNodesKey.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A {
  public class BfsLayerer : RYC, SYC {
    public static readonly object StartNodesKey = new object();

    public BfsLayerer() { }

    public virtual int YF(OFC graph, OCC layers, XGC reversedEdges) {
      if (graph.IB) {
        return 0;
      }
      GCC startNodeProvider = graph.LC(StartNodesKey);
      ABC startNodes = new ABC();
      if (startNodeProvider != null) {
        for (SCC sCC = graph.AB(); sCC.J; sCC.Q()) {
          if (startNodeProvider.K(sCC.LC)) {
            startNodes.K(sCC.LC);
          }
        }
      }
      // With no provider, or none of its nodes selected, each connected component contributes its
      // nodes whose SC is zero. A component with none of them still contributes its VB node, so
      // every component gets at least one start.
      if (startNodes.Q) {
        ABC[] components = GraphConnectivity.GetComponents(graph);
        for (int j = 0; j < components.Length; j++) {
          bool flag = false;
          for (SCC sCC = components[j].XB(); sCC.J; sCC.Q()) {
            if (sCC.LC.SC != 0) {
              continue;
            }
            startNodes.K(sCC.LC);
            flag = true;
          }
          if (!flag) {
            startNodes.K(components[j].VB());
          }
        }
      }
      ABC[] layerLists = TV.G((Graph)graph, startNodes, layers);
      // reversedEdges is cleared first, so afterwards it holds only the edges from this call. The
      // return value is the number of layer lists.
      reversedEdges.Clear();
      for (VGC cursor = graph.KB(); cursor.J; cursor.Q()) {
        KGC edge = cursor.EC;
        if (layers.W(edge.J) > layers.W(edge.Q)) {
          reversedEdges.MC(edge);
          graph.JC(edge);
        }
      }
      return layerLists.Length;
    }

    public virtual void SF(OFC graph, BSC layers, CSC layoutData) {
      new DSC(this).SF(graph, layers, layoutData);
    }
  }
}
