/*
 * Pairs two segments with one alignment as a single candidate separation; createSeparation passes
 * them, first then second, to that alignment's setLeader, and ToString prints them as "first ->
 * second".
 */
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	class DDC {
		private ADC m_m0;
		private ADC m_m1;
		
		private AlignmentAssignment m_assignment;
	
		public DDC(ADC m0, ADC m1, AlignmentAssignment assignment) {
			m_m0 = m0;
			m_m1 = m1;
			m_assignment = assignment;
		}

		public virtual void createSeparation() {
			m_assignment.setLeader(m_m0, m_m1);
		}

		virtual public bool IsA {
			get {
				return m_m0.isA();
			}
		}
		
		virtual public ADC M0 {
			get {
				return m_m0;
			}
		}
		
		virtual public ADC M1 {
			get {
				return m_m1;
			}
		}

		public override string ToString() {
			return m_m0+" -> "+m_m1;
		}

	}
}
