using System;
using System.Collections;
namespace zaldaNia.Algorithms{
	///<summary>
	/// Numbers the components that are assigned to nodes and reorders the nodes
	/// of every partition cell by these numbers.
	/// </summary>
	internal class DFS{
		private bool sorted;
		private Component[] dfsList;
		public DFS(){
			this.sorted=false;
			this.dfsList=null;
		}
		///<summary>
		/// Reorders the nodes of every cell whose numbered nodes are not yet in
		/// ascending order. Does nothing before <see cref="sort"/> has numbered
		/// the components.
		///</summary>
		public virtual void dfs(Graph graph,NodePartition partition,NodeDataMap nodeData){
			if(!sorted){
				return;
			}
			int[] df=new int[graph.NodeCount];
			IComparer mfsc=new MFS(df);
			for(NodeCursor nc=graph.GetNodeCursor();nc.Ok;nc.Next()){
				Node node=nc.Node;
				Component component=nodeData.Get(node).Component;
				df[node.Index]=component==null ? -1 : component.Number;
			}
			Node[] stack=null;
			for(int i=0;i<partition.Size();i++){
				PartitionCell cell=partition.GetCell(i);
				bool ordered=true;
				int last=-1;
				for(ListCell lc=cell.Nodes.FirstCell;lc!=null;lc=lc.Succ()){
					int index=((Node)lc.Info).Index;
					// Nodes without a component are ignored when checking order, so only the
					// numbered nodes decide whether a cell needs reordering.
					if(df[index]<0){
						continue;
					}
					if(df[index]<last){
						ordered=false;
						break;
					}
					last=df[index];
				}
				if(ordered){
					continue;
				}
				int d=-1;
				// One buffer is reused across cells and grows only when a larger cell appears.
				if(stack==null || stack.Length<cell.Nodes.Count){
					stack=new Node[cell.Nodes.Count];
				}
				int count=0;
				for(ListCell lc=cell.Nodes.FirstCell;lc!=null;lc=lc.Succ()){
					Node node=(Node)lc.Info;
					int index=node.Index;
					int value=df[index];
					NodeData data=nodeData.Get(node);
					if(value>=0){
						// A fixed node resets the running number to its own, so the unnumbered
						// nodes after it follow it rather than a larger number seen earlier.
						if(data.State!=NodeState.Fixed){
							d=Math.Max(d,value);
						}else{
							d=value;
						}
					}else{
						// An unnumbered node takes the number of the nearest numbered node before
						// it, or -1 at the start, so it sorts next to that node instead of jumping
						// to the front.
						df[index]=d;
					}
					stack[count]=node;
					count++;
				}
				SortUtil.Sort(stack,0,count,mfsc);
				count=0;
				for(ListCell lc=cell.Nodes.FirstCell;lc!=null;lc=lc.Succ()){
					// The sorted nodes are written back into the existing list cells in place,
					// then the cell is told its node list changed.
					lc.Info=stack[count];
					count++;
				}
				cell.Update(cell.Nodes);
			}
		}

		///<summary>
		/// Collects the components of all nodes in the partition, sorts them and
		/// numbers them, equal components sharing one number.
		///</summary>
		public virtual void sort(Graph graph,NodePartition partition,NodeDataMap nodeData){
			ObjectList components=new ArrayObjectList();
			for(int i=0;i<partition.Size();i++){
				PartitionCell cell=partition.GetCell(i);
				for(ListCell lc=cell.Nodes.FirstCell;lc!=null;lc=lc.Succ()){
					Node node=(Node)lc.Info;
					NodeData data=nodeData.Get(node);
					Component component=data.Component;
					if(component!=null){
						components.Add(component);
					}
				}
			}
			// With no components, the sorted flag stays false, so dfs leaves every cell unchanged.
			if(components.Count<=0){
				return;
			}
			Component[] stack=new Component[components.Count];
			sorted=true;
			SortUtil.Sort(components,(IComparer)null);
			int d=0;
			Component lastComponent=(Component)components.Get(0);
			stack[d]=lastComponent;
			lastComponent.SetNumber(d);
			for(int i=1;i<components.Count;i++){
				Component component=(Component)components.Get(i);
				// Equal components share one number, so after sorting, three components where the
				// last two compare equal get 0, 1, 1 and only two entries are kept.
				if(component.CompareTo(lastComponent)>0){
					d++;
					stack[d]=component;
				}
				component.SetNumber(d);
				lastComponent=component;
			}
			dfsList=new Component[d+1];
			Array.Copy(stack,0,dfsList,0,dfsList.Length);
		}

		///<summary>
		/// Returns the component with the given number
		///</summary>
		internal virtual Component DFSAt(int i){
			if(dfsList==null
			){
				return null;
			}
			if(i>=0 && i < dfsList.Length)
					return dfsList[i];
			return null;
		}
		private sealed  class MFS:IComparer{
			private readonly int[] df;
			public MFS(int[] df){
				this.df = df;
			}
			public  int Compare(object o1,object o2){
				return SortUtil.Compare(df[((Node)o1).Index],df[((Node)o2).Index]);
			}
		}

	}
}
