/*
 * Lets a layout algorithm place a node label or a node-port label by asking the label's own model.
 * It puts a dummy copy of the label on a simple node that is reshaped to the layout's node box.
 * CreateConfiguredLabel builds this copy through CreateDummyLabel, which picks CreatePortLabel
 * when the label belongs to a port, and every public method starts from a fresh copy.
 * GetLabelPlacement and GetLabelLocation map a parameter to geometry, GetLabelCandidates turns the
 * model's parameters into candidates through the layout graph adapter, and CreateModelParameter
 * maps a rectangle back to a parameter.
 */
using System;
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

	internal class NodeLabelLayoutModelAdapter : INodeLabelLayoutModel
	{
		public NodeLabelLayoutModelAdapter(ILabel label, LayoutGraphAdapter layoutGraphAdapter)
		{
			this.label = label;
			this.layoutGraphAdapter = layoutGraphAdapter;
		}

		public object DefaultParameter
		{
			get
			{
				return this.label.LayoutParameter.Model.CreateDefaultParameter();
			}
		}

		/// <summary>
		/// An explicit implementation, so it can be called only through INodeLabelLayoutModel.
		/// Throws ArgumentException for a null parameter or one of a different type.
		/// </summary>
		YOrientedRectangle INodeLabelLayoutModel.GetLabelPlacement(YDimension labelSize, INodeLayout nodeLayout, object param)
		{
			var parameter = param as ILabelModelParameter;
			if (parameter == null)
			{
				throw new ArgumentException("Wrong parameter type");
			}
			SimpleLabel simpleLabel = this.CreateConfiguredLabel(nodeLayout, labelSize.Width, labelSize.Height);
			IOrientedRectangle geometry = parameter.Model.GetGeometry(simpleLabel, parameter);
			return geometry.ToOrientedRectangle();
		}

		public object CreateModelParameter(YOrientedRectangle labelBounds, INodeLayout nodeLayout)
		{
			// With no finder in the label's lookup, labelBounds is ignored and the current model's
			// default parameter is returned.
			var ilabelModelParameterFinder = this.label.Lookup(typeof(ILabelModelParameterFinder)) as ILabelModelParameterFinder;
			if (ilabelModelParameterFinder != null)
			{
				SimpleLabel simpleLabel = this.CreateConfiguredLabel(nodeLayout, labelBounds.Width, labelBounds.Height);
				return ilabelModelParameterFinder.FindBestParameter(simpleLabel, this.label.LayoutParameter.Model, labelBounds.ToImmutableOrientedRectangle());
			}
			return this.DefaultParameter;
		}

		public YPoint GetLabelLocation(YDimension labelSize, INodeLayout nodeLayout, object param)
		{
			var parameter = param as ILabelModelParameter;
			if (parameter == null)
			{
				throw new ArgumentException("Wrong parameter type");
			}
			SimpleLabel simpleLabel = this.CreateConfiguredLabel(nodeLayout, labelSize.Width, labelSize.Height);
			IOrientedRectangle geometry = parameter.Model.GetGeometry(simpleLabel, parameter);
			// Returns the top-left corner of the axis-aligned bounds of the oriented box; for a
			// rotated label this point can lie outside the box itself.
			RectD bounds = geometry.GetBounds();
			return new YPoint(bounds.X, bounds.Y);
		}

		private SimpleLabel CreateConfiguredLabel(INodeLayout nodeLayout, double labelWidth, double labelHeight)
		{
			SimpleLabel simpleLabel = this.CreateDummyLabel(this.label);
			var node = (SimpleNode)null;
			// For a port label the owner is a SimplePort whose owner is the SimpleNode made in
			// CreatePortLabel, so both branches end at a node whose layout is a MutableRectangle.
			if (simpleLabel.Owner is INode)
			{
				node = (SimpleNode)simpleLabel.Owner;
			}
			else
			{
				node = (SimpleNode)((IPort)simpleLabel.Owner).Owner;
			}
			((IMutableRectangle)node.Layout).Reshape(nodeLayout.X, nodeLayout.Y, nodeLayout.Width, nodeLayout.Height);
			simpleLabel.PreferredSize = new SizeD(labelWidth, labelHeight);
			return simpleLabel;
		}

		public YList GetLabelCandidates(INodeLabelLayout labelLayout, INodeLayout nodeLayout)
		{
			var ylist = new YList();
			// Unlike the edge adapter, the provider is looked up on the label's model rather than
			// on the label. If none is found, the list stays empty.
			var ilabelModelParameterProvider = this.label.LayoutParameter.Model.Lookup(typeof(ILabelModelParameterProvider)) as ILabelModelParameterProvider;
			if (ilabelModelParameterProvider != null)
			{
				double width = labelLayout.OrientedBox.Width;
				double height = labelLayout.OrientedBox.Height;
				SimpleLabel simpleLabel = this.CreateConfiguredLabel(nodeLayout, width, height);
				// One dummy label is reused, with its LayoutParameter switched before each
				// candidate is made; null candidates are dropped.
				foreach (ILabelModelParameter current in ilabelModelParameterProvider.GetParameters(simpleLabel, this.label.LayoutParameter.Model))
				{
					simpleLabel.LayoutParameter = current;
					NodeLabelCandidate nodeLabelCandidate = this.layoutGraphAdapter.CreateNodeLabelCandidate(this.label, simpleLabel, current, labelLayout);
					if (nodeLabelCandidate != null)
					{
						ylist.Add(nodeLabelCandidate);
					}
				}
			}
			return ylist;
		}

		private SimpleLabel CreateDummyLabel(ILabel sourceLabel)
		{
			var port = sourceLabel.Owner as IPort;
			if (port != null)
			{
				return this.CreatePortLabel(port, sourceLabel);
			}
            var simpleNode = new SimpleNode()
            {
                Layout = new MutableRectangle()
            };

            var simpleLabel = new SimpleLabel(simpleNode, string.Empty, InteriorLabelModel.Center)
            {
                Style = sourceLabel.Style,
                Tag = sourceLabel.Tag
            };
            // The node style is whatever the layout graph adapter returns for the real owner's
            // style. The owner must be an INode, or the cast throws.
            simpleNode.Style = this.layoutGraphAdapter.GetCopiedStyle(((INode)sourceLabel.Owner).Style);
			simpleNode.Tag = sourceLabel.Owner.Tag;
			return simpleLabel;
		}

		private SimpleLabel CreatePortLabel(IPort port, ILabel sourceLabel)
        {
            var simpleNode = new SimpleNode()
            {
                Layout = new MutableRectangle()
            };
            simpleNode.Style = this.layoutGraphAdapter.GetCopiedStyle(((INode)port.Owner).Style);
			simpleNode.Tag = port.Owner.Tag;

            // The dummy port keeps the real port's location parameter, style and tag, so the port
            // label model resolves the port against the reshaped dummy node.
            var simplePort = new SimplePort(simpleNode, port.LocationParameter)
            {
                Style = port.Style,
                Tag = port.Tag
            };

		    var simpleLabel = new SimpleLabel(simplePort, string.Empty, FreePortLabelModel.Instance.CreateDefaultParameter())
		    {
		        Style = sourceLabel.Style,
		        Tag = sourceLabel.Tag
		    };

		    return simpleLabel;
		}

		private readonly ILabel label;

		private readonly LayoutGraphAdapter layoutGraphAdapter;
	}
}
