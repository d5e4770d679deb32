/* Stands in for the vendor's perfCounterWrapper.dll (009 loads it from Plugins\Analytics\PerfCounterWrapper): collects
   the per-process performance counters of this machine from /proc and reports, per sample, the processes with the most
   CPU (% of one CPU over the interval), memory (resident MB), disk read and disk write (KB/s; /proc/PID/io, where
   readable). There are no GPU counters here: their lists stay empty.
   StartCollectPerformanceCounter(timeout) samples every $PERFCOUNTERWRAPPER_INTERVAL seconds (60) in a thread until
   StopCollectPerformanceCounter or until timeout seconds have passed (0: no end); the samples stay until the next start.
   GetTopPerformance_OpenReport snapshots them, GetTopPerformance_GetData(index, …) fills each array of the caller with
   up to TOP entries (BSTR name, double value; the caller's arrays hold 5) and the sample's time, ReleaseReport drops
   the snapshot. Times are "yyyy-MM-dd HH:mm:ss", local time. Results: 0 success, -1 failure. */
#include <ctype.h>
#include <dirent.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define TOP 5
#define KINDS 6 /* cpu, memory, gpu, gpu memory, disk read, disk write */
#define MAX_PROCS 4096

typedef struct { uint16_t *name; double value; } ProcessInfo; /* BSTR, double as 009's ProcessInfo */
typedef struct { char name[64]; double value; } entry;
typedef struct { time_t at; int count[KINDS]; entry top[KINDS][TOP]; } sample;
typedef struct { int pid; unsigned long long ticks, read, write; } previous;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_t thread;
static int running, stop_requested;
static unsigned timeout_seconds;
static sample *samples, *report;
static int sample_count, report_count, report_open;
static time_t started, stopped;

/* A BSTR as Mono reads and frees one: 4-byte byte length, UTF-16, 0. */
static uint16_t *bstr(const char *s)
{
    size_t n = strlen(s);
    uint32_t *p = malloc(4 + 2 * n + 2);
    uint16_t *w = (uint16_t *)(p + 1);
    *p = (uint32_t)(2 * n);
    for (size_t i = 0; i < n; i++)
        w[i] = (unsigned char)s[i];
    w[n] = 0;
    return w;
}

static void format_time(time_t t, char *out)
{
    struct tm tm;
    localtime_r(&t, &tm);
    strftime(out, 20, "%Y-%m-%d %H:%M:%S", &tm);
}

static void insert(entry *top, int *count, const char *name, double value)
{
    if (value <= 0)
        return;
    int i = *count < TOP ? (*count)++ : TOP;
    if (i == TOP && value <= top[TOP - 1].value)
        return;
    if (i == TOP)
        i = TOP - 1;
    while (i > 0 && top[i - 1].value < value)
    {
        top[i] = top[i - 1];
        i--;
    }
    snprintf(top[i].name, sizeof top[i].name, "%s", name);
    top[i].value = value;
}

