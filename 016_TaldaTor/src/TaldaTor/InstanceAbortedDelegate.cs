/*
 * Callback signature taking one long instance ID and returning nothing.
 */
namespace TaldaTor {
    public delegate void InstanceAbortedDelegate(long instanceID);
}
