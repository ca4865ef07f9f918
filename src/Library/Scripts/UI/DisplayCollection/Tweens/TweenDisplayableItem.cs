using UnityEngine;

namespace Library.Scripts.UI.DisplayCollection.Tweens
{
    /// <summary>
    /// A DisplayableItem that fades in and out with LeanTween instead of switching at once. It
    /// stops taking taps as soon as it starts to hide and takes them again as soon as it starts
    /// to show.
    /// </summary>
    public class TweenDisplayableItem : DisplayableItem
    {
        [SerializeField]
        private float m_tweenDuration = 0.25f;

        private float tweenDuration
        {
            get { return m_tweenDuration; }
        }

        /// <summary>
        /// A fade cut short while the object was inactive is finished at once.
        /// </summary>
        protected virtual void OnEnable()
        {
            LeanTween.cancel(gameObject);
            canvasGroup.alpha = visible ? 1.0f : 0.0f;
        }

        protected virtual void OnDestroy()
        {
            LeanTween.cancel(gameObject);
        }

        /// <summary>
        /// Editor only: shows the serialized state on a CanvasGroup the object already has.
        /// </summary>
        protected virtual void OnValidate()
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = visible ? 1.0f : 0.0f;
            }
        }

        protected override void ApplyVisibility(bool changed)
        {
            if (!changed)
            {
                base.ApplyVisibility(changed);
                return;
            }

            CanvasGroup group = canvasGroup;
            group.interactable = visible;
            group.blocksRaycasts = visible;

            // The alpha rides in a colour's alpha channel, the form of LeanTween.value used across
            // the game.
            float target = visible ? 1.0f : 0.0f;
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, new Color(1f, 1f, 1f, group.alpha), new Color(1f, 1f, 1f, target), tweenDuration)
                .setEase(visible ? LeanTweenType.easeOutCubic : LeanTweenType.easeInCubic)
                .setOnUpdate((Color val) => { group.alpha = val.a; });
        }
    }
}
