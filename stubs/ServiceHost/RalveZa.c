/* Stands in for the Windows service process RalveZa.exe: a process whose image is named RalveZa (as the WMI provider's
 * Process.GetProcessesByName("RalveZa") looks for it), embedding Mono to run mono-service with the given arguments:
 *   RalveZa -d:DIR -l:LOCKFILE RalveZa.exe    (the arguments of mono-service) */
#include <mono/jit/jit.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/mono-config.h>
#include <stdio.h>

#define MONO_SERVICE "/usr/lib/mono/4.5/mono-service.exe"

int main(int argc, char *argv[])
{
    char *args[argc + 1];
    args[0] = MONO_SERVICE;
    for (int i = 1; i < argc; i++)
        args[i] = argv[i];
    args[argc] = NULL;

    mono_config_parse(NULL);
    MonoDomain *domain = mono_jit_init(MONO_SERVICE);
    MonoAssembly *assembly = mono_domain_assembly_open(domain, MONO_SERVICE);
    if (!assembly) {
        fprintf(stderr, "RalveZa: cannot open %s\n", MONO_SERVICE);
        return 1;
    }
    int code = mono_jit_exec(domain, assembly, argc, args);
    mono_jit_cleanup(domain);
    return code;
}
