namespace A
{
    /// <summary>
    /// Contains port information for nodes that have been assigned to ports.
    /// </summary>
    internal class ERC
    {
        private readonly IVC portUsage;
        private THE portsProvider;

        /// <summary>
        /// Instantiates a new port information for the specified node ports info provider.
        /// </summary>
        private ERC(THE provider)
        {
            this.portsProvider = provider;
            portUsage = new VAC();
        }

        /// <summary>
        /// Returns the port information for the specified node.
        /// The information is cached in the data provider of the graph if one is registered.
        /// Returns <code>null</code> if the node has no port information.
        /// </summary>
        public static ERC S(KSE node)
        {
            // A cached instance is reused so port usage counts persist between calls for the same
            // node.
            var cache = (WBE)node.H.RE(bya);
            ERC info = cache != null ? (ERC)cache.Q(node) : null;
            if (info != null)
                return info;
            var provider = node.H.RE(THE.S);
            if (provider == null)
                return null;
            THE ports = (THE)provider.Q(node);
            // Nodes without port data yield null and are not cached.
            if (ports == null)
                return null;
            info = new ERC(ports);
            // Without a cache each call returns a fresh instance with empty usage counts.
            if (cache != null)
                cache.H(node, info);
            return info;
        }

        /// <summary>
        /// Returns all fixed ports freely available.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual DBE P()
        {
            var freePorts = new IES();
            if (portsProvider != null)
            {
                for (HG it = portsProvider.V; it.I; )
                {
                    var entry = (THE.PHE)it.Z();
                    EHE port = entry.T;
                    System.Nullable<int> usage = (System.Nullable<int>)portUsage.M(port);
                    // A port is free while its capacity R exceeds its usage; with R 2, usage 1 is
                    // free and usage 2 is not. An unused port is always free.
                    if (usage == null || entry.R > MAC.P(usage))
                        freePorts.M(port);
                }
            }
            return freePorts;
        }

        /// <summary>
        /// Returns all fixed ports in use.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public virtual DBE S()
        {
            var usedPorts = new IES();
            if (portsProvider != null)
            {
                for (HG it = portsProvider.V; it.I;)
                {
                    var entry = (THE.PHE)it.Z();
                    EHE port = entry.T;
                    System.Nullable<int> usage = (System.Nullable<int>)portUsage.M(port);
                    // Exact complement of the free set, so each port lands in exactly one of the
                    // two results.
                    if (usage != null && entry.R <= MAC.P(usage))
                        usedPorts.M(port);
                }
            }
            return usedPorts;
        }

        /// <summary>
        /// Marks the specified port as free for another connection with respect to this node.
        /// </summary>
        /// <param name="port"> the specified fixed port </param>
        public virtual void P(EHE port)
        {
            // Ports that were never marked as used are left unchanged.
            if (portUsage.Q(port))
            {
                System.Nullable<int> usage = (System.Nullable<int>)portUsage.M(port);
                portUsage.D(port, MAC.P(usage) - 1);
            }
        }

        /// <summary>
        /// Marks the specified port as used for another connection with respect to this node.
        /// </summary>
        /// <param name="port"> the specified fixed port </param>
        public virtual void S(EHE port)
        {
            if (portUsage.Q(port))
            {
                System.Nullable<int> usage = (System.Nullable<int>)portUsage.M(port);
                portUsage.D(port, MAC.P(usage) + 1);
                return;
            }
            // The first use of a port starts its count at 1.
            portUsage.D(port, 1);
        }

        internal static readonly object bya = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
    }
}
