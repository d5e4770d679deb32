/* Stands in for kernel32.dll (Windows): GetSystemPowerStatus, answered from this machine's power supplies
   (/sys/class/power_supply, or the folder that the environment variable KERNEL32_POWER_SUPPLY names): a mains supply tells whether AC is online; without one, a battery that is discharging
   means off line; a machine with neither runs on mains and has no system battery.
   WTSGetActiveConsoleSessionId: the session of the physical console, the number of the active virtual console
   (/sys/class/tty/tty0/active, "ttyN"), or 0xFFFFFFFF when no session is attached to it.
   GetTickCount64: the milliseconds since this machine started (CLOCK_BOOTTIME).
   IsDebuggerPresent: whether a tracer (debugger) is attached to this process (TracerPid of /proc/self/status).
   CloseHandle: a handle is a file descriptor of this process; closing one that is not open fails.
   GetSystemFirmwareTable: the raw SMBIOS table ('RSMB') of this machine, read from the file that the environment variable
   KERNEL32_SMBIOS names, else SMBIOS.txt beside this library: hex bytes ('#' starts a comment), the 4 header bytes of
   Windows' RawSMBIOSData (calling method, major and minor version, DMI revision), then the structure table. */
#define _GNU_SOURCE
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <stdint.h>
#include <unistd.h>
#include "statefile.h"

typedef struct
{
    unsigned char ACLineStatus;
    unsigned char BatteryFlag;
    unsigned char BatteryLifePercent;
    unsigned char SystemStatusFlag;
    unsigned int BatteryLifeTime;
    unsigned int BatteryFullLifeTime;
} SYSTEM_POWER_STATUS;

static const char *supplies(void)
{
    const char *folder = getenv("KERNEL32_POWER_SUPPLY");
    return folder ? folder : "/sys/class/power_supply";
}

static int read_text(const char *supply, const char *name, char *text, size_t size)
{
    char path[512];
    snprintf(path, sizeof path, "%s/%s/%s", supplies(), supply, name);
    FILE *file = fopen(path, "r");
    if (!file)
        return 0;
    int ok = fgets(text, (int)size, file) != NULL;
    fclose(file);
    text[strcspn(text, "\n")] = 0;
    return ok;
}

int GetSystemPowerStatus(SYSTEM_POWER_STATUS *status)
{
    int mains = -1, discharging = 0, battery = 0, percent = -1;
    char type[64], value[64];
    DIR *dir = opendir(supplies());
    struct dirent *entry;

    while (dir && (entry = readdir(dir)) != NULL)
    {
        if (entry->d_name[0] == '.' || !read_text(entry->d_name, "type", type, sizeof type))
            continue;
        if (strcmp(type, "Mains") == 0 && read_text(entry->d_name, "online", value, sizeof value))
            mains = mains == 1 ? 1 : value[0] == '1';
        else if (strcmp(type, "Battery") == 0)
        {
            battery = 1;
            if (read_text(entry->d_name, "status", value, sizeof value) && strcmp(value, "Discharging") == 0)
                discharging = 1;
            if (read_text(entry->d_name, "capacity", value, sizeof value))
                sscanf(value, "%d", &percent);
        }
    }
    if (dir)
        closedir(dir);

    status->ACLineStatus = mains >= 0 ? (unsigned char)mains : !discharging;
    status->BatteryFlag = !battery ? 128 : percent > 66 ? 1 : percent >= 33 ? 0 : percent > 5 ? 2 : 4;
    status->BatteryLifePercent = battery && percent >= 0 ? (unsigned char)percent : 255;
    status->SystemStatusFlag = 0;
    status->BatteryLifeTime = 0xFFFFFFFF;
    status->BatteryFullLifeTime = 0xFFFFFFFF;
    return 1;
}

unsigned int WTSGetActiveConsoleSessionId(void)
{
    char text[32];
    unsigned int session;
    FILE *file = fopen("/sys/class/tty/tty0/active", "r");
    int found = file && fgets(text, sizeof text, file) && sscanf(text, "tty%u", &session) == 1;

    if (file)
        fclose(file);
    return found ? session : 0xFFFFFFFF;
}

unsigned long long GetTickCount64(void)
{
    struct timespec now;
    clock_gettime(CLOCK_BOOTTIME, &now);
    return (unsigned long long)now.tv_sec * 1000 + (unsigned long long)now.tv_nsec / 1000000;
}

int IsDebuggerPresent(void)
{
    char line[256];
    int tracer = 0;
    FILE *file = fopen("/proc/self/status", "r");

    while (file && fgets(line, sizeof line, file))
        if (sscanf(line, "TracerPid: %d", &tracer) == 1)
            break;
    if (file)
        fclose(file);
    return tracer != 0;
}

/* OpenProcess: a handle to a process of this machine (/proc/<pid>) is its id with HANDLE_TAG (bit 40, above any file
   descriptor); advapi32.c's tokens carry it too. CloseHandle has nothing to release for these; any other handle is a file
   descriptor. */
#include <errno.h>
#include <stdint.h>
#include <sys/stat.h>

#define HANDLE_TAG ((uintptr_t)1 << 40)

void *OpenProcess(unsigned int access, int inherit, unsigned int pid)
{
    char path[32];
    struct stat info;

    (void)access;
    (void)inherit;
    snprintf(path, sizeof path, "/proc/%u", pid);
    if (stat(path, &info) != 0)
    {
        errno = 87; /* ERROR_INVALID_PARAMETER, as for a process id that does not exist */
        return NULL;
    }
    return (void *)(HANDLE_TAG | pid);
}

int CloseHandle(intptr_t handle)
{
    if ((uintptr_t)handle & HANDLE_TAG)
        return 1;
    return handle >= 0 && handle <= INT32_MAX && close((int)handle) == 0;
}

unsigned int GetSystemFirmwareTable(unsigned int provider, unsigned int id, unsigned char *buffer, unsigned int size)
{
    char line[512];
    unsigned char data[65536];
    unsigned int length = 0, byte;
    FILE *file;

    (void)id;
    if (provider != 0x52534D42)
        return 0;
    if (!(file = fopen(state_file("KERNEL32_SMBIOS", "SMBIOS.txt"), "r")))
        return 0;
    while (fgets(line, sizeof line, file))
    {
        char *text = line;
        int used;
        line[strcspn(line, "#")] = 0;
        while (length < sizeof data && sscanf(text, "%2x%n", &byte, &used) == 1)
        {
            data[length++] = (unsigned char)byte;
            text += used;
        }
    }
    fclose(file);
    if (length < 4)
        return 0;

    /* RawSMBIOSData: the 4 header bytes, the table's length (DWORD), the table */
    unsigned int table = length - 4, total = length + 4;
    if (buffer && size >= total)
    {
        memcpy(buffer, data, 4);
        memcpy(buffer + 4, &table, 4);
        memcpy(buffer + 8, data + 4, table);
    }
    return total;
}
