// Stand-in for Unity's UnityEngine.UI and RectTransform/Canvas (uGUI components, no drawing); not the real engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        Rect ParentRect => parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        Vector2 AnchorSpan => Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
        public Rect rect
        {
            get
            {
                var s = m_SizeDelta + AnchorSpan;
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }
        Vector2 AnchorRef
        {
            get
            {
                var pr = ParentRect;
                var a = pr.position + Vector2.Scale(pr.size, m_AnchorMin);
                var b = pr.position + Vector2.Scale(pr.size, m_AnchorMax);
                return new Vector2(a.x + (b.x - a.x) * m_Pivot.x, a.y + (b.y - a.y) * m_Pivot.y);
            }
        }
        public Vector2 anchoredPosition
        {
            get { var lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorRef; }
            set { var r = AnchorRef + value; localPosition = new Vector3(r.x, r.y, localPosition.z); }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set { var d = value - offsetMin; m_SizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set { var d = value - offsetMax; m_SizeDelta += d; anchoredPosition += Vector2.Scale(d, m_Pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var s = m_SizeDelta; int i = (int)axis;
            s[i] = size - AnchorSpan[i];
            m_SizeDelta = s;
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (cam == null) world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            else
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                var n = rect.rotation * Vector3.back;
                float den = Vector3.Dot(n, ray.direction);
                if (Mathf.Abs(den) < 1e-6f) return false;
                float t = Vector3.Dot(n, rect.position - ray.origin) / den;
                if (t < 0f) return false;
                world = ray.GetPoint(t);
            }
            var l = rect.InverseTransformPoint(world);
            localPoint = new Vector2(l.x, l.y);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p) && rect.rect.Contains(p);
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public float planeDistance = 100f;
        public float scaleFactor { get; private set; } = 1f;
        public bool isRootCanvas { get { for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false; return true; } }
        void OnEnable() => Fit();
        void LateUpdate() => Fit();
        internal void Fit()
        {
            if (!isRootCanvas || renderMode == RenderMode.WorldSpace || !(transform is RectTransform rt)) return;
            float w = Screen.width, h = Screen.height;
            var sc = GetComponent<UI.CanvasScaler>();
            float s = sc != null && sc.enabled ? sc.ComputeScale() : 1f;
            scaleFactor = s;
            rt.anchorMin = rt.anchorMax = Vector2.zero; rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w / s, h / s);
            var cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null) { rt.localPosition = new Vector3(w / 2f, h / 2f, 0f); rt.localRotation = Quaternion.identity; rt.localScale = new Vector3(s, s, s); return; }
            var ct = cam.transform;
            float perPixel = cam.orthographic ? 2f * cam.orthographicSize / h : 2f * planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) / h;
            rt.position = ct.position + ct.forward * planeDistance; rt.rotation = ct.rotation;
            rt.localScale = Vector3.one * (perPixel * s);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        float m_Alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
        internal static bool Allows(Transform t, Func<CanvasGroup, bool> pass)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!pass(g)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight, scaleFactor = 1f;
        void OnEnable() => GetComponent<Canvas>()?.Fit();
        internal float ComputeScale()
        {
            // ConstantPhysicalSize also returns the plain scaleFactor here, while Unity's
            // CanvasScaler derives that mode's scale from Screen.dpi and its physical-unit
            // settings.
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
            float w = Screen.width, h = Screen.height;
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w / referenceResolution.x, h / referenceResolution.y);
                case ScreenMatchMode.Shrink: return Mathf.Max(w / referenceResolution.x, h / referenceResolution.y);
                default:
                    float lw = (float)Math.Log(w / referenceResolution.x, 2), lh = (float)Math.Log(h / referenceResolution.y, 2);
                    return Mathf.Pow(2f, Mathf.Lerp(lw, lh, matchWidthOrHeight));
            }
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// A world space canvas with no worldCamera gives null in this stub, while Unity's
        /// GraphicRaycaster falls back to Camera.main in that case.
        /// </summary>
        public override Camera eventCamera { get { var c = GetComponent<Canvas>(); return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas { get { for (var t = transform; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null && c.isActiveAndEnabled) return c; } return null; } }
        /// <summary>
        /// depth here is the Graphic's index among the canvas's child Graphics in hierarchy order,
        /// while Unity reports the absolute depth of the Graphic's canvas renderer.
        /// </summary>
        public int depth => canvas == null ? -1 : Array.IndexOf(canvas.GetComponentsInChildren<Graphic>(), this);
        public virtual void SetNativeSize() { }
        /// <summary>
        /// The new alpha is written into color at once, and duration and ignoreTimeScale are
        /// ignored; Unity tweens the canvas renderer's alpha over the duration and leaves color
        /// unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        /// <summary>
        /// The sprite's rect size is copied straight into sizeDelta, and the anchors are left
        /// alone; Unity divides the size by the image's pixels per unit and also sets anchorMax to
        /// anchorMin.
        /// </summary>
        public override void SetNativeSize() { if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = m_Sprite.rect.size; }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    /// <summary>
    /// colors and transition are stored but never applied, and the enter, exit, select and deselect
    /// handlers do nothing, while Unity's Selectable tints or swaps its target graphic on each
    /// state change.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public Transition transition = Transition.ColorTint;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public bool isPointerDown { get; private set; }
        void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, g => g.interactable);
        public virtual void Select() { var es = EventSystem.current; if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) { isPointerDown = true; Select(); } }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public Graphic graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group { get => m_Group; set { m_Group?.Unregister(this); m_Group = value; if (value != null && isActiveAndEnabled) value.Register(this); } }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void OnEnable() { m_Group?.Register(this); Show(); }
        void OnDisable() => m_Group?.Unregister(this);
        void Show() { if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true); }
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (m_Group != null && isActiveAndEnabled && m_Group.isActiveAndEnabled)
            {
                if (m_IsOn && !value && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
                if (value) m_Group.NotifyToggleOn(this, notify);
            }
            m_IsOn = value;
            Show();
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool AnyOtherOn(Toggle t) => toggles.Exists(x => x != t && x.isOn);
        internal void NotifyToggleOn(Toggle t, bool notify) { foreach (var x in toggles.ToArray()) if (x != t) { if (notify) x.isOn = false; else x.SetIsOnWithoutNotify(false); } }
        public bool AnyTogglesOn() => toggles.Exists(x => x.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.FindAll(x => x.isOn);
        public void SetAllTogglesOff(bool sendCallback = true) { bool old = allowSwitchOff; allowSwitchOff = true; foreach (var x in toggles.ToArray()) if (sendCallback) x.isOn = false; else x.SetIsOnWithoutNotify(false); allowSwitchOff = old; }
    }

    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public float normalizedValue { get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
        /// <summary>
        /// The pointer's x is mapped left to right across the slider's own rect whatever its
        /// direction, while Unity's Slider follows its direction setting and the handle area.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || !(transform is RectTransform rt)) return;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out var p) && rt.rect.width > 0f)
                normalizedValue = Mathf.Clamp01((p.x - rt.rect.xMin) / rt.rect.width);
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public float scrollSensitivity = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        RectTransform View => viewport != null ? viewport : transform as RectTransform;
        public void StopMovement() => velocity = Vector2.zero;
        public Vector2 normalizedPosition { get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public float horizontalNormalizedPosition { get => GetNorm(0); set => SetNorm(0, value); }
        public float verticalNormalizedPosition { get => GetNorm(1); set => SetNorm(1, value); }
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var vr = View.rect; viewMin = vr.position[axis]; viewSize = vr.size[axis];
            var cs = new Vector3[4]; content.GetWorldCorners(cs);
            float lo = float.MaxValue, hi = float.MinValue;
            foreach (var c in cs) { float v = View.InverseTransformPoint(c)[axis]; lo = Math.Min(lo, v); hi = Math.Max(hi, v); }
            contentMin = lo; contentSize = hi - lo;
        }
        float GetNorm(int axis)
        {
            if (content == null || View == null) return 0f;
            Bounds(axis, out var vMin, out var vSize, out var cMin, out var cSize);
            float hidden = cSize - vSize;
            if (hidden <= 0f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / hidden;
        }
        void SetNorm(int axis, float value)
        {
            if (content == null || View == null) return;
            Bounds(axis, out var vMin, out var vSize, out var cMin, out var cSize);
            float hidden = cSize - vSize;
            float want = vMin - value * Math.Max(hidden, 0f);
            MoveContent(axis == 0 ? new Vector2(want - cMin, 0f) : new Vector2(0f, want - cMin));
        }
        void MoveContent(Vector2 viewLocalDelta)
        {
            if (viewLocalDelta == Vector2.zero) return;
            content.position += View.TransformPoint(viewLocalDelta) - View.TransformPoint(Vector3.zero);
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnBeginDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive()) return;
            var s = View.lossyScale;
            var d = new Vector2(horizontal && s.x != 0 ? eventData.delta.x / s.x : 0f, vertical && s.y != 0 ? eventData.delta.y / s.y : 0f);
            MoveContent(d);
            if (Time.unscaledDeltaTime > 0f) velocity = d / Time.unscaledDeltaTime;
        }
        /// <summary>
        /// velocity is recorded but nothing applies it: there is no inertia, elasticity or clamping
        /// to the content bounds, all of which Unity's ScrollRect performs after a drag.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data)
        {
            if (content == null || !IsActive()) return;
            var d = data.scrollDelta * scrollSensitivity; d.y *= -1f;
            if (vertical && !horizontal) d = new Vector2(0f, Math.Abs(d.x) > Math.Abs(d.y) ? d.x : d.y);
            if (horizontal && !vertical) d = new Vector2(Math.Abs(d.y) > Math.Abs(d.x) ? d.y : d.x, 0f);
            MoveContent(new Vector2(horizontal ? -d.x : 0f, vertical ? -d.y : 0f));
        }
    }

    /// <summary>
    /// There is no keyboard or caret here: text changes only through the property, and contentType
    /// only masks Password and Pin with '*', with no per-character validation as in Unity.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public bool readOnly;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public bool isFocused { get; private set; }
        public string text { get => m_Text; set => Set(value, true); }
        void Set(string value, bool notify)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (value == m_Text) return;
            m_Text = value;
            if (textComponent != null) textComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', value.Length) : value;
            if (placeholder != null) placeholder.enabled = value.Length == 0;
            if (notify) onValueChanged.Invoke(m_Text);
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
        public virtual void OnSubmit(BaseEventData eventData) => DeactivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
    }
}
