/*
 * Static helpers for simple motion. Bounce scales an object up and back. AnimateBezier and Shake
 * are iterators that yield once per frame when run as a Unity coroutine; their progress timer
 * grows by deltaTime divided by duration until it reaches 1, and then the optional callback is
 * handed to Run.After with 0 instead of being invoked directly.
 */
using System.Collections;
using UnityEngine;

namespace Assets._GarvoVoSharedScripts.Helpers
{
    public static class AnimationHelper
    {

        public static void Bounce(GameObject obj, Vector3 startscale)
        {
            // The second call is made from the first config's onComplete, so the scale goes to 1.2
            // times startscale and then back; a startscale of (1,1,1) peaks at (1.2,1.2,1.2).
            Go.to(obj.transform, 0.1f, new GoTweenConfig().scale(startscale*1.2f).setEaseType(GoEaseType.BounceOut).onComplete(
                t => Go.to(obj.transform, 0.1f, new GoTweenConfig().scale(startscale).setEaseType(GoEaseType.BounceOut))));
        }

        public static IEnumerator AnimateBezier(Transform counter, Vector3 start, Vector3 control, Vector3 end, float duration, System.Action onComplete = null)
        {
            float timer = 0.0f;
            while (timer < 1.0f)
            {
                // With duration 0.5 at 60 fps each frame adds about 0.033, giving about 30 frames;
                // the last step can pass 1, but Vector3.Lerp clamps t, so the final position is
                // end.
                timer += Time.deltaTime*(1f / duration);

                counter.transform.position = LerpBezier(start, control, end, timer);
                yield return 0;
            }
            if (onComplete != null)
            {
                Run.After(0,onComplete);
            }
        }

        public static IEnumerator Shake(Transform target, float strength, float duration, System.Action onComplete = null)
        {
            float timer = 0.0f;
            var startpos = target.position;
            while (timer < 1.0f)
            {
                timer += Time.deltaTime * (1f / duration);

                // Each axis gets a random offset between 0 and strength, so the target only moves
                // toward positive axes from startpos.
                target.transform.position = startpos + new Vector3(Random.Range(0,strength),Random.Range(0,strength),Random.Range(0,strength));
                yield return 0;
            }

            // Restores the position read before the loop, so any other movement of the target
            // during the shake is discarded.
            target.position = startpos;

            if (onComplete != null)
            {
                Run.After(0, onComplete);
            }
        }


        private static Vector3 LerpBezier(Vector3 start, Vector3 control, Vector3 end, float t)
        {
            // Lerps start toward control, then that point toward end with the same t: start 0,
            // control 2, end 4 at t 0.5 gives Lerp(1, 4, 0.5) = 2.5.
            return Vector3.Lerp(Vector3.Lerp(start, control, t), end, t);
        }
    }
}
