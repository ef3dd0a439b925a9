/*
 * Counts how often each port candidate of a node has been used and sorts the candidates into those
 * below their capacity and those at or over it. Get finds or creates the instance for a node
 * through the graph's data providers, AddUsage raises a count, and the two list methods compare
 * counts with each port's capacity.
 */
namespace y.layout.router.polyline {
    using System;
    using System.Collections;
    using y.layout;
    
    
    internal sealed class NodePortsInfo {
        
        internal static readonly object NodePortsInfoDpKey = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
        
        /// <summary>
        /// Maps each PortCandidate to its usage count; a candidate with no entry has not been used
        /// yet.
        /// </summary>
        private readonly IMapper usage;
        
        private NodePorts nodePorts;
        
        private NodePortsInfo(NodePorts c) {
            this.nodePorts = c;
            this.usage = new HashMapper();
        }
        
        /// <summary>
        /// Returns the stored instance if the key's provider has one; otherwise builds one from the
        /// node's NodePorts and stores it back when that provider exists. Returns null when there
        /// is no NodePorts provider or no NodePorts for the node.
        /// </summary>
        public static NodePortsInfo Get(ILineSegmentLayout c) {
            object d = c.DataProvider.get(NodePortsInfoDpKey);
            NodePortsInfo j = null;
            if (d != null) {
                j = ((NodePortsInfo)(((IDataProvider)(d)).get(c)));
            }
            if (j != null) {
                return j;
            }
            object f = c.DataProvider.get(NodePorts.NODE_PORTS_DPKEY);
            if (f == null) {
                return null;
            }
            NodePorts g = ((NodePorts)(((IDataProvider)(f)).get(c)));
            if (g == null) {
                return null;
            }
            NodePortsInfo e = new NodePortsInfo(g);
            if (d != null) {
                ((IEditableDataProvider)(d)).set(c, e);
            }
            return e;
        }
        
        /// <summary>
        /// A port is available while its count is missing or below capacity; for capacity 2 and one
        /// use, 2 &lt;= 1 is false, so the candidate is listed.
        /// </summary>
        public IList GetAvailablePorts() {
            IList c = new ArrayList();
            if (this.nodePorts != null) {
                IEnumerator d = this.nodePorts.Ports;
                while (d.MoveNext()) {
                    NodePorts.Port e = ((NodePorts.Port)(d.Current));
                    PortCandidate candidate = e.Candidate;
                    object g = this.usage.get(candidate);
                    System.Nullable<int> f = ((System.Nullable<int>)(g));
                    if ((f.HasValue && (e.Capacity <= ((int)(f))))) {
                        continue;
                    }
                    c.Add(candidate);
                }
            }
            return c;
        }
        
        /// <summary>
        /// Complement of GetAvailablePorts: after a second use of that capacity-2 port, 2 &gt; 2 is
        /// false, so it is listed here.
        /// </summary>
        public IList GetOccupiedPorts() {
            IList c = new ArrayList();
            if (this.nodePorts != null) {
                IEnumerator d = this.nodePorts.Ports;
                while (d.MoveNext()) {
                    NodePorts.Port e = ((NodePorts.Port)(d.Current));
                    PortCandidate candidate = e.Candidate;
                    object g = this.usage.get(candidate);
                    System.Nullable<int> f = ((System.Nullable<int>)(g));
                    if (((f.HasValue == false) || (e.Capacity > ((int)(f))))) {
                        continue;
                    }
                    c.Add(candidate);
                }
            }
            return c;
        }
        
        /// <summary>
        /// The first use stores 1; each later use adds one to the stored count.
        /// </summary>
        public void AddUsage(PortCandidate c) {
            if (this.usage.contains(c)) {
                System.Nullable<int> d = ((System.Nullable<int>)(this.usage.get(c)));
                this.usage.set(c, ((int)(((int)(d)) + 1)));
            }
            else {
                this.usage.set(c, 1);
            }
        }
    }
}
