using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The suit colours (palettes) and card back colours the player picks in options. Both choices
/// are kept in prefs; a change is redrawn on every card on the table.
/// </summary>
public class ColorPalette : MonoBehaviour
{
    [Serializable]
    public class Palette
    {
        /// <summary>
        /// One colour per suit; single-suit games pick any of the 5.
        /// </summary>
        public Color[] suits;

        public Palette(params Color[] suits)
        {
            this.suits = suits;
        }
    }

    public List<Palette> palettes;
    public int curPalette;

    /// <summary>
    /// Card back colours; curBackPalette is the one in use.
    /// </summary>
    public Color[] backColors;
    public int curBackPalette;

    public UpDownManager manager;

    void Awake()
    {
        // Classic, pastel and bold.
        palettes = new List<Palette>
        {
            new Palette(new Color(0.13f, 0.13f, 0.16f), new Color(0.84f, 0.16f, 0.2f), new Color(0.16f, 0.55f, 0.3f), new Color(0.18f, 0.36f, 0.78f), new Color(0.58f, 0.21f, 0.45f)),
            new Palette(new Color(0.36f, 0.4f, 0.5f), new Color(0.93f, 0.5f, 0.55f), new Color(0.45f, 0.75f, 0.6f), new Color(0.5f, 0.65f, 0.9f), new Color(0.78f, 0.6f, 0.86f)),
            new Palette(new Color(0f, 0f, 0f), new Color(1f, 0f, 0.1f), new Color(0f, 0.65f, 0.2f), new Color(0f, 0.35f, 1f), new Color(1f, 0.55f, 0f)),
        };

        backColors = new Color[]
        {
            new Color(0.58f, 0.21f, 0.45f),
            new Color(0.18f, 0.36f, 0.78f),
            new Color(0.84f, 0.16f, 0.2f),
            new Color(0.16f, 0.55f, 0.3f),
            new Color(0.2f, 0.2f, 0.22f),
        };

        curPalette = ObscuredPrefs.GetInt("colorPalette", 0);

        if (curPalette < 0 || curPalette >= palettes.Count)
            curPalette = 0;

        curBackPalette = ObscuredPrefs.GetInt("cardBackPalette", 0);

        if (curBackPalette < 0 || curBackPalette >= backColors.Length)
            curBackPalette = 0;
    }

    public void nextPalette()
    {
        curPalette++;

        if (curPalette >= palettes.Count)
            curPalette = 0;

        ObscuredPrefs.SetInt("colorPalette", curPalette);
        ObscuredPrefs.Save();

        refreshCards();
    }

    public void nextBackPalette()
    {
        curBackPalette++;

        if (curBackPalette >= backColors.Length)
            curBackPalette = 0;

        ObscuredPrefs.SetInt("cardBackPalette", curBackPalette);
        ObscuredPrefs.Save();

        refreshCards();
    }

    void refreshCards()
    {
        foreach (CardInfo card in manager.allCards)
        {
            card.setupCardArt();
        }
    }
}
