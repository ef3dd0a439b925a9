/*
 * Compacts each HWu in turn, vertical before horizontal, on the graph its c() returns. Per-edge
 * values go into costs and minLengths, positions start from each node item's k(), and link edges
 * get a fixed cost. GF.i then works on these maps, and the positions it leaves are written back to
 * the items. HT is the entry point; a(bool) only decides whether HoZ.L runs first.
 */
using System.Runtime.CompilerServices;

namespace E
{
    internal sealed class HaB : HoM
    {
        /// <summary>
        /// False by default, so a(HWu) runs HoZ.L unless a(true) was called.
        /// </summary>
        private bool skipShortestPaths;

        public void HT(Hoj layoutGraph, HWu vertical, HWu horizontal)
        {
            Sq.G((object)this, 3, (object)"Simplex Compaction");
            a(vertical);
            a(horizontal);
        }

        [SpecialName]
        public void a(bool value)
        {
            skipShortestPaths = value;
        }

        public void a(HWu constraints)
        {
            zaldaNia.jalsaTro.Algorithms.Graph graph = constraints.c();
            SB costs = graph.Rf();
            SB minLengths = graph.Rf();
            Sa positions = graph.RY();
            Sa nodeData = graph.RY();
            So nodes = graph.Rt();
            while (nodes.m)
            {
                nodeData.q((object)nodes.w, (object)new SW());
                nodes.J();
            }
            SH edges = graph.RC();
            while (edges.m)
            {
                minLengths.y((object)edges.s, SC.Eb(constraints.Rv(edges.s)));
                costs.y((object)edges.s, constraints.w(edges.s));
                edges.J();
            }
            // HoZ.L runs before positions are read, so the start values come from the items as
            // that step leaves them.
            if (!skipShortestPaths)
            {
                HoZ shortestPaths = new HoZ();
                shortestPaths.L(constraints);
            }
            So startNodes = graph.Rt();
            while (startNodes.m)
            {
                positions.y((object)startNodes.w, constraints.Rv(startNodes.w).k());
                startNodes.J();
            }
            So linkNodes = graph.Rt();
            while (linkNodes.m)
            {
                SN node = linkNodes.w;
                HWC item = constraints.Rv(node);
                HWl link = constraints.Ra(item);
                // Only the item on the link's l side sets the cost, so each link edge is set once;
                // 20000 overwrites the value the edge loop stored, which is why this loop must
                // come after it.
                if (link != null && (object)link.l == (object)item)
                {
                    HZ edge = node.i(link.R.f());
                    costs.y((object)edge, 20000);
                }
                linkNodes.J();
            }
            GF.i(graph, positions, (HF)costs, (HF)minLengths);
            So resultNodes = graph.Rt();
            while (resultNodes.m)
            {
                HWC item = constraints.Rv(resultNodes.w);
                item.c(positions.y((object)resultNodes.w));
                resultNodes.J();
            }
            graph.oc(positions);
            graph.oc(nodeData);
            graph.oX(costs);
            graph.oX(minLengths);
        }
    }
}
