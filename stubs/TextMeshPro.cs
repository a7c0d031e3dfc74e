// Stand-in for TextMesh Pro (TMPro): a text holds what it shows; a dropdown holds its options and
// the selected index. Called members only.
using System.Collections.Generic;
using UnityEngine;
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
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; }
        }

        public List<OptionData> options { get; } = new List<OptionData>();

        /// <summary>The selected option; -1 selects none.</summary>
        public int value { get; set; }

        /// <summary>Nothing to redraw: the host shows value and options as they are.</summary>
        public void RefreshShownValue()
        {
        }
    }
}
