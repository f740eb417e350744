// A plain stand-in for a base station, not its firmware: the device is not here. It registers
// with the SDK, answers each data frame with a result frame that reports every tag as a
// success, answers the feedback frame with a heartbeat, and prints what it gets and answers.
// Usage: dotnet run --project stubs/StationStandIn -- HOST PORT REGISTRATION
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace telleLix.SDK.Core.StationStandIn
{
    internal static class Program
    {
        /// <summary>
        /// The feedback frame of the SDK, and the heartbeat that answers it.
        /// </summary>
        private const string FEEDBACK = "?00000E009E7609FC0100";

        private const string HEARTBEAT = "?";

        private const string BROADCAST_MARK = "HT*04EA55A5";

        /// <summary>
        /// The stand-in's own readings: signal byte (0xC8 is -54), power in tenths of a volt and
        /// temperature in degrees.
        /// </summary>
        private const byte SIGNAL = 0xC8;

        private const byte POWER = 30;

        private const sbyte TEMPERATURE = 23;

        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: StationStandIn HOST PORT REGISTRATION, e.g. 127.0.0.1 1234 01,1,2,0001");
                return 1;
            }

            TcpClient client = Connect(args[0], int.Parse(args[1]));
            NetworkStream stream = client.GetStream();
            stream.Write(Encoding.ASCII.GetBytes(args[2]));
            Console.WriteLine($"Registered as {args[2]}");

            byte[] buffer = new byte[8096];
            StringBuilder received = new StringBuilder();
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                received.Append(Encoding.ASCII.GetString(buffer, 0, read));
                string frame;
                while ((frame = NextFrame(received)) != null)
                {
                    byte[] answer = Answer(frame);
                    if (answer != null) stream.Write(answer);
                }
            }

            Console.WriteLine("The SDK closed the connection.");
            return 0;
        }

        private static TcpClient Connect(string host, int port)
        {
            while (true)
            {
                try
                {
                    return new TcpClient(host, port);
                }
                catch (SocketException)
                {
                    Console.WriteLine($"No SDK at {host}:{port} yet, trying again in a second.");
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Takes one whole frame off the front of what was received: an '@' frame by its length
        /// of six hex digits, the feedback frame by its text, anything else as it stands. Null
        /// while an '@' frame is still incomplete.
        /// </summary>
        private static string NextFrame(StringBuilder received)
        {
            string text = received.ToString();
            int length;
            if (text.Length == 0) return null;
            if (text[0] == '@')
            {
                if (text.Length < 7) return null;
                length = 7 + Convert.ToInt32(text.Substring(1, 6), 16);
                if (text.Length < length) return null;
            }
            else if (text.StartsWith(FEEDBACK))
            {
                length = FEEDBACK.Length;
            }
            else
            {
                length = text.Length;
            }

            received.Remove(0, length);
            return text.Substring(0, length);
        }

        private static byte[] Answer(string frame)
        {
            if (frame == FEEDBACK)
            {
                Console.WriteLine("Got the feedback frame.");
                Console.WriteLine($"Answered the heartbeat {HEARTBEAT}");
                return Encoding.ASCII.GetBytes(HEARTBEAT);
            }

            int mark = frame.IndexOf(BROADCAST_MARK);
            if (frame[0] == '@' && mark > 0)
            {
                // The high power flag stands two characters before the mark, the option just after it.
                Console.WriteLine($"Got a broadcast: option {frame.Substring(mark + BROADCAST_MARK.Length, 2)}, high power {frame[mark - 2] == '1'}.");
                Console.WriteLine("Answered nothing.");
                return null;
            }

            if (frame[0] != '@')
            {
                Console.WriteLine($"Got: {frame}");
                Console.WriteLine("Answered nothing.");
                return null;
            }

            // The payload: first tag ID (6), ID span (4), four flag digits, then the tags parted by '|'.
            List<(string id, int token)> tags = frame.Substring(21).Split('|').Select(ParseTag).ToList();
            Console.WriteLine($"Got a data frame for {tags.Count} tag(s): {string.Join(", ", tags.Select(x => $"{x.id} token {x.token}"))}");

            List<byte> answer = new List<byte> { (byte)'#', (byte)(tags.Count >> 8), (byte)tags.Count, 0, 0 };
            foreach (var (id, token) in tags)
            {
                int tagId = Convert.ToInt32(id, 16);
                answer.AddRange(new byte[] { (byte)(token >> 8), (byte)token, (byte)(tagId >> 16), (byte)(tagId >> 8), (byte)tagId, SIGNAL, (byte)'T', POWER, (byte)TEMPERATURE });
            }
            Console.WriteLine($"Answered: {BitConverter.ToString(answer.ToArray()).Replace("-", "")}");
            return answer.ToArray();
        }

        /// <summary>
        /// A tag: its length (4 hex, or 'M' and 6 hex), its ID (6), the pattern code (2), then
        /// fields that each start with a length byte. The LED field is the one of length 07 with
        /// 00ED after the lights and the token.
        /// </summary>
        private static (string id, int token) ParseTag(string tag)
        {
            int at = tag[0] == 'M' ? 7 : 4;
            string id = tag.Substring(at, 6);
            at += 8;
            while (at + 2 <= tag.Length)
            {
                int length = Convert.ToInt32(tag.Substring(at, 2), 16);
                if (length == 7 && tag.Substring(at + 8, 4) == "00ED")
                {
                    return (id, Convert.ToInt32(tag.Substring(at + 4, 4), 16));
                }
                at += 2 + length * 2;
            }
            return (id, 0);
        }
    }
}
