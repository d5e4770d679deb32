/* Stands in for ole32.dll's CoCreateInstance (Windows COM) as Mono calls it for `new X()` of a [ComImport] class, and
   for the Killer bandwidth-control COM server behind it (the ExpressConnect Network Service) that 040 MibeNo declares:
   BandwidthControlManager (CLSID F1FF3BFC-...) and the managers its factory hands out. Each object has the method
   table of its dual interface as MibeNo orders it (IUnknown, IDispatch, then the methods; HRESULT returns, results in
   the last pointer). The server's state: its API version (Initialize accepts 5.1 only), the bandwidth-control and
   multi-interface switches, and the traffic categories with their rules (RealTime, Streaming, Default, Gaming,
   Browsing; SetCategoryRule changes one, GetCategoryRule reads it back). What 030 does not call answers E_NOTIMPL.
   For 042 ZaldeLio's connection: the factory also hands out the speed-test, service, configuration-file, activity and
   group-boost managers, the multi-interface manager names its routing manager (type 1) and hands it out; the rules
   manager keeps process rules (SetProcessRule stores one by process name, GetProcessRule reads it back); the network
   manager gives the details of this machine's interfaces by MAC address (GetNetworkInterfaceDetails: /sys/class/net,
   the addresses, the default gateway of /proc/net/route, the link speed in Mbit/s, the signal of /proc/net/wireless);
   the configuration manager's default network limits are none (-1), as no call sets them. The lists (SAFEARRAYs made
   with the oleaut32 stand-in, which the caller destroys): GetCategoryList the categories' names; GetProcessList the
   process rules (description the rule's filter as given, image name the process name, rule state exists or hidden,
   inactive as the server sees no traffic here, so an active-only list is empty); GetDomainList none (no domain rules
   are held); GetNetworkInterfaceList this machine's interfaces with a hardware address; GetNetworkInfoList a network per
   connected interface (ID the interface's, MAC address its default gateway's of /proc/net/arp, named after the
   interface, its addresses, bandwidth its link speed in bit/s, last connected now). */
#include <dirent.h>
#include <ifaddrs.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "oleaut32.h"

typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct object { void **vtable; const GUID *iid; } object;

#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define SLOTS 48
#define VARIANT_TRUE ((int16_t)-1)

