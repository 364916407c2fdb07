/*
 * Declares two parameterless or point-ID callback delegate types in the BelnoRex namespace.
 */
namespace BelnoRex
{
  public delegate void NonToolBarClickHandler();
  public delegate void NoteWindowLoadedHandler(int pointID);
}
