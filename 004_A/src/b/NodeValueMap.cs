/*
 * Maps RL objects to stored values: by accepts only RL keys, Set stores through U, and j reads
 * back through yv.
 */
namespace b
{
 internal sealed class NodeValueMap : bR
 {
  private Rz values;
  public NodeValueMap()
  {
   values = new Rz();
  }
  public override bool by(object o)
  {
   return o is RL;
  }
  public override object j(object o)
  {
   return values.yv(o);
  }
  public void Set(RL node, object value)
  {
   values.U(node, value);
  }
 }
}
