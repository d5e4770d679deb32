/* Stand-in for the vendor's BIOS access library BIOSIntf.dll, which BiosIntfWrapper.dll calls: the BIOS setup of
 * this machine as DA tokens and BIOS attributes. The setup is kept in a state file (path in BIOSINTF_STATE, else
 * BIOSIntf.state beside this library), read at each call and rewritten on a change; its lines:
 *   setting NAME VALUE      a setup value (the BIOS's NVRAM); a BIOS attribute is read and written by its NAME
 *   token ID NAME=VALUE     an activating token: reads 1 while NAME is VALUE, 0 otherwise; writing it makes NAME VALUE
 *   token ID NAME max=N     a value token: reads NAME's value (0..N) with N as its maximum; writing it sets NAME
 * DA calls: class 17 selector 19, the User Selectable Thermal Tables, reads (cbArg1 0) the modes the BIOS offers
 * (setting ThermalTablesSupported, one bit a mode) and the current one (setting ThermalTable), and sets (cbArg1 1) the
 * mode cbArg2 if offered; other calls are not supported.
 * A written setting takes effect at the next boot, as on the machine; reads give the value written. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "../native/statefile.h"

#define MAX_LINES 256
#define LINE_SIZE 256

static char lines[MAX_LINES][LINE_SIZE];
static int line_count;

static const char *state_path(void)
{
    return state_file("BIOSINTF_STATE", "BIOSIntf.state");
}

static int load(void)
{
    FILE *f = fopen(state_path(), "r");

    line_count = 0;
    if (!f)
        return 0;
    while (line_count < MAX_LINES && fgets(lines[line_count], LINE_SIZE, f))
    {
        lines[line_count][strcspn(lines[line_count], "\r\n")] = 0;
        line_count++;
    }
    fclose(f);
    return 1;
}

static int save(void)
{
    char temp[4200];
    FILE *f;
    int i;

    snprintf(temp, sizeof(temp), "%s.new", state_path());
    if (!(f = fopen(temp, "w")))
        return 0;
    for (i = 0; i < line_count; i++)
        fprintf(f, "%s\n", lines[i]);
    if (fclose(f) != 0)
        return 0;
    return rename(temp, state_path()) == 0;
}

/* The line "setting NAME VALUE": its index, the value copied to value (if given). */
static int find_setting(const char *name, char *value, size_t size)
{
    char n[LINE_SIZE], v[LINE_SIZE];
    int i;

    for (i = 0; i < line_count; i++)
        if (sscanf(lines[i], "setting %255s %255[^\n]", n, v) == 2 && strcmp(n, name) == 0)
        {
            if (value)
                snprintf(value, size, "%s", v);
            return i;
        }
    return -1;
}

static int write_setting(const char *name, const char *value)
{
    int i = find_setting(name, NULL, 0);

    if (i < 0)
        return -1;
    snprintf(lines[i], LINE_SIZE, "setting %s %s", name, value);
    return save() ? 0 : -1;
}

/* The token ID: its setting name and either the value it stands for (activating) or its maximum (value token). */
static int find_token(unsigned short id, char *name, char *value, unsigned int *max)
{
    char n[LINE_SIZE];
    unsigned int tid;
    int i;

    for (i = 0; i < line_count; i++)
        if (sscanf(lines[i], "token %x %255s", &tid, n) == 2 && tid == id)
        {
            char *eq = strchr(n, '=');
            if (eq)
            {
                *eq = 0;
                snprintf(value, LINE_SIZE, "%s", eq + 1);
                *max = 0;
            }
            else
            {
                if (sscanf(lines[i], "token %*x %*s max=%u", max) != 1)
                    return -1;
                value[0] = 0;
            }
            snprintf(name, LINE_SIZE, "%s", n);
            return i;
        }
    return -1;
}

/* Reads token ID: 0 and its state (1/0 or its value, and its maximum), -1 when the BIOS has no such token. */
int BiosTokenRead(unsigned short id, unsigned int *state, unsigned int *max)
{
    char name[LINE_SIZE], value[LINE_SIZE], current[LINE_SIZE];

    if (!load() || find_token(id, name, value, max) < 0 || find_setting(name, current, sizeof(current)) < 0)
        return -1;
    *state = value[0] ? strcmp(current, value) == 0 : (unsigned int)strtoul(current, NULL, 10);
    return 0;
}

/* Writes token ID (an activating token: activates it; a value token: sets value, 0..max): 0, or -1. */
int BiosTokenWrite(unsigned short id, unsigned short value)
{
    char name[LINE_SIZE], setting[LINE_SIZE], number[16];
    unsigned int max;

    if (!load() || find_token(id, name, setting, &max) < 0)
        return -1;
    if (!setting[0])
    {
        if (value > max)
            return -1;
        snprintf(number, sizeof(number), "%u", value);
        return write_setting(name, number);
    }
    return write_setting(name, setting);
}

/* Reads the BIOS attribute NAME into value: 0, or -1 when the BIOS has no such attribute. */
int BiosAttributeRead(const char *name, char *value, size_t size)
{
    return load() && find_setting(name, value, size) >= 0 ? 0 : -1;
}

/* Writes the BIOS attribute NAME: 0, or -1 when the BIOS has no such attribute. */
int BiosAttributeWrite(const char *name, const char *value)
{
    if (!load() || strchr(value, '\n') || !*value)
        return -1;
    return write_setting(name, value);
}

enum { DA_ARG1, DA_ARG2, DA_ARG3, DA_ARG4, DA_RES1, DA_RES2, DA_RES3, DA_RES4 };

/* A DA call: 0 with the results in buffer (cbRes1 0 done, -1 refused, -2 not supported), or -1 when the BIOS has no
 * such call. */
int BiosDACall(unsigned short cls, unsigned short selector, unsigned int *buffer)
{
    char value[LINE_SIZE], number[16];
    unsigned int supported;

    if (cls != 17 || selector != 19 || !load() || find_setting("ThermalTablesSupported", value, sizeof(value)) < 0)
        return -1;
    supported = (unsigned int)strtoul(value, NULL, 0);
    switch (buffer[DA_ARG1])
    {
    case 0:
        if (find_setting("ThermalTable", value, sizeof(value)) < 0)
            return -1;
        buffer[DA_RES1] = 0;
        buffer[DA_RES2] = supported;
        buffer[DA_RES3] = (unsigned int)strtoul(value, NULL, 0);
        return 0;
    case 1:
        if (!buffer[DA_ARG2] || (buffer[DA_ARG2] & (buffer[DA_ARG2] - 1)) || !(buffer[DA_ARG2] & supported))
        {
            buffer[DA_RES1] = (unsigned int)-1;
            return 0;
        }
        snprintf(number, sizeof(number), "%u", buffer[DA_ARG2]);
        buffer[DA_RES1] = write_setting("ThermalTable", number) == 0 ? 0 : (unsigned int)-1;
        return 0;
    default:
        buffer[DA_RES1] = (unsigned int)-2;
        return 0;
    }
}
