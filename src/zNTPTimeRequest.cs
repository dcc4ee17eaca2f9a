/*
 * Fetches the current UTC time from a fixed list of NTP servers, with one UDP request each.
 * AsyncQueryNTP starts one thread per server. Under the shared lock, the first reply stored in
 * m_Fetched is posted to the captured SynchronizationContext, and a null result is posted once
 * every server has failed. SyncQueryNTP asks the servers one after another on the calling thread
 * and hands its callback the first stored time, or null. getWebTimeUTC_Inner does the request and
 * the conversion for both paths.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class zNTPTimeRequest
{
    public delegate void QueryNTPResultCallback(System.Object result);
    QueryNTPResultCallback m_QueryCallback;
    // Stores all time requests
    List<DateTime> m_Fetched = new List<DateTime>();
    List<bool> m_FailedList = new List<bool>();
    object locker = new object();

    /// <summary>
    /// Reverses the byte order of the low 32 bits, so 0x11223344 becomes 0x44332211. A big-endian
    /// NTP field read with BitConverter on a little-endian machine then comes out as its numeric
    /// value.
    /// </summary>
    private static uint swapEndian(ulong x)
    {
        return (uint)(((x & 0x000000ff) << 24) +
            ((x & 0x0000ff00) << 8) +
            ((x & 0x00ff0000) >> 8) +
            ((x & 0xff000000) >> 24));
    }

    static string[] s_all_ntp_server_list = new string[] {
        "asia.pool.ntp.org", "time.google.com", "ntp1.aliyun.com", "ntp2.aliyun.com"
    };

    public void AsyncQueryNTP(QueryNTPResultCallback callback)
    {

        m_QueryCallback = callback;
        // Must be called on the main thread so that results posted later by the workers reach the
        // callback there; this field is static and shared by all instances.
        mainThreadContext = SynchronizationContext.Current;
        lock (locker)
        {
            m_Fetched.Clear();
            m_FailedList.Clear();
        }
        foreach (string one in s_all_ntp_server_list)
        {
            Thread thread = new Thread(async_getWebTime_Inner);
            thread.Start(one);
        }
    }
    public void SyncQueryNTP(QueryNTPResultCallback callback)
    {
        foreach (string one in s_all_ntp_server_list)
        {
            // Runs on the calling thread; each attempt can block for the DNS lookup plus up to the
            // 3-second receive timeout.
            getWebTimeUTC_Inner(one, false);
            if (m_Fetched.Count > 0)
            {
                Debug.Log(string.Format("received! " + one + " " + m_Fetched[0].ToString()));
                callback(m_Fetched[0]);
                return;
            }
        }

        callback(null);
    }

    static SynchronizationContext mainThreadContext = null;

    public void OnInvokeFromThread(System.Object obj)
    {
        if (m_QueryCallback != null)
        {
            m_QueryCallback(obj);
        }
    }
    public void async_getWebTime_Inner(System.Object ntpServer)
    {
        getWebTimeUTC_Inner(ntpServer, true);
    }
    public void getWebTimeUTC_Inner(System.Object ntpServer, bool bThread)
    {
        try
        {
            //NTP message size - 16 bytes of the digest (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

            // The UDP port number assigned to NTP is 123

            IPEndPoint ipEndPoint = new IPEndPoint(Dns.GetHostEntry(ntpServer.ToString()).AddressList[0], 123);
            //NTP uses UDP
            using Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

            socket.Connect(ipEndPoint);
            //Stops code hang if NTP is blocked
            socket.ReceiveTimeout = 3000;

            socket.Send(ntpData);
            // On timeout Receive throws, and the catch below counts this server as failed.
            socket.Receive(ntpData);
            socket.Close();

            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."

            //Get the seconds part
            ulong intPart = BitConverter.ToUInt32(ntpData, 40);
            //Get the seconds fraction
            ulong fractPart = BitConverter.ToUInt32(ntpData, 44);

            System.Object locker_m_Fetched = locker;
            bool lockflag = false;
            try
            {
                // lockflag becomes true only once the lock is taken, so the finally releases it
                // only then, including after the early return.
                Monitor.Enter(locker_m_Fetched, ref lockflag);
                //Convert From big-endian to little-endian
                if (m_Fetched.Count > 0)
                {
                    // Another server has already answered; later replies are dropped so that the
                    // result is posted only once.
                    return;
                }
                {
                    intPart = swapEndian(intPart);
                    fractPart = swapEndian(fractPart);

                    // Seconds become milliseconds, and the 32-bit fraction is scaled by 1000 /
                    // 2^32, so a fraction of 0x80000000 adds 500 ms.
                    var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    //**UTC** time
                    var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
                    m_Fetched.Add(networkDateTime);

                    if (bThread)
                    {
                        if (m_Fetched.Count > 0)
                        {
                            Debug.Log(string.Format("received! " + ntpServer + " " + m_Fetched[0].ToString()));
                            mainThreadContext.Post(OnInvokeFromThread, m_Fetched[0]);
                        }
                        else if (m_FailedList.Count >= s_all_ntp_server_list.Length)
                        {
                            mainThreadContext.Post(OnInvokeFromThread, null);
                        }
                    }
                }
            }
            finally
            {
                // 确认它已被解锁。
                if (lockflag)
                {
                    Monitor.Exit(locker_m_Fetched);
                }
            }

        }
        catch (Exception ex)
        {
            Debug.Log(string.Format("failed to get from: {0}, with error:{1}", ntpServer, ex.ToString()));

            System.Object locker_m_FailedList = locker;
            bool lockflag = false;
            try
            {
                Monitor.Enter(locker_m_FailedList, ref lockflag);
                // A null result is posted only when the failure count reaches the number of
                // servers, which cannot happen once any server has answered.
                m_FailedList.Add(false);
                if (bThread && m_FailedList.Count >= s_all_ntp_server_list.Length)
                {
                    mainThreadContext.Post(OnInvokeFromThread, null);
                }
            }
            finally
            {
                // 确认它已被解锁。
                if (lockflag)
                {
                    Monitor.Exit(locker_m_FailedList);
                }
            }
        }
    }
}