static int read_process(int pid, char *name, unsigned long long *ticks, double *rss_mb, unsigned long long *read, unsigned long long *write)
{
    char path[64], buffer[1024];
    snprintf(path, sizeof path, "/proc/%d/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    size_t n = fread(buffer, 1, sizeof buffer - 1, f);
    fclose(f);
    buffer[n] = 0;
    char *open = strchr(buffer, '('), *close = strrchr(buffer, ')');
    if (!open || !close)
        return 0;
    snprintf(name, 64, "%.*s", (int)(close - open - 1), open + 1);
    unsigned long long utime, stime;
    long rss;
    /* after ")": state ppid pgrp session tty tpgid flags minflt cminflt majflt cmajflt utime stime … (rss is field 24) */
    if (sscanf(close + 2, "%*c %*d %*d %*d %*d %*d %*u %*u %*u %*u %*u %llu %llu %*d %*d %*d %*d %*d %*d %*u %*u %ld", &utime, &stime, &rss) != 3)
        return 0;
    *ticks = utime + stime;
    *rss_mb = rss * (double)sysconf(_SC_PAGESIZE) / (1024 * 1024);
    *read = *write = 0;
    snprintf(path, sizeof path, "/proc/%d/io", pid);
    if ((f = fopen(path, "r")))
    {
        while (fgets(buffer, sizeof buffer, f))
        {
            sscanf(buffer, "read_bytes: %llu", read);
            sscanf(buffer, "write_bytes: %llu", write);
        }
        fclose(f);
    }
    return 1;
}

static previous last[MAX_PROCS];
static int last_count;
static time_t last_at;

static void take_sample(void)
{
    static previous now[MAX_PROCS];
    int now_count = 0;
    sample s = {0};
    s.at = time(NULL);
    double seconds = last_at ? difftime(s.at, last_at) : 0;
    long hz = sysconf(_SC_CLK_TCK);
    DIR *proc = opendir("/proc");
    struct dirent *d;
    while (proc && (d = readdir(proc)) && now_count < MAX_PROCS)
    {
        if (!isdigit((unsigned char)d->d_name[0]))
            continue;
        int pid = atoi(d->d_name);
        char name[64];
        double rss;
        previous p = {pid};
        if (!read_process(pid, name, &p.ticks, &rss, &p.read, &p.write))
            continue;
        now[now_count++] = p;
        insert(s.top[1], &s.count[1], name, rss);
        for (int i = 0; seconds > 0 && i < last_count; i++)
        {
            if (last[i].pid != pid)
                continue;
            insert(s.top[0], &s.count[0], name, 100.0 * (p.ticks - last[i].ticks) / hz / seconds);
            insert(s.top[4], &s.count[4], name, (p.read - last[i].read) / 1024.0 / seconds);
            insert(s.top[5], &s.count[5], name, (p.write - last[i].write) / 1024.0 / seconds);
            break;
        }
    }
    if (proc)
        closedir(proc);
    memcpy(last, now, sizeof(previous) * now_count);
    last_count = now_count;
    last_at = s.at;

    pthread_mutex_lock(&lock);
    samples = realloc(samples, sizeof(sample) * (sample_count + 1));
    samples[sample_count++] = s;
    pthread_mutex_unlock(&lock);
}

static void *collect(void *unused)
{
    /* The host's runtime handles the process's signals on its own threads, not on this one. */
    sigset_t all;
    sigfillset(&all);
    pthread_sigmask(SIG_BLOCK, &all, NULL);
    const char *setting = getenv("PERFCOUNTERWRAPPER_INTERVAL");
    int interval = setting && atoi(setting) > 0 ? atoi(setting) : 60;
    for (;;)
    {
        take_sample();
        for (int waited = 0; waited < interval; waited++)
        {
            pthread_mutex_lock(&lock);
            int done = stop_requested || (timeout_seconds && time(NULL) - started >= timeout_seconds);
            pthread_mutex_unlock(&lock);
            if (done)
                return NULL;
            sleep(1);
        }
    }
}

int StartCollectPerformanceCounter(unsigned timeout)
{
    pthread_mutex_lock(&lock);
    if (running)
    {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    free(samples);
    samples = NULL;
    sample_count = last_count = 0;
    last_at = 0;
    stop_requested = 0;
    timeout_seconds = timeout;
    started = time(NULL);
    stopped = 0;
    running = 1;
    pthread_mutex_unlock(&lock);
    return pthread_create(&thread, NULL, collect, NULL) ? -1 : 0;
}

int StopCollectPerformanceCounter(void)
{
    pthread_mutex_lock(&lock);
    if (!running)
    {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    stop_requested = 1;
    pthread_mutex_unlock(&lock);
    pthread_join(thread, NULL);
    running = 0;
    stopped = time(NULL);
    return 0;
}

int GetTopPerformance_OpenReport(unsigned *size, uint16_t **start, uint16_t **end)
{
    char text[20];
    pthread_mutex_lock(&lock);
    if (report_open || !sample_count)
    {
        pthread_mutex_unlock(&lock);
        return -1;
    }
    report = malloc(sizeof(sample) * sample_count);
    memcpy(report, samples, sizeof(sample) * sample_count);
    report_count = sample_count;
    report_open = 1;
    pthread_mutex_unlock(&lock);
    *size = report_count;
    format_time(started, text);
    *start = bstr(text);
    format_time(stopped ? stopped : time(NULL), text);
    *end = bstr(text);
    return 0;
}

static void fill(ProcessInfo *out, unsigned *size, const sample *s, int kind)
{
    *size = s->count[kind];
    for (int i = 0; i < s->count[kind]; i++)
    {
        out[i].name = bstr(s->top[kind][i].name);
        out[i].value = s->top[kind][i].value;
    }
}

int GetTopPerformance_GetData(unsigned index, ProcessInfo *cpu, unsigned *cpu_size, ProcessInfo *memory, unsigned *memory_size,
    ProcessInfo *gpu, unsigned *gpu_size, ProcessInfo *gpu_memory, unsigned *gpu_memory_size, ProcessInfo *read,
    unsigned *read_size, ProcessInfo *write, unsigned *write_size, uint16_t **sampling_time)
{
    char text[20];
    if (!report_open || index >= (unsigned)report_count)
        return -1;
    const sample *s = &report[index];
    fill(cpu, cpu_size, s, 0);
    fill(memory, memory_size, s, 1);
    fill(gpu, gpu_size, s, 2);
    fill(gpu_memory, gpu_memory_size, s, 3);
    fill(read, read_size, s, 4);
    fill(write, write_size, s, 5);
    format_time(s->at, text);
    *sampling_time = bstr(text);
    return 0;
}

int GetTopPerformance_ReleaseReport(void)
{
    if (!report_open)
        return -1;
    free(report);
    report = NULL;
    report_open = 0;
    return 0;
}
