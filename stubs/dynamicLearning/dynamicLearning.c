/* Stands in for the vendor's dynamicLearning.dll that 035's DynamicLearningWrapper P/Invokes from
 * Plugins\AppPerformance\DynamicLearning\: DynamicLearningInit/Destroy, StartLearningEx, Pause/Resume/CancelAndDelete
 * Learning, Pause/Resume/CancelAllLearning, GetLearningData, ListAllProcessesBeingLearned, SetAppPriority,
 * Continue/StopAllLearning. While ContinueAllLearning has it running, it samples every application being learnt whose
 * process (named as given, or by its full path) runs: CPU time and threads from /proc/PID/stat, bytes read and written
 * from /proc/PID/io, resident memory from /proc/PID/statm. Each second with the process running is one sample; after
 * DYNAMIC_LEARNING_SAMPLES samples (default 30) the learning is complete and the profile parameters (MarshalMLParam)
 * computed from the samples go to the learning-completed callback. Status changes go to the status callback. Statuses
 * are 035's LearningAppStatus values (Unknown 0, Learning 1, LearningPaused 2, LearningComplete 3); the part learnt is a
 * fraction (1 = all). The learning list
 * is kept in the file DYNAMIC_LEARNING_STATE (default /tmp/dynamicLearning.state). Results are HRESULTs. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include "../native/oleaut32.h"

enum { UNKNOWN = 0, LEARNING = 1, PAUSED = 2, COMPLETE = 3 };
enum { CPU_LEARNING = 1, STORAGE_LEARNING = 2 };
#define MAX_APPS 64
#define TEXT 1024

typedef void (*StatusChanged)(const uint16_t *name, int previous, int current);
typedef int (*LearningCompleted)(const uint16_t *name, void *param);

#pragma pack(push, 1)
typedef struct
{
    uint16_t Name[260];
    unsigned char Guid[16];
    int32_t Priority;
    uint16_t ProcessName[260];
    uint16_t ProcessPath[260];
    int32_t IsGeneric;
    int32_t ThreadMultiplier;
    int32_t WorkloadType;
    double HT;
    double CpuUtilization;
    int32_t HTValid;
    int32_t StorageType;
    int32_t SuperFetch;
    int32_t CacheVMEM;
    int32_t MemoryCompression;
    int32_t PageCombining;
} MarshalMLParam;
#pragma pack(pop)

typedef struct
{
    char name[TEXT];    /* profile name, UTF-8 */
    char process[TEXT]; /* process as given: a file name or a full path */
    char path[TEXT];    /* full path of the process once seen */
    int priority, status, samples, multicore;
    double cpu, threads, io, rss;
    /* last reading of the process being sampled */
    int pid;
    unsigned long long ticks, bytes;
} App;

typedef struct
{
    int changed;
    char name[TEXT];
    int previous, current;
    int completed;
    MarshalMLParam param;
} Event;

static pthread_mutex_t _Lock = PTHREAD_MUTEX_INITIALIZER;
static App _Apps[MAX_APPS];
static int _Count;
static int _Procedure;
static StatusChanged _OnStatus;
static LearningCompleted _OnCompleted;
static pthread_t _Thread;
static volatile int _Running;

static const char *state_file(void)
{
    const char *f = getenv("DYNAMIC_LEARNING_STATE");
    return f && *f ? f : "/tmp/dynamicLearning.state";
}

static int required_samples(void)
{
    const char *s = getenv("DYNAMIC_LEARNING_SAMPLES");
    int n = s ? atoi(s) : 0;
    return n > 0 ? n : 30;
}

/* UTF-16 (BSTR) to UTF-8 and back. */
static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t o = 0;

    for (; in && *in && o + 4 < size; in++)
    {
        uint32_t c = *in;

        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80)
            out[o++] = (char)c;
        else if (c < 0x800)
            out[o++] = (char)(0xC0 | c >> 6), out[o++] = (char)(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            out[o++] = (char)(0xE0 | c >> 12), out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)),
            out[o++] = (char)(0x80 | (c & 0x3F));
        else
            out[o++] = (char)(0xF0 | c >> 18), out[o++] = (char)(0x80 | ((c >> 12) & 0x3F)),
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)), out[o++] = (char)(0x80 | (c & 0x3F));
    }
    out[o] = 0;
}

