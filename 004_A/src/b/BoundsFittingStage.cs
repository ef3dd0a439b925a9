namespace b
{

    /// <summary>
    /// Layout stage that scales and shifts the node placements so that they fit into a given rectangle.
    /// </summary>
    internal sealed class BoundsFittingStage : Ybj
    {
        private Yn.RG _bounds;

        public BoundsFittingStage(Yn.RG bounds)
        {
            this._bounds = bounds;
        }

        /// <summary>
        /// Hides the nodes whose layout reports 1, fits the remaining nodes into the bounds
        /// and shows the hidden nodes again.
        /// </summary>
        public void sb(YbG context, Ybk layout)
        {
            RW graph = layout.@do();
            bh hider = new bh(graph);
            RY hidden = new RY();
            RR nodes = graph.fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                // The comparison is exact, so only a value of exactly 1 hides the node.
                if (layout.kI(node).h9() == 1d)
                {
                    hidden.Add(node);
                }
                nodes.G();
            }
            // Hiding comes before fitting, and showing comes after it, so the fitting works on the
            // remaining nodes only.
            hider.bD(hidden);
            fitIntoBounds(context, layout);
            hider.YY();
        }

        /// <summary>
        /// Shrinks the placement around its center if it does not fit and moves it into the bounds.
        /// Does nothing if the graph is empty or a single node is larger than the bounds.
        /// </summary>
        internal void fitIntoBounds(YbG context, Ybk layout)
        {
            RW graph = layout.@do();
            // Without this return, calculateBounds would keep its MaxValue and MinValue starting
            // extremes.
            if (graph.I == 0)
            {
                return;
            }
            RR nodes = graph.fu();
            while (nodes.h)
            {
                Ybk.FxP nodeLayout = layout.kI(nodes.d);
                // Width is checked against H and height against I. One oversized node stops the
                // whole fit and leaves every placement unchanged.
                if (nodeLayout.h5() > this._bounds.H)
                {
                    return;
                }
                if (nodeLayout.h4() > this._bounds.I)
                {
                    return;
                }
                nodes.G();
            }

            Yn current = calculateBounds(context, layout);
            double centerX = current.k + ((Yn.RG)current).H / 2d;
            double centerY = current.i + ((Yn.RG)current).I / 2d;
            double halfWidth = this._bounds.H / 2d;
            double halfHeight = this._bounds.I / 2d;
            double scaleX = 1d;
            double scaleY = 1d;
            nodes = graph.fu();
            while (nodes.h)
            {
                Ybk.FxP nodeLayout = layout.kI(nodes.d);
                // Each factor can only drop. With a bounds width of 200 the half width is 100. A
                // node 20 wide then has room 90, and if it lies 180 from the reference, scaleX
                // falls to 0.5. A distance of 0 with room above zero gives infinity, which leaves
                // the factor as it is.
                double distX = RV.C(centerX - nodeLayout.h1(), '\u009C', 176);
                double distY = RV.C(centerY - nodeLayout.h2(), 'Ľ', 273);
                double roomX = halfWidth - nodeLayout.h5() / 2d;
                double roomY = halfHeight - nodeLayout.h4() / 2d;
                scaleX = Eq.U(scaleX, roomX / distX, 676, 'ʢ');
                scaleY = Eq.U(scaleY, roomY / distY, 913, 'Η');
                nodes.G();
            }
            // The factors start at 1, so a placement is shrunk but never enlarged.
            if (scaleX < 1d || scaleY < 1d)
            {
                scale(context, layout, centerX, centerY, scaleX, scaleY);
            }

            // Computed again because scaling moved the centers.
            current = calculateBounds(context, layout);
            centerX = current.k + ((Yn.RG)current).H / 2d;
            centerY = current.i + ((Yn.RG)current).I / 2d;
            // The shift puts the middle of the center rectangle onto that of the bounds.
            double shiftX = this._bounds.k + halfWidth - centerX;
            double shiftY = this._bounds.i + halfHeight - centerY;
            if (this._bounds.I(current))
            {
                return;
            }
            nodes = graph.fu();
            while (nodes.h)
            {
                Ybk.FxP nodeLayout = layout.kI(nodes.d);
                nodeLayout.g(nodeLayout.h1() + shiftX);
                nodeLayout.f(nodeLayout.h2() + shiftY);
                nodes.G();
            }
        }

        /// <summary>
        /// Returns the rectangle spanned by the node centers.
        /// </summary>
        internal Yn calculateBounds(YbG context, Ybk layout)
        {
            // Start values are set so that the first node sets every extreme. The caller makes
            // sure at least one node exists.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            RR nodes = layout.@do().fu();
            while (nodes.h)
            {
                Ybk.FxP nodeLayout = layout.kI(nodes.d);
                minX = Eq.U(minX, nodeLayout.h1(), 97, 'g');
                minY = Eq.U(minY, nodeLayout.h2(), 635, 'ɽ');
                maxX = Ybi.FSm.h(maxX, nodeLayout.h1(), 973, 959);
                maxY = Ybi.FSm.h(maxY, nodeLayout.h2(), 554, 600);
                nodes.G();
            }
            // The rectangle spans node centers only, not node sizes. That is why the room above
            // subtracts half of each node size.
            return new Yn.RG(minX, minY, maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Scales all node centers around the given point by the given factors.
        /// </summary>
        internal void scale(YbG context, Ybk layout, double centerX, double centerY, double scaleX, double scaleY)
        {
            // Only centers move. Node sizes stay unchanged.
            RW graph = layout.@do();
            Yj transform = new Yj();
            RV point = new RV.II();
            transform.H(centerX, centerY);
            transform.t(scaleX, scaleY);
            transform.H(-centerX, -centerY);
            RR nodes = graph.fu();
            while (nodes.h)
            {
                RL node = nodes.d;
                Ybk.FxP nodeLayout = layout.kI(node);
                point.E(nodeLayout.h1(), nodeLayout.h2());
                transform.u(point, point);
                nodeLayout.g(point.q);
                nodeLayout.f(point.D);
                nodes.G();
            }
        }
    }
}
