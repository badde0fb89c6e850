// Stands in for UnityEngine.UI: the uGUI components as data, and the Font a Text uses (nothing is drawn or laid out).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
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

        // Setting a new value tells the listeners; turning one on turns its group's others off.
        public bool isOn
        {
            get { return value; }
            set
            {
                // Turning a grouped toggle off always succeeds here, while the engine keeps it on
                // when no other toggle in its group is on and the group does not allow switching
                // off.
                if (this.value == value)
                {
                    return;
                }
                this.value = value;
                if (value && group)
                {
                    foreach (Toggle other in FindObjectsOfType<Toggle>().Where(t => t != this && t.group == group))
                    {
                        other.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth = -1f;
        public float minHeight = -1f;
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
        public bool childControlHeight = true;
        public bool childForceExpandHeight = true;
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public float verticalNormalizedPosition = 1f;
    }
}

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
    }

    public class Font : Object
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
