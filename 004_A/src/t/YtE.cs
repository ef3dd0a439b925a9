/*
 * Counts how often each node port is used in a layout and splits the ports into those below their
 * capacity and those at or above it. X returns the YtE cached for the layout, or builds one from
 * the layout's port data and stores it in the cache if one is registered. O then records each use,
 * and b and a compare the counts with each entry's h value.
 */
namespace T
{
    internal sealed class YtE
    {
        /// <summary>
        /// Key under which layout.X holds the cache of YtE instances.
        /// </summary>
        internal static readonly object P = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
        public static YtE X(fU layout)
        {
            vq cache = (vq)(object)layout.X.mg(P);
            YtE info = cache != null ? (YtE)cache.S(layout) : null;
            // X returns null when no port data provider is registered or the provider yields no
            // ports. If there is no cache under P, a new YtE is built on every call, so counts
            // recorded by O are lost between calls.
            if (info == null)
            {
                Yl provider = layout.X.mg(pv.t);
                if (provider != null)
                {
                    pv ports = (pv)provider.S(layout);
                    if (ports != null)
                    {
                        info = new YtE(ports);
                        cache?.U(layout, info);
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Maps each port to the number of times O has recorded it. A port never passed to O has no
        /// entry.
        /// </summary>
        private readonly vA usage;
        private pv nodePorts;

        private YtE(pv ports)
        {
            nodePorts = ports;
            usage = new vU();
        }

        /**
     * Gets the ports that are unused or used fewer times than their capacity.
     */

        public vk b()
        {
            vv hord = new vv();
            if (nodePorts != null)
            {
                vY n = nodePorts.k;
                while (n.T)
                {
                    pv.sR ep = (pv.sR)n.J();
                    pp p = ep.p;
                    int? k = (int?)usage.mq(p);
                    // A missing count means the port was never used, so it counts as available.
                    // With h = 2, a count of 1 puts the port here, and a count of 2 moves it to
                    // a().
                    if (k == null || ep.h > fR.n(k))
                    {
                        hord.Add(p);
                    }
                }
            }

            return hord;
        }

        /**
     * Gets the ports that are used at least as many times as their capacity.
     */

        public vk a()
        {
            vv hrod = new vv();
            if (nodePorts != null)
            {
                vY n = nodePorts.k;
                while (n.T)
                {
                    pv.sR ep = (pv.sR)n.J();
                    pp p = ep.p;
                    int? k = (int?)usage.mq(p);
                    // This test is the exact negation of the one in b(), so each entry lands in
                    // exactly one of the two lists.
                    if (k != null && ep.h <= fR.n(k))
                    {
                        hrod.Add(p);
                    }
                }
            }

            return hrod;
        }

        public void O(pp port)
        {
            if (usage.mI(port))
            {
                int? k = (int?)usage.mq(port);
                usage.R(port, fR.n(k) + 1);
            }
            else
            {
                usage.R(port, 1);
            }
        }
    }
}
