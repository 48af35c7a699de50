// Stand-in for Unity's engine: the UI image a video shows on. Not Unity: nothing is drawn.

namespace UnityEngine.UI;

/// <summary>
/// The screen a video shows on.
/// </summary>
public class RawImage : Behaviour
{
}
