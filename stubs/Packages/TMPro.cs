// Stand-in for TextMesh Pro (TMPro): text labels and the input field, with SetText's {0}, {1} filling.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";

        public void SetText(string format, params float[] values) =>
            text = string.Format(CultureInfo.InvariantCulture, format, values.Cast<object>().ToArray());
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";

        // Focus only matters for a keyboard; the host types into the field directly.
        public void Select() { }
        public void ActivateInputField() { }
    }
}
