/*
 * Backs the options menu: it keeps the x-axis sensitivity and dead zone in PlayerPrefs and
 * forwards display and resolution choices to CanvasMenuClass. Start writes defaults only for
 * missing keys, using gamepad values when a gamepad is connected. It fills the sliders, labels and
 * dropdowns only if an object named OptionsMenu is found. Slider callbacks write PlayerPrefs and
 * refresh labels, while dropdown callbacks pass the display type index or the resolution text on
 * to CanvasMenuClass.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class OptionsMenuClass : MonoBehaviour
{
    private CanvasMenuClass canvasMenu;

    public TextMeshProUGUI xAxisSensitivityValueTextField;
    public TextMeshProUGUI xAxisDeadZoneValueTextField;
    private Slider xAxisSensitivitySlider;
    private Slider xAxisDeadZoneSlider;
    private TMP_Dropdown displayDropdown;
    private TMP_Dropdown resolutionDropdown;

    [SerializeField]
    private float defaultXAxisSensitivity;
    [SerializeField]
    private float defaultXAxisDeadZone;
    
    private void Awake()
    {
        canvasMenu = GameObject.Find("Canvas").GetComponent<CanvasMenuClass>();

        displayDropdown = GameObject.Find("DisplayDropdown").GetComponent<TMP_Dropdown>();
        resolutionDropdown = GameObject.Find("ResolutionDropdown").GetComponent<TMP_Dropdown>();
    }

    private void Start()
    {
        if (!PlayerPrefs.HasKey("xAxisSensitivity"))
        {
            // With a gamepad connected, the serialized default is replaced by 1.0 before it is
            // saved.
            if (Gamepad.current != null)
            {
                defaultXAxisSensitivity = 1.0f;
            }

            PlayerPrefs.SetFloat("xAxisSensitivity", defaultXAxisSensitivity);
        }

        if (!PlayerPrefs.HasKey("xAxisDeadZone"))
        {
            if (Gamepad.current != null)
            {
                // With a gamepad connected, the default becomes the Input System's minimum dead
                // zone.
                defaultXAxisDeadZone = InputSystem.settings.defaultDeadzoneMin;
            }

            PlayerPrefs.SetFloat("xAxisDeadZone", defaultXAxisDeadZone);
        }

        
        // GameObject.Find only finds active objects, so the UI is filled only when the options
        // menu is active.
        if(GameObject.Find("OptionsMenu"))
        {
            UpdateXAxisSensitivityValue();
            UpdateXAxisSensitivityValueText();
            
            UpdateXAxisDeadZoneValue();
            UpdateXAxisDeadZoneValueText();

            UpdateDisplayDropdownValue();
            UpdateResolutionDropdownValue();
        }
    }

    public void xAxisSensitivityOnSliderValueChanged(float value)
    {
        PlayerPrefs.SetFloat("xAxisSensitivity", value);
        UpdateXAxisSensitivityValueText();
    }

    private void UpdateXAxisSensitivityValueText()
    {
        xAxisSensitivityValueTextField = GameObject.Find("XAxisSensitivitySliderValue").GetComponent<TextMeshProUGUI>();
        SetXAxisSensitivityValueText((PlayerPrefs.GetFloat("xAxisSensitivity")).ToString());
    }
    
    private void SetXAxisSensitivityValueText(string text)
    {
        xAxisSensitivityValueTextField.SetText(text);
    }

    private void UpdateXAxisSensitivityValue()
    {
        xAxisSensitivitySlider = GameObject.Find("XAxisSensitivitySlider").GetComponent<Slider>();
        xAxisSensitivitySlider.value = PlayerPrefs.GetFloat("xAxisSensitivity");
    }

    public void xAxisDeadZoneOnSliderValueChanged(float value)
    {
        // The slider works in thousandths: a slider value of 125 stores 0.125.
        PlayerPrefs.SetFloat("xAxisDeadZone", value / 1000);
        UpdateXAxisDeadZoneValueText();
    }

    private void UpdateXAxisDeadZoneValueText()
    {
        xAxisDeadZoneValueTextField = GameObject.Find("XAxisDeadZoneSliderValue").GetComponent<TextMeshProUGUI>();
        SetXAxisDeadZoneValueText((PlayerPrefs.GetFloat("xAxisDeadZone")).ToString());
    }
    
    private void SetXAxisDeadZoneValueText(string text)
    {
        xAxisDeadZoneValueTextField.SetText(text);
    }

    private void UpdateXAxisDeadZoneValue()
    {
        xAxisDeadZoneSlider = GameObject.Find("XAxisDeadZoneSlider").GetComponent<Slider>();
        // Read before the minimum is raised, since a clamped slider stores its new value.
        float xAxisDeadZone = PlayerPrefs.GetFloat("xAxisDeadZone");
        if (Gamepad.current != null)
        {
            // The slider minimum uses the same thousandths scale as the stored value.
            xAxisDeadZoneSlider.minValue = InputSystem.settings.defaultDeadzoneMin * 1000;
        }
        xAxisDeadZoneSlider.value = xAxisDeadZone * 1000;
    }

    public void DisplayDropdownValueChanged(int value)
    {
        canvasMenu.setDisplayType(value);
    }

    private void UpdateDisplayDropdownValue()
    {
        // Dropdown indices 0, 1 and 2 equal the display type values, so no mapping is needed.
        displayDropdown.value = canvasMenu.getDisplayTypeValue();
    }
    
    private void UpdateResolutionDropdownValue()
    {
        resolutionDropdown.options.Clear();

        // Skipped when the list is already filled, because each generate call appends and would
        // repeat the entries.
        if (canvasMenu.supportedResolutions.Count == 0)
        {
            canvasMenu.generateSupportedResolutions();
        }

        foreach (Resolution res in canvasMenu.supportedResolutions)
        {
            // The option text is Unity's resolution text, the same format that switchResolutionTo
            // stores and parses.
            resolutionDropdown.options.Add(new TMP_Dropdown.OptionData(res.ToString()));
        }

        // Gives -1 if the current resolution was filtered out of the list; then the selection is left
        // as it is, so the screen keeps its resolution.
        int currentResolutionIndex = resolutionDropdown.options.FindIndex(o => string.Equals(o.text, Screen.currentResolution.ToString()));
        if (currentResolutionIndex >= 0)
        {
            resolutionDropdown.value = currentResolutionIndex;
        }
        
        resolutionDropdown.RefreshShownValue();
    }

    public void ResolutionDropdownValueChanged(int value)
    {
        // Passes the option's text rather than the index, since the resolution is stored and
        // parsed as text.
        canvasMenu.switchResolutionTo(resolutionDropdown.options[value].text);
    }
}
