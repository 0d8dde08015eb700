namespace Assets.SimpleAndroidNotifications {
  /// <summary>
  /// Standart notification icons
  /// </summary>
  public enum NotificationIcon {
    /// <summary>
    /// Bell is 0, the default for an unset icon field.
    /// </summary>
    Bell,
    Clock,
    Event,
    Heart,
    Message,
    Star,
  }
}
