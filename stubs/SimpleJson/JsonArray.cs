// Stand-in for the SimpleJson library (SimpleJson.JsonArray): a list of JSON values whose ToString() is JSON text.
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }
}
