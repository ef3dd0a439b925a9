/*
 * Collects pending changes to node and edge layout records and applies them in one batch. Each
 * setter stores a value keyed by node or edge in its own buffer. Id later walks every buffer,
 * looks up each record through the abstract Rt or Re, writes the value and finishes the buffer
 * with gg. A list of handlers is notified by Ih. Every method passes that list to eLa.S before its
 * try and releases its monitor in finally, so setters, FO and Id never interleave.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace m
{
	
	internal abstract class eWN : eWJ
	{
		/// <summary>
		/// Registered handlers, and also the object whose monitor every public method holds.
		/// </summary>
		private readonly WU handlers;

		protected eeN S;

		/// <summary>
		/// Buffers keyed by edge or node. Entries are stored boxed as object and turned back into
		/// numbers in Id.
		/// </summary>
		private TH edgeValues;

		private TH firstNodeValues;

		private TH secondNodeValues;

		private TH xValues;

		private TH yValues;

		private TH thirdNodeValues;

		private TH fourthNodeValues;

		/// <summary>
		/// Nodes queued for a call to A on their layout records, with no value attached.
		/// </summary>
		private WU markedNodes;

		private TH nodePoints;

		/// <summary>
		/// Coordinate pairs stored as TW.Tc and applied to both axes in Id.
		/// </summary>
		private TH locations;

		public virtual void Ig(eWi handler)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 112, 100);
			try
			{
				// Adding under the handlers lock keeps a registration from overlapping a
				// notification pass in Ih.
				handlers.Add(handler);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void Ih(eeR context)
		{
			Wq cursor;
			eWi handler;
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 228, 240);
			try
			{
				// With no handlers the method returns inside the try. The lock is still released,
				// but context.p().o() is not called.
				if (handlers.k)
				{
					return;
				}
				cursor = ((WG)handlers).g();
				while (cursor.s)
				{
					try
					{
						handler = (eWi)cursor.y();
						// The cursor advances before Fg runs. Any exception from Fg is rethrown as
						// a new Exception built by eDm.V, which ends the pass for the remaining
						// handlers.
						cursor.F();
						handler.Fg();
					}
					catch (Exception ex)
					{
						throw new Exception(eDm.V<Exception>(ex, 'ď', 378));
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
			// This runs after the lock is released, once every handler has been notified.
			context.p().o();
		}

		public abstract eeC.RFN Re(eeC layout, object item);

		public abstract eeC.RFp Rt(eeC layout, object item);

		public virtual void RR(Wv edge, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 281, 269);
			try
			{
				// Null is rejected while the lock is held; finally still releases the lock when
				// the exception leaves, and the same holds for every setter below.
				if (edge == null)
				{
					throw new System.ArgumentNullException("Edge must not be null");
				}
				// The double is boxed here; Id converts it back through IConvertible.
				edgeValues.V(edge, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void RF(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 709, 721);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				firstNodeValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void RB(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 417, 437);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				secondNodeValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void Ry(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 703, 683);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				xValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void RJ(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 760, 748);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				yValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void RQ(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 591, 603);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				thirdNodeValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void Ra(WC node, double value)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 637, 617);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				fourthNodeValues.V(node, (object)value);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void IR(WC node)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 365, 377);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				markedNodes.Add(node);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void RI(WC node, eea point)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 341, 321);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				nodePoints.V(node, point);
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual void gV(WC node, double x, double y)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 952, 940);
			try
			{
				if (node == null)
				{
					throw new System.ArgumentNullException("Node must not be null");
				}
				// Both coordinates travel together as one TW.Tc entry, unlike Ry and RJ, which
				// store each axis separately.
				locations.V(node, new TW.Tc(x, y));
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public virtual bool FP()
		{
			bool result;
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 613, 625);
			try
			{
				// True when at least one handler is registered.
				result = handlers.u > 0;
			}
			finally
			{
				eex.o<object>(lockObject, 483, 'Ƹ');
			}
			return result;
		}

		public virtual bool FO()
		{
			bool result;
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 848, 836);
			try
			{
				// Reports whether Id would have work: locations is tested through Y, markedNodes
				// through u, and every other buffer through gO.
				result = !locations.Y || xValues.gO() > 0 || nodePoints.gO() > 0 || yValues.gO() > 0 || markedNodes.u > 0 || fourthNodeValues.gO() > 0
				         || thirdNodeValues.gO() > 0 || firstNodeValues.gO() > 0 || edgeValues.gO() > 0 || secondNodeValues.gO() > 0;
			}
			finally
			{
				eex.o<object>(lockObject, 85, '\u000E');
			}
			return result;
		}

		public virtual void Id(eeR context)
		{
			WU lockObject;
			eLa.S<object>(lockObject = handlers, 5, 17);
			try
			{
				// A buffer is walked only when its Y flag is false, and any entry whose Rt or Re
				// lookup returns null is skipped without error.
				eeC layout = context.p();
				if (!firstNodeValues.Y)
				{
					Wq cursor = ((WG)firstNodeValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.e(Wi.w((IConvertible)entry.u));
						}
					}
					firstNodeValues.gg();
				}
				if (!secondNodeValues.Y)
				{
					Wq cursor = ((WG)secondNodeValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.d(Wi.w((IConvertible)entry.u));
						}
					}
					secondNodeValues.gg();
				}
				// Order matters here. xValues are written before locations and yValues after them,
				// so for one node a pending location overrides a pending x value, but a pending y
				// value overrides the location's second coordinate.
				if (!xValues.Y)
				{
					Wq cursor = ((WG)xValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.g(Wi.w((IConvertible)entry.u));
						}
					}
					xValues.gg();
				}
				if (!locations.Y)
				{
					Wq cursor = ((WG)locations.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							TW.Tc location = (TW.Tc)entry.u;
							nodeLayout.g(location.q);
							nodeLayout.f(location.r);
						}
					}
					locations.gg();
				}
				if (!yValues.Y)
				{
					Wq cursor = ((WG)yValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.f(Wi.w((IConvertible)entry.u));
						}
					}
					yValues.gg();
				}
				if (!thirdNodeValues.Y)
				{
					Wq cursor = ((WG)thirdNodeValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.b(Wi.w((IConvertible)entry.u));
						}
					}
					thirdNodeValues.gg();
				}
				if (!fourthNodeValues.Y)
				{
					Wq cursor = ((WG)fourthNodeValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.a(Wi.w((IConvertible)entry.u));
						}
					}
					fourthNodeValues.gg();
				}
				if (!nodePoints.Y)
				{
					Wq cursor = ((WG)nodePoints.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, (WC)entry.J);
						if (nodeLayout != null)
						{
							nodeLayout.c((eea)entry.u);
						}
					}
					nodePoints.gg();
				}
				if (!edgeValues.Y)
				{
					Wq cursor = ((WG)edgeValues.gR()).g();
					while (cursor.s)
					{
						JN entry = (JN)cursor.y();
						// Edges go through Re instead of Rt, and their values are written with a
						// on the edge record.
						eeC.RFN edgeLayout = Re(layout, (Wv)entry.J);
						if (edgeLayout != null)
						{
							edgeLayout.a(Wi.w((IConvertible)entry.u));
						}
					}
					edgeValues.gg();
				}
				// Marked nodes are handled last, after every value buffer, and the collection is
				// emptied with Clear.
				if (!markedNodes.k)
				{
					Wq cursor = ((WG)markedNodes).g();
					while (cursor.s)
					{
						WC node = (WC)cursor.y();
						eeC.RFp nodeLayout = Rt(layout, node);
						if (nodeLayout != null)
						{
							nodeLayout.A();
						}
					}
					markedNodes.Clear();
				}
			}
			finally
			{
				System.Threading.Monitor.Exit((object)lockObject);
			}
		}

		public eWN()
		{
			// handlers is created first because every method locks on it; each buffer starts as
			// its own instance.
			handlers = new Wz();
			edgeValues = new TO();
			firstNodeValues = new TO();
			secondNodeValues = new TO();
			xValues = new TO();
			yValues = new TO();
			thirdNodeValues = new TO();
			fourthNodeValues = new TO();
			markedNodes = new Wz();
			nodePoints = new TO();
			locations = new TO();
		}
	}
}
