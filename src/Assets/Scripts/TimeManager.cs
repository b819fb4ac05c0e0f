/*
 * Fetches network time over NTP (UDP port 123) and keeps a clock by adding the seconds counted in
 * Update since the last reply. Awake and each resume from pause start a request. StartConnection
 * runs it on a background thread, which sends the 48-byte request and starts a receive thread to
 * parse the reply. Replies touch Unity state only through UnityMainThreadDispatcher, which sets
 * clock, resets the counter and raises onTimeSet on the main thread.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static TimeManager instance;
    public string timeServer = "time.google.com";

    private DateTime clock = DateTime.MinValue;
    private float secondSinceOpen;

    public delegate void OnTimeSet(DateTime time);
    public static event OnTimeSet onTimeSet;

    bool isStarted = false;
    /// <summary>
    /// Starts true and turns false only once a reply reaches a time action; until then
    /// GetServerDate answers DateTime.MinValue at once.
    /// </summary>
    bool noConnection;

    Thread connectionThread;
    Thread receiveThread;
    private UdpClient client;
    private Action<DateTime> timeAction;

    private void Awake()
    {
        instance = this;
        noConnection = true;
        GetTimeFromNTP();
    }

    private void Start()
    {
        isStarted = true;
    }

    void Update()
    {
        secondSinceOpen += Time.deltaTime;
    }

    public void GetServerDate(Action<DateTime> callback)
    {
        if (noConnection)
        {
            if (callback != null)
            {
                callback.Invoke(DateTime.MinValue);
            }
            return;
        }
        // if we have already time from ntp send server time
        if (clock != DateTime.MinValue)
        {
            // The clock plus frame time since it was set: a reply of 12:00:00 followed by 90 s of
            // frames gives 12:01:30.
            DateTime serverTime = clock.AddSeconds(secondSinceOpen);
            if (callback != null)
            {
                callback.Invoke(serverTime);
            }
        }
        else
        { // get time from server and then send it
            // Replaces the shared timeAction, which StartConnection hands to its threads; this one
            // passes the raw reply to the callback and does not set clock.
            timeAction = (DateTime dt) =>
            {
                noConnection = false;
                UnityMainThreadDispatcher.Instance().Enqueue(() =>
                {
                    if (callback != null)
                    {
                        callback.Invoke(dt);
                    }
                });
            };
            StartConnection();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!isStarted)
            return;
        // if game is return alive
        // then get time again from server
        if (!pauseStatus)
        {
            GetTimeFromNTP();
        }
    }

    private void GetTimeFromNTP()
    {

        timeAction = (DateTime dt) =>
        {
            noConnection = false;
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                secondSinceOpen = 0f;
                clock = dt;
                if (onTimeSet != null)
                {
                    onTimeSet(dt);
                }
            });
        };
        StartConnection();
    }

    public void StartConnection()
    {
        /* create socket */
        client = new UdpClient();
        // this connection's threads keep their own socket and action: a later connection replaces the fields
        UdpClient udp = client;
        Action<DateTime> action = timeAction;
        connectionThread = new Thread(() => Connect(udp, action));
        connectionThread.IsBackground = true;
        connectionThread.Start();
    }

    void Connect(UdpClient client, Action<DateTime> timeAction)
    {
        try
        {
            System.Net.IPAddress[] addresses = Dns.GetHostEntry(timeServer).AddressList;
            // Any failure here, DNS included, is logged and closes the socket without calling the
            // time action.
            IPEndPoint ep = new IPEndPoint(addresses[0], 123);

            /* connect socket to server */
            client.Connect(ep);

            Thread connectionThread = Thread.CurrentThread;
            // The receive thread gets this thread so it can abort both after a good reply.
            receiveThread = new Thread(() => ReceiveData(client, timeAction, connectionThread));
            receiveThread.IsBackground = true;
            receiveThread.Start();

            byte[] NTPData = new byte[48];

            //LI, Version, Mode
            NTPData[0] = 0x1B;

            /* send 48 bytes to the server */
            client.Send(NTPData, 48);
        }
        catch (Exception err)
        {
            Debug.Log("error: " + err);
            client.Close();
        }
    }

    void ReceiveData(UdpClient client, Action<DateTime> timeAction, Thread connectionThread)
    {
        Thread receiveThread = Thread.CurrentThread;
        while (true)
        {
            try
            {
                IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
                // a lost answer ends the wait after 5 s
                if (!client.Client.Poll(5000000, SelectMode.SelectRead))
                {
                    throw new SocketException((int)SocketError.TimedOut);
                }
                byte[] buffer = client.Receive(ref endPoint);

                // Bytes 40–47 hold the server's transmit timestamp: seconds since 1900, then a
                // fraction in units of 1/2^32. Both are big-endian, so they are byte-swapped
                // first; a fraction of 0x80000000 adds 500 ms.
                ulong intPart = BitConverter.ToUInt32(buffer, 40);
                ulong fractPart = BitConverter.ToUInt32(buffer, 44);

                intPart = SwapEndianness(intPart);
                fractPart = SwapEndianness(fractPart);

                var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
                /* create date from miliseconds */
                var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

                // A zero timestamp decodes to 1900; it is passed on as DateTime.MinValue and the
                // loop keeps waiting.
                if (networkDateTime.Year != 1900)
                {
                    if (timeAction != null)
                    {
                        timeAction(networkDateTime);
                    }
                    /* abort threads and close socket */
                    if (client != null)
                    {
                        client.Close();
                    }
                    connectionThread.Abort();
                    receiveThread.Abort();
                    break;
                }
                else
                {
                    if (timeAction != null)
                    {
                        timeAction(DateTime.MinValue);
                    }
                }

            }
            catch (Exception err)
            {
                // Timeouts and socket errors close the socket and end the loop without calling the
                // time action.
                Debug.Log(err.ToString());
                client.Close();
                break;
            }
        }
    }

    /// <summary>
    /// Reverses the byte order of the low 32 bits, e.g. 0x11223344 becomes 0x44332211.
    /// </summary>
    static uint SwapEndianness(ulong x)
    {
        return (uint)(((x & 0x000000ff) << 24) +
                       ((x & 0x0000ff00) << 8) +
                       ((x & 0x00ff0000) >> 8) +
                       ((x & 0xff000000) >> 24));
    }
}
