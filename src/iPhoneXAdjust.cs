/*
 * Holds static layout offsets that other scripts read, set once in Awake. Every offset stays at
 * its field default (0, with optionsCardsScale 1 and botBarButtons 1.061007) unless
 * NoodleRoundedCorners reports a rounded screen; in that case Awake assigns the rounded-screen
 * values. Readers must run after this Awake to see the adjusted values.
 */
using UnityEngine;

public class iPhoneXAdjust : MonoBehaviour {
    private static bool iPhoneX;

    public static float menuCardLayoutAdjust;
    public static float menuTitleCardLayoutAdjust;

    public static float optionsCardsX;
    public static float optionsCardsY;
    /// <summary>
    /// Default 1 leaves other screens at their normal size; rounded screens get 1.3.
    /// </summary>
    public static float optionsCardsScale = 1f;
    public static int optionsHideY;

    public static float topBarY;
    public static float botBarY;

    public Transform topBarBasic;
    public Transform topBarIphoneX;

    public static float foundationSpacing;
    public static float tableauSpacing;
    public static float boosterSpacing;
    public static float reinforcementSpacing;
    public static float dealPileSpacing;

    /// <summary>
    /// Default for screens without rounded corners; Awake lowers it to 0.94000006 on rounded ones.
    /// </summary>
    public static float botBarButtons = 1.061007f;

    public static float pauseMenuOverlay;
    public static float gameEndOverlay;

    public static float notifierShowAdjust;
    public static float notifierHideAdjust;

    public static float purchaseMenuTabY;
    public static float purchaseMenuInY;
    public static float purchaseMenuOutY;

    public static float moreGamesY;

    void Awake () {
        iPhoneX = Platform.isiPhoneX ();
        iPhoneX = NoodleRoundedCorners.instance.isRounded(); // for some reason the plugin isnt reporting iphone x's as iphone x
        // Values are assigned rather than added, so running Awake again gives the same layout.
        if (iPhoneX) {
            menuCardLayoutAdjust = -1f;
            menuTitleCardLayoutAdjust = -0.5f;

            optionsCardsX = -0.14f;
            optionsCardsY = -0.54f;
            optionsCardsScale = 1.3f;
            optionsHideY = 10;

            topBarY = -0.91f;
            botBarY = 0.75f;

            foundationSpacing = 0.4f;
            tableauSpacing = 0.25f;
            boosterSpacing = reinforcementSpacing = 0.2f;
            dealPileSpacing = -0.8f;

            botBarButtons = 0.94000006f;

            pauseMenuOverlay = -0.3f;
            gameEndOverlay = -0.3f;

            notifierShowAdjust = -0.18f;
            notifierHideAdjust = 0.5f;

            purchaseMenuTabY = -1f;
            purchaseMenuInY = -2.64f;
            purchaseMenuOutY = 0.6f;

            moreGamesY = 1f;
        }
    }
}
