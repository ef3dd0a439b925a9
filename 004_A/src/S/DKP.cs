/*
 * Fills in edge lengths still at 0 or 50. A positive per-edge value from the DDX.cdd provider is
 * used, otherwise settings.q(). Any other preset length, such as one set by DKM, stays unchanged.
 */
namespace S {
    internal sealed class DKP : DDD {
        private DDX settings;
        internal DKP(DDX settings) {
            this.settings = settings;
        }
        public void wR(DDe context, DDK layoutData) {
            Db lengthProvider = layoutData.@do().Od(DDX.cdd);
            eD edges = layoutData.@do().pj();
            while (edges.L) {
                Dz edge = edges.h;
                DDK.NdL edgeData = (DDK.NdL)layoutData.Au(edge);
                if (edgeData.al() == 0d || edgeData.al() == 50d) {
                    double length = settings.q();
                    if (lengthProvider != null) {
                        // Zero or negative provider values fall back to settings.q().
                        int providedLength = lengthProvider.m(edge);
                        if (providedLength > 0) {
                            length = providedLength;
                        }
                    }
                    edgeData.a(length);
                }
                ((Df)edges).h();
            }
        }
    }
}
