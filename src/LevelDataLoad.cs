/*
 * Loads the level list from the binary file levels.dat under SavePath, or from JSON text. Off
 * Android the file is opened directly; on Android the same path is fetched by a blocking web
 * request and the bytes are deserialized from memory. The Stream overload deserializes a caller's
 * stream and closes it. LoadFromJson builds one LevelData per element of the root's "array"
 * member, in array order.
 */
using LitJson;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// 载入
/// </summary>
public class LevelDataLoad
{
    public static string SavePath = Application.streamingAssetsPath;
    /// <summary>
    /// 反序列化加载存储好的数据
    /// </summary>
    /// <returns></returns>
    public static List<LevelData> DeserializeMethod()
    {
        // On Android the streaming assets sit inside the package, which only a web request can read.
        if (Application.platform != RuntimePlatform.Android)
        {
            FileStream fs = new FileStream(SavePath + "/levels.dat", FileMode.Open);//StreamingAssets
            BinaryFormatter bf = new BinaryFormatter();
            // The as cast gives null, not an exception, when the stored object is not a
            // List<LevelData>.
            var ret = bf.Deserialize(fs) as List<LevelData>;
            fs.Close();
            return ret;
        }
        else
        {
            WWW filedata = new WWW(SavePath + "/levels.dat");
            // Spins until the download finishes, which keeps the call synchronous on Android as
            // well.
            while (!filedata.isDone)
            {
                //Do Nothing.
            }
            MemoryStream bstream = new MemoryStream(filedata.bytes);
            filedata.Dispose();
            BinaryFormatter bf = new BinaryFormatter();
            var ret = bf.Deserialize(bstream) as List<LevelData>;
            bstream.Close();
            return ret;
        }
    }
    public static List<LevelData> DeserializeMethod(Stream stream)
    {
        BinaryFormatter bf = new BinaryFormatter();
        var ret = bf.Deserialize(stream) as List<LevelData>;
        stream.Close();
        return ret;
    }

    public static List<LevelData> LoadFromJson(string j)
    {
        JsonData root = JsonMapper.ToObject(j);
        JsonData jarray = root["array"];
        var list = new List<LevelData>();
        for (int i = 0; i < jarray.Count; i++)
        {
            var data = new LevelData();
            data.FromJson(jarray[i]);
            list.Add(data);
        }
       
        return list;
    }
}
