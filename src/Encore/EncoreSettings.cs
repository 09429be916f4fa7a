/*
 * Serializable tuning block for EncoreMain, with inspector defaults of 25, 15, 1, 5 and 2.5. Id is
 * a property, so Unity doesn't serialize it.
 */
using UnityEngine;
using XLua;
using ETModel.Common;
using Sirenix.OdinInspector;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using DG.Tweening;

namespace ETModel.Encore {
	[System.Serializable]
	public class EncoreSettings {
		public long Id { get; set; }
		public float z最大速度 = 25;
		public float h滑动力度 = 15;
		public float j镜头加速度 = 1;
		public float j镜头最大速度 = 5;
		public float H后滑系数 = 2.5f;

		public float force;
		public float minOffset;
	}
}
