// Plain stand-in for the TextMeshPro package's UI text (the text it shows). Not the package; see
// README.md.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
