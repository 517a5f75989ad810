/// <summary>
/// 游戏参数
/// </summary>
public static class GameParameter
{
    /// <summary>
    /// const values are copied into code that uses them at compile time.
    /// </summary>
    public const string GameVersion = "1.0.0";
    public const int MaxShurikenLV = 30;
    public const int MaxLevel = 60;
    public const int MaxSlot = 14;
    public const int MaxBuffLV = 10;
    public const int InitGold = 200;
    public const int InitDiamond = 50;
    /// <summary>箱子自动打开的秒数</summary>
    public const float BoxOpenTime = 10;
    /// <summary>
    /// FreeShurikenTimeMin and FreeShurikenTimeMax form a pair; keep the min at or below the max.
    /// </summary>
    public const float FreeShurikenTimeMin = 30;
    public const float FreeShurikenTimeMax = 60;
    public const int UFOShowInvertal = 90;
    /// <summary>礼包隐藏阶段的小时数</summary>
    public const int LTORestoreTime = 48;
    public const int VIPDailyDiamond = 20;
    /// <summary>
    /// Declared as a float, unlike most neighbours, so expressions that use it produce float
    /// results.
    /// </summary>
    public const float EaringsUpMultiply = 5;
    public const int SpinADMaxCount = 3;
    public const int SpinDiamondPrice = 10;
    public const int UFODiamondPrice = 5;
    public const int TaskADRefreshMaxCount = 3;
    public const int AllSpeedUpTime = 120;
    public const int BestShurikenPriceCount = 3;
    /// <summary>每级刀的转速增量</summary>
    public const int ShurikenSpeedUpPerLv = 20;
    public const float MiniGameFaildTime = 10;
}
