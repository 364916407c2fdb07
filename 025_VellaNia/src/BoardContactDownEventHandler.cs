/*
 * Callback signature with no arguments and no return value, for board contact-down notifications.
 */
namespace VellaNia
{
    public delegate void BoardContactDownEventHandler();
}
