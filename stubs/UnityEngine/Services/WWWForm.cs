// Stand-in for the Unity engine (UnityEngine.WWWForm): url-encoded form fields for a WWW post.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder _fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_fields.Length > 0)
            {
                _fields.Append('&');
            }
            _fields.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(_fields.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
