/*
 * Counts down from a minutes:seconds setting on the TextMeshPro text beside it. Start parses the
 * setting once. While StartTimer is in effect, Update subtracts frame time, switches to seconds
 * and hundredths under a minute, and recolors under ten seconds. At zero it runs the callback
 * once, or every frame if set to repeat. ResetTimer restores the start value and color.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
public class TimerClass : MonoBehaviour 
{
    /// <summary>
    /// Parsed by ParseTimestringToSeconds; the default holds letters, so it falls back to 300
    /// seconds.
    /// </summary>
    [SerializeField] string countdown = "mm:ss";
    [SerializeField] string Format = @"mm\:ss";
    /// <summary>
    /// For 42.37 seconds left this shows "42:37".
    /// </summary>
    [SerializeField] string FormatLastMin = @"ss\:ff";
    [SerializeField] Color colorLast10 = Color.red;
    TextMeshProUGUI timerText;
    Color defaultColor;
    int timerDefault;
    float currentSeconds;
    bool timerIsCounting;
    bool runTimeIsUpContinuously;
    bool runTimerTextToZero;
    Action callbackFunctionAfterTimeIsUp;

    private void Awake()
    {
        timerText = this.GetComponent<TextMeshProUGUI>();
        defaultColor = timerText.color;
        timerText.enabled = true;
    }

    private void Start()
    {
        runTimerTextToZero = true;
        timerDefault = 0;
        // Parsed once; ResetTimer reuses this value, so editing countdown after Start has no
        // effect.
        timerDefault = ParseTimestringToSeconds();
        currentSeconds = timerDefault;
        timerText.text = TimeSpan.FromSeconds(currentSeconds).ToString(Format);
    }

    private void Update()
    {
        if(timerIsCounting)
        {
            // The subtraction sits in the condition, so after zero the value keeps falling below
            // zero each counting frame.
            if ((currentSeconds -= Time.deltaTime) <= 0)
            {
                // Writes "00:00" only once; after that, text above the final minute is no longer
                // refreshed until ResetTimer.
                if(runTimerTextToZero)
                {
                    timerText.text = TimeSpan.FromSeconds(0).ToString(Format);
                    runTimerTextToZero = false;
                }
                if (callbackFunctionAfterTimeIsUp != null)
                    TimeIsUp(callbackFunctionAfterTimeIsUp);
                // When repeating, counting stays on and the callback runs every following frame.
                if(!runTimeIsUpContinuously)
                {
                    timerIsCounting = false;                    
                    return;
                }
            }
            else if(currentSeconds <= 60)
            {
                // Only ResetTimer restores the default color.
                if(currentSeconds <= 10)
                    timerText.color = colorLast10;
                timerText.text = TimeSpan.FromSeconds(currentSeconds).ToString(FormatLastMin);
                return;
            }
            else if(runTimerTextToZero)
                timerText.text = TimeSpan.FromSeconds(currentSeconds).ToString(Format);
        }
    }

    int ParseTimestringToSeconds()
    {
        if (!countdown.Contains("m") &&
            !countdown.Contains("s") &&
            countdown.Contains(":") &&
            countdown.Split(':').Length == 2 &&
            countdown.Split(':').All(part => part.Length > 0) &&
            countdown.Split(':')[0].All(char.IsDigit) &&
            countdown.Split(':')[1].All(char.IsDigit))
        {
            // "5:07" gives 5 * 60 + 7 = 307 seconds.
            return int.Parse(countdown.Split(':')[0]) * 60 + int.Parse(countdown.Split(':')[1]);
        }
        else 
            return 5 * 60;
    }

    void TimeIsUp(Action customMethod) { customMethod(); }

    public void StartTimer() { timerIsCounting = true; }
    public void StopTimer() { timerIsCounting = false; }
    /// <summary>
    /// Does not change whether the timer is counting; the text counts down again.
    /// </summary>
    public void ResetTimer() 
    { 
        runTimerTextToZero = true;
        currentSeconds = timerDefault;
        timerText.color = defaultColor;
        timerText.text = TimeSpan.FromSeconds(currentSeconds).ToString(Format);
    }
    public void SetCallbackForAfterTimeIsUp(Action callbackFunction) { callbackFunctionAfterTimeIsUp = callbackFunction; }
    public void RunCallBackContinuously(bool bValue) { runTimeIsUpContinuously = bValue; }
}
