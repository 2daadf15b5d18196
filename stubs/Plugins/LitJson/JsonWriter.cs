// Stand-in for LitJson's JsonWriter: writes JSON text (through Newtonsoft.Json), as exporters and JsonMapper use it.
using System.IO;

namespace LitJson
{
    public class JsonWriter
    {
        internal readonly Newtonsoft.Json.JsonTextWriter m_writer;

        internal JsonWriter(TextWriter writer)
        {
            // LitJson writes every character outside printable ASCII as \uXXXX.
            m_writer = new Newtonsoft.Json.JsonTextWriter(writer) { StringEscapeHandling = Newtonsoft.Json.StringEscapeHandling.EscapeNonAscii };
        }

        public void Write(double number)
        {
            m_writer.WriteValue(number);
        }

        public void Write(string str)
        {
            m_writer.WriteValue(str);
        }
    }
}
