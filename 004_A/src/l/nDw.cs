/*
 * Queues node and edge changes from any caller and applies them in one batch: the setters record
 * values in per-kind maps, iX reports whether anything is pending, and UB pushes every queue onto
 * layouts obtained from the abstract ia and ig, then empties it. Every method ends with
 * Monitor.Exit on the handlers list, so that list also serves as the shared lock for all queues.
 * Uy separately runs the registered handlers.
 */
using System;

namespace @l
{
	internal abstract class nDw : nDa
	{
		/// <summary>
		/// Holds the registered handlers and is the object every method locks on.
		/// </summary>
		private readonly DX handlers;
		protected nnw Y;
		private pD edgeValues;
		private pD nodeValuesM;
		private pD nodeValuesC;
		private pD nodeValuesH;
		private pD nodeValuesE;
		private pD nodeValuesU;
		private pD nodeValuesQ;
		/// <summary>
		/// A list, not a map, so it has no value per node.
		/// </summary>
		private DX markedNodes;
		private pD nodeVectors;
		private pD nodeValuePairs;

		public abstract nnU.AYO ia(nnU graph, object item);
		public abstract nnU.AYY ig(nnU graph, object item);

		public nDw()
		{
			handlers = new DB();
			edgeValues = new ps();
			nodeValuesM = new ps();
			nodeValuesC = new ps();
			nodeValuesH = new ps();
			nodeValuesE = new ps();
			nodeValuesU = new ps();
			nodeValuesQ = new ps();
			markedNodes = new DB();
			nodeVectors = new ps();
			nodeValuePairs = new ps();
		}

		public virtual void UV(nDg handler)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 904, '\u0383');
			try
			{
				handlers.Add(handler);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void Uy(nne context)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 269, 'Ć');
			try
			{
				// With no handlers the method returns inside the lock, so the graph's Y call
				// further down is skipped.
				if (handlers.S)
					return;
				DV iterator = ((Dy)handlers).n();
				while (iterator.J)
				{
					try
					{
						nDg handler = (nDg)iterator.i();
						// The current handler is read before s is called on the iterator and
						// before that handler runs.
						iterator.s();
						handler.iy();
					}
					catch (Exception exception)
					{
						// Any handler failure is rethrown as a new Exception built from the
						// original, which stops the remaining handlers.
						throw new Exception(nCe.AKv.t<Exception>(exception, 703, 740));
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
			// Runs after the lock is released, and only when at least one handler was present.
			context.I().Y();
		}

		public virtual void iO(Dp edge, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 667, 'ʐ');
			try
			{
				if (edge == null)
					throw new ArgumentNullException("Edge must not be null");
				// Values are keyed by edge and boxed; UB converts them back through IConvertible.
				edgeValues.B(edge, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iM(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 740, '˯');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				// The six node-value setters differ only in which map they fill; UB sends each map
				// to a different layout setter.
				nodeValuesM.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iC(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 978, 'ϙ');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeValuesC.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iH(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 828, '̷');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeValuesH.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void ie(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 818, '̹');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeValuesE.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iU(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 398, 'ƅ');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeValuesU.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iQ(DH node, double value)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 965, 'ώ');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeValuesQ.B(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void Ul(DH node)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 839, '͌');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				// Marked nodes are applied in UB through layout.o, which takes no value.
				markedNodes.Add(node);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void iT(DH node, nnT vector)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 4, '\u000F');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				nodeVectors.B(node, vector);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void DV(DH node, double first, double second)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 420, 'Ư');
			try
			{
				if (node == null)
					throw new ArgumentNullException("Node must not be null");
				// Both numbers are stored together so UB applies them to the same node in one
				// step.
				nodeValuePairs.B(node, new Dj.LU(first, second));
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual bool iV()
		{
			bool result;
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 526, 'ȅ');
			try
			{
				// Only reports whether handlers exist; queued values are checked by iX.
				result = handlers.i > 0;
			}
			finally
			{
				Vw.Adh.h<object>(lockObject, 542, 577);
			}
			return result;
		}

		public virtual bool iX()
		{
			bool result;
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 723, '˘');
			try
			{
				// True while any queue holds entries, so after UB has run it stays false until a
				// setter queues something new.
				result = !nodeValuePairs.E
					|| nodeValuesU.na() > 0
					|| nodeValuesE.na() > 0
					|| nodeValuesH.na() > 0
					|| nodeValuesC.na() > 0
					|| nodeValuesM.na() > 0
					|| edgeValues.na() > 0
					|| markedNodes.i > 0
					|| nodeValuesQ.na() > 0
					|| nodeVectors.na() > 0;
			}
			finally
			{
				Vw.Adh.h<object>(lockObject, 817, 878);
			}
			return result;
		}

