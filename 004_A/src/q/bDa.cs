/*
 * Looks up graph.gx() in the map that subclasses supply through ha, and returns Wq.x when the map
 * or its entry is null.
 */
namespace q
{
	
	abstract class bDa : bDu
	{
		protected override PJ Ev(xy graph, xi context)
		{
			PE book = context.d().it();
			
			Pk map = ha(book);
			if (map != null)
			{
				PJ bends = (PJ) map.p(graph.gx());
				
				if (bends != null)
				{
					return bends;
				}
				else
				{
					
					return Wq.x;
				}
			}
			else
			{
				
				return Wq.x;
			}
		}
		
		protected abstract Pk ha(PE book);
	}
}
