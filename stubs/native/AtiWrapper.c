/* Stand-in for AtiWrapper.dll, the vendor's native wrapper of AMD's Display Library (ADL) that 024's AtiSdkWrapper loads
 * from Plugins\Bootstrap: the V-Sync ("wait for vertical refresh") setting of each AMD adapter. The driver's state is a
 * file ("name=value" lines; path in ATI_WRAPPER_STATE, else /tmp/AtiWrapper.state) that Initialize loads and SetVSyncMode
 * rewrites: "adapters" is the number of AMD adapters (0 when absent: the WMI repository has no AMD card), "vsyncN" the
 * setting of adapter N (the driver default, 1, until set). Results are ADL status codes. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ADL_OK 0
#define ADL_ERR -1
#define ADL_ERR_NOT_INIT -2
#define ADL_ERR_INVALID_ADL_IDX -5
#define MAX_ADAPTERS 16
#define DEFAULT_VSYNC 1

static int initialized;
static unsigned int adapters;
static int vsync[MAX_ADAPTERS];

static const char *state_path(void)
{
    const char *path = getenv("ATI_WRAPPER_STATE");
    return path && *path ? path : "/tmp/AtiWrapper.state";
}

static void load(void)
{
    FILE *f = fopen(state_path(), "r");
    char name[32];
    unsigned int index;
    int value;

    adapters = 0;
    for (index = 0; index < MAX_ADAPTERS; index++)
        vsync[index] = DEFAULT_VSYNC;
    if (!f)
        return;
    while (fscanf(f, "%31[^=]=%d\n", name, &value) == 2)
    {
        if (!strcmp(name, "adapters"))
            adapters = value < MAX_ADAPTERS ? (unsigned int)value : MAX_ADAPTERS;
        else if (sscanf(name, "vsync%u", &index) == 1 && index < MAX_ADAPTERS)
            vsync[index] = value;
    }
    fclose(f);
}

static int save(void)
{
    FILE *f = fopen(state_path(), "w");
    unsigned int index;

    if (!f)
        return 0;
    fprintf(f, "adapters=%u\n", adapters);
    for (index = 0; index < adapters; index++)
        fprintf(f, "vsync%u=%d\n", index, vsync[index]);
    return fclose(f) == 0;
}

static int check(int adapter)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    return adapter < 0 || (unsigned int)adapter >= adapters ? ADL_ERR_INVALID_ADL_IDX : ADL_OK;
}

int Initialize(void)
{
    load();
    if (adapters == 0)
        return ADL_ERR;
    initialized = 1;
    return ADL_OK;
}

int UnInitialize(void)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    initialized = 0;
    return ADL_OK;
}

int GetAdapterCount(unsigned int *count)
{
    if (!initialized)
        return ADL_ERR_NOT_INIT;
    *count = adapters;
    return ADL_OK;
}

int GetVSyncMode(int adapter, int *mode)
{
    int result = check(adapter);

    if (result == ADL_OK)
        *mode = vsync[adapter];
    return result;
}

int SetVSyncMode(int adapter, int mode)
{
    int result = check(adapter);

    if (result != ADL_OK)
        return result;
    vsync[adapter] = mode;
    return save() ? ADL_OK : ADL_ERR;
}
