// Stand-in for Unity's two-argument UnityAction (engine), the type of SceneManager's scene events.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
