/*
 * Creates a new IProcess for each driver tool run.
 */
namespace Rentalor.Devices.DriverManagement
{
    public interface IProcessFactory
    {
        IProcess Create();
    }
}
