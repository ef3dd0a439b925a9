/*
 * For every shape Ev returns, runs offset.fI(), lets the shape's h write into that shared offset
 * and passes the result to dest.hE; a null list, or one with G set, leaves dest as given.
 */
namespace q
{
	
	abstract class bDu : xG
	{
		private Zu offset;

		protected abstract PJ Ev(xy graph, xi context);
		
		public virtual ZS h(xy graph, xi context, Zu dest)
		{
			PJ bends = this.Ev(graph, context);
			
			if (bends != null && !bends.G)
			{
				for (int i = 0; i < bends.r; i++)
				{
					xG shape = (xG) bends.L(i);
					this.offset.fI();
					dest.hE(shape.h(graph, context, this.offset));
				}
			}
			
			return dest;
		}

		public bDu()
		{
			this.offset = new Za();
		}
	}
}
