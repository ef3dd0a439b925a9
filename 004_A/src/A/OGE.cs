/*
 * Creates nodes and edges in a TWE context's graph and links each one back to the source element
 * it stands for. That source element is found through the context's copy maps or by id. New nodes
 * get a fixed size from Q according to their kind. The static S helpers copy the original node's
 * labels onto the new node, grow it to fit them and re-anchor each label at the new node's centre.
 */
namespace A
{
	public class OGE:YGE
	{
		public OGE()
		{
		}
		
		private static readonly LY PathNodeSize = new LY(40, 30);
		private static readonly LY DummyNodeSize = new LY(40, 30);
		private static readonly LY CopyNodeSize = new LY(40, 30);
		
		private static readonly MY Insets = new MY(5, 5, 5, 5);
		
		virtual public ABE V(TWE context, KSE source, KSE target, System.Object data, bool forward)
		{
			// When forward is false the ends are swapped; the original edge is then looked up by
			// the id in data.
			ABE edge = forward ? context.U(source, target, data) : context.U(target, source, data);
			
			ABE original = context.AE(data);
			PXE.S(original, edge, context);
			return edge;
		}
		
		virtual public KSE R(TWE context, MBE path, System.Object data)
		{
			KSE node = context.O(null);
			context.NE.TN(node, Q(context, data, 4));
			KSE original = context.VE(data);
			OGE.S(original, node, context, true);
			return node;
		}
		
		virtual public KSE K(TWE context, System.Object data)
		{
			KSE node = context.O(null);
			context.NE.TN(node, Q(context, data, 3));
			return node;
		}
		
		virtual public KSE F(TWE context, System.Object data)
		{
			KSE node = context.O(data);
			context.NE.TN(node, Q(context, data, 2));
			KSE original = context.VE(data);
			OGE.S(original, node, context, true);
			return node;
		}
		
		virtual public ABE I(TWE context, KSE source, KSE target, System.Object data)
		{
			// The original is taken from the copied-node map first and looked up by id only when
			// that fails.
			KSE original = context.RE(data);
			if (original == null)
			{
				original = context.VE(data);
			}
			
			// A positive VE on the original flips the new edge so that it runs from target to
			// source.
			if (original.VE > 0)
			{
				return context.U(target, source, null);
			}
			else
			{
				return context.U(source, target, null);
			}
		}
		
		virtual public ABE Z(TWE context, KSE source, KSE target, System.Object data, System.Object extra)
		{
			ABE original = context.KE(data);
			if (original == null)
			{
				original = context.AE(data);
			}
			
			ABE created;
			// Keeps the original edge's direction: if its G end is target the edge runs source to
			// target, otherwise it is reversed.
			if (original.G == target)
			{
				created = context.U(source, target, data);
			}
			else
			{
				created = context.U(target, source, data);
			}
			
			ABE edge = created;
			PXE.S(original, edge, context);
			return edge;
		}
		
		protected virtual LY Q(TWE context, System.Object data, sbyte kind)
		{
			// Kinds 4, 3 and 2 all map to 40 by 30; any other kind gets a new 30 by 30 size.
			switch (kind)
			{
				
				case 4: 
					return PathNodeSize;
				
				case 3: 
					return DummyNodeSize;
				
				case 2: 
					return CopyNodeSize;
				
				default: 
					return new LY(30.0, 30.0);
				
			}
		}
		
		internal static void S(KSE original, KSE copy, TWE context, bool resize)
		{
			RQE[] labels = ((FZE) original.H).QC(original);
			// A null or empty label array leaves the copy untouched, including its size.
			if (labels == null)
				return ;
			if (labels.Length == 0)
				return ;
			// Grows the copy but never shrinks it. Width becomes max(current, widest label + two
			// insets), so a widest label of 50 with insets 5 and 5 gives at least 60. Height is
			// handled the same way using the tallest label.
			if (resize)
			{
				double width = 0.0;
				double height = 0.0;
				for (int i = 0; i < labels.Length; i++)
				{
					AY labelSize = labels[i].R;
					height = System.Math.Max(height, labelSize.UE);
					width = System.Math.Max(width, labelSize.HE);
				}
				
				FZE copyGraph = (FZE) copy.H;
				RY size = copyGraph.NN(copy);
				copyGraph.TN(copy, System.Math.Max(size.S, width + OGE.Insets.P + OGE.Insets.T), System.Math.Max(size.P, height + OGE.Insets.L + OGE.Insets.S));
			}
			
			FQE box = ((FZE) copy.H).IC(copy);
			for (int i = 0; i < labels.Length; i++)
			{
				RQE label = OGE.S(labels[i], copy, context);
				TY position = new TY(labels[i].K);
				// Each label position is recentred on the copy's box centre. The label's model
				// then derives a parameter and a final location for that box, and both are stored
				// on the new label.
				position.ES(box.R + box.F * 0.5, box.K + box.V * 0.5);
				QQE model = label.V;
				System.Object parameter = model.Q(position, box);
				TY location = model.I(position.DE, box, parameter);
				label.F = parameter;
				label.K.NS(location);
			}
		}
		
		/// <summary>
		/// The new label takes a copy of the original's position, its parameter and model, and
		/// carries over its info when there is any.
		/// </summary>
		internal static RQE S(RQE original, KSE owner, TWE context)
		{
			PJE label = new PJE();
			label.K = new TY(original.K);
			label.F = original.F;
			label.V = original.V;
			LWE info = context.J(original);
			if (info != null)
			{
				context.IE(label, new PXE.DWE(label, info));
			}
			
			context.G(label, owner);
			return label;
		}
	}
}
