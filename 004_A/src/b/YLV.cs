/*
 * Queues deferred work under one lock and applies it later in batches. fI collects event objects
 * that fZ runs. RR, RP, RD, RM, Rq, Rk, Rf, RT, bh and Ty record per-node or per-edge values, and
 * Tx pushes these into handlers found through the abstract Rj and RW. Every queue operation takes
 * the lock on pendingEvents, so a queueing call waits while a flush holds it. RZ tells whether fZ
 * has work and RI whether Tx has, and each flush empties what it processed.
 */
using System;

namespace b
{
	abstract internal class YLV : YLd
	{
		/// <summary>
		/// Event queue drained by fZ. It is also the lock object for every other queue here, so all
		/// of them change under one monitor.
		/// </summary>
		private readonly RG pendingEvents;
		protected YbV B;
		/// <summary>
		/// Per-edge values set by RR and handed to the edge handler's a method in Tx.
		/// </summary>
		private Rx edgeValues;
		/// <summary>
		/// Per-node value maps. Each is filled by one setter and applied through one handler method
		/// in Tx: E by RP to e, D by RD to d, G by RM to g, F by Rq to f, B by Rk to b, and A by Rf
		/// to a.
		/// </summary>
		private Rx nodeValuesE;
		private Rx nodeValuesD;
		private Rx nodeValuesG;
		private Rx nodeValuesF;
		private Rx nodeValuesB;
		private Rx nodeValuesA;
		/// <summary>
		/// Nodes queued by Ty; Tx calls the handler's PT once per list entry.
		/// </summary>
		private RG pendingNodes;
		/// <summary>
		/// Ybt locations set by RT, applied through the handler's c method.
		/// </summary>
		private Rx nodeLocations;
		/// <summary>
		/// Coordinate pairs set by bh as RV.II. Their T and v parts go to the handler's g and f
		/// methods, the same ones RM and Rq feed.
		/// </summary>
		private Rx nodeCoordinates;

