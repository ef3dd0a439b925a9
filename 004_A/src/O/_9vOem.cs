/*
 * Collects layout hints per node and per edge in ten separate stores and later copies them onto
 * the layout data in one pass. Every public method takes the lock on the listener list, which is
 * the single guard for all stores, so setters, HasHints and ApplyHints from different threads run
 * one at a time. Subclasses decide, through GetNodeData and GetEdgeData, which layout entry
 * receives a hint, and a null entry makes ApplyHints skip that hint. NotifyListeners calls the
 * listeners and then calls k().n() on the context.
 */
using System;

namespace O
{
	internal abstract class AbstractLayoutHintsStore : hG
	{
		/// <summary>
		/// Doubles as the lock object for every store; it is readonly, so the lock target never
		/// changes.
		/// </summary>
		private readonly DZ listeners;

		protected hA layouter;

		private cD edgeValues;

		private cD firstNodeValues;

		private cD secondNodeValues;

		private cD thirdNodeValues;

		private cD fourthNodeValues;

		private cD fifthNodeValues;

		private cD sixthNodeValues;

		private DZ markedNodes;

		private cD nodeDescriptors;

		private cD nodeValuePairs;

		public abstract oQ.VL GetEdgeData(oQ layoutData, object edge);

		public abstract oQ.VH GetNodeData(oQ layoutData, object node);

		public virtual void AddListener(lE listener)
		{
			lock (listeners)
			{
				listeners.Add(listener);
			}
		}

		public virtual void NotifyListeners(oc context)
		{
			lock (listeners)
			{
				Ay cursor = listeners.E();
				while (cursor.V)
				{
					try
					{
						lE listener = (lE)cursor.M();
						cursor.h();
						// An exception from any listener ends the loop and is rethrown as a new
						// Exception carrying only a message, so listeners after it are not called;
						// the lock is released on the way out.
						listener.TF();
					}
					catch (Exception ex)
					{
						throw new Exception(AQG.i<Exception>(ex, 187, 222));
					}
				}
			}
			// Runs outside the lock, and only after every listener returned without error.
			context.k().n();
		}

		public virtual void SetEdgeValue(DA edge, double value)
		{
			// The null check happens inside the lock; each setter below repeats this pattern.
			lock (listeners)
			{
				if (edge == null)
				{
					throw new ArgumentNullException("Edge must not be null");
				}
				// The double is boxed as object; ApplyHints reads it back through IConvertible.
				edgeValues.DV(edge, (object)value);
			}
		}

