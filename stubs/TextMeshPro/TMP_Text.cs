// Stand-in for TextMeshPro: text components that only hold their text and colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
        public void SetText(string value) => text = value;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
