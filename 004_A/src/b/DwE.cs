/*
 * Runs one round over a cached array of the layout graph's nodes. A node whose h9() is not 1 is
 * charged by each DMR in q, then moved through bvf.JD, and Reorder then swaps its array entry. Any
 * other node only gets E() and a new value from h.vN. The array is rebuilt by CollectNodes on the
 * first call after sJ, and whenever de() returns a stamp other than the one stored with the array.
 */
namespace B{
	internal sealed class DwE : DDH {
		
		internal DwE() : this(false){
		}
		
		internal DwE(bool disruptive){
			this.moveResult = new DMK();
			this.chargeResult = new DMK();
			this.disruptive = disruptive;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double b(){
			return this.distanceFactor;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double p0){
			this.distanceFactor = p0;
		}
		
		/// <summary>
		/// a() and a(bool) read and write disruptive, which decides which branch Reorder takes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool a(){
			return this.disruptive;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool value){
			this.disruptive = value;
		}

		private int offset;
		private DMG moveResult;
		private DMG chargeResult;
		private int cachedStamp;
		private bool disruptive;
		/// <summary>
		/// Used only in disruptive mode: with dp() = 40, a charge above 40 * (2 - 0.25) = 70
		/// triggers the jump by offset + 1 places.
		/// </summary>
		private double distanceFactor = 0.25d;
		/// <summary> Resets this algorithm</summary>
		public override void sJ(){
			// A null array alone makes the next uC call run CollectNodes, which then overwrites
			// cachedStamp.
			this.nodes = null;
			this.cachedStamp = -1;
		}

		public override void uC(DMM core){
			DMD gr = core.E();
			
			if(this.nodes == null || this.cachedStamp != gr.de()){
				this.nodes = this.CollectNodes(gr);
			}
			
			for(int i = 0; i < this.nodes.Length; i++){
				DMD.VGG point = gr.IJ(this.nodes[i]);
				if(point.h9() != 1d){
					this.Charge(point, core);
					// Reorder swaps entries while this loop is running. A node moved to a later
					// index is visited again in this pass, and one moved to an index already
					// passed is not.
					this.Reorder(i, point, core);
				}else{
					point.E();
					point.e(this.h.vN(point, core));
				}
			}
		}
		
		private void Reorder(int startIdx, DMV chargedPoint, DMM core)
		{
			double prefEdgeLen = core.d().dp();
			double charge = chargedPoint.h6();
			// In non-disruptive mode, the only swap is with the index core.j().yy returns for
			// startIdx + 1.
			if (!this.disruptive)
			{
				this.Swap(startIdx, core.j().yy(startIdx + 1));
				return;
			}
			if (charge > prefEdgeLen * (2.0 - this.distanceFactor))
			{
				// The target wraps around the end of the array, so near the end it can point to an
				// index this pass has already visited.
				this.Swap(startIdx, (startIdx + this.offset + 1) % this.nodes.Length);
			}
			// With two or fewer nodes, the second swap is skipped.
			if (this.nodes.Length <= 2)
			{
				return;
			}
			// The second swap happens only when core.j().X(0, 2) returns 1, and both indices are
			// reduced modulo the array length.
			if (core.j().X(0, 2) == 1)
			{
				this.Swap(core.j().X(startIdx + 1, startIdx + this.offset) % this.nodes.Length, core.j().X(startIdx + 1, startIdx + this.offset) % this.nodes.Length);
			}
		}

		/// <summary>
		/// Resets the point with E(), then lets every DMR in q produce a value through JJ and feeds
		/// it to point.d. The empty BeforeCharge and AfterCharge hooks run around each JJ call.
		/// Finally the point gets the value from h.vN, and bvf.JD writes into moveResult.
		/// </summary>
		protected void Charge(DMD.VGG point, DMM core)
		{
			point.E();
			for (int i = 0; i < this.q.C; i++)
			{
				DMR charger = (DMR)this.q.k(i);
				// chargeResult is shared by all goals and all calls, so it is cleared with vD
				// before every JJ.
				this.chargeResult.vD();
				this.BeforeCharge(point);
				point.d(charger.JJ(point, core, this.chargeResult));
				this.AfterCharge(charger);
			}
			point.e(this.h.vN(point, core));
			this.moveResult.vD();
			bvf.JD(point, core, this.moveResult);
		}

		
		// cached global node array
		private wG[] nodes;
		
		private wG[] CollectNodes(DMD layoutGraph)
		{
			this.cachedStamp = layoutGraph.de();
			this.offset = layoutGraph.@do().e / 3 + 1;
			return layoutGraph.@do().Ou();
		}
		
		protected void BeforeCharge(DMD.VGG point)
		{
		}

		protected void AfterCharge(DMR charger)
		{
		}

		private void Swap(int startIdx, int endIdx)
		{
			// Equal indices leave the array unchanged.
			if (startIdx != endIdx)
			{
				wG objR = this.nodes[endIdx];
				this.nodes[endIdx] = this.nodes[startIdx];
				this.nodes[startIdx] = objR;
			}
		}

	}
}
