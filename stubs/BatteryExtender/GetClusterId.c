/* Stands in for the vendor's clustering DLL BatteryExtenderPlugin.GetClusterId.dll that 012 (BatteryExtender) imports:
   getClusterId (Batman3 version 1 tables) and getClusterIdV2 (version 2) take the Battery plugin's 8 BMU table diffs
   of the last period (comma-separated counters: 1 time on battery, 2 time on AC, 3a/3b battery events, 4a AC sessions,
   4b battery sessions by length, 5, 6) and give the usage persona (0 desktop replacement, 1 marathon user, 2 high
   performance user, 3 corridor warrior, 4 none): the persona whose usage profile is nearest to the period's share of
   time on AC and shares of short (first 3 buckets) and long (buckets 5-7, over 3 hours) battery sessions. No time or no
   battery session in the period: none. */
#include <stdlib.h>
#include <string.h>

enum { TimeOnBattery = 0, TimeOnAC = 1, BatterySessions = 5 };

static const double Profiles[4][3] = {
    /* share of time on AC, share of short battery sessions, share of long battery sessions */
    { 0.90, 0.50, 0.00 }, /* desktop replacement */
    { 0.40, 0.10, 0.60 }, /* marathon user */
    { 0.70, 0.30, 0.10 }, /* high performance user */
    { 0.40, 0.80, 0.00 }, /* corridor warrior */
};

static int values(const char *table, double *value, int max)
{
    int count = 0;
    const char *text = table;
    while (text && *text && count < max)
    {
        value[count++] = strtod(text, NULL);
        text = strchr(text, ',');
        if (text)
            text++;
    }
    return count;
}

static double sum(const char *table)
{
    double value[256], total = 0;
    int count = values(table, value, 256);
    for (int i = 0; i < count; i++)
        total += value[i];
    return total;
}

static int cluster(char **tableDiffs, int tableDiffsize)
{
    double sessions[16];
    if (!tableDiffs || tableDiffsize < 6)
        return 4;
    double battery = sum(tableDiffs[TimeOnBattery]), ac = sum(tableDiffs[TimeOnAC]);
    int count = values(tableDiffs[BatterySessions], sessions, 16);
    double all = 0, shortSessions = 0, longSessions = 0;
    for (int i = 0; i < count; i++)
    {
        all += sessions[i];
        shortSessions += i < 3 ? sessions[i] : 0;
        longSessions += i >= 4 ? sessions[i] : 0;
    }
    if (battery + ac <= 0 || all <= 0)
        return 4;

    double usage[3] = { ac / (battery + ac), shortSessions / all, longSessions / all };
    int nearest = 4;
    double best = 1e9;
    for (int persona = 0; persona < 4; persona++)
    {
        double distance = 0;
        for (int i = 0; i < 3; i++)
            distance += (usage[i] - Profiles[persona][i]) * (usage[i] - Profiles[persona][i]);
        if (distance < best)
        {
            best = distance;
            nearest = persona;
        }
    }
    return nearest;
}

int getClusterId(char **tableDiffs, int tableDiffsize)
{
    return cluster(tableDiffs, tableDiffsize);
}

int getClusterIdV2(char **tableDiffs, int tableDiffsize)
{
    return cluster(tableDiffs, tableDiffsize);
}
