/* Stand-in for NvidiaWrapper.dll, the vendor's native wrapper of NVIDIA's NVAPI that 024's NvidiaSdkWrapper loads from
 * Plugins\Bootstrap: the V-Sync and performance mode settings of the driver's base profile (NVAPI DRS settings apply to
 * every NVIDIA adapter, so the wrapper takes no adapter index). The driver's state is a file ("name=value" lines; path in
 * NVIDIA_WRAPPER_STATE, else /tmp/NvidiaWrapper.state) that Initialize loads and a Set rewrites: "adapters" is the number
 * of NVIDIA adapters (1 when absent: the GeForce of the WMI repository), "vsync" and "perfmode" the stored settings.
 * Results are NVAPI status codes: a setting never stored is NVAPI_SETTING_NOT_FOUND. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NVAPI_OK 0
#define NVAPI_API_NOT_INITIALIZED -4
#define NVAPI_NVIDIA_DEVICE_NOT_FOUND -6
#define NVAPI_SETTING_NOT_FOUND -160
#define NVAPI_ERROR -1

struct setting
{
    int stored;
    int value;
};

static int initialized;
static unsigned int adapters;
static struct setting vsync, perfmode;

static const char *state_path(void)
{
    const char *path = getenv("NVIDIA_WRAPPER_STATE");
    return path && *path ? path : "/tmp/NvidiaWrapper.state";
}

static void load(void)
{
    FILE *f = fopen(state_path(), "r");
    char name[32];
    int value;

    adapters = 1;
    vsync.stored = perfmode.stored = 0;
    if (!f)
        return;
    while (fscanf(f, "%31[^=]=%d\n", name, &value) == 2)
    {
        if (!strcmp(name, "adapters"))
            adapters = (unsigned int)value;
        else if (!strcmp(name, "vsync"))
            vsync.stored = 1, vsync.value = value;
        else if (!strcmp(name, "perfmode"))
            perfmode.stored = 1, perfmode.value = value;
    }
    fclose(f);
}

static int save(void)
{
    FILE *f = fopen(state_path(), "w");

    if (!f)
        return 0;
    fprintf(f, "adapters=%u\n", adapters);
    if (vsync.stored)
        fprintf(f, "vsync=%d\n", vsync.value);
    if (perfmode.stored)
        fprintf(f, "perfmode=%d\n", perfmode.value);
    return fclose(f) == 0;
}

static int get(const struct setting *s, int *value)
{
    if (!initialized)
        return NVAPI_API_NOT_INITIALIZED;
    if (!s->stored)
        return NVAPI_SETTING_NOT_FOUND;
    *value = s->value;
    return NVAPI_OK;
}

static int set(struct setting *s, int value)
{
    if (!initialized)
        return NVAPI_API_NOT_INITIALIZED;
    s->stored = 1;
    s->value = value;
    return save() ? NVAPI_OK : NVAPI_ERROR;
}

int Initialize(void)
{
    load();
    if (adapters == 0)
        return NVAPI_NVIDIA_DEVICE_NOT_FOUND;
    initialized = 1;
    return NVAPI_OK;
}

int UnInitialize(void)
{
    if (!initialized)
        return NVAPI_API_NOT_INITIALIZED;
    initialized = 0;
    return NVAPI_OK;
}

int GetAdapterCount(unsigned int *count)
{
    if (!initialized)
        return NVAPI_API_NOT_INITIALIZED;
    *count = adapters;
    return NVAPI_OK;
}

int GetVSyncMode(int *mode)
{
    return get(&vsync, mode);
}

int SetVSyncMode(int mode)
{
    return set(&vsync, mode);
}

int GetPerfMode(int *mode)
{
    return get(&perfmode, mode);
}

int SetPerfMode(int mode)
{
    return set(&perfmode, mode);
}
