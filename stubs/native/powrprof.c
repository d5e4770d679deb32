/* Stands in for powrprof.dll (Windows power management): the power schemes of this machine, the active scheme, the
 * power-mode overlay and the DC (on battery) values of the settings the PowerManager plugin uses. The state is kept in
 * a file (path in POWRPROF_STATE, else powrprof.state beside this library), read at each call and rewritten on a change;
 * without the file, Windows' three schemes with Balanced active, the balanced overlay and the settings' defaults. Lines:
 *   scheme GUID NAME             a power scheme and its friendly name
 *   active GUID                  the active scheme
 *   overlay GUID                 the power-mode overlay (PowerSetActiveOverlayScheme)
 *   dc SCHEME SUBGROUP SETTING N a DC value written for a setting of a scheme
 * The effective power mode, given to PowerRegisterForEffectivePowerModeNotifications callbacks at once as Windows does,
 * follows from the overlay. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "statefile.h"

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_PARAMETER 87
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ACCESS_SCHEME 16
#define MAX_LINES 256
#define LINE_SIZE 256

typedef struct
{
    uint32_t d1;
    uint16_t d2, d3;
    uint8_t d4[8];
} GUID;

/* The settings of the PowerManager plugin: subgroup, setting, DC default, largest value. */
static const struct
{
    const char *subgroup, *setting;
    unsigned int dc, max;
} settings[] = {
    { "de830923-a562-41af-a086-e3a2c6bad2da", "e69653ca-cf7f-4f05-aa73-cb833fa90ad4", 20, 100 }, /* battery saver threshold % */
    { "9596fb26-9850-41fd-ac3e-f7c3c00afd4b", "10778347-1370-4ee0-8bbd-33bdacaade49", 0, 1 },    /* video playback quality bias */
    { "9596fb26-9850-41fd-ac3e-f7c3c00afd4b", "34c7b99f-9a6d-4b3c-8dc7-b6693b78cef4", 1, 2 },    /* when playing video */
    { "44f3beca-a7c0-460e-9df2-bb8b99e0cba6", "3619c3f2-afb2-4afc-b0e9-e7fef372de36", 1, 2 },    /* Intel graphics power plan */
};

/* Overlay scheme -> EFFECTIVE_POWER_MODE (0 battery saver, 1 better battery, 2 balanced, 4 max performance). */
static const struct
{
    const char *overlay;
    unsigned int mode;
} overlays[] = {
    { "961cc777-2547-4f9d-8174-7d86181b8a7a", 0 },
    { "3af9b8d9-7c97-431d-ad78-34a8bfea439f", 1 },
    { "00000000-0000-0000-0000-000000000000", 2 },
    { "ded574b5-45a0-4f42-8737-46345c09c238", 4 },
};

static const char *defaults =
    "scheme 381b4222-f694-41f0-9685-ff5bb260df2e Balanced\n"
    "scheme 8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c High performance\n"
    "scheme a1841308-3541-4fab-bc81-f71556f20b4a Power saver\n"
    "active 381b4222-f694-41f0-9685-ff5bb260df2e\n"
    "overlay 00000000-0000-0000-0000-000000000000\n";

static char lines[MAX_LINES][LINE_SIZE];
static int line_count;

static const char *state_path(void)
{
    return state_file("POWRPROF_STATE", "powrprof.state");
}

static void add_line(const char *text)
{
    if (line_count < MAX_LINES)
    {
        snprintf(lines[line_count], LINE_SIZE, "%s", text);
        lines[line_count][strcspn(lines[line_count], "\r\n")] = 0;
        line_count++;
    }
}

