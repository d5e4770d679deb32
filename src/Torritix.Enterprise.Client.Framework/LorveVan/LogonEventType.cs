/*
 * Kinds of user session events, from logon through unlock.
 */
namespace LorveVan
{
  public enum LogonEventType
  {
    Logon,
    Logoff,
    SessionDisconnect,
    SessionReconnect,
    PostShell,
    SessionUnlock,
  }
}
