/*
 * Turns presses and drags on this UI into PlayerInputData events. A pointer down fires
 * del_OnBeginDrag and records the start point. While a pointer is tracked, Update fires del_OnDrag
 * every frame with the movement since the previous frame, in screen-fraction units rotated by
 * camera yaw. Ending a drag fires del_OnEndDrag with a zero direction. isDragToStart is set by the
 * game-end popup and the main menu, and is cleared by a press in the lower-right region while no
 * game is running.
 */
using ETModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ETModel.Encore {
	public class UISub_Input : UISub,IPointerDownHandler,IDragHandler,IEndDragHandler {
		public Camera cam;
		public Image img;
		private Vector2 beginPos;
		private Vector2 lastDragPos;
		private Vector2 dragDt;
		public bool isDragToStart;
		public PlayerInputData inputData;
		
		public void Start() {
			cam = Camera.main;
			Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, GameEndUIPop);
			Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, OnMainMenu);
		}

		private void GameEndUIPop(AllDelegate.GameEndUIPop obj) {
			isDragToStart = true;
		}

		private void OnMainMenu(AllDelegate.GameMainMenu obj) {
			isDragToStart = true;
		}

		Vector2 GetRatio(Vector2 viewPos) {
			Vector3 camAngle = cam.transform.rotation.eulerAngles;
			// Position divided by screen size gives 0..1 fractions, which are then rotated by the
			// camera's yaw minus 90 degrees; at a yaw of exactly 90 no rotation is applied.
			return VectorHelper.RotateXYAxis(new Vector2(viewPos.x / Screen.width, viewPos.y / Screen.height), -(camAngle.y - 90));
		}
		Vector2 GetRatio2(Vector2 viewPos) {
			return new Vector2(viewPos.x / Screen.width, viewPos.y / Screen.height);
		}
		
		public const string del_OnBeginDrag = nameof(del_OnBeginDrag);
		public const string del_OnDrag = nameof(del_OnDrag);
		public const string del_OnEndDrag = nameof(del_OnEndDrag);
		PointerEventData peDt;

		private void OnEndDrag(PointerEventData dt) {
			peDt = null;
			dragDt = Vector2.zero;
			lastDragPos = Vector2.zero;
			inputData.direction = dragDt;
			Game.delegateMgr.Fire<PlayerInputData>(inputData,del_OnEndDrag);
		}
		private void OnDrag(PointerEventData dt) {
			// Only single-touch drags replace the tracked pointer event.
			if (Input.touchCount <= 1) {
				peDt = dt;
			}
		}
		public void OnBeginDrag(PointerEventData dt) {
			if (dt != null) {
				peDt = dt;
				// The press must be below 40% of screen height and right of the first quarter of
				// screen width; for example (0.5, 0.2) qualifies and (0.1, 0.2) does not.
				if (isDragToStart && GetRatio2(peDt.position).y<0.4f && GetRatio2(peDt.position).x > 0.25f && !Game.GameProcessMgrComp.IsInGaming) {
					isDragToStart = false;
				}
				beginPos = GetRatio(peDt.position);
				lastDragPos = GetRatio(peDt.position);
			}
			inputData.direction = Vector2.zero;
			Game.delegateMgr.Fire<PlayerInputData>(inputData,del_OnBeginDrag);
		}

		void Update() {
			// Releasing mouse button 0 stops per-frame drag events even when no end-drag callback
			// arrives, as with a press that never moves.
			if (Input.GetMouseButtonUp(0)) {
				peDt = null;
			}
			if (peDt != null) {
				Vector2 pos = GetRatio(peDt.position);
				// The delta is taken from the previous frame, not from beginPos, so a pointer held
				// still sends a zero direction.
				dragDt = pos - lastDragPos;
				lastDragPos = pos;
				inputData.direction = dragDt;
				Game.delegateMgr.Fire<PlayerInputData>(inputData, del_OnDrag);
			}
		}

		/// <summary>
		/// Tracking starts on pointer down rather than on drag start, so a plain tap also fires
		/// del_OnBeginDrag.
		/// </summary>
		void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
			OnBeginDrag(eventData);
		}

		void IDragHandler.OnDrag(PointerEventData eventData) {
			OnDrag(eventData);
		}
		void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
			OnEndDrag(eventData);
		}
	}
}
