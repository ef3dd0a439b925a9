/*
 * Records pending changes to a layout and applies them in one batch. The setters store a value per
 * node or edge in one of ten queues, and Vm writes each queue into a layout graph's node or edge
 * info and then runs Ha on it. VQ calls every registered listener. Each method brackets its work
 * with KfX.B on the listeners list and a release of that list in finally, so the list also serves
 * as the lock for all the queues. Subclasses supply YT and YR, which map a queued key to edge or
 * node info.
 */
namespace W
{
	using System;
	using System.Threading;

	abstract internal class KHY : KHe
	{
		/// <summary>
		/// This list's monitor also guards every queue below.
		/// </summary>
		private readonly sl listeners;
		protected KiY ccj;
		private sg edgeValues;
		/// <summary>
		/// Each of the six nodeValues queues feeds its own node-info setter in Vm: E goes to e, D
		/// to d, G to g, F to f, B to b and A to a.
		/// </summary>
		private sg nodeValuesE;
		private sg nodeValuesD;
		private sg nodeValuesG;
		private sg nodeValuesF;
		private sg nodeValuesB;
		private sg nodeValuesA;
		/// <summary>
		/// These are nodes queued by VD. They carry no value, and Vm only calls L on the info of
		/// each.
		/// </summary>
		private sl markedNodes;
		private sg nodeVectors;
		private sg nodePositions;

		public virtual void VO(KHw listener)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 888, 805);
			try
			{
				listeners.Add(listener);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void VQ(Kis layout)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 723, 654);
			try
			{
				// With no listeners the method returns here, which also skips the layout.S().S()
				// call that follows the lock.
				if (listeners.h)
				{
					return;
				}
				sB iterator = ((sr) listeners).H();
				while (iterator.g)
				{
					try
					{
						KHw listener = (KHw) iterator.Y();
						iterator.X();
						// A failure in any listener is rethrown as a plain Exception built from
						// Kpr.R, so the remaining listeners are not called.
						listener.Ya();
					}
					catch (Exception ex)
					{
						throw new Exception(Kpr.R<Exception>(ex, 83, 25));
					}
				}
			}
			finally
			{
				Monitor.Exit(sync);
			}
			// This call runs only after the finally has released the lock.
			layout.S().S();
		}

		public virtual void Yj(Kz edge, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 932, 1017);
			try
			{
				// The null check runs while the lock is held. The finally releases the lock on the
				// exception path too, and every setter below follows this pattern.
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				edgeValues.D(edge, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void Ys(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 900, 985);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesE.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void Yl(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 804, 889);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesD.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void YE(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 293, 376);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesG.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void Yb(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 953, 996);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesF.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void YV(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 747, 694);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesB.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void Yi(sH node, double value)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 109, 48);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeValuesA.D(node, value);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void VD(sH node)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 131, 222);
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
				Monitor.Exit(sync);
			}
		}

		public virtual void Yk(sH node, KiH vector)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 358, 315);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeVectors.D(node, vector);
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual void pO(sH node, double x, double y)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 427, 502);
			try
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				// Vm later passes B to the g setter and R to the f setter.
				nodePositions.D(node, new sJ.JS(x, y));
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public virtual bool YR()
		{
			bool result;
			sl sync = listeners;
			KfX.B<object>(sync, 662, 715);
			try
			{
				result = listeners.W > 0;
			}
			finally
			{
				KiT.D<object>(sync, 615, 'ɟ');
			}
			return result;
		}

		public virtual bool YT()
		{
			bool result;
			sl sync = listeners;
			KfX.B<object>(sync, 943, 1010);
			try
			{
				// The result is true if nodePositions fails its C test or any of the other nine
				// queues has a positive count.
				result = !nodePositions.C || nodeValuesB.HT() > 0 || nodeValuesF.HT() > 0 || nodeValuesG.HT() > 0 || nodeValuesD.HT() > 0 || nodeValuesE.HT() > 0 || edgeValues.HT() > 0 || markedNodes.W > 0 || nodeValuesA.HT() > 0 || nodeVectors.HT() > 0;
			}
			finally
			{
				KiT.D<object>(sync, 745, 'ˑ');
			}
			return result;
		}

		public virtual void Vm(Kis layout)
		{
			sl sync = listeners;
			KfX.B<object>(sync, 545, 636);
			try
			{
				// Queues are applied in a fixed order, and later ones win for the same node. A
				// queued position replaces a nodeValuesG value, because both use g. nodeValuesF,
				// which comes after positions, replaces a position's y through f.
				Kic graph = layout.S();
				if (!nodeValuesE.C)
				{
					sB iterator = ((sr) nodeValuesE.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						// Keys that YR cannot map to node info are skipped, and Ha still runs on
						// the queue after the loop.
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.e(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesE.Ha();
				}
				if (!nodeValuesD.C)
				{
					sB iterator = ((sr) nodeValuesD.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.d(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesD.Ha();
				}
				if (!nodeValuesG.C)
				{
					sB iterator = ((sr) nodeValuesG.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.g(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesG.Ha();
				}
				if (!nodePositions.C)
				{
					sB iterator = ((sr) nodePositions.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							sJ.JS position = (sJ.JS) entry.s;
							info.g(position.B);
							info.f(position.R);
						}
					}
					nodePositions.Ha();
				}
				if (!nodeValuesF.C)
				{
					sB iterator = ((sr) nodeValuesF.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.f(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesF.Ha();
				}
				if (!nodeValuesB.C)
				{
					sB iterator = ((sr) nodeValuesB.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.b(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesB.Ha();
				}
				if (!nodeValuesA.C)
				{
					sB iterator = ((sr) nodeValuesA.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.a(sf.B((IConvertible) entry.s));
						}
					}
					nodeValuesA.Ha();
				}
				if (!nodeVectors.C)
				{
					sB iterator = ((sr) nodeVectors.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						Kic.OnT info = YR(graph, (sH) entry.J);
						if (info != null)
						{
							info.c((KiH) entry.s);
						}
					}
					nodeVectors.Ha();
				}
				if (!edgeValues.C)
				{
					sB iterator = ((sr) edgeValues.HQ()).H();
					while (iterator.g)
					{
						Jf entry = (Jf) iterator.Y();
						// Edges go through the subclass's YT lookup and the edge info's a setter.
						Kic.OnM info = this.YT(graph, (Kz) entry.J);
						if (info != null)
						{
							info.a(sf.B((IConvertible) entry.s));
						}
					}
					edgeValues.Ha();
				}
				if (!markedNodes.h)
				{
					sB iterator = ((sr) markedNodes).H();
					while (iterator.g)
					{
						sH node = (sH) iterator.Y();
						Kic.OnT info = YR(graph, node);
						if (info != null)
						{
							info.L();
						}
					}
					markedNodes.Clear();
				}
			}
			finally
			{
				Monitor.Exit(sync);
			}
		}

		public KHY()
		{
			// Lists use su and keyed queues use cK. Every queue exists before a subclass
			// constructor runs.
			listeners = new su();
			edgeValues = new cK();
			nodeValuesE = new cK();
			nodeValuesD = new cK();
			nodeValuesG = new cK();
			nodeValuesF = new cK();
			nodeValuesB = new cK();
			nodeValuesA = new cK();
			markedNodes = new su();
			nodeVectors = new cK();
			nodePositions = new cK();
		}

		/// <summary>
		/// When these return null, Vm skips the entry.
		/// </summary>
		public abstract Kic.OnM YT(Kic graph, object item);
		public abstract Kic.OnT YR(Kic graph, object item);
	}
}
