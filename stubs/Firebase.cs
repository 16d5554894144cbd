// Firebase database replacement: the database is the JSON file (as Firebase exports it) named by the
// environment variable FIREBASE_DATABASE_FILE, read anew at each GetValueAsync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference GetReference(string path) => new DatabaseReference(path);
    }

    public class DatabaseReference
    {
        readonly string path;

        internal DatabaseReference(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// A file that can't be read or parsed fails the task, as a failed request does.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            try
            {
                var json = File.ReadAllText(Environment.GetEnvironmentVariable("FIREBASE_DATABASE_FILE"));
                return Task.FromResult(new DataSnapshot(null, JsonDocument.Parse(json).RootElement).Child(path));
            }
            catch (Exception e)
            {
                return Task.FromException<DataSnapshot>(e);
            }
        }
    }

    /// <summary>
    /// A leaf's Value is a string, long, double or bool; a missing path gives a snapshot that does
    /// not exist.
    /// </summary>
    public class DataSnapshot
    {
        readonly JsonElement? data;

        internal DataSnapshot(string key, JsonElement? data)
        {
            Key = key;
            this.data = data?.ValueKind == JsonValueKind.Null ? null : data;
        }

        public string Key { get; }

        public bool Exists => data != null;

        public object Value
        {
            get
            {
                switch (data?.ValueKind)
                {
                    case JsonValueKind.String: return data.Value.GetString();
                    case JsonValueKind.Number: return data.Value.TryGetInt64(out var whole) ? (object)whole : data.Value.GetDouble();
                    case JsonValueKind.True: return true;
                    case JsonValueKind.False: return false;
                    default: return null;
                }
            }
        }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                switch (data?.ValueKind)
                {
                    case JsonValueKind.Object: return data.Value.EnumerateObject().Select(p => new DataSnapshot(p.Name, p.Value)).Where(c => c.Exists).ToList();
                    case JsonValueKind.Array: return data.Value.EnumerateArray().Select((e, i) => new DataSnapshot(i.ToString(), e)).Where(c => c.Exists).ToList();
                    default: return new List<DataSnapshot>();
                }
            }
        }

        public long ChildrenCount => Children.Count();

        public bool HasChildren => ChildrenCount > 0;

        public bool HasChild(string path) => Child(path).Exists;

        /// <summary>
        /// Takes a path of keys separated by '/'.
        /// </summary>
        public DataSnapshot Child(string path)
        {
            var snapshot = this;

            foreach (var key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                snapshot = snapshot.Children.FirstOrDefault(c => c.Key == key) ?? new DataSnapshot(key, null);
            }

            return snapshot;
        }
    }
}
