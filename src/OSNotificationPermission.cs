/// <summary>
/// The values are explicit, so reordering the members keeps their numbers stable.
/// </summary>
public enum OSNotificationPermission {
  NotDetermined = 0, // iOS Only
  Denied = 1,
  Authorized = 2
}
