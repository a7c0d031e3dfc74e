/*
 * Declares three axis choices: both, horizontal only, or vertical only.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public enum AxisOptions { Both, Horizontal, Vertical }
