// Stand-in for the Unity engine: UI components as data holders whose events work; nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element that would be drawn; it can take raycasts.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public Material material { get; set; }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple,
            Sliced
        }

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        /// <summary>
        /// Without a sprite this gives null, unlike Unity, which falls back to the material's
        /// texture or a white texture.
        /// </summary>
        public Texture mainTexture => sprite ? sprite.texture : null;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }

        public Texture mainTexture => texture;
    }

    public class Text : Graphic
    {
        public string text { get; set => field = value ?? ""; } = "";

        public Font font { get; set; }

        public TextAnchor alignment { get; set; }

        public bool resizeTextForBestFit { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }
    }

    /// <summary>Where selection moves from a Selectable: automatically, or to the ones named.</summary>
    public struct Navigation
    {
        public enum Mode
        {
            Automatic,
            Explicit
        }

        public Mode mode { get; set; }

        public Selectable selectOnUp { get; set; }

        public Selectable selectOnDown { get; set; }

        public Selectable selectOnLeft { get; set; }

        public Selectable selectOnRight { get; set; }
    }

    /// <summary>A UI element that can be selected; the enabled ones are listed in allSelectables.</summary>
    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
    {
        public static List<Selectable> allSelectables { get; } = new List<Selectable>();

        public bool interactable { get; set; } = true;

        public Navigation navigation { get; set; }

        public ColorBlock colors { get; set; }

        protected override void OnEnable()
        {
            allSelectables.Add(this);
        }

        protected override void OnDisable()
        {
            allSelectables.Remove(this);
        }

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);

        public Selectable FindSelectableOnLeft() => Find(navigation.selectOnLeft, new Vector2(-1, 0));

        public Selectable FindSelectableOnRight() => Find(navigation.selectOnRight, new Vector2(1, 0));

        public Selectable FindSelectableOnUp() => Find(navigation.selectOnUp, new Vector2(0, 1));

        public Selectable FindSelectableOnDown() => Find(navigation.selectOnDown, new Vector2(0, -1));

        /// <summary>The one named, or else the nearest interactable Selectable that lies in that direction.</summary>
        private Selectable Find(Selectable named, Vector2 direction)
        {
            if (navigation.mode == Navigation.Mode.Explicit)
            {
                return named;
            }
            // Unlike Unity, which scores each candidate by its alignment divided by its squared
            // distance, this stub takes the nearest interactable one that lies even slightly
            // ahead.
            Selectable best = null;
            float bestDistance = float.MaxValue;
            foreach (Selectable s in allSelectables)
            {
                Vector2 offset = s.transform.position - transform.position;
                float ahead = offset.x * direction.x + offset.y * direction.y;
                float distance = offset.x * offset.x + offset.y * offset.y;
                if (s != this && s.interactable && ahead > 0 && distance < bestDistance)
                {
                    best = s;
                    bestDistance = distance;
                }
            }
            return best;
        }

        /// <summary>Selects the Selectable that navigation finds in the direction moved, if any.</summary>
        public void OnMove(AxisEventData eventData)
        {
            Vector2 v = eventData.moveVector;
            Selectable next = Mathf.Abs(v.x) > Mathf.Abs(v.y)
                ? (v.x > 0 ? FindSelectableOnRight() : FindSelectableOnLeft())
                : (v.y > 0 ? FindSelectableOnUp() : FindSelectableOnDown());
            if (next != null)
            {
                next.Select();
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    /// <summary>Runs onClick when clicked or submitted while interactable.</summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        /// <summary>
        /// Any pointer button clicks here, unlike Unity, which reacts only to the left button and
        /// also needs the button to be active.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => OnSubmit(eventData);

        public void OnSubmit(BaseEventData eventData)
        {
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// Switches isOn when clicked or submitted while interactable. In a group, one switched on
    /// switches the others off, and the one on stays on.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        private bool on;
        private ToggleGroup inGroup;

        public bool isOn
        {
            get { return on; }
            set
            {
                on = value || (inGroup != null && !inGroup.toggles.Exists(t => t != this && t.on));
                if (on && inGroup != null)
                {
                    inGroup.toggles.ForEach(t => t.on = t == this);
                }
            }
        }

        public ToggleGroup group
        {
            get { return inGroup; }
            set
            {
                inGroup?.toggles.Remove(this);
                inGroup = value;
                inGroup?.toggles.Add(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData) => OnSubmit(eventData);

        public void OnSubmit(BaseEventData eventData)
        {
            if (interactable)
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>The toggles of which one is on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    /// <summary>
    /// A text field. Selecting, clicking or activating it focuses it; deselecting or submitting it
    /// ends the edit and sends onEndEdit with the text, which the host sets while it is focused.
    /// </summary>
    public class InputField : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text { get; set; } = "";

        public bool isFocused { get; private set; }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public void ActivateInputField() => isFocused = interactable;

        public override void OnSelect(BaseEventData eventData) => ActivateInputField();

        public void OnPointerClick(PointerEventData eventData) => ActivateInputField();

        public override void OnDeselect(BaseEventData eventData) => EndEdit();

        public void OnSubmit(BaseEventData eventData) => EndEdit();

        private void EndEdit()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(text);
            }
        }
    }

    /// <summary>Keeps the value it is given.</summary>
    public class Slider : Selectable
    {
        /// <summary>
        /// Kept exactly as set, unlike Unity, which clamps the value to the slider's range (0 to 1
        /// by default).
        /// </summary>
        public float value { get; set; }
    }

    /// <summary>Keeps its scroll position; nothing scrolls.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content { get; set; }

        public Vector2 normalizedPosition { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, normalizedPosition.y); }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand
        }

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        public float matchWidthOrHeight { get; set; }

        public ScreenMatchMode screenMatchMode { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1;
    }

    /// <summary>No layout runs here.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
