// Stand-in for DOTween (DG.Tweening): the shortcut tweens of Transform, RectTransform, Camera, Graphic and SpriteRenderer.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Real DOTween's DOMove, DOMoveY, DOLocalMoveY and DOSizeDelta also take an optional
        /// snapping flag that rounds values to whole numbers. These stubs have none.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.position.y, 0, 0),
                v => target.position = new Vector3(target.position.x, v.x, target.position.z), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.localPosition.y, 0, 0),
                v => target.localPosition = new Vector3(target.localPosition.x, v.x, target.localPosition.z), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.localScale.y, 0, 0),
                v => target.localScale = new Vector3(target.localScale.x, v.x, target.localScale.z), new Vector3(endValue, 0, 0), duration);
        }

        // Euler angles are interpolated: Fast takes the shorter way to each angle, FastBeyond360 the whole given angle.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tween = new Tweener(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
            tween.shortestAngles = mode == RotateMode.Fast;
            return tween;
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tween = new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            tween.shortestAngles = mode == RotateMode.Fast;
            return tween;
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.sizeDelta.x, target.sizeDelta.y, 0),
                v => target.sizeDelta = new Vector2(v.x, v.y), new Vector3(endValue.x, endValue.y, 0), duration);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.orthographicSize, 0, 0),
                v => target.orthographicSize = v.x, new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.color.a, 0, 0),
                v => target.color = new Color(target.color.r, target.color.g, target.color.b, v.x), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.color.a, 0, 0),
                v => target.color = new Color(target.color.r, target.color.g, target.color.b, v.x), new Vector3(endValue, 0, 0), duration);
        }
    }
}
