using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace ELBELIA {
	/// <summary>
	/// A picture of the in-house network on the Canvas: full screen ("HMImage") or in a corner
	/// ("HMCorner"), each with a close button ("HMImageClose", "HMCornerClose"). Tapping the
	/// picture closes it as clicked; the close button and the corner's display time close it
	/// as not clicked.
	/// </summary>
	public class HMImageController : MonoBehaviour {
		public Dictionary<string, string> imageData;
		public string placeId;
		public bool isCorner;
		public Action<HMImageController, bool> imageClosedCallback;

		public static HMImageController ShowImage(string path) {
			return Create(path, "HMImage", false);
		}

		/// <summary>
		/// position: 0 top left, 1 top right, 2 bottom left, 3 bottom right; offset moves the
		/// picture in from its corner. animation: 0 none, 1 slides in from the side, other values
		/// scale in.
		/// </summary>
		public static HMImageController ShowCorner(string path, int position, int animation, Vector2 offset, float displayTime) {
			var controller = Create(path, "HMCorner", true);
			if( controller == null ) {
				return null;
			}
			Vector2 size = controller.GetComponent<RectTransform>().sizeDelta;
			Vector2 canvasSize = ((RectTransform)controller.transform.parent).sizeDelta;
			float sideX = (position % 2 == 0 ? -1f : 1f);
			float sideY = (position < 2 ? 1f : -1f);
			var target = new Vector2(sideX * ((canvasSize.x - size.x) / 2f - offset.x), sideY * ((canvasSize.y - size.y) / 2f - offset.y));

			var animator = controller.gameObject.AddComponent<Animator2D>();
			if( animation == 1 ) {
				animator.SetPosition(target + new Vector2(sideX * size.x, 0f)).StartAnimation().MoveTo(target, 0.3f, Easing.easeOut);
			} else if( animation != 0 ) {
				animator.SetPosition(target).SetScale(0f).StartAnimation().ScaleTo(1f, 0.3f, Easing.easeOut);
			} else {
				animator.SetPosition(target);
			}
			if( displayTime > 0 ) {
				controller.Invoke("BtnClosePressed", displayTime);
			}
			return controller;
		}

		/// <summary>
		/// Answers null when the file is missing or is not a picture. A full image takes the
		/// Canvas's size, a corner the picture's own; the close button sits in its top right.
		/// </summary>
		static HMImageController Create(string path, string name, bool isCorner) {
			if( !File.Exists(path) ) {
				return null;
			}
			var texture = new Texture2D(2, 2);
			if( !texture.LoadImage(File.ReadAllBytes(path)) ) {
				return null;
			}

			Canvas canvas = FindObjectOfType<Canvas>();
			var imageObject = new GameObject(name, typeof(RectTransform));
			imageObject.transform.SetParent(canvas.transform, false);
			var image = imageObject.AddComponent<Image>();
			image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			var imageTransform = imageObject.GetComponent<RectTransform>();
			if( isCorner ) {
				image.SetNativeSize();
			} else {
				imageTransform.sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;
			}
			var controller = imageObject.AddComponent<HMImageController>();
			controller.isCorner = isCorner;
			imageObject.AddComponent<Button>().onClick.AddListener(() => controller.Close(true));

			var closeObject = new GameObject(name + "Close", typeof(RectTransform));
			closeObject.transform.SetParent(imageObject.transform, false);
			closeObject.AddComponent<Image>();
			var closeTransform = closeObject.GetComponent<RectTransform>();
			closeTransform.sizeDelta = new Vector2(64f, 64f);
			closeTransform.anchoredPosition = (imageTransform.sizeDelta - closeTransform.sizeDelta) / 2f;
			closeObject.AddComponent<Button>().onClick.AddListener(controller.BtnClosePressed);
			return controller;
		}

		public void BtnClosePressed() {
			Close(false);
		}

		void Close(bool clicked) {
			imageClosedCallback(this, clicked);
			Destroy(gameObject);
		}
	}
}
