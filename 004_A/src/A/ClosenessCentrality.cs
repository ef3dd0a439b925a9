namespace A
{
	
	/// <summary>
	/// Closeness of a node is 1 divided by the sum of its distances to all nodes.
	/// </summary>
	internal class ClosenessCentrality{
		/**
		 * This methods calculates the closeness centrality from weighted distances and passes it in a NodeMap.
		 * @param g The graph whose nodes centrality value will be calculated.
		 * @param dm A NodeMap instance which will contain the calculated values as mapped values.
		 * @param weights an EdgeMap containing weight information for each edge.
		 */
		internal static void Calculate(zaldaNia.jalsaTro.Algorithms.Graph g,ZE dm,FD weights,bool consider){
			// Edge weights are copied into an array in edge iteration order, the order CA.H is
			// given them in.
			double[] tmp=new double[g.QQ];
			int i=0;
			KD nc=g.BQ();
			while(true){
				if(!nc.L)break;
				tmp[i]=weights.M(nc.IT);
				i++;
				nc.J();
			}
			int max = g.SQ;
			double[][] res = (double[][])HUZ.S(typeof(double),max,max);
			CA.H(g,consider,tmp,res);
			JD no=g.CQ();
			int ii =0;
			while(ii != max){
				double D=0;
				for(int j=0;j != max;j++){
					D += res[ii][j];
				}
				// A node with a zero distance sum gets an infinite value.
				dm.L(no.WT,1.0/D);
				no.J();
				ii=ii+1;
			}
		}
		
		/**
		 * This methods calculates the closeness centrality and passes it in a NodeMap.
		 * @param g The graph whose nodes centrality value will be calculated.
		 * @param dm A NodeMap instance which will contain the calculated centrality values as 
		 * mapped values.
		 */
		internal static void Calculate(zaldaNia.jalsaTro.Algorithms.Graph g,ZE dm,bool consider){
			double[] tmp=new double[g.SQ];
			
			JD ac =g.CQ();
			while(true){
				if(!ac.L)break;
				VE q=ac.WT;
				double zt=0;
				CA.S(g,q,consider,tmp);
				for(int i=0;i<g.SQ;i++){
					zt+=tmp[i];
				}
				dm.L(q,1.0/zt);
				ac.J();
			}
		}
	}
}
