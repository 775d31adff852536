/*
 * Empty message; the dashboard shell handles it by opening device setup.
 */
namespace Rentalor.UI.ViewModels.Messages
{
	class ChangeShellViewMessage
	{
	}
}
