using System;

namespace LorveVan
{
  /// <summary>
  /// A logon event of the console session (LogonUser.EventOccurred).
  /// </summary>
  public class LogonEventArgs : EventArgs
  {
    public LogonEventArgs(LogonEventType type)
    {
      Type = type;
    }

    public LogonEventType Type { get; }
  }
}
