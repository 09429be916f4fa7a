/*
 * Central component of a playable ball. It holds the shared scene references and settings that its
 * EncoreSub components read, and keeps a registry of those subs keyed by their runtime type. On
 * Start it registers with EncoreMainMgrComp, and on OnDestroy it removes itself. Only an instance
 * with isRecordEncore false becomes the static instance.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;
using ETModel.Encore;
using MoreMountains.NiceVibrations;
using UniRx.Async;
using Sirenix.OdinInspector;

namespace ETModel.Encore {
	[ScrptsOrder(EScriptsOrder.Main)]
	public class EncoreMain : NeeMono, IEncoreMain, IMain<IEncoreSub> {
		public static EncoreMain instance;
		/// <summary>
		/// Read on every access from the game singleton, so it always reflects the current level.
		/// </summary>
		public ETModel.Common.LevelData levelDt {
			get { return ETModel.Game.SingletonMgrComp.currentLevelDt; }
		}
		protected void Awake() {
			feverlayer = LayerMask.NameToLayer("Water");
			// The rigidbody and animator are looked up only when they weren't assigned in the
			// inspector.
			rb = rb ?? GetComponent<Rigidbody>();
			playerAnim = playerAnim ?? player.GetComponentInChildren<Animator>();
			skinMeshMat = skinMesh.GetComponent<MeshRenderer>().sharedMaterial;
			// A second non-record instance logs an error but still replaces the static reference.
			if(isRecordEncore == false) {
				if(instance != null) {
					Log.Error("?????????");
				}
				instance = this;
			}
		}
		[System.NonSerialized]
		public float playerDistance = 0.7f;

		public float blockComposeMoveDisModifier = 1.2f;

		protected virtual void Start() {
			if(Game.GetMgr<EncoreMainMgrComp>(out var composeMain)) {
				composeMain.Add(this);
			}
		}
		protected override void OnDestroy() {
			base.OnDestroy();
			if(Game.GetMgr<EncoreMainMgrComp>(out var composeMain)) {
				composeMain.Remove(this);
			}
		}
		public bool isRecordEncore = true;

		/// <summary>
		/// Keyed by each sub's concrete runtime type. Adding a second sub of the same type throws
		/// from Dictionary.Add.
		/// </summary>
		public Dictionary<System.Type, IEncoreSub> subDict = new Dictionary<System.Type, IEncoreSub>();
		public void AddSub<T>(T comp) where T : IEncoreSub {
			var typeT = comp.GetType();
			subDict.Add(typeT, comp);
		}
		public void RemoveSub<T>(T comp) where T : IEncoreSub {
			var typeT = comp.GetType();
			subDict.Remove(typeT);
		}
		/// <summary>
		/// Looks up typeof(T) exactly, so asking by a base class or interface finds nothing unless
		/// a sub registered under that exact type. t is null when nothing is found.
		/// </summary>
		public void TryGetSub<T>(out T t) where T : class, IEncoreSub {
			var typeT = typeof(T);
			subDict.TryGetValue(typeT, out var sub);
			t = sub as T;
		}

		[HeaderAttribute("属性")]
		public LayerMask feverlayer = 0;

		public Rigidbody rb;
		public SphereCollider sphereTrigger;
		public SphereCollider sphereCol;
		public Transform skinMesh;
		public Transform compGroup;
		public Transform player;
		public Animator playerAnim;
		public Material skinMeshMat;
		public Vector3 speed;


		[HeaderAttribute("配置")]
		public EEncoreType encoreType;
		public EncoreSettings encoreSettings;
		public bool wudi;
	}

}
