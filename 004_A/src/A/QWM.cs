/*
 * Lays out a node's children side by side below it and joins them to the parent through a shared
 * horizontal bus. HC gives every child placement 0. EC lines the child shapes up one after
 * another, centres the root shape over them and adds bus bends to each connector. SC simply reuses
 * JC's comparator.
 */
using System;
using System.Collections;
namespace A
{
	public class QWM:VNM
	{
		private double horizontalSpacing = 30.0;
		private double verticalSpacing = 30.0;

		public QWM() {
		}
		public virtual double TB {
			get {
				return verticalSpacing;
			}
			set {
				verticalSpacing = value;
			}
		}
		public virtual double ZB {
			get {
				return horizontalSpacing;
			}
			set {
				horizontalSpacing = value;
			}
		}
		public virtual void HC(DBC node, BCC placements) {
			for (KGC edge = node.FC; edge != null; edge = edge.YC) {
				DBC child = (DBC) edge.Q;
				placements.Q(child, 0);
			}
		}
		public virtual System.Collections.IComparer JC() {
			return (System.Collections.IComparer) new VZM();
		}
		public virtual QTM.JTM EC(GCC shapes, GCC childShapes, OFC graph, DBC root, ATM placement) {
			QTM.JTM shape = (QTM.JTM) shapes.F(root);
			if (root.DC == 0) {
				return shape;
			}

			// topLine aligns the child tops, and sideLine accumulates the border of the children
			// placed so far, so each next child is moved horizontally to keep spacing from it.
			WT topLine = new WT(0.0);
			WT sideLine = new WT(0.0);
			double spacing = this.horizontalSpacing;
			double minY = double.MaxValue;
			for (KGC edge = root.FC; edge != null; edge = edge.YC) {
				DBC child = edge.Q;
				graph.AY(edge, new TGC());
				QTM.JTM childShape = (QTM.JTM) childShapes.F(child);
				double dy = childShape.HC(2).AC(topLine);
				childShape.SC(0.0, dy);
				double gap = sideLine.AC(childShape.HC(3));
				double dx = childShape.T - sideLine.Z;
				childShape.SC(- (System.Math.Min(gap, dx) - spacing), 0.0);
				sideLine.BC(childShape.HC(1));
				sideLine.BC(new WT(double.MinValue, 20.0, childShape.T));
				minY = System.Math.Min(minY, childShape.UC);
			}
			double extent = sideLine.Z;
			// Example: extent 200 and spacing 30 give centre 115; the root shape is shifted by
			// centre minus its x, and its top moves to verticalSpacing above the highest child.
			double center = (extent + spacing) * 0.5;
			double rootX = graph.JM(root);
			double top = shape.LC;
			shape.SC(center - rootX, minY - top - this.verticalSpacing);
			// The bus lies halfway between the root and the children: minY 100 and verticalSpacing
			// 30 give busY 85.
			double busY = minY - this.verticalSpacing * 0.5;
			for (KGC edge = root.FC; edge != null; edge = edge.YC) {
				DBC child = edge.Q;
				QTM.JTM childShape = (QTM.JTM) childShapes.F(child);
				// Each connector gets bends at busY, first above the child and then under the
				// edge's ZY point, before the edge's AM data is applied.
				childShape.YC(childShape.T, childShape.Z, childShape.T, busY);
				childShape.Q(childShape.T, busY);
				childShape.YC(childShape.T, childShape.Z, graph.ZY(edge).G, busY);
				childShape.Q(graph.ZY(edge).G, busY);
				childShape.BC(graph.AM(edge));
				shape.PC(childShape);
			}
			// Nodes with SC above zero get extra connector points for placements 1, 2 or 3; any
			// other placement adds nothing.
			if (root.SC > 0) {
				switch ((int) placement) {
					case 1: 
						shape.Q(shape.T, shape.UC - ZB);
						shape.Q(shape.RC, shape.Z);
						shape.J();
						break;
					case 2: 
						shape.Q(shape.T, shape.UC - ZB);
						shape.Q(shape.EC - ZB, shape.Z);
						shape.Q(shape.T, shape.LC);
						shape.J();
						break;
					case 3: 
						shape.Q(shape.T, shape.UC - ZB);
						shape.Q(shape.EC, shape.Z);
						shape.J();
						break;
				}
			}
			return shape;
		}

		public virtual KWM UC(QTM shape, OFC graph, DBC node) {

			return null;
		}
		public virtual System.Collections.IComparer SC() {
			return JC();
		}
	}
}
