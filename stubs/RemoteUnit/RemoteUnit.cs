// Stand-in for the machine's remote unit (a device), run under Mono:
//   mono RemoteUnit.exe COM3 log.txt [--bad N]
// It runs socat to make a pty pair, one end linked as COM3 in the current folder for the program,
// and answers on the other end (COM3.unit) by the protocol of Com_command.cs:
//   C0 starts the log from its first packet, C1 sends the next packet, C2 the same one again;
//   F0/E0 read the pairing settings/setup block, F1/E1 write them (result 1 when the packet's
//   check byte is right, else 0). What is written is kept in memory, zeros at start.
// log.txt holds one 32-bit log word a line, in hex; '#' starts a comment. With --bad N, log
// packet N (from 0) goes out once with a wrong check byte. SIGINT or SIGTERM stops it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

class RemoteUnit
{
    const int words_per_packet = 16;
    static readonly byte[] requests = { 0xC0, 0xC1, 0xC2, 0xF0, 0xF1, 0xE0, 0xE1 };
    // Requests are read through port and answers written through portOut: under Mono one stream
    // for both keeps the bytes it read in its buffer and sends them again before a short answer.
    static FileStream port, portOut;
    static List<byte[]> logPackets = new List<byte[]>();
    static int badPacket = -1;
    static byte[] setting = new byte[12];
    static byte[] setup = new byte[156];

    static int Main(string[] args)
    {
        string com = args[0];
        string unitLink = com + ".unit";
        List<uint> words = new List<uint>();
        foreach (string line in File.ReadAllLines(args[1]))
        {
            string word = line.Split('#')[0].Trim();
            if (word.Length > 0)
            {
                words.Add(Convert.ToUInt32(word, 16));
            }
        }
        if (args.Length > 3 && args[2] == "--bad")
        {
            badPacket = int.Parse(args[3]);
        }
        for (int i = 0; i == 0 || i < words.Count; i += words_per_packet)
        {
            int n = Math.Min(words_per_packet, words.Count - i);
            byte[] payload = new byte[n * 4];
            for (int j = 0; j < n; j++)
            {
                BitConverter.GetBytes(words[i + j]).CopyTo(payload, j * 4);
            }
            logPackets.Add(Packet(i + n < words.Count ? (byte)0xC0 : (byte)0xC1, payload));
        }

        Process socat = Process.Start(new ProcessStartInfo("socat",
            "pty,raw,echo=0,link=" + com + " pty,raw,echo=0,link=" + unitLink) { UseShellExecute = false });
        for (int i = 0; i < 50 && !(File.Exists(com) && File.Exists(unitLink)); i++)
        {
            Thread.Sleep(100);
        }
        port = new FileStream(unitLink, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        portOut = new FileStream(unitLink, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        new Thread(Serve) { IsBackground = true }.Start();
        Console.WriteLine("unit on " + com + ": " + words.Count + " log words in " + logPackets.Count + " packets");

        UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
        Syscall.kill(socat.Id, Signum.SIGTERM);
        socat.WaitForExit();
        File.Delete(com);
        File.Delete(unitLink);
        return 0;
    }

    static byte CheckByte(byte[] buf, int len)
    {
        int sum = 0;
        for (int i = 0; i < len; i++)
        {
            sum += buf[i];
        }
        return (byte)(0xff - (sum & 0xff));
    }

    static byte[] Packet(byte header, byte[] payload)
    {
        byte[] pk = new byte[payload.Length + 3];
        pk[0] = header;
        pk[1] = (byte)payload.Length;
        payload.CopyTo(pk, 2);
        pk[pk.Length - 1] = CheckByte(pk, pk.Length - 1);
        return pk;
    }

    static void Send(byte[] pk)
    {
        portOut.Write(pk, 0, pk.Length);
        portOut.Flush();
    }

    static void SendLog(int index)
    {
        byte[] pk = (byte[])logPackets[index].Clone();
        if (index == badPacket)
        {
            pk[pk.Length - 1] ^= 0xff;
            badPacket = -1;
        }
        Send(pk);
    }

    /// <summary>
    /// Stores a written block when its length and check byte are right, and answers the result.
    /// </summary>
    static void Write(byte[] pk, byte[] store)
    {
        bool ok = pk[1] == store.Length && pk[pk.Length - 1] == CheckByte(pk, pk.Length - 1);
        if (ok)
        {
            Array.Copy(pk, 2, store, 0, store.Length);
        }
        Send(Packet(pk[0], new byte[] { (byte)(ok ? 1 : 0) }));
    }

    /// <summary>
    /// Answers the program's requests until the pty goes away.
    /// </summary>
    static void Serve()
    {
        int current = 0;
        try
        {
            while (true)
            {
                int header = port.ReadByte();
                if (header < 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                if (Array.IndexOf(requests, (byte)header) < 0)
                {
                    continue;
                }
                byte[] pk = new byte[port.ReadByte() + 3];
                pk[0] = (byte)header;
                pk[1] = (byte)(pk.Length - 3);
                for (int got = 2; got < pk.Length; )
                {
                    got += port.Read(pk, got, pk.Length - got);
                }
                Console.WriteLine("request " + header.ToString("X2"));
                switch (header)
                {
                    case 0xC0: current = 0; SendLog(current); break;
                    case 0xC1: if (current < logPackets.Count - 1) { current++; SendLog(current); } break;
                    case 0xC2: SendLog(current); break;
                    case 0xF0: Send(Packet(0xF0, setting)); break;
                    case 0xF1: Write(pk, setting); break;
                    case 0xE0: Send(Packet(0xE0, setup)); break;
                    case 0xE1: Write(pk, setup); break;
                }
            }
        }
        catch (IOException)
        {
        }
    }
}
