/*
 * Treats the graph as a tree. Its root bot is the first node, in xh order, whose k is 0. The root
 * is found at construction, and b searches again if bot is still null.
 */
namespace r{
	sealed class YLt{
		internal tx i;
		internal tK bot;
		public YLt(tx graph)
		{
			i=graph;
			FindRoot();
		}
		public Yz m(tK node)
		{
			return node.Sh().C;
		}
		public bool z(tK node)
		{
			return bot==node;
		}
		public tK b()
		{
			if(bot==null){
				FindRoot();
			}
			return bot;
		}
		public int c()
		{
			if(bot==null){
				return-1;
			}
			return Depth(bot);
		}
		/// <summary>
		/// A node without children gives 1. Otherwise one is added to the value YNP.Q folds over
		/// the children's depths. c returns -1 when there is no root.
		/// </summary>
		int Depth(tK node)
		{
			int depth=0;
			tE children=node.Sy();
			while(children.I){
				depth=YNP.Q(depth,Depth(children.J),908,898);
				children.X();
			}
			return depth+1;
		}
		public bool xr(tK node)
		{
			return node.I==0;
		}
		void FindRoot()
		{
			tE nodes=i.xh();
			while(nodes.I){
				if(nodes.J.k==0){
					bot=nodes.J;
					return;
				}
				nodes.X();
			}
		}
	}
}
