// Stand-in for the DOTween tweening library (DG.Tweening), played by the engine stand-in's frame loop in game time.
// Every ease runs linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public abstract class Tween
    {
        internal float duration;
        internal bool relative;
        internal bool nested;
        private float elapsed;
        private bool paused;
        private int loops = 1;

        /// <summary>
        /// The ease is ignored and every tween runs linear, whereas DOTween shapes the motion with
        /// the chosen ease.
        /// </summary>
        public Tween SetEase(Ease ease) => this;

        // the end is the start plus the value
        public Tween SetRelative()
        {
            this.relative = true;
            return this;
        }

        // -1 repeats for ever
        public Tween SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Tween Pause()
        {
            this.paused = true;
            return this;
        }

        // plays the tween to the given time from its start
        internal abstract void play(float at);

        internal virtual void restart()
        {
        }

        // true when it has ended
        internal bool advance(float dt)
        {
            if (this.paused)
            {
                return false;
            }
            this.elapsed += dt;
            while (true)
            {
                this.play(Math.Min(this.elapsed, this.duration));
                if (this.elapsed < this.duration)
                {
                    return false;
                }
                if (this.loops != -1 && --this.loops <= 0 || this.duration <= 0)
                {
                    return true;
                }
                this.elapsed -= this.duration;
                this.restart();
            }
        }
    }

    // goes from the value it finds when it begins to play to its end
    public class Tweener : Tween
    {
        private Func<Vector3> getter;
        private Action<Vector3> setter;
        private Vector3 to;
        private Transform target;
        private bool begun;
        private Vector3 from;
        private Vector3 end;
        internal float jumpPower;
        internal int jumps;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 to, float duration, Transform target)
        {
            this.getter = getter;
            this.setter = setter;
            this.to = to;
            this.duration = duration;
            this.target = target;
        }

        internal override void play(float at)
        {
            // a tween whose object has left the scene stops
            if (this.target != null && !this.target.gameObject)
            {
                return;
            }
            if (!this.begun)
            {
                this.begun = true;
                this.from = this.getter();
                this.end = this.relative ? this.from + this.to : this.to;
            }
            float t = this.duration > 0 ? at / this.duration : 1;
            Vector3 value = this.from + (this.end - this.from) * t;
            // rises and falls jumps times, jumpPower high
            float hop = t * this.jumps % 1;
            value.y += this.jumpPower * 4 * hop * (1 - hop);
            this.setter(value);
        }
    }

    public class Sequence : Tween
    {
        private class Step
        {
            public float at;
            public Tween tween;
            public Action callback;
            public bool done;
        }

        private List<Step> steps = new List<Step>();

        public Sequence Append(Tween tween)
        {
            tween.nested = true;
            this.steps.Add(new Step { at = this.duration, tween = tween });
            this.duration += tween.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            this.duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            this.steps.Add(new Step { at = this.duration, callback = callback });
            return this;
        }

        // a wait at the start: everything already in the sequence comes later
        public Sequence PrependInterval(float interval)
        {
            this.steps.ForEach(step => step.at += interval);
            this.duration += interval;
            return this;
        }

        internal override void play(float at)
        {
            foreach (Step step in this.steps.Where(step => !step.done && step.at <= at))
            {
                if (step.callback != null)
                {
                    step.done = true;
                    step.callback();
                }
                else
                {
                    float local = Math.Min(at - step.at, step.tween.duration);
                    step.tween.play(local);
                    step.done = local >= step.tween.duration;
                }
            }
        }

        internal override void restart()
        {
            this.steps.ForEach(step => step.done = false);
        }
    }

    public static class DOTween
    {
        private static List<Tween> playing = new List<Tween>();

        public static Sequence Sequence() => add(new Sequence());

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration) =>
            add(new Tweener(() => new Vector3(getter().a, 0, 0), value =>
            {
                Color color = getter();
                color.a = value.x;
                setter(color);
            }, new Vector3(endValue, 0, 0), duration, null));

        internal static T add<T>(T tween) where T : Tween
        {
            playing.Add(tween);
            return tween;
        }

        // a tween put into a sequence plays only as part of it
        internal static void update(float dt)
        {
            playing.RemoveAll(tween => tween.nested);
            foreach (Tween tween in playing.ToList())
            {
                if (tween.advance(dt))
                {
                    playing.Remove(tween);
                }
            }
        }

        internal static void clear()
        {
            playing.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration) =>
            DOTween.add(new Tweener(() => transform.position, value => transform.position = value, endValue, duration, transform));

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration) =>
            DOTween.add(new Tweener(() => transform.localScale, value => transform.localScale = value, endValue, duration, transform));

        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration) =>
            DOTween.add(new Tweener(() => transform.eulerAngles, value => transform.eulerAngles = value, endValue, duration, transform));

        public static Tweener DOJump(this Transform transform, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Tweener tween = DOMove(transform, endValue, duration);
            tween.jumpPower = jumpPower;
            tween.jumps = numJumps;
            return tween;
        }
    }
}
