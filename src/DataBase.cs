/*
 * Serializes and fills objects of the derived type T with LitJson by reflecting over T's public
 * instance fields. Only int, string and bool fields are copied, and fields of any other type are
 * skipped in both directions. GetJson builds a JSON object keyed by field name, and From reads
 * such an object back.
 */
using UnityEngine;
using LitJson;
using System;
using System.Reflection;

public class DataBase<T> : IDataBase<T> where T : DataBase<T>
{
    public virtual JsonData GetJson(T data)
    {
        FieldInfo[] mi = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public);

        // A type with no public instance fields gives an empty JsonData.
        if (mi == null || mi.Length < 1)
            return new JsonData();
        JsonData jd = new JsonData();
        for (int i = 0; i < mi.Length; i++)
        {
            var t = mi[i];
            if (t.FieldType == Type.GetType("System.Int32"))
                jd[t.Name] = (int)t.GetValue(data);
            if (t.FieldType == Type.GetType("System.String"))
                jd[t.Name] = t.GetValue(data) as string;
            if (t.FieldType == Type.GetType("System.Boolean"))
                jd[t.Name] = (bool)t.GetValue(data);
        }
        return jd;
    }

    public virtual void From(JsonData json, T data)
    {
        FieldInfo[] mi = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public);
        if (mi == null || mi.Length < 1)
            return;

        var e = json.Keys;

        for (int i = 0; i < mi.Length; i++)
        {
            var t = mi[i];
            // Keys missing from the JSON leave the matching field at its current value.
            if (e.Contains(t.Name))
            {
                if (t.FieldType == Type.GetType("System.Int32"))
                    t.SetValue(data, (int)json[t.Name]);
                if (t.FieldType == Type.GetType("System.String"))
                    t.SetValue(data, json[t.Name].ToString());
                if (t.FieldType == Type.GetType("System.Boolean"))
                    t.SetValue(data, (bool)json[t.Name]);
            }
        }
    }

    /// <summary>
    /// Parses the text with JsonMapper.ToObject and hands the result to the JsonData overload.
    /// </summary>
    public virtual void From(string json, T data)
    {
        var j = JsonMapper.ToObject(json);
        From(j, data);
    }

}
