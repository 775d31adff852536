/*
 * Message whose payload is the Mouse set through Device.
 */
using Rentalor.UI.Devices.Mice;
namespace Rentalor.UI.ViewModels.Messages
{
	class EditDeviceMessage
	{
		public Mouse Device { get; set; }
	}
}
