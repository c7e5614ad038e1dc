/*
 * Four values, numbered 1 to 4 from Top through Left.
 */
namespace Caching
{
  internal enum Level
  {
    Top = 1,
    Right,
    Bottom,
    Left
  };
}
