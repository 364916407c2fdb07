/*
 * Exposes internal members to a test assembly and declares a parameterless delegate type.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VelleVio.Tests")]
namespace BelnoRex
{
  public delegate void SBAwareInkLayerLoadedHandler();
}
