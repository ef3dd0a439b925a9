/*
 * Queues edges and per-node and per-edge values behind one lock and applies them later in one
 * pass. fU queues edges, and fN drains them by calling Gt on each. The setter methods store values
 * in maps keyed by element, and fG writes every queued value onto the rows that Go and GL return.
 * DN and DU report whether anything is waiting.
 */
namespace q
{
	using System;

	using Object = System.Object;

	abstract class bDt : xP
	{
		public virtual void  fU(fq edge)
		{
			lock(this.pendingEdges)
			{
				this.pendingEdges.Add(edge);
			}
		}

		public virtual void  fN(xi context)
		{
			lock(this.pendingEdges)
			{
				// When pendingEdges.G holds, this returns before context.O().H() is reached;
				// otherwise H runs after the lock is released.
				if (this.pendingEdges.G)
				{
					return;
				}
				bN it = this.pendingEdges.U();
				while (it.W)
				{
					try
					{
						fq edge = (fq) it.D();
						// it.f() runs before edge.Gt(), so it takes effect even if Gt throws.
						it.f();
						edge.Gt();
					}
					catch (Exception exception)
					{
						// The new exception carries only the text from byq.M, not the original as
						// its inner exception, and it leaves both the loop and the lock.
						throw new System.Exception(byq.M<Exception>(exception, '[', '8'));
					}
				}
			}
			context.O().H();
		}
		
		public virtual void  Gc(PP edge, double activation)
		{
			lock(this.pendingEdges)
			{
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				// Values are boxed to object for storage; fG casts them back through IConvertible
				// before bM.J.
				this.edgeValues.No(edge, (Object) (activation));
			}
		}
		
