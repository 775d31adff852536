/*
 * Empty message; only its type carries meaning to subscribers.
 */
namespace Rentalor.UI.ViewModels.Messages
{
	class DoneEditingDeviceMessage
	{

	}
}
