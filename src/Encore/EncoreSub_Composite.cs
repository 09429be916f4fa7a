/*
 * Absorbs blocks that the ball's trigger touches. Each absorbed block is frozen, parented under
 * compGroup, appended to compBlockList, and credited to the level's exp and score. Touching a B变色
 * block outside fever, or falling below y -3.5, fires GameLose unless wudi is set. Fever state is
 * tracked from the "Fever" and "FeverEnd" messages. To keep the number of active absorbed blocks
 * bounded, the oldest ones are deactivated once the list passes 250 plus the number already
 * hidden. A new game destroys every absorbed block and resets the hiding cursor. After a delay, a
 * revive or a new game reactivates the group and the skin that a non-settling game end hid.
 */
using System.Collections.Generic;
using UnityEngine;
using ETModel.Encore;
using XLua;
using UniRx.Async;
using DG.Tweening;
using Cysharp.Text;
using ETModel.Common;
using System;
using Obi;

namespace ETModel.Encore {
	public class EncoreSub_Composite : EncoreSub {
		public GameObject skin;
		public GameObject p;
		public LinkedList<BlockMain> compBlockList;
		public LayerMask PlayerEncoreLayer;
		public LayerMask ColLayer;
		public Vector3 targetScale;

		BlockMainMgr blockMgrCache;

		EncoreSub_Expansion _encoreSub_Expansion;

		bool isFever = false;

		Tween _tween;



		void FixedUpdate() {
		}



