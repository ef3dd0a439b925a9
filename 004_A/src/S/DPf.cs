/*
 * Orders two edges by comparing integer weights built from marks on their end nodes and from the
 * two lists that RL.c returns for each edge.
 */
using zaldaNia.jalsaTro.Algorithms;
using Kw;
using S;

namespace S{
	internal sealed class DPf:System.Collections.IComparer {
	    private KX algorithm;
	    private Ru marks;

	    public DPf(KX a, Ru b) {
		algorithm = a;
		marks = b;
	    }

	    public int Compare(object a, object b){
			return Dv.L(EdgeWeight((Dz)a),EdgeWeight((Dz)b));
	    }

	    private int EdgeWeight(Dz edge){
		int weight = 0;
		
		// Only one mark bonus applies: a marked c end gives -128 and the J end is then not
		// checked.
		if (marks.NW(edge.c))
		    weight += -128;
		else if (marks.NW(edge.J))
		    weight += -64;
		
		weight += ListWeight(RL.c(algorithm,edge,true));
		weight += ListWeight(RL.c(algorithm,edge,false));
		return weight;
	    }

	    private int ListWeight(KL list){
		
		int weight = 0;
		// A null or empty list adds nothing.
		if (list != null && !list.E) {
		    ez items = list.O();
		    
		    while (items.L){
			Re item = (Re) items.e();
			
			int itemWeight=0;
		    	
			// Example: h set with flags P and L gives -16 + 1 + 1 = -14.
			if (item.h)
			    itemWeight=-16;
			else
			    itemWeight = -4;
				
			if (item.c(RK.P))
			    itemWeight -= -1;
				
			if (item.c(RK.L))
			    itemWeight -= -1;
				
			if (item.c(RK.m))
			    itemWeight -= -1;
				
			if (item.c(RK.X))
			    itemWeight -= -1;
				
			weight = Tv.Nqr.s(itemWeight,weight,'ϗ',945);
		    }
		}
		
		return weight;
	    }

	}
}
