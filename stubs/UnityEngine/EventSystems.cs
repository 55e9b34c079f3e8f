// Stand-in for the Unity engine: the event system, its event data and handler interfaces, and event dispatch.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: their messages are virtual so subclasses can extend them.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 moveVector { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>
    /// Keeps the selected object and finds what lies under a screen point. The host feeds pointer
    /// input to objects through ExecuteEvents; the input buttons Submit and Cancel and the axes
    /// Horizontal and Vertical reach the selected object as Unity's standalone input module sends them.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public bool alreadySelecting { get; private set; }

        private Vector2 lastMove;

        protected override void OnEnable()
        {
            current = this;
        }

        /// <summary>Sends Submit or Cancel for the button pressed this frame, else Move when the axes leave their rest.</summary>
        private void Update()
        {
            var move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            if (Input.GetButtonDown("Submit"))
            {
                ExecuteEvents.Execute<ISubmitHandler>(currentSelectedGameObject, new BaseEventData(this), (h, d) => h.OnSubmit(d));
            }
            else if (Input.GetButtonDown("Cancel"))
            {
                ExecuteEvents.Execute<ICancelHandler>(currentSelectedGameObject, new BaseEventData(this), (h, d) => h.OnCancel(d));
            }
            else if (move != Vector2.zero && lastMove == Vector2.zero)
            {
                ExecuteEvents.Execute<IMoveHandler>(currentSelectedGameObject, new AxisEventData(this) { moveVector = move }, (h, d) => h.OnMove((AxisEventData)d));
            }
            lastMove = move;
        }

        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one; refused while selecting.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            alreadySelecting = true;
            try
            {
                var data = new BaseEventData(this);
                ExecuteEvents.Execute<IDeselectHandler>(currentSelectedGameObject, data, (h, d) => h.OnDeselect(d));
                currentSelectedGameObject = selected;
                ExecuteEvents.Execute<ISelectHandler>(selected, data, (h, d) => h.OnSelect(d));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>
        /// The UI graphics that take raycasts under the pointer position, topmost first: active,
        /// enabled, not under a CanvasGroup that blocks no raycasts, and let through by their filters.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    Raycast(go.transform, eventData.position, hits);
                }
            }
            for (int i = hits.Count - 1; i >= 0; i--)
            {
                raycastResults.Add(new RaycastResult { gameObject = hits[i] });
            }
        }

        private static void Raycast(Transform t, Vector2 point, List<GameObject> hits)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (!t.gameObject.activeSelf || (group && !group.blocksRaycasts))
            {
                return;
            }
            Graphic graphic = t.GetComponent<Graphic>();
            if (graphic && graphic.enabled && graphic.raycastTarget && t is RectTransform rt)
            {
                Canvas canvas = t.GetComponentInParent<Canvas>();
                Camera cam = canvas && canvas.renderMode == RenderMode.ScreenSpaceCamera ? Camera.main : null;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, point, cam, out Vector2 local);
                if (rt.rect.Contains(local)
                    && Array.TrueForAll(t.gameObject.GetComponents<ICanvasRaycastFilter>(), f => f.IsRaycastLocationValid(point, cam)))
                {
                    hits.Add(t.gameObject);
                }
            }
            foreach (Transform child in t.children)
            {
                Raycast(child, point, hits);
            }
        }
    }

    /// <summary>Sends an event to the handlers on an object, as the host's input does.</summary>
    public static class ExecuteEvents
    {
        /// <summary>
        /// Calls the handler on each enabled component of an active object that implements T;
        /// true when one did. A handler's exception is logged and the others still run.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> functor) where T : IEventSystemHandler
        {
            if (!target || !target.activeInHierarchy)
            {
                return false;
            }
            T[] handlers = Array.FindAll(target.GetComponents<T>(), h => !(h is Behaviour b) || b.enabled);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            return handlers.Length > 0;
        }
    }
}
