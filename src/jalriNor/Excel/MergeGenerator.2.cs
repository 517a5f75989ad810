using jalriNor.Datas.Sqlites.Orm;
namespace jalriNor.Excel
{
    public class MergeGenerator : Generator
    {
        public override System.Collections.Generic.List<GenerateInfo> GetGenerateInfos()
        {
            return null;
        }

        public virtual int GetVersion()
        {
            return 12;
        }
    }
}
