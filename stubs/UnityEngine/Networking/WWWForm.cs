// Stand-in for UnityEngine.WWWForm: form fields encoded as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> _fields = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { _fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public Dictionary<string, string> headers
        {
            // This header always names url-encoded form data, whereas Unity's WWWForm switches to
            // multipart/form-data once binary data is added.
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in _fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(UrlEncode(Encoding.UTF8.GetBytes(kv.Key ?? ""))).Append('=').Append(UrlEncode(kv.Value));
                }
                return Encoding.ASCII.GetBytes(sb.ToString());
            }
        }

        // Form encoding: letters, digits and -_.* stay, space becomes '+', every other byte %XX.
        internal static string UrlEncode(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 3);
            foreach (byte b in bytes)
            {
                char c = (char)b;
                if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
