using UnityEngine;
namespace Assets.SimpleAndroidNotifications {
  /// <summary>
  /// Sound, Vibrate and Light start as true, so a caller must set each to false to turn it off.
  /// </summary>
  public class NotificationParams {
    public int Id;
    public System.TimeSpan Delay;
    public string Title;
    public string Message;
    public string Ticker;
    /// <summary>
    /// Left unset, this is Bell, the enum's zero value.
    /// </summary>
    public NotificationIcon SmallIcon;
    /// <summary>
    /// Constructor.
    /// </summary>
    public NotificationParams() {}
    /// Color for small icon.
    public Color SmallIconColor;
    /// <summary>
    /// Large icon path, eg "icon.png" or "images/icon.png".
    /// </summary>
    public string LargeIcon;
    /// <summary>
    /// Notification with sound (true by default).
    /// </summary>
    public bool Sound = true;
    /// <summary>
    /// Notification with vibration (true by default).
    /// </summary>
    public bool Vibrate = true;
    /// <summary>
    /// Notification with light (true by default).
    /// </summary>
    public bool Light = true;
  }
}
