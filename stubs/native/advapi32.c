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

/* ChangeServiceConfigW: the start type of the service of the handle (its element's index + 1 in the database of the
   Service Control Manager's stand-in, stubs/ServiceControlManager: the file SCM_DATABASE names, else
   ServiceControlManager.xml beside this library) becomes that element's attribute StartType; SERVICE_NO_CHANGE leaves
   it. The other settings are not kept by the stand-in. */
static const char *const start_types[] = { "Boot", "System", "Automatic", "Manual", "Disabled" };

int ChangeServiceConfigW(void *service, unsigned int type, unsigned int start, unsigned int error_control,
                         const void *binary_path, const void *load_order_group, unsigned int *tag_id,
                         const void *dependencies, const void *start_name, const void *password, const void *display_name)
{
    const char *path = state_file("SCM_DATABASE", "ServiceControlManager.xml");
    uintptr_t index = (uintptr_t)service;
    char *text, *element = NULL, *end, *old;
    long size;
    FILE *file;

    if (start == 0xFFFFFFFF)
        return 1;
    if (start > 4 || !(file = fopen(path, "rb")))
    {
        errno = 87; /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    fseek(file, 0, SEEK_END);
    size = ftell(file);
    rewind(file);
    text = calloc(size + 1, 1);
    size = (long)fread(text, 1, size, file);
    fclose(file);
    for (end = text; index > 0 && (element = strstr(end, "<Service ")); index--)
        end = element + 1;
    if (!service || index > 0 || !element)
    {
        free(text);
        errno = 6; /* ERROR_INVALID_HANDLE */
        return 0;
    }
    end = strchr(element, '>');
    while (end[-1] == '/' || end[-1] == ' ')
        end--;
    old = strstr(element, " StartType=\"");
    file = fopen(path, "wb");
    if (old && old < end)
    {
        fwrite(text, 1, old - text, file);
        old = strchr(old + 12, '"') + 1;
    }
    else
    {
        fwrite(text, 1, end - text, file);
        old = end;
    }
    fprintf(file, " StartType=\"%s\"", start_types[start]);
    fwrite(old, 1, text + size - old, file);
    fclose(file);
    free(text);
    return 1;
}
