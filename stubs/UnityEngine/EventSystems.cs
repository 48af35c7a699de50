// Stand-in for Unity's engine: the pointer events. Not Unity: the host sends them.

namespace UnityEngine.EventSystems;

public class PointerEventData
{
}

public interface IPointerEnterHandler
{
    void OnPointerEnter(PointerEventData eventData);
}

public interface IPointerExitHandler
{
    void OnPointerExit(PointerEventData eventData);
}
