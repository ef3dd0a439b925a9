/*
 * kR stores a decomposition and two targets and runs w at once. For each entry of the
 * decomposition, w takes the list from q and applies z repeatedly. Each merge z makes also links
 * two endpoints in primary or secondary through YRE.o.
 */
namespace r{
	sealed class YLL:YLY{
		YKd decomposition;
		YsU primary;
		YsU secondary;
		public void kR(YKd source,YsU first,YsU second)
		{
			decomposition=source;
			primary=first;
			secondary=second;
			w();
		}
		public void w()
		{
			YKx cursor=decomposition.jY();
			while(cursor.I){
				Reduce(q(cursor.hd()));
				cursor.X();
			}
		}
		/// <summary>
		/// Each failed z appends points.C() and advances index. A success restarts the count at the
		/// list's new size, so the loop ends after one full pass of failures. For example, six
		/// items reduced to four reset count to 4.
		/// </summary>
		void Reduce(YR points)
		{
			int count=points.y;
			int index=0;
			while(index<count){
				if(!z(points)){
					points.Add(points.C());
					index++;
				}else{
					index=0;
					count=points.y;
				}
			}
		}
		/// <summary>
		/// Matches only when the fourth item's e() is 1 and the second and third are 0. The first
		/// item is not checked. The four items are replaced by a merged YRN plus the first item.
		/// </summary>
		public bool z(YR points)
		{
			if(points.y<4){
				return false;
			}
			Ys cell=points.t;
			YRN first=(YRN)cell.Y;
			cell=cell.W();
			YRN second=(YRN)cell.Y;
			cell=cell.W();
			YRN third=(YRN)cell.Y;
			cell=cell.W();
			YRN fourth=(YRN)cell.Y;
			if(fourth.e()!=1){
				return false;
			}
			if(third.e()!=0){
				return false;
			}
			if(second.e()!=0){
				return false;
			}
			points.l();points.l();points.l();points.l();
			YRN merged=new YRN(fourth.g(),second.b(),0,second.d(),2);
			points.Add(merged);
			points.Add(first);
			YRE start=fourth.g();
			YRE end=first.b();
			if(fourth.d().vT(YKq.P)){
				YRE.o(primary,start,end,1);
				return true;
			}
			if(fourth.d().vT(YKq.k)){
				YRE.o(primary,end,start,1);
				return true;
			}
			if(fourth.d().vT(YKq.I)){
				YRE.o(secondary,end,start,1);
				return true;
			}
			if(fourth.d().vT(YKq.V)){
				YRE.o(secondary,start,end,1);
				return true;
			}
			// The list was already changed, so this still returns true.
			tR.s("Consistency Error in rect decomp.");
			return true;
		}
	}
}