		public virtual void  Gh(PN node, double activation)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeEValues.No(node, (Object) (activation));
			}
		}
		
		public virtual void  GX(PN node, double x)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeDValues.No(node, (Object) (x));
			}
		}
		
		public virtual void  GW(PN node, double x)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeXValues.No(node, (Object) (x));
			}
		}
		
		public virtual void  Gj(PN node, double y)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeYValues.No(node, (Object) (y));
			}
		}
		
		public virtual void  Gv(PN node, double y)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeBValues.No(node, (Object) (y));
			}
		}
		
		public virtual void  Gy(PN node, double y)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeAValues.No(node, (Object) (y));
			}
		}
		
		public virtual void  fD(PN node)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.resetNodes.Add(node);
			}
		}
		
		public virtual void  Gm(PN node, ZS point)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodePoints.No(node, point);
			}
		}
		
		public virtual void  L(PN node, double x, double y)
		{
			lock(this.pendingEdges)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.nodeLocations.No(node, new Wl.MP(x, y));
			}
		}
		
		public virtual bool DN()
		{
			lock(this.pendingEdges)
			{
				// Counts only queued edges; the value maps are checked by DU.
				return this.pendingEdges.r > 0;
			}
		}
		
		public virtual bool DU()
		{
			lock(this.pendingEdges)
			{
				// Checks the queues in a fixed order and returns true at the first that still
				// holds entries; nodeLocations is tested through its a flag, resetNodes through r,
				// and the rest through NZ().
				if (!this.nodeLocations.a)
				{
					return true;
				}
				if (this.nodeBValues.NZ() > 0)
				{
					return true;
				}
				if (this.nodeYValues.NZ() > 0)
				{
					return true;
				}
				if (this.nodeXValues.NZ() > 0)
				{
					return true;
				}
				if (this.nodeDValues.NZ() > 0)
				{
					return true;
				}
				if (this.nodeEValues.NZ() > 0)
				{
					return true;
				}
				if (this.edgeValues.NZ() > 0)
				{
					return true;
				}
				if (this.resetNodes.r > 0)
				{
					return true;
				}
				if (this.nodeAValues.NZ() > 0)
				{
					return true;
				}
				return this.nodePoints.NZ() > 0;
			}
		}
		
		public virtual void  fG(xi context)
		{
			// The diagram is fetched before the lock is taken, so O() is not called while holding
			// it.
			xl diagram = context.O();
			lock(this.pendingEdges)
			{
				// Queues are applied in this order, which decides conflicts for one node: X
				// values, then locations, then Y values all write g or f, so a queued location
				// overrides an X value and a Y value overrides the location's f.
				if (!this.nodeEValues.a)
				{
					bN it = this.nodeEValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.e(bM.J((IConvertible) item.R));
						}
					}
					// Np runs after the loop even when Go returned null for some nodes.
					this.nodeEValues.Np();
				}
				if (!this.nodeDValues.a)
				{
					bN it = this.nodeDValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.d(bM.J((IConvertible) item.R));
						}
					}
					this.nodeDValues.Np();
				}
				if (!this.nodeXValues.a)
				{
					bN it = this.nodeXValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.g(bM.J((IConvertible) item.R));
						}
					}
					this.nodeXValues.Np();
				}
				if (!this.nodeLocations.a)
				{
					bN it = this.nodeLocations.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							Wl.MP p = (Wl.MP) (item.R);
							rrow.g(p.I);
							rrow.f(p.Q);
						}
					}
					this.nodeLocations.Np();
				}
				if (!this.nodeYValues.a)
				{
					bN it = this.nodeYValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.f(bM.J((IConvertible) item.R));
						}
					}
					this.nodeYValues.Np();
				}
				if (!this.nodeBValues.a)
				{
					bN it = this.nodeBValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.b(bM.J((IConvertible) item.R));
						}
					}
					this.nodeBValues.Np();
				}
				if (!this.nodeAValues.a)
				{
					bN it = this.nodeAValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.a(bM.J((IConvertible) item.R));
						}
					}
					this.nodeAValues.Np();
				}
				if (!this.nodePoints.a)
				{
					bN it = this.nodePoints.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PN node = (PN) item.o;
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.c((ZS) item.R);
						}
					}
					this.nodePoints.Np();
				}
				if (!this.edgeValues.a)
				{
					bN it = this.edgeValues.NI().U();
					while (it.W)
					{
						Gi item = (Gi) it.D();
						PP edge = (PP) item.o;
						xl.oz rrow = GL(diagram, edge);
						if (rrow != null)
						{
							rrow.a(bM.J((IConvertible) item.R));
						}
					}
					this.edgeValues.Np();
				}
				// Reset nodes are handled last, so n() runs after every value queued for the same
				// node has been written.
				if (!this.resetNodes.G)
				{
					bN it = this.resetNodes.U();
					while (it.W)
					{
						PN node = (PN) it.D();
						xl.oa rrow = Go(diagram, node);
						if (rrow != null)
						{
							rrow.n();
						}
					}
					this.resetNodes.Clear();
				}
			}
		}
		/// <summary>
		/// Besides holding queued edges, this list is the lock object for every queue in the class;
		/// being readonly, the lock object cannot change.
		/// </summary>
		private readonly PJ pendingEdges;
		protected fE U;
		private yC edgeValues;
		private yC nodeEValues;
		private yC nodeDValues;
		private yC nodeXValues;
		private yC nodeYValues;
		private yC nodeBValues;
		private yC nodeAValues;
		private PJ resetNodes;
		private yC nodePoints;
		private yC nodeLocations;
		public bDt()
		{
			this.pendingEdges = new PG();
			this.edgeValues = new yG();
			this.nodeEValues = new yG();
			this.nodeDValues = new yG();
			this.nodeXValues = new yG();
			this.nodeYValues = new yG();
			this.nodeBValues = new yG();
			this.nodeAValues = new yG();
			this.resetNodes = new PG();
			this.nodePoints = new yG();
			this.nodeLocations = new yG();
		}
		/// <summary>
		/// Subclasses map a node or edge to its row; a null result makes fG skip that entry.
		/// </summary>
		public abstract xl.oa Go(xl diagram, object element);
		public abstract xl.oz GL(xl diagram, object element);

		internal static string j<T0, T1>(T0 first, T1 second, char key, int seed) where T0 : class where T1 : class
		{
			// Casting through object throws InvalidCastException unless both arguments are strings
			// or null.
			return string.Concat((string) (object) first, (string) (object) second);
		}

		internal static void k<T0>(T0 target, char key, int seed)
		{
			// Takes target's monitor without releasing it; the caller must call Monitor.Exit on
			// the same object from the same thread.
			System.Threading.Monitor.Enter((object) target);
		}
	}
}
