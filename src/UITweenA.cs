using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start and Update are empty, so attaching this component changes nothing on its object.
/// </summary>
public class UITweenA : MonoBehaviour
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
