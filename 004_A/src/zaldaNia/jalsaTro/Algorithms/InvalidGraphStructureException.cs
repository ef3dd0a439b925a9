/*
 * An ArgumentException subtype, marked serializable, built from a message alone.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms {
	[Serializable]
	public class InvalidGraphStructureException : System.ArgumentException {
		public InvalidGraphStructureException(string message) : base(message) {
  		}
	}
}
