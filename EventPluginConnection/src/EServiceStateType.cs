namespace EventPluginConnection {
  /// <summary>
  /// Service states as ConfApp reads them: 0 is normal, 1 is reported as a service message.
  /// </summary>
  public enum EServiceStateType {
    uiServiceStarted = 0,
    uiServiceStopped = 1
  }
}
