/*
 * Shared buffer of pending layout changes in which every member locks the updates list, so other
 * threads can queue LBM updates and per-node or per-edge values. ue runs each queued update's IQ.
 * uZ writes the buffered values into the info objects that the subclass's Qj and Qu return for the
 * context's graph, then clears each map. IM and IV report whether either kind of work is waiting.
 */
using System;

namespace i
{
	internal abstract class LBw : LBO
	{
		/// <summary>
		/// Both the queue of LBM updates and the lock object that guards every other field.
		/// </summary>
		private readonly BN updates;

		private BU edgeValues;

		private BU firstNodeValues;

		private BU secondNodeValues;

		private BU centerXValues;

		private BU centerYValues;

		private BU thirdNodeValues;

		private BU fourthNodeValues;

		/// <summary>
		/// Nodes whose info gets p() called by uZ; kept apart from the value maps because it stores
		/// no value.
		/// </summary>
		private BN nodesToUpdate;

		private BU vectorValues;

		private BU centerValues;

		protected LNw y;

		public LBw()
		{
			updates = new BM();
			edgeValues = new BT();
			firstNodeValues = new BT();
			secondNodeValues = new BT();
			centerXValues = new BT();
			centerYValues = new BT();
			thirdNodeValues = new BT();
			fourthNodeValues = new BT();
			nodesToUpdate = new BM();
			vectorValues = new BT();
			centerValues = new BT();
		}

		public virtual void uT (LBM update)
		{
			lock (updates)
			{
				updates.Add(update);
			}
		}

		/// <summary>
		/// Returns at once on an empty queue and skips context.s().J(). Otherwise IQ runs on each
		/// update while the lock is held, and J is called after the lock is released. Any exception
		/// is rethrown as a plain Exception whose message comes from jP.Yaj.m.
		/// </summary>
		public virtual void ue (LNg context)
		{
			lock (updates)
			{
				if (updates.H)
				{
					return;
				}
				BB cursor = ((BO) updates).V();
				while (cursor.l)
				{
					try
					{
						LBM update = (LBM) cursor.u();
						cursor.I();
						update.IQ();
					}
					catch (Exception exception)
					{
						throw new Exception(jP.Yaj.m<Exception>(exception, 64, 111));
					}
				}
			}
			context.s().J();
		}

		/// <summary>
		/// The null check sits inside the lock, so even a rejected call waits for any thread
		/// holding it.
		/// </summary>
		public virtual void QM (Lz edge, double value)
		{
			lock (updates)
			{
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				edgeValues.O(edge, value);
			}
		}

		public virtual void QQ (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				firstNodeValues.O(node, value);
			}
		}

