/*
 * Collects every graph edge for which K returns non-null. The scan is bracketed by context calls
 * Av before it and AX after it, and static l builds a finder and runs it once.
 */
namespace l
{
    internal sealed partial class FJr {
        private FJF J;

        private zaldaNia.jalsaTro.Algorithms.Graph d;

        private FJu j;

        public FJr(FJF context) {
            J = context;
            d = J.d();
            j = J.e();
        }

        public static uW l(FJF context) {
            FJr finder = new FJr(context);
            return finder.N();
        }

        public uW N() {
            uW result = new uW();
            J.Av();
            Fz[] edges = d.OO();
            for (int index = 0; index < edges.Length; index++) {
                if (K(edges[index]) != null) {
                    result.Add(edges[index]);
                }
            }
            // AX is reached only if no K call has thrown.
            J.AX();
            return result;
        }
    }
}
