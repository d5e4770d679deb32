/* Stands in for advapi32.dll (Windows): DuplicateToken, for the tokens of wtsapi32.c (a user's uid, as Mono's
   WindowsIdentity takes them): the duplicate of a token is a token of the same user, whatever the level.
   ImpersonateLoggedOnUser and RevertToSelf (see below).
   InitiateSystemShutdown. A shutdown or restart request is recorded, never
   carried out: one line (time, machine, "restart"/"shutdown", timeout, force, message) is appended to the file that the
   environment variable ADVAPI32_SHUTDOWN_LOG names, else to shutdown.log beside this library. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "statefile.h"

/* Mono passes the strings of CharSet.Auto as UTF-8 and each bool as a 4-byte int. */
int InitiateSystemShutdown(const char *machine, const char *message, unsigned int timeout, int force_apps_closed, int reboot)
{
    char stamp[32];
    time_t now = time(NULL);
    FILE *file;

    file = fopen(state_file("ADVAPI32_SHUTDOWN_LOG", "shutdown.log"), "a");
    if (!file)
        return 0;
    strftime(stamp, sizeof stamp, "%Y-%m-%dT%H:%M:%SZ", gmtime(&now));
    fprintf(file, "%s InitiateSystemShutdown machine=\"%s\" %s timeout=%u force=%d message=\"%s\"\n", stamp,
            machine && *machine ? machine : "(local)", reboot ? "restart" : "shutdown", timeout, force_apps_closed,
            message ? message : "");
    fclose(file);
    return 1;
}

int DuplicateToken(void *token, int level, void **duplicate)
{
    (void)level;
    *duplicate = token;
    return 1;
}

/* OpenProcessToken: the token of a process of kernel32.c's OpenProcess (its id with the tag bit 40) is its owner's
   uid (the owner of /proc/<pid>) with that tag bit; Mono's WindowsIdentity takes the low 32 bits as the uid. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/stat.h>

#define HANDLE_TAG ((uintptr_t)1 << 40)

int OpenProcessToken(void *process, unsigned int access, void **token)
{
    char path[32];
    struct stat info;

    (void)access;
    snprintf(path, sizeof path, "/proc/%u", (unsigned int)((uintptr_t)process & ~HANDLE_TAG));
    if (((uintptr_t)process & HANDLE_TAG) == 0 || stat(path, &info) != 0)
    {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return 0;
    }
    *token = (void *)(HANDLE_TAG | info.st_uid);
    return 1;
}

/* ImpersonateLoggedOnUser: the calling thread acts as the token's user (its low 32 bits, the uid, as Mono's WindowsIdentity
   takes them); RevertToSelf: it acts as the process's user again. As on Windows, no other thread changes: Linux keeps a
   user per thread, which the system call sets (glibc's setresuid, which Mono's WindowsIdentity.Impersonate calls, sets
   every thread's). */
#include <sys/syscall.h>
#include <unistd.h>

int ImpersonateLoggedOnUser(void *token)
{
    if (syscall(SYS_setresuid, -1, (unsigned int)(uintptr_t)token, -1) != 0)
    {
        errno = 5; /* ERROR_ACCESS_DENIED */
        return 0;
    }
    return 1;
}

int RevertToSelf(void)
{
    return ImpersonateLoggedOnUser((void *)(uintptr_t)getuid());
}
