/*
 * Declares part of a Generator subclass with an empty parameterless constructor.
 */
using jalriNor.Datas.Sqlites.Orm;
namespace jalriNor.Excel
{
	public partial class MergeGenerator : Generator
	{
		public MergeGenerator()
		{
		}
	}
    
}
