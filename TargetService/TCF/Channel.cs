// The TCF channel to the debug back end: commands, replies and events over one TCP connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Core
{
    /// <summary>
    /// Raised for an error reply, an unknown command (N) or a lost channel.
    /// </summary>
    public class TcfException : Exception
    {
        public TcfException(string message) : base(message)
        {
        }

        /// <summary>
        /// Used for error replies that carry a numeric code; the message-only constructor leaves
        /// Code at 0.
        /// </summary>
        public TcfException(int code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// The error code of the back end's error report; 0 when it gave none.
        /// </summary>
        public int Code { get; private set; }
    }

    /// <summary>
    /// Messages are tokens separated by \0 and closed by the end-of-message marker (3, 1).
    /// Commands: C token service command args..., replies: R token error result, N token (unknown command),
    /// events: E service event args...
    /// </summary>
    public class Channel : IDisposable
    {
        /// <summary>
        /// The two bytes that close every frame; ReadMessage recognises them only as a pair, so a
        /// lone 3 inside a token is kept as data.
        /// </summary>
        public static readonly byte[] EndOfMessage = { 3, 1 };
        static readonly JavaScriptSerializer json = new JavaScriptSerializer();

        private readonly TcpClient client;
        private readonly Stream stream;
        /// <summary>
        /// Reply slots waiting for their reply, keyed by the decimal token sent with the command;
        /// guarded by locking the dictionary itself, because the reader thread removes entries.
        /// </summary>
        private readonly Dictionary<string, PendingReply> pending = new Dictionary<string, PendingReply>();
        /// <summary>
        /// Serialises token allocation and the stream write, so frames from concurrent callers
        /// never interleave.
        /// </summary>
        private readonly object sendLock = new object();
        private int nextToken;
        private volatile bool closed;
        // Events are handed to their listeners on a thread of their own, so a listener may send commands.
        private readonly System.Collections.Concurrent.BlockingCollection<Action> events = new System.Collections.Concurrent.BlockingCollection<Action>();

        public event Action<string, string, object[]> EventReceived;

        public int Timeout { get; set; }

        public Channel(string host, int port)
        {
            Timeout = 20000;
            client = new TcpClient();
            // Connect blocks and throws on failure before either thread starts; both threads are
            // background threads, so they do not keep the process alive.
            client.Connect(host, port);
            stream = client.GetStream();
            new Thread(ReadLoop) { IsBackground = true, Name = "TCF reader" }.Start();
            // The reader only enqueues events; this thread runs them one at a time, in arrival
            // order.
            new Thread(() => { foreach (Action e in events.GetConsumingEnumerable()) e(); }) { IsBackground = true, Name = "TCF events" }.Start();
        }

        public bool IsOpen
        {
            get { return !closed; }
        }

        public static string ToJson(object value)
        {
            return json.Serialize(value);
        }

        public static object FromJson(string text)
        {
            // Both an empty token and the JSON literal null come back as null; other text goes to
            // JavaScriptSerializer, which returns JSON objects as Dictionary<string, object>, the
            // form the reply readers rely on.
            return string.IsNullOrEmpty(text) || text == "null" ? null : json.DeserializeObject(text);
        }

        /// <summary>
        /// Each token is written as UTF-8 followed by a 0 byte, then the end marker; e.g. tokens C
        /// and 1 give the bytes 'C', 0, '1', 0, 3, 1.
        /// </summary>
        public static byte[] Frame(IEnumerable<string> tokens)
        {
            var buffer = new MemoryStream();
            foreach (string token in tokens)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(token);
                buffer.Write(bytes, 0, bytes.Length);
                buffer.WriteByte(0);
            }
            buffer.Write(EndOfMessage, 0, EndOfMessage.Length);
            return buffer.ToArray();
        }

        /// <summary>
        /// Reads one message; null at the end of the stream.
        /// </summary>
        public static List<string> ReadMessage(Stream input)
        {
            // A token ends at each 0. A 3 is held back for one byte: followed by 1 it ends the
            // message; otherwise it is written into the token and the current byte is handled
            // normally. Bytes after the last 0 are dropped when the marker arrives, and end of
            // stream mid-message yields null.
            var tokens = new List<string>();
            var token = new MemoryStream();
            int previous = -1;
            while (true)
            {
                int b = input.ReadByte();
                if (b < 0)
                    return null;
                if (previous == 3 && b == 1)
                    return tokens;
                if (previous == 3)
                    token.WriteByte(3);
                if (b == 0)
                {
                    tokens.Add(Encoding.UTF8.GetString(token.ToArray()));
                    token.SetLength(0);
                }
                else if (b != 3)
                {
                    token.WriteByte((byte)b);
                }
                previous = b;
            }
        }

        /// <summary>
        /// Sends a command and waits for its reply; returns the result of the reply.
        /// </summary>
        public object SendCommand(string service, string command, params object[] args)
        {
            // The slot is registered before the frame is written, so a reply that arrives at once
            // already finds it.
            var reply = new PendingReply();
            string token;
            var tokens = new List<string> { "C" };
            lock (sendLock)
            {
                if (closed)
                    throw new TcfException("Channel to the back end is closed");
                token = (++nextToken).ToString();
                lock (pending)
                    pending[token] = reply;
                tokens.Add(token);
                tokens.Add(service);
                tokens.Add(command);
                foreach (object arg in args)
                    tokens.Add(ToJson(arg));
                byte[] frame = Frame(tokens);
                stream.Write(frame, 0, frame.Length);
            }
            // On timeout the slot is dropped, so a late reply finds no entry and the reader
            // discards it.
            if (!reply.Done.WaitOne(Timeout))
            {
                lock (pending)
                    pending.Remove(token);
                throw new TcfException("No reply from the back end to " + service + "." + command);
            }
            if (reply.Unknown)
                throw new TcfException("Command not recognized by the back end: " + service + "." + command);
            // A closed channel also ends up here: Close fills Error and leaves ErrorCode at 0.
            if (reply.Error != null)
                throw new TcfException(reply.ErrorCode, reply.Error);
            return reply.Result;
        }

        private void ReadLoop()
        {
            try
            {
                List<string> message;
                while ((message = ReadMessage(stream)) != null)
                {
                    if (message.Count < 2)
                        continue;
                    switch (message[0])
                    {
                        case "R":
                        case "N":
                            PendingReply reply;
                            lock (pending)
                            {
                                // A reply whose token is not pending, e.g. one arriving after the
                                // timeout, is ignored; this continue resumes the read loop.
                                if (!pending.TryGetValue(message[1], out reply))
                                    continue;
                                pending.Remove(message[1]);
                            }
                            if (message[0] == "N")
                                reply.Unknown = true;
                            else
                            {
                                try
                                {
                                    // An error report is a text or an object with Code and Format.
                                    object error = message.Count > 2 ? FromJson(message[2]) : null;
                                    var report = error as Dictionary<string, object>;
                                    // A plain text error becomes the message. An object error
                                    // gives Format as the message and Code as the code, e.g.
                                    // {"Code":5,"Format":"Busy"} gives 5 and Busy. A missing or
                                    // null error leaves Error null, which SendCommand treats as
                                    // success.
                                    reply.Error = report == null ? (error == null ? null : error.ToString()) : Convert.ToString(report.ContainsKey("Format") ? report["Format"] : "");
                                    reply.ErrorCode = report != null && report.ContainsKey("Code") ? Convert.ToInt32(report["Code"]) : 0;
                                    reply.Result = message.Count > 3 ? FromJson(message[3]) : null;
                                }
                                catch (ArgumentException ex)
                                {
                                    reply.Error = "Malformed reply from the back end: " + ex.Message;
                                }
                            }
                            reply.Done.Set();
                            break;
                        case "E":
                            // Event tokens are E, the service, the event name, then one JSON
                            // argument each; e.g. five tokens give two arguments.
                            var args = new object[Math.Max(0, message.Count - 3)];
                            try
                            {
                                for (int i = 0; i < args.Length; i++)
                                    args[i] = FromJson(message[i + 3]);
                            }
                            catch (ArgumentException)
                            {
                                // An event with any unparsable argument is dropped entirely.
                                continue;
                            }
                            string service = message[1], name = message.Count > 2 ? message[2] : "";
                            // EventReceived is read when the queued action runs, so a handler
                            // attached after arrival but before delivery still sees the event.
                            events.Add(() => EventReceived?.Invoke(service, name, args));
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // However the loop ends, the channel is marked closed and every waiting caller is
                // released.
                Close();
            }
        }

        private void Close()
        {
            // Setting closed first makes new SendCommand calls throw; slots already pending get
            // the closed message and are woken.
            closed = true;
            lock (pending)
            {
                foreach (PendingReply reply in pending.Values)
                {
                    reply.Error = "Channel to the back end is closed";
                    reply.Done.Set();
                }
                pending.Clear();
            }
        }

        public void Dispose()
        {
            Close();
            // Close runs before the socket is closed, so waiting callers are released first; a
            // later second run of Close finds the table empty.
            client.Close();
        }

        private class PendingReply
        {
            /// <summary>
            /// Once set, the event stays signalled. The reader writes the other fields before Set,
            /// and the caller reads them after WaitOne.
            /// </summary>
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public bool Unknown;
            public string Error;
            public int ErrorCode;
            public object Result;
        }
    }
}
