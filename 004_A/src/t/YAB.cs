/*
 * Keeps fU nodes in a YYB queue keyed by objects, and maps each node to its queue item so that its
 * key can be changed or its item removed directly. A node's map entry is cleared whenever its item
 * leaves the queue, and that cleared entry is what Cm tests.
 */
namespace T
{
	public class YAB : YAU
	{
		private YYB queue;
		private fA entries;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;

		public virtual void gZ(fU v, object key)
		{
			YYB.bsf item = queue.LD(v, key);
			entries.U(v, item);
		}

		public virtual void Hp(fU v, object key)
		{
			queue.h((YYB.bsf)entries.S(v), key);
		}

		public virtual void l(fU v, object key)
		{
			queue.LA((YYB.bsf)entries.S(v), key);
		}

		public virtual void Q(fU v, object key)
		{
			queue.LD((YYB.bsf)entries.S(v), key);
		}

		/// <summary>
		/// Removes the item that M reports and clears its map entry, so Cm is false for the
		/// returned node.
		/// </summary>
		public virtual fU go()
		{
			YYB.bsf item = queue.M();
			queue.Q(item);
			fU v = (fU) item.E;
			entries.U(v, null);
			return v;
		}

		public virtual fU k
		{
			get
			{
				YYB.bsf item = queue.M();
				return (fU) item.E;
			}
		}

		public virtual object g
		{
			get
			{
				YYB.bsf item = queue.M();
				return item.U;
			}
		}

		public virtual void X(fU v)
		{
			queue.Q((YYB.bsf) entries.S(v));
			entries.U(v, null);
		}

		public virtual void gS()
		{
			fN node;
			for (node = graph.xG(); node.X; node.v())
			{
				if (Cm(node.T))
				{
					entries.U(node.T, null);
				}
			}
			queue.X();
		}

		public virtual bool Cm(fU v)
		{
			return (entries.S(v) != null);
		}

		public virtual bool Y
		{
			get
			{
				return queue.a();
			}
		}

		public virtual int gD()
		{
			return queue.t();
		}

		public virtual object Cx(fU v)
		{
			return ((YYB.bsf) entries.S(v)).U;
		}
	}
}
