/*
 * Buffers layout values set per node and per edge in keyed stores and a marked-node list, then
 * writes them onto the graph's node and edge records in one pass. Every setter and Qr lock the
 * same extensions list, so buffering and copying never interleave. Subclasses supply bK and bD,
 * which find the record for a node or edge and may return null; Qr skips such keys. QA runs the
 * registered oEM extensions. tp reports whether any extensions are registered, and tU whether any
 * buffered values are pending.
 */
namespace K {
using System;
internal abstract class oEi : oEB {
    /// <summary>
    /// Also the lock object for all buffering and copying in this class; being readonly, the lock
    /// target never changes.
    /// </summary>
    private readonly YA extensions;
    private kB edgeValues;
    private kB layerIds;
    private kB positionsInLayer;
    private kB coordinates;
    private kB xCoordinates;
    private kB yCoordinates;
    private kB secondaryCoordinates;
    /// <summary>
    /// Only nodes are stored here, with no value; Qr calls R() on each one's record.
    /// </summary>
    private YA markedNodes;
    private kB nodeSizes;
    /// <summary>
    /// Values are Yp.iK pairs of base value and distance, built in wh.
    /// </summary>
    private kB labelDistances;
    protected oki cgv;
    public abstract okf.alx bD(okf p0, object p1);
    public abstract okf.alp bK(okf p0, object p1);
    /// <summary>
    /// Takes the same lock QA uses, so an extension added during a QA run waits until that run
    /// finishes.
    /// </summary>
    public virtual void Qw(oEM extendingInternal) {
        lock (extensions) { // --- Synchronized block start ---
            extensions.Add(extendingInternal);
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Reads each extension from the iterator, calls b() on the iterator, then calls tw(). An
    /// exception from tw is rethrown wrapped in a new Exception, which ends the loop, and the lock
    /// statement releases the lock.
    /// </summary>
    public virtual void QA(okw context) {
        YA b;
        YS i;
        oEM j;
        lock (b = extensions) { // --- Synchronized block start ---
            // With no extensions, context.s().x() is skipped as well.
            if (extensions.o) {
                return;
            }
            i = ((YC)extensions).w();
            while (i.a) {
                try {
                    j = (oEM)i.t();
                    i.b();
                    j.tw();
                } catch (Exception t) {
                    throw new Exception(oJp.S<Exception>(t, 657, '˚'));
                }
            }
        } // --- Synchronized block end ---
        // Runs outside the lock, and only after every extension has run without throwing.
        context.s().x();
    }
    /// <summary>
    /// Each setter rejects a null key with ArgumentNullException before storing, so Qr never sees a
    /// null key; the value is only buffered until Qr copies it.
    /// </summary>
    public virtual void bt(YE edge, double pathLength) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (edge == null) {
                    throw new ArgumentNullException("Edge must not be null");
                }
                edgeValues.N(edge, pathLength);
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// layerID arrives as a double; Qr converts it through YR.o before calling e() on the node
    /// record.
    /// </summary>
    public virtual void bV(YM node, double layerID) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                layerIds.N(node, layerID);
            }
        } // --- Synchronized block end ---
    }
    public virtual void bX(YM node, double positionInLayer) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                positionsInLayer.N(node, positionInLayer);
            }
        } // --- Synchronized block end ---
    }
    public virtual void bS(YM node, double x) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                coordinates.N(node, x);
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Same as bS but stored in xCoordinates, which Qr applies through f instead of g.
    /// </summary>
    public virtual void bf(YM node, double x) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                xCoordinates.N(node, x);
            }
        } // --- Synchronized block end ---
    }
    public virtual void bj(YM node, double y) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                yCoordinates.N(node, y);
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Goes to secondaryCoordinates, which Qr applies through a().
    /// </summary>
    public virtual void bQ(YM node, double y) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                secondaryCoordinates.N(node, y);
            }
        } // --- Synchronized block end ---
    }
    public virtual void Qb(YM neighbor) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (neighbor == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                markedNodes.Add(neighbor);
            }
        } // --- Synchronized block end ---
    }
    public virtual void bO(YM node, okg sizes) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (node == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                nodeSizes.N(node, sizes);
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Stores both numbers as one pair so Qr can apply them together to the same record.
    /// </summary>
    public virtual void wh(YM label, double baseValue, double distance) {
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            {
                if (label == null) {
                    throw new ArgumentNullException("Node must not be null");
                }
                labelDistances.N(label, new Yp.iK(baseValue, distance));
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Reads the count under the lock, so it sees a consistent list while Qw may be adding.
    /// </summary>
    public virtual bool tp() {
        bool ret;
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            ret = extensions.j > 0;
        } // --- Synchronized block end ---
        return ret;
    }
    public virtual bool tU() {
        bool ret;
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            // labelDistances is tested with K, while the other stores use wU() > 0 and markedNodes
            // uses its count j.
            ret = edgeValues.wU() > 0 || layerIds.wU() > 0 || positionsInLayer.wU() > 0 || coordinates.wU() > 0 || xCoordinates.wU() > 0 || yCoordinates.wU() > 0 || secondaryCoordinates.wU() > 0 || markedNodes.j > 0 || nodeSizes.wU() > 0 || !labelDistances.K;
        } // --- Synchronized block end ---
        return ret;
    }
    /// <summary>
    /// Copies each store in a fixed order, then calls ww() on it (Clear() for markedNodes), after
    /// all entries, including ones skipped because bK or bD returned null.
    /// </summary>
    public virtual void Qr(okw context) {
        okf graph = context.s();
        YA b;
        lock (b = extensions) { // --- Synchronized block start ---
            // we have to copy all collected values to the Graph
            // layer ids for nodes
            if (!layerIds.K) {
                // wb() supplies the entries, each a Sh whose j is the key and whose n is the
                // stored value.
                YS i = ((YC)layerIds.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        // Every numeric store passes its stored value through an IConvertible cast
                        // and YR.o before it reaches the record.
                        knode.e(YR.o((IConvertible)entry.n));
                    }
                }
                layerIds.ww();
            }
            // positions in layer for nodes
            if (!positionsInLayer.K) {
                YS i = ((YC)positionsInLayer.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        knode.d(YR.o((IConvertible)entry.n));
                    }
                }
                positionsInLayer.ww();
            }
            // coordinates of nodes
            if (!coordinates.K) {
                YS i = ((YC)coordinates.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        knode.g(YR.o((IConvertible)entry.n));
                    }
                }
                coordinates.ww();
            }
            // label positions
            if (!labelDistances.K) {
                YS i = ((YC)labelDistances.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        Yp.iK dist = (Yp.iK)entry.n;
                        knode.g(dist.I);
                        knode.f(dist.W);
                    }
                }
                labelDistances.ww();
            }
            // x coordinates of nodes
            if (!xCoordinates.K) {
                YS i = ((YC)xCoordinates.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        knode.f(YR.o((IConvertible)entry.n));
                    }
                }
                xCoordinates.ww();
            }
            // y coordinates of nodes
            if (!yCoordinates.K) {
                YS i = ((YC)yCoordinates.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        knode.b(YR.o((IConvertible)entry.n));
                    }
                }
                yCoordinates.ww();
            }
            // secondary coordinates of nodes
            if (!secondaryCoordinates.K) {
                YS i = ((YC)secondaryCoordinates.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        knode.a(YR.o((IConvertible)entry.n));
                    }
                }
                secondaryCoordinates.ww();
            }
            // sizes of nodes
            if (!nodeSizes.K) {
                YS i = ((YC)nodeSizes.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YM key = (YM)entry.j;
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        // The stored size object is passed as is, not converted.
                        knode.c((okg)entry.n);
                    }
                }
                nodeSizes.ww();
            }
            // values for edges
            if (!edgeValues.K) {
                YS i = ((YC)edgeValues.wb()).w();
                while (i.a) {
                    Sh entry = (Sh)i.t();
                    YE key = (YE)entry.j;
                    // Edges go through bD instead of bK, and only this store is keyed by YE.
                    okf.alx gedge = bD(graph, key);
                    if (gedge != null) {
                        gedge.a(YR.o((IConvertible)entry.n));
                    }
                }
                edgeValues.ww();
            }
            // marked nodes
            if (!markedNodes.o) {
                // Iterates the list itself rather than wb() entries, since only nodes are stored.
                YS i = ((YC)markedNodes).w();
                while (i.a) {
                    YM key = (YM)i.t();
                    okf.alp knode = bK(graph, key);
                    if (knode != null) {
                        // R() takes no value; membership in markedNodes is the whole record.
                        knode.R();
                    }
                }
                markedNodes.Clear();
            }
        } // --- Synchronized block end ---
    }
    /// <summary>
    /// Every store is created here, so setters and Qr can use them without null checks.
    /// </summary>
    public oEi() {
        extensions = new Yt();
        edgeValues = new kR();
        layerIds = new kR();
        positionsInLayer = new kR();
        coordinates = new kR();
        xCoordinates = new kR();
        yCoordinates = new kR();
        secondaryCoordinates = new kR();
        markedNodes = new Yt();
        nodeSizes = new kR();
        labelDistances = new kR();
    }
}
}
