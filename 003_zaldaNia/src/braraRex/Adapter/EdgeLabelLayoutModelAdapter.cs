/*
 * Lets a layout algorithm place an edge label or a port label at an edge end by asking the label's
 * own label model. It does this on a throwaway copy of the edge, built from simple nodes, ports,
 * bends and a label, whose geometry comes from the layout's node and edge layouts. Each public
 * method starts with CreateConfiguredLabel. That method picks the port-label or edge-label builder
 * from the label's owner, then copies node boxes, end points and bends into the copy.
 * GetLabelPlacement turns a parameter into a rectangle, GetLabelCandidates turns the model's
 * parameters into candidates through the layout graph adapter, and CreateModelParameter maps a
 * rectangle back to a parameter. A new dummy graph is built on every call, so calls share only the
 * readonly fields.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Annotations;
using zaldaNia.Geometry;
using zaldaNia.Graph;
using zaldaNia.Graph.LabelModels;
using zaldaNia.Graph.PortLocationModels;
using zaldaNia.Graph.Styles;
using zaldaNia.Layout;
using zaldaNia.Utils;

namespace zaldaNia.braraRex.Adapter
{
	// 004 has an internal global class of the same name, which would win over the using above.
	using LayoutGraphAdapter = zaldaNia.Layout.LayoutGraphAdapter;

	internal class EdgeLabelLayoutModelAdapter : IEdgeLabelLayoutModel
	{
	    public EdgeLabelLayoutModelAdapter(ILabel label, LayoutGraphAdapter layoutGraphAdapter, [NotNull] IEdgeStyle edgeStyle, [NotNull] INodeStyle sourceNodeStyle, [NotNull] INodeStyle targetNodeStyle)
		{
			this.label = label;
			this.layoutGraphAdapter = layoutGraphAdapter;
			this.edgeStyle = edgeStyle;
			this.sourceNodeStyle = sourceNodeStyle;
			this.targetNodeStyle = targetNodeStyle;
		}

	    /// <summary>
	    /// Needed for labels owned by a port: CreatePortLabel reads edge, portStyle and atSource,
	    /// which the shorter constructor leaves at their defaults.
	    /// </summary>
	    public EdgeLabelLayoutModelAdapter(ILabel label, LayoutGraphAdapter layoutGraphAdapter, IEdgeStyle edgeStyle, INodeStyle sourceNodeStyle, INodeStyle targetNodeStyle, IEdge edge, IPortStyle portStyle, bool atSource)
			: this(label, layoutGraphAdapter, edgeStyle, sourceNodeStyle, targetNodeStyle)
		{
			this.edge = edge;
			this.portStyle = portStyle;
			this.atSource = atSource;
		}

		public object DefaultParameter
		{
			get
			{
				// Uses the model of the label's current parameter, so the fallback belongs to the
				// same model that CreateModelParameter and GetLabelCandidates query.
				return this.label.LayoutParameter.Model.CreateDefaultParameter();
			}
		}

		public YOrientedRectangle GetLabelPlacement(YDimension labelSize, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout, object param)
		{
			// Throws for null and for any parameter that is not an ILabelModelParameter. The
			// geometry comes from parameter.Model, which need not be the model of the label's
			// current parameter.
			var parameter = param as ILabelModelParameter;
			if (parameter == null)
			{
				throw new ArgumentException("Wrong parameter type");
			}
			SimpleLabel simpleLabel = this.CreateConfiguredLabel(edgeLayout, sourceLayout, targetLayout, labelSize.Width, labelSize.Height);
			IOrientedRectangle geometry = parameter.Model.GetGeometry(simpleLabel, parameter);
			return geometry.ToOrientedRectangle();
		}

		private SimpleLabel CreateEdgeLabel(ILabel sourceLabel)
		{
            var sourceNode = new SimpleNode()
            {
                Layout = new MutableRectangle(),
                Ports = new ListEnumerable<IPort>()
            };
		    var targetNode = new SimpleNode()
            {
                Layout = new MutableRectangle(),
                Ports = new ListEnumerable<IPort>(),
            };
		    var sourcePort = new SimplePort(sourceNode, FreeNodePortLocationModel.NodeCenterAnchored);
			var targetPort = new SimplePort(targetNode, FreeNodePortLocationModel.NodeCenterAnchored);
			((List<IPort>)((ListEnumerable<IPort>)sourceNode.Ports).BackingEnumerable).Add(sourcePort);
			((List<IPort>)((ListEnumerable<IPort>)targetNode.Ports).BackingEnumerable).Add(targetPort);
			// The label's owner is cast to IEdge, so a label owned by anything else fails here.
			var ownerEdge = (IEdge)this.label.Owner;
			sourcePort.Tag = ownerEdge.SourcePort.Tag;
			targetPort.Tag = ownerEdge.TargetPort.Tag;
			var simpleEdge = new SimpleEdge(sourcePort, targetPort)
			{
				Bends = new ListEnumerable<IBend>()
			};
			simpleEdge.Tag = this.label.Owner.Tag;
			// InteriorLabelModel.Center is only a starting parameter; GetLabelCandidates
			// overwrites LayoutParameter, and the other callers pass their own parameter to the
			// model.
			var simpleLabel = new SimpleLabel(simpleEdge, string.Empty, InteriorLabelModel.Center)
            {
                Style = sourceLabel.Style,
                Tag = sourceLabel.Tag
            };
			var iedge = (IEdge)sourceLabel.Owner;
			simpleEdge.Style = this.edgeStyle;
			sourceNode.Style = this.sourceNodeStyle;
			sourceNode.Tag = ownerEdge.SourcePort.Owner.Tag;
			targetNode.Style = this.targetNodeStyle;
			targetNode.Tag = ownerEdge.TargetPort.Owner.Tag;
			((SimplePort)simpleEdge.SourcePort).Style = iedge.SourcePort.Style;
			((SimplePort)simpleEdge.TargetPort).Style = iedge.TargetPort.Style;
			return simpleLabel;
		}

		/// <summary>
		/// Builds a two-node edge whose ports both use the real port's location parameter. Only the
		/// end chosen by atSource gets the real port's style, tag and owner tag; the other end gets
		/// VoidPortStyle and null tags. The label hangs on the chosen port with the default
		/// FreePortLabelModel parameter.
		/// </summary>
		private void CreatePortLabel(IPort port, ILabel sourceLabel, out SimpleLabel createdLabel, out SimpleEdge createdEdge)
        {
            var sourcePorts = new List<IPort>();
            var sourceNode = new SimpleNode()
            {
                Layout = new MutableRectangle(),
                Style = this.sourceNodeStyle,
                Tag = this.atSource ? port.Owner.Tag : null,
                Ports = new ListEnumerable<IPort>(sourcePorts)
            };
            var targetPorts = new List<IPort>();
            var targetNode = new SimpleNode()
            {
                Layout = new MutableRectangle(),
                Style = this.targetNodeStyle,
                Tag = !this.atSource ? port.Owner.Tag : null,
                Ports = new ListEnumerable<IPort>(targetPorts)
            };
            var sourcePort = new SimplePort(sourceNode, port.LocationParameter)
            {
                Style = this.atSource ? this.portStyle : VoidPortStyle.Instance,
                Tag = this.atSource ? port.Tag : null
            };
            var targetPort = new SimplePort(targetNode, port.LocationParameter)
            {
                Style = !this.atSource ? this.portStyle : VoidPortStyle.Instance,
                Tag = !this.atSource ? port.Tag : null
            };
            sourcePorts.Add(sourcePort);
			targetPorts.Add(targetPort);
		    var simpleLabel = new SimpleLabel(this.atSource ? (IPort)sourcePort : targetPort, string.Empty, FreePortLabelModel.Instance.CreateDefaultParameter())
		    {
		        Style = sourceLabel.Style,
		        Tag = sourceLabel.Tag
		    };

		    createdLabel = simpleLabel;
            // The edge tag is read from the edge field, so this path needs the eight-argument
            // constructor.
            var simpleEdge = new SimpleEdge(sourcePort, targetPort)
            {
                Bends = new ListEnumerable<IBend>(),
                Tag = this.edge.Tag,
                Style = this.edgeStyle
            };
            createdEdge = simpleEdge;
		}

		private SimpleLabel CreateConfiguredLabel(IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout, double labelWidth, double labelHeight)
		{
			var simpleLabel = (SimpleLabel)null;
			var simpleEdge = (SimpleEdge)null;
			var iport = this.label.Owner as IPort;
			// A port owner selects the port-label copy; any other owner goes to CreateEdgeLabel,
			// which casts it to IEdge.
			if (iport != null)
			{
				this.CreatePortLabel(iport, this.label, out simpleLabel, out simpleEdge);
			}
			else
			{
				simpleLabel = this.CreateEdgeLabel(this.label);
				simpleEdge = (SimpleEdge)simpleLabel.Owner;
			}
			// Both builders put exactly one port on each dummy node, which the Ports[0] accesses
			// below rely on.
			var sourceNode = (SimpleNode)simpleEdge.GetSourceNode();
			var targetNode = (SimpleNode)simpleEdge.GetTargetNode();
			double x = sourceLayout.X;
			double y = sourceLayout.Y;
			double width = sourceLayout.Width;
			double height = sourceLayout.Height;
			((IMutableRectangle)sourceNode.Layout).Reshape(x, y, width, height);
			double x2 = targetLayout.X;
			double y2 = targetLayout.Y;
			double width2 = targetLayout.Width;
			double height2 = targetLayout.Height;
			((IMutableRectangle)targetNode.Layout).Reshape(x2, y2, width2, height2);
			simpleLabel.PreferredSize = new SizeD(labelWidth, labelHeight);
			YPoint sourcePoint = edgeLayout.SourcePoint;
			((SimplePort)sourceNode.Ports[0]).SetLocation(new PointD(sourcePoint.X + x + (width * 0.5), sourcePoint.Y + y + (height * 0.5)));
			YPoint targetPoint = edgeLayout.TargetPoint;
			((SimplePort)targetNode.Ports[0]).SetLocation(new PointD(targetPoint.X + x2 + (width2 * 0.5), targetPoint.Y + y2 + (height2 * 0.5)));
			// The copy's bends are replaced by the edge layout's points in order; with zero points
			// the edge runs straight between the two ports.
			int pointCount = edgeLayout.PointCount();
			var bends = new List<IBend>(pointCount);
			simpleEdge.Bends = new ListEnumerable<IBend>(bends);
			for (int i = 0; i < pointCount; i++)
			{
				YPoint point = edgeLayout.GetPoint(i);
				bends.Insert(i, new SimpleBend(simpleEdge, new PointD(point.X, point.Y)));
			}
			return simpleLabel;
		}

		public YList GetLabelCandidates(IEdgeLabelLayout labelLayout, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
		{
			var ylist = new YList();
			// Without a parameter provider in the label's lookup, the result is an empty list.
			var ilabelModelParameterProvider = this.label.Lookup(typeof(ILabelModelParameterProvider)) as ILabelModelParameterProvider;
			if (ilabelModelParameterProvider != null)
			{
				double width = labelLayout.OrientedBox.Width;
				double height = labelLayout.OrientedBox.Height;
				SimpleLabel simpleLabel = this.CreateConfiguredLabel(edgeLayout, sourceLayout, targetLayout, width, height);
				 // One dummy label is reused for all parameters: its LayoutParameter is set to
				 // each parameter in turn before the adapter builds the candidate. Null candidates
				 // are skipped.
				 foreach ( ILabelModelParameter current in ilabelModelParameterProvider.GetParameters( simpleLabel, this.label.LayoutParameter.Model ) )
				{
					simpleLabel.LayoutParameter = current;
					EdgeLabelCandidate edgeLabelCandidate = this.layoutGraphAdapter.CreateEdgeLabelCandidate(this.label, simpleLabel, current, labelLayout);
					if (edgeLabelCandidate != null)
					{
						ylist.Add(edgeLabelCandidate);
					}
				}
			}
			return ylist;
		}

		public object CreateModelParameter(YOrientedRectangle labelBounds, IEdgeLayout edgeLayout, INodeLayout sourceLayout, INodeLayout targetLayout)
		{
			// With no finder in the label's lookup, labelBounds is ignored and the default
			// parameter of the label's current model is returned.
			var ilabelModelParameterFinder = this.label.Lookup(typeof(ILabelModelParameterFinder)) as ILabelModelParameterFinder;
			if (ilabelModelParameterFinder != null)
			{
				SimpleLabel simpleLabel = this.CreateConfiguredLabel(edgeLayout, sourceLayout, targetLayout, labelBounds.Width, labelBounds.Height);
				return ilabelModelParameterFinder.FindBestParameter(simpleLabel, this.label.LayoutParameter.Model, labelBounds.ToImmutableOrientedRectangle());
			}
			return this.DefaultParameter;
		}

		private readonly IEdge edge;

		private readonly IPortStyle portStyle;

		/// <summary>
		/// True when the port label sits at the edge's source end; this picks which dummy port owns
		/// the label and carries the real port's style and tags.
		/// </summary>
		private readonly bool atSource;

		private readonly ILabel label;

		private readonly LayoutGraphAdapter layoutGraphAdapter;

		private readonly IEdgeStyle edgeStyle;

		private readonly INodeStyle sourceNodeStyle;

		private readonly INodeStyle targetNodeStyle;
	}
}