static void load(void)
{
    FILE *f = fopen(state_path(), "r");
    char text[LINE_SIZE];
    const char *p;

    line_count = 0;
    if (!f)
    {
        for (p = defaults; *p; p = strchr(p, '\n') + 1)
            add_line(p);
        return;
    }
    while (fgets(text, sizeof(text), f))
        add_line(text);
    fclose(f);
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

static void format_guid(const GUID *g, char *text)
{
    sprintf(text, "%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x", g->d1, g->d2, g->d3, g->d4[0], g->d4[1],
            g->d4[2], g->d4[3], g->d4[4], g->d4[5], g->d4[6], g->d4[7]);
}

static int parse_guid(const char *text, GUID *g)
{
    unsigned int d1, d2, d3, b[8], i;

    if (sscanf(text, "%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x", &d1, &d2, &d3, &b[0], &b[1], &b[2], &b[3], &b[4], &b[5],
               &b[6], &b[7]) != 11)
        return 0;
    g->d1 = d1;
    g->d2 = (uint16_t)d2;
    g->d3 = (uint16_t)d3;
    for (i = 0; i < 8; i++)
        g->d4[i] = (uint8_t)b[i];
    return 1;
}

/* The line "KEY ..." whose words after KEY begin with prefix: its index, or -1. */
static int find(const char *key, const char *prefix)
{
    size_t k = strlen(key), n = strlen(prefix);
    int i;

    for (i = 0; i < line_count; i++)
        if (strncmp(lines[i], key, k) == 0 && lines[i][k] == ' ' && strncasecmp(lines[i] + k + 1, prefix, n) == 0)
            return i;
    return -1;
}

/* Sets the single line "KEY VALUE". */
static int set_single(const char *key, const char *value)
{
    int i = find(key, "");

    if (i < 0)
        i = line_count++;
    snprintf(lines[i], LINE_SIZE, "%s %s", key, value);
    return save();
}

static int setting_index(const GUID *subgroup, const GUID *setting)
{
    char s[40], t[40];
    size_t i;

    format_guid(subgroup, s);
    format_guid(setting, t);
    for (i = 0; i < sizeof(settings) / sizeof(settings[0]); i++)
        if (strcmp(settings[i].subgroup, s) == 0 && strcmp(settings[i].setting, t) == 0)
            return (int)i;
    return -1;
}

unsigned int PowerGetActiveScheme(void *root, GUID **active)
{
    int i;

    load();
    i = find("active", "");
    *active = malloc(sizeof(GUID));
    if (i < 0 || !parse_guid(lines[i] + 7, *active))
    {
        free(*active);
        *active = NULL;
        return ERROR_FILE_NOT_FOUND;
    }
    return ERROR_SUCCESS;
}

unsigned int PowerSetActiveScheme(void *root, const GUID *scheme)
{
    char g[40];

    load();
    format_guid(scheme, g);
    if (find("scheme", g) < 0)
        return ERROR_FILE_NOT_FOUND;
    return set_single("active", g) ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

unsigned int PowerEnumerate(void *root, const GUID *scheme, const GUID *subgroup, unsigned int access, unsigned int index,
                            GUID *buffer, unsigned int *size)
{
    int i, n = 0;

    if (access != ACCESS_SCHEME || scheme || subgroup)
        return ERROR_INVALID_PARAMETER;
    load();
    for (i = 0; i < line_count; i++)
        if (strncmp(lines[i], "scheme ", 7) == 0 && n++ == (int)index)
        {
            if (!buffer || *size < sizeof(GUID))
            {
                *size = sizeof(GUID);
                return ERROR_MORE_DATA;
            }
            *size = sizeof(GUID);
            return parse_guid(lines[i] + 7, buffer) ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
        }
    return ERROR_NO_MORE_ITEMS;
}

/* The friendly name of a scheme, as UTF-16 with its terminator; with no buffer, the size it needs. */
unsigned int PowerReadFriendlyName(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting,
                                   uint8_t *buffer, unsigned int *size)
{
    char g[40];
    const char *name;
    unsigned int need, i;
    int line;

    if (subgroup || setting)
        return ERROR_FILE_NOT_FOUND;
    load();
    format_guid(scheme, g);
    if ((line = find("scheme", g)) < 0)
        return ERROR_FILE_NOT_FOUND;
    name = lines[line] + 7 + 37;
    need = (unsigned int)(strlen(name) + 1) * 2;
    if (!buffer)
    {
        *size = need;
        return ERROR_SUCCESS;
    }
    if (*size < need)
    {
        *size = need;
        return ERROR_MORE_DATA;
    }
    for (i = 0; i <= strlen(name); i++)
    {
        buffer[2 * i] = (uint8_t)name[i];
        buffer[2 * i + 1] = 0;
    }
    *size = need;
    return ERROR_SUCCESS;
}

unsigned int PowerReadDCValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting,
                                   unsigned int *value)
{
    char prefix[160], g[40];
    int s = setting_index(subgroup, setting), line;

    load();
    format_guid(scheme, g);
    if (s < 0 || find("scheme", g) < 0)
        return ERROR_FILE_NOT_FOUND;
    snprintf(prefix, sizeof(prefix), "%s %s %s ", g, settings[s].subgroup, settings[s].setting);
    line = find("dc", prefix);
    *value = line < 0 ? settings[s].dc : (unsigned int)strtoul(lines[line] + 3 + strlen(prefix), NULL, 10);
    return ERROR_SUCCESS;
}

unsigned int PowerWriteDCValueIndex(void *root, const GUID *scheme, const GUID *subgroup, const GUID *setting,
                                    unsigned int value)
{
    char prefix[160], g[40];
    int s = setting_index(subgroup, setting), line;

    load();
    format_guid(scheme, g);
    if (s < 0 || find("scheme", g) < 0)
        return ERROR_FILE_NOT_FOUND;
    if (value > settings[s].max)
        return ERROR_INVALID_PARAMETER;
    snprintf(prefix, sizeof(prefix), "%s %s %s ", g, settings[s].subgroup, settings[s].setting);
    if ((line = find("dc", prefix)) < 0)
    {
        if (line_count == MAX_LINES)
            return ERROR_INVALID_PARAMETER;
        line = line_count++;
    }
    snprintf(lines[line], LINE_SIZE, "dc %s%u", prefix, value);
    return save() ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
}

unsigned int PowerSetActiveOverlayScheme(const GUID *overlay)
{
    char g[40];
    size_t i;

    format_guid(overlay, g);
    for (i = 0; i < sizeof(overlays) / sizeof(overlays[0]); i++)
        if (strcmp(overlays[i].overlay, g) == 0)
        {
            load();
            return set_single("overlay", g) ? ERROR_SUCCESS : ERROR_INVALID_PARAMETER;
        }
    return ERROR_INVALID_PARAMETER;
}

typedef void (*EFFECTIVE_POWER_MODE_CALLBACK)(unsigned int mode, void *context);

unsigned int PowerRegisterForEffectivePowerModeNotifications(unsigned int version, EFFECTIVE_POWER_MODE_CALLBACK callback,
                                                             void *context, void **handle)
{
    unsigned int mode = 2;
    size_t i;
    int line;

    if (version != 1 || !callback)
        return ERROR_INVALID_PARAMETER;
    load();
    line = find("overlay", "");
    for (i = 0; line >= 0 && i < sizeof(overlays) / sizeof(overlays[0]); i++)
        if (strcasecmp(overlays[i].overlay, lines[line] + 8) == 0)
            mode = overlays[i].mode;
    *handle = malloc(1);
    callback(mode, context);
    return ERROR_SUCCESS;
}

unsigned int PowerUnregisterFromEffectivePowerModeNotifications(void *handle)
{
    if (!handle)
        return ERROR_INVALID_PARAMETER;
    free(handle);
    return ERROR_SUCCESS;
}
