// A stand-in for a MongoDB server, written for this project (no MongoDB server can be had here). It listens on
// 127.0.0.1, speaks the wire protocol as MongoDB.Driver uses it (the OP_QUERY handshake, OP_MSG commands, cursors)
// and keeps databases, collections, documents and indexes in memory. Commands are entries of Commands; see Commands.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    /// <summary>
    /// Accepts connections on the loopback address with one background thread per client. Each
    /// message is read as a 16-byte header plus body; OP_MSG (2013) and OP_QUERY (2004) are
    /// answered, and any other opcode gets no reply at all. Every command runs under one shared
    /// lock and its BSON reply is framed with a fresh request id. Errors come back as ok: 0; an
    /// exception other than CommandError is always reported as code 2, BadValue, whatever its
    /// cause.
    /// </summary>
    public class CommandError : Exception
    {
        public int Code { get; }
        public string CodeName { get; }
        public CommandError(int code, string codeName, string message) : base(message) { Code = code; CodeName = codeName; }
    }

    public partial class Server
    {
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly object sync = new object();
        private int requestId, current, created;

        // Port: 0 picks a free one (see Port after Start).
        public Server(int port = 27017)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            Register();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        // mono MongoServer.exe [port]; the port may also come from MONGO_STUB_PORT; default 27017.
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("MONGO_STUB_PORT"), out int p) ? p : 27017;
            var s = new Server(port);
            s.Start();
            Console.WriteLine("MongoDB stand-in listening on 127.0.0.1:" + s.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() => {
                try
                {
                    while (true)
                    {
                        var c = listener.AcceptTcpClient();
                        lock (clients) clients.Add(c);
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) foreach (var c in clients) c.Close();
        }

        private void Serve(TcpClient client)
        {
            Interlocked.Increment(ref current);
            Interlocked.Increment(ref created);
            try
            {
                var s = client.GetStream();
                byte[] head;
                while ((head = Read(s, 16)) != null)
                {
                    int id = BitConverter.ToInt32(head, 4), op = BitConverter.ToInt32(head, 12);
                    byte[] body = Read(s, BitConverter.ToInt32(head, 0) - 16);
                    byte[] reply = op == 2013 ? OpMsg(body, id) : op == 2004 ? OpQuery(body, id) : null;
                    if (reply != null) s.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception) { }
            finally
            {
                Interlocked.Decrement(ref current);
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        private static byte[] Read(Stream s, int n)
        {
            var b = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = s.Read(b, got, n - got)) == 0) return null;
            return b;
        }

        private static BsonDocument Doc(byte[] b, int pos) => BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(b, pos, BitConverter.ToInt32(b, pos)));

        // OP_MSG: flags, then sections: kind 0 is the command, kind 1 a named sequence of documents (e.g. "documents").
        private byte[] OpMsg(byte[] b, int id)
        {
            int flags = BitConverter.ToInt32(b, 0), end = b.Length - ((flags & 1) != 0 ? 4 : 0);
            BsonDocument cmd = null;
            var seqs = new List<BsonElement>();
            for (int pos = 4, size; pos < end; pos += size)
            {
                byte kind = b[pos++];
                size = BitConverter.ToInt32(b, pos);
                if (kind == 0) { cmd = Doc(b, pos); continue; }
                int z = Array.IndexOf(b, (byte)0, pos + 4);
                var docs = new BsonArray();
                for (int p = z + 1; p < pos + size; p += BitConverter.ToInt32(b, p)) docs.Add(Doc(b, p));
                seqs.Add(new BsonElement(Encoding.UTF8.GetString(b, pos + 4, z - pos - 4), docs));
            }
            foreach (var e in seqs) cmd[e.Name] = e.Value;
            byte[] res = Run(cmd.GetValue("$db", "admin").AsString, cmd);
            if ((flags & 2) != 0) return null; // moreToCome: the client wants no reply
            return Message(id, 2013, w => { w.Write(0); w.Write((byte)0); w.Write(res); });
        }

        // OP_QUERY on "db.$cmd": the handshake the driver sends first; answered with OP_REPLY.
        private byte[] OpQuery(byte[] b, int id)
        {
            int z = Array.IndexOf(b, (byte)0, 4);
            string ns = Encoding.UTF8.GetString(b, 4, z - 4);
            var q = Doc(b, z + 9);
            if (q.Contains("$query")) q = q["$query"].AsBsonDocument;
            byte[] res = Run(ns.Substring(0, ns.IndexOf('.')), q);
            return Message(id, 1, w => { w.Write(0); w.Write(0L); w.Write(0); w.Write(1); w.Write(res); });
        }

        private byte[] Message(int responseTo, int op, Action<BinaryWriter> body)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            w.Write(0); w.Write(Interlocked.Increment(ref requestId)); w.Write(responseTo); w.Write(op);
            body(w);
            w.Flush();
            byte[] a = m.ToArray();
            BitConverter.GetBytes(a.Length).CopyTo(a, 0);
            return a;
        }

        // The reply is serialized under the lock: it may hold stored documents.
        private byte[] Run(string db, BsonDocument cmd)
        {
            lock (sync) return Execute(db, cmd).ToBson();
        }

        public BsonDocument Execute(string db, BsonDocument cmd)
        {
            string name = cmd.GetElement(0).Name;
            lock (sync)
                try
                {
                    if (!Commands.TryGetValue(name, out var handler)) throw new CommandError(59, "CommandNotFound", "no such command: '" + name + "'");
                    Count(name);
                    var r = handler(db, cmd);
                    r["ok"] = 1.0;
                    return r;
                }
                catch (Exception e)
                {
                    var ce = e as CommandError;
                    return new BsonDocument { { "ok", 0.0 }, { "errmsg", e.Message }, { "code", ce?.Code ?? 2 }, { "codeName", ce?.CodeName ?? "BadValue" } };
                }
        }
    }
}
