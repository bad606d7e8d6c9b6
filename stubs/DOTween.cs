// Stand-in for the DOTween library (DG.Tweening): a small working tween library with the members the
// game calls. Tweens advance each frame on the game's time; a tween whose target is destroyed stops
// quietly; Kill, Pause and Play do nothing on a null tween.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, InQuint, OutQuint, OutCubic, OutQuad }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal object target;
        internal bool killed, paused, started, completed;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onComplete, onUpdate;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>Moves the tween to time t: it takes its start values the first time, then applies the eased value.</summary>
        internal virtual void Goto(float t)
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            elapsed = Math.Min(t, duration);
            apply?.Invoke(duration <= 0 ? 1 : DOVirtual.EasedValue(0, 1, elapsed / duration, ease));
            Updated();
        }

        protected void Updated()
        {
            onUpdate?.Invoke();
            if (elapsed >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastAt;

        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence Join(Tween t) => Insert(lastAt, t);
        public Sequence AppendInterval(float interval) { lastAt = duration; duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence Insert(float at, Tween t)
        {
            DOTween.Active.Remove(t);
            items.Add(new Item { at = at, tween = t });
            lastAt = at;
            duration = Math.Max(duration, at + t.duration);
            return this;
        }

        public Sequence InsertCallback(float at, TweenCallback callback)
        {
            items.Add(new Item { at = at, callback = callback });
            lastAt = at;
            duration = Math.Max(duration, at);
            return this;
        }

        // Nested tweens and callbacks run in the order of their start times, so one that ends
        // sets its last value before the next one on the same property takes its start value.
        internal override void Goto(float t)
        {
            started = true;
            elapsed = Math.Min(t, duration);
            foreach (Item item in items.OrderBy(i => i.at).ToList())
            {
                if (killed)
                    return;
                if (elapsed < item.at)
                    continue;
                if (item.tween != null && !item.tween.completed && !item.tween.killed && !item.tween.TargetGone)
                    item.tween.Goto(elapsed - item.at);
                else if (item.callback != null && !item.fired)
                {
                    item.fired = true;
                    item.callback();
                }
            }
            if (!killed)
                Updated();
        }
    }

    /// <summary>Advances the live tweens each frame, as DOTween's own component does.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.TargetGone)
                    t.killed = true;
                if (!t.killed && !t.paused)
                    t.Goto(t.elapsed + Time.deltaTime);
                if (t.killed || t.completed)
                    tweens.Remove(t);
            }
        }
    }

    public static class DOTween
    {
        static DOTweenComponent component;

        internal static List<Tween> Active
        {
            get
            {
                if (component == null)
                    component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                return component.tweens;
            }
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence { ease = Ease.Linear };
            Active.Add(s);
            return s;
        }

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            Tweener t = new Tweener { target = target, duration = duration };
            t.begin = () => start = get();
            t.apply = p => set(lerp(start, end, p));
            Active.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make(null, () => getter(), v => setter(v), endValue, duration, (a, b, p) => (int)Math.Round(a + (b - a) * p));

        public static int Kill(object target) =>
            Active.Where(t => t.target == target).Count(t => t.killed = true);
    }

    public static class DOVirtual
    {
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease ease)
        {
            float x = lifetimePercentage;
            float eased = ease switch
            {
                Ease.Linear => x,
                Ease.InQuint => x * x * x * x * x,
                Ease.OutQuint => 1 - MathF.Pow(1 - x, 5),
                Ease.OutCubic => 1 - MathF.Pow(1 - x, 3),
                _ => 1 - (1 - x) * (1 - x),
            };
            return from + (to - from) * eased;
        }
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static void Kill(this Tween t)
        {
            if (t != null)
                t.killed = true;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.paused = true;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.paused = false;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random shake = new System.Random();

        static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            DOTween.Make(target, get, set, end, duration, Mathf.LerpUnclamped);

        static Tweener Position(Transform t, int axis, float end, float duration) =>
            Float(t, () => t.position[axis], v => { Vector3 p = t.position; p[axis] = v; t.position = p; }, end, duration);

        public static Tweener DOMoveX(this Transform t, float end, float duration) => Position(t, 0, end, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration) => Position(t, 1, end, duration);
        public static Tweener DOMoveZ(this Transform t, float end, float duration) => Position(t, 2, end, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, end, duration, Vector3.LerpUnclamped);

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            Float(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), end, duration);

        public static Tweener DOScale(this Transform t, float end, float duration) =>
            DOTween.Make(t, () => t.localScale, v => t.localScale = v, new Vector3(end, end, end), duration, Vector3.LerpUnclamped);

        public static Tweener DOScaleX(this Transform t, float end, float duration) =>
            Float(t, () => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), end, duration);

        /// <summary>
        /// The snapping argument is ignored in this stub, here and in DOAnchorPosY; DOTween rounds
        /// the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            Float(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            Float(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, duration);

        // Fast takes the shortest way to the target angles; FastBeyond360 goes all the way to them.
        static Tweener Rotate(Transform t, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Vector3 start = default, to = end;
            Tweener tween = DOTween.Make<Vector3>(t, null, v =>
            {
                if (local) t.localEulerAngles = v;
                else t.eulerAngles = v;
            }, end, duration, (a, b, p) => Vector3.LerpUnclamped(start, to, p));
            tween.begin = () =>
            {
                start = local ? t.localEulerAngles : t.eulerAngles;
                if (mode == RotateMode.Fast)
                    to = start + new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
            };
            return tween;
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, true, end, duration, mode);

        public static Tweener DORotate(this Transform t, Vector3 end, float duration) => Rotate(t, false, end, duration, RotateMode.Fast);

        /// <summary>Shakes the position around where it starts, less and less, and puts it back there at the end.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato = 10, float randomness = 90)
        {
            // vibrato and randomness are ignored in this stub, which jumps to a fresh random
            // offset every frame and shakes the world position; DOTween spaces its shakes by
            // vibrato, limits their direction by randomness and shakes the localPosition.
            Vector3 start = default;
            Tweener tween = new Tweener { target = t, duration = duration, ease = Ease.Linear };
            tween.begin = () => start = t.position;
            tween.apply = p =>
            {
                Vector3 offset = new Vector3((float)shake.NextDouble() * 2 - 1, (float)shake.NextDouble() * 2 - 1, (float)shake.NextDouble() * 2 - 1);
                t.position = p >= 1 ? start : start + offset * strength * (1 - p);
            };
            DOTween.Active.Add(tween);
            return tween;
        }

        public static int DOKill(this Component target) => DOTween.Kill(target);

        public static Tweener DOFieldOfView(this Camera c, float end, float duration) =>
            Float(c, () => c.fieldOfView, v => c.fieldOfView = v, end, duration);

        public static Tweener DOColor(this Material m, Color end, float duration) =>
            DOTween.Make(m, () => m.color, v => m.color = v, end, duration, Color.LerpUnclamped);

        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            DOTween.Make(g, () => g.color, v => g.color = v, end, duration, Color.LerpUnclamped);

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            Float(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), end, duration);

        public static Tweener DOFade(this SpriteRenderer s, float end, float duration) =>
            Float(s, () => s.color.a, v => s.color = new Color(s.color.r, s.color.g, s.color.b, v), end, duration);

        public static Tweener DOFillAmount(this Image i, float end, float duration) =>
            Float(i, () => i.fillAmount, v => i.fillAmount = v, end, duration);
    }
}