		/// <summary>
		/// Runs queued events while holding the lock. An empty queue returns from inside the try,
		/// so the finally still releases the lock and context.t().Y() is skipped. An exception from
		/// Px is wrapped and rethrown, which stops the loop and leaves the later events queued for
		/// the next call. The event that failed was already removed and is not retried.
		/// </summary>
		virtual public void fZ(YbG context)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 121, 'G');
			try
			{
				if (pendingEvents.l)
				{
					return;
				}
				Rk iterator = ((RE) pendingEvents).y();
				while (iterator.H)
				{
					try
					{
						YLs originalEvent = (YLs) iterator.M();
						/* remove the object before invoking, since a re-entrant event could handle an event twice if we'd remove after invoke */
						iterator.R();
						/* invoke */
						originalEvent.Px();
					}
					catch (System.Exception ex)
					{
						throw new System.Exception(YUO.G<System.Exception>(ex, 657, 731));
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
			// Reached only after a non-empty queue was fully run and the lock released.
			context.t().Y();
		}

		/// <summary>
		/// Only queues the event; nothing runs until fZ is called.
		/// </summary>
		virtual public void fI(YLs queuedEvent)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 525, 'ȳ');
			try
			{
				pendingEvents.Add(queuedEvent);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Stores the priority boxed and keyed by edge; Tx casts it back to a nullable double. The
		/// null check runs inside the lock, so a null edge throws without changing any queue.
		/// </summary>
		virtual public void RR(Yh edge, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 971, 'ϵ');
			try
			{
				if (edge == null)
				{
					throw new System.ArgumentNullException("Edge must not be null");
				}
				edgeValues.U(edge, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Same pattern as RR but for nodes, feeding nodeValuesE. RD, RM, Rq, Rk and Rf below
		/// differ only in the map they fill.
		/// </summary>
		virtual public void RP(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 564, 'Ȋ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesE.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		virtual public void RD(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 190, '\u0080');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesD.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Shares handler.g with the x part from bh. Tx applies the coordinate batch after this
		/// map, so for a node queued both ways the bh value reaches g last.
		/// </summary>
		virtual public void RM(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 578, 'ɼ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesG.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Tx applies this map after the coordinate batch, so for a node also queued by bh this
		/// value is the last one to reach handler.f.
		/// </summary>
		virtual public void Rq(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 698, 'ʄ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesF.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		virtual public void Rk(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 241, 'Ï');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesB.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		virtual public void Rf(RL node, double priority)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 273, 'į');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeValuesA.U(node, (System.Object)priority);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Unlike the setters, stores no value; the node only marks a PT call in Tx.
		/// </summary>
		virtual public void Ty(RL node)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 355, 'ŝ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingNodes.Add(node);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Only the node is null-checked; location is stored as given and later passed to
		/// handler.c.
		/// </summary>
		virtual public void RT(RL node, Ybt location)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 500, 'Ǌ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeLocations.U(node, location);
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Packs x and y into one RV.II so both parts stay paired until Tx splits them.
		/// </summary>
		virtual public void bh(RL node, double x, double y)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 517, 'Ȼ');
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodeCoordinates.U(node, new RV.II(x, y));
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Looks only at pendingEvents, so it answers whether fZ has work.
		/// </summary>
		virtual public bool RZ()
		{
			bool retVal_667;
			RG _list;
			YCR.y<object>(_list = pendingEvents, 939, 'Ε');
			try
			{
				retVal_667 = pendingEvents.C > 0;
			}
			finally
			{
				YGR.U<object>(_list, 381, 273);
			}
			return retVal_667;
		}

		/// <summary>
		/// True when any queue that Tx drains is non-empty. nodeCoordinates is tested through its q
		/// flag and the other maps through yI() counts; pendingEvents is not consulted.
		/// </summary>
		virtual public bool RI()
		{
			bool retVal_667;
			RG _list;
			YCR.y<object>(_list = pendingEvents, 810, '̔');
			try
			{
				retVal_667 = (!nodeCoordinates.q || nodeValuesB.yI() > 0 || nodeValuesF.yI() > 0
					|| nodeValuesG.yI() > 0 || nodeValuesD.yI() > 0 || nodeValuesE.yI() > 0
					|| edgeValues.yI() > 0 || pendingNodes.C > 0 || nodeValuesA.yI() > 0
					|| nodeLocations.yI() > 0);
			}
			finally
			{
				YGR.U<object>(_list, 805, 841);
			}
			return retVal_667;
		}

		/// <summary>
		/// Applies queued values in a fixed order: E, D, G, coordinates, F, B, A, locations, edges,
		/// then PT calls for pendingNodes. This order decides the winner where maps share a handler
		/// method. Handlers come from Rj or RW using the Ybk from context.t(). A null handler skips
		/// the entry, which is still discarded when the map is cleared afterwards.
		/// </summary>
		virtual public void Tx(YbG context)
		{
			RG _list;
			YCR.y<object>(_list = pendingEvents, 789, '̫');
			try
			{
				Ybk imm = context.t();
				if (!nodeValuesE.q)
				{
					Rk entries = ((RE)nodeValuesE.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						RL node = (RL) entry.j;
						Ybk.FxP handler = Rj(imm, node);
						if (handler != null)
						{
							// The boxed value is cast back to double? and converted through RO.Q
							// before reaching the handler.
							handler.e(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesE.bx();
				}
				if (!nodeValuesD.q)
				{
					Rk entries = ((RE)nodeValuesD.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						RL node = (RL) entry.j;
						Ybk.FxP handler = Rj(imm, node);
						if (handler != null)
						{
							handler.d(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesD.bx();
				}
				if (!nodeValuesG.q)
				{
					Rk entries = ((RE)nodeValuesG.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Ybk.FxP handler = Rj(imm, (RL) entry.j);
						if (handler != null)
						{
							handler.g(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesG.bx();
				}
				// Example: RM(n, 1) and bh(n, 5, 7) make handler.g receive 1 and then 5. With
				// Rq(n, 2) queued as well, f receives 7 and then 2.
				if (!nodeCoordinates.q)
				{
					Rk entries = ((RE)nodeCoordinates.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						RL node = (RL) entry.j;
						Ybk.FxP handler = Rj(imm, node);
						if (handler != null)
						{
							RV.II userPoint = (RV.II)entry.f;
							handler.g(userPoint.T);
							handler.f(userPoint.v);
						}
					}
					nodeCoordinates.bx();
				}
				if (!nodeValuesF.q)
				{
					Rk entries = ((RE)nodeValuesF.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Ybk.FxP handler = Rj(imm, (RL) entry.j);
						if (handler != null)
						{
							handler.f(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesF.bx();
				}
				if (!nodeValuesB.q)
				{
					Rk entries = ((RE)nodeValuesB.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Ybk.FxP handler = Rj(imm, (RL) entry.j);
						if (handler != null)
						{
							handler.b(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesB.bx();
				}
				if (!nodeValuesA.q)
				{
					Rk entries = ((RE)nodeValuesA.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Ybk.FxP handler = Rj(imm, (RL) entry.j);
						if (handler != null)
						{
							handler.a(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					nodeValuesA.bx();
				}
				if (!nodeLocations.q)
				{
					Rk entries = ((RE)nodeLocations.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Ybk.FxP handler = Rj(imm, (RL) entry.j);
						if (handler != null)
						{
							handler.c((Ybt) entry.f);
						}
					}
					nodeLocations.bx();
				}
				if (!edgeValues.q)
				{
					Rk entries = ((RE)edgeValues.bL()).y();
					while (entries.H)
					{
						pa entry = (pa) entries.M();
						Yh edge = (Yh) entry.j;
						Ybk.FxI edgeHandler = RW(imm, edge);
						if (edgeHandler != null)
						{
							edgeHandler.a(RO.Q((System.IConvertible)(object) (System.Nullable<double>)entry.f));
						}
					}
					edgeValues.bx();
				}
				if (!pendingNodes.l)
				{
					Rk nodes = ((RE)pendingNodes).y();
					while (nodes.H)
					{
						RL node = (RL) nodes.M();
						Ybk.FxP handler = Rj(imm, node);
						if (handler != null)
						{
							handler.PT();
						}
					}
					pendingNodes.Clear();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_list);
			}
		}

		/// <summary>
		/// Lists use Rt and keyed maps use Rz. All exist from construction, so no method checks
		/// them for null.
		/// </summary>
		public YLV()
		{
			pendingEvents = new Rt();
			edgeValues = new Rz();
			nodeValuesE = new Rz();
			nodeValuesD = new Rz();
			nodeValuesG = new Rz();
			nodeValuesF = new Rz();
			nodeValuesB = new Rz();
			nodeValuesA = new Rz();
			pendingNodes = new Rt();
			nodeLocations = new Rz();
			nodeCoordinates = new Rz();
		}

		/// <summary>
		/// Return the handler for an edge or node, or null to make Tx skip that entry.
		/// </summary>
		public abstract Ybk.FxI RW(Ybk manager, object item);
		public abstract Ybk.FxP Rj(Ybk manager, object item);
	}

}
