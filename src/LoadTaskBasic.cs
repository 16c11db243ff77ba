/// <summary>
/// 加载基类
/// </summary>
public class LoadTaskBasic
{
    /// <summary>
    /// Starts at Null; AssetLoadTaskBasic moves it to Load on init, End when its callbacks run, and
    /// Disposed on Dispose.
    /// </summary>
    public LoadState loadState = LoadState.Null;
    protected Utility.AssetInfo _assetInfo;
    public virtual bool IsLoadEnd()
    {
        // A disposed task also counts as ended.
        return this.loadState == LoadState.End || this.loadState == LoadState.Disposed;
    }
    
    protected virtual void StartLoad()
    {
    }


    public void Update()
    {
        ProUpdate();
    }

    protected virtual void ProUpdate()
    {
        
    }

    public enum LoadState
    {
        Null = 0,
        Init = 1,
        Load = 2,
        Await = 3,
        End = 4,
        CallBackEnd = 5,
        Disposed = 6,
    }
}
