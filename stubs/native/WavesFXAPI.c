/* Stand-in for the Waves MaxxAudio API DLL (WavesFXAPI.dll) that 044's ShellCommunication P/Invokes:
 * the connection, parameter get/set and the parameter-change callback. The driver's parameters are kept
 * in a state file ("id=value" lines; path in WAVESFX_STATE, else /tmp/wavesfx.state) that Initialize
 * loads and SetParameter rewrites; a changed value is reported to the registered callback. */
#include <stdio.h>
#include <stdlib.h>

#define MAX_PARAMETERS 512

typedef void (*parameter_changed)(unsigned int parameter, double value, void *user_data);

static int connected;
static double values[MAX_PARAMETERS];
static parameter_changed callback;
static void *callback_data;

static const char *state_path(void)
{
    const char *path = getenv("WAVESFX_STATE");
    return path && *path ? path : "/tmp/wavesfx.state";
}

static void load(void)
{
    FILE *f = fopen(state_path(), "r");
    unsigned int id;
    double value;

    for (id = 0; id < MAX_PARAMETERS; id++)
        values[id] = 0;
    if (!f)
        return;
    while (fscanf(f, "%u=%lf\n", &id, &value) == 2)
        if (id < MAX_PARAMETERS)
            values[id] = value;
    fclose(f);
}

static int save(void)
{
    FILE *f = fopen(state_path(), "w");
    unsigned int id;

    if (!f)
        return 0;
    for (id = 0; id < MAX_PARAMETERS; id++)
        if (values[id] != 0)
            fprintf(f, "%u=%.17g\n", id, values[id]);
    return fclose(f) == 0;
}

int WavesFX_Initialize(const unsigned short *connection, int flags, const unsigned short *path)
{
    (void)flags;
    (void)path;
    if (!connection || !connection[0])
        return 0;
    load();
    connected = 1;
    return 1;
}

int WavesFX_Uninitialize(void)
{
    if (!connected)
        return 0;
    connected = 0;
    callback = NULL;
    callback_data = NULL;
    return 1;
}

int WavesFX_RegisterChangeNotification(parameter_changed fn, void *user_data)
{
    if (!connected)
        return 0;
    callback = fn;
    callback_data = user_data;
    return 1;
}

int WavesFX_IsConnectionActive(void)
{
    return connected;
}

int WavesFX_GetParameter(unsigned int parameter, double *value)
{
    if (!connected || parameter >= MAX_PARAMETERS)
        return 0;
    *value = values[parameter];
    return 1;
}

int WavesFX_SetParameter(unsigned int parameter, double value)
{
    int changed;

    if (!connected || parameter >= MAX_PARAMETERS)
        return 0;
    changed = values[parameter] != value;
    values[parameter] = value;
    if (!save())
        return 0;
    if (changed && callback)
        callback(parameter, value, callback_data);
    return 1;
}
