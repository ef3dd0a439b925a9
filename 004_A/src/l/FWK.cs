/*
 * Holds a list of edges together with an int constant and a nullable limit that starts at 10.
 * ToString prints the edges separated by spaces, then "=constant[limit]".
 */
namespace l{
	internal sealed partial class FWK{
		public FWK(){
			maxConstant=new int?(10);
			E=new uW();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int? b(){
		    return maxConstant;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int? value){
		    this.maxConstant = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a(){
		    return constant;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value){
		    constant = value;
		}

		public void a(Fz c){
			E.Add(c);
		}

		public uF Q(){
			return E.Q();
		}

		/// <summary>
		/// Edge count minus two: five edges give 3, and an empty list gives -2.
		/// </summary>
		public int s(){
			return E.l-2;
		}

		public override string ToString(){
			string str=string.Empty;
			uF y=Q();
			while(y.l){
				str=MY.c<object,object,object>(str,y.W," ",839,'\u033a');
				y.D();
			}
			
			object obj=str;
			str=Fcu.t(new object[]{obj,"=",constant,"[",maxConstant,"]"},'\u02fc',690);

			return str;
		}
		
		private int constant;
		private int? maxConstant;
	}
}
