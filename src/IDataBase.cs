/// <summary>
/// 可存为 Json 的数据
/// </summary>
public interface IDataBase<T>
{
}
