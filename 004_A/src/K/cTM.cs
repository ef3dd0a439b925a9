/*
 * Finds an element's counterpart in the graph held by the owner's model, and then that
 * counterpart's layout record. a() resolves the graph through K.ac().@do() on every call, so
 * lookups follow the current model and give null while no model is set. CK and Ch use an element
 * directly when it already belongs to that graph; otherwise they look up its counterpart first.
 */
using System;

namespace k
{
	internal sealed class cTM : cMO
	{
		public cTM(cNO owner) : base()
		{
			K = owner;
		}
		public new rl a()
		{
			cME model = K.ac();
			if (model == null)
			{
				return null;
			}
			return (rl) model.@do();
		}
		public Mi hr(object element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("Node must not be null");
			}
			rl graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.so(element);
		}
		public MU D(object element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("Edge must not be null");
			}
			rl graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.sp(element);
		}
		public cNl hr(Mi node)
		{
			// The cast to object selects the lookup overload instead of calling this method again.
			Mi copy = hr((object) node);
			if (copy != null)
			{
				if (copy.H != null)
				{
					cME model = K.ac();
					try
					{
						return model.Wg(copy);
					}
					catch (NullReferenceException)
					{
						return null;
					}
				}
			}
			return null;
		}
		public cMz hr(MU edge)
		{
			MU copy = D(edge);
			if (copy != null)
			{
				if (copy.J != null)
				{
					cME model = K.ac();
					try
					{
						return model.WC(copy);
					}
					catch (NullReferenceException)
					{
						return null;
					}
				}
			}
			return null;
		}
		public override cNk.LQO Ch(cNk layout, object element)
		{
			MU edge;
			// Membership is decided by reference equality on J; an edge from any other graph goes
			// through D, which throws on null.
			if (element is MU && (object) ((MU) element).J == (object) a())
			{
				edge = (MU) element;
			}
			else
			{
				edge = D(element);
			}
			if (edge == null)
			{
				return null;
			}
			return layout.Wv(edge);
		}
		public override cNk.LQi CK(cNk layout, object element)
		{
			Mi node;
			if (element is Mi && (object) ((Mi) element).H == (object) a())
			{
				node = (Mi) element;
			}
			else
			{
				node = hr(element);
			}
			if (node == null)
			{
				return null;
			}
			return layout.Wv(node);
		}
		/// <summary>
		/// Returns first &gt;= second when key1 ^ key2 equals 21, and false otherwise. Each pass
		/// also rewrites an entry of SU.wA.IH.
		/// </summary>
		internal static bool X(DateTime first, DateTime second, char key1, char key2)
		{
			bool result = false;
			int product = 0;
			int counter = 0;
			int state = 11;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 3:
						if (product % 2 == 0)
						{
							state = 2;
						}
						else
						{
							state = 8;
						}
						break;
					case 1:
						state = 3;
						break;
					case 2:
						return result;
					case 4:
						state = 8;
						break;
					case 5:
						result = first >= second;
						state = 10;
						break;
					case 6:
						state = 10;
						break;
					case 8:
						if (((key2 ^ key1) - 21 ^ counter) == 0)
						{
							state = 5;
						}
						else
						{
							state = 9;
						}
						break;
					case 9:
						result = false;
						state = 10;
						break;
					case 10:
						counter++;
						SU.wA.IH[180] = (char) ((uint) SU.wA.IH[180] - (uint) SU.wA.IH[37] & 208u);
						// key2 * key2 + key2 is a product of consecutive numbers and so is always
						// even, which sends state 3 straight to the return.
						product = key2 * key2 + key2;
						state = 3;
						break;
					default:
						counter = 0;
						state = 8;
						break;
				}
			}
		}
	}
}
