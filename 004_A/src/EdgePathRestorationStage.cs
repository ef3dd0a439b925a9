/*
 * Carries the in-line points of edge paths through a core layout run. Before the run, each middle
 * point that lies on one line with its neighbours is removed. Its distance along the merged
 * segment is kept as a fraction of that segment's length. After the run, the points are put back
 * at the same fractions on the segment with the same index in the new path. One list of records,
 * in path order, links the two phases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class EdgePathRestorationStage : LayoutStageBase
{
    /// <summary>
    /// With no provider under this key every edge is processed; with one, only the edges it marks
    /// true are processed.
    /// </summary>
    public static readonly EdgeDpKey<bool> AffectedEdgesKey = new EdgeDpKey<bool>(typeof (EdgePathRestorationStage), "AffectedEdgesDpKey");

    public EdgePathRestorationStage(ILayoutAlgorithm coreLayout) : base(coreLayout)
    {
    }

    public override void ApplyLayout(LayoutGraph graph)
    {
        var list = new List<object>();
        var dataProvider = graph.GetDataProvider(AffectedEdgesKey);
        for (var edgeCursor = graph.GetEdgeCursor(); edgeCursor.Ok; edgeCursor.Next())
        {
            var edge = edgeCursor.Edge;
            if (dataProvider == null || dataProvider.GetBool(edge))
            {
                var pathList = graph.GetPathList(edge);
                var sourcePoint = pathList.FirstCell;
                var point2DA = (YPoint) sourcePoint.Info;
                sourcePoint = sourcePoint.Succ();
                var point2DB = (YPoint) sourcePoint.Info;
                var num = 1;
                var count = pathList.Count;
                var record = new BendDistanceRecord(edge, 1);
                sourcePoint = sourcePoint.Succ();
                while (sourcePoint != null)
                {
                    var point2DC = (YPoint) sourcePoint.Info;
                    // B is dropped when A, B and C lie on one line, and its distance from A is
                    // stored. A stays fixed, so later dropped points are measured from the same
                    // start. For A (0,0), B (4,0), C (10,0), with C ending the segment, this
                    // stores 4, which becomes 0.4 after normalizing by the length 10.
                    if (Geom.Collinear(point2DA, point2DC, point2DB))
                    {
                        record.Distances.Add(point2DA.DistanceTo(point2DB));
                        // The cell before C is B's, so removing it leaves A followed directly by
                        // C.
                        pathList.RemoveCell(sourcePoint.Pred());
                        point2DB = point2DC;
                    }
                    else
                    {
                        AddIfNotEmpty(point2DA, point2DB, record, list);
                        // num + 1 is the number of the segment that starts at the new A in the
                        // original path, as num counts the removed points too. This index holds
                        // because the records are restored in order, so the bends of the earlier
                        // records are back in place when this one is restored.
                        record = new BendDistanceRecord(edge, num + 1);
                        point2DA = point2DB;
                        point2DB = point2DC;
                    }
                    sourcePoint = sourcePoint.Succ();
                    num += 1;
                }
                // The last segment is only recorded here, because inside the loop a record is
                // added only when a turn follows it.
                if (record.Distances.Any())
                {
                    AddIfNotEmpty(point2DA, point2DB, record, list);
                }
                // The path is written back only when at least one point was removed.
                if (pathList.Count < count)
                {
                    graph.SetPath(edge, pathList);
                }
            }
        }
        // The core layout works on the reduced paths, and restoring then runs on whatever paths it
        // leaves.
        CoreLayout.ApplyLayout(graph);
        foreach (BendDistanceRecord segment in list)
        {
            var pathListOriginal = graph.GetPathList(segment.Edge);
            var point2DD = (YPoint) pathListOriginal.First;
            var listCell2 = pathListOriginal.FirstCell;
            var index = segment.SegmentIndex;
            // Walks to the cell at SegmentIndex and keeps the point before it as the segment start
            // D. Index 1 gives the first point as D and the second cell as the end E. If the path
            // is too short, the walk ends at null and the record is skipped.
            while (listCell2 != null)
            {
                if (index <= 0)
                {
                    break;
                }
                if (index == 1)
                {
                    point2DD = (YPoint) listCell2.Info;
                }
                listCell2 = listCell2.Succ();
                index -= 1;
            }
            if (listCell2 != null)
            {
                var point2DE = (YPoint) listCell2.Info;
                // Each point goes at D + f·(E − D) and is inserted before E, so the stored order
                // is kept. For example, f 0.4 on D (0,0), E (0,20) gives (0,8).
                foreach (var info in segment.Distances)
                {
                    var num2 = Convert.ToDouble(info);
                    var point = new YPoint(point2DD.XValue + num2 * (point2DE.XValue - point2DD.XValue), point2DD.YValue + num2 * (point2DE.YValue - point2DD.YValue));
                    pathListOriginal.InsertBefore(point, listCell2);
                }
                graph.SetPath(segment.Edge, pathListOriginal);
            }
        }
    } 

    /// <summary>
    /// Empty records are dropped; the rest are scaled to fractions of the start-to-end length
    /// before being kept.
    /// </summary>
    private void AddIfNotEmpty(YPoint start, YPoint end, BendDistanceRecord record, IList<object> records)
    {
        if (record.IsEmpty() == false)
        {
            record.NormalizeDistances(start, end);
            records.Add(record);
        }
    }

    /// <summary>
    /// Covers one merged segment of one edge: the distances of its removed points from the segment
    /// start, and the segment's 1-based index.
    /// </summary>
    private class BendDistanceRecord
    {
        internal Edge Edge;
        internal IList<object> Distances;
        internal int SegmentIndex;

        public BendDistanceRecord(Edge edge, int segmentIndex)
        {
            Distances = new List<object>();
            Edge = edge;
            SegmentIndex = segmentIndex;
        }

        public bool IsEmpty()
        {
            return !Distances.Any();
        }

        /// <summary>
        /// A segment of zero length keeps its distances as they are.
        /// </summary>
        public void NormalizeDistances(YPoint start, YPoint end)
        {
            var num = start.DistanceTo(end);
            if (num > 0.0)
            {
                var list = new List<object>();
                foreach (var t in Distances)
                {
                    var num2 = Convert.ToDouble(t);
                    list.Add(num2/num);
                }
                Distances = list;
            }
        }
    }
}
