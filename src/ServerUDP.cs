using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// UDP link to the game's server: sends ASCII strings from one local socket and collects the
/// replies that come back to it. The server address is read from the environment variable
/// SERVER_UDP_IP; without it no socket is opened and nothing is sent.
/// </summary>
internal class ServerUDP
{
    internal const string addressSetting = "SERVER_UDP_IP";

    UdpClient client;
    IPAddress server;

    internal ServerUDP(int port)
    {
        try
        {
            if (!IPAddress.TryParse(Environment.GetEnvironmentVariable(addressSetting) ?? string.Empty, out server))
                return;
            // A server on this machine is answered on the loopback side only.
            client = new UdpClient(new IPEndPoint(IPAddress.IsLoopback(server) ? IPAddress.Loopback : IPAddress.Any, port));
        }
        catch (Exception e)
        {
            Debug.LogError("ServerUDP fail: " + e);
        }
    }

    internal void SendString(string text, int port)
    {
        if (client == null)
            return;
        try
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            client.Send(bytes, bytes.Length, new IPEndPoint(server, port));
        }
        catch (Exception e)
        {
            Debug.LogError("ServerUDP send fail: " + e);
        }
    }

    /// <summary>
    /// The replies received since the last call, or null when there are none.
    /// </summary>
    internal List<string> GetNewMessages()
    {
        List<string> ret = null;
        try
        {
            while (client != null && client.Available > 0)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] bytes = client.Receive(ref from);
                if (ret == null)
                    ret = new List<string>();
                ret.Add(Encoding.ASCII.GetString(bytes));
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ServerUDP receive fail: " + e);
        }
        return ret;
    }

    internal void Destroy()
    {
        if (client != null)
            client.Close();
        client = null;
    }
}
