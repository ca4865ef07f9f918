/*
 * One tutorial panel. On show it slides in from just right of the manager's right anchor,
 * displaying expert or novice text; on hide it slides past the left anchor and then tells the
 * manager it has finished.
 */
using UnityEngine;

public class TutorialStep : MonoBehaviour
{
    public TutorialManager tutorialManager;
    public TMPro.TextMeshPro proTutorial;
    public TMPro.TextMeshPro noviceTutorial;
    public TutorialStep nextStep;

    public void show(bool showExpert)
    {
        // When both fields point at the same text, that single object is simply shown.
        if (proTutorial != noviceTutorial)
        {
            proTutorial.gameObject.SetActive(showExpert);
            noviceTutorial.gameObject.SetActive(!showExpert);
        }
        else
        {
            proTutorial.gameObject.SetActive(true);
        }

        transform.position = transform.position.MoveXTo(tutorialManager.rightAnchor.transform.position.x + 5);
        LeanTween.moveLocalX(gameObject, 0, 0.5f).setEase(LeanTweenType.easeOutQuad);
    }

    public void hide()
    {
        LeanTween.moveX(gameObject, tutorialManager.leftAnchor.transform.position.x - 6, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
        {
            tutorialManager.tutorialFinished(this);
        });
    }
}
