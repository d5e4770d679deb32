/* A file of a native stand-in (its state, data or log): the file the environment variable ENV names, else FILE beside
 * the library that includes this header (dladdr of a static function names the library it is compiled into). */
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *state_file(const char *env, const char *file)
{
    static char path[4096];
    const char *value = getenv(env);
    Dl_info info;
    char *slash;

    if (value && *value)
        return value;
    if (!dladdr((void *)state_file, &info) || !info.dli_fname)
        return file;
    snprintf(path, sizeof(path), "%s", info.dli_fname);
    slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof(path) - (slash ? (size_t)(slash + 1 - path) : 0), "%s", file);
    return path;
}
