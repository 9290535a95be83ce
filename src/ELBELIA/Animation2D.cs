/*
 * Advances one timed step of a 2D tween by writing eased values straight into a float array it
 * shares with its caller, so the caller sees each change at once. Update adds frame time, clamps
 * it at timeout and returns the overflow. Target steps close the remaining gap to targetValues,
 * and Delta steps add slices of deltaValues. Delay, Action and Active steps only let time pass.
 * CalculateFactor turns elapsed time into progress from 0 to 1 and reshapes it by the easing.
 */
using System;
using UnityEngine;

namespace ELBELIA
{
    public class Animation2D
    {
        public AnimationType type;          // animation type
        public Easing easing;               // animation easing type

        public float time;                  // animation current time
        public float timeout;               // animation duration

        public Action action;               // action to trigger after delay passes
        public SelfAction selfAction;

        public float[] targetValues;     // animation parameters
        public float[] deltaValues;
        public float[] currentValues;

        /// <summary>
        /// True once Update has clamped time to timeout; a zero timeout counts as finished from the
        /// start.
        /// </summary>
        public bool finished { get { return time >= timeout; } }
        
        public Animation2D(AnimationType type, float[] currentValues, float timeout, Easing easing, Action action = null, SelfAction selfAction = SelfAction.None)
        {
            this.type = type;
            this.easing = easing;

            time = 0f;
            this.timeout = timeout;

            this.action = action;
            this.selfAction = selfAction;

            // Only the array reference is stored, so updates land in the caller's own array.
            this.currentValues = currentValues;
        }
        

        public static Animation2D AnimationTo(float[] currentValues, float[] targetValues, float timeout, Easing easing)
        {
            var a = new Animation2D(AnimationType.Target, currentValues, timeout, easing);
            a.targetValues = targetValues;
            return a;
        }

        public static Animation2D AnimationBy(float[] currentValues, float[] deltaValues, float timeout, Easing easing)
        {
            var a = new Animation2D(AnimationType.Delta, currentValues, timeout, easing);
            a.deltaValues = deltaValues;
            return a;
        }

        /// <summary>
        /// Only time is cleared; currentValues stay where they ended, so a repeated Delta step
        /// moves by its delta again from there.
        /// </summary>
        public void Reset()
        {
            time = 0f;
        }

        //updates values for this object, returns time to be transferred to next animation
        public float Update(float dt)
        {
            float transferTime = 0, lastTime = time;
            time += dt;

            if (time > timeout)
            {
                transferTime = time - timeout;
                time = timeout;
            }

            switch (type)
            {
                case AnimationType.Target:
                    // With a zero timeout the factor jumps straight from 0 to 1, which snaps the
                    // values to the target.
                    float lastFactor = timeout > 0 ? CalculateFactor(lastTime) : 0;
                    float currentFactor = timeout > 0 ? CalculateFactor(time) : 1;
                    if (currentFactor == 1 || lastFactor == 1) // for skipped frames - can be redundant, but also if currentFactor >= 1
                    {
                        for (int i = 0; i < currentValues.Length; i++) { currentValues[i] = targetValues[i]; }
                    }
                    else
                    {
                        for (int i = 0; i < currentValues.Length; i++)
                        {
                            // Scales what is left of the distance by the progress that remains, so
                            // the step still lands on the target if the array was changed in
                            // between; e.g. value 5, target 10, lastFactor 0.5 and currentFactor
                            // 0.75 give div 10 and add 2.5, reaching 7.5.
                            float div = (targetValues[i] - currentValues[i]) / (1f - lastFactor);
                            float res = div * currentFactor - div * lastFactor;
                            currentValues[i] += res;
                        }
                    }
                    break;
                case AnimationType.Delta:
                    float lFactor = timeout > 0 ? CalculateFactor(lastTime) : 0;
                    float cFactor = timeout > 0 ? CalculateFactor(time) : 1;
                    for (int i = 0; i < currentValues.Length; i++)
                    {
                        // The per-frame slices telescope, so a full run from factor 0 to 1 adds
                        // exactly deltaValues.
                        float res = deltaValues[i] * cFactor - deltaValues[i] * lFactor;
                        currentValues[i] += res;
                    }
                    break;
            }

            // Zero unless this frame passed timeout; e.g. timeout 0.3, time 0.25 and dt 0.1 return
            // 0.05.
            return transferTime;
        }

        #region factors

        private float CalculateFactor(float time)
        {
            float factor = time / timeout;
            // At factor 1 easing is skipped, so the last frame reaches exactly 1; an ease value
            // outside the three cases stays linear.
            if (factor < 1)
            {
                switch (easing.ease)
                {
                    case (Ease.EaseIn): { factor = FactorEaseIn(factor, easing.rate, easing.graph); } break;
                    case (Ease.EaseOut): { factor = FactorEaseOut(factor, easing.rate, easing.graph); } break;
                    case (Ease.EaseInOut): { factor = FactorEaseInOut(factor, easing.rate, easing.graph); } break;
                }
            }
            return factor;
        }

        private float FactorEaseInOut(float factor, float rate, Graph graph)
        {
            // Runs ease-in on the first half and ease-out on the second, each squeezed into half
            // the range; e.g. Pow with rate 2 at 0.75 gives (0.75 + 1) * 0.5 = 0.875.
            if (factor < 0.5f)
            {
                factor *= 2;
                return FactorEaseIn(factor, rate, graph) * 0.5f;
            }

            factor = 2 * factor - 1;
            return (FactorEaseOut(factor, rate, graph) + 1) * 0.5f;
        }

        private float FactorEaseIn(float factor, float rate, Graph graph) // EaseIn factor calculation
        {
            switch (graph)
            {
                case (Graph.Pow):       { return Mathf.Pow(factor, rate); }
                case (Graph.Sqrt):      { return 1f - Mathf.Pow((1f - factor), 1f / rate); }
                case (Graph.Circle):    { return 1f - Mathf.Pow(1f - Mathf.Pow(factor, rate), 1f / rate); }
            }
            return factor;
        }

        private float FactorEaseOut(float factor, float rate, Graph graph) // EaseOut factor calculation
        {
            switch (graph)
            {
                case (Graph.Pow):       { return 1f - Mathf.Pow((1f - factor), rate); }
                case (Graph.Sqrt):      { return Mathf.Pow(factor, 1f / rate); }
                case (Graph.Circle):    { return Mathf.Pow(1f - Mathf.Pow(1f - factor, rate), 1f / rate); }
            }
            return factor;
        }
        #endregion
    }
}
