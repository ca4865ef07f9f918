/*
 * Shows or hides a blocking object together with a waiting animation. isShowing reads the block's
 * own active flag and not its active state in the hierarchy.
 */
using UnityEngine;

public class PurchasingBlock : MonoBehaviour
    {
    public GameObject block;
    public waitingAnimator waiting;

    public void show()
        {
        block.SetActive(true);
        waiting.playAnimation();
        }

    public void hide()
        {
        block.SetActive(false);
        waiting.stopAnimation();
        }

    public bool isShowing()
        {
        return block.activeSelf;
        }
    }
