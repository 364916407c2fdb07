/*
 * Interface exposing a read/write layer transparency flag and a read-only InkLayer.
 */
namespace VellaNia
{
    public interface IOverlayAccessor
    {
        bool LayerTransparency
        {
            get;
            set;
        }

        InkLayer InkLayer
        {
            get;
        }
    }
}
