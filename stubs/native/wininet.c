/* Stands in for wininet.dll (Windows): InternetGetConnectedState, answered from this machine's network interfaces:
   connected through a LAN when an interface other than loopback is up and running with an IPv4 or IPv6 address;
   otherwise not connected, flagged offline. */
#include <ifaddrs.h>
#include <net/if.h>
#include <stdint.h>
#include <sys/socket.h>

#define INTERNET_CONNECTION_LAN 0x02
#define INTERNET_CONNECTION_OFFLINE 0x20
#define INTERNET_CONNECTION_CONFIGURED 0x40

int InternetGetConnectedState(uint32_t *flags, uint32_t reserved)
{
    struct ifaddrs *interfaces;
    int connected = 0;
    (void)reserved;

    if (getifaddrs(&interfaces) == 0)
    {
        for (struct ifaddrs *item = interfaces; item; item = item->ifa_next)
        {
            if (item->ifa_addr && (item->ifa_addr->sa_family == AF_INET || item->ifa_addr->sa_family == AF_INET6) &&
                (item->ifa_flags & IFF_UP) && (item->ifa_flags & IFF_RUNNING) && !(item->ifa_flags & IFF_LOOPBACK))
            {
                connected = 1;
                break;
            }
        }
        freeifaddrs(interfaces);
    }

    if (flags)
    {
        *flags = connected ? INTERNET_CONNECTION_LAN | INTERNET_CONNECTION_CONFIGURED : INTERNET_CONNECTION_OFFLINE;
    }
    return connected;
}
