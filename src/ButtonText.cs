using System;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;

public class ButtonText :  MonoBehaviour, IAnimatorStateEnterHandler, IAnimatorStateExitHandler
{
    private TMP_Text m_text;

    TMP_Text text
    {
        get
        {
            // Caches the TMP_Text on first use; Unity's null check also fetches it again if the
            // cached component was destroyed.
            return m_text ? m_text: m_text = GetComponent<TMP_Text>();
        }
    }

    public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Pressed"))
        {
            text.text = text.text.Replace('H', 'a');
            text.text = text.text.Replace('O', 'b');
            text.text = text.text.Replace('I', 'c');
        }
    }

    public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Pressed"))
        {
            text.text = text.text.Replace('a', 'H');
            text.text = text.text.Replace('b', 'O');
            text.text = text.text.Replace('c', 'I');
        }
    }
}
