/*
 * Runs a chain of tutorial steps over a fading backdrop, with back navigation disabled while a
 * step is on screen. showTutorial fades in the backdrop and shows a step in expert or novice
 * wording. nextStep, sent by a button, hides the step once tapDelayTime has passed, and the step's
 * hide tween calls tutorialFinished, which shows the linked next step or ends the tutorial. Index
 * 9 sets showingQuestion, and setExpert and setNovice save the choice and move on; finishing that
 * step deals the tutorial game and starts step 0 under the "doneTut_Main" save key.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public GameObject leftAnchor;
    public GameObject rightAnchor;
    public UpDownManager manager;

    [Header("-------------------------------------------------------------")]
    [Space(4)]
    public TutorialStep[] tutorials;
    public tk2dSprite backdrop;

    [Header("-------------------------------------------------------------")]
    [Space(4)]
    public float tapDelayTime;
    /// <summary>
    /// -1 means no step is timing; otherwise this counts seconds since the current step appeared.
    /// </summary>
    public float timeFromShow = -1;
    string currentTutorial;
    bool currentlyExpert = false;
    TutorialStep currentStep;

    bool showingQuestion = false;

    public TWButton nextStepButton;

    void Start()
    {
        // The expert or novice choice persists across sessions under this key.
        currentlyExpert = ObscuredPrefs.GetBool("expertTutorial", false);

        timeFromShow = -1;
    }

    void Update()
    {
        if (timeFromShow >= 0)
        {
            timeFromShow += Time.deltaTime;
        }
    }

    public void showTutorial(int tutorial, string saveName = "")
    {
        NoodleBackHandler.instance.backEnabled = false;
        currentTutorial = saveName;

        // Fades the backdrop in from clear only when it is hidden, so chained calls don't restart
        // the fade.
        if (!backdrop.gameObject.activeSelf)
        {
            backdrop.gameObject.SetActive(true);
            backdrop.color = Color.clear;
            LeanTween.value(backdrop.gameObject, backdrop.color, new Color(0, 0, 0, 0.49f), 0.3f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((Color val) =>
            {
                backdrop.color = val;
            });
        }

        showingQuestion = false;

        nextStepButton.enable();

        if (tutorial == 9)
        {
            showingQuestion = true;

            // Backdrop taps stay blocked until setExpert or setNovice enables them again, so only
            // an answer moves on.
            backdrop.gameObject.GetComponent<TWButton>().disable();
        }

        tutorials[tutorial].gameObject.SetActive(true);
        currentStep = tutorials[tutorial];
        currentStep.show(currentlyExpert);

        timeFromShow = 0;
    }

    void nextStep()
    {
        // Taps within tapDelayTime of a step appearing are ignored, so a quick double tap can't
        // skip a step.
        if (timeFromShow > tapDelayTime)
        {
            currentStep.hide();

            // nextStepButton is disabled once tutorials[4] is hidden; the next showTutorial call
            // enables it again.
            if (currentStep == tutorials[4])
            {
                nextStepButton.disable();
            }
        }
    }

    void setExpert()
    {
        backdrop.gameObject.GetComponent<TWButton>().enable();
        currentlyExpert = true;
        ObscuredPrefs.SetBool("expertTutorial", currentlyExpert);
        ObscuredPrefs.Save();
        // For a positive tapDelayTime this passes nextStep's check at once; for example, 0.5
        // becomes 1, and 1 > 0.5.
        timeFromShow = tapDelayTime * 2;
        nextStep();
    }

    void setNovice()
    {
        backdrop.gameObject.GetComponent<TWButton>().enable();
        currentlyExpert = false;
        ObscuredPrefs.SetBool("expertTutorial", currentlyExpert);
        ObscuredPrefs.Save();
        timeFromShow = tapDelayTime * 2;
        nextStep();
    }

    public void tutorialFinished(TutorialStep tutorial)
    {
        tutorial.gameObject.SetActive(false);
        // A non-empty save key is marked true as each step finishes.
        if (currentTutorial != string.Empty)
        {
            ObscuredPrefs.SetBool(currentTutorial, true);
        }

        // After the question step, the main tutorial restarts from step 0 with the "doneTut_Main"
        // key.
        if (showingQuestion)
        {
            manager.dealTutorial();
            showTutorial(0, "doneTut_Main");
        }
        else if (tutorial.nextStep != null)
        {
            timeFromShow = 0;
            currentStep = tutorial.nextStep;
            currentStep.gameObject.SetActive(true);
            currentStep.show(currentlyExpert);
        }
        else
        {
            endTutorial();
        }
    }

    void endTutorial()
    {
        LeanTween.value(backdrop.gameObject, backdrop.color, Color.clear, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((Color val) =>
        {
            backdrop.color = val;
        }).setOnComplete(() => {

            backdrop.gameObject.SetActive(false);
            // At the end of the main tutorial, back navigation stays off and getHints runs
            // instead.
            if (currentTutorial != "doneTut_Main")
            {
                NoodleBackHandler.instance.backEnabled = true;
            }
        });

        if (currentTutorial == "doneTut_Main")
        {
            // Runs straight away, while the backdrop is still fading out.
            manager.getHints();
        }

        timeFromShow = -1;
    }
}
