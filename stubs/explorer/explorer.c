/* Stands in for the Windows desktop shell (explorer.exe) of the logged-on user: the process that 029's PlatinumProvider
   finds by its name, "explorer", to act as its user (the owner of the process) when it sends telemetry. Start it as
   that user; it only waits until it is stopped. */
#include <unistd.h>

int main(void)
{
    for (;;)
    {
        pause();
    }
}
