// Stand-in for the RTP payment terminal, a device that is not rebuilt here. It only answers the
// library's commands over TCP on 127.0.0.1 with the library's own catalogue and frames, and sends
// the replies and events it is told to; it is not a terminal.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Zalmetix.RTP.Native.Impl;
using Zalmetix.RTP.Native.Msg;

namespace RtpTerminalStandIn
{
    /// <summary>
    /// A command the stand-in received: its name and its field values by field name.
    /// </summary>
    public class ReceivedCommand
    {
        public string Name;
        public Dictionary<string, object> Fields = new Dictionary<string, object>();
    }

    /// <summary>
    /// Serves one connection at a time. Each command is answered with the -MSG of the same name:
    /// a queued answer if one was given, else the defaults (result 0, the serial number in the
    /// version, the command's own value for a field of the same name, zero or empty otherwise).
    /// </summary>
    public class TerminalStandIn : IDisposable
    {
        private readonly RtpMsgFormatLoader loader = new RtpMsgFormatLoader();
        private readonly TcpListener listener;
        private readonly string serialNumber;
        private readonly Dictionary<string, Queue<List<object>>> answers = new Dictionary<string, Queue<List<object>>>();
        private readonly object sendLock = new object();
        private Socket connection;
        private volatile bool stopped;

        /// <summary> The commands received, in order. </summary>
        public readonly BlockingCollection<ReceivedCommand> Received = new BlockingCollection<ReceivedCommand>();

