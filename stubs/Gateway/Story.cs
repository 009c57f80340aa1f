// Stand-in for the game server's story table: the rows of story.json (HistoireDBRow's field names plus "alternative").
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Gateway
{
    public class Story
    {
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly Dictionary<string, Dictionary<string, string>> rows = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Reads {"HistoireDB":[rows]}; every value is kept as text (numbers as written).</summary>
        public Story(string path)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
            foreach (JsonElement r in doc.RootElement.GetProperty("HistoireDB").EnumerateArray())
            {
                var row = new Dictionary<string, string>();
                foreach (JsonProperty p in r.EnumerateObject())
                    row[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                string key = Key(Int(row, "chapitre"), Int(row, "scene"), Int(row, "phrase"));
                if (rows.ContainsKey(key)) throw new InvalidDataException("story row " + key + " twice in " + path);
                rows[key] = row;
            }
        }

        static string Key(int chapitre, int scene, int phrase)
        {
            return chapitre + "_" + scene + "_" + phrase;
        }

        static int Int(Dictionary<string, string> row, string field)
        {
            return row.TryGetValue(field, out string v) && int.TryParse(v, out int n) ? n : 0;
        }

        public Dictionary<string, string> Row(int chapitre, int scene, int phrase)
        {
            return rows.TryGetValue(Key(chapitre, scene, phrase), out var row) ? row : null;
        }

        public static string Field(Dictionary<string, string> row, string field)
        {
            return row.TryGetValue(field, out string v) ? v : string.Empty;
        }

        /// <summary>JSON text of a row or a list, accents kept as they are.</summary>
        public static string Json(object value)
        {
            return JsonSerializer.Serialize(value, JsonOut);
        }
    }
}
