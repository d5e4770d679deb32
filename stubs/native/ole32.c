/* Stands in for ole32.dll's CoCreateInstance (Windows COM) as Mono calls it for `new X()` of a [ComImport] class, and
   for the Killer bandwidth-control COM server behind it (the ExpressConnect Network Service) that 040 MibeNo declares:
   BandwidthControlManager (CLSID F1FF3BFC-...) and the managers its factory hands out. Each object has the method
   table of its dual interface as MibeNo orders it (IUnknown, IDispatch, then the methods; HRESULT returns, results in
   the last pointer). The server's state: its API version (Initialize accepts 5.1 only), the bandwidth-control and
   multi-interface switches, and the traffic categories with their rules (RealTime, Streaming, Default, Gaming,
   Browsing; SetCategoryRule changes one, GetCategoryRule reads it back). What 030 does not call answers E_NOTIMPL. */
#include <stdint.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct object { void **vtable; const GUID *iid; } object;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_INVALIDARG ((HRESULT)0x80070057)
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
    SLOT(table_config, 7, GetBandwidthControl); SLOT(table_config, 8, PutBandwidthControl);
    SLOT(table_categories, 2, GetCategoryRule); SLOT(table_categories, 3, SetCategoryRule);
    SLOT(table_multi, 0, GetMultiInterface); SLOT(table_multi, 1, PutMultiInterface);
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
