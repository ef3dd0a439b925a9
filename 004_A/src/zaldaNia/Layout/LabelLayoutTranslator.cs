using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout
{
	/// <summary>
	/// Prepares and finishs label layouts.
	/// </summary>
	/// <remarks>
    /// <para>
	/// This class allows label layout to be expressed in terms of the edge and node
	/// label models. It extracts the label layout data using the edge and node label models before the
    /// core layout algorithm is applied and moves the computed labels back to the models afterwards. 
	/// </para>
    /// <para>
    /// The extracted data is registered with the keys <see cref="LabelLayoutKeys.EdgeLabelLayoutDpKey"/>
    /// and <see cref="LabelLayoutKeys.NodeLabelLayoutDpKey"/> unless the graph already provides them.
    /// Labels marked by <see cref="LabelLayoutKeys.IgnoredLabelsDpKey"/> are skipped.
    /// </para>
	/// </remarks>
	public class LabelLayoutTranslator : ILayoutAlgorithm, ILayoutStage
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public LabelLayoutTranslator()
		{
		}

        /// <summary>
        /// Specifies the label layout algorithm that actually performs the labeling on the structures
        /// extracted by this layout algorithm.
        /// </summary>
        /// <value>The layout algorithm. The default value is null.</value>
		public virtual ILayoutAlgorithm CoreLayout
		{
            get { return coreLayout; }
			set { coreLayout = value; }
		}

	    /// <summary>
        /// Determines whether to perform automatic flipping of labels.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The default value is <code>true</code>.
        /// </para>
        /// <para>
        /// If enabled, edge label bounds are automatically flipped upon write-back
        /// such that they are not up-side down.
        /// </para>
        /// </remarks>
        /// <seealso cref="LayoutGraphUtilities.AutoFlipBox"/>
        public virtual bool AutoFlipping {
            get
            {
                return autoFlipping;
            }
            set
            {
                autoFlipping = value;
            }
        }

        /// <summary>
        /// A flag that determines whether node label bounds are reset to an upright orientation
        /// when retrieving node label layout data.
        /// </summary>
        /// <value>The default value is <code>false</code>.</value>
        public virtual bool ResettingNodeLabelOrientation {
            get
            {
                return _resetNodeLabelOrientation;
            }
            set
            {
                _resetNodeLabelOrientation = value;
            }
        }

	    /// <summary>
        /// A flag that determines whether edge label bounds are reset to an upright orientation
        /// when retrieving edge label layout data.
        /// </summary>
        /// <value>The default value is <code>true</code>.</value>
        public virtual bool ResettingEdgeLabelOrientation {
            get
            {
                return _resetEdgeLabelOrientation;
            }
            set
            {
                _resetEdgeLabelOrientation = value;
            }
        }

		private void PrepareLabelLayoutKeys(LayoutGraph theGraph)
		{
		    // The edge map is created and later removed only when the graph has no provider under
		    // this key yet; an existing provider is left to its owner.
		    IDataProvider dpLL = theGraph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		    IDataProvider dpIgnore = theGraph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);

		    if (dpLL == null && TranslateEdgeLabels)
		    {
		        // Keeping emap set marks that this translator owns the map, so it is disposed
		        // after layout.
		        emap = theGraph.CreateEdgeMap();
		        theGraph.AddDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey, emap);
		        IEdgeCursor ec = theGraph.GetEdgeCursor();
		        while (ec.Ok)
		        {
		            Edge e = ec.Edge;
		            INodeLayout ls = theGraph.GetNodeLayout(e.Source);
		            INodeLayout lt = theGraph.GetNodeLayout(e.Target);
                    IEdgeLayout lp = theGraph.GetEdgeLayout(e);
		            IEdgeLabelLayout[] lbls = theGraph.GetEdgeLabelLayout(e);
		            List<LabelLayoutData> lll = new List<LabelLayoutData>(lbls.Length);
		            for (int i = 0; i < lbls.Length; i++)
		            {
		                // Ignored labels leave no entry, so the array can be shorter than the
		                // label list and indexes no longer line up with it.
		                if (dpIgnore != null && dpIgnore.GetBool(lbls[i]))
		                {
		                    continue;
		                }

		                YOrientedRectangle bounds = lbls[i].LabelModel.GetLabelPlacement(lbls[i].OrientedBox.Size, lp, ls, lt, lbls[i].ModelParameter);

		                if (_resetEdgeLabelOrientation)
		                {
		                    // Resetting the up vector rotates about the corner, so the center is
		                    // saved and restored to turn the label about its middle.
		                    YPoint anchor = bounds.Center;
		                    bounds.SetUpVector(0.0, -1.0);
		                    bounds.Center = anchor;
		                }

		                // Edge label bounds are stored relative to the source node center when relative
		                // write-back is on; a source at (100,50) with size 40x20 shifts bounds by (-120,-60).
		                YOrientedRectangle translatedBounds = WriteBackRelativeEdgeLabelLocation ? bounds.GetMovedInstance(-(ls.X + ls.Width * 0.5), -(ls.Y + ls.Height * 0.5)) : bounds;

		                lll.Add(new LabelLayoutData(translatedBounds, lbls[i].PreferredPlacementDescriptor));
		            }
		            emap.Set(e, lll.ToArray());
		            ec.Next();
		        }
		    }

		    if (theGraph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey) == null && TranslateNodeLabels) {
		        nmap = theGraph.CreateNodeMap();
		        theGraph.AddDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey, nmap);
		        INodeCursor nc = theGraph.GetNodeCursor();
		        while (nc.Ok) {
		            Node n = nc.Node;
		            INodeLayout ls = theGraph.GetNodeLayout(n);
		            INodeLabelLayout[] lbls = theGraph.GetNodeLabelLayout(n);
		            List<LabelLayoutData> lll = new List<LabelLayoutData>(lbls.Length);
		            for (int i = 0; i < lbls.Length; i++) {
		                if (dpIgnore != null && dpIgnore.GetBool(lbls[i])) {
		                    continue;
		                }
                        YOrientedRectangle bounds = lbls[i].LabelModel.GetLabelPlacement(lbls[i].OrientedBox.Size, ls, lbls[i].ModelParameter);
		                if (_resetNodeLabelOrientation)
		                {
		                    YPoint anchor = bounds.Center;
		                    bounds.SetUpVector(0.0, -1.0);
		                    bounds.Center = anchor;
		                }
		                // Node label data uses the default Anywhere placement, and bounds are
		                // relative to the node center when relative write-back is on.
		                lll.Add(new LabelLayoutData(WriteBackRelativeNodeLabelLocation ? bounds.GetMovedInstance(-(ls.X + ls.Width * 0.5), -(ls.Y + ls.Height * 0.5)) : bounds, null));
		            }
		            nmap.Set(n, lll.ToArray());
		            nc.Next();
		        }
		    }
		}

		/// <summary>
		/// Extracts the label layout data, runs the core layout algorithm and writes the computed label layouts back.
		/// </summary>
		/// <param name="theGraph">the graph to lay out</param>
		public virtual void ApplyLayout(LayoutGraph theGraph)
		{
			// With no core layout nothing is extracted or written back.
			if (coreLayout != null)
			{
				if (TranslateEdgeLabels || TranslateNodeLabels)
				{
					PrepareLabelLayoutKeys(theGraph);
				}
				
                coreLayout.ApplyLayout(theGraph);
				
                // Write-back has to happen before the maps are removed, because it reads the data
                // through the same keys.
                UpdateLabelLayouts(theGraph);
				
                UnprepareLabelLayoutKeys(theGraph);
			}
		}

		private void UnprepareLabelLayoutKeys(LayoutGraph theGraph) {
            if (emap != null) {
                theGraph.RemoveDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
                theGraph.DisposeEdgeMap(emap);
                emap = null;
            }

            if (nmap != null) {
                theGraph.RemoveDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
                theGraph.DisposeNodeMap(nmap);
                nmap = null;
            }
        }

		private void UpdateLabelLayouts(LayoutGraph theGraph) {
		    IDataProvider dpLLEdge = theGraph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
		    IDataProvider dpLLNode = theGraph.GetDataProvider(LabelLayoutKeys.NodeLabelLayoutDpKey);
            IDataProvider dpIgnore = theGraph.GetDataProvider(LabelLayoutKeys.IgnoredLabelsDpKey);

		    // Write-back runs only if some label data is present, which may also come from a
		    // provider supplied by the caller.
		    if (dpLLEdge == null && dpLLNode == null) {
		        return;
		    }

		    if (!writeBackEdgeLabels && !writeBackNodeLabels) {
		        return;
		    }

		    INodeCursor nc = theGraph.GetNodeCursor();
		    while (nc.Ok) {
		        Node n = nc.Node;
		        if (dpLLNode != null && writeBackNodeLabels) {
		            LabelLayoutData[] ll = (LabelLayoutData[])dpLLNode.Get(n);
		            INodeLabelLayout[] lbl = theGraph.GetNodeLabelLayout(n);
		            if (ll != null && lbl != null) {
		                if (dpIgnore == null) {
		                    // Without ignored labels, data is applied only when the counts match
		                    // exactly; otherwise that element is skipped silently.
		                    if (ll.Length == lbl.Length) {
		                        for (int i = 0; i < lbl.Length; i++) {
		                            UpdateLabelLayout(theGraph, n, lbl[i], ll[i]);
		                        }
		                    }
		                }
		                else {
		                    // the number of labels returned by the core layout algorithm may be smaller than the number of labels at the actual graph
		                    int c = 0;
		                    // The layout data cursor moves only for labels that are not ignored,
		                    // matching the compact arrays built during preparation.
		                    int layoutDataCursor = 0;
		                    for (; c < lbl.Length && layoutDataCursor < ll.Length; ++c) {
		                        if (dpIgnore.GetBool(lbl[c])) {
		                            continue;
		                        }
		                        UpdateLabelLayout(theGraph, n, lbl[c], ll[layoutDataCursor++]);
		                    }
		                }
		            }
		        }

		        if (dpLLEdge != null && writeBackEdgeLabels) {
		            // Walking every node's outgoing edges visits each edge exactly once.
		            for (zaldaNia.Algorithms.Edge e = n.FirstOutEdge; e != null; e = e.NextOutEdge) {
		                LabelLayoutData[] ll = (LabelLayoutData[])dpLLEdge.Get(e);
		                IEdgeLabelLayout[] lbl = theGraph.GetEdgeLabelLayout(e);
		                if (ll != null && lbl != null) {
		                    if (dpIgnore == null) {
		                        if (ll.Length == lbl.Length) {
		                            for (int i = 0; i < lbl.Length; i++) {
		                                UpdateLabelLayout(theGraph, e, lbl[i], ll[i]);
		                            }
		                        }
		                    }
		                    else {
		                        // the number of labels returned by the core layout algorithm may be smaller than the number of labels at the actual graph
		                        int c = 0;
		                        int layoutDataCursor = 0;
		                        for (; c < lbl.Length && layoutDataCursor < ll.Length; ++c) {
		                            if (dpIgnore.GetBool(lbl[c])) {
		                                continue;
		                            }
		                            UpdateLabelLayout(theGraph, e, lbl[c], ll[layoutDataCursor++]);
		                        }
		                    }
		                }
		            }
		        }
		        nc.Next();
		    }
		}

		private void UpdateLabelLayout(LayoutGraph graph, zaldaNia.Algorithms.Edge edge, IEdgeLabelLayout edgeLabel, LabelLayoutData layout) {
            IEdgeLabelLayoutModel model = edgeLabel.LabelModel;
		    YOrientedRectangle bounds = layout.Bounds;
		    if (AutoFlipping)
		    {
		        // The flip is applied to the stored bounds in place before they are converted into
		        // a model parameter.
		        LayoutGraphUtilities.AutoFlipBox(bounds);
		    }
		    IEdgeLayout lEdge = graph.GetEdgeLayout(edge);
		    INodeLayout lSource = graph.GetNodeLayout(edge.Source);
		    INodeLayout lTarget = graph.GetNodeLayout(edge.Target);
		    if (WriteBackRelativeEdgeLabelLocation)
		    {
		        // When relative write-back is on, bounds are shifted by the source node center to
		        // return them to absolute coordinates.
		        bounds = bounds.GetMovedInstance(lSource.X + lSource.Width * 0.5, lSource.Y + lSource.Height * 0.5);
		    }
		    // Bounds are snapped to the label model: the parameter is derived from them, and the
		    // placement the model actually produces is what gets stored.
		    object modelParameter = model.CreateModelParameter(bounds, lEdge, lSource, lTarget);
		    YOrientedRectangle effectiveLayout = model.GetLabelPlacement(bounds.Size, lEdge, lSource, lTarget, modelParameter);
		    edgeLabel.ModelParameter = modelParameter;
		    // The values are copied into the label's own box, so later changes to effectiveLayout
		    // do not reach the label.
		    edgeLabel.OrientedBox.AdoptValues(effectiveLayout); // Defensive copy.
		}


        private void UpdateLabelLayout(LayoutGraph graph, zaldaNia.Algorithms.Node node, INodeLabelLayout nodeLabel, LabelLayoutData layout) {
            INodeLabelLayoutModel model = nodeLabel.LabelModel;
            INodeLayout lNode = graph.GetNodeLayout(node);
            YOrientedRectangle bounds = layout.Bounds;
            // Relative node bounds are shifted by the node center, the reverse of the shift
            // applied during preparation.
            if (WriteBackRelativeNodeLabelLocation) {
                bounds = bounds.GetMovedInstance(lNode.X + lNode.Width * 0.5, lNode.Y + lNode.Height * 0.5);
            }
            object modelParameter = model.CreateModelParameter(bounds, lNode);
            YOrientedRectangle effectiveLayout = model.GetLabelPlacement(bounds.Size, lNode, modelParameter);
            nodeLabel.ModelParameter = modelParameter;
            nodeLabel.OrientedBox.AdoptValues(effectiveLayout); // Defensive copy.
        }


        /// <summary>
        /// Determines whether to write new calculated edge labels back to the graph.
        /// </summary>
        /// <value>The default value is true.</value>
        /// <remarks>
        /// If this flag is set, edge labels are set to the layout computed by the <see cref="LabelLayoutTranslator.CoreLayout"/> algorithm.
        /// </remarks>
        public virtual bool WriteBackEdgeLabels
        {
            get
            {
                return writeBackEdgeLabels;
            }
            set
            {
                writeBackEdgeLabels = value;
            }
        }

        /// <summary>
        /// Specifies whether computed edge labels are to be translated back to the absolute world co-ordinate system
        /// or to a node-relative one. 
        /// <para>
        /// True means, the computed bounds are relative to the center of the source node.
        /// False means, they are in absolute co-ordinates.
        /// </para>
        /// </summary>
        /// <remarks>
        /// The default setting is false.
        /// </remarks>
        /// <seealso cref="WriteBackEdgeLabels"/>
        public virtual bool WriteBackRelativeEdgeLabelLocation
        {
            get
            {
                return writeBackRelativeEdgeLabelLocation;
            }
            set
            {
                writeBackRelativeEdgeLabelLocation = value;
            }
        }

        /// <summary>
        /// Determines whether to write new calculated node labels back to the graph.
        /// </summary>
        /// <value>The default value is false.</value>
        /// <remarks>
        /// If this flag is set, node labels are set to the layout computed by the <see cref="LabelLayoutTranslator.CoreLayout"/> algorithm.
        /// </remarks>
        public virtual bool WriteBackNodeLabels
        {
            get
            {
                return writeBackNodeLabels;
            }
            set
            {
                writeBackNodeLabels = value;
            }
        }

        /// <summary>
        /// Specifies whether computed node labels are to be translated back to the absolute world co-ordinate system
        /// or to a node-relative one. 
        /// </summary>
        /// <value>
        ///  <code>true</code> means, the computed bounds are relative to the center of the node.
        ///  <code>false</code> means, they are in absolute co-ordinates.
        /// </value>
        /// <remarks>
        /// The default setting is <code>false</code>.
        /// </remarks>
        /// <seealso cref="WriteBackNodeLabels"/>
        public virtual bool WriteBackRelativeNodeLabelLocation
        {
            get
            {
                return writeBackRelativeNodeLabelLocation;
            }
            set
            {
                writeBackRelativeNodeLabelLocation = value;
            }
        }

        #region Fields

        /// <summary>
        /// Determines whether node labels are translated by this stage and
        /// provided as <see cref="LabelLayoutKeys.NodeLabelLayoutDpKey"/> data.
        /// </summary>
        /// <value>The default value is <code>false</code></value>
        public virtual bool TranslateNodeLabels
        {
            get
            {
                return _translateNodeLabels;
            }
            set
            {
                _translateNodeLabels = value;
            }
        }

        /// <summary>
        /// Determines whether edge labels are translated by this stage and
        /// provided as <see cref="LabelLayoutKeys.EdgeLabelLayoutDpKey"/> data.
        /// </summary>
        /// <value>The default value is <code>true</code></value>
        public virtual bool TranslateEdgeLabels
        {
            get
            {
                return _translateEdgeLabels;
            }
            set
            {
                _translateEdgeLabels = value;
            }
        }

        /// <summary>
        /// The core layout algorithm that is applied by this stage.
        /// </summary>
        private ILayoutAlgorithm coreLayout;

        /// <summary>
        /// These are non-null only between preparation and clean-up, and only for maps this
        /// translator created itself.
        /// </summary>
        private IEdgeMap emap;
        private INodeMap nmap;
        private bool _translateEdgeLabels = true;
        private bool _translateNodeLabels;
        private bool autoFlipping = true;
        private bool _resetNodeLabelOrientation;
        private bool _resetEdgeLabelOrientation = true;
        private bool writeBackEdgeLabels = true;
        private bool writeBackRelativeEdgeLabelLocation;
        private bool writeBackNodeLabels;
        private bool writeBackRelativeNodeLabelLocation;
        #endregion
    }
}
