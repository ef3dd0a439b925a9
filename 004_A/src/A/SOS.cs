using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	
	/// <summary> Auxiliary methods regarding IHS items. </summary>
	internal class SOS
	{
		public SOS()
		{
		}
		
		/// <returns> the Root node of the whole tree of the given IHS item.
		/// </returns>
		public static IHS S(IHS S)
		{
			IHS root = S;
			// Climbs parents until K holds, so the argument must belong to a tree with a root.
			while (!root.K())
			{
				root = root.T();
			}
			return root;
		}
		
		/// <summary> Returns whether both non-root nodes have the same parent.</summary>
		public static bool P(IHS S, IHS P)
		{
			if (S.K())
				return false;
			if (P.K())
				return false;
			return S.T() == P.T();
		}
		
		/// <summary> Returns the ancestors of both nodes that are siblings below their common ancestor.</summary>
		public static IHS[] S(IHS S, IHS P)
		{
			if (S.K())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			if (P.K())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			IHS a, b;
			a = S;
			b = P;
			// balance them
			while (a.V() > b.V())
				a = a.T();
			while (a.V() < b.V())
				b = b.T();
			
			// find common ancestor
			while (!SOS.P(a, b))
			{
				a = a.T();
				b = b.T();
			}
			
			IHS[] returnValue = new IHS[]{a, b};
			return returnValue;
		}
		
		/// <summary> Returns the common ancestor of both nodes.</summary>
		public static IHS L(IHS S, IHS P)
		{
			IHS[] nodes = SOS.S(S, P);
			// The parent of either returned sibling is the common ancestor.
			return nodes[0].T();
		}
		
		/// <summary> Returns the node that lies on the path from the other node to the root,
		/// or <code>null</code> if there is no such node.</summary>
		/// <param name="S">must not be a root node
		/// </param>
		/// <param name="P">must not be a root node
		/// </param>
		public static IHS T(IHS S, IHS P)
		{
			if (S.K())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			if (P.K())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			IHS a, b;
			a = S;
			b = P;
			while (a.V() > b.V())
				a = a.T();
			// Returns the higher node only when it is an ancestor of the other or the same node.
			if (a == b)
				return b;
			while (a.V() < b.V())
				b = b.T();
			if (a == b)
				return a;
			return null;
		}
		
		/// <summary> Returns the first node below the given node for which F() holds.</summary>
		public static IHS L(IHS S)
		{
			IHS root_0 = null;
			bool gotit = false;
			MBE stack = new MBE();
			stack.I(S);
			while (!gotit)
			{
				root_0 = (IHS) stack.BE();
				if (root_0.F())
				{
					gotit = true;
					continue;
				}
				for (JU t = root_0.R(); t.O; t.G())
				{
					stack.I((IHS) t.SE);
				}
			}
			return root_0;
		}
		
		public static string T(IHS S)
		{
			EOS cct_String_generator = new EOS();
			LOS.S(cct_String_generator, S);
			return cct_String_generator.ToString();
		}
		
		public static string T(GHS S)
		{
			return SOS.T(S.F());
		}
		
		/// <summary> Generates a string out of every possible tree. For debugging purposes only.</summary>
		public class EOS : FHS
		{
			internal string S = "";
			
			public virtual void  T(IHS S)
			{
				this.S = this.S + S.ToString();
			}
			
			public override string ToString()
			{
				return S;
			}
		}
	}
}
