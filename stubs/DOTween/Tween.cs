// Stand-in for DOTween (DG.Tweening) written for this project: tweens, sequences and their updater.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InQuart, OutQuart, InBack, OutBack }

    /// <summary>
    /// Only Restart and Yoyo exist in this stub; DOTween's LoopType also has Incremental.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// Only Fast exists in this stub; DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent updater;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Every new tween comes here; it starts on the updater's next Update.
        internal static void Register(Tween t)
        {
            if (updater == null)
            {
                // first tween, or the engine was reset and destroyed the old updater
                active.Clear();
                GameObject go = new GameObject("[DOTween]");
                updater = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            active.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.isSequenced) continue;
                if (t.TargetLost) { t.killed = true; continue; }   // safe mode: killed silently
                t.Goto(t.elapsed + dt, UpdateMode.Update);
                if (t.completed) t.killed = true;
            }
            active.RemoveAll(t => t.killed || t.isSequenced);
        }

        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                // A tween is matched only by its target reference, and tweens nested in a sequence
                // are skipped; DOTween's Kill(targetOrId) also matches tweens by id.
                if (t.killed || t.isSequenced || !t.hasTarget || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal bool hasTarget, relative, isSequenced, started, rendered, completed, killed;
        internal float duration, delay, elapsed;   // elapsed counts from creation, delay included
        internal int loops = 1;                    // -1: infinite
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onStart, onComplete;

        internal Tween()
        {
            DOTween.Register(this);
        }

        internal bool TargetLost { get { return hasTarget && target == null; } }
        internal int Loops { get { return duration > 0 ? loops : 1; } }
        internal float FullDuration { get { return Loops < 0 ? float.PositiveInfinity : delay + duration * Loops; } }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && Loops > 0 && !TargetLost) Goto(FullDuration, UpdateMode.Update);
            killed = true;
        }

        // Puts the tween at time t (delay included). UpdateMode.Update fires the callbacks that
        // are due, UpdateMode.Goto moves silently.
        internal void Goto(float t, UpdateMode mode)
        {
            float full = FullDuration;
            if (t > full) t = full;
            if (t < 0) t = 0;
            if (rendered && t == elapsed) return;
            rendered = true;
            elapsed = t;
            if (t < delay)
            {
                if (started) Render(0, 0, mode);
                completed = false;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                if (mode == UpdateMode.Update) Fire(onStart);
                if (killed) return;
            }
            int loop = 0;
            float pos = duration;
            if (duration > 0)
            {
                float local = t - delay;
                loop = (int)(local / duration);
                pos = Math.Min(Math.Max(local - loop * duration, 0), duration);
                if (Loops > 0 && loop >= Loops) { loop = Loops - 1; pos = duration; }
            }
            Render(loop, pos, mode);
            if (killed) return;
            if (t < full) completed = false;
            else if (!completed)
            {
                completed = true;
                if (mode == UpdateMode.Update) Fire(onComplete);
            }
        }

        // 0..1 through the loop, run backwards on the odd loops of a yoyo
        internal float Progress(int loop, float pos)
        {
            float p = duration > 0 ? pos / duration : 1;
            return loopType == LoopType.Yoyo && (loop & 1) == 1 ? 1 - p : p;
        }

        // as DOTween's safe mode: an error in a callback is logged and the tweens go on
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            // Besides logging the warning as DOTween does, the caught exception is added to
            // Engine.errors, where the host can check it.
            try { callback(); }
            catch (Exception e) { Engine.errors.Add(e); Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
        }

        internal virtual void Startup() { }

        internal abstract void Render(int loop, float pos, UpdateMode mode);
    }

    // Tweens one value of a target, carried as a Vector3 (a single float in x).
    public class Tweener : Tween
    {
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal VectorOptions options;
        internal Vector3 endValue, startValue, changeValue, finalValue, applied;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            hasTarget = true;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(duration, 0);
            ease = Ease.OutQuad;
        }

        // start value read when the tween starts (after its delay, or when its sequence reaches it)
        internal override void Startup()
        {
            startValue = options.blendable ? Vector3.zero : getter();
            if (relative || options.blendable)
            {
                changeValue = endValue;
                finalValue = startValue + endValue;
            }
            else
            {
                changeValue = endValue - startValue;
                if (options.angles) changeValue = VectorPlugins.ShortestAngles(changeValue);
                finalValue = endValue;
            }
        }

        internal override void Render(int loop, float pos, UpdateMode mode)
        {
            if (TargetLost) { killed = true; return; }
            float lin = Progress(loop, pos);
            float p = EaseManager.Evaluate(ease, lin);
            Vector3 v = p == 1 ? finalValue : startValue + changeValue * p;
            if (options.offset != null) v = v + options.offset(lin);
            if (options.blendable)
            {
                setter(getter() + (v - applied));
                applied = v;
            }
            else setter(v);
        }
    }

    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();   // sorted by position
        int lastLoop = -1;
        float lastTime = -1;                            // -1: nothing reached yet

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Add(new Item { at = duration, callback = callback });
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.isSequenced = true;
            if (t.loops < 0) t.loops = 1;   // a nested tween can't loop forever
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return Add(new Item { at = atPosition, tween = t });
        }

        Sequence Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
            return this;
        }

        internal override void Render(int loop, float pos, UpdateMode mode)
        {
            float q = duration * Math.Min(Math.Max(EaseManager.Evaluate(ease, Progress(loop, pos)), 0), 1);
            if (lastLoop >= 0 && loop != lastLoop)
            {
                // finish the loop that ended, then rewind for a restart
                bool wasBack = loopType == LoopType.Yoyo && (lastLoop & 1) == 1;
                MoveTo(wasBack ? 0 : duration, mode);
                if (killed) return;
                if (loopType == LoopType.Restart)
                {
                    for (int i = items.Count - 1; i >= 0; i--)
                        if (items[i].tween != null && items[i].tween.rendered) items[i].tween.Goto(0, UpdateMode.Goto);
                    lastTime = -1;
                }
            }
            lastLoop = loop;
            MoveTo(q, mode);
        }

        // Moves the sequence's (eased) time to q: nested tweens follow, callbacks passed fire.
        void MoveTo(float q, UpdateMode mode)
        {
            float from = lastTime;
            lastTime = q;
            bool fire = mode == UpdateMode.Update;
            if (q >= from)
            {
                for (int i = 0; i < items.Count && !killed; i++)
                {
                    Item it = items[i];
                    if (it.at > q) break;
                    if (it.callback != null) { if (fire && it.at > from) Fire(it.callback); }
                    else Step(it.tween, q - it.at, mode);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && !killed; i--)
                {
                    Item it = items[i];
                    if (it.callback != null) { if (fire && it.at >= q && it.at < from) Fire(it.callback); }
                    else if (it.tween.rendered) Step(it.tween, q - it.at, mode);
                }
            }
        }

        static void Step(Tween t, float time, UpdateMode mode)
        {
            if (t.killed) return;
            if (t.TargetLost) { t.killed = true; return; }   // dropped, the sequence goes on
            t.Goto(time, mode);
        }
    }
}

namespace DG.Tweening.Core
{
    // The hidden updater on the "[DOTween]" object: the engine calls its Update every frame.
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            // Only Update-type tweens exist in this stub, and they are moved by Time.deltaTime
            // alone; DOTween's component also updates LateUpdate and Fixed tweens and multiplies
            // the delta by DOTween.timeScale.
            DOTween.Update(Time.deltaTime);
        }
    }
}

namespace DG.Tweening.Core.Enums
{
    // How a tween is moved: Update fires the callbacks that fall due, Goto moves silently.
    public enum UpdateMode { Update, Goto }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float C1 = 1.70158f, C3 = C1 + 1;

        /// <summary>
        /// Takes a fraction from 0 to 1 rather than the elapsed time and duration that DOTween's
        /// Evaluate takes. The back eases use a fixed overshoot of 1.70158, DOTween's default, with
        /// no way to pass another.
        /// </summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            float u = t - 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - u * u * u * u;
                case Ease.InBack: return t * t * (C3 * t - C1);
                case Ease.OutBack: return 1 + u * u * (C3 * u + C1);
                default: return 1 - u * u;   // OutQuad, DOTween's default
            }
        }
    }
}