static const GUID IID_IUnknown = {0x00000000, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IDispatch = {0x00020400, 0x0000, 0x0000, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID CLSID_BandwidthControlManager = {0xF1FF3BFC, 0xBE68, 0x46CC, {0x8A, 0x14, 0x30, 0x32, 0xDD, 0x40, 0x08, 0xE1}};
static const GUID IID_IBandwidthControlManager = {0xEC4096D7, 0x42B2, 0x4366, {0x81, 0x1A, 0x92, 0xFF, 0x59, 0xD8, 0x4F, 0xA7}};
static const GUID IID_IFactoryManager = {0x5112442B, 0x4C3A, 0x426F, {0x96, 0x6B, 0x7D, 0x7E, 0x2D, 0xC9, 0x0E, 0x37}};
static const GUID IID_IConfigurationManager = {0xFE006347, 0xC866, 0x41EB, {0x95, 0x81, 0x6C, 0x98, 0x12, 0xF2, 0xCA, 0x2F}};
static const GUID IID_ICategoriesManager = {0xDE1724BD, 0x429C, 0x48E0, {0xB9, 0x62, 0x46, 0x06, 0x39, 0x96, 0x63, 0xFC}};
static const GUID IID_IRulesManager = {0x5C103529, 0x51EB, 0x4047, {0x9C, 0xCF, 0xDB, 0xBA, 0xFA, 0x19, 0xDB, 0xDC}};
static const GUID IID_INetworkManager = {0xED99172A, 0x4AEA, 0x46B7, {0x88, 0x5E, 0xCB, 0x41, 0x88, 0xB6, 0x25, 0x30}};
static const GUID IID_IMultiInterfaceManager = {0xA4ACC59F, 0xFF6C, 0x43CD, {0x86, 0x74, 0x30, 0xFE, 0xD9, 0x0E, 0x59, 0x2F}};
static const GUID IID_ISpeedTestManager = {0x55BC215D, 0x8B04, 0x422F, {0x9B, 0x78, 0x94, 0x6C, 0xA5, 0xDF, 0x6C, 0x12}};
static const GUID IID_IServiceManager = {0xDB7A2977, 0x559A, 0x49A8, {0x93, 0x8B, 0x97, 0xE3, 0xBE, 0x48, 0x0A, 0xD8}};
static const GUID IID_IConfigurationFileManager = {0xD2C9E9FB, 0x4755, 0x46D4, {0xA5, 0x35, 0x47, 0xF7, 0xBF, 0xDA, 0xB4, 0x7D}};
static const GUID IID_IActivityManager = {0x11DF4D83, 0x8669, 0x42C8, {0xA8, 0xD7, 0x93, 0x17, 0xDE, 0xD8, 0x74, 0x86}};
static const GUID IID_IGroupBoostManager = {0x46DF2FE4, 0xD188, 0x4811, {0xB9, 0x49, 0x07, 0x95, 0x36, 0x4D, 0x82, 0xC3}};
static const GUID IID_IMultiInterfaceRoutingManagerType1 = {0x1B2A0F0C, 0x2731, 0x4ABD, {0x98, 0xC2, 0x72, 0xEB, 0x02, 0xF1, 0x85, 0xFB}};

typedef struct { const char *name; int16_t hidden, pinned; int32_t priority, up, down; } category;

static category categories[] = {
    {"RealTime", 0, 0, 2, -1, -1}, {"Streaming", 0, 0, 3, -1, -1}, {"Default", 0, 0, 4, -1, -1},
    {"Gaming", 0, 0, 1, -1, -1}, {"Browsing", 0, 0, 5, -1, -1}};
static int initialized, bandwidth_control = 1, multi_interface;

static void *table_bcm[SLOTS], *table_factory[SLOTS], *table_config[SLOTS], *table_categories[SLOTS],
    *table_rules[SLOTS], *table_network[SLOTS], *table_multi[SLOTS];
static object bcm = {table_bcm, &IID_IBandwidthControlManager}, factory = {table_factory, &IID_IFactoryManager},
    config = {table_config, &IID_IConfigurationManager}, categories_manager = {table_categories, &IID_ICategoriesManager},
    rules = {table_rules, &IID_IRulesManager}, network = {table_network, &IID_INetworkManager}, multi = {table_multi, &IID_IMultiInterfaceManager};
static void *table_speed[SLOTS], *table_service[SLOTS], *table_file[SLOTS], *table_activity[SLOTS], *table_boost[SLOTS], *table_routing[SLOTS];
static object speed = {table_speed, &IID_ISpeedTestManager}, service = {table_service, &IID_IServiceManager},
    file = {table_file, &IID_IConfigurationFileManager}, activity = {table_activity, &IID_IActivityManager},
    boost = {table_boost, &IID_IGroupBoostManager}, routing = {table_routing, &IID_IMultiInterfaceRoutingManagerType1};

/* Process rules: name, filter, category, hidden, pinned, priority, limits up and down. */
#define RULES 64
#define TEXT 128
typedef struct { uint16_t name[TEXT], filter[TEXT], category[TEXT]; int16_t hidden, pinned; int32_t priority, up, down; } rule;
static rule process_rules[RULES];
static int process_rule_count;

static HRESULT QueryInterface(object *self, const GUID *iid, void **result)
{
    if (!memcmp(iid, &IID_IUnknown, sizeof(GUID)) || !memcmp(iid, &IID_IDispatch, sizeof(GUID)) || !memcmp(iid, self->iid, sizeof(GUID)))
    {
        *result = self;
        return S_OK;
    }
    *result = 0;
    return E_NOINTERFACE;
}

/* The objects live as long as the server: their counts do not free them. */
static uint32_t AddRef(object *self) { return 2; }
static uint32_t Release(object *self) { return 1; }
static HRESULT NotImplemented(object *self) { return E_NOTIMPL; }

static HRESULT Initialize(object *self, int32_t major, int32_t minor, int32_t flags, const uint16_t *p1, const uint16_t *p2)
{
    if (major != 5 || minor != 1)
        return E_INVALIDARG;
    initialized = 1;
    return S_OK;
}

static HRESULT Hand(object *out, void **result)
{
    if (!initialized)
        return E_INVALIDARG;
    *result = out;
    return S_OK;
}

static HRESULT GetFactoryManager(object *self, void **result) { return Hand(&factory, result); }
static HRESULT GetVersion(object *self, int32_t *major, int32_t *minor) { *major = 5; *minor = 1; return S_OK; }
static HRESULT Ping(object *self, int16_t *alive) { *alive = VARIANT_TRUE; return S_OK; }
static HRESULT GetRulesManager(object *self, void **result) { return Hand(&rules, result); }
static HRESULT GetCategoriesManager(object *self, void **result) { return Hand(&categories_manager, result); }
static HRESULT GetNetworkManager(object *self, void **result) { return Hand(&network, result); }
static HRESULT GetConfigurationManager(object *self, void **result) { return Hand(&config, result); }
static HRESULT GetMultiInterfaceManager(object *self, void **result) { return Hand(&multi, result); }
static HRESULT GetSpeedTestManager(object *self, void **result) { return Hand(&speed, result); }
static HRESULT GetServiceManager(object *self, void **result) { return Hand(&service, result); }
static HRESULT GetConfigurationFileManager(object *self, void **result) { return Hand(&file, result); }
static HRESULT GetActivityManager(object *self, void **result) { return Hand(&activity, result); }
static HRESULT GetGroupBoostManager(object *self, void **result) { return Hand(&boost, result); }
static HRESULT GetRoutingManagerType(object *self, int32_t *type) { *type = 1; return S_OK; }
static HRESULT GetRoutingManager(object *self, int32_t type, void **result) { return type == 1 ? Hand(&routing, result) : E_INVALIDARG; }
static HRESULT GetNetworkBandwidthDefaults(object *self, int64_t *up, int64_t *down) { *up = *down = -1; return S_OK; }
static HRESULT GetBandwidthControl(object *self, int16_t *on) { *on = bandwidth_control ? VARIANT_TRUE : 0; return S_OK; }
static HRESULT PutBandwidthControl(object *self, int16_t on) { bandwidth_control = on != 0; return S_OK; }
static HRESULT GetMultiInterface(object *self, int16_t *on) { *on = multi_interface ? VARIANT_TRUE : 0; return S_OK; }
static HRESULT PutMultiInterface(object *self, int16_t on) { multi_interface = on != 0; return S_OK; }

static category *Find(const uint16_t *name)
{
    for (unsigned i = 0; name && i < sizeof categories / sizeof categories[0]; i++)
    {
        const char *c = categories[i].name;
        const uint16_t *n = name;
        while (*c && *n == (uint16_t)*c)
            c++, n++;
        if (!*c && !*n)
            return &categories[i];
    }
    return 0;
}

static HRESULT GetCategoryRule(object *self, const uint16_t *name, int16_t *hidden, int16_t *pinned, int32_t *priority, int32_t *up, int32_t *down)
{
    category *c = Find(name);
    if (!c)
        return E_INVALIDARG;
    *hidden = c->hidden;
    *pinned = c->pinned;
    *priority = c->priority;
    *up = c->up;
    *down = c->down;
    return S_OK;
}

static HRESULT SetCategoryRule(object *self, const uint16_t *name, int16_t hidden, int16_t pinned, int32_t priority, int32_t up, int32_t down)
{
    category *c = Find(name);
    if (!c || priority < 1 || priority > 5)
        return E_INVALIDARG;
    c->hidden = hidden ? VARIANT_TRUE : 0;
    c->pinned = pinned ? VARIANT_TRUE : 0;
    c->priority = priority;
    c->up = up;
    c->down = down;
    return S_OK;
}

/* A BSTR (or null, the empty string) copied into a fixed field; 0 when it does not fit. */
static int CopyText(uint16_t *to, const uint16_t *from)
{
    int n = 0;
    while (from && from[n])
        if (++n >= TEXT)
            return 0;
    memcpy(to, from, n * sizeof(uint16_t));
    to[n] = 0;
    return 1;
}

static rule *FindRule(const uint16_t *name)
{
    for (int i = 0; name && i < process_rule_count; i++)
    {
        const uint16_t *a = process_rules[i].name, *b = name;
        while (*a && *a == *b)
            a++, b++;
        if (*a == *b)
            return &process_rules[i];
    }
    return 0;
}

/* A BSTR as Windows lays it out: the byte length before the characters, a terminating 0 after them. */
static uint16_t *AllocText(const uint16_t *text)
{
    uint32_t n = 0;
    while (text[n])
        n++;
    uint32_t *block = malloc(sizeof(uint32_t) + (n + 1) * sizeof(uint16_t));
    if (!block)
        return 0;
    *block = n * sizeof(uint16_t);
    memcpy(block + 1, text, (n + 1) * sizeof(uint16_t));
    return (uint16_t *)(block + 1);
}

static HRESULT SetProcessRule(object *self, const uint16_t *name, const uint16_t *filter, const uint16_t *category, int16_t hidden, int16_t pinned, int32_t priority, int32_t up, int32_t down)
{
    rule *r = FindRule(name);
    if (!name || !name[0])
        return E_INVALIDARG;
    if (!r)
    {
        if (process_rule_count == RULES)
            return E_OUTOFMEMORY;
        r = &process_rules[process_rule_count];
        if (!CopyText(r->name, name))
            return E_INVALIDARG;
    }
    if (!CopyText(r->category, category) || !CopyText(r->filter, filter))
        return E_INVALIDARG;
    if (r == &process_rules[process_rule_count])
        process_rule_count++;
    r->hidden = hidden ? VARIANT_TRUE : 0;
    r->pinned = pinned ? VARIANT_TRUE : 0;
    r->priority = priority;
    r->up = up;
    r->down = down;
    return S_OK;
}

static HRESULT GetProcessRule(object *self, const uint16_t *name, uint16_t **category, int16_t *hidden, int16_t *pinned, int32_t *priority, int32_t *up, int32_t *down)
{
    rule *r = FindRule(name);
    if (!r)
        return E_INVALIDARG;
    *category = AllocText(r->category);
    if (!*category)
        return E_OUTOFMEMORY;
    *hidden = r->hidden;
    *pinned = r->pinned;
    *priority = r->priority;
    *up = r->up;
    *down = r->down;
    return S_OK;
}

/* An ASCII text as a BSTR. */
static uint16_t *AllocAscii(const char *text)
{
    uint16_t wide[TEXT];
    int n = 0;
    for (; text[n] && n < TEXT - 1; n++)
        wide[n] = (unsigned char)text[n];
    wide[n] = 0;
    return AllocText(wide);
}

/* The first line of /sys/class/net/NAME/FILE; 0 when there is none. */
static int ReadNet(const char *name, const char *file, char *line, int size)
{
    char path[400];
    snprintf(path, sizeof path, "/sys/class/net/%s/%s", name, file);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    int ok = fgets(line, size, f) != 0;
    fclose(f);
    line[strcspn(line, "\n")] = 0;
    return ok;
}

/* The hexadecimal digits of a MAC address, lower case, whatever the separators. */
static void MacDigits(const char *from, const uint16_t *wide, char *to)
{
    int n = 0;
    for (int i = 0; n < 12 && (from ? from[i] : wide[i]); i++)
    {
        int c = from ? from[i] : wide[i];
        if ((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))
            to[n++] = c | 0x20;
    }
    to[n] = 0;
}

static void Gateway(const char *name, char *text)
{
    char line[256], iface[64];
    unsigned destination, gateway;
    FILE *f = fopen("/proc/net/route", "r");
    text[0] = 0;
    while (f && fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %x %x", iface, &destination, &gateway) == 3 && !strcmp(iface, name) && !destination)
        {
            struct in_addr a = {gateway};
            inet_ntop(AF_INET, &a, text, 64);
            break;
        }
    if (f)
        fclose(f);
}

static int32_t Signal(const char *name)
{
    char line[256], iface[64];
    float link;
    FILE *f = fopen("/proc/net/wireless", "r");
    int32_t signal = 0;
    while (f && fgets(line, sizeof line, f))
        if (sscanf(line, " %63[^:]: %*x %f", iface, &link) == 2 && !strcmp(iface, name))
            signal = (int32_t)link;
    if (f)
        fclose(f);
    return signal;
}

/* The first IPv4 address with its mask and the first IPv6 address of interface NAME ("" where there is none). */
static void Addresses(const char *name, char *v4, char *v4mask, char *v6)
{
    struct ifaddrs *list, *a;
    v4[0] = v4mask[0] = v6[0] = 0;
    if (getifaddrs(&list))
        return;
    for (a = list; a; a = a->ifa_next)
        if (a->ifa_addr && !strcmp(a->ifa_name, name))
        {
            if (a->ifa_addr->sa_family == AF_INET && !v4[0])
            {
                inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_addr)->sin_addr, v4, 64);
                inet_ntop(AF_INET, &((struct sockaddr_in *)a->ifa_netmask)->sin_addr, v4mask, 64);
            }
            if (a->ifa_addr->sa_family == AF_INET6 && !v6[0])
                inet_ntop(AF_INET6, &((struct sockaddr_in6 *)a->ifa_addr)->sin6_addr, v6, 64);
        }
    freeifaddrs(list);
}

/* Interface NAME as the server numbers it: its index, its network (its index while connected, else -1), its type
   (wired or wireless above the device, 0, unknown), its state and its link speed in Mbit/s. */
static void Describe(const char *name, int32_t *id, int32_t *network_id, int32_t *type, int32_t *state, int32_t *speed)
{
    char line[64], path[300];
    int connected = ReadNet(name, "operstate", line, sizeof line) && !strcmp(line, "up");
    *id = ReadNet(name, "ifindex", line, sizeof line) ? atoi(line) : -1;
    *network_id = connected ? *id : -1;
    snprintf(path, sizeof path, "/sys/class/net/%s/wireless", name);
    *type = (access(path, F_OK) ? 1 : 2) << 8; /* NETWORKINTERFACETYPE_TYPE_WIRED or _WIRELESS */
    *state = connected;
    *speed = ReadNet(name, "speed", line, sizeof line) && atoi(line) > 0 ? atoi(line) : 0;
}

/* The interfaces of /sys/class/net with a hardware address (the loopback has none), at most max, with their MAC digits. */
static int Interfaces(char names[][256], char macs[][13], int max)
{
    char line[64];
    int count = 0;
    DIR *dir = opendir("/sys/class/net");
    struct dirent *entry;
    while (dir && count < max && (entry = readdir(dir)))
        if (entry->d_name[0] != '.' && ReadNet(entry->d_name, "address", line, sizeof line))
        {
            MacDigits(line, 0, macs[count]);
            if (strlen(macs[count]) == 12 && strcmp(macs[count], "000000000000"))
                snprintf(names[count++], 256, "%s", entry->d_name);
        }
    if (dir)
        closedir(dir);
    return count;
}

static HRESULT GetNetworkInterfaceDetails(object *self, const uint16_t *mac, uint16_t **name, int32_t *id, int32_t *network_id,
    int32_t *type, int32_t *state, uint16_t **ipv4, uint16_t **ipv6, uint16_t **gateway, uint16_t **mask, int32_t *up,
    int32_t *down, int32_t *link_mode, int32_t *band, int32_t *signal)
{
    char wanted[13], names[32][256], macs[32][13], v4[64], v6[64], v4mask[64], gw[64];
    static const uint16_t none[1];
    int i, count = Interfaces(names, macs, 32);
    MacDigits(0, mac ? mac : none, wanted);
    for (i = 0; i < count && strcmp(macs[i], wanted); i++)
        ;
    if (i == count)
        return E_INVALIDARG;
    Addresses(names[i], v4, v4mask, v6);
    Gateway(names[i], gw);
    Describe(names[i], id, network_id, type, state, up);
    *down = *up;
    *link_mode = *band = 0;
    *signal = Signal(names[i]);
    *name = AllocAscii(names[i]);
    *ipv4 = AllocAscii(v4);
    *ipv6 = AllocAscii(v6);
    *gateway = AllocAscii(gw);
    *mask = AllocAscii(v4mask);
    return S_OK;
}

/* A one-dimensional SAFEARRAY of count elements of type vt. */
static SAFEARRAY *List(uint16_t vt, uint32_t count)
{
    SAFEARRAYBOUND bound = {count, 0};
    return SafeArrayCreate(vt, 1, &bound);
}

static HRESULT GetCategoryList(object *self, SAFEARRAY **names)
{
    unsigned count = sizeof categories / sizeof categories[0];
    *names = List(VT_BSTR, count);
    for (unsigned i = 0; i < count; i++)
        ((BSTR *)(*names)->pvData)[i] = AllocAscii(categories[i].name);
    return S_OK;
}

/* The rules of a process or domain list, in its twelve lists: name, description, image name, active, interface ID, rule
   state, bandwidth used up and down, dropped up and down, average latency up and down. */
static HRESULT Rules(rule *list, int count, int16_t active_only, SAFEARRAY **lists[12])
{
    static const uint16_t types[12] = {VT_BSTR, VT_BSTR, VT_BSTR, VT_BOOL, VT_I4, VT_I4, VT_I8, VT_I8, VT_I8, VT_I8, VT_I4, VT_I4};
    if (active_only)
        count = 0;
    for (int j = 0; j < 12; j++)
        *lists[j] = List(types[j], count);
    for (int i = 0; i < count; i++)
    {
        ((BSTR *)(*lists[0])->pvData)[i] = AllocText(list[i].name);
        ((BSTR *)(*lists[1])->pvData)[i] = AllocText(list[i].filter);
        ((BSTR *)(*lists[2])->pvData)[i] = AllocText(list[i].name);
        ((int32_t *)(*lists[4])->pvData)[i] = -1;
        ((int32_t *)(*lists[5])->pvData)[i] = list[i].hidden ? 3 : 1; /* RULESTATE_HIDDEN or RULESTATE_EXISTS */
    }
    return S_OK;
}

static HRESULT GetProcessList(object *self, int16_t active_only, SAFEARRAY **a, SAFEARRAY **b, SAFEARRAY **c, SAFEARRAY **d,
    SAFEARRAY **e, SAFEARRAY **f, SAFEARRAY **g, SAFEARRAY **h, SAFEARRAY **i, SAFEARRAY **j, SAFEARRAY **k, SAFEARRAY **l)
{
    SAFEARRAY **lists[12] = {a, b, c, d, e, f, g, h, i, j, k, l};
    return Rules(process_rules, process_rule_count, active_only, lists);
}

static HRESULT GetDomainList(object *self, int16_t active_only, SAFEARRAY **a, SAFEARRAY **b, SAFEARRAY **c, SAFEARRAY **d,
    SAFEARRAY **e, SAFEARRAY **f, SAFEARRAY **g, SAFEARRAY **h, SAFEARRAY **i, SAFEARRAY **j, SAFEARRAY **k, SAFEARRAY **l)
{
    SAFEARRAY **lists[12] = {a, b, c, d, e, f, g, h, i, j, k, l};
    return Rules(0, 0, active_only, lists);
}

static HRESULT GetNetworkInterfaceList(object *self, SAFEARRAY **macs, SAFEARRAY **names, SAFEARRAY **ids, SAFEARRAY **network_ids,
    SAFEARRAY **types, SAFEARRAY **states)
{
    char found[32][256], digits[32][13], line[64];
    int count = Interfaces(found, digits, 32), speed;
    *macs = List(VT_BSTR, count);
    *names = List(VT_BSTR, count);
    *ids = List(VT_I4, count);
    *network_ids = List(VT_I4, count);
    *types = List(VT_I4, count);
    *states = List(VT_I4, count);
    for (int i = 0; i < count; i++)
    {
        ReadNet(found[i], "address", line, sizeof line);
        ((BSTR *)(*macs)->pvData)[i] = AllocAscii(line);
        ((BSTR *)(*names)->pvData)[i] = AllocAscii(found[i]);
        Describe(found[i], (int32_t *)(*ids)->pvData + i, (int32_t *)(*network_ids)->pvData + i, (int32_t *)(*types)->pvData + i,
            (int32_t *)(*states)->pvData + i, &speed);
    }
    return S_OK;
}

/* The hardware address of IP on interface NAME in /proc/net/arp; "" when it is not there. */
static void Neighbour(const char *name, const char *ip, char *text)
{
    char line[256], address[64], mac[64], iface[64];
    FILE *f = fopen("/proc/net/arp", "r");
    text[0] = 0;
    while (f && ip[0] && fgets(line, sizeof line, f))
        if (sscanf(line, "%63s %*s %*s %63s %*s %63s", address, mac, iface) == 3 && !strcmp(address, ip) && !strcmp(iface, name))
            snprintf(text, 64, "%s", mac);
    if (f)
        fclose(f);
}

static HRESULT GetNetworkInfoList(object *self, SAFEARRAY **macs, SAFEARRAY **names, SAFEARRAY **ids, SAFEARRAY **connected,
    SAFEARRAY **ipv4, SAFEARRAY **ipv6, SAFEARRAY **up, SAFEARRAY **down, SAFEARRAY **last)
{
    char found[32][256], digits[32][13], v4[64], v6[64], v4mask[64], gw[64], mac[64];
    int32_t id[32], network_id[32], type, state, speed[32];
    int count = Interfaces(found, digits, 32), n = 0;
    for (int i = 0; i < count; i++)
    {
        Describe(found[i], &id[i], &network_id[i], &type, &state, &speed[i]);
        n += network_id[i] != -1;
    }
    *macs = List(VT_BSTR, n);
    *names = List(VT_BSTR, n);
    *ids = List(VT_I4, n);
    *connected = List(VT_BOOL, n);
    *ipv4 = List(VT_BSTR, n);
    *ipv6 = List(VT_BSTR, n);
    *up = List(VT_I8, n);
    *down = List(VT_I8, n);
    *last = List(VT_I8, n);
    for (int i = 0, j = 0; i < count; i++)
        if (network_id[i] != -1)
        {
            Addresses(found[i], v4, v4mask, v6);
            Gateway(found[i], gw);
            Neighbour(found[i], gw, mac);
            ((BSTR *)(*macs)->pvData)[j] = AllocAscii(mac);
            ((BSTR *)(*names)->pvData)[j] = AllocAscii(found[i]);
            ((int32_t *)(*ids)->pvData)[j] = network_id[i];
            ((int16_t *)(*connected)->pvData)[j] = VARIANT_TRUE;
            ((BSTR *)(*ipv4)->pvData)[j] = AllocAscii(v4);
            ((BSTR *)(*ipv6)->pvData)[j] = AllocAscii(v6);
            ((int64_t *)(*up)->pvData)[j] = ((int64_t *)(*down)->pvData)[j] = speed[i] * 1000000LL;
            ((int64_t *)(*last)->pvData)[j++] = time(0);
        }
    return S_OK;
}

static void Fill(void **table)
{
    table[0] = (void *)QueryInterface;
    table[1] = (void *)AddRef;
    table[2] = (void *)Release;
    for (int i = 3; i < SLOTS; i++)
        table[i] = (void *)NotImplemented;
}

/* Method i of a dual interface sits after IUnknown's 3 and IDispatch's 4. */
#define SLOT(table, i, f) table[7 + (i)] = (void *)(f)

static void Build(void)
{
    static int built;
    if (built)
        return;
    Fill(table_bcm); Fill(table_factory); Fill(table_config); Fill(table_categories); Fill(table_rules); Fill(table_network); Fill(table_multi);
    SLOT(table_bcm, 0, Initialize); SLOT(table_bcm, 1, GetFactoryManager); SLOT(table_bcm, 2, GetVersion); SLOT(table_bcm, 3, Ping);
    SLOT(table_factory, 0, GetRulesManager); SLOT(table_factory, 1, GetCategoriesManager); SLOT(table_factory, 2, GetNetworkManager);
    SLOT(table_factory, 3, GetConfigurationManager); SLOT(table_factory, 7, GetMultiInterfaceManager);
    SLOT(table_config, 1, GetNetworkBandwidthDefaults); SLOT(table_config, 7, GetBandwidthControl); SLOT(table_config, 8, PutBandwidthControl);
    SLOT(table_categories, 2, GetCategoryRule); SLOT(table_categories, 3, SetCategoryRule);
    SLOT(table_multi, 0, GetMultiInterface); SLOT(table_multi, 1, PutMultiInterface);
    Fill(table_speed); Fill(table_service); Fill(table_file); Fill(table_activity); Fill(table_boost); Fill(table_routing);
    SLOT(table_factory, 4, GetSpeedTestManager); SLOT(table_factory, 5, GetServiceManager); SLOT(table_factory, 6, GetConfigurationFileManager);
    SLOT(table_factory, 8, GetActivityManager); SLOT(table_factory, 9, GetGroupBoostManager);
    SLOT(table_multi, 2, GetRoutingManagerType); SLOT(table_multi, 3, GetRoutingManager);
    SLOT(table_rules, 2, GetProcessRule); SLOT(table_rules, 3, SetProcessRule);
    SLOT(table_network, 2, GetNetworkInterfaceDetails);
    SLOT(table_categories, 1, GetCategoryList); SLOT(table_rules, 1, GetProcessList); SLOT(table_rules, 5, GetDomainList);
    SLOT(table_network, 0, GetNetworkInterfaceList); SLOT(table_network, 5, GetNetworkInfoList);
    built = 1;
}

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **result)
{
    Build();
    *result = 0;
    if (memcmp(clsid, &CLSID_BandwidthControlManager, sizeof(GUID)))
        return REGDB_E_CLASSNOTREG;
    return QueryInterface(&bcm, iid, result);
}
