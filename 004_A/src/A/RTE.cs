/*
 * Base for node placers used by DUC. The public PE stores the shape maps and graph in fields and
 * then calls the abstract PE, so TE and RE only work during or after that call. KE gives every
 * child the value NE returns for it.
 */
namespace A
{
	
	public abstract class RTE : WFC, System.ICloneable
	{
		private OBE subtreeShapes;
		private OBE nodeShapes;
		protected FZE L;
		
		public RTE() : base()
		{
		}
		
		public virtual FHC LE(DUC tree, FZE graph, KSE node)
		{
			return null;
		}
		
		protected virtual DUC.MUC TE(KSE node)
		{
			return (DUC.MUC) this.subtreeShapes.Q(node);
		}
		
		protected virtual DUC.MUC RE(KSE node)
		{
			return (DUC.MUC) this.nodeShapes.Q(node);
		}

		public virtual void KE(KSE node, WBE layout)
		{
			this.L = (FZE) (object) node.H;
			try
			{
				for (ABE z = node.AE; z != null; z = z.SE)
				{
					KSE q = z.G; layout.G(q, NE(q));
				}
			}
			finally
			{
				// L is cleared even if layout.G throws, so no graph stays referenced.
				this.L = null;
			}
		}
		
		public virtual DUC.MUC PE(OBE nodeShapeMap, OBE subtreeShapeMap, FZE graph, KSE node, KUC context)
		{
			this.subtreeShapes = subtreeShapeMap;
			this.nodeShapes = nodeShapeMap;
			this.L = graph;
			return PE(node, context);
		}
		
		public virtual System.Object Clone()
		{
			// MemberwiseClone is shallow, so a clone shares the map references.
			return MemberwiseClone();
		}
		protected abstract sbyte NE(KSE node);

		protected abstract DUC.MUC PE(KSE node, KUC context);
	}
}
