/*
 * Builds a layout that splits a graph into partitions, lays each one out orthogonally, places the
 * partitions and routes the edges between them. The constructor assigns these four components
 * first, then applies a default aspect ratio and grid spacing through the setters. Each setter
 * validates its value and pushes it only into components of the expected types.
 */
using System;

namespace zaldaNia.Layout.Orthogonal
{
	public class CompactOrthogonalLayout : PartitionLayout
	{
		internal double AspectRatioValue;
		internal int GridSpacingValue;
		internal int SpareIntSettingOne;
		internal int SpareIntSettingTwo;

		/// <summary>
		/// The setters run last so the defaults of 1.0 and 20 reach the components assigned just
		/// above.
		/// </summary>
		public CompactOrthogonalLayout() {
			this.PartitionFinder = new EdgeBetweennessPartitionFinder(0, int.MaxValue);
			OrthogonalLayout orthogonalLayout = new OrthogonalLayout();
			orthogonalLayout.OptimizePerceivedBends = true;
			orthogonalLayout.TreeStyle = TreeLayoutStyle.Compact;
			this.CoreLayout = orthogonalLayout;
			this.PartitionPlacer = new ComponentPartitionPlacer(null);
			this.InterEdgeRouter = new ChannelInterEdgeRouter(null);
			this.AspectRatio = 1.0;
			this.GridSpacing = 20;
		}

		public virtual int GridSpacing
		{
			get {
				return this.GridSpacingValue;
			}
			set {
				// Zero or negative spacing throws before anything is stored, leaving every
				// component unchanged.
				if (value < 1) {
					throw new ArgumentException("Illegal value for grid size: " + value);
				}
				this.GridSpacingValue = value;
				if (this.CoreLayout is OrthogonalLayout) {
					((OrthogonalLayout)this.CoreLayout).GridSpacing = value;
				}
				if (this.PartitionPlacer is ComponentPartitionPlacer) {
					ComponentPartitionPlacer placer = (ComponentPartitionPlacer)this.PartitionPlacer;
					// Components are kept two grid units apart, so the default 20 gives a
					// component spacing of 40.
					placer.GetComponentLayout().ComponentSpacing = (double)(2 * value);
					placer.GetComponentLayout().GridSpacing = value;
				}
				// Only one router kind is adjusted; the channel router gets a fixed margin ratio
				// regardless of spacing.
				PartitionLayout.IInterEdgeRouter interEdgeRouter = this.InterEdgeRouter;
				if (interEdgeRouter is PolylineInterEdgeRouter) {
					((PolylineInterEdgeRouter)interEdgeRouter).GetEdgeRouter().Grid = new zaldaNia.Layout.Router.Polyline.Grid(0.0, 0.0, (double)value);
				}
				else if (interEdgeRouter is ChannelInterEdgeRouter) {
					((ChannelInterEdgeRouter)interEdgeRouter).SetMarginRatio(0.125);
				}
			}
		}

		public virtual double AspectRatio
		{
			get {
				return this.AspectRatioValue;
			}
			set {
				if (value <= 0.0) {
					throw new ArgumentException("Aspect ratio must be greater than zero: " + value);
				}
				this.AspectRatioValue = value;
				// The ratio becomes a preferred size of value by 1.0, so 1.5 yields (1.5, 1.0).
				if (this.PartitionPlacer is ComponentPartitionPlacer) {
					((ComponentPartitionPlacer)this.PartitionPlacer).GetComponentLayout().PreferredSize = new zaldaNia.Algorithms.Geometry.YDimension(value, 1.0);
				}
				if (this.InterEdgeRouter is ChannelInterEdgeRouter) {
					((ChannelInterEdgeRouter)this.InterEdgeRouter).SetMarginRatio(0.125);
				}
			}
		}
	}
}
