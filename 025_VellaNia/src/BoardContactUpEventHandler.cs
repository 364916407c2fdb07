/*
 * Callback signature with no arguments and no return value, for board contact-up notifications.
 */
namespace VellaNia
{
    public delegate void BoardContactUpEventHandler();
}
