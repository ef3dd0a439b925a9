/*
 * Lists the five node kinds that INodeInfo.Type reports.
 */
namespace zaldaNia.Layout.Multipage
{
  public enum NodeType : sbyte
  {
    Normal,
    Group,
    Proxy,
    ProxyReference,
    Connector,
  }
}
