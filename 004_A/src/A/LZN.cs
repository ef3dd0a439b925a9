using System;

namespace A
{
  public class LZN:OP
  {
    public static readonly Object YH="y.layout.LayoutMultiplexer.LAYOUTER_DPKEY";
    // Returns whether or not this layout stage is able to process the given layout graph.
    public override bool OU (WEN graph)
    {
	return (graph!=null);
    }
    public override void KU (WEN graph)
    {
	UQ layouter=RV(graph);
	// Nothing runs when no layouter is found.
	if(layouter!=null)
	{
	  layouter.KU(graph);
	}
    }
    /// <summary>
    /// Returns the layouter mapped to the first node that has one, in node order; ZZ is used when
    /// the map is absent or no node maps to one.
    /// </summary>
    protected virtual UQ RV (WEN graph)
    {
	UQ layouter=null;
	ZJ map=graph.EN(YH);
	if(map!=null)
	{
	  for(QJ cursor=graph.LS();cursor.Q;cursor.V())
	    if((layouter=(UQ)map.L(cursor.EN))!=null)
	      return layouter;
	}
	return ZZ;
    }
  }
}
