/*
 * Wraps a device instance id string and returns it unchanged from ToString, null included.
 */
namespace Rentalor.Devices
{
    public class DeviceInstanceId
    {
        private string id;

        public DeviceInstanceId(string deviceInstanceId)
        {
            id = deviceInstanceId;
        }

        public override string ToString()
        {
            return id;
        }
    }
}
