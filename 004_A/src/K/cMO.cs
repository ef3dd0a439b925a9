/*
 * Stages layout changes for a graph and applies them in one batch. Callers queue cMA actions
 * through hv and stage per-node or per-edge values through the setters. hb then runs the queued
 * actions, and hg pushes each staged value onto the layout object that the subclass's CK or Ch
 * returns. Every public method takes the monitor of pendingActions, so staging never interleaves
 * with applying. CZ and Cx let a caller ask whether there is work left for hb or hg.
 */
using System;

namespace k
{
	internal abstract class cMO : cMl
	{
		/// <summary>
		/// Queued cMA actions. Its monitor is also the single lock that guards every staged
		/// collection below.
		/// </summary>
		private readonly TD pendingActions;

		protected cNO K;

		/// <summary>
		/// Each Tr field from here on holds one kind of value keyed by an edge or a node. A
		/// matching setter fills it, and hg empties it with vQ after applying its entries.
		/// </summary>
		private Tr edgeValues;

		private Tr firstNodeValues;

		private Tr secondNodeValues;

		private Tr nodeXValues;

		private Tr nodeYValues;

		private Tr thirdNodeValues;

		private Tr fourthNodeValues;

		/// <summary>
		/// Nodes passed to hC. hg calls D() on each node's layout and then clears the collection.
		/// </summary>
		private TD pendingNodes;

		private Tr nodePoints;

		private Tr nodeLocations;

		/// <summary>
		/// Subclasses supply the layout lookups. hg skips any entry whose lookup returns null, and
		/// that entry is still discarded when its map is cleared.
		/// </summary>
		public abstract cNk.LQO Ch(cNk graph, object edge);

		public abstract cNk.LQi CK(cNk graph, object node);

