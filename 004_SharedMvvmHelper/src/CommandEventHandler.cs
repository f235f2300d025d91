/*
 * Delegate type for handlers that receive a command's event arguments and its parameter.
 */
namespace Shared.MvvmHelper
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs args);
}
