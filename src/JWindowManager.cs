using System;
using DG.Tweening;
using UnityEngine;

namespace Zensator
{
    public class JWindowManager
    {
        CanvasGroup _screenCover;

        /// <summary>
        /// The screen cover fades out over half the time, the action runs, and it fades back in.
        /// </summary>
        public void FadeOutIn(float seconds, Action action)
        {
            if (!_screenCover)
                _screenCover = new GameObject("ScreenCover").AddComponent<CanvasGroup>();
            _screenCover.alpha = 0;
            _screenCover.DOFade(1, seconds / 2).onComplete += () =>
            {
                action();
                _screenCover.DOFade(0, seconds / 2);
            };
        }
    }
}