static size_t to_utf16(const char *in, uint16_t *out, size_t size)
{
    const unsigned char *s = (const unsigned char *)in;
    size_t o = 0;

    while (*s && o + 2 < size)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;

        c &= more ? 0x3F >> more : 0x7F;
        while (more-- && (*s & 0xC0) == 0x80)
            c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000)
            out[o++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10)), c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        out[o++] = (uint16_t)c;
    }
    out[o] = 0;
    return o;
}

static BSTR to_bstr(const char *text)
{
    uint16_t chars[TEXT];
    return SysAllocStringLen(chars, (uint32_t)to_utf16(text, chars, TEXT));
}

static App *find(const uint16_t *name)
{
    char n[TEXT];
    int i;

    to_utf8(name, n, sizeof n);
    for (i = 0; i < _Count; i++)
        if (strcasecmp(_Apps[i].name, n) == 0)
            return &_Apps[i];
    return NULL;
}

static void save(void)
{
    FILE *f = fopen(state_file(), "w");
    int i;

    if (!f)
        return;
    for (i = 0; i < _Count; i++)
    {
        App *a = &_Apps[i];
        fprintf(f, "%s\t%s\t%s\t%d\t%d\t%d\t%d\t%.6f\t%.6f\t%.0f\t%.0f\n", a->name, a->process, a->path[0] ? a->path : "-",
                a->priority, a->status, a->samples, a->multicore, a->cpu, a->threads, a->io, a->rss);
    }
    fclose(f);
}

static void load(void)
{
    FILE *f = fopen(state_file(), "r");
    char line[4 * TEXT];

    _Count = 0;
    if (!f)
        return;
    while (_Count < MAX_APPS && fgets(line, sizeof line, f))
    {
        App *a = &_Apps[_Count];
        char *field[11];
        int n = 0;
        char *save_ptr, *t;

        line[strcspn(line, "\n")] = 0;
        for (t = strtok_r(line, "\t", &save_ptr); t && n < 11; t = strtok_r(NULL, "\t", &save_ptr))
            field[n++] = t;
        if (n < 11)
            continue;
        memset(a, 0, sizeof *a);
        snprintf(a->name, TEXT, "%s", field[0]);
        snprintf(a->process, TEXT, "%s", field[1]);
        snprintf(a->path, TEXT, "%s", strcmp(field[2], "-") ? field[2] : "");
        a->priority = atoi(field[3]);
        a->status = atoi(field[4]);
        a->samples = atoi(field[5]);
        a->multicore = atoi(field[6]);
        a->cpu = atof(field[7]);
        a->threads = atof(field[8]);
        a->io = atof(field[9]);
        a->rss = atof(field[10]);
        _Count++;
    }
    fclose(f);
}

static void status_event(Event *e, App *a, int status)
{
    e->changed = 1;
    snprintf(e->name, TEXT, "%s", a->name);
    e->previous = a->status;
    e->current = status;
    a->status = status;
}

static void deliver(Event *e)
{
    uint16_t name[TEXT];

    to_utf16(e->name, name, TEXT);
    if (e->changed && _OnStatus)
        _OnStatus(name, e->previous, e->current);
    if (e->completed && _OnCompleted)
        _OnCompleted(name, &e->param);
}

static const char *base_name(const char *path)
{
    const char *s = strrchr(path, '/'), *b = strrchr(path, '\\');
    if (b > s)
        s = b;
    return s ? s + 1 : path;
}

/* The process of the application: its executable (/proc/PID/exe) or, for one that cannot be read, its name (comm). */
static int find_process(App *a, char *path, size_t size)
{
    DIR *d = opendir("/proc");
    struct dirent *e;
    int found = 0;
    const char *wanted = base_name(a->process);
    int full = strchr(a->process, '/') != NULL;

    if (!d)
        return 0;
    while (!found && (e = readdir(d)))
    {
        char link[300], exe[TEXT], comm[TEXT] = "";
        ssize_t n;
        FILE *f;

        if (!isdigit((unsigned char)e->d_name[0]))
            continue;
        snprintf(link, sizeof link, "/proc/%s/exe", e->d_name);
        n = readlink(link, exe, sizeof exe - 1);
        exe[n > 0 ? n : 0] = 0;
        snprintf(link, sizeof link, "/proc/%s/comm", e->d_name);
        if ((f = fopen(link, "r")))
        {
            if (fgets(comm, sizeof comm, f))
                comm[strcspn(comm, "\n")] = 0;
            fclose(f);
        }
        /* comm holds the first 15 characters of the name */
        if (full ? strcmp(exe, a->process) == 0
                 : (exe[0] && strcasecmp(base_name(exe), wanted) == 0) ||
                   (comm[0] && strncasecmp(comm, wanted, 15) == 0 && strlen(comm) == (strlen(wanted) < 15 ? strlen(wanted) : 15)))
        {
            found = atoi(e->d_name);
            snprintf(path, size, "%s", exe[0] ? exe : a->process);
        }
    }
    closedir(d);
    return found;
}