		/// <summary>
		/// Only queues the action; it runs at the next hb.
		/// </summary>
		public virtual void hv(cMA action)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				pendingActions.Add(action);
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Runs each queued action through AQ while holding the lock, so any setter called
		/// meanwhile waits for the loop to end. CT on context.l() is called after the lock is
		/// released, and is not called at all when the early return on pendingActions.O is taken.
		/// </summary>
		public virtual void hb(cND context)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (pendingActions.O)
				{
					return;
				}
				Tk iterator = ((TS)pendingActions).n();
				while (iterator.HasNext)
				{
					try
					{
						cMA action = (cMA)iterator.A();
						iterator.C();
						action.AQ();
					}
					catch (Exception exception)
					{
						throw new Exception(exception.ToString());
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
			context.l().CT();
		}

		/// <summary>
		/// Applies the staged maps in a fixed order while holding the lock, clearing each map after
		/// its entries have been applied.
		/// </summary>
		public virtual void hg(cND context)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				cNk graph = context.l();
				if (!firstNodeValues.A)
				{
					Tk iterator = ((TS)firstNodeValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.e(TP.O((IConvertible)(double?)entry.m));
						}
					}
					firstNodeValues.vQ();
				}
				if (!secondNodeValues.A)
				{
					Tk iterator = ((TS)secondNodeValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.d(TP.O((IConvertible)(double?)entry.m));
						}
					}
					secondNodeValues.vQ();
				}
				if (!nodeXValues.A)
				{
					Tk iterator = ((TS)nodeXValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.g(TP.O((IConvertible)(double?)entry.m));
						}
					}
					nodeXValues.vQ();
				}
				// nodeXValues and nodeLocations both call g, and nodeLocations runs later, so its
				// value is the one left for a node staged in both. For f the order is reversed:
				// nodeYValues runs after nodeLocations, so nodeYValues wins.
				if (!nodeLocations.A)
				{
					Tk iterator = ((TS)nodeLocations.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							TO.rr location = (TO.rr)entry.m;
							layout.g(location.S);
							layout.f(location.p);
						}
					}
					nodeLocations.vQ();
				}
				if (!nodeYValues.A)
				{
					Tk iterator = ((TS)nodeYValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.f(TP.O((IConvertible)(double?)entry.m));
						}
					}
					nodeYValues.vQ();
				}
				if (!thirdNodeValues.A)
				{
					Tk iterator = ((TS)thirdNodeValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.b(TP.O((IConvertible)(double?)entry.m));
						}
					}
					thirdNodeValues.vQ();
				}
				if (!fourthNodeValues.A)
				{
					Tk iterator = ((TS)fourthNodeValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.a(TP.O((IConvertible)(double?)entry.m));
						}
					}
					fourthNodeValues.vQ();
				}
				if (!nodePoints.A)
				{
					Tk iterator = ((TS)nodePoints.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQi layout = CK(graph, (Mi)entry.U);
						if (layout != null)
						{
							layout.c((cNf)entry.m);
						}
					}
					nodePoints.vQ();
				}
				// Edge entries go through Ch and an LQO layout instead of a node layout.
				if (!edgeValues.A)
				{
					Tk iterator = ((TS)edgeValues.vb()).n();
					while (iterator.HasNext)
					{
						wf entry = (wf)iterator.A();
						cNk.LQO layout = Ch(graph, (MU)entry.U);
						if (layout != null)
						{
							layout.a(TP.O((IConvertible)(double?)entry.m));
						}
					}
					edgeValues.vQ();
				}
				// Handled last, so D() sees every value applied above in this call.
				if (!pendingNodes.O)
				{
					Tk iterator = ((TS)pendingNodes).n();
					while (iterator.HasNext)
					{
						Mi node = (Mi)iterator.A();
						cNk.LQi layout = CK(graph, node);
						if (layout != null)
						{
							layout.D();
						}
					}
					pendingNodes.Clear();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// This setter and each node setter below throw on a null key before touching any map. The
		/// value reaches a layout only at the next hg.
		/// </summary>
		public virtual void Cg(MU edge, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				else
				{
					edgeValues.s(edge, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void CC(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					firstNodeValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void CA(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					secondNodeValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void Cj(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					nodeXValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void CM(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					nodeYValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void CU(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					thirdNodeValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void Cr(Mi node, double value)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					fourthNodeValues.s(node, value);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		public virtual void hC(Mi node)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					pendingNodes.Add(node);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// The cNf point is applied later through layout.c.
		/// </summary>
		public virtual void CW(Mi node, cNf point)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					nodePoints.s(node, point);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Both coordinates are stored together as one TO.rr entry. hg passes them to g and f in a
		/// single step.
		/// </summary>
		public virtual void vF(Mi node, double x, double y)
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				else
				{
					nodeLocations.s(node, new TO.rr(x, y));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Reports queued actions only; staged values are reported by Cx.
		/// </summary>
		public virtual bool CZ()
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				return pendingActions.X > 0;
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// nodeLocations is tested through A and the other maps through nx() &gt; 0. pendingActions
		/// is not part of this check.
		/// </summary>
		public virtual bool Cx()
		{
			TD obj = pendingActions;
			System.Threading.Monitor.Enter(obj);
			try
			{
				return !nodeLocations.A || nodeXValues.nx() > 0 || nodePoints.nx() > 0 || nodeYValues.nx() > 0 || pendingNodes.X > 0 || firstNodeValues.nx() > 0 || thirdNodeValues.nx() > 0 || edgeValues.nx() > 0 || secondNodeValues.nx() > 0 || fourthNodeValues.nx() > 0;
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
		}

		/// <summary>
		/// Every collection, including the lock object, is created here, before any other member
		/// can run.
		/// </summary>
		public cMO()
		{
			pendingActions = new Tf();
			edgeValues = new Ti();
			firstNodeValues = new Ti();
			secondNodeValues = new Ti();
			nodeXValues = new Ti();
			nodeYValues = new Ti();
			thirdNodeValues = new Ti();
			fourthNodeValues = new Ti();
			pendingNodes = new Tf();
			nodePoints = new Ti();
			nodeLocations = new Ti();
		}
	}
}
