/*
 * Holds static traversals over trees of Kwg nodes, each handing every node to visitor.iU. J and t
 * use a W.KY work list, adding children through h and b respectively. o recurses so that all
 * children are visited before their parent, and M and e start t and o from tree.gy().
 */
namespace W
{
	internal sealed class KYs
	{
		public static void J(Kwv visitor, Kwg root)
		{
			W.KY pending = new KY();
			pending.h(root);
			while (!pending.h)
			{
				W.Kwg current = (Kwg)pending.m();
				visitor.iU(current);
				for (W.KB children = current.it(); children.W; children.V())
				{
					pending.h((Kwg)children.l);
				}
			}
		}



		public static void M(W.Kwv visitor, KYc tree)
		{
			W.KYs.t(visitor, tree.gy());
		}



		public static void t(Kwv visitor, Kwg root)
		{
			W.KY pending = new KY();
			pending.b(root);
			while (!pending.h)
			{
				W.Kwg current = (Kwg)pending.m();
				visitor.iU(current);
				for (W.KB children = current.it(); children.W; children.V())
				{
					pending.b((Kwg)children.l);
				}
			}
		}



		public static void o(W.Kwv visitor, W.Kwg root)
		{
			W.KB children;
			for (children = root.it(); children.W; children.V())
			{
				W.Kwg child = (W.Kwg)children.l;
				W.KYs.o(visitor, child);
			}
			visitor.iU(root);
		}



		public static void e(Kwv visitor, KYc tree)
		{
			W.KYs.o(visitor, tree.gy());
		}


		internal static string D<T0, T1, T2>(T1 first, T0 second, T2 third, char key, short salt) where T0 : class where T1 : class where T2 : class
		{
			// The casts throw InvalidCastException if any argument is not a string. key and salt
			// do not affect the result.
			return string.Concat((string)(object)first, (string)(object)second, (string)(object)third);
		}

	}
}
