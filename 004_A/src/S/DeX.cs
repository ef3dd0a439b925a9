/*
 * Buffers per-node and per-edge changes and a list of handlers under one lock, then applies the
 * changes to layout data in a single pass. Setters such as ef, eb or Sj only record the value in
 * the store for that kind of change. hl fetches each entry's layout data through the abstract eV
 * or eG, writes the value and empties the store. eG tells callers whether any store still holds
 * work, and hN drains the handler list before calling L on the graph's layout data.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
namespace S
{
	internal abstract class DeX : Dej
	{
		/// <summary>
		/// Also the monitor object: every method passes it to DLI.D and releases it in finally with
		/// Monitor.Exit or yD.H, so all stores below are read and written under this one lock.
		/// </summary>
		private readonly eI updateHandlers = new KD();

		protected DDX p;

		private KP pendingEdgeValues = new Ks();

		private KP pendingValuesE = new Ks();

		private KP pendingValuesD = new Ks();

		private KP pendingX = new Ks();

		private KP pendingY = new Ks();

		private KP pendingValuesB = new Ks();

		private KP pendingValuesA = new Ks();

		private eI pendingResets = new KD();

		private KP pendingVectors = new Ks();

		private KP pendingLocations = new Ks();

		public virtual void hj(Den handler)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 113, '0');
			try
			{
				this.updateHandlers.Add(handler);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public abstract DDK.NdL eG(DDK layoutGraph, object edge);

		public abstract DDK.NXz eV(DDK layoutGraph, object node);

		public virtual void hN(DDe graph)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 556, 'ɭ');
			try
			{
				if (this.updateHandlers.E)
				{
					return;
				}
				ez cursor = ((KL)this.updateHandlers).O();
				while (cursor.L)
				{
					try
					{
						Den handler = (Den)cursor.e();
						// w is called on the cursor before the handler's eT runs; an exception
						// from any handler is wrapped in a new Exception and ends the loop, so
						// later handlers are not run.
						cursor.w();
						handler.eT();
					}
					catch (Exception ex)
					{
						throw new Exception(DXP.G<Exception>(ex, 185, 204));
					}
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
			// Runs after the lock is released, and only when E did not report the handler list,
			// because that case returns inside the try.
			graph.Q().L();
		}

		public virtual void ew(Dz edge, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 365, 'Ĭ');
			try
			{
				if (edge == null)
				{
					// The check sits inside the lock; finally still releases the lock when this
					// throws.
					throw new ArgumentNullException("Edge must not be null");
				}
				this.pendingEdgeValues.N(edge, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void ef(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 791, '͖');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingValuesE.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void ei(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 797, '͜');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingValuesD.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void eb(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 10, 'K');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingX.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void eA(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 242, '³');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingY.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void eh(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 947, 'ϲ');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingValuesB.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void eC(eP node, double value)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 1007, 'ή');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingValuesA.N(node, value);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void hu(eP node)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 521, 'Ɉ');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingResets.Add(node);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void ey(eP node, DDu vector)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 482, 'ƣ');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingVectors.N(node, vector);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual void Sj(eP node, double x, double y)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 415, 'Ǟ');
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				this.pendingLocations.N(node, new KR.WH(x, y));
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public virtual bool eV()
		{
			bool result;
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 937, 'Ϩ');
			try
			{
				result = (this.updateHandlers.c > 0);
			}
			finally
			{
				yD.H<object>(obj, 'ˉ', 746);
			}
			return result;
		}

		public virtual bool eG()
		{
			bool result;
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 52, 'u');
			try
			{
				// Locations are tested through A, the other node and edge stores through OG() > 0
				// and resets through c > 0; any single non-empty store makes the result true.
				result = (!this.pendingLocations.A || this.pendingValuesB.OG() > 0 || this.pendingY.OG() > 0 || this.pendingX.OG() > 0 || this.pendingValuesD.OG() > 0 || this.pendingValuesE.OG() > 0 || this.pendingEdgeValues.OG() > 0 || this.pendingResets.c > 0 || this.pendingValuesA.OG() > 0 || this.pendingVectors.OG() > 0);
			}
			finally
			{
				yD.H<object>(obj, 'Ņ', 358);
			}
			return result;
		}

		public virtual void hl(DDe graph)
		{
			object obj;
			DLI.D<object>(obj = this.updateHandlers, 508, 'ƽ');
			try
			{
				// Stores are applied in a fixed order, each completely before the next: E, D, X,
				// locations, Y, B, A, vectors, edge values, then resets.
				DDK layoutGraph = graph.Q();
				if (!this.pendingValuesE.A)
				{
					ez cursor = ((KL)this.pendingValuesE.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						// Nodes for which eV returns no layout data are skipped.
						if (nodeData != null)
						{
							nodeData.e(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingValuesE.OT();
				}
				if (!this.pendingValuesD.A)
				{
					ez cursor = ((KL)this.pendingValuesD.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.d(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingValuesD.OT();
				}
				if (!this.pendingX.A)
				{
					ez cursor = ((KL)this.pendingX.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.g(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingX.OT();
				}
				// Locations come after pendingX and before pendingY, so for one node a queued
				// location overrides a queued X, while a queued Y overrides the location's y.
				if (!this.pendingLocations.A)
				{
					ez cursor = ((KL)this.pendingLocations.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							// A location carries both coordinates in one KR.WH: H is written
							// through g like pendingX, and c through f like pendingY.
							KR.WH location = (KR.WH)entry.T;
							nodeData.g(location.H);
							nodeData.f(location.c);
						}
					}
					this.pendingLocations.OT();
				}
				if (!this.pendingY.A)
				{
					ez cursor = ((KL)this.pendingY.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.f(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingY.OT();
				}
				if (!this.pendingValuesB.A)
				{
					ez cursor = ((KL)this.pendingValuesB.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.b(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingValuesB.OT();
				}
				if (!this.pendingValuesA.A)
				{
					ez cursor = ((KL)this.pendingValuesA.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.a(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingValuesA.OT();
				}
				if (!this.pendingVectors.A)
				{
					ez cursor = ((KL)this.pendingVectors.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, (eP)entry.N);
						if (nodeData != null)
						{
							nodeData.c((DDu)entry.T);
						}
					}
					this.pendingVectors.OT();
				}
				if (!this.pendingEdgeValues.A)
				{
					ez cursor = ((KL)this.pendingEdgeValues.ON()).O();
					while (cursor.L)
					{
						aR entry = (aR)cursor.e();
						// Edge entries look up their data through eG rather than eV.
						DDK.NdL edgeData = this.eG(layoutGraph, (Dz)entry.N);
						if (edgeData != null)
						{
							edgeData.a(global::S.eC.K((IConvertible)entry.T));
						}
					}
					this.pendingEdgeValues.OT();
				}
				// Resets run last, so Q is called on a node's layout data after every other queued
				// value for that node has been written.
				if (!this.pendingResets.E)
				{
					ez cursor = ((KL)this.pendingResets).O();
					while (cursor.L)
					{
						eP node = (eP)cursor.e();
						DDK.NXz nodeData = this.eV(layoutGraph, node);
						if (nodeData != null)
						{
							nodeData.Q();
						}
					}
					this.pendingResets.Clear();
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}
	}
}
