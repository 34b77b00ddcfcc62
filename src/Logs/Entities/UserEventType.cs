/*
 * The kind of a usage record; its name is what the session file holds.
 */
namespace com.albedex.fendaria.Logs.Entities;

public enum UserEventType
{
    pageView,
    close_view,
    user_action
}
