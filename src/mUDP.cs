using System;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// Sends one ASCII UDP datagram to the game server address of the ServerUDP setting; errors are
/// only logged.
/// </summary>
class mUDP
{    
    public static void SendString(string data, int usePort)
    {
        try
        {
            IPAddress ip;
            Byte[] sendBytes = Encoding.ASCII.GetBytes(data);
            if (IPAddress.TryParse(Environment.GetEnvironmentVariable(ServerUDP.addressSetting), out ip))
            {
                // A new client is made per call and not closed here.
                new UdpClient().Send(sendBytes, sendBytes.Length, new IPEndPoint(ip, usePort));
            }
            Console.WriteLine("Send to " + ip + ":" + usePort);
        }
        catch (Exception e)
        {
            Console.WriteLine("----------  ERROR = Send UDP " + e);
        }
    }
}
