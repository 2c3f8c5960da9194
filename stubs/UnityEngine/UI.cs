// Stand-in for UnityEngine.EventSystems and UnityEngine.UI: the UI object under the pointer is set by the host; a release on a button clicks it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        /// <summary>Host side: the topmost UI object under the pointer, or null when the pointer is over the world.</summary>
        public GameObject pointerOver;
        GameObject hit;

        void Awake() => current = this;

        /// <summary>As Unity's input module, the UI under the pointer is found once a frame, before the clicks.</summary>
        public bool IsPointerOverGameObject() => hit;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            if (hit) raycastResults.Add(new RaycastResult { gameObject = hit });
        }

        void Update()
        {
            hit = pointerOver && pointerOver.activeInHierarchy ? pointerOver : null;
            if (!Input.GetMouseButtonUp(0) || !hit) return;
            for (var t = hit.transform; t != null; t = t.parent)
                if (t.GetComponent<UI.Button>() is { } button && button.enabled)
                {
                    if (button.interactable) button.onClick.Invoke();
                    return;
                }
        }
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new();
        public class ButtonClickedEvent : Events.UnityEvent { }
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
