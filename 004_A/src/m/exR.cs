/*
 * Visits each item of a tree of exO items through exv.eF. r and X are iterative over an eB stack:
 * both pop with x(), but r pushes with Y and X pushes with x(item), so their visit orders follow
 * those eB calls. N is recursive and visits all children before the item itself, with recursion
 * depth equal to the tree's depth. Y and l start X and N at tree.gy().
 */
namespace m
{
	/// <summary> Traversals of a tree. </summary>
	internal sealed class exR
	{
		public static void r(exv visitor, exO root)
		{
			eB stack = new eB(); 	// stores NODE objects
			
			stack.Y(root);
			while (!stack.k)
			{
				exO current = (exO) stack.x();
				visitor.eF(current);
				for (eU children = current.it(); children.Q; children.L())
				{
					stack.Y((exO) children.F);
				}
			}
		}
		
		public static void Y(exv visitor, exC tree)
		{
			X(visitor, tree.gy());
		}
		
		public static void X(exv visitor, exO root)
		{
			eB stack = new eB(); 	// stores NODE objects
			
			stack.x(root);
			while (!stack.k)
			{
				exO current = (exO) stack.x();
				visitor.eF(current);
				for (eU children = current.it(); children.Q; children.L())
				{
					stack.x((exO) children.F);
				}
			}
		}

        public static void N(exv visitor, exO root)
        {
            for (eU children = root.it(); children.Q; children.L())
            {
                N(visitor, (exO) children.F);
            }

            visitor.eF(root);
        }

		public static void l(exv visitor, exC tree)
		{
			N(visitor, tree.gy());
		}
	}
}//package
