namespace Caching
{
  internal enum Mode
  {
    Idle,
    Running,
    Stopped
  }
}
