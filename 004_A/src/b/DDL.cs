/*
 * Buffers per-node and per-edge updates and queued DDG tasks under one shared lock, then applies
 * them later in a single pass. Setter methods store values in maps keyed by node or edge, uv
 * collects nodes, and uJ queues tasks. uW writes every buffered value into the DMD taken from
 * context.E(), using the abstract vF and vq to find each node's or edge's data. uy runs the queued
 * tasks, and sG and vz let callers ask whether tasks or updates are pending.
 */
using System;
using System.Threading;

namespace B
{
	internal abstract class DDL : DDV
	{
		/// <summary>
		/// Queue of pending DDG tasks. The same object is the lock for every method in the class,
		/// so the value maps below are guarded by it too.
		/// </summary>
		private readonly wR tasks;
		protected DML C;
		/// <summary>
		/// Pending value per edge, written to the edge's data by uW.
		/// </summary>
		private wS edgeValues;
		/// <summary>
		/// In uW, each node map feeds one setter on the node's data: first goes to e, second to d,
		/// X to g, Y to f, third to b, fourth to a, vectors to c, and centers to both g and f.
		/// </summary>
		private wS firstNodeValues;
		private wS secondNodeValues;
		private wS nodeXValues;
		private wS nodeYValues;
		private wS thirdNodeValues;
		private wS fourthNodeValues;
		/// <summary>
		/// Nodes whose data gets P called on it in uW.
		/// </summary>
		private wR markedNodes;
		private wS nodeVectors;
		private wS nodeCenters;
		public DDL()
		{
			tasks = new wK();
			edgeValues = new UM();
			firstNodeValues = new UM();
			secondNodeValues = new UM();
			nodeXValues = new UM();
			nodeYValues = new UM();
			thirdNodeValues = new UM();
			fourthNodeValues = new UM();
			markedNodes = new wK();
			nodeVectors = new UM();
			nodeCenters = new UM();
		}
		/// <summary>
		/// Only queues the task; it runs later, when uy is called.
		/// </summary>
		public virtual void uJ(DDG task)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'đ', 379);
			try
			{
				tasks.Add(task);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		/// <summary>
		/// Runs every queued task while holding the lock, then calls j on context.E() after the
		/// lock is released.
		/// </summary>
		public virtual void uy(DMM context)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'ə', 563);
			try
			{
				if (tasks.A)
				{
					// Returning here also skips the j call after the lock.
					return;
				}
				wq iterator = ((wi)tasks).B();
				while (iterator.M)
				{
					try
					{
						DDG task = (DDG)iterator.m();
						iterator.C();
						task.sB();
					}
					catch (Exception exception)
					{
						// Any task failure ends the loop, so the remaining tasks do not run in
						// this call and the j call is skipped.
						throw new Exception(DwU.y<Exception>(exception, 764, 'ʯ'));
					}
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			// Called outside the lock, so j never runs while the tasks lock is held.
			context.E().j();
		}
		public virtual void vC(Dz edge, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, '̳', 857);
			try
			{
				// The null check runs inside the lock; the finally block still releases the lock
				// when the exception is thrown.
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				edgeValues.T(edge, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vL(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'ċ', 353);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				firstNodeValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vm(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'ǆ', 428);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				secondNodeValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vH(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, '\u0090', 250);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeXValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vI(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, '˳', 665);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeYValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vu(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'Ȼ', 593);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				thirdNodeValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void vx(wG node, double value)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'à', 138);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				fourthNodeValues.T(node, value);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void uv(wG node)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, '˿', 661);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				markedNodes.Add(node);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void va(wG node, DMU vector)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'ǉ', 419);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeVectors.T(node, vector);
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		public virtual void Jk(wG node, double x, double y)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'Ƴ', 473);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				// Stored as one pair so that uW can set both coordinates together.
				nodeCenters.T(node, new wy.qi(x, y));
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		/// <summary>
		/// Reports only queued tasks; pending value updates are reported by vz.
		/// </summary>
		public virtual bool sG()
		{
			bool result;
			wR lockObject;
			tF.H<object>(lockObject = tasks, '×', 189);
			try
			{
				result = tasks.C > 0;
			}
			finally
			{
				DjM.n<object>(lockObject, 688, 644);
			}
			return result;
		}
		/// <summary>
		/// True when any of the ten update stores has something pending. Queued tasks are not
		/// counted here; sG reports those.
		/// </summary>
		public virtual bool vz()
		{
			bool result;
			wR lockObject;
			tF.H<object>(lockObject = tasks, '\u0086', 236);
			try
			{
				result = !nodeCenters.u || thirdNodeValues.Bz() > 0 || nodeYValues.Bz() > 0 || nodeXValues.Bz() > 0 || secondNodeValues.Bz() > 0 || firstNodeValues.Bz() > 0 || edgeValues.Bz() > 0 || markedNodes.C > 0 || fourthNodeValues.Bz() > 0 || nodeVectors.Bz() > 0;
			}
			finally
			{
				DjM.n<object>(lockObject, 359, 339);
			}
			return result;
		}
		public virtual void uW(DMM context)
		{
			wR lockObject;
			tF.H<object>(lockObject = tasks, 'ʯ', 709);
			try
			{
				// The maps are applied one after another in a fixed order, and each is followed by
				// JB once its entries are written.
				DMD data = context.E();
				if (!firstNodeValues.u)
				{
					wq iterator = ((wi)firstNodeValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						// vF may return null for a node, and such entries are skipped rather than
						// retried here.
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.e(wF.Y((IConvertible)entry.i));
						}
					}
					firstNodeValues.JB();
				}
				if (!secondNodeValues.u)
				{
					wq iterator = ((wi)secondNodeValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.d(wF.Y((IConvertible)entry.i));
						}
					}
					secondNodeValues.JB();
				}
				if (!nodeXValues.u)
				{
					wq iterator = ((wi)nodeXValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.g(wF.Y((IConvertible)entry.i));
						}
					}
					nodeXValues.JB();
				}
				// Centers run after nodeXValues and before nodeYValues. For a node given both vH
				// and Jk, the center's x wins because g is called last. A vI value overrides the
				// center's y, because f runs again below.
				if (!nodeCenters.u)
				{
					wq iterator = ((wi)nodeCenters.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							wy.qi center = (wy.qi)entry.i;
							nodeData.g(center.f);
							nodeData.f(center.h);
						}
					}
					nodeCenters.JB();
				}
				if (!nodeYValues.u)
				{
					wq iterator = ((wi)nodeYValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.f(wF.Y((IConvertible)entry.i));
						}
					}
					nodeYValues.JB();
				}
				if (!thirdNodeValues.u)
				{
					wq iterator = ((wi)thirdNodeValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.b(wF.Y((IConvertible)entry.i));
						}
					}
					thirdNodeValues.JB();
				}
				if (!fourthNodeValues.u)
				{
					wq iterator = ((wi)fourthNodeValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.a(wF.Y((IConvertible)entry.i));
						}
					}
					fourthNodeValues.JB();
				}
				if (!nodeVectors.u)
				{
					wq iterator = ((wi)nodeVectors.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						DMD.VGG nodeData = vF(data, (wG)entry.G);
						if (nodeData != null)
						{
							nodeData.c((DMU)entry.i);
						}
					}
					nodeVectors.JB();
				}
				if (!edgeValues.u)
				{
					wq iterator = ((wi)edgeValues.JW()).B();
					while (iterator.M)
					{
						KC entry = (KC)iterator.m();
						Dz edge = (Dz)entry.G;
						// Edges use the abstract vq instead of vF, and a null result skips the
						// edge.
						DMD.VGS edgeData = vq(data, edge);
						if (edgeData != null)
						{
							edgeData.a(wF.Y((IConvertible)entry.i));
						}
					}
					edgeValues.JB();
				}
				// Marked nodes come last, so P sees data already updated by every map above.
				if (!markedNodes.A)
				{
					wq iterator = ((wi)markedNodes).B();
					while (iterator.M)
					{
						wG node = (wG)iterator.m();
						DMD.VGG nodeData = vF(data, node);
						if (nodeData != null)
						{
							nodeData.P();
						}
					}
					markedNodes.Clear();
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
		/// <summary>
		/// Subclasses map a node or edge object to its data in the given DMD, returning null when
		/// it should not be updated.
		/// </summary>
		public abstract DMD.VGS vq(DMD p0, object p1);
		public abstract DMD.VGG vF(DMD p0, object p1);
	}
}
