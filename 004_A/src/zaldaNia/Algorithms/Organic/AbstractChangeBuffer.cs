/*
 * Buffers layout edits from callers and writes them into the layout data in one batch. Each setter
 * rejects a null key and stores the value in a map or list for that property. CommitChanges then
 * looks up each element's info through the subclass's GetNodeInfo or GetEdgeInfo, writes the
 * values in a fixed order and empties the buffers. Queued IRunnable tasks are kept apart and
 * drained by RunTasks, which then refreshes the layout data. Every method with a body here, except
 * the constructor, locks the same tasks list, so these steps do not interleave.
 */
using System;

namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Collects changes to node and edge layouts and queued tasks, and applies
	/// them to the layout data in one step. All access is synchronized.
	/// </summary>
	internal abstract class AbstractChangeBuffer : LayoutComponent
	{
		/// <summary>
		/// Queued tasks; this list is also the one lock object used for all the buffers below.
		/// </summary>
		private readonly IObjectList tasks;
		protected ForceLayoutCore core;
		/// <summary>
		/// Pending values keyed by the Edge or Node passed to the setters; CommitChanges writes and
		/// then clears each map.
		/// </summary>
		private IObjectMap preferredEdgeLengths;
		private IObjectMap inertias;
		private IObjectMap stresses;
		private IObjectMap centerXs;
		private IObjectMap centerYs;
		private IObjectMap radii;
		private IObjectMap weights;
		/// <summary>
		/// Nodes to wake are kept in a list, not a map, and CommitChanges calls WakeUp once for
		/// each list entry.
		/// </summary>
		private IObjectList wakeUpNodes;
		private IObjectMap directions;
		/// <summary>
		/// Holds both coordinates from SetCenter as a Point2D; CommitChanges orders it between
		/// centerXs and centerYs.
		/// </summary>
		private IObjectMap centers;

		/// <summary>
		/// Subclasses resolve a key to its info in data; on a null return CommitChanges skips that
		/// entry but still discards it.
		/// </summary>
		public abstract LayoutData.EdgeInfo GetEdgeInfo(LayoutData data, object edge);

		public abstract LayoutData.NodeInfo GetNodeInfo(LayoutData data, object node);

		public AbstractChangeBuffer()
		{
			tasks = new ObjectList();
			preferredEdgeLengths = new ObjectMap();
			inertias = new ObjectMap();
			stresses = new ObjectMap();
			centerXs = new ObjectMap();
			centerYs = new ObjectMap();
			radii = new ObjectMap();
			weights = new ObjectMap();
			wakeUpNodes = new ObjectList();
			directions = new ObjectMap();
			centers = new ObjectMap();
		}

		/// <summary>
		/// Queues a task that is run by <see cref="RunTasks"/>.
		/// </summary>
		public virtual void AddTask(IRunnable task)
		{
			lock (tasks)
			{
				tasks.Add(task);
			}
		}

		/// <summary>
		/// Runs and removes all queued tasks, then refreshes the layout data.
		/// </summary>
		public virtual void RunTasks(LayoutContext context)
		{
			lock (tasks)
			{
				// With nothing queued the method returns before Refresh, so the data is refreshed
				// only after at least one task has run.
				if (tasks.IsEmpty)
				{
					return;
				}
				IObjectIterator it = tasks.Iterator();
				while (it.HasNext)
				{
					try
					{
						IRunnable task = (IRunnable) it.Next();
						// Each task is removed before it runs, so a task that throws is not
						// retried, and the tasks after it stay queued for the next call.
						it.Remove();
						task.Run();
					}
					catch (Exception e)
					{
						// The failure is rethrown as a plain Exception that carries only the
						// message; the lock is released and the Refresh below is skipped.
						throw new Exception(e.Message);
					}
				}
			}
			// Runs outside the lock, after the queue has been fully drained.
			context.GetLayoutData().Refresh();
		}

		public virtual void SetPreferredEdgeLength(Edge edge, double length)
		{
			lock (tasks)
			{
				// A null key is rejected before anything is stored; each setter below makes the
				// same check.
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				preferredEdgeLengths.Put(edge, length);
			}
		}

		public virtual void SetInertia(Node node, double inertia)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				inertias.Put(node, inertia);
			}
		}

		public virtual void SetStress(Node node, double stress)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				stresses.Put(node, stress);
			}
		}

		public virtual void SetCenterX(Node node, double x)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				centerXs.Put(node, x);
			}
		}

		public virtual void SetCenterY(Node node, double y)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				centerYs.Put(node, y);
			}
		}

		public virtual void SetRadius(Node node, double radius)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				radii.Put(node, radius);
			}
		}

		public virtual void SetWeight(Node node, double weight)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				weights.Put(node, weight);
			}
		}

		public virtual void WakeUp(Node node)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				wakeUpNodes.Add(node);
			}
		}

		public virtual void SetDirection(Node node, IVector direction)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				directions.Put(node, direction);
			}
		}

		public virtual void SetCenter(Node node, double x, double y)
		{
			lock (tasks)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				// Both coordinates go into one Point2D, so x and y are committed together.
				centers.Put(node, new Geometry.Point2D(x, y));
			}
		}

		/// <summary>
		/// Returns whether there are queued tasks.
		/// </summary>
		public virtual bool HasTasks()
		{
			lock (tasks)
			{
				return tasks.Count > 0;
			}
		}

		/// <summary>
		/// Returns whether there are changes that have not been committed yet.
		/// </summary>
		public virtual bool HasPendingChanges()
		{
			lock (tasks)
			{
				// Queued tasks are not counted here; HasTasks reports them separately.
				return !centers.IsEmpty
					|| radii.Size() > 0
					|| centerYs.Size() > 0
					|| centerXs.Size() > 0
					|| stresses.Size() > 0
					|| inertias.Size() > 0
					|| preferredEdgeLengths.Size() > 0
					|| wakeUpNodes.Count > 0
					|| weights.Size() > 0
					|| directions.Size() > 0;
			}
		}

		/// <summary>
		/// Writes all buffered changes to the layout data and clears the buffers.
		/// </summary>
		public virtual void CommitChanges(LayoutContext context)
		{
			lock (tasks)
			{
				// Maps are written in a fixed order and each is cleared after its loop; entries
				// whose info lookup yields null are dropped.
				LayoutData data = context.GetLayoutData();

				if (!inertias.IsEmpty)
				{
					IObjectIterator it = inertias.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							// The setters stored boxed doubles, so this cast unboxes them, as do
							// the casts in the loops below.
							info.SetInertia((double) entry.Value);
						}
					}
					inertias.Clear();
				}

				if (!stresses.IsEmpty)
				{
					IObjectIterator it = stresses.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetStress((double) entry.Value);
						}
					}
					stresses.Clear();
				}

				// X values go before the combined centers and Y values after them. For one node,
				// SetCenter therefore overrides SetCenterX, and SetCenterY overrides the y from
				// SetCenter. Example: SetCenterX(n,5), SetCenter(n,1,2) and SetCenterY(n,9), made
				// in any order, commit as x 1 and y 9.
				if (!centerXs.IsEmpty)
				{
					IObjectIterator it = centerXs.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetX((double) entry.Value);
						}
					}
					centerXs.Clear();
				}

				if (!centers.IsEmpty)
				{
					IObjectIterator it = centers.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							Geometry.Point2D center = (Geometry.Point2D) entry.Value;
							info.SetX(center.X);
							info.SetY(center.Y);
						}
					}
					centers.Clear();
				}

				if (!centerYs.IsEmpty)
				{
					IObjectIterator it = centerYs.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetY((double) entry.Value);
						}
					}
					centerYs.Clear();
				}

				if (!radii.IsEmpty)
				{
					IObjectIterator it = radii.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetRadius((double) entry.Value);
						}
					}
					radii.Clear();
				}

				if (!weights.IsEmpty)
				{
					IObjectIterator it = weights.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetWeight((double) entry.Value);
						}
					}
					weights.Clear();
				}

				if (!directions.IsEmpty)
				{
					IObjectIterator it = directions.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						LayoutData.NodeInfo info = GetNodeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetDirection((IVector) entry.Value);
						}
					}
					directions.Clear();
				}

				if (!preferredEdgeLengths.IsEmpty)
				{
					IObjectIterator it = preferredEdgeLengths.EntrySet().Iterator();
					while (it.HasNext)
					{
						MapEntry entry = (MapEntry) it.Next();
						// Edge entries resolve through GetEdgeInfo, unlike all other maps here.
						LayoutData.EdgeInfo info = GetEdgeInfo(data, entry.Key);
						if (info != null)
						{
							info.SetPreferredLength((double) entry.Value);
						}
					}
					preferredEdgeLengths.Clear();
				}

				// Wake-ups run last, after every new value in this commit has been written to the
				// node infos.
				if (!wakeUpNodes.IsEmpty)
				{
					IObjectIterator it = wakeUpNodes.Iterator();
					while (it.HasNext)
					{
						LayoutData.NodeInfo info = GetNodeInfo(data, it.Next());
						if (info != null)
						{
							info.WakeUp();
						}
					}
					wakeUpNodes.Clear();
				}
			}
		}
	}
}
