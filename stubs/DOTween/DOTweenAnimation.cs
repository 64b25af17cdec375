// Stand-in for DOTween Pro's DOTweenAnimation component (a tween set up on a GameObject); not the real package.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { None, Move, LocalMove, LocalRotate, Scale, Fade }

    // Builds its tween in Awake from the fields (after AddComponent, set the fields and call CreateTween); the tween targets the GameObject.
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float duration = 1f, delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isRelative, autoPlay = true, autoKill = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        [NonSerialized] public Tween tween;

        void Awake() { CreateTween(); }

        public void CreateTween()
        {
            tween?.Kill();
            tween = null;
            var tr = transform;
            Vector3 Rel(Vector3 now) { return isRelative ? now + endValueV3 : endValueV3; }
            switch (animationType)
            {
                case DOTweenAnimationType.Move: tween = tr.DOMove(Rel(tr.position), duration); break;
                case DOTweenAnimationType.LocalMove: tween = tr.DOLocalMove(Rel(tr.localPosition), duration); break;
                case DOTweenAnimationType.LocalRotate: tween = tr.DOLocalRotate(Rel(tr.localEulerAngles), duration); break;
                case DOTweenAnimationType.Scale: tween = tr.DOScale(Rel(tr.localScale), duration); break;
                case DOTweenAnimationType.Fade:
                    var g = GetComponent<CanvasGroup>();
                    if (g != null) tween = g.DOFade(isRelative ? g.alpha + endValueFloat : endValueFloat, duration);
                    break;
            }
            if (tween == null) return;
            tween.SetTarget(gameObject).SetEase(easeType).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill);
            if (!autoPlay) tween.Pause();
        }
    }
}
