// Stand-in for the Unity engine (UnityEngine.JsonUtility): JSON to and from objects with Unity's serialized-field rules.
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Any type is created here, MonoBehaviour and other UnityEngine.Object types included,
            // unlike Unity, whose FromJson throws for those and needs FromJsonOverwrite.
            object obj = Reflect.Create(type);
            using (JsonDocument doc = JsonDocument.Parse(json))
                AssetLoader.SetFields(obj, doc.RootElement, null);
            return obj;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var stream = new System.IO.MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serial.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, int depth)
        {
            if (v == null) { w.WriteNullValue(); return; }
            if (v is string) { w.WriteStringValue((string)v); return; }
            if (v is bool) { w.WriteBooleanValue((bool)v); return; }
            if (v is Enum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (v is float) { w.WriteNumberValue((float)v); return; }
            if (v is double) { w.WriteNumberValue((double)v); return; }
            if (v is decimal) { w.WriteNumberValue((decimal)v); return; }
            if (v is char) { w.WriteNumberValue((int)(char)v); return; }
            if (v.GetType().IsPrimitive) { w.WriteNumberValue(Convert.ToDouble(v)); return; }
            if (v is Object) { w.WriteStartObject(); w.WriteNumber("instanceID", ((Object)v).GetInstanceID()); w.WriteEndObject(); return; }
            if (v is IList)
            {
                w.WriteStartArray();
                foreach (object e in (IList)v) WriteValue(w, e, depth);
                w.WriteEndArray();
                return;
            }
            if (depth >= Serial.MaxDepth) { w.WriteNullValue(); return; }
            WriteObject(w, v, depth + 1);
        }
    }
}
