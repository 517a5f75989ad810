/// <summary>
/// 管理器基类，创建时调用 Init
/// </summary>
public class MangerBase<T> : SingletonObj<T> where T : MangerBase<T>
{
    public override void Awake()
    {
        base.Awake();
        // Init runs only on the object that became Instance, not on duplicates.
        if (Instance == this)
            Init();
    }

    public virtual void Init()
    {
    }
}
