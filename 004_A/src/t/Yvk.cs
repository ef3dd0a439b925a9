/*
 * Collects layout changes under one lock and applies them in a single pass. Tasks arrive through
 * Uf; per-node and per-edge values arrive through the J-prefixed setters, US and xf. Every public
 * method here, queries included, holds the monitor of pendingTasks, so that one list guards all
 * eleven collections. Uo runs the queued tasks. UR writes each recorded value onto the object that
 * the abstract two-argument JI or Jy lookup returns for the layout from a.k().
 */
using System;
using System.Threading;
namespace T
{
	internal abstract class Yvk : Yfl
	{
		/// <summary>
		/// These two-argument overloads are the subclass lookups from a layout and an edge or node
		/// to the object UR writes to; unlike the parameterless JI and Jy, they query nothing. When
		/// they return null, UR skips that entry.
		/// </summary>
		public abstract YYJ.bsR Jy(YYJ p0, object p1);
		public abstract YYJ.bsn JI(YYJ p0, object p1);
		/// <summary>
		/// Holds the queued tasks and is also the monitor every method locks, so the value
		/// collections below are guarded by it too.
		/// </summary>
		private readonly vk pendingTasks;
		protected Yfk q;
		private vA edgeValues;
		private vA nodeValuesE;
		private vA nodeValuesD;
		private vA nodeXs;
		private vA nodeYs;
		private vA nodeValuesB;
		private vA nodeValuesA;
		private vk markedNodes;
		private vA nodePoints;
		private vA nodeLocations;
		/// <summary>
		/// Only queues the task; it runs when Uo is next called.
		/// </summary>
		public virtual void Uf(YfZ a)
		{
			vk b = pendingTasks;
			Monitor.Enter(b);
			try
			{
				pendingTasks.Add(a);
			}
			finally
			{
				Monitor.Exit(b);
			}
		}
		/// <summary>
		/// Runs the queued tasks one by one with the lock held. If pendingTasks.T holds, the method
		/// returns at once and a.k().X() is not called; otherwise a.k().X() runs after the lock is
		/// released.
		/// </summary>
		public virtual void Uo(YYD a)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (pendingTasks.T)
				{
					return;
				}
				vY cursor = ((vf)pendingTasks).m();
				while (cursor.T)
				{
					try
					{
						YfZ task = (YfZ)cursor.J();
						cursor.L();
						task.JC();
					}
					catch (System.Exception ex)
					{
						// A failing task is rethrown as a new System.Exception with a message from
						// Ypf.W, and later tasks in the list do not run; finally still releases
						// the lock.
						throw new System.Exception(Ypf.W<System.Exception>(ex, 'έ', 'ϧ'));
					}
				}
			}
			finally
			{
				Monitor.Exit(c);
			}
			a.k().X();
		}
		public virtual void Jg(YZ a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Edge must not be null");
				}
				// Each setter checks for null inside the lock, so a rejected call still releases
				// the monitor through finally.
				edgeValues.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void JH(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesE.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void JK(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesD.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void JW(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeXs.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void Jv(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeYs.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void JU(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesB.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void JN(fU a, double b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesA.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		public virtual void US(fU a)
		{
			vk b = pendingTasks;
			Monitor.Enter(b);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				markedNodes.Add(a);
			}
			finally
			{
				Monitor.Exit(b);
			}
		}
		public virtual void Je(fU a, YYw b)
		{
			vk c = pendingTasks;
			Monitor.Enter(c);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodePoints.R(a, b);
			}
			finally
			{
				Monitor.Exit(c);
			}
		}
		/// <summary>
		/// Stores x and y together as one vG.Lj. UR applies these after the nodeXs values and
		/// before the nodeYs values.
		/// </summary>
		public virtual void xf(fU a, double b, double c)
		{
			vk c2 = pendingTasks;
			Monitor.Enter(c2);
			try
			{
				if (a == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeLocations.R(a, new vG.Lj(b, c));
			}
			finally
			{
				Monitor.Exit(c2);
			}
		}
		/// <summary>
		/// Looks only at the task list; recorded values are reported by Jy().
		/// </summary>
		public virtual bool JI()
		{
			bool result;
			vk b = pendingTasks;
			Monitor.Enter(b);
			try
			{
				result = (pendingTasks.X > 0);
			}
			finally
			{
				Monitor.Exit(b);
			}
			return result;
		}
		public virtual bool Jy()
		{
			bool result;
			vk b = pendingTasks;
			Monitor.Enter(b);
			try
			{
				// nodeLocations is tested through T, the other maps through my(), and markedNodes
				// through X.
				result = !nodeLocations.T
					|| nodeValuesB.my() > 0
					|| nodeYs.my() > 0
					|| nodeXs.my() > 0
					|| nodeValuesD.my() > 0
					|| nodeValuesE.my() > 0
					|| edgeValues.my() > 0
					|| markedNodes.X > 0
					|| nodeValuesA.my() > 0
					|| nodePoints.my() > 0;
			}
			finally
			{
				Monitor.Exit(b);
			}
			return result;
		}
		/// <summary>
		/// Applies the collections in a fixed order: nodeValuesE, nodeValuesD, nodeXs,
		/// nodeLocations, nodeYs, nodeValuesB, nodeValuesA, nodePoints, edge values, then marked
		/// nodes. mC is called on each map after its entries are applied.
		/// </summary>
		public virtual void UR(YYD a)
		{
			vk b = pendingTasks;
			Monitor.Enter(b);
			try
			{
				YYJ layout = a.k();
				if (!nodeValuesE.T)
				{
					vY cursor = ((vf)nodeValuesE.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						fU node = (fU)entry.b;
						YYJ.bsn nodeLayout = JI(layout, node);
						if (nodeLayout != null)
						{
							nodeLayout.e(fR.t((IConvertible)entry.s));
						}
					}
					nodeValuesE.mC();
				}
				if (!nodeValuesD.T)
				{
					vY cursor = ((vf)nodeValuesD.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						fU node = (fU)entry.b;
						YYJ.bsn nodeLayout = JI(layout, node);
						if (nodeLayout != null)
						{
							nodeLayout.d(fR.t((IConvertible)entry.s));
						}
					}
					nodeValuesD.mC();
				}
				if (!nodeXs.T)
				{
					vY cursor = ((vf)nodeXs.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, (fU)entry.b);
						if (nodeLayout != null)
						{
							nodeLayout.g(fR.t((IConvertible)entry.s));
						}
					}
					nodeXs.mC();
				}
				// The order decides conflicts. Given JW(n, 10), xf(n, 20, 30) and Jv(n, 40), g is
				// called with 10 then 20 and f with 30 then 40, so the last g call comes from xf
				// and the last f call from Jv.
				if (!nodeLocations.T)
				{
					vY cursor = ((vf)nodeLocations.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						fU node = (fU)entry.b;
						YYJ.bsn nodeLayout = JI(layout, node);
						if (nodeLayout != null)
						{
							vG.Lj location = (vG.Lj)entry.s;
							nodeLayout.g(location.D);
							nodeLayout.f(location.q);
						}
					}
					nodeLocations.mC();
				}
				if (!nodeYs.T)
				{
					vY cursor = ((vf)nodeYs.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, (fU)entry.b);
						if (nodeLayout != null)
						{
							nodeLayout.f(fR.t((IConvertible)entry.s));
						}
					}
					nodeYs.mC();
				}
				if (!nodeValuesB.T)
				{
					vY cursor = ((vf)nodeValuesB.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, (fU)entry.b);
						if (nodeLayout != null)
						{
							nodeLayout.b(fR.t((IConvertible)entry.s));
						}
					}
					nodeValuesB.mC();
				}
				if (!nodeValuesA.T)
				{
					vY cursor = ((vf)nodeValuesA.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, (fU)entry.b);
						if (nodeLayout != null)
						{
							nodeLayout.a(fR.t((IConvertible)entry.s));
						}
					}
					nodeValuesA.mC();
				}
				if (!nodePoints.T)
				{
					vY cursor = ((vf)nodePoints.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, (fU)entry.b);
						if (nodeLayout != null)
						{
							nodeLayout.c((YYw)entry.s);
						}
					}
					nodePoints.mC();
				}
				if (!edgeValues.T)
				{
					vY cursor = ((vf)edgeValues.mo()).m();
					while (cursor.T)
					{
						hR entry = (hR)cursor.J();
						YZ edge = (YZ)entry.b;
						YYJ.bsR edgeLayout = Jy(layout, edge);
						if (edgeLayout != null)
						{
							edgeLayout.a(fR.t((IConvertible)entry.s));
						}
					}
					edgeValues.mC();
				}
				// Marked nodes carry no value; each node found gets O(), and the list is then
				// cleared, so a US mark is applied once.
				if (!markedNodes.T)
				{
					vY cursor = ((vf)markedNodes).m();
					while (cursor.T)
					{
						fU node = (fU)cursor.J();
						YYJ.bsn nodeLayout = JI(layout, node);
						if (nodeLayout != null)
						{
							nodeLayout.O();
						}
					}
					markedNodes.Clear();
				}
			}
			finally
			{
				Monitor.Exit(b);
			}
		}
		/// <summary>
		/// The task list and the marked-node list are vv instances; every keyed value collection is
		/// a vU.
		/// </summary>
		public Yvk()
		{
			pendingTasks = new vv();
			edgeValues = new vU();
			nodeValuesE = new vU();
			nodeValuesD = new vU();
			nodeXs = new vU();
			nodeYs = new vU();
			nodeValuesB = new vU();
			nodeValuesA = new vU();
			markedNodes = new vv();
			nodePoints = new vU();
			nodeLocations = new vU();
		}
	}
}
