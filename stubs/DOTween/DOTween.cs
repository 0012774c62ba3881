// Stand-in for DOTween (no registry serves it): a small working replacement for the one tween the game uses,
// a position shake that can loop. A runner object in the scene ticks the tweens, so they end with the scene.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Transform target;
        internal Vector3 start, from, to;
        internal float duration, strength, elapsed;
        internal int vibrato, loops = 1, shake = -1;

        public Tweener SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        // Moves about the start toward a new random point vibrato times a second, back at the start when a
        // loop ends; false once done.
        internal bool Tick(float deltaTime)
        {
            if (target == null)
            {
                return false;
            }
            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                elapsed -= duration;
                shake = -1;
                to = Vector3.zero;
                if (loops > 0 && --loops == 0)
                {
                    target.position = start;
                    return false;
                }
            }
            int shakes = System.Math.Max(1, (int)(duration * vibrato));
            float at = elapsed / duration * shakes;
            if ((int)at != shake)
            {
                shake = (int)at;
                from = to;
                to = shake == shakes - 1 ? Vector3.zero : Random.rotation * Vector3.forward * Random.Range(0, strength);
            }
            target.position = start + from + (to - from) * (at - shake);
            return true;
        }
    }

    public class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tweener> tweens = new List<Tweener>();
        void Update() => tweens.RemoveAll(t => !t.Tick(Time.deltaTime));
    }

    public static class ShortcutExtensions
    {
        static TweenRunner runner;

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            var tween = new Tweener { target = target, start = target.position, duration = duration, strength = strength, vibrato = vibrato };
            runner.tweens.Add(tween);
            return tween;
        }
    }
}
