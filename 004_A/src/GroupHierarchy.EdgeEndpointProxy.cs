/*
 * Records one edge end that was moved from an original node onto a proxy node, and can put it
 * back. Restore requires the edge to still touch the proxy. It unhides the original node if
 * needed, gives it the proxy's size and center, and re-attaches that end of the edge to it.
 */
using System;
using zaldaNia.Algorithms;

internal partial class GroupHierarchy
{
    internal class EdgeEndpointProxy
    {
        internal readonly Edge Edge;

        internal readonly Node OriginalNode;

        internal readonly Node ProxyNode;

        private readonly GroupHierarchy hierarchy;

        internal EdgeEndpointProxy(GroupHierarchy owner, Edge edge, Node originalNode, Node proxyNode)
        {
            hierarchy = owner;
            Edge = edge;
            OriginalNode = originalNode;
            ProxyNode = proxyNode;
        }

        /// <summary>
        /// When both ends sit on the proxy, as with the self-loops built in ResolveProxyEdges, the
        /// source end is restored first. The second record for the same edge then finds only the
        /// target still on the proxy.
        /// </summary>
        internal void Restore()
        {
            if (Edge.Source != ProxyNode && Edge.Target != ProxyNode)
            {
                throw new Exception("Edge should contain endpoint " + ProxyNode);
            }
            if (!hierarchy.layoutGraph.Contains(OriginalNode))
            {
                hierarchy.layoutGraph.Unhide(OriginalNode);
            }
            hierarchy.layoutGraph.SetSize(OriginalNode, hierarchy.layoutGraph.GetSize(ProxyNode));
            hierarchy.layoutGraph.SetCenter(OriginalNode, hierarchy.layoutGraph.GetCenter(ProxyNode));
            if (Edge.Source == ProxyNode)
            {
                hierarchy.layoutGraph.ChangeEdge(Edge, OriginalNode, Edge.Target);
            }
            else
            {
                hierarchy.layoutGraph.ChangeEdge(Edge, Edge.Source, OriginalNode);
            }
        }
    }
}
