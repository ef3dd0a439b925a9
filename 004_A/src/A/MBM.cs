/*
 * Fills result from the layout's UG() centre and the node's position through RBM.U.
 */
namespace A {
  internal class MBM:LIM {
    public MBM() {
    }
    public virtual RBM IG(NOM nodeData,OQM context,LBM result) {
      RBM center=context.O().UG();center.U(nodeData.WG(),result);return result;
    }
  }
}
