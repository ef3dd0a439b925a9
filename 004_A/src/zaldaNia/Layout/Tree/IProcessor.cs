/*
 * Declares a processor with PreProcess, which receives three data maps, and PostProcess.
 */
using zaldaNia.Algorithms;

namespace zaldaNia.Layout.Tree
{
  public interface IProcessor
  {
    void PreProcess(IDataMap nodePlacerDataProvider, IDataMap portAssignmentDataProvider, IDataMap childComparatorProvider);

    void PostProcess();
  }
}
