/*
 * Checks the menu scene: the version label, the quit and play actions, the display settings
 * applied at launch, and the options controls that read and write the same PlayerPrefs keys. Tests
 * set PlayerPrefs, the platform, the devices or the screen before Load, so the launch code sees
 * those values.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// Switches the panels directly and steps once, so the options menu's start-up code stores or
    /// loads its defaults before the test reads PlayerPrefs.
    /// </summary>
    static GameObject OpenOptions()
    {
        Find("MainMenu").SetActive(false);
        Find("OptionsMenu").SetActive(true);
        Engine.Step();
        return Find("OptionsMenu");
    }

    [Fact]
    public void MainMenuShowsTheVersionPlaysAndQuits()
    {
        bool quit = false;
        Action quitting = () => quit = true;
        Application.quitting += quitting;
        Load("Menu-Demo");
        Assert.Equal("Build: " + Application.version, Text("Version").text);

        Find("MainMenu").SendMessage("QuitGame");
        // The handler is detached straight after QuitGame, so it is attached for that call only.
        Application.quitting -= quitting;
        Assert.True(quit);
        Assert.Equal(1, Count("QUIT!"));

        Find("MainMenu").SendMessage("playGame");
        Engine.Step();
        Assert.Equal("Blob-Multiplayer-Demo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FirstLaunchStoresAndAppliesTheDisplaySettings()
    {
        // On a first Windows launch, DisplayType 0 is stored and applied as exclusive full screen,
        // and the last listed mode, 1920 x 1080 @ 60Hz, is stored as the resolution.
        Application.platform = RuntimePlatform.WindowsPlayer;
        Load("Menu-Demo");
        var canvas = Get<CanvasMenuClass>("Canvas");
        Assert.Equal(0, PlayerPrefs.GetInt("DisplayType"));
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal("1920 x 1080 @ 60Hz", PlayerPrefs.GetString("Resolution"));
        Assert.Equal(new[] { "1280 x 720 @ 60Hz", "1920 x 1080 @ 60Hz" }, canvas.supportedResolutions.Select(r => r.ToString()));

        canvas.switchResolutionTo("1280 x 720 @ 60Hz");
        Assert.Equal("1280 x 720 @ 60Hz", Screen.currentResolution.ToString());

        // A later launch keeps the stored display type and applies the stored resolution.
        PlayerPrefs.SetInt("DisplayType", 1);
        // Moving the screen to 1920 x 1080 shows that the reload applies the stored 1280 x 720 and
        // does not just keep the current mode.
        Screen.SetResolution(1920, 1080, true, 60);
        Load("Menu-Demo");
        Assert.Equal(1, PlayerPrefs.GetInt("DisplayType"));
        Assert.Equal("1280 x 720 @ 60Hz", Screen.currentResolution.ToString());
    }

    [Fact]
    public void OptionsMenuStoresDefaultsAndFollowsItsControls()
    {
        Load("Menu-Demo");
        var options = OpenOptions();
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("xAxisSensitivity"));
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("xAxisDeadZone"));
        Assert.Equal(1.5f, Get<Slider>("XAxisSensitivitySlider").value);
        Assert.Equal("1.5", Text("XAxisSensitivitySliderValue").text);
        // The dead-zone slider works in thousandths: 0.2 shows as 200, and sending 300 stores 0.3.
        Assert.Equal(200f, Get<Slider>("XAxisDeadZoneSlider").value, 3);
        Assert.Equal("0.2", Text("XAxisDeadZoneSliderValue").text);

        options.SendMessage("xAxisSensitivityOnSliderValueChanged", 0.8f);
        options.SendMessage("xAxisDeadZoneOnSliderValueChanged", 300f);
        Assert.Equal("0.8", Text("XAxisSensitivitySliderValue").text);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("xAxisDeadZone"));
        Assert.Equal("0.3", Text("XAxisDeadZoneSliderValue").text);

        Assert.Equal(0, Get<TMP_Dropdown>("DisplayDropdown").value);
        options.SendMessage("DisplayDropdownValueChanged", 2);
        Assert.Equal(2, PlayerPrefs.GetInt("DisplayType"));
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

        var resolutions = Get<TMP_Dropdown>("ResolutionDropdown");
        Assert.Equal(new[] { "1280 x 720 @ 60Hz", "1920 x 1080 @ 60Hz" }, resolutions.options.Select(o => o.text));
        // The dropdown lists the two supported modes and starts on index 1, the current 1920 x
        // 1080. Choosing index 0 switches the screen to 1280 x 720.
        Assert.Equal(1, resolutions.value);
        options.SendMessage("ResolutionDropdownValueChanged", 0);
        Assert.Equal("1280 x 720 @ 60Hz", Screen.currentResolution.ToString());
    }

    [Fact]
    public void StoredSensitivityIsKeptOverTheSceneDefault()
    {
        // A sensitivity already in PlayerPrefs is kept and shown on the slider instead of the
        // scene's 1.5.
        PlayerPrefs.SetFloat("xAxisSensitivity", 0.7f);
        Load("Menu-Demo");
        OpenOptions();
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("xAxisSensitivity"));
        Assert.Equal(0.7f, Get<Slider>("XAxisSensitivitySlider").value);
    }

    [Fact]
    public void GamepadDefaultsToFullSensitivityAndTheInputSystemsDeadZone()
    {
        // With a gamepad attached, the defaults become sensitivity 1 and dead zone 0.125, and the
        // slider minimum is 125, the same value in thousandths.
        InputSystem.AddDevice<Gamepad>();
        Load("Menu-Demo");
        OpenOptions();
        Assert.Equal(1f, PlayerPrefs.GetFloat("xAxisSensitivity"));
        Assert.Equal(0.125f, PlayerPrefs.GetFloat("xAxisDeadZone"));
        Assert.Equal(125f, Get<Slider>("XAxisDeadZoneSlider").minValue);

        // A stored dead zone above the minimum stays when the options open again.
        PlayerPrefs.SetFloat("xAxisDeadZone", 0.3f);
        Load("Menu-Demo");
        OpenOptions();
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("xAxisDeadZone"));
        Assert.Equal(300f, Get<Slider>("XAxisDeadZoneSlider").value, 3);
    }

    [Fact]
    public void OptionsKeepACurrentResolutionOutsideTheList()
    {
        // 1280 x 1024 is not among the supported modes, and opening the options must leave it as
        // the current resolution.
        Screen.SetResolution(1280, 1024, true, 60);
        Load("Menu-Demo");
        OpenOptions();
        Assert.Equal("1280 x 1024 @ 60Hz", Screen.currentResolution.ToString());
    }

    [Fact]
    public void StoredWindowedDisplayTypeAsksForAWindow()
    {
        // A stored DisplayType 2 turns a full-screen window into a windowed screen on load.
        PlayerPrefs.SetInt("DisplayType", 2);
        Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
        Load("Menu-Demo");
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
    }
}
