/*
 * Chooses an EAxis ordering from how a bounds size's components compare, and sets a transform's
 * local rotation from an axis whose components are reordered, some negated, to match that
 * ordering.
 */
using UnityEngine;
using ETModel.Common;

namespace ETModel.Encore {
	public static class EAxisHelper {
		/// <summary>
		/// The comparisons are strict, so equal components fall through to later branches. For
		/// example, size (1,1,2) fails x&gt;y, fails x&gt;z and passes z&gt;y, giving ZYX.
		/// </summary>
		public static EAxis BoundSizeToRotation(Vector3 size) {
			if(size.x > size.y) {
				if(size.y > size.z) {
					return EAxis.XYZ;
				} else if(size.z > size.x) {
					return EAxis.ZXY;
				} else {
					return EAxis.XZY;
				}
			} else {
				if(size.x > size.z) {
					return EAxis.YXZ;
				} else if(size.z > size.y) {
					return EAxis.ZYX;
				} else {
					return EAxis.YZX;
				}
			}
		}

		public static void ChangeRotation(Transform tran, Vector3 axis, EAxis axisOrder) {
			switch(axisOrder) {
				case EAxis.XYZ:
					tran.localRotation = Quaternion.AngleAxis(0f, axis);
					break;
				case EAxis.XZY:
					tran.localRotation = Quaternion.AngleAxis(0f, new Vector3(axis.x, -axis.z, axis.y));
					break;
				case EAxis.YXZ:
					tran.localRotation = Quaternion.AngleAxis(0f, new Vector3(axis.y, -axis.x, axis.z));
					break;
				case EAxis.YZX:
					tran.localRotation = Quaternion.AngleAxis(0f, new Vector3(axis.y, axis.z, axis.x));
					break;
				case EAxis.ZXY:
					tran.localRotation = Quaternion.AngleAxis(0f, new Vector3(axis.z, axis.x, -axis.y));
					break;
				case EAxis.ZYX:
					tran.localRotation = Quaternion.AngleAxis(0f, new Vector3(axis.z, axis.y, axis.x));
					break;
				// Any other EAxis value leaves the transform's rotation untouched.
				default:
					break;
			}
		}
	}
}
