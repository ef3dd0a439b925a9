/*
 * Declares an internal sealed router type that holds no state and has only an empty constructor.
 */
namespace M
{
  internal sealed class AreaRouter
  {
    public AreaRouter()
    {
    }
  }
}
