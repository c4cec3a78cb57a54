/*
 * A component with no behaviour that also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RoadRenderer : MonoBehaviour
{    
}
