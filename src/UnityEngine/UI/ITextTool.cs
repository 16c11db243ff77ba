/*
 * Language text lookup that returns a message string for an integer id.
 */
namespace UnityEngine.UI
{
    public interface ITextTool
    {
       string GetLanguageMassge(int id);
    }
}
