/*
 * Declares factory methods for the multipage layout's extra items: connector, proxy and proxy
 * reference nodes, each with a matching edge creator that takes a LayoutContext.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Multipage
{
  public interface IElementFactory
  {
    Node CreateConnectorNode(LayoutContext context, YList edgesIds, object representedNodeId);

    Node CreateProxyReferenceNode(LayoutContext context, object referringProxyId);

    Node CreateProxyNode(LayoutContext context, object origNodeId);

    /// <summary>
    /// Each edge creator takes the special node first and the opposite node second.
    /// </summary>
    Edge CreateConnectorEdge(LayoutContext context, Node connector, Node opposite, object origEdgeId, bool atTarget);

    Edge CreateProxyReferenceEdge(LayoutContext context, Node proxyReference, Node opposite, object referencingCopyId);

    Edge CreateProxyEdge(LayoutContext context, Node proxyNode, Node opposite, object replacingEdgeId, object origNodeId);
  }
}
