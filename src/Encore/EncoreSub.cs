/*
 * Base for components that sit beside an EncoreMain. In Awake it registers itself in the main's
 * sub registry, and in OnDestroy it unregisters. It also forwards the main's rigidbody, collider
 * and settings to subclasses.
 */
using UnityEngine;
using ETModel.Encore;
using XLua;
using UniRx.Async;
using DG.Tweening;
using Cysharp.Text;
using ETModel.Common;
using Sirenix.OdinInspector;

namespace ETModel.Encore {
	[RequireComponent(typeof(EncoreMain))]
	[ScrptsOrder(EScriptsOrder.Sub)]
	public abstract class EncoreSub : NeeMono, IEncoreSub, ISub<IEncoreMain> {
		public IEncoreMain Main { get; set; }

		[ShowInInspector]
		protected EncoreMain encoreMain {
			// Registers on first access if Main is still unset, for example when a subclass's own
			// Awake replaces this one.
			get {
				if(Main == null) {
					Main = GetComponent<EncoreMain>();
					(Main as EncoreMain).AddSub(this);
				}
				return Main as EncoreMain;
			}
		}
		protected Rigidbody rb {
			get {
				return encoreMain.rb;
			}
		}
		protected SphereCollider sphereCol {
			get {
				return encoreMain.sphereCol;
			}
		}
		protected EncoreSettings settings {
			get { return encoreMain.encoreSettings; }
		}

		/// <summary>
		/// Logs and skips registration when the object has no EncoreMain.
		/// </summary>
		protected void Awake() {
			Main = GetComponent<EncoreMain>();
			if(Main == null) {
				Log.Error("encore main is null!");
				return;
			}
			(Main as EncoreMain).AddSub(this);
		}
		protected override void OnDestroy() {
			(Main as EncoreMain)?.RemoveSub(this);
			base.OnDestroy();
		}
	}
}
