/*
 * Exposes EdgeSequenceBase as a typed sequence of EdgeItem: accessors cast the base class's
 * untyped results, and EdgeCursor steps over the same list.
 */
namespace Sequences
{
	public class EdgeList:EdgeSequenceBase,System.Collections.Generic.IEnumerable<EdgeItem>
	{
		public EdgeList(){}
		/// <summary>
		/// Adds the array's items in index order, one call to m each; a null array throws.
		/// </summary>
		public EdgeList(EdgeItem[] d){int k=0;while(k<d.Length){m((object)d[k]);k++;}}
		/// <summary>
		/// The cursor is cast to EdgeNode, so a cursor of any other runtime type throws
		/// InvalidCastException.
		/// </summary>
		public EdgeList(IEdgeCursor d):base((EdgeNode)d){}
		public EdgeList(IEdgeCursor d,EdgeOrder k):base((EdgeNode)d,k){}
		public EdgeList(EdgeNodeSource d):base(d){}
		public EdgeList(EdgeItem d){m((object)d);}
		/// <summary>
		/// Copies by opening a cursor on the source list and reusing the cursor constructor.
		/// </summary>
		public EdgeList(EdgeList d):this(d.OpenCursor()){}
		public virtual IEdgeCursor OpenCursor(){return new EdgeCursor(this);}
		public virtual EdgeItem FirstEdge(){return (EdgeItem)b;}
		public virtual EdgeItem LastEdge(){return (EdgeItem)((EdgeSequenceBase)this).G;}
		public virtual EdgeItem CurrentEdge(){return (EdgeItem)c();}
		public virtual EdgeItem[] ToEdgeArray(){return (EdgeItem[])(object)f((System.Array)new EdgeItem[I]);}
		public System.Collections.Generic.IEnumerator<EdgeItem> GetEnumerator(){return new CollectionHelpers.EnumeratorWrapper<EdgeItem>(y());}
		internal sealed class EdgeCursor:EdgeSequenceBase.EdgeSequenceBaseCursor,IEdgeCursor
		{
			public EdgeItem Edge{get{return (EdgeItem)d;}}public void AdvanceEdge(){l();if(!V)r();}public void RetreatEdge(){X();if(!V)U();}internal EdgeCursor(EdgeList k):base(k){g=k;}
		}
	}
}
