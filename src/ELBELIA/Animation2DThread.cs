/*
 * Builds and plays a queue of Animation2D steps for one object through chained calls, each of
 * which appends a step and returns the thread. Every property step is handed one of the five
 * arrays given to the constructor, so all steps change the same arrays and later steps start from
 * where earlier ones left them. UpdateAnimations drives only the active step, carries its leftover
 * time to the next one, and repeats the queue while cycles allow. Finished steps leave their
 * actions in actions and their marker in selfAction; this class never runs or clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA
{
    public class Animation2DThread
    {
        public int id;              //animations thread id
        public int cycles;          //animation cycles, -1 is infinite
        public bool locked;
        /// <summary>
        /// Holds frame time not yet used: dt is added, then replaced by the step's overflow, which
        /// stays zero until a step finishes.
        /// </summary>
        public float deltaTime;     //deltatime animation offset
        public List<Animation2D> animations;
        public List<Action> actions;

        /// <summary>
        /// Overwritten by each finished step's value, which defaults to None, so a Deactivate or
        /// Destroy marker lasts only until the next step ends.
        /// </summary>
        public SelfAction selfAction;

        //animation start references
        private float[] t_position;
        private float[] t_scale;
        private float[] t_size;
        private float[] t_color;
        private float[] t_rotation;

        /// <summary>
        /// -1 means there is nothing to play: the queue is empty or the last cycle has ended.
        /// </summary>
        private int activeAnimationIndex;
        public Animation2D activeAnimation
        {
            get
            {
                if (animations != null)
                {
                    if (activeAnimationIndex >= 0 && activeAnimationIndex < animations.Count)
                    {
                        return animations[activeAnimationIndex];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The arrays are stored by reference and each property step writes into them; cycles
        /// starts at 1, a single pass.
        /// </summary>
        public Animation2DThread(int id, float[] position, float[] scale, float[] size, float[] color, float[] rotation)
        {
            this.id = id;
            cycles = 1;
            deltaTime = 0f;
            animations = new List<Animation2D>();
            actions = new List<Action>();
            selfAction = SelfAction.None;
            activeAnimationIndex = -1;

            t_position = position;
            t_scale = scale;
            t_size = size;
            t_color = color;
            t_rotation = rotation;
        }

        //set repeat animation cycles to infinite or custom value
        public Animation2DThread CycleAnimation()
        {
            cycles = -1;
            return this;
        }

        /// <summary>
        /// The count drops once per pass and play stops only when it hits 0, so 1 plays once and 3
        /// plays three times, while 0 or any negative value never stops.
        /// </summary>
        public Animation2DThread RepeatTimes(int value)
        {
            cycles = value;
            return this;
        }

        //set animation thread as non-operational for x seconds
        public Animation2DThread Delay(float delay = 0.2f)
        {
            // A Delay step has no values and Animation2D.Update never touches them, so it only
            // lets time pass.
            var a = new Animation2D(AnimationType.Delay, null, delay, Easing.linear);
            AddAnimation(a);
            return this;
        }

        //trigger action when animation reaches this point in thread
        public Animation2DThread PerformAction(Action action, float afterDelay = 0f)
        {
            // A null action adds no step at all, so its afterDelay is dropped with it.
            if (action != null)
            {
                // The action is queued when this step finishes, which is afterDelay seconds after
                // the previous step ends.
                var a = new Animation2D(AnimationType.Action, null, afterDelay, Easing.linear, action: action);
                AddAnimation(a);
            }
            return this;
        }

        public Animation2DThread Deactivate(float afterDelay = 0f)
        {
            // The marker reaches selfAction only when this step finishes.
            var a = new Animation2D(AnimationType.Active, null, afterDelay, Easing.linear, selfAction: SelfAction.Deactivate);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread Destroy(float afterDelay = 0f)
        {
            var a = new Animation2D(AnimationType.Active, null, afterDelay, Easing.linear, selfAction: SelfAction.Destroy);
            AddAnimation(a);
            return this;
        }

        #region position

        //animate transform to target position
        public Animation2DThread MoveTo(Vector2 targetPosition, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { targetPosition.x, targetPosition.y };
            // To steps end on the absolute target, whatever the value was when the step began.
            var a = Animation2D.AnimationTo(t_position, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread MoveBy(Vector2 deltaPosition, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { deltaPosition.x, deltaPosition.y };
            var a = Animation2D.AnimationBy(t_position, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        #endregion

        #region scale

        //animate transform to target scale
        public Animation2DThread ScaleTo(float targetScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { targetScale, targetScale };
            var a = Animation2D.AnimationTo(t_scale, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread ScaleTo(Vector2 targetScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { targetScale.x, targetScale.y };
            var a = Animation2D.AnimationTo(t_scale, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread ScaleBy(float deltaScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { deltaScale, deltaScale };
            // Adds deltaScale to the scale instead of multiplying it; e.g. scale 1 with
            // ScaleBy(0.5) ends at 1.5.
            var a = Animation2D.AnimationBy(t_scale, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread ScaleBy(Vector2 deltaScale, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { deltaScale.x, deltaScale.y };
            var a = Animation2D.AnimationBy(t_scale, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        #endregion

        #region size

        //animate transform to target size
        public Animation2DThread ResizeTo(Vector2 targetSize, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { targetSize.x, targetSize.y };
            var a = Animation2D.AnimationTo(t_size, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread ResizeBy(Vector2 deltaSize, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[2] { deltaSize.x, deltaSize.y };
            var a = Animation2D.AnimationBy(t_size, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        #endregion

        #region color

        //animate transform to target alpha
        public Animation2DThread FadeTo(float alpha, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            // Red, green and blue are read now, while the thread is being built, so if an earlier
            // step in this thread changes the color, this step turns them back to the values seen
            // at this call.
            var target = new float[4] { t_color[0], t_color[1], t_color[2], alpha };
            var a = Animation2D.AnimationTo(t_color, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        //animate transform to target color
        public Animation2DThread FadeTo(Color targetColor, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[4] { targetColor.r, targetColor.g, targetColor.b, targetColor.a };
            var a = Animation2D.AnimationTo(t_color, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        #endregion

        #region rotation

        //animate transform to target rotation
        public Animation2DThread RotateTo(float targetRotation, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            // Rotation is a single value, so this step works on a one-element array.
            var target = new float[1] { targetRotation };
            var a = Animation2D.AnimationTo(t_rotation, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        public Animation2DThread RotateBy(float deltaRotation, float animationTime = Animator2D.DEFAULT_ANIMATION_TIME, Easing easing = default(Easing))
        {
            var target = new float[1] { deltaRotation };
            var a = Animation2D.AnimationBy(t_rotation, target, animationTime, easing);
            AddAnimation(a);
            return this;
        }

        #endregion

        #region update

        public void AddAnimation(Animation2D animation)
        {
            animations.Add(animation);
            // The first added step becomes active; later calls only extend the queue.
            if (activeAnimationIndex < 0) activeAnimationIndex = 0;
        }

        public void UpdateAnimations(float dt)
        {
            var currentAnimation = activeAnimation;
            if (currentAnimation != null)
            {
                deltaTime += dt;
                // The whole carried time goes to the step and only its overflow is kept, to be
                // applied on the next call rather than in the same frame.
                deltaTime = currentAnimation.Update(deltaTime);
                if (currentAnimation.finished)
                {
                    if (currentAnimation.action != null)
                    {
                        actions.Add(currentAnimation.action);
                    }
                    selfAction = currentAnimation.selfAction;

                    // At most one step can finish per call, because leftover time waits for the
                    // next call.
                    activeAnimationIndex++;
                    if (activeAnimationIndex >= animations.Count)
                    {
                        // A finished pass uses up one cycle; starting from -1 the count goes -2,
                        // -3 and never reaches 0.
                        cycles--;
                        if (cycles == 0)
                        {
                            // Stops play: activeAnimation now returns null, and further calls do
                            // nothing until a step is added.
                            activeAnimationIndex = -1;
                        }
                        else
                        {
                            activeAnimationIndex = 0;
                            // Only time is reset, so To steps replay toward the same targets and
                            // By steps add their deltas again from the current values.
                            for (int i = 0; i < animations.Count; i++)
                            {
                                animations[i].Reset();
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