		public virtual void SetFirstNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				firstNodeValues.DV(node, (object)value);
			}
		}

		public virtual void SetSecondNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				secondNodeValues.DV(node, (object)value);
			}
		}

		public virtual void SetThirdNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				thirdNodeValues.DV(node, (object)value);
			}
		}

		public virtual void SetFourthNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				fourthNodeValues.DV(node, (object)value);
			}
		}

		public virtual void SetFifthNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				fifthNodeValues.DV(node, (object)value);
			}
		}

		public virtual void SetSixthNodeValue(ag node, double value)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				sixthNodeValues.DV(node, (object)value);
			}
		}

		public virtual void MarkNode(ag node)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				markedNodes.Add(node);
			}
		}

		public virtual void SetNodeDescriptor(ag node, AxA descriptor)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				nodeDescriptors.DV(node, descriptor);
			}
		}

		public virtual void SetNodeValuePair(ag node, double first, double second)
		{
			lock (listeners)
			{
				if (node == null)
				{
					throw new ArgumentNullException("Node must not be null");
				}
				// Stores both values as one Qy.bV; ApplyHints sends the first to g and the second
				// to f on the node data.
				nodeValuePairs.DV(node, new Qy.bV(first, second));
			}
		}

		public virtual bool HasListeners()
		{
			lock (listeners)
			{
				return listeners.S > 0;
			}
		}

		public virtual bool HasHints()
		{
			lock (listeners)
			{
				// ORs a test on each of the ten stores, so one store passing its test is enough
				// for true.
				return !nodeValuePairs.G
					|| fifthNodeValues.Dz() > 0
					|| fourthNodeValues.Dz() > 0
					|| thirdNodeValues.Dz() > 0
					|| secondNodeValues.Dz() > 0
					|| firstNodeValues.Dz() > 0
					|| edgeValues.Dz() > 0
					|| markedNodes.S > 0
					|| sixthNodeValues.Dz() > 0
					|| nodeDescriptors.Dz() > 0;
			}
		}

		/// <summary>
		/// Applies the stores in a fixed order: first, second, third, pairs, fourth, fifth, sixth,
		/// descriptors, edges, then marked nodes.
		/// </summary>
		public virtual void ApplyHints(oc context)
		{
			lock (listeners)
			{
				oQ layoutData = context.k();
				if (!firstNodeValues.G)
				{
					Ay cursor = firstNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.e(AR.r((IConvertible)entry.Y));
						}
					}
					firstNodeValues.Dp();
				}
				if (!secondNodeValues.G)
				{
					Ay cursor = secondNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.d(AR.r((IConvertible)entry.Y));
						}
					}
					secondNodeValues.Dp();
				}
				if (!thirdNodeValues.G)
				{
					Ay cursor = thirdNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.g(AR.r((IConvertible)entry.Y));
						}
					}
					thirdNodeValues.Dp();
				}
				// Pairs use the same setters g and f as the third and fourth stores. Pairs run
				// after the third store and before the fourth, so for one node a pair overrides
				// its third value, but a fourth value overrides the pair's second. For example,
				// third 5, pair (7, 8) and fourth 9 leave g at 7 and f at 9.
				if (!nodeValuePairs.G)
				{
					Ay cursor = nodeValuePairs.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							Qy.bV pair = (Qy.bV)entry.Y;
							data.g(pair.p);
							data.f(pair.S);
						}
					}
					nodeValuePairs.Dp();
				}
				if (!fourthNodeValues.G)
				{
					Ay cursor = fourthNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.f(AR.r((IConvertible)entry.Y));
						}
					}
					fourthNodeValues.Dp();
				}
				if (!fifthNodeValues.G)
				{
					Ay cursor = fifthNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.b(AR.r((IConvertible)entry.Y));
						}
					}
					fifthNodeValues.Dp();
				}
				// The sixth store goes to setter a on node data, the same name the edge store
				// calls on edge data.
				if (!sixthNodeValues.G)
				{
					Ay cursor = sixthNodeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.a(AR.r((IConvertible)entry.Y));
						}
					}
					sixthNodeValues.Dp();
				}
				if (!nodeDescriptors.G)
				{
					Ay cursor = nodeDescriptors.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VH data = GetNodeData(layoutData, (ag)entry.u);
						if (data != null)
						{
							data.c((AxA)entry.Y);
						}
					}
					nodeDescriptors.Dp();
				}
				if (!edgeValues.G)
				{
					Ay cursor = edgeValues.DG().E();
					while (cursor.V)
					{
						Vx entry = (Vx)cursor.M();
						oQ.VL data = GetEdgeData(layoutData, (DA)entry.u);
						if (data != null)
						{
							data.a(AR.r((IConvertible)entry.Y));
						}
					}
					edgeValues.Dp();
				}
				// Marked nodes carry no value; each node with non-null data gets data.x(), and the
				// set is then emptied with Clear.
				if (!markedNodes.d)
				{
					Ay cursor = markedNodes.E();
					while (cursor.V)
					{
						ag node = (ag)cursor.M();
						oQ.VH data = GetNodeData(layoutData, node);
						if (data != null)
						{
							data.x();
						}
					}
					markedNodes.Clear();
				}
			}
		}

		/// <summary>
		/// Each store gets its own instance: listeners and markedNodes are yx, the other nine are
		/// cA.
		/// </summary>
		public AbstractLayoutHintsStore()
		{
			listeners = new yx();
			edgeValues = new cA();
			firstNodeValues = new cA();
			secondNodeValues = new cA();
			thirdNodeValues = new cA();
			fourthNodeValues = new cA();
			fifthNodeValues = new cA();
			sixthNodeValues = new cA();
			markedNodes = new yx();
			nodeDescriptors = new cA();
			nodeValuePairs = new cA();
		}
	}
}
