// Stand-in for DOTween (DG.Tweening): tweens of values driven once per engine frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // After Linear the members come in In/Out/InOut triples of one family, in this order.
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        /// <summary>
        /// Real DOTween's Ease goes on with Flash, InFlash, OutFlash, InOutFlash and internal
        /// members, which this stub lacks.
        /// </summary>
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// Real DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd, which are absent here.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(null, () => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return new Tweener(null, () => new Vector3(getter(), 0, 0), v => setter((int)MathF.Round(v.x)), new Vector3(endValue, 0, 0), duration);
        }
    }

    public abstract class Tween
    {
        internal bool killed;
        internal bool completed;

        // Stops the tween where it is, without OnComplete.
        public void Kill()
        {
            // Real DOTween's Kill takes an optional complete flag that first jumps the tween to
            // its end and fires OnComplete. This one has no such argument.
            killed = true;
        }

        public bool IsPlaying()
        {
            return !killed && !completed;
        }

        internal abstract void Step(float deltaTime);
    }

    // A tween of one value (up to three components) read and written through a getter and a setter.
    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly bool hasTarget;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        Vector3 startValue, endValue, change;
        float duration, delay;
        double elapsed;
        Ease ease = Ease.Unset;
        AnimationCurve curve;
        int loops = 1;
        LoopType loopType;
        bool relative, speedBased, started;
        internal bool shortestAngles;
        Action onComplete, onUpdate;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            hasTarget = target != null;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            // Started by the runner's next update, so the options chained after creation apply.
            TweenRunner.Add(this);
        }

        /// <summary>
        /// Real DOTween also takes an overshoot, or an amplitude and period, with the ease. Here
        /// Back's overshoot and Elastic's period are fixed inside In.
        /// </summary>
        public Tweener SetEase(Ease ease) { this.ease = ease; curve = null; return this; }
        public Tweener SetEase(AnimationCurve curve) { this.curve = curve; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        /// <summary>
        /// Real DOTween also offers SetLoops with only a count, which loops with Restart. Here the
        /// loop type must always be given.
        /// </summary>
        public Tweener SetLoops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener SetSpeedBased() { speedBased = true; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
        public Tweener OnUpdate(Action action) { onUpdate = action; return this; }

        // The target jumps to the given value now and the tween animates it back to the value it had.
        public Tweener From()
        {
            Vector3 had = getter();
            setter(relative ? had + endValue : endValue);
            endValue = had;
            relative = false;
            return this;
        }

        internal override void Step(float deltaTime)
        {
            if (hasTarget && target == null)
            {
                killed = true;
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
                return;
            if (!started)
                Start();

            float time = (float)(elapsed - delay);
            bool done = loops >= 0 && time >= duration * loops;
            int loop;
            float position;
            if (done || duration <= 0)
            {
                loop = Math.Max(loops, 1) - 1;
                position = 1;
            }
            else
            {
                loop = (int)(time / duration);
                position = time / duration - loop;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                position = 1 - position;
            float eased = curve != null ? curve.Evaluate(position) : Evaluate(ease, position);
            Vector3 from = loopType == LoopType.Incremental ? startValue + change * loop : startValue;
            setter(from + change * eased);
            onUpdate?.Invoke();
            if (done && !killed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        void Start()
        {
            started = true;
            startValue = getter();
            if (relative)
                endValue = startValue + endValue;
            if (shortestAngles)
                endValue = startValue + new Vector3(DeltaAngle(startValue.x, endValue.x), DeltaAngle(startValue.y, endValue.y), DeltaAngle(startValue.z, endValue.z));
            change = endValue - startValue;
            if (speedBased)
            {
                float distance = MathF.Sqrt(change.x * change.x + change.y * change.y + change.z * change.z);
                duration = duration > 0 ? distance / duration : 0;
            }
        }

        static float DeltaAngle(float from, float to)
        {
            float delta = (to - from) % 360;
            if (delta > 180) delta -= 360;
            if (delta < -180) delta += 360;
            return delta;
        }

        // Penner's formulas: each family's In curve; Out and InOut are its mirrors.
        static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset)
                ease = Ease.OutQuad;
            if (ease == Ease.Linear)
                return t;
            int kind = ((int)ease - (int)Ease.InSine) % 3;
            Ease family = (Ease)((int)ease - kind);
            if (kind == 0)
                return In(family, t);
            if (kind == 1)
                return 1 - In(family, 1 - t);
            return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
        }

        static float In(Ease family, float t)
        {
            switch (family)
            {
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.InQuart: return t * t * t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case Ease.InCirc: return 1 - MathF.Sqrt(1 - t * t);
                case Ease.InElastic: return t <= 0 || t >= 1 ? t : -MathF.Pow(2, 10 * (t - 1)) * MathF.Sin((t - 1.075f) * 2 * MathF.PI / 0.3f);
                case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                default: return t;
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    // The hidden object whose Update advances every live tween once per frame.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            // A quit destroys every object, the runner too; a new one starts with no tweens.
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(tween);
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            // A callback may create tweens: they start next frame.
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.IsPlaying())
                    continue;
                try
                {
                    tween.Step(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.killed = true;
                }
            }
            tweens.RemoveAll(t => !t.IsPlaying());
        }
    }
}
