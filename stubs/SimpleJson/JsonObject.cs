// Stand-in for the SimpleJson library (SimpleJson.JsonObject): a string-keyed dictionary whose ToString() is JSON text.
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }
}
