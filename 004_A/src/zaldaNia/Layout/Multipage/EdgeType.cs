/*
 * Lists the four edge kinds that IEdgeInfo.Type reports.
 */
namespace zaldaNia.Layout.Multipage
{
  public enum EdgeType : sbyte
  {
    Normal,
    Connector,
    ProxyReference,
    Proxy,
  }
}
