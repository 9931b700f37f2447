// Stand-in for Unity's blur image effect (Standard Assets): a component that can be enabled; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour { }
}
