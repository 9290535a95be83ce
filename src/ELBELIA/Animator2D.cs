/*
 * Animates a 2D object, either a UI element with a RectTransform or a plain transform with an
 * optional SpriteRenderer, by mirroring its position, scale, size, color and rotation into small
 * float arrays. StartAnimation passes those same array references to each new Animation2DThread.
 * While any thread exists, Update reads the object into the arrays, advances every thread, writes
 * the arrays back, runs the callbacks the threads queued, and finally applies a deactivate or
 * destroy request. Color changes go through UpdateColor, which can also recolor all descendants.
 * Easing picks the curve that ProgressFactorWithTime applies to a 0..1 progress value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ELBELIA
{
	/// <summary>
	/// When omitted, graph defaults to Pow and rate to 2, so the static presets are all quadratic
	/// Pow curves.
	/// </summary>
	public struct Easing {
		public Ease ease;
		public Graph graph;
		public float rate;

		public Easing(Ease e, Graph g, float r) {
			ease = e;
			graph = g;
			rate = r;
		}

		public Easing(Ease e, float r) {
			ease = e;
			graph = Graph.Pow;
			rate = r;
		}

		public Easing(Ease e) {
			ease = e;
			graph = Graph.Pow;
			rate = 2;
		}

		public static Easing linear {
			get{ return new Easing (Ease.Linear); }
		}
		public static Easing easeIn {
			get{ return new Easing (Ease.EaseIn); }
		}
		public static Easing easeOut {
			get{ return new Easing (Ease.EaseOut); }
		}
		public static Easing easeInOut {
			get{ return new Easing (Ease.EaseInOut); }
		}
	}

	public class Animator2D : MonoBehaviour
	{
		public const float DEFAULT_ANIMATION_TIME = 0.2f;

		public Color mainColor = Color.white;
		public bool animateChildren;

		private UnityEngine.UI.Image image;
		private Text text;
		private RectTransform rTransform; 
		private SpriteRenderer spriteRenderer;

		private bool uiGameObject;

		private float[] position = new float[2];
		private float[] scale = new float[2];
		private float[] size = new float[2];
		private float[] color = new float[4];
		private float[] rotation = new float[1];

		private int animationThreadID = 1;
		private List<Animation2DThread> animationsThreads = new List<Animation2DThread> ();

		#region Ease functions

		/// <summary>
		/// The first half squeezes progress into 0..1, runs FactorEaseOut and scales the result
		/// into 0..0.5; the second half runs FactorEaseIn and shifts it into 0.5..1. With Pow and
		/// rate 2, factor 0.25 gives 0.5, then 0.25, then 0.125, and factor 0.75 gives 0.5, then
		/// 0.75, then 0.875.
		/// </summary>
		private static float FactorEaseInOut(float factor, float rate, Graph graph) {
			if (factor < 0.5f) {
				factor *= 2f;
				return FactorEaseOut (factor, rate, graph) * 0.5f;
			}

			factor = (2f * factor) - 1f;
			return (FactorEaseIn(factor, rate, graph) + 1f) * 0.5f;
		}

		/// <summary>
		/// Starts slowly: with rate 2 at factor 0.5, Pow gives 0.25 and Sqrt gives about 0.293. A
		/// graph matched by no case returns the factor unchanged.
		/// </summary>
		private static float FactorEaseOut(float factor, float rate, Graph graph) {
			switch (graph) {
			case Graph.Pow:
				return Mathf.Pow (factor, rate);

			case Graph.Sqrt:
				return 1f-Mathf.Pow (1f - factor, 1f / rate);

			case Graph.Circle:
				return 1f-Mathf.Pow(1f - Mathf.Pow(factor, rate), 1f/rate);
			}
			return factor;
		}

		/// <summary>
		/// Mirrors FactorEaseOut and starts fast: with rate 2 at factor 0.5, Pow gives 1 - 0.25 =
		/// 0.75.
		/// </summary>
		private static float FactorEaseIn(float factor, float rate, Graph graph) {
			switch (graph) {
			case Graph.Pow:
				return 1f - Mathf.Pow (1f - factor, rate);

			case Graph.Sqrt:
				return Mathf.Pow (factor, 1f / rate);

			case Graph.Circle:
				return Mathf.Pow(1f - Mathf.Pow(1f - factor, rate), 1f/rate);
			}
			return factor;
		}

		/// <summary>
		/// Linear, or any ease matched by no case, leaves progress unchanged.
		/// </summary>
		public static float ProgressFactorWithTime (float factor, Easing easing) {
			switch (easing.ease) {
			case Ease.EaseIn:
				return FactorEaseIn (factor, easing.rate, easing.graph);

			case Ease.EaseOut:
				return FactorEaseOut (factor, easing.rate, easing.graph);

			case Ease.EaseInOut:
				return FactorEaseInOut (factor, easing.rate, easing.graph);
			}
			return factor;
		}

		#endregion

		#region Simple Animations

		public Animator2D Activate(bool activate = true)
		{
			gameObject.SetActive(activate);
			return this;
		}

		/// <summary>
		/// UI objects move by anchoredPosition; other objects keep their current z.
		/// </summary>
		public Animator2D SetPosition(Vector2 newPosition)
		{
			if (uiGameObject) {
				rTransform.anchoredPosition = newPosition;
			}
			else {
				transform.localPosition = new Vector3 (newPosition.x, newPosition.y, transform.localPosition.z);
			}
			return this;
		}

		/// <summary>
		/// Sets z as well, unlike WriteObjectData, which forces z scale to 1.
		/// </summary>
		public Animator2D SetScale(float newScale)
		{
			transform.localScale = Vector3.one * newScale;
			return this;
		}

		public Animator2D SetScale(Vector3 newScale)
		{
			transform.localScale = newScale;
			return this;
		}

		public Animator2D SetRotation(float newRotation)
		{
			// Replaces the whole rotation, so any x or y tilt is reset to zero.
			transform.localEulerAngles = Vector3.forward * newRotation;
			return this;
		}

		public Animator2D SetColor(Color newColor)
		{
			UpdateColor(newColor);
			return this;
		}

		/// <summary>
		/// Keeps the current red, green and blue from mainColor and replaces only alpha.
		/// </summary>
		public Animator2D SetOpacity(float newOpacity)
		{
			UpdateColor(new Color(mainColor.r, mainColor.g, mainColor.b, newOpacity));
			return this;
		}

		#endregion

		#region Complex Animations

		/// <summary>
		/// Threads leave the list only when Update finds no active animation on them, or when they
		/// are cleared.
		/// </summary>
		public bool IsAnimating()
		{
			return animationsThreads.Count>0;
		}

		public Animator2D StopAllAnimations()
		{
			animationsThreads.Clear ();
			return this;
		}

		/// <summary>
		/// IDs count up from 1, one per call. Every thread gets the same shared arrays that Update
		/// refreshes and writes back.
		/// </summary>
		public Animation2DThread StartAnimation(bool resetPrevious = false)
		{
			// Will invalidate all previous animations

			if (resetPrevious)
				animationsThreads.Clear ();

			Animation2DThread newAnim = new Animation2DThread(animationThreadID++, position, scale, size, color, rotation);
			animationsThreads.Add (newAnim);

			return newAnim;
		}

		public void StopAnimationThread (int animationThreadId)
		{
		}
		#endregion

		#region Common Monobehaviour

		/// <summary>
		/// When a UI object has both an Image and a Text, the Text color is read last, so it
		/// becomes mainColor.
		/// </summary>
		void Awake()
		{
			rTransform = gameObject.GetComponent<RectTransform>();
			uiGameObject = (rTransform != null);

			if (uiGameObject) {
				image = gameObject.GetComponent<UnityEngine.UI.Image>();
				if (image) {
					mainColor = image.color;
				}

				text = gameObject.GetComponent<Text>();
				if (text) {
					mainColor = text.color;
				}
			}
			else {
				spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
				if (spriteRenderer) {
					mainColor = spriteRenderer.color;
				}
			}

			ReadObjectData ();
		}

		/// <summary>
		/// Runs every animated frame, so changes made to the object elsewhere become the starting
		/// values for the tweens. Size is read only for UI objects.
		/// </summary>
		private void ReadObjectData()
		{
			if (uiGameObject) {
				position[0] = rTransform.anchoredPosition.x;
				position[1] = rTransform.anchoredPosition.y;

				size[0] = rTransform.sizeDelta.x;
				size[1] = rTransform.sizeDelta.y;

				if (image != null) {
					mainColor = image.color;
				}

				if (text != null) {
					mainColor = text.color;
				}
			}
			else {
				position[0] = transform.localPosition.x;
				position[1] = transform.localPosition.y;

				if (spriteRenderer != null) {
					mainColor = spriteRenderer.color;
				}
			}

			scale[0] = transform.localScale.x;
			scale[1] = transform.localScale.y;

			color[0] = mainColor.r;
			color[1] = mainColor.g;
			color[2] = mainColor.b;
			color[3] = mainColor.a;

			rotation[0] = transform.localEulerAngles.z;
		}

		private void WriteObjectData()
		{
			// From tweening, write new properties into the object


			transform.localEulerAngles = Vector3.forward * rotation[0];
			// Z scale is always reset to 1 here.
			transform.localScale = new Vector3(scale[0], scale[1], 1f);
			UpdateColor(new Color(color[0], color[1], color[2], color[3]));

			if (uiGameObject) {
				rTransform.anchoredPosition = new Vector2(position[0], position[1]);
				rTransform.sizeDelta = new Vector2(size[0], size[1]);
			}
			else {
				transform.localPosition = new Vector3(position[0], position[1], transform.localPosition.z);
			}
		}

		private void UpdateColor(Color newColor)
		{
			// Returning early also skips updating the children and the color array when nothing
			// changed.
			if (mainColor == newColor)
				return;
			
			mainColor = newColor;
			if (uiGameObject) {
				if (image != null) {
					image.color = mainColor;
				}

				if (text != null) {
					text.color = mainColor;
				}
			}
			else if (spriteRenderer != null) {
				spriteRenderer.color = mainColor;
			}


			// Child Objects can also be animated

			if (animateChildren) {
				// Recolors the direct children, and WriteObjectColor then recurses through the
				// whole hierarchy.
				foreach (Transform child in transform) {
					WriteObjectColor (child.gameObject);
				}
			}

			color[0] = mainColor.r;
			color[1] = mainColor.g;
			color[2] = mainColor.b;
			color[3] = mainColor.a;
		}

		private void WriteObjectColor(GameObject obj)
		{
			// Uses this object's uiGameObject flag, not the child's, to decide which components to
			// look for.
			if (uiGameObject) {
				UnityEngine.UI.Image childImage = obj.GetComponent<UnityEngine.UI.Image>();
				if (childImage != null) {
					childImage.color = mainColor;
				}

				Text childText = obj.GetComponent<Text>();
				if (childText != null) {
					childText.color = mainColor;
				}
			}
			else {
				SpriteRenderer childSpriteRenderer = obj.GetComponent<SpriteRenderer>();
				if (childSpriteRenderer != null) {
					childSpriteRenderer.color = mainColor;
				}
			}

			foreach (Transform child in obj.transform)
				WriteObjectColor (child.gameObject);
		}

		void Update()
		{
			if (animationsThreads.Count == 0)
				return;

			ReadObjectData ();

			// Animator2D 'reads' current game values and keeps those as current values. 

			// Take thread actions, cache, and handle them after the animation thread is finished
			List<System.Action> allActions = new List<System.Action>();
			SelfAction itemsAction = SelfAction.None;

			float deltaTime = Time.deltaTime;
			// Iterating backwards lets RemoveAt drop a finished thread without skipping the next
			// one.
			for(int i = animationsThreads.Count - 1; i >= 0; --i)
			{
				animationsThreads[i].UpdateAnimations(deltaTime);
				allActions.AddRange(animationsThreads[i].actions);
				// Clearing the list stops the same callbacks from running again on later frames.
				animationsThreads[i].actions.Clear();

				// Only take 'destructive' actions
				if (animationsThreads[i].selfAction != SelfAction.None)
					itemsAction = animationsThreads[i].selfAction;
				// Threads run from last to first, so if several threads request a self action, the
				// one at the lowest index wins.
				animationsThreads[i].selfAction = SelfAction.None;

				// Thread no longer has any animations, finish off by removing it from the list.
				if (animationsThreads[i].activeAnimation == null)
					animationsThreads.RemoveAt (i);
			}

			// Writing back before the callbacks run means the callbacks see the updated values,
			// and any animation they start begins from this frame's result.
			WriteObjectData ();

			// Handle actions that won't mess with the animation (e.g. if they re-call animate)
			for (int a = 0; a < allActions.Count; ++a) {
				allActions[a]();
			}

			// Handle self animation actions
			switch (itemsAction) {
			case SelfAction.Deactivate:
				gameObject.SetActive(false);
				break;

			case SelfAction.Destroy:
				GameObject.Destroy(gameObject);
				break;
			}
		}

		#endregion
	}
}
