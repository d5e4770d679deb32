/* Stands in for advapi32.dll (Windows): DuplicateToken, for the tokens of wtsapi32.c (a user's uid, as Mono's
   WindowsIdentity takes them): the duplicate of a token is a token of the same user, whatever the level. */
int DuplicateToken(void *token, int level, void **duplicate)
{
    (void)level;
    *duplicate = token;
    return 1;
}

/* OpenProcessToken: the token of a process of kernel32.c's OpenProcess (its id with a tag bit) is its owner's uid,
   the owner of /proc/<pid>. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/stat.h>

int OpenProcessToken(void *process, unsigned int access, void **token)
{
    char path[32];
    struct stat info;

    (void)access;
    snprintf(path, sizeof path, "/proc/%u", (unsigned int)((uintptr_t)process & ~0x40000000u));
    if (stat(path, &info) != 0)
    {
        errno = 6; /* ERROR_INVALID_HANDLE */
        return 0;
    }
    *token = (void *)(uintptr_t)info.st_uid;
    return 1;
}
