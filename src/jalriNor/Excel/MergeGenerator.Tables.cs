/*
 * Names the eleven row types the generator handles, from ItemInfo to Bucks, and the table version
 * it reports. GetGenerateInfos builds a new list on each call, always in the same order.
 * GetVersion returns the fixed number 12.
 */
using jalriNor.Datas.Sqlites.Orm;
namespace jalriNor.Excel
{
    public partial class MergeGenerator : Generator
    {
        public override System.Collections.Generic.List<GenerateInfo> GetGenerateInfos()
        {
            return new System.Collections.Generic.List<GenerateInfo>
            {
                new GenerateInfo(typeof(ItemInfo)),
                new GenerateInfo(typeof(PlayerExp)),
                new GenerateInfo(typeof(Reward)),
                new GenerateInfo(typeof(Grass)),
                new GenerateInfo(typeof(TaskInfo)),
                new GenerateInfo(typeof(TimeCost)),
                new GenerateInfo(typeof(Tips)),
                new GenerateInfo(typeof(Offline)),
                new GenerateInfo(typeof(LevelInfoNew)),
                new GenerateInfo(typeof(FreeUpgrade)),
                new GenerateInfo(typeof(Bucks))
            };
        }

        public override int GetVersion()
        {
            return 12;
        }
    }
}
