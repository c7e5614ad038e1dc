/*
 * Three values with implicit numbers: None 0, Positive 1, Negative 2.
 */
namespace Caching
{
  internal enum Mode
  {
    None,
    Positive,
    Negative
  }
}
