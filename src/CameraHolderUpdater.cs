/*
 * Each frame passes the holder's accumulated timer to its Update, then resets it.
 */
using UnityEngine;

public class CameraHolderUpdater : MonoBehaviour
{
    internal RearrangeController.CameraHolder holder;
    
    private void Update()
    {
        holder.Update(holder.timer);
        holder.timer = 0;
    }
}