        /// <summary> Starts listening on 127.0.0.1 at the port (0: any free port). </summary>
        public TerminalStandIn(int port, string serialNumber)
        {
            this.serialNumber = serialNumber;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Takes one line: "NAME-MSG v1 v2 …" queues the next answer to that command,
        /// "skip NAME-MSG" queues no answer for it, "NAME-EVT v1 v2 …" sends that event now,
        /// "close" closes the connection, "reset" resets it.
        /// </summary>
        public void Handle(string line)
        {
            line = line.Trim();
            bool skip = line.StartsWith("skip ");
            if (skip)
                line = line.Substring("skip ".Length);
            if (line == "close" || line == "reset")
            {
                if (line == "reset")
                    connection.LingerState = new LingerOption(true, 0);
                else
                    connection.Shutdown(SocketShutdown.Both);
                connection.Close();
                return;
            }
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            MsgDefinition definition = loader.GetMsgDefinitionForMsgName(name);
            if (definition == null)
                throw new ArgumentException("No message named " + name);
            List<object> values = skip ? null : parseValues(definition, space < 0 ? "" : line.Substring(space + 1));
            if (definition.Type == MsgType.EVENT)
            {
                send(new RtpFrame(loader, definition, 0, complete(definition, values, null)));
                return;
            }
            lock (answers)
            {
                if (!answers.ContainsKey(name))
                    answers[name] = new Queue<List<object>>();
                answers[name].Enqueue(values);
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            if (connection != null)
                connection.Close();
        }

        private void serve()
        {
            while (!stopped)
            {
                try
                {
                    connection = listener.AcceptSocket();
                    readCommands(new NetworkStream(connection));
                }
                catch (Exception e)
                {
                    if (!stopped)
                        Console.WriteLine(e.Message);
                }
                if (connection != null)
                    connection.Close();
            }
        }

        private void readCommands(Stream stream)
        {
            byte[] header = new byte[RtpFrameHeader.BaseSize];
            while (readFully(stream, header))
            {
                byte[] body = new byte[BitConverter.ToUInt16(header, 6)];
                if (!readFully(stream, body))
                    return;
                if ((header[4] & 0x0f) != 0x0f)
                    body = decrypt(header, body);

                MsgDefinition definition = loader.GetMsgDefinitionForMsgId(BitConverter.ToUInt16(header, 0), header[2], MsgType.COMMAND);
                var command = new ReceivedCommand { Name = definition.Name };
                var text = new StringBuilder(definition.Name);
                var reader = new BinaryReader(new MemoryStream(body));
                foreach (MsgField field in definition.Fields)
                {
                    object value = field.Decoder.decode(reader);
                    command.Fields[field.Name] = value;
                    text.Append(' ').Append(field.Name).Append('=').Append(field.Decoder.asString(value));
                }
                Console.WriteLine(text);
                Received.Add(command);
                answer(definition, header[3], command.Fields);
            }
        }

        private void answer(MsgDefinition command, byte sequenceNumber, Dictionary<string, object> commandFields)
        {
            string name = command.Name.Substring(0, command.Name.Length - "-CMD".Length) + "-MSG";
            List<object> values = new List<object>();
            lock (answers)
            {
                if (answers.ContainsKey(name) && answers[name].Count > 0)
                    values = answers[name].Dequeue();
            }
            if (values == null)
                return;
            MsgDefinition reply = loader.GetMsgDefinitionForMsgName(name);
            send(new RtpFrame(loader, reply, sequenceNumber, complete(reply, values, commandFields)));
        }

        private void send(RtpFrame frame)
        {
            lock (sendLock)
                connection.Send(frame.MessageBuffer, 0, (int)frame.Length, SocketFlags.None);
        }

        /// <summary>
        /// The given values, followed by the defaults for the fields left out.
        /// </summary>
        private object[] complete(MsgDefinition definition, List<object> given, Dictionary<string, object> commandFields)
        {
            object[] values = new object[definition.Fields.Length];
            for (int i = 0; i < values.Length; i++)
            {
                MsgField field = definition.Fields[i];
                if (i < given.Count)
                    values[i] = given[i];
                else if (field.Name == "VERSION-FLD")
                    values[i] = "serialnr=\"" + serialNumber + "\"";
                else if (commandFields != null && commandFields.ContainsKey(field.Name))
                    values[i] = commandFields[field.Name];
                else
                    values[i] = parse(field.Decoder, null);
            }
            return values;
        }

        /// <summary>
        /// Reads values in field order: a number for byte, int and uint fields, hex digits for
        /// byte-array fields, the rest of the text for a string field.
        /// </summary>
        private static List<object> parseValues(MsgDefinition definition, string text)
        {
            List<object> values = new List<object>();
            foreach (MsgField field in definition.Fields)
            {
                text = text.TrimStart();
                if (text.Length == 0)
                    break;
                if (field.Decoder.GetType().Name == "StringFieldDecoder")
                {
                    values.Add(text);
                    break;
                }
                int space = text.IndexOf(' ');
                values.Add(parse(field.Decoder, space < 0 ? text : text.Substring(0, space)));
                text = space < 0 ? "" : text.Substring(space);
            }
            return values;
        }

        /// <summary>
        /// A value of the decoder's kind read from text; null text gives zero or empty.
        /// </summary>
        private static object parse(IMsgFieldDecoder decoder, string text)
        {
            switch (decoder.GetType().Name)
            {
                case "ByteFieldDecoder":
                    return byte.Parse(text ?? "0");
                case "IntFieldDecoder":
                    return int.Parse(text ?? "0");
                case "UintFieldDecoder":
                    return uint.Parse(text ?? "0");
                case "BytesFieldDecoder":
                    text = text ?? "";
                    byte[] bytes = new byte[text.Length / 2];
                    for (int i = 0; i < bytes.Length; i++)
                        bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
                    return bytes;
                default:
                    return text ?? "";
            }
        }

        private static bool readFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// AES-CBC with the placeholder key (all zero) and an IV of the first 8 header bytes, the
        /// length bytes set to 0xFF, twice.
        /// </summary>
        private static byte[] decrypt(byte[] header, byte[] body)
        {
            byte[] iv = new byte[16];
            Buffer.BlockCopy(header, 0, iv, 0, 8);
            iv[6] = 0xff;
            iv[7] = 0xff;
            Buffer.BlockCopy(iv, 0, iv, 8, 8);
            using (Aes aes = Aes.Create())
                return aes.CreateDecryptor(new byte[16], iv).TransformFinalBlock(body, 0, body.Length);
        }
    }
}
