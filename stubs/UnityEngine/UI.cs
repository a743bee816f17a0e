// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): graphics hold
// their values; a Button clicked through the EventSystem invokes onClick unless it, or a CanvasGroup
// above it, is not interactable. What is under the pointer is what the host says it is.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        GameObject pressed, over;

        public static EventSystem current { get; set; }

        /// <summary>The UI object under the pointer, set by the host; null when the pointer is over the world.</summary>
        public GameObject pointerOverObject { get; set; }

        /// <summary>What is under the pointer is read once a frame, before the frame's messages.</summary>
        internal void Poll() => over = pointerOverObject && pointerOverObject.activeInHierarchy ? pointerOverObject : null;

        public bool IsPointerOverGameObject() => over;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (over) raycastResults.Add(new RaycastResult { gameObject = over });
        }

        void OnEnable() => current = this;

        void Update()
        {
            if (Input.GetMouseButtonDown(0)) pressed = over;
            if (!Input.GetMouseButtonUp(0)) return;
            var button = over && over == pressed ? over.GetComponentInParent<Button>() : null;
            pressed = null;
            if (button && button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Interactable itself and under no CanvasGroup that is not.</summary>
        public bool IsInteractable()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.interactable)) return false;
            return interactable;
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new();

        public ButtonClickedEvent onClick => m_OnClick;
    }
}
