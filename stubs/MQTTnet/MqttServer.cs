// 替身（stand-in）：这不是 MQTTnet。
// No MQTT server package for net48 is served on these machines, so this small MQTT 3.1.1 server over
// TCP stands in, shaped like the MQTTnet server API with only the members that frmMain calls. It
// does the protocol work that a publishing device needs: CONNECT (its will, user name and password
// fields are read past) and CONNACK, PUBLISH QoS 0 and 1 with PUBACK, PINGREQ/PINGRESP, DISCONNECT,
// and a dropped or silent connection. It does not route messages to subscribers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace MQTTnet
{
    public class MqttFactory
    {
        public MqttServer CreateMqttServer(MqttServerOptions options) => new MqttServer(options);
    }

    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
    }
}

namespace MQTTnet.Server
{
    public class MqttServerOptions
    {
        internal bool DefaultEndpointEnabled { get; set; }
        internal int DefaultEndpointPort { get; set; } = 1883;
    }

    public class MqttServerOptionsBuilder
    {
        private readonly MqttServerOptions options = new MqttServerOptions();

        public MqttServerOptionsBuilder WithDefaultEndpoint()
        {
            options.DefaultEndpointEnabled = true;
            return this;
        }
        public MqttServerOptionsBuilder WithDefaultEndpointPort(int port)
        {
            options.DefaultEndpointPort = port;
            return this;
        }
        public MqttServerOptions Build() => options;
    }

    public class ClientConnectedEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }
    }

    public class ClientDisconnectedEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }
    }

    public class InterceptingPublishEventArgs : EventArgs
    {
        public string ClientId { get; internal set; }
        public MqttApplicationMessage ApplicationMessage { get; internal set; }
    }

    public class MqttServer
    {
        private readonly MqttServerOptions options;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        public event Func<InterceptingPublishEventArgs, Task> InterceptingPublishAsync;
        public event Func<ClientConnectedEventArgs, Task> ClientConnectedAsync;
        public event Func<ClientDisconnectedEventArgs, Task> ClientDisconnectedAsync;

        public MqttServer(MqttServerOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Listens on every address of this machine at the default endpoint's port.
        /// </summary>
        public Task StartAsync()
        {
            if (options.DefaultEndpointEnabled)
            {
                listener = new TcpListener(IPAddress.Any, options.DefaultEndpointPort);
                listener.Start();
                new Thread(AcceptClients) { IsBackground = true }.Start();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops listening and drops every client, each of which is then reported disconnected.
        /// </summary>
        public Task StopAsync()
        {
            listener?.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
            }
            return Task.CompletedTask;
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => HandleClient(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void HandleClient(TcpClient client)
        {
            string clientId = null;
            NetworkStream stream = client.GetStream();
            try
            {
                while (true)
                {
                    int header = stream.ReadByte();
                    if (header < 0)
                        break;
                    // Remaining length: 7 bits a byte, low group first, high bit set while more follow.
                    int length = 0, multiplier = 1, digit;
                    do
                    {
                        digit = ReadBytes(stream, 1)[0];
                        length += (digit & 127) * multiplier;
                        multiplier *= 128;
                    } while ((digit & 128) != 0);
                    byte[] body = ReadBytes(stream, length);
                    int pos = 0;
                    int type = header >> 4;

                    // The first packet must be CONNECT, and only the first.
                    if ((type == 1) == (clientId != null))
                        break;
                    switch (type)
                    {
                        case 1: // CONNECT: protocol name, level, flags, keep alive, client id, then the optional fields
                            ReadString(body, ref pos);
                            pos += 2;
                            int keepAlive = body[pos] << 8 | body[pos + 1];
                            pos += 2;
                            clientId = ReadString(body, ref pos);
                            // A client silent for one and a half keep-alive periods counts as dropped.
                            if (keepAlive > 0)
                                stream.ReadTimeout = keepAlive * 1500;
                            stream.Write(new byte[] { 0x20, 0x02, 0x00, 0x00 }, 0, 4);
                            Raise(ClientConnectedAsync, new ClientConnectedEventArgs { ClientId = clientId });
                            break;
                        case 3: // PUBLISH: topic, a packet id when QoS > 0, then the payload
                            int qos = (header >> 1) & 3;
                            string topic = ReadString(body, ref pos);
                            int packetId = 0;
                            if (qos > 0)
                            {
                                packetId = body[pos] << 8 | body[pos + 1];
                                pos += 2;
                            }
                            MqttApplicationMessage message = new MqttApplicationMessage { Topic = topic, Payload = body.Skip(pos).ToArray() };
                            Raise(InterceptingPublishAsync, new InterceptingPublishEventArgs { ClientId = clientId, ApplicationMessage = message });
                            if (qos == 1)
                                stream.Write(new byte[] { 0x40, 0x02, (byte)(packetId >> 8), (byte)packetId }, 0, 4);
                            break;
                        case 12: // PINGREQ
                            stream.Write(new byte[] { 0xD0, 0x00 }, 0, 2);
                            break;
                        case 14: // DISCONNECT
                            return;
                    }
                }
            }
            catch (Exception)
            {
                // Dropped connection, read timeout or a malformed packet: the client is gone.
            }
            finally
            {
                client.Close();
                lock (clients)
                    clients.Remove(client);
                if (clientId != null)
                    Raise(ClientDisconnectedAsync, new ClientDisconnectedEventArgs { ClientId = clientId });
            }
        }

        /// <summary>
        /// A handler's failure is its own: it neither drops the client nor stops the server.
        /// </summary>
        private static void Raise<T>(Func<T, Task> handler, T args)
        {
            try
            {
                handler?.Invoke(args).Wait();
            }
            catch (Exception)
            {
            }
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new EndOfStreamException();
            }
            return buffer;
        }

        /// <summary>
        /// A UTF-8 string with its two-byte big-endian length in front.
        /// </summary>
        private static string ReadString(byte[] body, ref int pos)
        {
            int length = body[pos] << 8 | body[pos + 1];
            string value = Encoding.UTF8.GetString(body, pos + 2, length);
            pos += 2 + length;
            return value;
        }
    }
}
