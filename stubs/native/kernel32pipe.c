/* Stands in for the named-pipe client functions of kernel32.dll (Windows) that ExpressConnectApi (015) calls:
   CreateFile on "\\.\pipe\NAME" connects to the Unix socket $TMPDIR/NAME (/tmp when TMPDIR is unset) where the pipe's
   server listens; each message written is sent as a 4-byte little-endian length and its bytes, so the client reads
   whole messages as in PIPE_READMODE_MESSAGE: PeekNamedPipe tells what the next message holds without waiting,
   ReadFile hands it out, ERROR_MORE_DATA while a part of it is left. GetLastError returns the error of the last call
   of this thread. ExpressConnectApi.dll.config maps its kernel32.dll imports to this library. */
#include <errno.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_BROKEN_PIPE 109
#define ERROR_MORE_DATA 234
#define MAX_HANDLES 1024

typedef struct
{
    unsigned char *data;
    uint32_t size;
    uint32_t offset;
} message;

static __thread unsigned int last_error;
static message pending[MAX_HANDLES];

static int fail(unsigned int error)
{
    last_error = error;
    return 0;
}

static int read_all(int fd, void *buffer, size_t size)
{
    size_t done = 0;
    while (done < size)
    {
        ssize_t n = recv(fd, (char *)buffer + done, size - done, 0);
        if (n <= 0)
            return 0;
        done += (size_t)n;
    }
    return 1;
}

/* The next message of the pipe, read when one has arrived (or, with wait, when it arrives); NULL when none. */
static message *next_message(intptr_t handle, int wait, int *broken)
{
    *broken = 0;
    if (handle < 0 || handle >= MAX_HANDLES)
        return NULL;
    message *m = &pending[handle];
    if (m->data)
        return m;

    struct pollfd p = {(int)handle, POLLIN, 0};
    if (!wait && poll(&p, 1, 0) <= 0)
        return NULL;
    uint32_t size;
    if (!read_all((int)handle, &size, sizeof size) || !(m->data = malloc(size ? size : 1)) || !read_all((int)handle, m->data, size))
    {
        free(m->data);
        m->data = NULL;
        *broken = 1;
        return NULL;
    }
    m->size = size;
    m->offset = 0;
    return m;
}

static intptr_t open_pipe(const char *name)
{
    const char *prefix = "\\\\.\\pipe\\";
    if (strncmp(name, prefix, strlen(prefix)) != 0)
        return fail(ERROR_FILE_NOT_FOUND) - 1;

    const char *folder = getenv("TMPDIR");
    struct sockaddr_un address = {AF_UNIX, {0}};
    int fd = socket(AF_UNIX, SOCK_STREAM, 0);
    snprintf(address.sun_path, sizeof address.sun_path, "%s/%s", folder && *folder ? folder : "/tmp", name + strlen(prefix));
    if (fd < 0 || fd >= MAX_HANDLES || connect(fd, (struct sockaddr *)&address, sizeof address) != 0)
    {
        if (fd >= 0)
            close(fd);
        return fail(ERROR_FILE_NOT_FOUND) - 1;
    }
    free(pending[fd].data);
    pending[fd].data = NULL;
    return fd;
}

intptr_t CreateFileW(const uint16_t *fileName, unsigned int access, unsigned int share, void *security, unsigned int disposition, unsigned int flags, void *templateFile)
{
    char name[512];
    size_t i = 0;
    for (; fileName[i] && i < sizeof name - 1; i++)
        name[i] = fileName[i] < 128 ? (char)fileName[i] : '?';
    name[i] = 0;
    return open_pipe(name);
}

intptr_t CreateFile(const uint16_t *fileName, unsigned int access, unsigned int share, void *security, unsigned int disposition, unsigned int flags, void *templateFile)
{
    return CreateFileW(fileName, access, share, security, disposition, flags, templateFile);
}

int SetNamedPipeHandleState(intptr_t pipe, unsigned int *mode, unsigned int *maxCollectionCount, unsigned int *collectDataTimeout)
{
    return pipe >= 0 && pipe < MAX_HANDLES ? 1 : fail(ERROR_INVALID_HANDLE);
}

int WriteFile(intptr_t file, const void *buffer, int size, int *written, void *overlapped)
{
    uint32_t length = (uint32_t)size;
    *written = 0;
    if (send((int)file, &length, sizeof length, MSG_NOSIGNAL) != sizeof length || send((int)file, buffer, (size_t)size, MSG_NOSIGNAL) != size)
        return fail(errno == EBADF ? ERROR_INVALID_HANDLE : ERROR_BROKEN_PIPE);
    *written = size;
    return 1;
}

int PeekNamedPipe(intptr_t pipe, void *buffer, int size, int *read, int *available, int *leftThisMessage)
{
    int broken;
    message *m = next_message(pipe, 0, &broken);
    uint32_t left = m ? m->size - m->offset : 0;
    uint32_t n = left < (uint32_t)size ? left : (uint32_t)size;

    if (broken)
        return fail(ERROR_BROKEN_PIPE);
    if (buffer && n)
        memcpy(buffer, m->data + m->offset, n);
    *read = (int)n;
    *available = (int)left;
    *leftThisMessage = (int)left;
    return 1;
}

int ReadFile(intptr_t file, void *buffer, int size, int *read, void *overlapped)
{
    int broken;
    message *m = next_message(file, 1, &broken);
    *read = 0;
    if (!m)
        return fail(broken ? ERROR_BROKEN_PIPE : ERROR_INVALID_HANDLE);

    uint32_t left = m->size - m->offset;
    uint32_t n = left < (uint32_t)size ? left : (uint32_t)size;
    memcpy(buffer, m->data + m->offset, n);
    m->offset += n;
    *read = (int)n;
    if (m->offset < m->size)
        return fail(ERROR_MORE_DATA);
    free(m->data);
    m->data = NULL;
    return 1;
}

unsigned int GetLastError(void)
{
    return last_error;
}
