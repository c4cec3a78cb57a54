/*
 * Each frame, when the computed cloud-operation flag differs from the stored one, it stores the
 * flag and shows one object while hiding the other.
 */
using UnityEngine;

public class GoToBank : IScreen
{
    public GameObject hideOnCloudOperations;
    public GameObject showOnCloudOperations;
    private bool cloudState = false;
     
	void Update ()
	{
	    var newcloudOperationState = false;
	    if (newcloudOperationState != cloudState)
	    {
            cloudState = newcloudOperationState;
	        hideOnCloudOperations.SetActive(!cloudState);
            showOnCloudOperations.SetActive(cloudState);
        }
	}
}