		public virtual void UB(nne context)
		{
			DX lockObject;
			Vp.Q<object>(lockObject = handlers, 817, '̺');
			try
			{
				// The order of the blocks below decides which value wins when one node sits in
				// several queues.
				nnU graph = context.I();

				if (!nodeValuesM.E)
				{
					DV iterator = ((Dy)nodeValuesM.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						DH node = (DH)entry.Y;
						nnU.AYY layout = ig(graph, node);
						// Nodes without a layout are skipped, yet their entries are still cleared
						// below.
						if (layout != null)
							layout.e(DT.o((IConvertible)entry.p));
					}
					nodeValuesM.nw();
				}

				if (!nodeValuesC.E)
				{
					DV iterator = ((Dy)nodeValuesC.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						DH node = (DH)entry.Y;
						nnU.AYY layout = ig(graph, node);
						if (layout != null)
							layout.d(DT.o((IConvertible)entry.p));
					}
					nodeValuesC.nw();
				}

				if (!nodeValuesH.E)
				{
					DV iterator = ((Dy)nodeValuesH.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						nnU.AYY layout = ig(graph, (DH)entry.Y);
						if (layout != null)
							layout.g(DT.o((IConvertible)entry.p));
					}
					nodeValuesH.nw();
				}

				// Applied after the H queue and before the E queue, so for the same node the
				// pair's first value overrides an H value through g, and an E value then overrides
				// the pair's second value through f.
				if (!nodeValuePairs.E)
				{
					DV iterator = ((Dy)nodeValuePairs.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						DH node = (DH)entry.Y;
						nnU.AYY layout = ig(graph, node);
						if (layout != null)
						{
							Dj.LU pair = (Dj.LU)entry.p;
							layout.g(pair.Y);
							layout.f(pair.Q);
						}
					}
					nodeValuePairs.nw();
				}

				if (!nodeValuesE.E)
				{
					DV iterator = ((Dy)nodeValuesE.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						nnU.AYY layout = ig(graph, (DH)entry.Y);
						if (layout != null)
							layout.f(DT.o((IConvertible)entry.p));
					}
					nodeValuesE.nw();
				}

				if (!nodeValuesU.E)
				{
					DV iterator = ((Dy)nodeValuesU.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						nnU.AYY layout = ig(graph, (DH)entry.Y);
						if (layout != null)
							layout.b(DT.o((IConvertible)entry.p));
					}
					nodeValuesU.nw();
				}

				if (!nodeValuesQ.E)
				{
					DV iterator = ((Dy)nodeValuesQ.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						nnU.AYY layout = ig(graph, (DH)entry.Y);
						if (layout != null)
							layout.a(DT.o((IConvertible)entry.p));
					}
					nodeValuesQ.nw();
				}

				if (!nodeVectors.E)
				{
					DV iterator = ((Dy)nodeVectors.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						nnU.AYY layout = ig(graph, (DH)entry.Y);
						if (layout != null)
							layout.c((nnT)entry.p);
					}
					nodeVectors.nw();
				}

				if (!edgeValues.E)
				{
					DV iterator = ((Dy)edgeValues.ny()).n();
					while (iterator.J)
					{
						Vn entry = (Vn)iterator.i();
						Dp edge = (Dp)entry.Y;
						// Edges go through ia rather than ig to reach their own layout kind.
						nnU.AYO layout = ia(graph, edge);
						if (layout != null)
							layout.a(DT.o((IConvertible)entry.p));
					}
					edgeValues.nw();
				}

				if (!markedNodes.S)
				{
					DV iterator = ((Dy)markedNodes).n();
					while (iterator.J)
					{
						DH node = (DH)iterator.i();
						nnU.AYY layout = ig(graph, node);
						if (layout != null)
							layout.o();
					}
					// Cleared after the loop, so every marked node is visited first.
					markedNodes.Clear();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}
	}
}
