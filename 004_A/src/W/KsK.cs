/*
 * Keeps per-element info records for a graph's nodes, ports, edges and links. It also maps keys
 * and source elements to nodes and edges of a separate tree graph, which is set through v. The
 * constructor fills the key tables and info records from the Ksc.W, a, D, R and X data maps. A and
 * x create tree edges and nodes and bind them to an element through XV, which follows recorded
 * origins until it reaches a key or a registered element. q and g edit the link array kept by an
 * edge's graph when that graph is a cT.
 */
namespace W {
    /// <summary>
    /// Internal helper class that holds the decomposition tree and
    /// maintains the mapping from graph elements to corresponding
    /// decomposition tree elements - and vice versa.
    /// </summary>
    public class KsK : KsM {
        private sp edgeInfos;
        private si nodeInfos;
        private cK portInfos;
        private cK linkInfos;
        private cK nodesByKey;
        private cK nodesByElement;
        private cK edgesByElement;
        private cK edgesByKey;
        private sv tree;
        private cK origins;
        private Ksc owner;
        internal KsK(sv graph, Ksc layout) {
            owner = layout;
            origins = new cK();
            nodeInfos = cJ.h();
            portInfos = new cK();
            nodesByKey = new cK();
            nodesByElement = new cK();
            edgesByElement = new cK();
            wT helper = new wT(graph);
            Kg nodeKeys = graph.Hj(Ksc.W);
            Kg portKeys = graph.Hj(Ksc.a);
            Kg nodeData = graph.Hj(Ksc.D);
            sc nodes = graph.S();
            while (nodes.W) {
                sH node = nodes.I;
                // Each node is indexed by its Ksc.W key so F can find it later. The optional Ksc.D
                // map supplies extra data; when that map is absent the data is null.
                object key = nodeKeys.D(node);
                nodesByKey.D(key, node);
                object data;
                if (nodeData == null) {
                    data = null;
                } else {
                    data = nodeData.D(node);
                }
                Xk(node, (Ksn)new Ksc.Off(node, key, helper.t(node), data, this));
                Hd[] ports = graph.Hk((object)node);
                int p = 0;
                while (p < ports.Length) {
                    // Port records carry only the port's Ksc.a key.
                    Xk(ports[p], (Ksi)new Ksc.OfO(ports[p], portKeys.D(ports[p])));
                    p++;
                }
                nodes.V();
            }
            // B() is called on the helper only after every node has been passed through helper.t.
            helper.B();
            // The edge-side tables are created only here, after the node pass. The Xk overloads
            // skip storing whenever their table is still null.
            edgeInfos = cJ.g();
            linkInfos = new cK();
            edgesByKey = new cK();
            Kg edgeData = graph.Hj(Ksc.R);
            Kg edgeKeys = graph.Hj(Ksc.X);
            sK edges = graph.A();
            while (edges.W) {
                Kz edge = edges.D;
                object key = edgeKeys.D(edge);
                edgesByKey.D(key, edge);
                Xk(edge, (Ksf)new Ksc.Ofq(edge, edgeData.D(edge), (sbyte)0, this));
                np[] links = graph.HT(edge);
                int l = 0;
                while (l < links.Length) {
                    // Links are keyed with the same Ksc.X map as edges.
                    Xk(links[l], (KsX)new Ksc.OfJ(links[l], edgeKeys.D(links[l])));
                    l++;
                }
                edges.V();
            }
        }
        /// <summary>
        /// The edge is created in the tree c, so v must have set the tree first. A null element
        /// leaves the edge unmapped.
        /// </summary>
        public virtual Kz A(sH source, sH target, object element) {
            Kz edge = c.c(source, target);
            if (element != null) {
                XV(edge, element);
            }
            return edge;
        }
        public virtual sH x(object element) {
            sH node = c.q();
            if (element != null) {
                XV(node, element);
            }
            return node;
        }
        /// <summary>
        /// Adds the given link to the backlink list.
        /// </summary>
        /// <param name="linkToEdge">The link to add.</param> <param name="edge">the edge where the link points to.</param>
        public virtual void q(np linkToEdge, Kz edge) {
            // Only edges whose graph is a cT keep a link array; for any other edge the call does
            // nothing. The array is replaced by a copy one slot longer with the new link last, so
            // duplicates are kept.
            if (!(edge.y is cT)) {
                return;
            }
            np[] links = ((cT)(object)edge.y).HE(edge);
            np[] extended = new np[links.Length + 1];
            System.Array.Copy(links, 0, extended, 0, links.Length);
            extended[links.Length] = linkToEdge;
            ((cT)(object)edge.y).f(edge, extended);
        }
        /// <summary>
        /// Removes the given link from the backlink list.
        /// </summary>
        /// <param name="linkToRemove">The link to remove.</param> <param name="edge">the edge where the link points to.</param>
        public virtual bool g(np linkToRemove, Kz edge) {
            // Every entry that Ke.v matches with linkToRemove is dropped. The result becomes true
            // as soon as any other link is kept, so it tells whether links remain, not whether one
            // was removed. An edge outside a cT graph gives false.
            bool result = false;
            if (edge.y is cT) {
                np[] links = ((cT)(object)edge.y).HE(edge);
                KY remaining = new KY();
                for (int i = 0; i < links.Length; i++) {
                    if (!Ke.v<object, object>(links[i], linkToRemove, 131, 172)) {
                        remaining.Add(links[i]);
                        result = true;
                    }
                }
                np[] updated = new np[remaining.W];
                int j = 0;
                KB cursor = remaining.h();
                while (cursor.W) {
                    updated[j] = (np)cursor.l;
                    cursor.V();
                    j++;
                }
                ((cT)(object)edge.y).f(edge, updated);
            }
            return result;
        }
        /// <summary>
        /// Records element as the node's origin first. If element is not a node key, two cases
        /// follow. An element with no origin of its own is resolved through B and linked to node by
        /// Ksc.rJ. Otherwise the call repeats with that origin: e1 with origin e2 is retried as e2,
        /// until the chain ends or a key matches.
        /// </summary>
        internal virtual void XV(sH node, object element) {
            origins.D(node, element);
            if (F(element) == null) {
                if (o(element) == null) {
                    sH mapped = B(element);
                    Ksc.rJ(mapped, node);
                } else {
                    XV(node, o(element));
                }
            }
        }
        internal virtual void XV(Kz edge, object element) {
            origins.D(edge, element);
            if (K(element) == null) {
                if (o(element) == null) {
                    Kz mapped = N(element);
                    Ksc.rJ(mapped, edge);
                } else {
                    XV(edge, o(element));
                }
            }
        }
        internal virtual object o(object element) {
            return origins.HG(element);
        }
        public virtual sv c {
            get {
                return tree;
            }
        }
        public virtual Ksc Y {
            get {
                return owner;
            }
        }
        internal virtual void v(sv decompositionTree) {
            tree = decompositionTree;
        }
        /// <summary>
        /// Fills the reverse lookup used by B, which XV falls back on for elements that have
        /// neither a key nor an origin.
        /// </summary>
        internal virtual void Xi(sH node, object element) {
            nodesByElement.D(element, node);
        }
        internal virtual void Xi(Kz edge, object element) {
            edgesByElement.D(element, edge);
        }
        public virtual sH B(object element) {
            return (sH)nodesByElement.HG(element);
        }
        public virtual Kz N(object element) {
            return (Kz)edgesByElement.HG(element);
        }
        /// <summary>
        /// Returns field h of the node's info record; a null node gives null.
        /// </summary>
        internal virtual object u(sH node) {
            if (node == null) {
                return null;
            }
            Ksn info = EV(node);
            return info.h;
        }
        /// <summary>
        /// Returns the node that belongs to the given port.
        /// </summary>
        public virtual sH F(object key) {
            // Looks the key up in nodesByKey, which the constructor fills from the Ksc.W keys. A
            // null key returns null without a lookup.
            if (key == null) {
                return null;
            }
            return (sH)nodesByKey.HG(key);
        }
        /// <summary>
        /// Returns the edge that belongs to the given cycle.
        /// </summary>
        public virtual Kz K(object key) {
            // Uses edgesByKey, which the constructor fills from the Ksc.X keys.
            if (key == null) {
                return null;
            }
            return (Kz)edgesByKey.HG(key);
        }
        /// <summary>
        /// Returns the edge data that belongs to the given link.
        /// </summary>
        public virtual KsX EE(np link) {
            // Gives null while the link table has not been created.
            if (linkInfos != null) {
                return (KsX)linkInfos.HG((object)link);
            }
            return null;
        }
        /// <summary>
        /// Returns the node data that belongs to the given port.
        /// </summary>
        public virtual Ksi Eb(Hd port) {
            if (portInfos != null) {
                return (Ksi)portInfos.HG((object)port);
            }
            return null;
        }
        internal virtual void Xk(Hd port, Ksi info) {
            if (portInfos != null) {
                portInfos.D(port, info);
            }
        }
        internal virtual void Xk(np link, KsX info) {
            if (linkInfos != null) {
                linkInfos.D(link, info);
            }
        }
        internal virtual void Xk(Kz edge, Ksf info) {
            if (edgeInfos != null) {
                edgeInfos.V(edge, info);
            }
        }
        /// <summary>
        /// Node and edge records are stored in the sp/si maps from cJ through V and read back with
        /// D. Ports and links use cK tables instead.
        /// </summary>
        internal virtual void Xk(sH node, Ksn info) {
            if (nodeInfos != null) {
                nodeInfos.V(node, info);
            }
        }
        /// <summary>
        /// Returns the node data that belongs to the given node.
        /// </summary>
        public virtual Ksn EV(sH node) {
            if (nodeInfos != null) {
                return (Ksn)nodeInfos.D(node);
            }
            return null;
        }
        /// <summary>
        /// Returns the edge data that belongs to the given edge.
        /// </summary>
        public virtual Ksf Ei(Kz edge) {
            if (edgeInfos != null) {
                return (Ksf)edgeInfos.D(edge);
            }
            return null;
        }
    }
}