		public virtual void QI (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				secondNodeValues.O(node, value);
			}
		}

		public virtual void Qx (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				centerXValues.O(node, value);
			}
		}

		public virtual void Qb (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				centerYValues.O(node, value);
			}
		}

		public virtual void QS (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				thirdNodeValues.O(node, value);
			}
		}

		public virtual void Qn (NF node, double value)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				fourthNodeValues.O(node, value);
			}
		}

		public virtual void jh (NF node)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodesToUpdate.Add(node);
			}
		}

		public virtual void QY (NF node, LNB vector)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				vectorValues.O(node, vector);
			}
		}

		/// <summary>
		/// Stores x and y as one BF.Uw pair, so uZ writes both from the same entry.
		/// </summary>
		public virtual void ka (NF node, double x, double y)
		{
			lock (updates)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				centerValues.O(node, new BF.Uw(x, y));
			}
		}

		public virtual bool IM ()
		{
			bool result;
			lock (updates)
			{
				result = updates.B > 0;
			}
			return result;
		}

		/// <summary>
		/// True when any value map or the node list holds pending work; queued LBM updates are
		/// reported by IM instead.
		/// </summary>
		public virtual bool IV ()
		{
			bool result;
			lock (updates)
			{
				result = (!centerValues.S || thirdNodeValues.kV() > 0 || centerYValues.kV() > 0 || centerXValues.kV() > 0 || secondNodeValues.kV() > 0 || firstNodeValues.kV() > 0 || edgeValues.kV() > 0 || nodesToUpdate.B > 0 || fourthNodeValues.kV() > 0 || vectorValues.kV() > 0);
			}
			return result;
		}

		/// <summary>
		/// Applies each buffered map in a fixed order and clears it afterwards, also dropping
		/// entries whose node or edge Qj or Qu maps to null. Order decides conflicts for one node.
		/// centerValues feeds info.g and info.f after centerXValues and before centerYValues. So a
		/// ka pair overrides a Qx value, while a Qb value overrides what the pair wrote through f.
		/// </summary>
		public virtual void uZ (LNg context)
		{
			lock (updates)
			{
				LNL graph = context.s();
				if (!firstNodeValues.S)
				{
					BB cursor = ((BO) firstNodeValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						NF node = (NF) entry.W;
						LNL.Ykr info = Qj(graph, node);
						if (info != null)
						{
							// Values are stored boxed, so each is cast back through double? and
							// converted with NP.U before the setter.
							info.e(NP.U((IConvertible) (double?) entry.w));
						}
					}
					firstNodeValues.kQ();
				}
				if (!secondNodeValues.S)
				{
					BB cursor = ((BO) secondNodeValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						NF node = (NF) entry.W;
						LNL.Ykr info = Qj(graph, node);
						if (info != null)
						{
							info.d(NP.U((IConvertible) (double?) entry.w));
						}
					}
					secondNodeValues.kQ();
				}
				if (!centerXValues.S)
				{
					BB cursor = ((BO) centerXValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						LNL.Ykr info = Qj(graph, (NF) entry.W);
						if (info != null)
						{
							info.g(NP.U((IConvertible) (double?) entry.w));
						}
					}
					centerXValues.kQ();
				}
				if (!centerValues.S)
				{
					BB cursor = ((BO) centerValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						NF node = (NF) entry.W;
						LNL.Ykr info = Qj(graph, node);
						if (info != null)
						{
							BF.Uw center = (BF.Uw) entry.w;
							info.g(center.T);
							info.f(center.X);
						}
					}
					centerValues.kQ();
				}
				if (!centerYValues.S)
				{
					BB cursor = ((BO) centerYValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						LNL.Ykr info = Qj(graph, (NF) entry.W);
						if (info != null)
						{
							info.f(NP.U((IConvertible) (double?) entry.w));
						}
					}
					centerYValues.kQ();
				}
				if (!thirdNodeValues.S)
				{
					BB cursor = ((BO) thirdNodeValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						LNL.Ykr info = Qj(graph, (NF) entry.W);
						if (info != null)
						{
							info.b(NP.U((IConvertible) (double?) entry.w));
						}
					}
					thirdNodeValues.kQ();
				}
				if (!fourthNodeValues.S)
				{
					BB cursor = ((BO) fourthNodeValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						LNL.Ykr info = Qj(graph, (NF) entry.W);
						if (info != null)
						{
							info.a(NP.U((IConvertible) (double?) entry.w));
						}
					}
					fourthNodeValues.kQ();
				}
				if (!vectorValues.S)
				{
					BB cursor = ((BO) vectorValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						LNL.Ykr info = Qj(graph, (NF) entry.W);
						if (info != null)
						{
							info.c((LNB) entry.w);
						}
					}
					vectorValues.kQ();
				}
				if (!edgeValues.S)
				{
					BB cursor = ((BO) edgeValues.kb()).V();
					while (cursor.l)
					{
						kB entry = (kB) cursor.u();
						Lz edge = (Lz) entry.W;
						LNL.Ykj edgeInfo = Qu(graph, edge);
						if (edgeInfo != null)
						{
							edgeInfo.a(NP.U((IConvertible) (double?) entry.w));
						}
					}
					edgeValues.kQ();
				}
				// p() runs last, after every value for this pass has been written.
				if (!nodesToUpdate.H)
				{
					BB cursor = ((BO) nodesToUpdate).V();
					while (cursor.l)
					{
						NF node = (NF) cursor.u();
						LNL.Ykr info = Qj(graph, node);
						if (info != null)
						{
							info.p();
						}
					}
					nodesToUpdate.Clear();
				}
			}
		}

		/// <summary>
		/// Subclass hooks that find the edge and node info in graph; a null result makes uZ skip
		/// the entry.
		/// </summary>
		public abstract LNL.Ykj Qu (LNL graph, object item);

		public abstract LNL.Ykr Qj (LNL graph, object item);
	}
}
