// Small working replacement for the MongoDB server, written from the wire protocol and from what
// MongoDB.Driver 2.30 sends for the project's repository: the legacy isMaster handshake over OP_QUERY,
// then OP_MSG commands (hello/isMaster, insert, find, getMore, killCursors, delete, update with $set).
// Documents are kept in memory per database and collection.
// Start: `mono MongoServer.exe <port>` (listens on 127.0.0.1), or `Server.Start(port)` in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    public sealed class Server : IDisposable
    {
        const int OpReply = 1, OpQuery = 2004, OpMsg = 2013, MaxBson = 16 * 1024 * 1024;
        readonly TcpListener _listener;
        readonly List<TcpClient> _clients = new List<TcpClient>();
        readonly Dictionary<string, List<BsonDocument>> _store = new Dictionary<string, List<BsonDocument>>(); // key "db.collection"
        readonly Dictionary<long, Cursor> _cursors = new Dictionary<long, Cursor>();
        readonly object _sync = new object();
        long _nextCursor = 1;
        int _nextRequest = 1, _nextConnection = 1;

        class Cursor { public string Ns; public Queue<BsonDocument> Rest; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        Server(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MongoServer accept" }.Start();
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port, see <see cref="Port"/>).</summary>
        public static Server Start(int port) => new Server(port);

        public void Stop()
        {
            _listener.Stop();
            lock (_clients) { foreach (var c in _clients) c.Close(); _clients.Clear(); }
        }

        public void Dispose() => Stop();

        public static void Main(string[] args)
        {
            var server = Start(args.Length > 0 ? int.Parse(args[0]) : 27017);
            Console.WriteLine($"MongoServer listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // listener stopped
        }

        void Serve(TcpClient client)
        {
            int connectionId = Interlocked.Increment(ref _nextConnection);
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new BinaryReader(stream);
                    while (true)
                    {
                        int length = reader.ReadInt32(), requestId = reader.ReadInt32();
                        reader.ReadInt32();
                        int opCode = reader.ReadInt32();
                        var body = reader.ReadBytes(length - 16);
                        if (body.Length != length - 16) return;
                        byte[] reply;
                        if (opCode == OpQuery) reply = HandleQuery(body, connectionId);
                        else if (opCode == OpMsg) reply = HandleMsg(body, connectionId);
                        else return; // other opcodes are not spoken here
                        var header = new MemoryStream();
                        var w = new BinaryWriter(header);
                        w.Write(16 + reply.Length); w.Write(Interlocked.Increment(ref _nextRequest)); w.Write(requestId);
                        w.Write(opCode == OpQuery ? OpReply : OpMsg); w.Write(reply);
                        stream.Write(header.GetBuffer(), 0, (int)header.Length);
                    }
                }
            }
            catch (Exception) { } // connection closed
            finally { lock (_clients) _clients.Remove(client); }
        }

        // OP_QUERY: flags, cstring fullCollectionName, skip, numberToReturn, query document; only "<db>.$cmd" commands.
        byte[] HandleQuery(byte[] body, int connectionId)
        {
            int pos = 4;
            string ns = ReadCString(body, ref pos);
            pos += 8;
            var query = ReadDocument(body, ref pos);
            var result = Execute(ns.Substring(0, ns.IndexOf('.')), query, connectionId).ToBson();
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0); w.Write(0L); w.Write(0); w.Write(1); w.Write(result);
            return ms.ToArray();
        }

        // OP_MSG: flagBits (always 0 from the driver: no checksum, no moreToCome), sections (kind 0: the
        // command; kind 1: size, identifier, documents).
        byte[] HandleMsg(byte[] body, int connectionId)
        {
            int pos = 4;
            BsonDocument command = null;
            var sequences = new List<BsonElement>();
            while (pos < body.Length)
            {
                if (body[pos++] == 0) { command = ReadDocument(body, ref pos); continue; }
                int sectionEnd = pos + BitConverter.ToInt32(body, pos);
                pos += 4;
                string id = ReadCString(body, ref pos);
                var docs = new BsonArray();
                while (pos < sectionEnd) docs.Add(ReadDocument(body, ref pos));
                sequences.Add(new BsonElement(id, docs));
            }
            foreach (var s in sequences) command[s.Name] = s.Value;
            var result = Execute(command.GetValue("$db", "admin").AsString, command, connectionId);
            var ms = new MemoryStream();
            ms.Write(new byte[5], 0, 5); // flagBits 0, section kind 0
            var bson = result.ToBson();
            ms.Write(bson, 0, bson.Length);
            return ms.ToArray();
        }

        static string ReadCString(byte[] b, ref int pos)
        {
            int start = pos;
            while (b[pos] != 0) pos++;
            return System.Text.Encoding.UTF8.GetString(b, start, pos++ - start);
        }

        static BsonDocument ReadDocument(byte[] b, ref int pos)
        {
            int size = BitConverter.ToInt32(b, pos);
            var doc = BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(b, pos, size));
            pos += size;
            return doc;
        }

        BsonDocument Execute(string db, BsonDocument cmd, int connectionId)
        {
            string name = cmd.GetElement(0).Name;
            try
            {
                lock (_sync)
                    switch (name)
                    {
                        case "hello": case "isMaster":
                            return new BsonDocument { { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                                { "maxBsonObjectSize", MaxBson }, { "maxMessageSizeBytes", 48000000 }, { "maxWriteBatchSize", 100000 },
                                { "localTime", DateTime.UtcNow }, { "logicalSessionTimeoutMinutes", 30 }, { "connectionId", connectionId },
                                { "minWireVersion", 0 }, { "maxWireVersion", 17 }, { "readOnly", false }, { "ok", 1.0 } };
                        case "insert": return Insert(db + "." + cmd[0].AsString, cmd["documents"].AsBsonArray, cmd.GetValue("ordered", true).ToBoolean());
                        case "find": return Find(db + "." + cmd[0].AsString, cmd);
                        case "getMore": return GetMore(cmd[0].ToInt64(), cmd.GetValue("batchSize", 0).ToInt32());
                        case "killCursors": return KillCursors(cmd["cursors"].AsBsonArray);
                        case "delete": return Delete(db + "." + cmd[0].AsString, cmd["deletes"].AsBsonArray);
                        case "update": return Update(db + "." + cmd[0].AsString, cmd["updates"].AsBsonArray);
                        default: return Error(59, "CommandNotFound", $"no such command: '{name}'");
                    }
            }
            catch (Exception e) { return Error(2, "BadValue", e.Message); }
        }

        static BsonDocument Ok() => new BsonDocument("ok", 1.0);

        static BsonDocument Error(int code, string codeName, string message) =>
            new BsonDocument { { "ok", 0.0 }, { "errmsg", message }, { "code", code }, { "codeName", codeName } };

        List<BsonDocument> Collection(string ns) =>
            _store.TryGetValue(ns, out var list) ? list : (_store[ns] = new List<BsonDocument>());

        BsonDocument Insert(string ns, BsonArray documents, bool ordered)
        {
            var coll = Collection(ns);
            var errors = new BsonArray();
            int n = 0;
            for (int i = 0; i < documents.Count; i++)
            {
                var doc = documents[i].AsBsonDocument; // the driver gives every document its _id
                if (coll.Any(d => Same(d["_id"], doc["_id"])))
                {
                    errors.Add(new BsonDocument { { "index", i }, { "code", 11000 }, { "errmsg", $"E11000 duplicate key error collection: {ns} dup key: {{ _id: {doc["_id"]} }}" } });
                    if (ordered) break;
                    continue;
                }
                coll.Add(doc);
                n++;
            }
            var result = Ok().Add("n", n);
            return errors.Count > 0 ? result.Add("writeErrors", errors) : result;
        }

        BsonDocument Find(string ns, BsonDocument cmd)
        {
            var filter = cmd.GetValue("filter", new BsonDocument()).AsBsonDocument;
            var projection = cmd.GetValue("projection", new BsonDocument()).AsBsonDocument;
            var found = Collection(ns).Where(d => Matches(d, filter));
            int limit = cmd.GetValue("limit", 0).ToInt32();
            if (limit > 0) found = found.Take(limit);
            var cursor = new Cursor { Ns = ns, Rest = new Queue<BsonDocument>(found.Select(d => Project(d, projection))) };
            var batch = NextBatch(cursor, cmd.Contains("batchSize") ? cmd["batchSize"].ToInt32() : 101);
            long id = 0;
            if (cursor.Rest.Count > 0 && !cmd.GetValue("singleBatch", false).ToBoolean())
                _cursors[id = _nextCursor++] = cursor;
            return CursorReply(id, ns, "firstBatch", batch);
        }

        BsonDocument GetMore(long id, int batchSize)
        {
            if (!_cursors.TryGetValue(id, out var cursor)) return Error(43, "CursorNotFound", $"cursor id {id} not found");
            var batch = NextBatch(cursor, batchSize > 0 ? batchSize : int.MaxValue);
            if (cursor.Rest.Count == 0) { _cursors.Remove(id); id = 0; }
            return CursorReply(id, cursor.Ns, "nextBatch", batch);
        }

        static BsonArray NextBatch(Cursor cursor, int count)
        {
            var batch = new BsonArray();
            int bytes = 0;
            while (batch.Count < count && cursor.Rest.Count > 0 && (batch.Count == 0 || bytes + cursor.Rest.Peek().ToBson().Length < MaxBson))
            {
                var doc = cursor.Rest.Dequeue();
                bytes += doc.ToBson().Length;
                batch.Add(doc);
            }
            return batch;
        }

        static BsonDocument CursorReply(long id, string ns, string batchName, BsonArray batch) =>
            new BsonDocument { { "cursor", new BsonDocument { { batchName, batch }, { "id", id }, { "ns", ns } } }, { "ok", 1.0 } };

        BsonDocument KillCursors(BsonArray ids)
        {
            var killed = new BsonArray(ids.Where(i => _cursors.Remove(i.ToInt64())));
            var notFound = new BsonArray(ids.Where(i => !killed.Contains(i)));
            return new BsonDocument { { "cursorsKilled", killed }, { "cursorsNotFound", notFound }, { "cursorsAlive", new BsonArray() },
                { "cursorsUnknown", new BsonArray() }, { "ok", 1.0 } };
        }

        BsonDocument Delete(string ns, BsonArray deletes)
        {
            var coll = Collection(ns);
            int n = 0;
            foreach (BsonDocument d in deletes)
            {
                var matching = coll.Where(doc => Matches(doc, d["q"].AsBsonDocument)).ToList();
                foreach (var doc in d.GetValue("limit", 0).ToInt32() == 1 ? matching.Take(1) : matching) { coll.Remove(doc); n++; }
            }
            return Ok().Add("n", n);
        }

        // UpdateOne: each update changes the first matching document.
        BsonDocument Update(string ns, BsonArray updates)
        {
            var coll = Collection(ns);
            int n = 0, modified = 0;
            foreach (BsonDocument u in updates)
            {
                var change = u["u"].AsBsonDocument;
                if (change.Names.Any(op => op != "$set")) throw new NotSupportedException("only $set is supported in an update");
                foreach (var doc in coll.Where(doc => Matches(doc, u["q"].AsBsonDocument)).Take(1))
                {
                    n++;
                    bool changed = false;
                    foreach (var e in change.GetValue("$set", new BsonDocument()).AsBsonDocument) changed |= SetPath(doc, e.Name, e.Value);
                    if (changed) modified++;
                }
            }
            return Ok().Add("n", n).Add("nModified", modified);
        }

        // Sets a (dotted) path, creating sub-documents; true when the stored value changed.
        static bool SetPath(BsonDocument doc, string path, BsonValue value)
        {
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!doc.TryGetValue(parts[i], out var next) || !next.IsBsonDocument) doc[parts[i]] = next = new BsonDocument();
                doc = next.AsBsonDocument;
            }
            string last = parts[parts.Length - 1];
            if (doc.TryGetValue(last, out var old) && old.Equals(value)) return false;
            doc[last] = value;
            return true;
        }

        // Equality filters on top-level fields: {field: value, ...} (the driver renders Eq & Eq so).
        static bool Matches(BsonDocument doc, BsonDocument filter)
        {
            foreach (var e in filter)
            {
                if (e.Name.StartsWith("$")) throw new NotSupportedException($"unknown top level operator: {e.Name}");
                if (e.Value is BsonDocument ops && ops.ElementCount > 0 && ops.GetElement(0).Name.StartsWith("$"))
                    throw new NotSupportedException($"unknown operator: {ops.GetElement(0).Name}");
                if (!FieldEquals(doc, e.Name, e.Value)) return false;
            }
            return true;
        }

        static bool FieldEquals(BsonDocument doc, string field, BsonValue value)
        {
            if (!doc.TryGetValue(field, out var v)) return value.IsBsonNull;
            return Same(v, value) || v is BsonArray a && a.Any(x => Same(x, value));
        }

        // Numbers compare by value across Int32/Int64/Double; documents and arrays element by element.
        static bool Same(BsonValue a, BsonValue b) => a.CompareTo(b) == 0;

        // Inclusion of the listed top-level fields; the one projection sent is {_id: 1} (from Any()).
        static BsonDocument Project(BsonDocument doc, BsonDocument projection)
        {
            var result = projection.ElementCount == 0 ? doc : new BsonDocument(doc.Where(e => projection.Contains(e.Name)));
            return result.DeepClone().AsBsonDocument;
        }
    }
}
