/*
 * Two static stream helpers: read a StreamReader fully into a string, and copy one stream into
 * another.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace RalraRia.helper
{
    public static class StreamHelper
    {
        public static string SteamToString(StreamReader reader)
        {
            StringBuilder sb = new StringBuilder();
            string line = reader.ReadLine();
            while (line != null)
            {
                // Every line, the last included, ends with "\r\n" whatever ending the source used,
                // and an empty reader gives an empty string.
                sb.Append(line).Append("\r\n");
                line = reader.ReadLine();
            }
            return sb.ToString();
        }

        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[32768];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                // Read returns zero at end of stream, which ends the loop; data moves in chunks of
                // up to 32768 bytes.
                if (read <= 0)
                    return;
                output.Write(buffer, 0, read);
            }
        }
    }
}
