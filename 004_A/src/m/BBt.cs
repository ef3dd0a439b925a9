/*
 * Collects pending tasks and values keyed by node or edge from any thread, and applies them to
 * graph data later; one lock on pendingTasks guards every collection. EH queues tasks and Eu runs
 * them. The node and edge setters, EI, oA and MH record entries, oD reports whether any wait, and
 * El writes each map into the node or edge data returned by the abstract lookups, then clears that
 * map.
 */
using System;

namespace M
{
	internal abstract class BBt : BBq
	{
		/// <summary>
		/// Serves as the lock object for all recorded values, not only for the task list.
		/// </summary>
		private readonly rI pendingTasks;

		protected Bat N;
		private rx edgeValues;

		private rx nodeValuesE;

		private rx nodeValuesD;

		private rx nodeXValues;

		private rx nodeYValues;

		private rx nodeValuesB;

		private rx nodeValuesA;

		private rI nodesToUpdate;

		private rx nodeVectors;

		private rx nodeCoordinates;

		/// <summary>
		/// These return the data object for an edge or a node in p; El skips entries for which they
		/// return null.
		/// </summary>
		public abstract Bae.WVy oD(Bae p, object n);

		public abstract Bae.WVT ot(Bae p, object n);

		public BBt()
		{
			pendingTasks = new rv();
			edgeValues = new Ga();
			nodeValuesE = new Ga();
			nodeValuesD = new Ga();
			nodeXValues = new Ga();
			nodeYValues = new Ga();
			nodeValuesB = new Ga();
			nodeValuesA = new Ga();
			nodesToUpdate = new rv();
			nodeVectors = new Ga();
			nodeCoordinates = new Ga();
		}

		public virtual void EH(BBI b)
		{
			lock (pendingTasks)
			{
				pendingTasks.Add(b);
			}
		}

		public virtual void Eu(BaM dataAcceptor)
		{
			lock (pendingTasks)
			{
				// When m holds, the method returns here, and R().Y() below is not called.
				if (pendingTasks.m)
				{
					return;
				}
				rt iterator = ((rW)pendingTasks).g();
				while (iterator.R)
				{
					try
					{
						BBI task = (BBI)iterator.o();
						// The task is removed before it runs, so a task that throws is not run
						// again; the wrapped exception ends the loop and leaves later tasks
						// queued, and other threads wait on the lock until the loop ends.
						iterator.F();
						task.ow();
					}
					catch (Exception ex)
					{
						throw new Exception(Oa.a<Exception>(ex, 'Ç', 203));
					}
				}
			}
			// Called outside the lock, after the queue has been drained.
			dataAcceptor.R().Y();
		}

		public virtual void oJ(Bz a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				// Like each node setter below, this records one value in a map of its own; El
				// later hands it to the edge data's a.
				edgeValues.u(a, target);
			}
		}

