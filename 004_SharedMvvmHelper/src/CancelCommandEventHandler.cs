/*
 * Delegate type for handlers that receive cancellable command event arguments.
 */
namespace Shared.MvvmHelper
{
    public delegate void CancelCommandEventHandler(object sender, CancelCommandEventArgs args);
}
