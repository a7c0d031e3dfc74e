/*
 * Stores the display type and resolution in PlayerPrefs and applies them to the screen. On start
 * it saves the serialized default display type if none is stored, collects the wide resolutions,
 * saves the current resolution on first launch, then parses the saved text and applies it.
 * Resolutions travel as text: the options menu lists them, passes the chosen text to
 * switchResolutionTo, and the parser reads it back, so that text format is the contract between
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CanvasMenuClass : MonoBehaviour
{
    [SerializeField]
    private int defaultDisplaySettings; // 0 = Exclusive; 1 = Borderless; 2 = Windowed

    void Start()
    {
        if (!PlayerPrefs.HasKey("DisplayType"))
        {
            // When a display type is already saved it is not reapplied here; only the resolution
            // call below picks full screen or windowed.
            setDisplayType(defaultDisplaySettings);
        }

        //getting available resolutions
        generateSupportedResolutions();

        //setting 'highest' resolution for first time launch
        if (!PlayerPrefs.HasKey("Resolution"))
        {
            // Stored as Unity's resolution text, for example "1920 x 1080 @ 60Hz", which
            // setResolutionFromString parses.
            PlayerPrefs.SetString("Resolution", Screen.currentResolution.ToString());
        }

        setResolutionFromString(PlayerPrefs.GetString("Resolution"));
    }

    public List<Resolution> supportedResolutions { get; } = new List<Resolution>();

    public int getDisplayTypeValue()
    {
        return PlayerPrefs.GetInt("DisplayType");
    }

    public void setDisplayType(int value)
    {
        PlayerPrefs.SetInt("DisplayType", value);
        setFullScreenMode(value);
    }

    /// <summary>
    /// Type 0 is exclusive on Windows, a maximized window on macOS and a full-screen window
    /// elsewhere; type 2 is windowed only on desktop devices. Other values leave the mode
    /// unchanged, though setDisplayType has already stored them.
    /// </summary>
    private void setFullScreenMode(int value)
    {
        switch (value)
        {
            case 0:
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                }
                else if (Application.platform == RuntimePlatform.OSXPlayer)
                {
                    Screen.fullScreenMode = FullScreenMode.MaximizedWindow;
                }
                else
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                }

                break;
            case 1:
                Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                break;
            case 2:
                if (SystemInfo.deviceType == DeviceType.Desktop)
                {
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                }
                else
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                }

                break;
        } //switch
    }

    public void generateSupportedResolutions()
    {
        foreach (var resolution in Screen.resolutions)
        {
            // Keeps widths above 640 with aspect above 1.777: 1920x1080 gives 1.7778 and stays,
            // while 1280x1024 gives 1.25 and is dropped. Each call appends, so callers fill the
            // list only once.
            if (resolution.width > 640 && (double) resolution.width / resolution.height > 1.777)
            {
                supportedResolutions.Add(resolution);
            }
        } //for
    }

    private void setResolutionFromString(string sResolution)
    {
        // Example: "1920 x 1080 @ 60Hz" becomes "1920x1080@60Hz", giving width 1920, height 1080
        // from "1080@60Hz", and refresh 60 once the last two characters are cut. Text without 'x'
        // or '@' throws.
        var setResolution = new Resolution();

        //1: Remove all white spaces from resolution
        sResolution = new string(sResolution
            .Where(c => !char.IsWhiteSpace(c))
            .ToArray()
        );

        //2: Extract width
        setResolution.width = int.Parse(sResolution.Split('x')[0]);

        //3: Extract height
        setResolution.height = int.Parse(sResolution.Split('x')[1].Split('@')[0]);

        //4: Extract refresh rate and remove Hz
        setResolution.refreshRate = int.Parse(sResolution.Split('@')[1]
            .Remove(sResolution.Split('@')[1].Length - 2)
        );

        sResolution = null;

        // The windowed display type (2) asks for a window; every other type asks for full screen.
        if (getDisplayTypeValue() != 2)
        {
            Screen.SetResolution(setResolution.width, setResolution.height, true, setResolution.refreshRate);
        }
        else
        {
            Screen.SetResolution(setResolution.width, setResolution.height, false, setResolution.refreshRate);
        }
    }

    public void switchResolutionTo(string sResolution)
    {
        PlayerPrefs.SetString("Resolution", sResolution);
        setResolutionFromString(sResolution);
    }
}