		public virtual void oB(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesE.u(a, target);
			}
		}

		public virtual void oq(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesD.u(a, target);
			}
		}

		public virtual void oP(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeXValues.u(a, target);
			}
		}

		public virtual void oX(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeYValues.u(a, target);
			}
		}

		public virtual void oE(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesB.u(a, target);
			}
		}

		public virtual void ok(rF a, double target)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesA.u(a, target);
			}
		}

		public virtual void EI(rF a)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodesToUpdate.Add(a);
			}
		}

		public virtual void oA(rF a, Bad p)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeVectors.u(a, p);
			}
		}

		public virtual void MH(rF a, double binding_x, double binding_y)
		{
			lock (pendingTasks)
			{
				if (a == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				// The pair is boxed as one rL.eJ, so El can set both coordinates of a node in the
				// same pass.
				nodeCoordinates.u(a, new rL.eJ(binding_x, binding_y));
			}
		}

		public virtual bool ot()
		{
			lock (pendingTasks)
			{
				// True while tasks wait for Eu.
				return pendingTasks.l > 0;
			}
		}

		public virtual bool oD()
		{
			lock (pendingTasks)
			{
				// nodeCoordinates is tested by the same a flag that El uses to skip it, the other
				// maps by gD, and the node list by l.
				return !nodeCoordinates.a || nodeValuesB.gD() > 0 || nodeYValues.gD() > 0 || nodeXValues.gD() > 0 || nodeValuesD.gD() > 0 || nodeValuesE.gD() > 0 || edgeValues.gD() > 0 || nodesToUpdate.l > 0 || nodeValuesA.gD() > 0 || nodeVectors.gD() > 0;
			}
		}

		/// <summary>
		/// Applies values in a fixed order: E, D, X, coordinates, Y, B, A, vectors, edges, then U
		/// for each listed node. Order decides overlaps: a node given X=5 by oP, (1, 2) by MH and
		/// Y=7 by oX gets g(5) then g(1), and f(2) then f(7), so it ends at x 1 and y 7.
		/// </summary>
		public virtual void El(BaM dataAcceptor)
		{
			lock (pendingTasks)
			{
				Bae graphData = dataAcceptor.R();
				if (!nodeValuesE.a)
				{
					rt iterator = ((rW)nodeValuesE.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						rF node = (rF)entry.S;
						Bae.WVT nodeData = ot(graphData, node);
						if (nodeData != null)
						{
							// Values are stored as object, so each is read back through
							// IConvertible before re.U.
							nodeData.e(re.U((IConvertible)entry.U));
						}
					}
					// Each map is cleared after its pass, including entries whose node had no
					// data, so a recorded value is applied at most once.
					nodeValuesE.gw();
				}
				if (!nodeValuesD.a)
				{
					rt iterator = ((rW)nodeValuesD.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						rF node = (rF)entry.S;
						Bae.WVT nodeData = ot(graphData, node);
						if (nodeData != null)
						{
							nodeData.d(re.U((IConvertible)entry.U));
						}
					}
					nodeValuesD.gw();
				}
				if (!nodeXValues.a)
				{
					rt iterator = ((rW)nodeXValues.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bae.WVT nodeData = ot(graphData, (rF)entry.S);
						if (nodeData != null)
						{
							nodeData.g(re.U((IConvertible)entry.U));
						}
					}
					nodeXValues.gw();
				}
				if (!nodeCoordinates.a)
				{
					rt iterator = ((rW)nodeCoordinates.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						rF node = (rF)entry.S;
						Bae.WVT nodeData = ot(graphData, node);
						if (nodeData != null)
						{
							rL.eJ coordinates = (rL.eJ)entry.U;
							nodeData.g(coordinates.eh);
							nodeData.f(coordinates.ei);
						}
					}
					nodeCoordinates.gw();
				}
				if (!nodeYValues.a)
				{
					rt iterator = ((rW)nodeYValues.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bae.WVT nodeData = ot(graphData, (rF)entry.S);
						if (nodeData != null)
						{
							nodeData.f(re.U((IConvertible)entry.U));
						}
					}
					nodeYValues.gw();
				}
				if (!nodeValuesB.a)
				{
					rt iterator = ((rW)nodeValuesB.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bae.WVT nodeData = ot(graphData, (rF)entry.S);
						if (nodeData != null)
						{
							nodeData.b(re.U((IConvertible)entry.U));
						}
					}
					nodeValuesB.gw();
				}
				if (!nodeValuesA.a)
				{
					rt iterator = ((rW)nodeValuesA.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bae.WVT nodeData = ot(graphData, (rF)entry.S);
						if (nodeData != null)
						{
							nodeData.a(re.U((IConvertible)entry.U));
						}
					}
					nodeValuesA.gw();
				}
				if (!nodeVectors.a)
				{
					rt iterator = ((rW)nodeVectors.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bae.WVT nodeData = ot(graphData, (rF)entry.S);
						if (nodeData != null)
						{
							nodeData.c((Bad)entry.U);
						}
					}
					nodeVectors.gw();
				}
				if (!edgeValues.a)
				{
					rt iterator = ((rW)edgeValues.gu()).g();
					while (iterator.R)
					{
						UG entry = (UG)iterator.o();
						Bz edge = (Bz)entry.S;
						Bae.WVy edgeData = oD(graphData, edge);
						if (edgeData != null)
						{
							edgeData.a(re.U((IConvertible)entry.U));
						}
					}
					edgeValues.gw();
				}
				// U is called on each listed node only after every value map has been written.
				if (!nodesToUpdate.m)
				{
					rt iterator = ((rW)nodesToUpdate).g();
					while (iterator.R)
					{
						rF node = (rF)iterator.o();
						Bae.WVT nodeData = ot(graphData, node);
						if (nodeData != null)
						{
							nodeData.U();
						}
					}
					nodesToUpdate.Clear();
				}
			}
		}
	}
}
