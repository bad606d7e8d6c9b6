/*
 * Colours the camera background and the level bar fill from the current level's palette each time
 * OnPlay is raised, then the four materials from either the perfect palette or that same level
 * palette. SetLevelColors ends by calling SetPerfectColors. SetPerfectColors chooses by reading
 * PerfectMode.instance.perfect at the moment it runs, so calling it again recolours only the
 * materials.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colours the scene from the palettes: the current level's when a level starts, the perfect-mode
/// one on the buildings and roads while the boost is on.
/// </summary>
public class ColorController : MonoBehaviour
{
    public static ColorController instance;

    [SerializeField] private List<ColorScheme> levelColorSchemes;
    [SerializeField] private ColorScheme perfectColorScheme;
    [SerializeField] private Image levelBarFill;

    [Header("Materials")]
    [SerializeField] private Material buildings;
    [SerializeField] private Material buildingsLight;
    [SerializeField] private Material curveRoad;
    [SerializeField] private Material leftRightRoad;

    public Color buildingLightBlowColor;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        EventManager.OnPlay += SetLevelColors;
    }

    private ColorScheme LevelColorScheme()
    {
        // Level numbers start at 1 and the palettes repeat: with 3 schemes, level 4 gives (4 - 1)
        // % 3 = 0, the first scheme.
        return levelColorSchemes[(LevelManager.instance.currentLevel - 1) % levelColorSchemes.Count];
    }

    private void SetLevelColors()
    {
        ColorScheme scheme = LevelColorScheme();
        Camera.main.backgroundColor = scheme.cameraBackgroundColor;
        levelBarFill.color = scheme.levelBarFillColor;

        SetPerfectColors();
    }

    public void SetPerfectColors()
    {
        ColorScheme scheme = PerfectMode.instance.perfect ? perfectColorScheme : LevelColorScheme();
        buildings.color = scheme.buildingsColor;
        buildingsLight.color = scheme.buildingsLightColor;
        curveRoad.color = scheme.curveRoadColor;
        leftRightRoad.color = scheme.leftRightRoadColor;
    }
}
