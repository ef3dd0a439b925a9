/*
 * Buffers pending per-node and per-edge values together with a list of FrV features, then writes
 * the buffered values into a layout graph in one pass. The public methods lock on the features
 * list through Pi.b and release it in a finally block. The setters As, Ag, AI, Ad, AO, Ac, Af, Ae
 * and yJ each store into their own map, and fg appends to a node list. AK reports whether anything
 * is pending, and fs applies everything through the abstract lookups AM and Al, which subclasses
 * supply.
 */
using System;
namespace t
{
	/// <summary>
	/// Base implementation that collects pending changes for nodes and edges
	/// and applies them to the layout graph.
	/// <p>
	/// It manages the list that contains all <see cref="FrV">FrV</see>
	/// implementations that are used during the layout process.
	/// </p>
	/// </summary>
	internal abstract class Frw : Frs
	{
		/// <summary>
		/// Serves both as the list of FrV features that fA runs and as the lock object that guards
		/// every buffer below.
		/// </summary>
		private readonly rK features;
		protected FFw G;
		/// <summary>
		/// Pending values are keyed by edge (edgeValues) or by node (the others). Each map is
		/// written by exactly one setter and read by fs.
		/// </summary>
		private rJ edgeValues;
		private rJ firstNodeValues;
		private rJ secondNodeValues;
		private rJ xValues;
		private rJ yValues;
		private rJ thirdNodeValues;
		private rJ fourthNodeValues;
		/// <summary>
		/// Holds the nodes queued by fg; fs calls W() on each node's layout counterpart and then
		/// empties the list.
		/// </summary>
		private rK markedNodes;
		private rJ pointValues;
		private rJ locations;
		/// <summary>
		/// Map a graph item to its layout edge or node. fs skips any pending entry for which these
		/// return null, so values for items missing from the layout graph have no effect.
		/// </summary>
		public abstract FFl.Gjj AM(FFl layoutGraph, object item);
		public abstract FFl.Gjp Al(FFl layoutGraph, object item);
		public virtual void fP(FrV feature)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u009E', 135);
            try {
                this.features.Add(feature);
            } finally {
                // Monitor.Exit requires the calling thread to own the monitor of locker, so this
                // release must stay paired with the acquisition on the same object.
                System.Threading.Monitor.Exit(locker);
            }
		}
		/// <summary>
		/// Calls sQ on each registered feature while holding the lock. An exception from a feature
		/// is rethrown as a plain System.Exception whose message comes from Fur.a, so callers no
		/// longer see the original exception type. context.xx().V() runs only after the lock is
		/// released, and it is skipped when features.s makes the method return early.
		/// </summary>
		public virtual void fA(FFr context)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u02AE', 695);
            try {
                if (features.s)
                {
                    return;
                }
                rN en = ((rG)features).y();
                while (en.V)
                {
                    try {
		                FrV feature = (FrV)en.I();
		                en.A();
		                feature.sQ();
                    } catch (global::System.Exception ex) {
                        throw new global::System.Exception(Fur.a<global::System.Exception>(ex, 361, '\u010F'));
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
            context.xx().V();
		}
		/// <summary>
		/// Each setter below rejects a null key with ArgumentNullException before touching its map
		/// and stores the value through J. The value reaches the layout graph only when fs runs.
		/// </summary>
		public virtual void As(FZ edge, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u0130', 297);
            try {
                if (edge == null)
                {
                    throw new System.ArgumentNullException("Edge must not be null");
                }
                edgeValues.J(edge, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void Ag(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u0298', 641);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                firstNodeValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void AI(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u0137', 302);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                secondNodeValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void Ad(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u0301', 856);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                xValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void AO(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u010F', 278);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                yValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void Ac(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, 'h', 113);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                thirdNodeValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void Af(rB node, double value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u028A', 659);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                fourthNodeValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void fg(rB node)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u00BF', 166);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                markedNodes.Add(node);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		public virtual void Ae(rB node, FFB value)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u01F9', 480);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                pointValues.J(node, value);
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		/// <summary>
		/// Stores x and y together as an rO.RR. fs writes them through the same setters g and f
		/// that xValues and yValues use, so the order inside fs decides which value wins.
		/// </summary>
		public virtual void yJ(rB node, double x, double y)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u0362', 891);
            try {
                if (node == null)
                {
                    throw new System.ArgumentNullException("Node must not be null");
                }
                locations.J(node, new rO.RR(x, y));
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		/// <summary>
		/// True when at least one feature has been registered through fP.
		/// </summary>
		public virtual bool AZ()
		{
            bool result;
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u01A0', 441);
            try {
                result = features.I > 0;
            } finally {
            Fwh.q<object>(locker, 808, 812);
            }
            return result;
		}
		public virtual bool AK()
		{
            bool result;
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u028B', 658);
            try {
                // True when anything is waiting for fs. The locations map is tested through its b
                // flag, the other maps through tK(), and the marked-node list through I.
                result = !locations.b
                    || thirdNodeValues.tK() > 0
                    || yValues.tK() > 0
                    || xValues.tK() > 0
                    || secondNodeValues.tK() > 0
                    || firstNodeValues.tK() > 0
                    || edgeValues.tK() > 0
                    || markedNodes.I > 0
                    || fourthNodeValues.tK() > 0
                    || pointValues.tK() > 0;
            } finally {
            Fwh.q<object>(locker, 233, 237);
            }
            return result;
		}
		/// <summary>
		/// Applies the buffers in a fixed order: node values via e, d and g, then locations via g
		/// and f, then f, b, a and c, then edge values via a, and finally W on marked nodes.
		/// Because xValues is applied before locations and yValues after, a node with both a
		/// location and an Ad value keeps the location's x, while an AO value overrides the
		/// location's y.
		/// </summary>
		public virtual void fs(FFr context)
		{
            // This is basically a "synchronized" block
            rK locker = features;
            Pi.b<object>(locker, '\u02AD', 692);
            try {
                FFl layoutGraph = context.xx();
                if (!firstNodeValues.b)
                {
                    rN en = ((rG)firstNodeValues.yh()).y();
                    while (en.V)
                    {
                        CP next = (CP)en.I();
		                FFl.Gjp layoutNode = Al(layoutGraph, (rB)next.G);
		                if (layoutNode == null)
		                {
		                    continue;
		                }
		                // ru.G converts the boxed double that the setter stored; the IConvertible
		                // cast would throw InvalidCastException for a value that cannot be
		                // converted.
		                layoutNode.e(ru.G((IConvertible)next.q));
                    }
                    firstNodeValues.yQ();
                }
                if (!secondNodeValues.b)
                {
                    rN en2 = ((rG)secondNodeValues.yh()).y();
                    while (en2.V)
                    {
                        CP next2 = (CP)en2.I();
		                FFl.Gjp layoutNode2 = Al(layoutGraph, (rB)next2.G);
		                if (layoutNode2 == null)
		                {
		                    continue;
		                }
		                layoutNode2.d(ru.G((IConvertible)next2.q));
                    }
                    secondNodeValues.yQ();
                }
                if (!xValues.b)
                {
                    rN en3 = ((rG)xValues.yh()).y();
                    while (en3.V)
                    {
                        CP next3 = (CP)en3.I();
		                FFl.Gjp layoutNode3 = Al(layoutGraph, (rB)next3.G);
		                if (layoutNode3 == null)
		                {
		                    continue;
		                }
		                layoutNode3.g(ru.G((IConvertible)next3.q));
                    }
                    xValues.yQ();
                }
                if (!locations.b)
                {
                    rN en4 = ((rG)locations.yh()).y();
                    while (en4.V)
                    {
                        CP next4 = (CP)en4.I();
		                FFl.Gjp layoutNode4 = Al(layoutGraph, (rB)next4.G);
		                if (layoutNode4 == null)
		                {
		                    continue;
		                }
		                // Location entries are rO.RR pairs from yJ: k is written as x and B as y.
		                rO.RR location = (rO.RR)next4.q;
		                layoutNode4.g(location.k);
		                layoutNode4.f(location.B);
                    }
                    locations.yQ();
                }
                if (!yValues.b)
                {
                    rN en5 = ((rG)yValues.yh()).y();
                    while (en5.V)
                    {
                        CP next5 = (CP)en5.I();
		                FFl.Gjp layoutNode5 = Al(layoutGraph, (rB)next5.G);
		                if (layoutNode5 == null)
		                {
		                    continue;
		                }
		                layoutNode5.f(ru.G((IConvertible)next5.q));
                    }
                    yValues.yQ();
                }
                if (!thirdNodeValues.b)
                {
                    rN en6 = ((rG)thirdNodeValues.yh()).y();
                    while (en6.V)
                    {
                        CP next6 = (CP)en6.I();
		                FFl.Gjp layoutNode6 = Al(layoutGraph, (rB)next6.G);
		                if (layoutNode6 == null)
		                {
		                    continue;
		                }
		                layoutNode6.b(ru.G((IConvertible)next6.q));
                    }
                    thirdNodeValues.yQ();
                }
                if (!fourthNodeValues.b)
                {
                    rN en7 = ((rG)fourthNodeValues.yh()).y();
                    while (en7.V)
                    {
                        CP next7 = (CP)en7.I();
		                FFl.Gjp layoutNode7 = Al(layoutGraph, (rB)next7.G);
		                if (layoutNode7 == null)
		                {
		                    continue;
		                }
		                layoutNode7.a(ru.G((IConvertible)next7.q));
                    }
                    fourthNodeValues.yQ();
                }
                if (!pointValues.b)
                {
                    rN en8 = ((rG)pointValues.yh()).y();
                    while (en8.V)
                    {
                        CP next8 = (CP)en8.I();
		                FFl.Gjp layoutNode8 = Al(layoutGraph, (rB)next8.G);
		                if (layoutNode8 == null)
		                {
		                    continue;
		                }
		                // pointValues holds FFB objects from Ae, so they are passed to c directly,
		                // without conversion.
		                layoutNode8.c((FFB)next8.q);
                    }
                    pointValues.yQ();
                }
                if (!edgeValues.b)
                {
                    rN en9 = ((rG)edgeValues.yh()).y();
                    while (en9.V)
                    {
                        CP next9 = (CP)en9.I();
		                // Edge entries are keyed by FZ and resolved through AM instead of Al.
		                FZ edge = (FZ)next9.G;
		                FFl.Gjj layoutEdge = AM(layoutGraph, edge);
		                if (layoutEdge == null)
		                {
		                    continue;
		                }
		                layoutEdge.a(ru.G((IConvertible)next9.q));
                    }
                    edgeValues.yQ();
                }
                if (!markedNodes.s)
                {
                    rN en10 = ((rG)markedNodes).y();
                    while (en10.V)
                    {
		                rB node = (rB)en10.I();
		                FFl.Gjp layoutNode10 = Al(layoutGraph, node);
		                if (layoutNode10 == null)
		                {
		                    continue;
		                }
		                layoutNode10.W();
                    }
                    // Clear empties the list, so each fg request is applied by at most one fs
                    // call.
                    markedNodes.Clear();
                }
            } finally {
                System.Threading.Monitor.Exit(locker);
            }
		}
		/// <summary>
		/// features and markedNodes are rM lists and every value buffer is an lQ map. All of them
		/// start empty here and are not reassigned anywhere else in this class.
		/// </summary>
		public Frw()
		{
			features = new rM();
			edgeValues = new lQ();
			firstNodeValues = new lQ();
			secondNodeValues = new lQ();
			xValues = new lQ();
			yValues = new lQ();
			thirdNodeValues = new lQ();
			fourthNodeValues = new lQ();
			markedNodes = new rM();
			pointValues = new lQ();
			locations = new lQ();
		}
	}
}
