using UnityEngine;

/// <summary>
/// Start and Update are empty, so this component adds no behaviour when attached.
/// </summary>
public class UITweenSize : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {

    }
    
    // Update is called once per frame
    private void Update()
    {

    }
}
