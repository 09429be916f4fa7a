/*
 * Draws a cyan wire sphere of radius 0.5 at the object's position whenever the editor draws
 * gizmos, selected or not.
 */
using UnityEngine;

namespace ETModel.Encore
{
    [ScrptsOrder(EScriptsOrder.GizmoHelper, 0)]
    public class LevelBoarderGizmo : NeeMono
    {
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, 0.5f);
        }
    }
}
