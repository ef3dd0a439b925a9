/*
 * Declares RCR, a PLR that holds another PLR in its settable property IT.
 */
namespace A
{
 public interface RCR : PLR { PLR IT { get; set; } }
}
