// Stand-in for the NCMB ranking backend (a game's server): records by class in ncmb.json in the working folder,
// as {"ranking": [{"objectId": "r1", "name": "alice", "score": 1500}, ...]}. Callbacks run before the call returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace NCMB
{
    public class NCMBException : Exception
    {
        public NCMBException(Exception cause) : base(cause.Message, cause)
        {
        }
    }

    internal static class NCMBStore
    {
        private const string FILE = "ncmb.json";

        // the records of a class, an empty list where there are none
        internal static JsonArray records(JsonObject store, string className)
        {
            if (store[className] is not JsonArray list)
            {
                store[className] = list = new JsonArray();
            }
            return list;
        }

        // runs work on the store; an error when the file can't be read or written
        internal static NCMBException use(Action<JsonObject> work, bool write)
        {
            try
            {
                JsonObject store = File.Exists(FILE) ? JsonNode.Parse(File.ReadAllText(FILE)).AsObject() : new JsonObject();
                work(store);
                if (write)
                {
                    File.WriteAllText(FILE, store.ToJsonString());
                }
                return null;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException or InvalidOperationException)
            {
                return new NCMBException(e);
            }
        }
    }

    public class NCMBObject
    {
        private string className;
        private JsonObject fields = new JsonObject();

        public NCMBObject(string className)
        {
            this.className = className;
        }

        internal NCMBObject(string className, JsonObject record) : this(className)
        {
            this.fields = record;
            this.ObjectId = record["objectId"]?.ToString();
        }

        public string ObjectId { get; set; }

        public object this[string key]
        {
            // Gives the stored JsonNode, where the NCMB SDK gives plain values such as strings and
            // numbers.
            get => this.fields[key];
            set => this.fields[key] = JsonSerializer.SerializeToNode(value);
        }

        public void SaveAsync()
        {
            this.SaveAsync(null);
        }

        // a new record under a new id, or the record with this id replaced
        public void SaveAsync(Action<NCMBException> callback)
        {
            NCMBException error = NCMBStore.use(store =>
            {
                JsonArray list = NCMBStore.records(store, this.className);
                JsonNode old = this.ObjectId == null ? null : list.FirstOrDefault(record => record["objectId"]?.ToString() == this.ObjectId);
                string id = old == null ? Guid.NewGuid().ToString("N") : this.ObjectId;
                var record = (JsonObject)this.fields.DeepClone();
                record["objectId"] = id;
                if (old != null)
                {
                    list[list.IndexOf(old)] = record;
                }
                else
                {
                    list.Add(record);
                }
                this.ObjectId = id;
            }, true);
            callback?.Invoke(error);
        }
    }

    public class NCMBQuery<T> where T : NCMBObject
    {
        private string className;
        private List<Func<JsonNode, bool>> conditions = new List<Func<JsonNode, bool>>();
        private string order;

        public NCMBQuery(string className)
        {
            this.className = className;
        }

        public int Limit { get; set; } = 100;

        // numbers compare as numbers
        private static double number(JsonNode value) => value?.GetValueKind() == JsonValueKind.Number ? value.GetValue<double>() : double.NaN;

        public void WhereGreaterThan(string key, object value)
        {
            this.conditions.Add(record => number(record[key]) > Convert.ToDouble(value));
        }

        public void WhereNotEqualTo(string key, object value)
        {
            this.conditions.Add(record => record[key]?.ToString() != value.ToString());
        }

        public void OrderByAscending(string key)
        {
            this.order = key;
        }

        private NCMBException find(Action<List<JsonNode>> found) => NCMBStore.use(store =>
        {
            IEnumerable<JsonNode> records = NCMBStore.records(store, this.className).Where(record => this.conditions.All(condition => condition(record)));
            found((this.order == null ? records : records.OrderBy(record => number(record[this.order]))).ToList());
        }, false);

        public void FindAsync(Action<List<T>, NCMBException> callback)
        {
            List<T> objects = null;
            NCMBException error = this.find(records =>
                objects = records.Take(this.Limit).Select(record => (T)new NCMBObject(this.className, (JsonObject)record.DeepClone())).ToList());
            callback(objects, error);
        }

        public void CountAsync(Action<int, NCMBException> callback)
        {
            int count = 0;
            NCMBException error = this.find(records => count = records.Count);
            callback(count, error);
        }
    }
}
