/*
 * Wraps a two-dimensional int array created through SUZ.create; entries are written by row and
 * column index and read either by index or by the IDs of two segments.
 */
using zaldaNia.jalsaTro.Algorithms;

using A;

namespace A{
	class ODC {
		private int[][] matrix;
		public ODC(int dimension) {
			matrix = (int[][]) SUZ.create(typeof(int), dimension, dimension);
		}
		
		public ODC(int dim0, int dim1) {
			matrix = (int[][]) SUZ.create(typeof(int), dim0, dim1);
		}
		
		virtual public void setEntry(int i, int j, int value) {
			matrix[i][j] = value;
		}

		virtual public int getEntry(int i, int j) {
			return matrix[i][j];
		}

		virtual public int getEntry(ADC node0, ADC node1) {
			return getEntry(node0.getID(), node1.getID());
		}
	}	
}
