// Stand-in for DOTween (DG.Tweening): every DO… call animates its value linearly over its duration
// of engine time, driven by a hidden object's Update; eases are accepted and ignored.
using System;
using System.Collections.Generic;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack, InElastic, OutElastic, InOutElastic, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool playing = true, killed;
        internal Action<float> apply;
        internal Action swap;

        /// <summary>Sets the value for the progress of the whole tween, loops and yoyo included.</summary>
        internal void Evaluate()
        {
            float d = Math.Max(duration, 1e-6f);
            int loop = (int)(elapsed / d);
            float t = elapsed / d - loop;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; t = 1; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply(t);
        }

        internal bool Finished => loops >= 0 && elapsed >= duration * loops;

        public void Restart()
        {
            elapsed = 0; playing = true; killed = false;
            DOTween.Add(this);
            Evaluate();
        }
        public void Play() { playing = true; DOTween.Add(this); }
        public void Pause() => playing = false;
        internal void Complete()
        {
            if (loops < 0) elapsed = duration; else elapsed = duration * loops;
            Evaluate();
            killed = true;
        }
    }

    public class Tweener : Tween { }
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject driver;

        internal static void Add(Tween t)
        {
            if (!tweens.Contains(t)) tweens.Add(t);
            if (!driver)
            {
                driver = new GameObject("[DOTween]") { hidden = true };
                driver.AddComponent<TweenDriver>();
            }
        }

        internal static Tweener Make(object target, float duration, Action<float> apply, Action swap = null)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply, swap = swap };
            Add(t);
            return t;
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.target is Object o && !o) { tweens.Remove(t); continue; }
                if (!t.playing) continue;
                t.elapsed += dt;
                Engine.Guard(t.Evaluate);
                if (t.Finished) { tweens.Remove(t); t.killed = true; }
            }
        }

        public static int Complete(object target)
        {
            int n = 0;
            foreach (var t in tweens.ToArray()) if (t.target == target && !t.killed) { t.Complete(); tweens.Remove(t); n++; }
            return n;
        }

        public static int Kill(object target)
        {
            int n = 0;
            foreach (var t in tweens.ToArray()) if (t.target == target) { t.killed = true; tweens.Remove(t); n++; }
            return n;
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            Make(setter, duration, p => setter(startValue + (endValue - startValue) * p));

        /// <summary>A tween between two values of any kind, with From() swapping them.</summary>
        internal static Tweener Value<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = get();
            return Make(target, duration, p => set(lerp(start, end, p)), () => { var s = start; start = end; end = s; set(start); });
        }
    }

    class TweenDriver : MonoBehaviour
    {
        void Update() => DOTween.Tick(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Eases are not stored at all, so SetEase(Ease.Linear) and every other ease give the same
        /// motion; DOTween shapes each tween by its ease and uses OutQuad when none is set.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops; t.loopType = loopType;
            return t;
        }
        public static T From<T>(this T t) where T : Tween
        {
            t.swap?.Invoke();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        static float L(float a, float b, float p) => a + (b - a) * p;

        public static Tweener DOMove(this Transform t, Vector3 end, float d) => DOTween.Value(t, () => t.position, v => t.position = v, end, d, V);
        public static Tweener DOMoveX(this Transform t, float x, float d) => DOTween.Value(t, () => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, x, d, L);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) => DOTween.Value(t, () => t.localPosition, v => t.localPosition = v, end, d, V);
        public static Tweener DOLocalMoveX(this Transform t, float x, float d) => DOTween.Value(t, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), x, d, L);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => DOTween.Value(t, () => t.localScale, v => t.localScale = v, end, d, V);
        public static Tweener DOScale(this Transform t, float end, float d) => t.DOScale(Vector3.one * end, d);
        public static Tweener DOScaleX(this Transform t, float x, float d) => DOTween.Value(t, () => t.localScale.x, v => t.localScale = new Vector3(v, t.localScale.y, t.localScale.z), x, d, L);
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d) => DOTween.Value<Vector3>(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, d, V);
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float d) => DOTween.Value<Vector3>(t, () => t.sizeDelta, v => t.sizeDelta = v, end, d, V);

        /// <summary>Blendable tweens add their change to whatever else moves the value.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 by, float d)
        {
            Vector3 done = Vector3.zero;
            var tw = DOTween.Make(t, d, p => { var step = by * p - done; done += step; t.localPosition += step; });
            return tw;
        }
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 by, float d)
        {
            Vector3 done = Vector3.zero;
            return DOTween.Make(t, d, p => { var step = by * p - done; done += step; t.localScale += step; });
        }

        public static Tweener DOFade(this Graphic g, float end, float d) => DOTween.Value(g, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, end, d, L);
        public static Tweener DOFade(this CanvasGroup g, float end, float d) => DOTween.Value(g, () => g.alpha, v => g.alpha = v, end, d, L);
        public static Tweener DOColor(this Graphic g, Color end, float d) => DOTween.Value(g, () => g.color, v => g.color = v, end, d, Color.Lerp);
        public static Tweener DOColor(this Material m, Color end, int propertyID, float d) => DOTween.Value(m, () => m.GetColor(propertyID), v => m.SetColor(propertyID, v), end, d, Color.Lerp);
        public static Tweener DOFillAmount(this Image i, float end, float d) => DOTween.Value(i, () => i.fillAmount, v => i.fillAmount = v, end, d, L);

        /// <summary>Reveals the text letter by letter and ends on the exact string.</summary>
        public static Tweener DOText(this TMP_Text t, string end, float d, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            DOTween.Make(t, d, p => t.text = p >= 1 ? end : end.Substring(0, (int)(end.Length * p)));
        /// <summary>
        /// The richTextEnabled, scrambleMode and scrambleChars arguments are ignored here, and the
        /// cut is made by character count. DOTween skips rich-text tags when richTextEnabled is
        /// true and shows scrambled characters for a scramble mode other than None.
        /// </summary>
        public static Tweener DOText(this Text t, string end, float d, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            DOTween.Make(t, d, p => t.text = p >= 1 ? end : end.Substring(0, (int)(end.Length * p)));

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target);
        public static int DOComplete(this Material target, bool withCallbacks = false) => DOTween.Complete(target);
        /// <summary>
        /// The complete argument is ignored, so the tweens stop where they stand; DOTween completes
        /// them first when it is true.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
        /// <summary>
        /// Here too complete is ignored, unlike DOTween, which jumps the material's tweens to their
        /// end values before killing them when it is true.
        /// </summary>
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target);
    }

    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, Text }

    /// <summary>A tween of its own object set in the prefab: a move, scale or fade, played by DOPlay or
    /// tween.Restart().</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.Move;
        public Vector3 endValueV3;
        public float endValueFloat;
        public float duration = 1;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Tween tween;

        void Awake() => CreateTween();
        void Start() { if (autoPlay) tween.Play(); }

        void CreateTween()
        {
            switch (animationType)
            {
                case DOTweenAnimationType.Scale: tween = transform.DOScale(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: tween = transform.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Fade:
                    var g = GetComponent<Graphic>();
                    tween = g != null ? g.DOFade(endValueFloat, duration) : GetComponent<CanvasGroup>().DOFade(endValueFloat, duration);
                    break;
                // Move, Rotate, LocalRotate, Color, Text and None all land here and make a world
                // move to endValueV3, so a rotation or colour set in the prefab becomes a move.
                // DOTweenAnimation builds the tween of its own type.
                default: tween = transform.DOMove(endValueV3, duration); break;
            }
            tween.SetLoops(loops, loopType);
            tween.Pause();
        }

        public void DOPlay()
        {
            if (tween == null || tween.killed) CreateTween();
            tween.Play();
        }
    }
}
