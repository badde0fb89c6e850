// Stands in for UnityEngine.UI: the uGUI components as data (nothing is drawn or laid out).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // As the engine does: a CanvasGroup above that is not interactable blocks it too.
        public bool IsInteractable()
        {
            return interactable && GetComponentsInParent<CanvasGroup>(true).All(g => g.interactable);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool value;

        // Setting a new value tells the listeners, and turns the group's other toggles off.
        public bool isOn
        {
            get { return value; }
            set
            {
                if (this.value == value)
                {
                    return;
                }
                this.value = value;
                if (value && group)
                {
                    foreach (Toggle other in group.GetComponentsInChildren<Toggle>(true).Where(t => t != this && t.group == group && t.isOn))
                    {
                        other.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            this.value = value;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        string value = string.Empty;

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? string.Empty;
                if (this.value != v)
                {
                    this.value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f;
        public float minHeight = -1f;
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
        public float flexibleHeight = -1f;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : MonoBehaviour
    {
        public float spacing;
        public bool childControlWidth = true;
        public bool childControlHeight = true;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public bool vertical = true;
        public bool horizontal = true;
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
    }
}

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
    }

    public partial class Font
    {
        public CharacterInfo[] characterInfo = new CharacterInfo[0];

        // Adds the glyphs of the text that the font does not hold yet at that size and style.
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
            List<CharacterInfo> glyphs = new List<CharacterInfo>(characterInfo ?? new CharacterInfo[0]);
            foreach (char ch in characters.Distinct())
            {
                if (!glyphs.Any(g => g.index == ch && g.size == size && g.style == style))
                {
                    glyphs.Add(new CharacterInfo { index = ch, size = size, style = style });
                }
            }
            characterInfo = glyphs.ToArray();
        }
    }
}
