/*
 * Marks a spawn location in the scene, shown in the editor with a gizmo icon.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
  private void OnDrawGizmos() {
    Gizmos.DrawIcon(transform.position, "spawn-point", true);
  }
}
