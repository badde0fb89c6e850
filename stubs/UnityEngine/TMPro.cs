// Stands in for TextMesh Pro's UI text component as data (nothing is drawn).
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = string.Empty;
    }
}