		void Start() {
			p = GameObject.Find("/Col");
			// NameToLayer returns a layer index, not a bit mask. Absorb assigns this value
			// straight to gameObject.layer.
			PlayerEncoreLayer = LayerMask.NameToLayer("PlayerBlock");
			ColLayer = LayerMask.NameToLayer("Level");
			targetScale = transform.localScale;
			compBlockList = new LinkedList<BlockMain>();
			Game.GetMgr<BlockMainMgr>(out blockMgrCache);
			Game.delegateMgr.Sub<AllDelegate.GameEnd>(this, OnGameEnd);
			Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameNew);
			Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnRevive);
			Game.delegateMgr.SubAcion(this, OnFeverEnd, "FeverEnd");
			Game.delegateMgr.Sub<EncoreSub_Fever>(this, OnFever, "Fever");
			_encoreSub_Expansion = GetComponent<EncoreSub_Expansion>();
		}

		private void OnFever(EncoreSub_Fever obj) {
			isFever = true;
		}

		private void OnFeverEnd() {
			isFever = false;
		}

		/// <summary>
		/// Waits one frame before showing the group and skin again.
		/// </summary>
		private async void OnRevive(AllDelegate.GameStartRevive obj) {
			await UniTask.DelayFrame(1);
			encoreMain.compGroup.gameObject.SetActive(true);
			encoreMain.skinMesh.gameObject.SetActive(true);
		}

		/// <summary>
		/// Destroys the absorbed blocks that still exist, then waits three frames before
		/// reactivating the visuals.
		/// </summary>
		private async void OnGameNew(AllDelegate.GameStartNew obj) {
			foreach(var item in compBlockList) {
				if(item) {
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}
			compBlockList.Clear();
			lastHidden = null;
			counter = 0;
			await UniTask.DelayFrame(3);
			encoreMain.compGroup.gameObject.SetActive(true);
			encoreMain.skinMesh.gameObject.SetActive(true);
		}

		private async UniTask OnGameEnd(AllDelegate.GameEnd obj) {
			// Only a game end that doesn't go to settlement hides the ball's group and skin.
			if(!obj.isToSettle) {
				encoreMain.compGroup.gameObject.SetActive(false);
				encoreMain.skinMesh.gameObject.SetActive(false);
				await UniTask.Delay(1000);
			}
		}

		public float modifier = .35f;
		public float modifier2 = .07f;
		private void Update() {
			audioTimer += Time.deltaTime;
			// Checked every frame, so GameLose keeps firing until wudi becomes true.
			if(encoreMain.rb.transform.position.y < -3.5f && !encoreMain.wudi) {
				// 掉落死亡
				Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameLose);
				encoreMain.TryGetSub<EncoreSub_Wudi>(out var wudiSub);
				wudiSub.SetWudi(2);
			}
		}

		private void OnTriggerStay(Collider other) {
			if(!Game.SingletonMgrComp.IsInGaming) {
				return;
			}
			// Contacts are ignored while either the ball or the other object is below y -0.1.
			if(rb.transform.position.y < -.1f || other.gameObject.transform.position.y < -.1f) {
				return;
			}
			if(other.gameObject.CompareTag("可合成")) {
				var block = other.gameObject.GetComponent<BlockMain>();
				if(block) {
					switch(block.blockType) {
						// During fever the block handles it through Fever(). Otherwise the touch
						// loses the game unless wudi is set.
						case EBlockType.B变色:
							if(isFever) {
								block.Fever();
							} else {
								if(!encoreMain.wudi) {
									Game.GameProcessMgrComp.TryFire(GameProcessMgrComp.Trigger.GameLose);
									encoreMain.TryGetSub<EncoreSub_Wudi>(out var wudiSub);
									wudiSub.SetWudi(2);
								}
							}
							break;
						case EBlockType.C吃:
							Absorb(block);
							break;
						default:
							break;
					}
				}
			}
			// Fires "CollectFever" and destroys the collider's grandparent, meaning the whole
			// pickup object.
			if(other.gameObject.CompareTag("Fever")) {
				Game.delegateMgr.FireAction("CollectFever");
				Destroy(other.transform.parent.parent.gameObject);
			}
		}
		float audioTimer = 0;
		EncoreAudioMgrComp audioMgr;
		/// <summary>
		/// isComposited is set before the component check, so a block missing its collider or
		/// rigidbody is marked and never retried.
		/// </summary>
		async void Absorb(BlockMain block) {
			if(block.isComposited) {
				return;
			}
			block.isComposited = true;
			if(block.col == null || block.rb == null) {
				return;
			}
			SDK_VibrationMgrComp.Shake(SDK_VibrationMgrComp.EHapticTypes.LightImpact);

			// The collect sound plays at most once per 0.15 s of absorbing. Haptics are throttled
			// separately inside Shake.
			if(audioTimer > .15f) {
				audioTimer = 0;
				audioMgr = audioMgr ?? Game.GetMgr<EncoreAudioMgrComp>();
				audioMgr.TryPlay("fx_collect", true, 1f, .5f);
			}
			var blockRb = block.rb;
			var blockCol = block.col;

			block.onComposited?.Invoke();

			// Taken while the collider is enabled: a disabled one has empty bounds at the origin.
			// Moves the block 0.3 of the way from its nearest point to the ball's centre. Larger
			// levels move it less, e.g. with expansion 3 the offset is dir times 0.15.
			Vector3 dir = rb.position - block.col.ClosestPointOnBounds(rb.position);

			// Freezing physics and disabling the collider lets the block ride along with compGroup
			// without colliding.
			blockRb.isKinematic = true;
			blockCol.enabled = false;

			block.gameObject.layer = PlayerEncoreLayer;
			// The new tag stops the block from matching the "可合成" check on later trigger stays.
			block.gameObject.tag = "结束仍掉";

			// 推开
			block.transform.position +=
				dir
				* 0.3f
				/ (Game.SingletonMgrComp.currentLevelDt.expansion / 3f + 1)
				;

			block.gameObject.transform.SetParent(encoreMain.compGroup);

			block.TryGetSub<BlockSub_ChangeColor>(out var changeColorSub);
			if(changeColorSub)
				UnityEngine.Object.Destroy(changeColorSub);

			// The check runs before the append. At 251 entries the first node is hidden, then one
			// more per absorb, so 251 stay active. For example, 252 > 251 hides the second node.
			if(compBlockList.Count > 250 + counter) {

				if(counter == 0) {
					lastHidden = compBlockList.First;
				} else {
					if(lastHidden != null)
						lastHidden = lastHidden.Next;
				}
				counter++;
				lastHidden.Value?.gameObject?.SetActive(false);
			}
			compBlockList.AddLast(block);
			// The block leaves the block manager's tracking while remaining under compGroup.
			blockMgrCache.RemoveBlock(block, false);

			Game.SingletonMgrComp.LevelDt_AddExp(block);
			Game.SingletonMgrComp.LevelDt_AddScoreInGaming(block);

			// The EatScore sub is fetched once and cached. Its Show call applies its own 0.2 s
			// throttle.
			_eatScore = _eatScore ?? GetComponent<EncoreSub_EatScore>();
			_eatScore.Show();
		}
		/// <summary>
		/// The cursor walks forward from the list head, and counter is how many nodes it has
		/// hidden. OnGameNew resets both.
		/// </summary>
		LinkedListNode<BlockMain> lastHidden = null;
		int counter = 0;

		EncoreSub_EatScore _eatScore;
	}

}
