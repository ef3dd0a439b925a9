using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> Generator for the Expanded cluster tree.</summary>
	internal class WYS
	{
		public WYS()
		{
		}
		
		/// <summary> Builds the cluster tree of the given graph.</summary>
		public static GYS S(FZE S)
		{
			OIC hcut = new OIC(S);
			GYS cct = new GYS(S);
			MBE stack = new MBE();
			MBE parents = new MBE();
			
			// A new root tree node is created first so the loop always has a parent to pop.
			cct.P(null);
			parents.EE(cct.F());
			// Stack and parents are pushed and popped in pairs, so each popped node matches its
			// parent tree node.
			stack.EE(hcut.Z); // the root
			
			while (!stack.G)
			{
				KSE node = (KSE) stack.BE();
				BOS parent = (BOS) parents.BE();
				REE sons = hcut.Q(node).OS();
				while (sons.O)
				{
					KSE son = sons.RE;
					IHS cctParent = cct.S(parent, son);
					parent.S((XYS) cctParent);
					// Only sons for which hcut.D holds are expanded further; others stay leaves.
					if (hcut.D(son))
					{
						parents.EE(cctParent);
						stack.EE(son);
					}
					sons.G();
				}
			}
			// The helper is released once the tree is built.
			hcut.W();
			return cct;
		}
	}
}
