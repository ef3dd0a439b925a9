using zaldaNia.jalsaTro.Algorithms;

namespace H
{
    internal sealed partial class CCC : CMz
    {
        public CCC() {
            G = new YP();
		}


		public void M() {
			G.Clear();
		}



		public void eh( YC tri)
		{
			G.Add( tri);
		}


		public void a( YC tri)
		{
			G.Remove( tri);
		}


        /// <summary>
        /// Hides the collected elements and the tree nodes in the graph.
        /// </summary>
        public void a(Graph graph)
		{
			YU cursor = this.G.f();
			while(cursor.g)
			{
				graph.PP(cursor.v);
				cursor.e();
			}

			Co children = this.W.eq();
			while(children.g)
			{
				CMq child = (CMq)children.T;
				graph.PP(child.a());
				children.e();
			}
		}



		/// <summary>
		/// Restores the tree nodes and the collected elements in the graph.
		/// </summary>
		public void eh(Graph graph)
		{
			Co children = this.W.eq();
			while(children.g)
			{
				CMq child = (CMq)children.T;
				graph.Pt(child.a());
				children.e();
			}

			YU cursor = this.G.f();
			while(cursor.g)
			{
				graph.Pt(cursor.v);
				cursor.e();
			}
		}



        public override string ToString()
		{
            return CKf.Q<object>(this.G, 940, 'ϲ');
        }
    }
}