static int read_stat(int pid, unsigned long long *ticks, int *threads)
{
    char file[64], line[4096], *p;
    unsigned long long utime, stime;
    FILE *f;

    snprintf(file, sizeof file, "/proc/%d/stat", pid);
    if (!(f = fopen(file, "r")))
        return 0;
    p = fgets(line, sizeof line, f);
    fclose(f);
    if (!p || !(p = strrchr(line, ')')))
        return 0;
    /* after "pid (comm)": state is field 3, utime 14, stime 15, num_threads 20 */
    if (sscanf(p + 2, "%*c %*d %*d %*d %*d %*d %*u %*u %*u %*u %*u %llu %llu %*d %*d %*d %*d %d", &utime, &stime, threads) != 3)
        return 0;
    *ticks = utime + stime;
    return 1;
}

static unsigned long long read_io(int pid)
{
    char file[64], line[256];
    unsigned long long total = 0, v;
    FILE *f;

    snprintf(file, sizeof file, "/proc/%d/io", pid);
    if (!(f = fopen(file, "r")))
        return 0;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "read_bytes: %llu", &v) == 1 || sscanf(line, "write_bytes: %llu", &v) == 1)
            total += v;
    fclose(f);
    return total;
}

static double read_rss(int pid)
{
    char file[64];
    unsigned long pages = 0;
    FILE *f;

    snprintf(file, sizeof file, "/proc/%d/statm", pid);
    if (!(f = fopen(file, "r")))
        return 0;
    if (fscanf(f, "%*s %lu", &pages) != 1)
        pages = 0;
    fclose(f);
    return (double)pages * sysconf(_SC_PAGESIZE);
}

static void complete(App *a, Event *e)
{
    MarshalMLParam *p = &e->param;
    long cpus = sysconf(_SC_NPROCESSORS_ONLN);
    double n = a->samples ? a->samples : 1, cpu = a->cpu / n / (cpus > 0 ? cpus : 1);
    double memory = (double)sysconf(_SC_PHYS_PAGES) * sysconf(_SC_PAGESIZE);
    char lower[TEXT];
    FILE *r;
    int i;

    status_event(e, a, COMPLETE);
    e->completed = 1;
    memset(p, 0, sizeof *p);
    to_utf16(a->name, p->Name, 260);
    if ((r = fopen("/dev/urandom", "r")))
    {
        if (fread(p->Guid, 1, 16, r) != 16)
            memset(p->Guid, 0x5A, 16);
        fclose(r);
    }
    p->Guid[7] = (p->Guid[7] & 0x0F) | 0x40; /* version 4: Data3's high byte, little-endian */
    p->Guid[8] = (p->Guid[8] & 0x3F) | 0x80;
    p->Priority = a->priority;
    snprintf(lower, sizeof lower, "%s", base_name(a->process));
    for (i = 0; lower[i]; i++)
        lower[i] = (char)tolower((unsigned char)lower[i]);
    to_utf16(lower, p->ProcessName, 260);
    to_utf16(a->path[0] ? a->path : a->process, p->ProcessPath, 260);
    p->IsGeneric = 0;
    p->ThreadMultiplier = a->threads / n >= 1.5 ? (int)(a->threads / n + 0.5) : 1;
    p->HT = a->multicore / n;
    p->HTValid = 1;
    p->CpuUtilization = cpu;
    /* workload type: 1 light, 2 medium, 3 heavy use of the processors */
    p->WorkloadType = cpu >= 0.5 ? 3 : cpu >= 0.15 ? 2 : 1;
    if (_Procedure & STORAGE_LEARNING)
    {
        /* storage: an application that reads or writes more than 1 MB/s keeps SuperFetch and the VMEM cache on;
           one with more than a quarter of the memory resident is kept away from memory compression and page combining */
        p->StorageType = a->io / n > 1048576.0;
        p->SuperFetch = p->StorageType;
        p->CacheVMEM = p->StorageType;
        p->MemoryCompression = memory > 0 && a->rss < memory / 4;
        p->PageCombining = p->MemoryCompression;
    }
}

