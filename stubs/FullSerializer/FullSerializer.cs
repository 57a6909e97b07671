// Stand-in for FullSerializer, handing on to System.Text.Json: fsJsonParser.Parse,
// fsJsonPrinter.CompressedJson and fsSerializer.TryDeserialize into public fields (JSON null
// leaves the instance as it is).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace FullSerializer
{
    public class fsData
    {
        internal readonly JsonNode node;

        internal fsData(JsonNode node)
        {
            this.node = node;
        }

        public fsData(string str) : this(JsonValue.Create(str))
        {
        }
    }

    public struct fsResult
    {
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input) => new fsData(JsonNode.Parse(input));
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data) => data.node?.ToJsonString() ?? "null";
    }

    public class fsSerializer
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// Bad JSON throws from System.Text.Json here, unlike FullSerializer, which reports the
        /// failure in the returned fsResult.
        /// </summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            if (data.node != null)
            {
                instance = data.node.Deserialize<T>(options);
            }
            return new fsResult();
        }
    }
}
