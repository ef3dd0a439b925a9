namespace l{
	internal sealed class FJg: FJW {

		public FJg():this(null,null,null) {
		}
		
		public FJg(FJg parentTreeNode,Ft parentCommonState,uA node): base (parentTreeNode,parentCommonState) {
			I=node;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public uA a() {
			return I;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(uA value) {
			I=value;
		}

		/// <summary>
		/// The depth comes from the base tree node.
		/// </summary>
		public override string ToString(){
			object[] pG={"\n\nNode: ",I,"\nDepth: ",l};
			return Fcu.t(pG,'\u02d6',664);
		}
		
		protected uA I;
	}
}
