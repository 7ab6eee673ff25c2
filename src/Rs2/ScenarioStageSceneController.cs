/*
 * Declares an empty scene controller component with no behaviour of its own.
 */
namespace Rs2
{
    public class ScenarioStageSceneController : UnityEngine.MonoBehaviour
    {
    }
}
