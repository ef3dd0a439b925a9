/*
 * Hands the node position and res to hR on the context graph's io vector.
 */
namespace O {
  using hI = ic.YS;

  internal sealed class AAF : oy {
    internal static byte[] O;

    public AxA W(hM edge, oc context, AxD res) {
      AxA target = context.d().io();
      target.hR(edge.gp(), res);
      return res;
    }
  }
}
