using System.Collections;

using DG.Tweening;

using PELSARAEngine;

using Sirenix.OdinInspector;

using TMPro;

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CardsAnim
{
	//A cardView manages all the movements and animations of a single card.
	//For cards manipulation (card selection, card dragging, etc), it relies on different states. Each state handles the input system regarding its purpose.
	//It is also used to update the card's view (by changing the material now color, or using animation/tweening system).
	//The card is separated between the background and the name. This can be customized (CF CardPlacer Methods To Modify)
	public class CardView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler, ITooltipContentProvider
	{
		#region DATA
		public static readonly Color DefaultNotifierColor = new(1, 1, 1, 0);
		public static readonly Color PlayableNotifierColor = new(0, 1, 0, 1);
		public static readonly Color PlayableForcedNotifierColor = new(.55f, 0.1f, 0.95f, 1);
		static readonly Color ForbiddenNotifierColor = new(1, 1, 1, 0);

		CardState currentState;
		bool mustSwapFaces;
		[FormerlySerializedAs("flipOnNextMove")]
		public bool FlipOnNextMove;

		[SerializeField] RawImage cardBack;
		//If the card consists of different mats (such as the cardBack/cardFront mats), the card's components can be put into a separated objects, whose renderer will be set here.
		//Also, if for each card we have a back mat and a front mat, one can check "BackFacedRenderer" to make sure that the back of the card is hidden when facing the camera
		[SerializeField] GameObject cardFront;
		[SerializeField] RawImage highlightRenderer;
		[SerializeField] GameObject grayFilter;
		[SerializeField] CanvasGroup canvasGroup;
		[FormerlySerializedAs("hoveredCard")]
		public CardView HoveredCard;

		public bool IsCardBackFace { get; private set; }
		public bool Dragged { get; private set; }

		public CardState CurrentState
		{
			get => this.currentState;
			set
			{
				if (this.currentState is not null)
				{
					if (this.currentState.GetType() == value.GetType())
						return;

					this.currentState.onExitState();
				}

				this.currentState = value;

				if (this.currentState is not null)
					this.currentState.onEnterState();
			}
		}

		public CardsHand Owner { get; private set; }
		public CardPlacer Placer => Owner.Placer;
		public CardNotifierState NotifierState { get; private set; }

		public RectTransform Rect => (RectTransform)transform;
		#endregion

		#region INIT
		public void Init()
		{
			if (this.grayFilter == null)
				Debugger.LogError("Please, defines frontRenderer in CardPrefab");
			this.grayFilter.SetActive(false);
			if (this.cardFront == null)
				Debugger.LogError("Please, defines frontRenderer in CardPrefab");
			if (this.highlightRenderer == null)
				Debugger.LogError("Please, defines highlightRenderer in CardPrefab");
			else
				this.highlightBaseColor = this.highlightRenderer.color;
			ClearNotifier();
		}
		#endregion

		#region MESH_UPDATES
		IEnumerator SwapFacesCo()
		{
			float f;

			while (true)
			{
				//Every time we rotate in the y axis, the angle may go above 360, or below -360 (with a different sign). We check if the angle is within these bounds in order to bring it
				//back between -360 and 360
				f = this.transform.eulerAngles.y % 360;

				if (f > 180)
					f -= 360;
				else if (f < -180)
					f += 360;

				if (!this.mustSwapFaces)
					break;

				//Depending on the angle of the card (between -90 and 90, or between 90 and 270), we know whether the card's back side or the card's front side is facing us (camera)
				if (this.IsCardBackFace)
				{
					if (f > 90 || f < -90)
					{
						this.mustSwapFaces = false;
						this.cardFront.transform.SetSiblingIndex(1);
						break;
					}
				}
				else if (!this.IsCardBackFace && f < 90 && f > -90)
				{
					this.mustSwapFaces = false;
					this.cardFront.transform.SetSiblingIndex(2);
					break;
				}

				yield return null;
			}
		}
		#endregion

		#region API_MOUSE
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (this.currentState is null || this.Owner == null || !this.Owner.isInteractable)
				return;

			this.currentState.onPointerEnter(eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (this.currentState is null || this.Owner == null || !this.Owner.isInteractable)
				return;

			this.currentState.onPointerExit(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (this.currentState is null || this.Owner == null || !this.Owner.isInteractable)
				return;

			this.currentState.onPointerUp(eventData);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (this.currentState is null || this.Owner == null || !this.Owner.isInteractable)
				return;

			this.currentState.onPointerDown(eventData);
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (this.currentState is null || this.Owner == null || !this.Owner.isInteractable)
				return;

			this.currentState.onPointerClick(eventData);
		}

		public void OnDrag(PointerEventData eventData)
			=> this.currentState.update(eventData);

		public void OnDrop()
			=> this.currentState.onDrop();
		#endregion

		#region API_OWNER
		//The card has a card holder as a owner, which allows it to check if the card is in this card holder or not, and also to get useful data from it
		public void SetOwner(CardsHand owner)
			=> Owner = owner;

		public void SetDragged(bool dragged)
			=> Dragged = dragged;
		#endregion

		#region API_RENDERER
		//For cards that have multiple meshes, the first mesh is a back side of the card, whose texture can be external (from a remote file for example). We can thus change the texture
		//depending on our needs (for example, the back side of the cards that we own in a deck are ones, and the back side of the cards when we play against an opponent are others)
		public void SetBack(Texture texture)
		{
			if (this.cardBack != null)
				this.cardBack.texture = texture;
		}

		//The card back can be active or not, thus it allows us to know if the card is on its back or its front, or also to hide one of the card's sides
		public void EnableBack()
		{
			if (this.cardBack.gameObject != null)
				this.cardBack.gameObject.SetActive(true);
		}

		public void DisableBack()
		{
			if (this.cardBack.gameObject != null)
				this.cardBack.gameObject.SetActive(false);
		}

		//Returns the card back's texture
		public Texture BackTexture => (this.cardBack != null) ? this.cardBack.texture : null;

		public void SetNotifier(CardNotifierState newState)
		{
			this.NotifierState = newState;

			if (UnityUtil.IsActiveAndPlaying(this.highlightTweener))
			{
				this.highlightTweener.Kill();
				this.highlightTweener = null;
			}

			if (this.NotifierState == CardNotifierState.FORBIDDEN)
			{
				ChangeHighlightColor(ForbiddenNotifierColor);
				this.grayFilter.SetActive(true);
			}
			else
			{
				this.grayFilter.SetActive(false);

				if (this.NotifierState == CardNotifierState.HIGHLIGHTED)
				{
					ChangeHighlightColor(PlayableNotifierColor);
					Color targetColor = new Color(PlayableNotifierColor.r, PlayableNotifierColor.g, PlayableNotifierColor.b, 0);
					this.highlightTweener = DOTween.To(() => this.highlightRenderer.color, c => this.highlightRenderer.color = c, targetColor, .65f)
						.SetLoops(-1, LoopType.Yoyo);
				}
				else if (this.NotifierState == CardNotifierState.PLAYABLE_FORCED)
				{
					ChangeHighlightColor(PlayableForcedNotifierColor);
					Color targetColor = new(PlayableForcedNotifierColor.r, PlayableForcedNotifierColor.g, PlayableForcedNotifierColor.b, 0);
					this.highlightTweener = DOTween.To(() => this.highlightRenderer.color, c => this.highlightRenderer.color = c, targetColor, .65f)
						.SetLoops(-1, LoopType.Yoyo);
				}
				else
					ChangeHighlightColor(DefaultNotifierColor);
			}
		}

		public void ClearNotifier()
		{
			this.NotifierState = CardNotifierState.DEFAULT;

			if (UnityUtil.IsActiveAndPlaying(this.highlightTweener))
			{
				this.highlightTweener.Kill();
				this.highlightTweener = null;
			}

			RestoreHighlightColor();
			this.grayFilter.SetActive(false);
		}

		//The order of the card in its card holder affects mostly the card positions in the card holder, the card order in the transform hierarchy, and also the depth order (clipping)
		public void SetOrder(int order)
			=> Rect.SetSiblingIndex(order);

		//Sets the transparency (aka alpha) of the card
		public void SetTransparent(bool transparent)
		{
			if (this.canvasGroup != null)
				this.canvasGroup.alpha = transparent ? 0 : 1;
		}

		public void SetAlpha(float alpha)
		{
			if (this.canvasGroup != null)
			{
				alpha = Mathf.Clamp01(alpha);
				this.canvasGroup.alpha = alpha;
			}
		}

		//Set whether the card is considered or not in a raycast (example : for selection of a card)
		public void BlockRaycast(bool block)
		{
			if (this.canvasGroup != null)
				this.canvasGroup.blocksRaycasts = block;
		}

		//Changes the color of the card, for example when hovering a card on the gameboard
		public void ChangeColor(Color newColor)
		{
		}

		//Resets the color of the card
		public void RestoreColor()
		{
		}

		void ChangeHighlightColor(Color newColor)
		{
			if (this.highlightRenderer == null)
				return;

			this.highlightRenderer.color = newColor;
		}

		void RestoreHighlightColor()
		{
			if (this.highlightRenderer == null)
				return;

			this.highlightRenderer.color = this.highlightBaseColor;
		}
		#endregion

		#region API_ANIMATIONS_AND_MOTIONS
		Vector3 destinationPos = Vector3.zero;
		Vector3 destinationScale = Vector3.one;
		Quaternion destinationRotation = Quaternion.identity;
		Color highlightBaseColor = new(1, 1, 1, 0);
		Tweener highlightTweener;

		Sequence mainTweenerSequence;
		TweenCallback moveAndDestroyCallback;
		TweenCallback endMotionCallback;

		#region MOTIONS
		//Stops the end motion (aka all the motion) of the card
		public void StopMotion()
		{
			if (!UnityUtil.IsActiveAndPlaying(this.mainTweenerSequence))
				return;

			this.mainTweenerSequence.Kill();
			this.mainTweenerSequence = null;
			OnMotionComplete();
		}

		//Animates the movement of the card with a tweener
		public void GotoSmooth(Vector3 newPos, Vector3 newScale, Quaternion newRot, TweenCallback callback = null)
		{
			if (this.Owner != null)
				GotoSmooth(newPos, newScale, newRot, this.Owner.paramEffect.timeTransition, callback);
		}

		void GotoSmooth(Vector3 newPos, Vector3 newScale, Quaternion newRot, float delay, TweenCallback callback = null)
		{
			StopMotion();

			if (this.FlipOnNextMove)
			{
				this.FlipOnNextMove = false;
				Flip();
			}

			this.endMotionCallback = callback;

			this.mainTweenerSequence = DOTween.Sequence();
			_ = this.mainTweenerSequence.Join(DOTween.To(() => transform.position, x => transform.position = x, newPos, delay));
			_ = this.mainTweenerSequence.Join(DOTween.To(() => transform.localScale, x => transform.localScale = x, newScale, delay));
			_ = this.mainTweenerSequence.Join(transform.DORotateQuaternion(newRot, delay));
			_ = this.mainTweenerSequence.OnComplete(OnMotionComplete);
		}

		void OnMotionComplete()
		{
			if (this.endMotionCallback != null)
			{
				TweenCallback callback = this.endMotionCallback;
				this.endMotionCallback = null;
				callback();
			}

			this.mainTweenerSequence = null;
		}

		//Animates the movement to its destination
		public void GotoBaseSmooth(TweenCallback callback = null)
			=> GotoSmooth(this.destinationPos, this.destinationScale, this.destinationRotation, callback);
		public void GotoBaseSmooth(float delay, TweenCallback callback = null)
			=> GotoSmooth(this.destinationPos, this.destinationScale, this.destinationRotation, delay, callback);

		//Animates the card if it is under the mouse and the player clicks
		public void Shake(TweenCallback callback = null)
		{
			StopMotion();
			this.endMotionCallback = callback;
			Tweener tweener = transform.DOShakeScale(1, 0.2f);

			if (callback != null)
				_ = tweener.OnComplete(callback);
		}

		//Animates the card when released after a drag, or when the mouse has retracted two steps away (only for notify)
		public void Punch(Vector3 dir)
		{
			StopMotion();
			this.endMotionCallback = null;

			if (this.Owner != null)
				_ = transform.DOPunchPosition(dir * this.Owner.paramEffect.punchForce, 0.5f, this.Owner.paramEffect.punchForce, 0.5f);
		}
		#endregion

		#region FLIP
		//Every card can let its back or its face preferred side visible. By default, it is the face side, and flipping the cards reverts this. You can use an animation too
		public void Flip()
		{
			this.IsCardBackFace = !this.IsCardBackFace;
			this.mustSwapFaces = true;
			StopCoroutine(SwapFacesCo());
			StartCoroutine(SwapFacesCo());
		}
		#endregion

		#region TOPDECK
		//Sets the transform of the card freely
		public void SetTransform(Vector3 pos, Vector3 scale, Quaternion rot)
		{
			Rect.position = pos;
			Rect.localScale = scale;
			Rect.localRotation = rot;
		}
		#endregion

		#region DESTINATION
		//The destination is the spot where the card will go upon calling the API GotoBaseSmooth()
		public void SetDestination(Vector3 pos, Quaternion rot, bool initiateMove, TweenCallback callback = null)
		{
			this.destinationPos = pos;
			this.destinationRotation = rot;

			if (initiateMove)
				GotoBaseSmooth(callback);
		}

		public void SetDestination(Vector3 pos, Vector3 scale, Quaternion rot, bool initiateMove = true, TweenCallback callback = null)
		{
			this.destinationPos = pos;
			this.destinationScale = scale;
			this.destinationRotation = rot;

			if (initiateMove)
				GotoBaseSmooth(callback);
		}
		#endregion

		#region DESTROY
		//Animates the destroy of a card
		public void MoveAndDestroy(Vector3 pos, Vector3 scale, Quaternion rot, TweenCallback callback = null)
		{
			SetDestination(pos, scale, rot, true, FadeOut);
			this.cardBack.gameObject.SetActive(false);
			this.moveAndDestroyCallback = callback;
		}

		void FadeOut()
		{
			_ = this.canvasGroup.DOFade(0, 0.5f).OnComplete(Destroy);

			if (this.moveAndDestroyCallback != null)
				this.moveAndDestroyCallback();
		}

		void Destroy()
		{
			if (this.HoveredCard != null)
				this.HoveredCard.SetTransparent(false);

			Destroy(gameObject);
		}
		#endregion
		#endregion

		public override string ToString()
			=> $"[CardView: Name={gameObject.name}]";

		#region TOOLTIP
		public string GetTooltipText(GameObject o)
		{
			if (this.Owner == null)
				return null;

			return this.Owner.isHidden && this.currentState.GetType() == typeof(CSNormalHoverable) ? "Tooltip_CardsHand_ClickToUnfold" : null;
		}

		public string GetAdvancedTooltipText(GameObject o)
			=> null;
		#endregion

		protected void OnDestroy()
		{
			if (this.highlightTweener.IsActive())
			{
				this.highlightTweener.Kill();
				this.highlightTweener = null;
			}

			if (this.mainTweenerSequence.IsActive())
			{
				this.mainTweenerSequence.Kill();
				this.mainTweenerSequence = null;
			}

			this.moveAndDestroyCallback = null;
			this.endMotionCallback = null;
		}
	}
}
