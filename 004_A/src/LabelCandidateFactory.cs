/*
 * Builds the list of candidate placements for one node label, for use in label placement.
 * CreateCandidates takes one of three paths: it keeps only the current placement, or it asks a
 * different model for candidates and re-expresses each one in the label's own model, or it asks
 * the label's own model directly. GetModelCandidates uses a model's own candidates only if the
 * model is not judged unrestricted by IsUnrestrictedModel. Otherwise it falls back to a grid of
 * boxes around the node, whose size shrinks as the graph grows.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

using LayoutGraph = zaldaNia.Layout.LayoutGraph;
using NodeLabelCandidate = zaldaNia.Layout.NodeLabelCandidate;
using LayoutBase = zaldaNia.Layout.INodeLabelLayout;
using LayoutModelBase = zaldaNia.Layout.INodeLabelLayoutModel;
using NodeLayoutBase = zaldaNia.Layout.INodeLayout;

    static class LabelCandidateFactory {
        
        /// <summary>
        /// Fixed 30x30 node at the origin, against which every probe box is turned into a parameter
        /// and back.
        /// </summary>
        static readonly NodeLayoutBase ReferenceLayout = new NodeLayout(0, 0, 30, 30);

        static readonly YOrientedRectangle[] ProbeBoxes = new YOrientedRectangle[] {
            new YOrientedRectangle(15, 5, 30, 10, 1, 0),
            new YOrientedRectangle(-15, -15, 100, 30, 0.5, 0.5),
            new YOrientedRectangle(50, 90, 40, 15, 0, -1)
        };

        internal static YList CreateCandidates(LayoutGraph graph, Node  node, LayoutBase label, LayoutModelBase model, bool keepCurrentPlacement) {
            YList ylist = new YList();
            NodeLayoutBase nodeLayout = graph.GetNodeLayout(node);
            LayoutModelBase ourModel = label.LabelModel;
            // A null parameter is replaced by the model's default, so GetLabelPlacement below
            // always gets a parameter when a model exists.
            object modelParameter = label.ModelParameter == null && ourModel != null ? ourModel.DefaultParameter : label.ModelParameter;
            // Without a model the stored box is used as is; with one, the box is rebuilt from its
            // size, so it matches what the model would really produce.
            YOrientedRectangle box = (ourModel == null) ? label.OrientedBox : ourModel.GetLabelPlacement(label.OrientedBox.Size, nodeLayout, modelParameter);
            if (keepCurrentPlacement) {
                ylist.Add(new NodeLabelCandidate(box, modelParameter, label, false));
            } else if (model != null && model != ourModel) {
                object param = model.CreateModelParameter(box, nodeLayout);
                LayoutBase layout = CreateLabelLayout(label.OrientedBox, model, param);
                ICursor candidates = GetModelCandidates(graph, node, layout, model).Cursor();
                while (candidates.Ok) {
                    NodeLabelCandidate nodeLabelCandidate = (NodeLabelCandidate) candidates.Current;
                    // Each foreign candidate is converted back into the label's own model, so the
                    // stored parameter always belongs to the label's model.
                    ylist.Add(AdaptCandidate(nodeLabelCandidate, label, ourModel, nodeLayout));
                    candidates.Next();
                }
            } else {
                // Covers a null model argument or the label's own model: the label's model (or the
                // fallback grid) is asked directly.
                ylist.AddAll(GetModelCandidates(graph, node, label, ourModel));
            }
            return ylist;
        }

        static YList CreateFallbackCandidates(LayoutGraph graph, Node  node, LayoutBase label) {
            return CreateSurroundingCandidates(graph, node, label, 4);
        }


        /// <summary>
        /// Restricted models supply their own finite candidate list; a null or unrestricted model
        /// gets the surrounding grid with a gap of 4.
        /// </summary>
        static YList GetModelCandidates(LayoutGraph graph, Node  node, LayoutBase label, LayoutModelBase model) {
            NodeLayoutBase nodeLayout = graph.GetNodeLayout(node);
            if (model != null && !IsUnrestrictedModel(model)) {
                return model.GetLabelCandidates(label, nodeLayout);
            }
            return CreateFallbackCandidates(graph, node, label);
        }


        internal static YList CreateSurroundingCandidates(LayoutGraph graph, Node  node, LayoutBase label, double distance) {
            YList ylist = new YList();
            YOrientedRectangle orientedBox = label.OrientedBox;
            YDimension boundingBox = label.BoundingBox;
            LayoutModelBase labelModel = label.LabelModel;
            NodeLayoutBase nodeLayout = graph.GetNodeLayout(node);
            YRectangle rectangle = graph.GetBoundingBox(node);
            int maxCount = GetMaxCandidateCount(graph);
            // Count is at least 3 and maxCount at least 5, so count - 1 below is never zero.
            // Example: node height 60, label height 20 gives 3 rows, step (60-20)/2 = 20, label
            // tops at Y, Y+20 and Y+40, so the last label ends flush with the node bottom.
            int count = LangSupport.TruncateToInt(Math.Max(3.0, rectangle.Height / boundingBox.Height));
            count = Math.Min(count, maxCount);
            double step = (rectangle.Height - boundingBox.Height) / (count - 1);
            double leftX = rectangle.X - distance - boundingBox.Width;
            double rightX = rectangle.X + rectangle.Width + distance;
            double currentY = rectangle.Y;
            for (int i = 0; i < count; i++) {
                YPoint point = new YPoint(leftX, currentY);
                YOrientedRectangle orientedRectangle = new YOrientedRectangle(orientedBox);
                orientedRectangle.SetCenter(point.X + boundingBox.Width*0.5, point.Y + boundingBox.Height*0.5);
                object param = labelModel != null ? labelModel.CreateModelParameter(orientedRectangle, nodeLayout) : null;
                NodeLabelCandidate item = new NodeLabelCandidate(orientedRectangle, param, label, false);
                ylist.Add(item);
                YPoint point2 = new YPoint(rightX, currentY);
                YOrientedRectangle orientedRectangle2 = new YOrientedRectangle(orientedBox);
                orientedRectangle2.SetCenter(point2.X + boundingBox.Width*0.5, point2.Y + boundingBox.Height*0.5);
                param = labelModel != null ? labelModel.CreateModelParameter(orientedRectangle2, nodeLayout) : null;
                item = new NodeLabelCandidate(orientedRectangle2, param, label, false);
                ylist.Add(item);
                currentY += step;
            }
            // The two extra slots let labels overhang both corners. Example: width 100, label
            // width 40 gives 4.5, truncated to 4, step 140/3, left edges from X-40 to X+100. This
            // row count is capped at 15 whatever the graph size.
            count = LangSupport.TruncateToInt(Math.Max(3.0, rectangle.Width / boundingBox.Width + 2.0));
            count = Math.Min(count, 15);
            step = (rectangle.Width + boundingBox.Width) / (count - 1);
            double topY = rectangle.Y - distance - boundingBox.Height;
            double bottomY = rectangle.Y + rectangle.Height + distance;
            double currentX = rectangle.X - boundingBox.Width;
            for (int j = 0; j < count; j++) {
                YPoint point3 = new YPoint(currentX, topY);
                YOrientedRectangle orientedRectangle3 = new YOrientedRectangle(orientedBox);
                orientedRectangle3.SetCenter(point3.X + boundingBox.Width*0.5, point3.Y + boundingBox.Height*0.5);
                object param = labelModel != null ? labelModel.CreateModelParameter(orientedRectangle3, nodeLayout) : null;
                NodeLabelCandidate item2 = new NodeLabelCandidate(orientedRectangle3, param, label, false);
                ylist.Add(item2);
                YPoint point4 = new YPoint(currentX, bottomY);
                YOrientedRectangle orientedRectangle4 = new YOrientedRectangle(orientedBox);
                orientedRectangle4.SetCenter(point4.X + boundingBox.Width*0.5, point4.Y + boundingBox.Height*0.5);
                param = labelModel != null ? labelModel.CreateModelParameter(orientedRectangle4, nodeLayout) : null;
                item2 = new NodeLabelCandidate(orientedRectangle4, param, label, false);
                ylist.Add(item2);
                currentX += step;
            }
            return ylist;
        }

        /// <summary>
        /// With a model, the box is replaced by the placement the model actually yields for the
        /// derived parameter, which may differ from the candidate's box.
        /// </summary>
        static NodeLabelCandidate AdaptCandidate(NodeLabelCandidate candidate, LayoutBase label, LayoutModelBase model, NodeLayoutBase nodeLayout) {
            if (model == null) {
                return new NodeLabelCandidate(candidate.Box, null, label, false);
            }
            object param = model.CreateModelParameter(candidate.Box, nodeLayout);
            return new NodeLabelCandidate(model.GetLabelPlacement(candidate.Box.Size, nodeLayout, param), param, label, false);
        }

        /// <summary>
        /// Wraps a box, model and parameter in a standalone label layout, so a foreign model can
        /// enumerate candidates without touching the real label.
        /// </summary>
        static LayoutBase CreateLabelLayout(YOrientedRectangle box, LayoutModelBase model, object parameter) {
            NodeLabelLayout labelLayout = new NodeLabelLayout();
            labelLayout.SetLabelModel(model);
            labelLayout.ModelParameter = parameter;
            labelLayout.OrientedBox = box;
            return labelLayout;
        }

        /// <summary>
        /// A model counts as unrestricted only if each probe box survives a round trip through
        /// CreateModelParameter and GetLabelPlacement. The check is YOrientedRectangle.Contains
        /// with argument 1, and a single failure returns false.
        /// </summary>
        static bool IsUnrestrictedModel(LayoutModelBase model) {
            if (model is FreeNodeLabelLayoutModel) {
                return true;
            }
            for (int i = 0; i < ProbeBoxes.Length; i++) {
                object param = model.CreateModelParameter(ProbeBoxes[i], ReferenceLayout);
                YOrientedRectangle labelPlacement = model.GetLabelPlacement(ProbeBoxes[i].Size, ReferenceLayout, param);
                if (!YOrientedRectangle.Contains(ProbeBoxes[i], labelPlacement, 1)) {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Fewer candidates for bigger graphs: more than 500 nodes gives 5, 101 to 500 gives 10,
        /// otherwise 15. For example, 300 nodes gives 10.
        /// </summary>
        static int GetMaxCandidateCount(LayoutGraph graph) {
            int maxCount = 15;
            if (graph.NodeCount > 500) {
                maxCount = 5;
            } else if (graph.NodeCount > 100) {
                maxCount = 10;
            }
            return maxCount;
        }


    }