static void sample(Event *events, int *count)
{
    int i;

    for (i = 0; i < _Count; i++)
    {
        App *a = &_Apps[i];
        char path[TEXT];
        unsigned long long ticks, bytes;
        int threads, pid;

        if (a->status != LEARNING)
            continue;
        if (!(pid = find_process(a, path, sizeof path)) || !read_stat(pid, &ticks, &threads))
        {
            a->pid = 0;
            continue;
        }
        bytes = read_io(pid);
        if (pid == a->pid)
        {
            double used = (double)(ticks - a->ticks) / sysconf(_SC_CLK_TCK);

            snprintf(a->path, TEXT, "%s", path);
            a->samples++;
            a->cpu += used;
            a->multicore += used > 1.0;
            a->threads += threads;
            a->io += (double)(bytes - a->bytes);
            if (read_rss(pid) > a->rss)
                a->rss = read_rss(pid);
            if (a->samples >= required_samples())
                complete(a, &events[(*count)++]);
        }
        a->pid = pid;
        a->ticks = ticks;
        a->bytes = bytes;
    }
}

static void *learn(void *unused)
{
    (void)unused;
    while (_Running)
    {
        Event events[MAX_APPS];
        int count = 0, i;

        memset(events, 0, sizeof events);
        pthread_mutex_lock(&_Lock);
        sample(events, &count);
        if (count)
            save();
        pthread_mutex_unlock(&_Lock);
        for (i = 0; i < count; i++)
            deliver(&events[i]);
        sleep(1);
    }
    return NULL;
}

int DynamicLearningInit(const char *dpoMonitorDllPath, int learningProcedure, StatusChanged onStatus, LearningCompleted onCompleted)
{
    (void)dpoMonitorDllPath;
    pthread_mutex_lock(&_Lock);
    _Procedure = learningProcedure;
    _OnStatus = onStatus;
    _OnCompleted = onCompleted;
    load();
    pthread_mutex_unlock(&_Lock);
    return 1;
}

void StopAllLearning(void)
{
    if (_Running)
    {
        _Running = 0;
        pthread_join(_Thread, NULL);
    }
}

void ContinueAllLearning(void)
{
    if (!_Running)
    {
        _Running = 1;
        if (pthread_create(&_Thread, NULL, learn, NULL) != 0)
            _Running = 0;
    }
}

int DynamicLearningDestroy(void)
{
    StopAllLearning();
    pthread_mutex_lock(&_Lock);
    _OnStatus = NULL;
    _OnCompleted = NULL;
    pthread_mutex_unlock(&_Lock);
    return 1;
}

HRESULT StartLearningEx(BSTR name, BSTR process, int priority, int forceRestart)
{
    Event e;
    App *a;

    if (!name || !*name || !process || !*process)
        return E_INVALIDARG;
    memset(&e, 0, sizeof e);
    pthread_mutex_lock(&_Lock);
    a = find(name);
    if (a && !forceRestart)
    {
        pthread_mutex_unlock(&_Lock);
        return E_FAIL;
    }
    if (!a)
    {
        if (_Count == MAX_APPS)
        {
            pthread_mutex_unlock(&_Lock);
            return E_FAIL;
        }
        a = &_Apps[_Count++];
        memset(a, 0, sizeof *a);
        to_utf8(name, a->name, TEXT);
    }
    to_utf8(process, a->process, TEXT);
    a->path[0] = 0;
    a->priority = priority;
    a->samples = a->multicore = a->pid = 0;
    a->cpu = a->threads = a->io = a->rss = 0;
    status_event(&e, a, LEARNING);
    save();
    pthread_mutex_unlock(&_Lock);
    deliver(&e);
    return S_OK;
}

