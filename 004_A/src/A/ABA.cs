/*
 * Static helpers over KQA nodes linked through U(). R(node) follows U() until M() holds. The
 * two-node R matches the V() values of a pair, then climbs until both share one U(), and S(first,
 * second) returns that shared U(). U(first, second) returns the node that both walks reach, or
 * null. S(root) takes nodes from an FXR and adds their W() entries until one satisfies I(). The
 * string U overloads join the ToString() output that RBA gathers during WBA.R.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	internal class ABA
	{
		public ABA()
		{
		}
		public static KQA R(KQA node)
		{
			KQA current = node;
			while (true)
			{
				if (current.M())
				{
					break;
				}
				current = current.U();
			}
			return current;
		}
		public static bool L(KQA first, KQA second)
		{
			if (first.M())
			{
				return false;
			}
			if (!second.M())
			{
				if (first.U() == second.U())
				{
					return true;
				}
			}
			return false;
		}
		public static KQA[] R(KQA first, KQA second)
		{
			if (first.M())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			if (second.M())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			KQA firstAncestor = first;
			KQA secondAncestor = second;
			// Example: first.V() is 2 and second.V() is 4. second is replaced by its U() until its
			// V() is no longer above 2, then the next loop does the same for first, so both walks
			// go on from equal V() values.
			while (firstAncestor.V() < secondAncestor.V())
			{
				secondAncestor = secondAncestor.U();
			}
			while (firstAncestor.V() > secondAncestor.V())
			{
				firstAncestor = firstAncestor.U();
			}
			// L is false whenever firstAncestor.M() holds or the two U() results differ, so the
			// pair keeps climbing together until both share one U().
			while (!ABA.L(firstAncestor, secondAncestor))
			{
				firstAncestor = firstAncestor.U();
				secondAncestor = secondAncestor.U();
			}
			KQA[] result;
			KQA[] pair = new KQA[2];
			pair[0] = firstAncestor;
			pair[1] = secondAncestor;
			result = pair;
			return result;
		}
		public static KQA S(KQA first, KQA second)
		{
			KQA[] siblings = ABA.R(first, second);
			return siblings[0].U();
		}
		public static KQA U(KQA first, KQA second)
		{
			if (first.M())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			if (second.M())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			KQA firstAncestor = first;
			KQA secondAncestor = second;
			while (firstAncestor.V() < secondAncestor.V())
			{
				secondAncestor = secondAncestor.U();
			}
			if (firstAncestor == secondAncestor)
			{
				return secondAncestor;
			}
			while (firstAncestor.V() > secondAncestor.V())
			{
				firstAncestor = firstAncestor.U();
			}
			if (firstAncestor == secondAncestor)
			{
				return firstAncestor;
			}
			// Null means neither node was reached by the other's walk once their V() values were
			// matched.
			return null;
		}
		public static KQA S(KQA root)
		{
			KQA current = null;
			bool found = false;
			FXR queue = new FXR();
			queue.J(root);
			while (!found)
			{
				current = (KQA) queue.XR();
				if (current.I())
				{
					found = true;
				}
				else
				{
					ZY children = current.W();
					while (children.Q)
					{
						queue.J((KQA) children.AR);
						children.P();
					}
				}
			}
			return current;
		}
		public static string U(KQA root)
		{
			ABA.RBA collector = new ABA.RBA();
			WBA.R((JQA) collector, root);
			return collector.ToString();
		}
		public static string U(EQA tree)
		{
			return ABA.U(tree.I());
		}
		public class RBA : JQA
		{
			internal string R = string.Empty;
			public RBA()
			{
			}
			public virtual void U(KQA treeNode)
			{
				this.R += treeNode.ToString();
			}
			public override string ToString()
			{
				return R;
			}
		}
	}
}
