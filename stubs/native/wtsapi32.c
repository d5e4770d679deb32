/* Stands in for wtsapi32.dll (Windows): WTSQueryUserToken, the token of the user logged on in a session. Session N is
   the virtual console ttyN (see WTSGetActiveConsoleSessionId in kernel32.c); its user is the one logged on at ttyN
   (utmp) or, on a machine where nobody logs on at a console, the user that the environment variable WTS_CONSOLE_USER
   names. The token is that user's uid, which is what Mono's WindowsIdentity.Impersonate takes as a token. Without a
   user: FALSE, last error ERROR_NO_TOKEN. */
#include <errno.h>
#include <pwd.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <utmpx.h>

#define ERROR_NO_TOKEN 1008

int WTSQueryUserToken(unsigned int session, void **token)
{
    char line[32], user[sizeof(((struct utmpx *)0)->ut_user) + 1] = "";
    const char *named = getenv("WTS_CONSOLE_USER");
    struct utmpx *entry;
    struct passwd *account;

    snprintf(line, sizeof line, "tty%u", session);
    setutxent();
    while ((entry = getutxent()) != NULL)
        if (entry->ut_type == USER_PROCESS && strncmp(entry->ut_line, line, sizeof entry->ut_line) == 0)
            snprintf(user, sizeof user, "%.*s", (int)sizeof entry->ut_user, entry->ut_user);
    endutxent();
    if (!user[0] && named)
        snprintf(user, sizeof user, "%s", named);
    if (!user[0] || (account = getpwnam(user)) == NULL)
    {
        errno = ERROR_NO_TOKEN;
        return 0;
    }
    *token = (void *)(long)account->pw_uid;
    return 1;
}
