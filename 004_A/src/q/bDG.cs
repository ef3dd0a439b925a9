/*
 * Walks every node of diagram.it() and sets fields on that node's row from a vM built over the
 * same collection; the vM is released in the finally block even if a row update throws.
 */
namespace q
{
	
	sealed class bDG : bDr
	{
		internal sealed class CQL : xx
		{
			public void  Ga(xi context, xl diagram)
			{
				PE book = diagram.it();
				if (vM.QQ(book))
				{
					return;
				}
				vM dfs = new vM(book);
				try
				{
					Pr it = book.Ej();
					while (it.x)
					{
						PN node = it.T;
						xl.oa row = diagram.fK(node);
						if (dfs.V(node))
						{
							if (dfs.d(node).r > 0)
							{
								row.a(true);
							}
						}
						if (dfs.n(node) != dfs.S)
						{
							row.a(diagram.fL(dfs.n(node)));
						}
						it.X();
					}
				}
				finally
				{
					dfs.A();
				}
			}
		}
	}
}
