/*
 * Contract with a single method that maps an integer metric index to an integer value.
 */
namespace PelviLio
{
    public interface ISystemMetric
    {
        int GetWindowsSystemMetrics(int iMetric);
    }
}
