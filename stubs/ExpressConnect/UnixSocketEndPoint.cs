// Stands in for nothing by itself: the address of a Unix socket (a file path) for System.Net.Sockets, which the
// ExpressConnect service's stand-in listens on in place of a Windows named pipe.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ExpressConnect
{
    internal sealed class UnixSocketEndPoint : EndPoint
    {
        public UnixSocketEndPoint(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public override AddressFamily AddressFamily => AddressFamily.Unix;

        public override SocketAddress Serialize()
        {
            byte[] path = Encoding.UTF8.GetBytes(Path);
            SocketAddress address = new SocketAddress(AddressFamily.Unix, 2 + path.Length + 1);
            for (int i = 0; i < path.Length; i++)
            {
                address[2 + i] = path[i];
            }

            return address;
        }

        public override EndPoint Create(SocketAddress socketAddress)
        {
            byte[] path = new byte[Math.Max(0, socketAddress.Size - 2)];
            for (int i = 0; i < path.Length; i++)
            {
                path[i] = socketAddress[2 + i];
            }

            return new UnixSocketEndPoint(Encoding.UTF8.GetString(path).TrimEnd('\0'));
        }
    }
}