/* Moves one application (name) or all (NULL) from one status to another. */
static HRESULT change(BSTR name, int from, int to)
{
    Event events[MAX_APPS];
    int count = 0, i;
    HRESULT hr = name ? E_FAIL : S_OK;

    memset(events, 0, sizeof events);
    pthread_mutex_lock(&_Lock);
    for (i = 0; i < _Count; i++)
    {
        App *a = &_Apps[i];

        if (name && a != find(name))
            continue;
        if (a->status == from)
        {
            status_event(&events[count++], a, to);
            a->pid = 0;
            hr = S_OK;
        }
    }
    save();
    pthread_mutex_unlock(&_Lock);
    for (i = 0; i < count; i++)
        deliver(&events[i]);
    return hr;
}

HRESULT PauseLearning(BSTR name)
{
    return name ? change(name, LEARNING, PAUSED) : E_INVALIDARG;
}

HRESULT ResumeLearning(BSTR name)
{
    return name ? change(name, PAUSED, LEARNING) : E_INVALIDARG;
}

HRESULT PauseAllLearning(void)
{
    return change(NULL, LEARNING, PAUSED);
}

HRESULT ResumeAllLearning(void)
{
    return change(NULL, PAUSED, LEARNING);
}

static HRESULT remove_apps(BSTR name)
{
    HRESULT hr = name ? E_FAIL : S_OK;
    int i;

    pthread_mutex_lock(&_Lock);
    for (i = 0; i < _Count;)
    {
        if (!name || &_Apps[i] == find(name))
        {
            memmove(&_Apps[i], &_Apps[i + 1], (size_t)(_Count - i - 1) * sizeof(App));
            _Count--;
            hr = S_OK;
        }
        else
            i++;
    }
    save();
    pthread_mutex_unlock(&_Lock);
    return hr;
}

HRESULT CancelAndDeleteLearning(BSTR name)
{
    return name ? remove_apps(name) : E_INVALIDARG;
}

HRESULT CancelAllLearning(void)
{
    return remove_apps(NULL);
}

HRESULT GetLearningData(BSTR name, BSTR *processFullPath, int *status, double *percentLearned, int *priority)
{
    App *a;
    int required = required_samples();

    if (!name || !processFullPath || !status || !percentLearned || !priority)
        return E_INVALIDARG;
    pthread_mutex_lock(&_Lock);
    a = find(name);
    if (!a)
    {
        pthread_mutex_unlock(&_Lock);
        *processFullPath = NULL;
        return E_FAIL;
    }
    *processFullPath = to_bstr(a->path[0] ? a->path : a->process);
    *status = a->status;
    *percentLearned = a->status == COMPLETE ? 1.0 : (double)(a->samples < required ? a->samples : required) / required;
    *priority = a->priority;
    pthread_mutex_unlock(&_Lock);
    return S_OK;
}

HRESULT ListAllProcessesBeingLearned(int maxAppLimit, SAFEARRAY **names)
{
    SAFEARRAYBOUND bound = { 0, 0 };
    int32_t i;

    if (!names || maxAppLimit < 0)
        return E_INVALIDARG;
    pthread_mutex_lock(&_Lock);
    bound.cElements = (uint32_t)(_Count < maxAppLimit ? _Count : maxAppLimit);
    *names = SafeArrayCreate(VT_BSTR, 1, &bound);
    for (i = 0; *names && i < (int32_t)bound.cElements; i++)
    {
        BSTR b = to_bstr(_Apps[i].name);
        SafeArrayPutElement(*names, &i, b);
        SysFreeString(b);
    }
    pthread_mutex_unlock(&_Lock);
    return *names ? S_OK : E_FAIL;
}

HRESULT SetAppPriority(SAFEARRAY *names, SAFEARRAY *priorities)
{
    int32_t low, high, i;
    HRESULT hr = S_OK;

    if (SafeArrayGetLBound(names, 1, &low) != S_OK || SafeArrayGetUBound(names, 1, &high) != S_OK)
        return E_INVALIDARG;
    pthread_mutex_lock(&_Lock);
    for (i = low; i <= high; i++)
    {
        BSTR *name;
        int32_t *priority;
        App *a;

        if (SafeArrayPtrOfIndex(names, &i, (void **)&name) != S_OK ||
            SafeArrayPtrOfIndex(priorities, &i, (void **)&priority) != S_OK || !(a = find(*name)))
        {
            hr = E_INVALIDARG;
            continue;
        }
        a->priority = *priority;
    }
    save();
    pthread_mutex_unlock(&_Lock);
    return hr;
}
