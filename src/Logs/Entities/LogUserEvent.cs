/*
 * One usage record: view, object, event type and local timestamp.
 */
namespace com.albedex.fendaria.Logs.Entities;

public class LogUserEvent
{
    public string IDObject { get; set; }
    public string IDView { get; set; }
    public UserEventType EventType { get; set; }
    public DateTime EventDateTime { get; set; }
}
