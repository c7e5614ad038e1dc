namespace Caching
{
  internal enum Level
  {
    Level1 = 1,
    Level2,
    Level3,
    Level4
  };
}
