/*
 * Records analytics events by writing each one to the Unity log, and every public method sends its
 * event name and arguments through log.
 */
using UnityEngine;

/// <summary>
/// 统计事件，写入日志
/// </summary>
public class FlurryLogger : jalriNor.Cs.SingletonYx<FlurryLogger>
{
    private void log(string name, params object[] values)
    {
        // params collects the arguments and string.Join prints each one, so ItemUpgrade("speed",
        // "gold") logs "Event ItemUpgrade: speed, gold".
        Debug.Log("Event " + name + ": " + string.Join(", ", values));
    }

    public void Achievement(string id) { log("Achievement", id); }
    public void Ad_Video(string place) { log("Ad_Video", place); }
    public void Balloon(string type) { log("Balloon", type); }
    public void Button(string name) { log("Button", name); }
    public void Buy_Time(string time) { log("Buy_Time", time); }
    public void DailyReward(int day) { log("DailyReward", day); }
    public void DailyRewardAD(int day) { log("DailyRewardAD", day); }
    public void Day1Knife(string knife) { log("Day1Knife", knife); }
    public void Day1Level(string level) { log("Day1Level", level); }
    public void Diamond_Out(string source) { log("Diamond_Out", source); }
    public void Diamond_Spent(string target) { log("Diamond_Spent", target); }
    public void FreeUpgrade(string upgrade) { log("FreeUpgrade", upgrade); }
    public void ItemUpgrade(string upgrade, string type) { log("ItemUpgrade", upgrade, type); }
    public void Knife(string knife, string currency) { log("Knife", knife, currency); }
    public void Purchased(string item) { log("Purchased", item); }
    public void Spin(string type) { log("Spin", type); }
    public void Sub(string state) { log("Sub", state); }
    public void TaskReward(string reward) { log("TaskReward", reward); }
    public void TaskRewardFirst(string reward) { log("TaskRewardFirst", reward); }
}
