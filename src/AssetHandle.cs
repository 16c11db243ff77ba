using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One use of a loaded asset: the instance of a prefab, or the asset itself for any other type.
/// </summary>
public class AssetHandle : UILoadSpriteHand
{
    private AssetLoadTaskBasic _task;
    private Object _obj;

    public void Init(AssetLoadTaskBasic task, Object obj)
    {
        _task = task;
        _obj = obj;
    }

    public void Release()
    {
        _task.RemoveAssetHandle(this);
        // Only a prefab was instantiated for this handle; other assets belong to their bundle.
        if (_obj is GameObject)
        {
            Object.Destroy(_obj);
        }
    }

    public bool IsActivation()
    {
        return _obj != null;
    }

    public T AssetObject<T>() where T : Object
    {
        return _obj as T;
    }

    public Sprite GetSprite()
    {
        return AssetObject<Sprite>();
    }

    public void ReleaseUI()
    {
        Release();
    }
}
