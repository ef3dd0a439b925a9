/*
 * Rewires graph edges whose endpoints sit on tree nodes that fail et(), and trims the paths stored
 * in a CME so they run between given end nodes. K swaps each such endpoint for the node of the
 * first et() tree node found breadth-first beneath it. It then inserts the new edge, registers it
 * with the context, carries over the map value and deletes the original. H and TrimPath cut each
 * path, or both paths of an edge pair, down to the stretch between the edge's own ends.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    internal sealed class CMl
    {
        // remap edges between tree nodes to their root nodes
        public static void K(CME c, YY map)
        {
            Graph graph = c.d();
            CMI em = c.e();
            // The edge array is read once, so edges created inside the loop are not visited again.
            YC[] edges = graph.X();

            for (int t_i = 0; t_i < edges.Length; t_i++)
            {
                bool changed = false;
                YC edge = edges[t_i];
                Ya source = edge.J;
                Ya target = edge.R;
                CMq sourceNode = em.a(source);
                CMq targetNode = em.a(target);

                if (!sourceNode.et())
                {
                    CMq root = (CMq)CMn.f(sourceNode);
                    source = root.a();
                    changed = true;
                }

                if (!targetNode.et())
                {
                    CMq root = (CMq)CMn.f(targetNode);
                    target = root.a();
                    changed = true;
                }

                if (!changed)
                    continue;

                YC connect = graph.Q(source, target);
                c.eg(connect);
                c.sZ(edge, connect);
                if (map != null)
                {
                    // The map value is copied before the original edge is removed below.
                    map.I(connect, map.D(edge));
                }

                graph.PP(edge);
            }
        }



        public static void H(CME c, YP edgeQueue)
        {
            YU edgeCursor = edgeQueue.f();

            while (edgeCursor.ok)
            {
                YC edge = edgeCursor.v;
                YP pair = c.Rh(edge);
                if (pair != null)
                {
                    YC first = (YC)pair.h;
                    YC path = c.eA(first);
                    if (path != null)
                        TrimPath(c, c.L(path), first.J, first.R);

                    first = (YC)pair.V;
                    path = c.eA(first);
                    if (path != null)
                        TrimPath(c, c.L(path), first.J, first.R);
                }
                else
                {
                    YC path = c.eA(edge);
                    if (path != null)
                        TrimPath(c, c.L(path), edge.J, edge.R);
                }

                edgeCursor.e();
            }
        }


        // remove the path edges before the source head and from the target head on
        private static void TrimPath(CME c, YP path, Ya sourceHead, Ya targetHead)
        {
            // Removes edges up to the first one leaving sourceHead, keeps edges until one leaves
            // targetHead, then removes that edge and all after it. Example: path a-b, b-c, c-d,
            // d-e with heads b and d keeps only b-c and c-d.
            YU cursor = path.f();

            while (cursor.g)
            {
                if (cursor.v.J != sourceHead)
                {
                    c.RA(cursor.v);
                    cursor.e();
                }
                else
                    break;
            }

            while (cursor.g)
            {
                if (cursor.v.J == targetHead)
                    break;
                cursor.e();
            }

            while (cursor.g)
            {
                c.RA(cursor.v);
                cursor.e();
            }
        }


        public CMl()
        {
        }
    }
}
