/*
 * Stores the player's shurikens as a single JSON array string in DataManger under the Shurikens
 * key. GetShurikens parses it back, one ShurikenData per array element. SaveShurikens rebuilds the
 * whole array from GetJson of each item and overwrites the stored string, so saving a partial list
 * drops the rest.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class ShurikenData : DataBase<ShurikenData>
{
    public int Location;
    public int level;
    public bool isInSquare;

    public static List<ShurikenData> GetShurikens()
    {
        List<ShurikenData> result = new List<ShurikenData>();
        string knivesstr = DataManger.Instance.GetString(DataManger.DataKey.Shurikens, string.Empty);
        // An empty or missing value yields an empty list instead of being parsed.
        if (!string.IsNullOrEmpty(knivesstr))
        {
            JsonData knivesJson = JsonMapper.ToObject(knivesstr);
            for (int i = 0; i < knivesJson.Count; i++)
            {
                JsonData knife = knivesJson[i];
                ShurikenData data = new ShurikenData();
                data.From(knife, data);
                result.Add(data);
            }
        }
        return result;
    }
    public static void SaveShurikens(List<ShurikenData> shurikens)
    {
        JsonData arrayJson = new JsonData();
        for (int i = 0; i < shurikens.Count; i++)
        {
            ShurikenData shuriken = shurikens[i];
            JsonData json = shuriken.GetJson(shuriken);
            arrayJson.Add(json);
        }
        DataManger.Instance.SetString(DataManger.DataKey.Shurikens, arrayJson.ToJson());
    }
}
