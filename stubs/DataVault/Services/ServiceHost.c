/* Stands in for the DataVault (DDV) Windows service processes DDVDataCollector.exe, DDVRulesProcessor.exe and
 * DDVCollectorSvcApi.exe: a process whose image is named after the service (as 009 looks the services up with
 * Process.GetProcessesByName), embedding Mono to run DataVaultServices.exe beside it with the service's name:
 *   DDVDataCollector [INTERVAL_SECONDS]    (built once per service name, -DSERVICE=...) */
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/mono-config.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char *argv[])
{
    char self[PATH_MAX], assemblyPath[PATH_MAX + 32];
    ssize_t length = readlink("/proc/self/exe", self, sizeof self - 1);
    if (length < 0)
        return 1;
    self[length] = 0;
    snprintf(assemblyPath, sizeof assemblyPath, "%s/DataVaultServices.exe", dirname(self));

    char *args[argc + 2];
    args[0] = assemblyPath;
    args[1] = SERVICE;
    for (int i = 1; i < argc; i++)
        args[i + 1] = argv[i];
    args[argc + 1] = NULL;

    mono_config_parse(NULL);
    MonoDomain *domain = mono_jit_init(assemblyPath);
    MonoAssembly *assembly = mono_domain_assembly_open(domain, assemblyPath);
    if (!assembly) {
        fprintf(stderr, "%s: cannot open %s\n", SERVICE, assemblyPath);
        return 1;
    }
    int code = mono_jit_exec(domain, assembly, argc + 1, args);
    mono_jit_cleanup(domain);
    return code;
}
