// Stand-in for TextMesh Pro (TMPro): a text holds what it shows; a dropdown holds its options and
// the selected index, and tells its listeners of a change. Called members only.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        int selected;

        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; }
        }

        public List<OptionData> options { get; } = new List<OptionData>();

        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        /// <summary>The selected option. A value outside the options selects the nearest one; a value
        /// other than the selected one calls onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                if (value != selected)
                {
                    selected = System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                    onValueChanged.Invoke(selected);
                }
            }
        }

        /// <summary>Nothing to redraw: the host shows value and options as they are.</summary>
        public void RefreshShownValue()
        {
        }
    }
}
