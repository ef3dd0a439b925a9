/*
 * Thirteen read-only properties plus the read-write bool HN; their types include USN, VI, NJ, ESN,
 * two VMN, two OIN, three object and two bool.
 */
using ComponentModel = System.ComponentModel;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
  public interface UKN
  {
    // properties
    A.USN WN
    { get; }

    VI R
    { get; }

    NJ L
    { get; }

    A.VMN P
    { get; }

    A.OIN J
    { get; }

    A.VMN Q
    { get; }

    A.OIN V
    { get; }

    object I
    { get; }

    object D
    { get; }

    object T
    { get; }

    bool NN
    { get; }

    bool SN
    { get; }

    A.ESN M
    { get; }

    bool HN
    { get; set; }
  }
}
